/*
 * Owns the Facepunch.Steamworks client for the game's app id. When added, it configures the
 * library for the current platform, creates the client, and asks the application to quit when
 * Steam requires a relaunch; when removed, it disposes the client. Each update pumps the client
 * and, once CLanguageManager has finished Init, applies Steam's client language a single time.
 */
using Facepunch.Steamworks;
using DRALAVIA;
using UnityEngine;

namespace DRALAVIA
{
    internal class CSteamManager : CDralaviaManagerBase
    {
        public Client SteamClient;

        public const uint SteamAppId = 0; // placeholder

        private bool m_bSetClientLanguage = false;

        public static CSteamManager Instance { get; private set; }

        public CSteamManager()
        {}

        protected override void OnAddManager()
        {
            Config.ForUnity(Application.platform.ToString());
            SteamClient = new Client(SteamAppId);

            // When this returns true the application is asked to quit, but the remaining setup
            // below still runs.
            if(Client.RestartIfNecessary(SteamAppId))
            {
                Application.Quit();
            }


            Instance = this;
            base.OnAddManager();
        }

        /// <summary>
        /// Disposing and nulling the client makes OnUpdateManager skip all Steam calls afterwards.
        /// </summary>
        protected override void OnRemoveManager()
        {
            if(SteamClient != null)
            {
                SteamClient.Dispose();
                SteamClient = null;
            }

            base.OnRemoveManager();
            Instance = null;
        }

        protected override void OnUpdateManager(float aTimeElapsed)
        {
            if(SteamClient != null)
            {
                SteamClient.Update();

                // Waits for CLanguageManager.Init, so the Steam language overrides the device
                // language instead of being overwritten by it.
                if(!m_bSetClientLanguage && CLanguageManager.Instance != null && CLanguageManager.Instance.Initialized)
                {
                    SetClientLanguage();
                }
            }

            base.OnUpdateManager(aTimeElapsed);
        }

        /// <summary>
        /// Maps the five Steam language names that have enabled table rows to SystemLanguage, and
        /// any other name changes nothing. The flag is set either way, so this applies once; it is
        /// retried only while CLanguageManager.Instance is null.
        /// </summary>
        protected void SetClientLanguage()
        {
            if(CLanguageManager.Instance == null)
                return;

            switch(SteamClient.CurrentLanguage)
            {
                case "english" :
                {
                    CLanguageManager.Instance.SetGameLanguageBySystemLanguage(SystemLanguage.English);
                    break;
                }
                case "german" :
                {
                    CLanguageManager.Instance.SetGameLanguageBySystemLanguage(SystemLanguage.German);

                    break;
                }

                case "french" :
                {
                    CLanguageManager.Instance.SetGameLanguageBySystemLanguage(SystemLanguage.French);

                    break;
                }

                case "italian" :
                {
                    CLanguageManager.Instance.SetGameLanguageBySystemLanguage(SystemLanguage.Italian);

                    break;
                }

                case "spanish" :
                {
                    CLanguageManager.Instance.SetGameLanguageBySystemLanguage(SystemLanguage.Spanish);
                    break;
                }
            }

            m_bSetClientLanguage = true;
        }
    }
}
