// Stand-in for the game's camera rig (RoR2.CameraRigController), forced cameras (RoR2.ForcedCamera),
// visibility levels and the effect duration scaler: the rig's scene camera follows the latest enabled forced camera,
// else the target of the latest live ForceSpectate, else its own target.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace RoR2
{
    public enum VisibilityLevel
    {
        Invisible,
        Cloaked,
        Revealed,
        Visible
    }

    public class ForcedCamera : MonoBehaviour
    {
        internal static readonly List<ForcedCamera> instances = new List<ForcedCamera>();

        public bool allowUserLook = true;
        public bool allowUserHud = true;
        public float entryLerpDuration = 1f;
        public float exitLerpDuration = 1f;

        private void Awake() => instances.Add(this);

        private void OnDestroy() => instances.Remove(this);
    }

    public class CameraRigController : MonoBehaviour
    {
        private static readonly List<CameraRigController> instancesList = new List<CameraRigController>();
        public static readonly ReadOnlyCollection<CameraRigController> readOnlyInstancesList = new ReadOnlyCollection<CameraRigController>(instancesList);

        public Camera sceneCam;
        public GameObject target;
        public UI.HUD hud;
        public Vector3 targetOffset = new Vector3(0f, 3f, -8f);

        public ForcedCamera forcedCamera => ForcedCamera.instances.LastOrDefault(c => c != null && c.enabled && c.gameObject.activeInHierarchy);

        public bool isHudAllowed => forcedCamera == null || forcedCamera.allowUserHud;

        private void Awake() => instancesList.Add(this);

        private void OnDestroy() => instancesList.Remove(this);

        private void LateUpdate()
        {
            if (sceneCam == null)
                return;
            ForcedCamera forced = forcedCamera;
            if (forced != null)
            {
                // Snaps straight to the forced camera every frame; entryLerpDuration and
                // exitLerpDuration are never read here, whereas the game blends the camera over
                // those durations.
                sceneCam.transform.position = forced.transform.position;
                sceneCam.transform.rotation = forced.transform.rotation;
            }
            else
            {
                ForceSpectate spectate = ForceSpectate.instances.LastOrDefault(f => f != null && f.enabled && f.gameObject.activeInHierarchy && f.target != null);
                GameObject followed = spectate != null ? spectate.target : target != null ? target : hud != null ? hud.targetBodyObject : null;
                if (followed != null)
                    sceneCam.transform.position = followed.transform.position + targetOffset;
            }
            if (hud != null && hud.mainContainer != null)
                hud.mainContainer.SetActive(isHudAllowed);
        }
    }
}

namespace RoR2
{
    public class ScaleParticleSystemDuration : MonoBehaviour
    {
        /// <summary>
        /// A plain field in this stub: setting it changes no particle system, whereas the game's
        /// component rescales its particle systems to the new duration.
        /// </summary>
        public float newDuration = 1f;
    }
}
