// Stand-in for the game engine's physics: colliders, rigidbodies, overlap queries and trigger messages.
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal virtual float Reach => 0f;
        internal bool Live => enabled && !destroyed && go.InScene && go.activeInHierarchy;
        /// <summary>
        /// Sphere and capsule colliders are tested as a sphere of Reach around the transform
        /// position, with center ignored, unlike Unity, which tests each collider's real shape and
        /// offset.
        /// </summary>
        internal virtual bool Touches(Vector3 p, float margin) => Vector3.Distance(transform.position, p) <= Reach + margin;
        internal float MaxScale { get { var s = transform.lossyScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
        internal override float Reach => radius * MaxScale;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f, height = 2f;
        public Vector3 center;
        internal override float Reach => Mathf.Max(radius, height / 2) * MaxScale;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override float Reach => Vector3.Scale(size, transform.lossyScale).magnitude / 2;
        internal override bool Touches(Vector3 p, float margin)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.TransformPoint(center));
            var h = Vector3.Scale(size, transform.lossyScale) / 2;
            return Mathf.Abs(l.x) <= Mathf.Abs(h.x) + margin && Mathf.Abs(l.y) <= Mathf.Abs(h.y) + margin && Mathf.Abs(l.z) <= Mathf.Abs(h.z) + margin;
        }
    }

    public class Rigidbody : Component { }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Live()
        {
            var list = new List<Collider>();
            foreach (var c in EngineLoop.FindAll(typeof(Collider))) if (((Collider)c).Live) list.Add((Collider)c);
            return list;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            var hits = new List<Collider>();
            foreach (var c in Live())
                if ((layerMask & (1 << c.go.layer)) != 0 && c.Touches(position, radius))
                    hits.Add(c);
            return hits.ToArray();
        }

        internal static void StepTriggers()
        {
            var live = Live();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var t in live)
            {
                if (!t.isTrigger) continue;
                foreach (var o in live)
                    if (!ReferenceEquals(o, t) && o.go != t.go && o.attachedRigidbody != null && t.Touches(o.transform.position, o.Reach))
                        now.Add((t, o));
            }
            foreach (var p in now) Message(p, touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var p in touching) if (!now.Contains(p) && p.Item1.Live && p.Item2.Live) Message(p, "OnTriggerExit");
            touching = now;
        }

        static void Message((Collider t, Collider o) p, string name)
        {
            foreach (var c in p.t.go.GetComponents<MonoBehaviour>()) if (c.awoken) EngineLoop.Send(c, name, p.o);
            foreach (var c in p.o.go.GetComponents<MonoBehaviour>()) if (c.awoken) EngineLoop.Send(c, name, p.t);
        }
    }
}
