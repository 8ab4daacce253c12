// Working replacement for the maker's utility library (NS_KingModUtilities): the components it puts on characters.
using System.Collections.Generic;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_KingModUtilities
{
    /// <summary>
    /// Base of the mod's per-body components: first-update call, UI binding for the locally
    /// controlled body (retried until it succeeds), then InternalUpdate every frame.
    /// </summary>
    public abstract class CharacterModComponent : NetworkBehaviour
    {
        CharacterBody m_characterBody;
        bool m_isInit;
        bool m_hadFirstUpdate;

        protected virtual void Awake()
        {
            m_characterBody = GetComponent<CharacterBody>();
        }

        protected void Update()
        {
            if (!m_hadFirstUpdate)
            {
                m_hadFirstUpdate = true;
                OnFirstUpdate();
            }
            if (hasAuthority && !m_isInit && !(m_isInit = InitUI()))
            {
                return;
            }
            InternalUpdate();
        }

        public CharacterBody GetCharacterBody()
        {
            return m_characterBody;
        }

        protected Rewired.Player GetPlayerInput()
        {
            return m_characterBody.master.playerCharacterMasterController.networkUser.inputPlayer;
        }

        public bool IsInit()
        {
            return m_isInit;
        }

        protected virtual bool InitUI()
        {
            return true;
        }

        protected virtual void OnFirstUpdate() { }

        protected virtual void InternalUpdate() { }
    }

    public struct BonusStat
    {
        public string m_statName;
        public float m_flatValue;
        public float m_multValue;

        public BonusStat(string statName, float flatValue, float multValue)
        {
            m_statName = statName;
            m_flatValue = flatValue;
            m_multValue = multValue;
        }
    }

    /// <summary>
    /// Named bonuses with an optional effect; a duration of 0 lasts until replaced.
    /// </summary>
    public class BonusStatBundle
    {
        public readonly string m_name;
        public readonly GameObject m_fxPrefab;
        public float m_timeLeft;
        public readonly List<BonusStat> m_stats = new List<BonusStat>();
        public GameObject m_fxInstance;

        public BonusStatBundle(string name, GameObject fxPrefab, float duration)
        {
            m_name = name;
            m_fxPrefab = fxPrefab;
            m_timeLeft = duration;
        }

        public void AddBonusStat(ref BonusStat stat)
        {
            m_stats.Add(stat);
        }
    }

    /// <summary>
    /// Keeps a body's bundles (one per name) and applies them after each stat recalculation:
    /// stat = (stat + flat) * (1 + summed mult).
    /// </summary>
    public class BonusStatHandler : MonoBehaviour
    {
        public bool m_forceStatChanges;
        readonly Dictionary<string, BonusStatBundle> m_bundles = new Dictionary<string, BonusStatBundle>();
        bool m_dirty;

        public void AddBonusStatBundle(BonusStatBundle bundle)
        {
            if (m_bundles.TryGetValue(bundle.m_name, out BonusStatBundle old))
            {
                if (old.m_fxInstance && bundle.m_fxPrefab == old.m_fxPrefab)
                {
                    bundle.m_fxInstance = old.m_fxInstance;
                }
                else if (old.m_fxInstance)
                {
                    Destroy(old.m_fxInstance);
                }
            }
            if (bundle.m_fxPrefab && !bundle.m_fxInstance)
            {
                bundle.m_fxInstance = Instantiate(bundle.m_fxPrefab, transform, false);
                bundle.m_fxInstance.SetActive(true);
            }
            m_bundles[bundle.m_name] = bundle;
            m_dirty = true;
        }

        void Update()
        {
            foreach (BonusStatBundle bundle in new List<BonusStatBundle>(m_bundles.Values))
            {
                if (bundle.m_timeLeft > 0f && (bundle.m_timeLeft -= Time.deltaTime) <= 0f)
                {
                    m_bundles.Remove(bundle.m_name);
                    Destroy(bundle.m_fxInstance);
                    m_dirty = true;
                }
            }
            CharacterBody body = GetComponent<CharacterBody>();
            if (m_dirty && body)
            {
                m_dirty = false;
                body.RecalculateStats();
            }
        }

        internal void ApplyStats(CharacterBody body)
        {
            if (!m_forceStatChanges && !body.hasAuthority)
            {
                return;
            }
            Dictionary<string, float[]> totals = new Dictionary<string, float[]>();
            foreach (BonusStatBundle bundle in m_bundles.Values)
            {
                foreach (BonusStat stat in bundle.m_stats)
                {
                    if (!totals.TryGetValue(stat.m_statName, out float[] total))
                    {
                        totals[stat.m_statName] = total = new float[2];
                    }
                    total[0] += stat.m_flatValue;
                    total[1] += stat.m_multValue;
                }
            }
            foreach (KeyValuePair<string, float[]> total in totals)
            {
                System.Reflection.PropertyInfo property = typeof(CharacterBody).GetProperty(total.Key);
                System.Reflection.FieldInfo field = typeof(CharacterBody).GetField(total.Key);
                float value = (float)(property != null ? property.GetValue(body) : field.GetValue(body));
                value = (value + total.Value[0]) * (1f + total.Value[1]);
                if (property != null)
                {
                    property.SetValue(body, value);
                }
                else
                {
                    field.SetValue(body, value);
                }
            }
        }
    }

    /// <summary>
    /// The maker's characters' ki resource.
    /// </summary>
    public class KiHandler : MonoBehaviour
    {
        public float m_maxKi = 100f;
        public float m_currentKi = 100f;

        public void AddCurrentKi(float amount)
        {
            m_currentKi = Mathf.Clamp(m_currentKi + amount, 0f, m_maxKi);
        }

        /// <summary>
        /// Refills percent of the maximum (100 = full).
        /// </summary>
        public void RefillKi(float percent)
        {
            AddCurrentKi(m_maxKi * percent / 100f);
        }

        public float GetMaxKi()
        {
            return m_maxKi;
        }
    }

    public class CharacterModSkillDef : RoR2.Skills.SkillDef
    {
        public float BaseKiCostToExecute;
        public float PercentKiCostToExecute;
    }

    public class DoppelgangerHandler : MonoBehaviour
    {
        public static int s_doppelgangerIntervalCount;
        public bool m_isDoppelganger;

        public void SetIsDoppelganger(bool isDoppelganger)
        {
            m_isDoppelganger = isDoppelganger;
        }

        public static void IncremenetDoppelgangerIntervalCount()
        {
            s_doppelgangerIntervalCount++;
        }
    }

    public class DuoSkillHandler : MonoBehaviour
    {
        public bool m_duoSkillAllowed = true;
    }

    /// <summary>
    /// On every body; true only on the maker's own characters. Teleports run on the server.
    /// </summary>
    public class NetworkHandler : NetworkBehaviour
    {
        public bool m_isMyModCharacter;

        /// <summary>
        /// Puts the body's feet at position (every caller passes true for the last argument).
        /// </summary>
        public void CmdTeleportBody(GameObject bodyGO, Vector3 position, bool atFootPosition)
        {
            TeleportHelper.TeleportBody(bodyGO.GetComponent<CharacterBody>(), position);
        }
    }
}

namespace NS_KingModUtilities.Components.Skills
{
    // The namespace the mod imports; the library's skill components live in the root namespace.
    internal static class SkillComponents { }
}
