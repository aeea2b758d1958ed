/*
 * Manages the two cameras used for season switching, along with the fog alpha and the screen
 * shake. Awake claims the static instance, finds the CameraTransition and the fog behaviour, and
 * enables only CameraStart; Start then sorts the scene's fog points. DoSwitch runs a transition
 * between the cameras and sets toStart, which the end handler reads to point the pixel post
 * processor at the camera now shown. Each Update fades or blends the fog from the player's x
 * position relative to the fog points, and counts down any active screen shake.
 */
using UnityEngine;
using System.Linq;
using CameraTransitions;

namespace DRALAVIA
{
    public class CDralaviaCameraManager : MonoBehaviour
    {
        public static CDralaviaCameraManager Instance = null;

        public Camera CameraStart;
        public Camera CameraSwitch;

        public CPixelPostProcessor PostProcessor;

        private CameraTransition m_CameraTransition;
        private CFogBehaviour m_FogBehaviour;
        private CCameraShakeController m_ShakeController;

        /// <summary>
        /// Seconds for a season transition; outside the extended mode, DoSwitch uses zero instead
        /// when an instant switch is requested.
        /// </summary>
        private float SwitchEffectDuration = 1.0f;

        /// <summary>
        /// firstSwitch makes the first extended switch run from CameraStart to CameraSwitch;
        /// toStart records which camera the pending transition ends on.
        /// </summary>
        private bool firstSwitch = true;
        private bool toStart = false;

        /// <summary>
        /// Singleton set in Awake; a second instance destroys itself, so only the first
        /// keeps Instance.
        /// </summary>
        protected void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // Removes only this duplicate component; the early return skips the setup below.
                DestroyImmediate(this);
                return;
            }

            m_CameraTransition = FindObjectOfType<CameraTransition>();
            if (m_CameraTransition == null)
                Debug.LogWarning("CameraTransition not found.");

            if (PostProcessor == null && CDralaviaGameManager.GetInstance().m_currentWorldMapPoint != "1-1")
                PostProcessor = new CPixelPostProcessor();

            InitCameras();

            m_FogBehaviour = CameraStart.GetComponentInChildren<CFogBehaviour>();

