/*
 * Shows the duel intro through a camera on the CameraAnchor child and switches which audio
 * listener is live. Start attaches a disabled ForcedCamera and a disabled listener to that child,
 * and each Update reads the shared game-mode data and turns them on or off. During the intro a
 * LeanTween sequence carries this object from spawn point to spawn point while the camera rises.
 * When the intro ends, the sequence is cancelled so the next intro builds a new one.
 */
using RoR2;
using UnityEngine;
using NS_KingModUtilities;

namespace NS_KingKombatArena
{
    public class DuelIntroCamera : MonoBehaviour
    {
        /// <summary>
        /// Seconds the whole intro lasts; each duelist's camera rise takes half of it, so two
        /// duelists fill it exactly.
        /// </summary>
        public static readonly float DUEL_INTRO_TIME = 5.8f;

        private ForcedCamera m_forcedCamera;
        private AkAudioListener m_audioListener;
        /// <summary>
        /// Non-null means a sequence was already built for the current intro, which stops
        /// DoDuelIntroCameraAnimation from building another one every frame.
        /// </summary>
        private LTSeq m_currentDuelIntroSequence;

        /// <summary>
        /// Returns the CameraAnchor child's transform, which is only set once Start has run.
        /// </summary>
        public Transform GetCameraAnchorTransform()
        {
            return m_forcedCamera.transform;
        }

        public void Start()
        {
            GameObject cameraAnchor = MainPlugin.FindTransformRecursive(transform,"CameraAnchor").gameObject;

            m_forcedCamera = cameraAnchor.AddComponent<ForcedCamera>();
            m_forcedCamera.allowUserHud = false;
            m_forcedCamera.allowUserLook = false;
            m_forcedCamera.entryLerpDuration = 0;
            m_forcedCamera.exitLerpDuration = 1;
            m_forcedCamera.enabled = false;

            cameraAnchor.AddComponent<AkGameObj>();
            m_audioListener = cameraAnchor.AddComponent<AkAudioListener>();
            m_audioListener.enabled = false;
        }

        private void Update()
        {
            if (NetworkedGameModeManager.instance != null)
            {
                NetworkedGameModeData currentGameModeData = NetworkedGameModeManager.instance.m_currentNetworkedGameModeData;
                bool isDuelIntroActive = currentGameModeData.IsDueling() && currentGameModeData.IsIntroDuelActive();
                bool isLocalUserIsDueling = KingKombatArenaMainPlugin.s_cachedLocalCharacterMaster != null
                    && currentGameModeData.IsCharacterDueling(KingKombatArenaMainPlugin.s_cachedLocalCharacterMaster);
                m_forcedCamera.enabled = isDuelIntroActive && isLocalUserIsDueling;

                 
                // Spectators (a duel is on but the local player is not in it) listen from the
                // anchor, and the scene camera's listener is switched the opposite way.
                bool shouldBeEnabled = currentGameModeData.IsDueling() && !isLocalUserIsDueling;
                // With no camera rig (a dedicated server, or during a scene load) there is no scene
                // camera listener to toggle.
                AkAudioListener cameraAudioListner = CameraRigController.readOnlyInstancesList.Count > 0 ? CameraRigController.readOnlyInstancesList[0].sceneCam.GetComponent<AkAudioListener>() : null;
                // Toggling only on a change leaves the scene camera's listener untouched on frames
                // where the state holds steady.
                if(m_audioListener.enabled != shouldBeEnabled)
                {
                    m_audioListener.enabled = shouldBeEnabled;
                    if(cameraAudioListner != null)
                    {
                        cameraAudioListner.enabled = !shouldBeEnabled;
                    }
                }

                if (isDuelIntroActive)
                {
                    DoDuelIntroCameraAnimation();
                }

                if (currentGameModeData.IsIntroDuelActive() == false && m_currentDuelIntroSequence != null)
                {
                    LeanTween.cancel(m_currentDuelIntroSequence.id);
                    m_currentDuelIntroSequence = null;
                }
            }
        }

        private void DoDuelIntroCameraAnimation()
        {
            if (m_currentDuelIntroSequence == null)
            {
                // Local offset under this object. Each duelist's segment snaps the camera here
                // with a zero-length tween, then lifts it to local y 0.4 over 2.9 seconds (5.8 /
                // 2).
                Vector3 duelistCameraPosition = new Vector3(0.0f, -0.2f, -1.2f);
                float introHalfTime = DUEL_INTRO_TIME/2.0f;

                m_currentDuelIntroSequence = LeanTween.sequence(true);
                for(int i = 0; i < KingKombatArenaMainPlugin.NUMBER_OF_DUELISTS; i++)
                {
                    Vector3 duelistPosition = KingKombatArenaMainPlugin.GetCombatAreaSpawnPosition(i);
                    duelistPosition.y = KingKombatArenaMainPlugin.COMBAT_AREA_POSITION.y;
                    // duelistPosition is declared inside the loop, so each callback captures its
                    // own duelist's position.
                    m_currentDuelIntroSequence.append(() => transform.position = duelistPosition);
                    m_currentDuelIntroSequence.append(LeanTween.moveLocal(m_forcedCamera.gameObject, duelistCameraPosition, 0.0f));
                    m_currentDuelIntroSequence.append(LeanTween.moveLocalY(m_forcedCamera.gameObject, 0.4f, introHalfTime));
                }
            }
        }
    }
}
