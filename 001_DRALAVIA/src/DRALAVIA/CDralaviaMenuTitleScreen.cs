/*
 * Logic for the title scene. OnStart publishes Instance, hides the HUD and creates a default input
 * binding set. OnUpdate waits for Unity's splash screen to finish, starts the music once, and
 * quits the application when Escape is released. StartGameScene removes this logic and sends the
 * game to "MainMenu" through the loading scene. The music is the boss final theme when the melody
 * cheat is on, otherwise the title track.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.Rendering;

namespace DRALAVIA
{
    internal class CDralaviaMenuTitleScreen : CLogicUGui
    {
        public CDralaviaMenuTitleScreen()
        {
            Scene = "TitleScene";
            IsPopup = false;
        }

        public static CDralaviaMenuTitleScreen Instance
        {
            get { return m_Instance; }
        }

        PlayerActions m_playerActions;
        /// <summary>
        /// Latch so that StartSound runs once, on the first update after the splash screen
        /// finishes.
        /// </summary>
        bool m_SoundStarted = false;
        void StartSound()
        {
            // The cheat path also needs the game manager to exist; if it is missing, the title
            // track is used.
            if (CDralaviaGameManager.GetInstance() && CDralaviaGameManager.GetInstance().m_melodieCheat)
            {
                if (CAudioManager.Instance != null)
                {
                    if (!CAudioManager.Instance.IsPlaying("lvl_Boss_Final_theme"))
                        CAudioManager.Instance.PlayAndFadeIn("lvl_Boss_Final_theme", PlayType.Loop);
                }
            }
            else
            {
                if (!CAudioManager.Instance.IsPlaying("Title"))
                    CDralaviaAudioMixer.Instance.PlayLvlSound("Title");
            }
        }

        public override void OnStart()
        {
            base.OnStart();

            m_Instance = this;

            if (CDralaviaGUIManager.GetInstance())
            {
                CDralaviaGUIManager.GetInstance().HUD.SetActive(false);
            }
            // A new PlayerActions with default bindings is created each time OnStart runs; this
            // file only stores it.
            m_playerActions = PlayerActions.CreateWithDefaultBindings();


            CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "Starting TitleScreen");
        }

        public override void OnEnd()
        {
            base.OnEnd();

            m_Instance = null;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (SplashScreen.isFinished && !m_SoundStarted)
            {
                m_SoundStarted = true;
                StartSound();
            }

            // GetKeyUp fires on release, so holding Escape does not quit until the key is let go.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                QuitGame();
            }
        }

        public void StartGameScene()
        {
            CLogicManager.Instance.RemoveLogic(this);

            CDralaviaGameManager.GetInstance().m_goToTitle = false;
            CDralaviaGameManager.GetInstance().m_goToMap = false;
            CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = "MainMenu";

            CLogicManager.Instance.AddLogic<CDralaviaLoadingScene>();
        }

        void QuitGame()
        {
            CDralaviaGameManager.GetInstance().ApplicationQuit();
        }

        private static CDralaviaMenuTitleScreen m_Instance = null;
    }
}
