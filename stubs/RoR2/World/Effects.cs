// Stand-in for the game's effects (RoR2.EffectManager, EffectData, EffectComponent, EffectCatalog, EffectDef,
// EffectIndex, VFXAttributes, DestroyOnTimer): an effect is its prefab instantiated where the data says.
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    public class EffectData
    {
        public Vector3 origin;
        public Vector3 start;
        public Quaternion rotation = Quaternion.identity;
        public float scale = 1f;
        public GameObject rootObject;

        public void SetNetworkedObjectReference(GameObject networkedObject)
        {
            rootObject = networkedObject;
        }

        public EffectData Clone() => (EffectData)MemberwiseClone();
    }

    public enum EffectIndex
    {
        Invalid = -1
    }

    public class EffectDef
    {
        public GameObject prefab;
        public EffectIndex index = EffectIndex.Invalid;

        public EffectDef(GameObject prefab)
        {
            this.prefab = prefab;
        }
    }

    public static class EffectCatalog
    {
        private static readonly List<EffectDef> defs = new List<EffectDef>();

        public static EffectIndex FindEffectIndexFromPrefab(GameObject prefab)
        {
            return (EffectIndex)defs.FindIndex(d => d.prefab == prefab);
        }

        // Stand-in registration point (content additions land here); a prefab is registered once.
        public static EffectIndex Register(GameObject effectPrefab)
        {
            EffectIndex existing = FindEffectIndexFromPrefab(effectPrefab);
            if (existing != EffectIndex.Invalid || effectPrefab == null)
                return existing;
            defs.Add(new EffectDef(effectPrefab) { index = (EffectIndex)defs.Count });
            return (EffectIndex)(defs.Count - 1);
        }
    }

    public class EffectComponent : MonoBehaviour
    {
        public EffectData effectData;
        public bool parentToReferencedTransform;
        public bool positionAtReferencedTransform;
        public bool applyScale;
    }

    public class VFXAttributes : MonoBehaviour
    {
        public enum VFXPriority
        {
            Low,
            Medium,
            Always
        }

        public enum VFXIntensity
        {
            Low,
            Medium,
            High
        }

        public VFXPriority vfxPriority;
        public VFXIntensity vfxIntensity;
    }

    public class DestroyOnTimer : MonoBehaviour
    {
        public float duration;
        private float age;

        private void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (age >= duration)
                Destroy(gameObject);
        }
    }

    public static class EffectManager
    {
        // transmit: the host is the only peer, so the effect is spawned once, locally.
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
            if (effectPrefab == null || effectData == null)
                return;
            // This stub does not look the prefab up in EffectCatalog, so a prefab that was never
            // registered still spawns here. The game's EffectManager reports an error for such a
            // prefab and spawns nothing.
            GameObject effect = Object.Instantiate(effectPrefab, effectData.origin, effectData.rotation);
            EffectComponent component = effect.GetComponent<EffectComponent>();
            if (component == null)
                return;
            component.effectData = effectData.Clone();
            Transform root = effectData.rootObject != null ? effectData.rootObject.transform : null;
            if (root != null && component.positionAtReferencedTransform)
                effect.transform.position = root.position;
            if (root != null && component.parentToReferencedTransform)
                effect.transform.SetParent(root, true);
            if (component.applyScale)
                effect.transform.localScale = Vector3.one * effectData.scale;
        }
    }
}