            // The shake controller comes from the post processor, so without a post processor no
            // shake controller is found and Update never calls UpdateScreenShake.
            if (PostProcessor != null)
                m_ShakeController = PostProcessor.GetComponent<CCameraShakeController>();
        }

        protected void Start()
        {
            InitFogPoints();
        }

        public void InitCameras()
        {
            // At first only CameraStart renders and the post processor samples its target texture;
            // the end handler later moves both to the camera that toStart picks.
            CameraStart.enabled = true;
            CameraSwitch.enabled = false;

            if (PostProcessor)
                PostProcessor.Texture = CameraStart.targetTexture;

            if (PostProcessor)
                PostProcessor.ActiveCamera = CameraStart;
        }

        public void DoSwitch(CDralaviaSeasonManager.Season _season, CDralaviaSeasonManager.Season _seasonStart, CDralaviaSeasonManager.Season _seasonSwitch, bool _instant, bool _ExtendedSeasonSwitch)
        {

            if (m_CameraTransition == null)
                return;

            // check if separate tween animation for cam movement is active
            if (!_ExtendedSeasonSwitch)
            {
                float duration = SwitchEffectDuration;
                if (_instant)
                    duration = 0.0f;

                // handle season switch between spring and winter (they're back to back)
                if (_season == _seasonStart)
                {
                    // toStart is set before the handler is called directly, because the handler
                    // reads it to choose CameraStart.
                    toStart = true;
                    m_CameraTransition.DoInstantSwitch(CameraSwitch, CameraStart);
                    M_CameraTransition_transitionEndEvent(CameraTransitionEffects.CrossZoom);
                }
                else
                {
                    // The handler runs when the transition ends, and by then toStart has been set
                    // to false below, so the post processor moves to CameraSwitch.
                    m_CameraTransition.transitionEndEvent += M_CameraTransition_transitionEndEvent;
                    m_CameraTransition.DoTransition(CameraTransitionEffects.SmoothLine, CameraStart, CameraSwitch, duration, 135.0f, 0.0001f);
                    toStart = false;
                }
            }
            else
            {
                // handle season switch between spring and winter (they're back to back)
                Camera camStart = CameraStart;
                Camera camEnd = CameraSwitch;
                // After the first extended switch, returning to the start season reverses the
                // direction. The first call always runs from CameraStart to CameraSwitch, even
                // when the season matches.
                if (_season == _seasonStart && !firstSwitch)
                {
                    camStart = CameraSwitch;
                    camEnd = CameraStart;
                }
                firstSwitch = false;
                float duration = SwitchEffectDuration;
                m_CameraTransition.transitionEndEvent += M_CameraTransition_transitionEndEvent;
                m_CameraTransition.DoTransition(CameraTransitionEffects.SmoothLine, camStart, camEnd, duration, 135.0f, 0.0f);
                // True when the transition ends on CameraStart; the end handler reads it.
                toStart = camEnd == CameraStart;
            }
        }




        void M_CameraTransition_transitionEndEvent(CameraTransitionEffects obj)
        {
            if (PostProcessor)
                PostProcessor.Texture = toStart ? CameraStart.targetTexture : CameraSwitch.targetTexture;

            if (PostProcessor)
                PostProcessor.ActiveCamera = toStart ? CameraStart : CameraSwitch;
        }


        protected void Update()
        {
            if (m_FogBehaviour != null)
                FogUpdate();

            if (m_ShakeController != null)
                UpdateScreenShake();
        }

        public float FogFadeDuration = 1.0f;

        private bool m_FogFadeActive = false;
        private float m_FogFadeAlpha = 1.0f;
        /// <summary>
        /// Targets full fog alpha (1), while FogFadeOut targets 0. Neither changes the alpha at
        /// once; FogFadeUpdate steps toward the target each frame.
        /// </summary>
        public void FogFadeIn()
        {
            m_FogFadeAlpha = 1.0f;
            m_FogFadeActive = true;
        }
        public void FogFadeOut()
        {
            m_FogFadeAlpha = 0.0f;
            m_FogFadeActive = true;
        }
        private void FogFadeUpdate()
        {
            if (!m_FogFadeActive)
                return;

            if (m_FogBehaviour == null)
                return;

            if (m_FogFadeAlpha == m_FogBehaviour.GetAlpha())
                return;

            float alpha = m_FogBehaviour.GetAlpha();
            // Moves toward the target at 1/FogFadeDuration per second. With a duration of 1.0 and
            // 0.02 s frames, alpha changes by 0.02 per frame, so going from 0 to 1 takes 50
            // frames.
            alpha += (m_FogBehaviour.GetAlpha() < m_FogFadeAlpha ? 1 : -1) * (1.0f / FogFadeDuration) * Time.deltaTime;
            float newAlpha = CUtils.Clamp(alpha, 0, 1);

            // Clamping lands exactly on 0 or 1, which lets this equality test end the fade.
            if (newAlpha == m_FogFadeAlpha)
            {
                m_FogFadeActive = false;
            }
            m_FogBehaviour.SetAlpha(newAlpha);
        }

        private void FogUpdate()
        {
            // The fade step runs before the fog point check, which can then set the alpha again in
            // the same frame.
            FogFadeUpdate();
            CheckFogPoints();
        }

        private System.Collections.Generic.List<CDralaviaFogPoint> m_FogPoints = new System.Collections.Generic.List<CDralaviaFogPoint>();
        private void InitFogPoints()
        {
            if (!m_FogBehaviour)
                return;

            // Sorting by x makes each point's IntensityBefore the Intensity of the point to its
            // left; the leftmost point starts from the fog's StartAlpha.
            m_FogPoints = FindObjectsOfType<CDralaviaFogPoint>().OrderBy(t => t.transform.position.x).ToList();

            for (int i = 0; i < m_FogPoints.Count; ++i)
            {
                if (i == 0)
                    m_FogPoints[i].IntensityBefore = m_FogBehaviour.StartAlpha;
                else
                    m_FogPoints[i].IntensityBefore = m_FogPoints[i - 1].Intensity;
            }
        }

        private float m_CheckFogTimer = 0.0f;
        private void CheckFogPoints()
        {
            if (m_CheckFogTimer > 0.0f)
            {
                m_CheckFogTimer -= Time.deltaTime;

                if (m_CheckFogTimer > 0.0f)
                    return;

                m_CheckFogTimer = 0.2f;
            }

            // The player is fetched on the first check that finds it unset.
            if (m_player == null)
                m_player = CDralaviaGameManager.GetInstance().Player;

            CDralaviaFogPoint bestPoint = null;
            float distance = 0;
            CDralaviaFogPoint backupPoint = null;
            foreach (CDralaviaFogPoint p in m_FogPoints)
            {
                // A positive value means the player is to the right of the point.
                float value = m_player.transform.position.x - p.transform.position.x;

                // The best point is the closest point the player has passed and is still within
                // Distance of.
                if (value > 0.0f && value < p.Distance)
                {
                    if (bestPoint == null || distance > value)
                    {
                        bestPoint = p;
                        distance = value;
                    }
                }

                // Because the list is sorted by x, the last passed point kept here is the nearest
                // one to the player's left.
                if (value > 0.0f)
                {
                    backupPoint = p;

                }
            }

            // Outside every point's range, the fog holds the nearest passed point's Intensity, or
            // StartAlpha when the player is left of all points.
            if (!bestPoint)
            {
                if (backupPoint)
                {
                    if (m_FogBehaviour.GetAlpha() != backupPoint.Intensity)
                    {
                        m_FogBehaviour.SetAlpha(backupPoint.Intensity);
                    }
                }
                else if (m_FogBehaviour.GetAlpha() != m_FogBehaviour.StartAlpha)
                {
                    m_FogBehaviour.SetAlpha(m_FogBehaviour.StartAlpha);
                }

                return;
            }

            // blend runs from 0 at the point to 1 at its Distance. Example: a point at x 10 with
            // Distance 5 and the player at x 12 give blend 0.4, and FadeIn from 0.2 to 0.8 gives
            // 0.2 + 0.4 * 0.6 = 0.44.
            float blend = distance / bestPoint.Distance;

            // Fade types other than FadeIn and FadeOut keep the current alpha.
            float value2 = m_FogBehaviour.GetAlpha();
            if (bestPoint.fadeType == CDralaviaFogPoint.FogFadeType.FadeIn)
            {
                value2 = (blend * (bestPoint.Intensity - bestPoint.IntensityBefore)) + bestPoint.IntensityBefore;
            }
            else if (bestPoint.fadeType == CDralaviaFogPoint.FogFadeType.FadeOut)
            {
                value2 = ((1.0f - blend) * (bestPoint.IntensityBefore - bestPoint.Intensity)) + bestPoint.Intensity;
            }

            m_FogBehaviour.SetAlpha(CUtils.Clamp(value2, 0, 1));
        }

        MoreMountains.CorgiEngine.CharacterBehavior m_player;

        float m_ShakeDuration = 0.0f;

        public void StartScreenShake()
        {
            if (m_ShakeController)
            {
                m_ShakeController.SetWantsCameraShake(true);
            }
            // The shake lasts 0.5 s, counted down by UpdateScreenShake, and controller vibration
            // is started with 0.5.
            m_ShakeDuration = 0.5f;

            MoreMountains.CorgiEngine.InputManager.Instance.StartVibra(0.5f);
        }

        public void UpdateScreenShake()
        {
            if (m_ShakeDuration > 0.0f)
            {
                m_ShakeDuration -= Time.deltaTime;

                // Shake and vibration end on the frame the timer reaches zero.
                if (m_ShakeController && m_ShakeDuration <= 0.0f)
                {
                    m_ShakeController.SetWantsCameraShake(false);

                    if (MoreMountains.CorgiEngine.InputManager.Instance)
                        MoreMountains.CorgiEngine.InputManager.Instance.StopVibra();
                }
            }
        }

        /// <summary>
        /// Ends shake and vibration at once and clears the timer, so UpdateScreenShake stops
        /// counting.
        /// </summary>
        public void StopScreenShake()
        {
            if (m_ShakeController)
            {
                m_ShakeController.SetWantsCameraShake(false);
            }
            m_ShakeDuration = 0.0f;

            if (MoreMountains.CorgiEngine.InputManager.Instance)
                MoreMountains.CorgiEngine.InputManager.Instance.StopVibra();
        }


        public void PreInitCameraTransition()
        {
            // Runs only when CGenerals.OptimizedSeasonCamera is set: a 0.1 s transition from
            // CameraSwitch back to CameraStart, with toStart set to match. No end handler is added
            // here.
            if (CGenerals.OptimizedSeasonCamera)
            {
                toStart = true;
                m_CameraTransition.DoTransition(CameraTransitionEffects.SmoothLine, CameraSwitch, CameraStart, 0.1f, 135.0f, 0.0001f);
            }
        }
    }
}
