/*
 * Bootstraps the game from a scene component. Awake sets the thread culture and screen settings
 * and, when a master manager exists, starts the application once per process. Startup registers
 * the core managers on the master manager in a fixed order, then reads the target frame rate from
 * static data and, in GameStart mode, opens the title menu. In level edit mode it either loads a
 * named level through the loading scene logic or adds the HUD scene.
 */
using UnityEngine;
using System.Threading;
using System.Globalization;
using UnityEngine.SceneManagement;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
    [AddComponentMenu("DRALAVIACore/GameINIT")]
    public class CDralaviaGameInit : MonoBehaviour
    {
        public enum StartType
        {
            GameStart,
            LevelEditMode
        }
        /// <summary>
        /// Because this flag is static, it survives scene loads and stops StartApplication from
        /// running again when another instance of this component wakes up.
        /// </summary>
        private static bool m_Init = false;
        public StartType Type = StartType.LevelEditMode;
        public string m_levelName = string.Empty;

        // Use this for initialization
        virtual protected void Awake()
        {
            // Setting invariant culture on both the culture and the UI culture keeps number and
            // date parsing and formatting the same whatever the system locale.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;

            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Cursor.visible = false;

            // Destroy takes effect only at the end of the frame, so StartApplication still runs on
            // this component. Without a master manager, nothing is started.
            if (CDralaviaMasterManager.Instance != null)
            {
                Destroy(gameObject);
                StartApplication();
            }
        }

        protected void InitApplicationValues()
        {
            // This must run after StartManager, since it reads from the StaticDataManager that
            // StartManager adds.
            Application.targetFrameRate = CStaticDataManager.Instance.GetInt("TargetFrameRate");
        }

        public static void StartTitleMenu()
        {
            CLogicManager.Instance.AddLogic<CDralaviaMenuTitleScreen>();
        }

        private void StartApplication()
        {
            if (m_Init)
            {
                return;
            }
            m_Init = true;

            InitLocalization();
            InitPools();
            StartManager();
            InitApplicationValues();

            if( Type == StartType.GameStart)
            {
                StartTitleMenu();
            }
        }

        protected void StartManager()
        {
            //SteamManager
            CSteamManager steamManager = CDralaviaMasterManager.Instance.AddManager<CSteamManager>("SteamManager");
            CDralaviaMasterManager.Instance.AddManager<CLogicManager>("LogicManager");

            //GUIManager only for title
            if(Type == StartType.GameStart)
            {
                // The static flag is set before the GUI manager is added, then that manager's
                // recalculation delay is set to 30 frames.
                CGuiManager.PreventGuiScalingOnResolutionChange = true;
                CGuiManager guiManager = CDralaviaMasterManager.Instance.AddManager<CGuiManager>("GuiManager");
                guiManager.RecalcDelayFrames = 30;
            }
            else
            {
                if (!InputManager.Instance)
                {
                }

                // A set level name becomes the current world map point for the loading scene
                // logic. With no name, only the HUD scene is added on top of the open scene.
                if(m_levelName != string.Empty)
                {
                    CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = m_levelName;
                    CLogicManager.Instance.AddLogic<CDralaviaLoadingScene>();
                }
                else
                {
                    SceneManager.LoadScene("HUD", LoadSceneMode.Additive);
                }
            }

            // LanguageManager
            CDralaviaMasterManager.Instance.AddManager<CLanguageManager>("LanguageManager");
            // Init is called right after the language manager is added, through its static
            // instance.
            CLanguageManager.Instance.Init();

            // On PS4 the storage provider is added before SaveDataManager, and the trophy manager
            // is added after the achievement managers.
            if(Application.platform == RuntimePlatform.PS4)
            {
                CDralaviaMasterManager.Instance.AddManager<CPS4StorageProvider>("PS4 Storage Provider");
            }
            
            CDralaviaMasterManager.Instance.AddManager<CSaveDataManager>("SaveDataManager");
            CDralaviaMasterManager.Instance.AddManager<CDralaviaGameDataManager>("GameDataManager");
            CDralaviaMasterManager.Instance.AddManager<CAudioManager>("AudioManager");
            CDralaviaMasterManager.Instance.AddManager<CDralaviaAchievementManager>("AchievementManager");
            CDralaviaMasterManager.Instance.AddManager<CSteamAchievementManager>("SteamAchievementManager");

            if(Application.platform == RuntimePlatform.PS4)
            {
                CDralaviaMasterManager.Instance.AddManager<CPS4TrophyManager>("PS4TrophyManager");
            }

            CDralaviaMasterManager.Instance.AddManager<CStaticDataManager>("StaticDataManager");
            CDralaviaMasterManager.Instance.AddManager<CSettingsManager>("SettingsManager");
        }

        private void InitPools()
        {
        }

        private void InitLocalization()
        {
            // Only obtains the localization manager's instance; the result is not kept.
            CDralaviaLocaManager.GetInstance();
        }
    }
}
