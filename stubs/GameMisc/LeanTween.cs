// Stand-in for the LeanTween tweening library (LeanTween, LTDescr, LTSeq): local-position tweens advanced
// each frame by a driver object; sequences run their tweens and callbacks in order.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only linear local-position movement is modelled here; LeanTween's LTDescr also has chained
/// settings such as setEase, setDelay and setOnComplete, which this stub lacks.
/// </summary>
public class LTDescr
{
    public int id;
    internal GameObject target;
    internal Vector3 to;
    internal bool onlyY;
    internal float duration;
    internal float passed;
    internal Vector3 from;
    internal bool started;

    internal void Begin()
    {
        started = true;
        if (target != null)
            from = target.transform.localPosition;
    }

    internal bool Step(float deltaTime)
    {
        if (target == null)
            return true;
        passed += deltaTime;
        float ratio = duration <= 0f ? 1f : Mathf.Clamp01(passed / duration);
        Vector3 end = onlyY ? new Vector3(from.x, to.y, from.z) : to;
        target.transform.localPosition = Vector3.Lerp(from, end, ratio);
        return ratio >= 1f;
    }
}

public class LTSeq
{
    public int id;
    private readonly Queue<object> steps = new Queue<object>();
    private LTDescr current;

    public LTSeq append(LTDescr tween)
    {
        LeanTween.tweens.Remove(tween);
        steps.Enqueue(tween);
        return this;
    }

    public LTSeq append(Action callback)
    {
        steps.Enqueue(callback);
        return this;
    }

    internal bool Step(float deltaTime)
    {
        while (true)
        {
            if (current != null)
            {
                if (!current.Step(deltaTime))
                    return false;
                current = null;
                deltaTime = 0f;
            }
            if (steps.Count == 0)
                return true;
            object next = steps.Dequeue();
            if (next is Action callback)
                callback();
            else
            {
                current = (LTDescr)next;
                current.Begin();
            }
        }
    }
}

public static class LeanTween
{
    private class Driver : MonoBehaviour
    {
        private void Update() => LeanTween.Update(Time.deltaTime);
    }

    /// <summary>
    /// The list grows without limit, unlike LeanTween, which draws its tweens from a fixed pool
    /// sized when it is initialised.
    /// </summary>
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static readonly List<LTSeq> sequences = new List<LTSeq>();
    private static Driver driver;
    private static int nextId = 1;

    private static void EnsureDriver()
    {
        if (driver == null)
        {
            tweens.Clear();
            sequences.Clear();
            driver = new GameObject("~LeanTween").AddComponent<Driver>();
        }
    }

    private static void Update(float deltaTime)
    {
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (!tween.started)
                tween.Begin();
            if (tween.Step(deltaTime))
                tweens.Remove(tween);
        }
        foreach (LTSeq sequence in sequences.ToArray())
        {
            if (sequence.Step(deltaTime))
                sequences.Remove(sequence);
        }
    }

    private static LTDescr Add(GameObject gameObject, Vector3 to, bool onlyY, float time)
    {
        EnsureDriver();
        LTDescr tween = new LTDescr { id = nextId++, target = gameObject, to = to, onlyY = onlyY, duration = time };
        tweens.Add(tween);
        return tween;
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) => Add(gameObject, to, false, time);

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) => Add(gameObject, new Vector3(0f, to, 0f), true, time);

    public static LTSeq sequence(bool initSequence = true)
    {
        EnsureDriver();
        LTSeq seq = new LTSeq { id = nextId++ };
        sequences.Add(seq);
        return seq;
    }

    public static void cancel(int uniqueId)
    {
        tweens.RemoveAll(t => t.id == uniqueId);
        sequences.RemoveAll(s => s.id == uniqueId);
    }
}
