/*
 * Holds a fixed table of languages, each with its Unity SystemLanguage, two-letter code and
 * three-letter code, and picks the active one for the localization manager. Init sets the
 * localization XML path, resolves the default English entry, then applies the device language.
 * Every Set method funnels into SetGameLanguage, which falls back to English when a lookup fails
 * or the entry is disabled, then passes the three-letter code to CDralaviaLocaManager. Other
 * managers can switch the language later, once Initialized reports true.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace DRALAVIA
{
    public class CLanguageManager : CDralaviaManagerBase
    {
        /// <summary>
        /// One row of the language table. ToString gives a pipe-joined form such as English|en|eng,
        /// which is used in the log line when a language is set.
        /// </summary>
        public class CLanguageInfo
        {
            /// <summary>
            /// Only enabled rows can become the active language; SetGameLanguage replaces a
            /// disabled row with the default.
            /// </summary>
            public bool bEnabled = false;
            public SystemLanguage systemLangCode;
            public string twoLetterCode;
            public string threeLetterCode;

            public CLanguageInfo(SystemLanguage _sysLang, string _twoLetter, string _threeLetter, bool _bEnabled)
            {
                systemLangCode = _sysLang;
                twoLetterCode = _twoLetter;
                threeLetterCode = _threeLetter;
                bEnabled = _bEnabled;
            }

            public override string ToString()
            {
                string sInfo = "" + systemLangCode + "|" + twoLetterCode + "|" + threeLetterCode;
                return sInfo;
            }
        }

        // All languages we want to support (english must be the first entry)
        // Each entry in this list defines all the required information for a specific language.
        // bEnabled defines that a language is supported in the actual release version
        private List<CLanguageInfo> m_languages = new List<CLanguageInfo>(
                                                new CLanguageInfo[] { new CLanguageInfo(SystemLanguage.English   , "en", "eng", true),
                                                                      new CLanguageInfo(SystemLanguage.German    , "de", "ger", true),
                                                                      new CLanguageInfo(SystemLanguage.French    , "fr", "fre", true),
                                                                      new CLanguageInfo(SystemLanguage.Italian   , "it", "ita", true),
                                                                      new CLanguageInfo(SystemLanguage.Spanish   , "es", "spa", true),
                                                                      new CLanguageInfo(SystemLanguage.Dutch     , "nl", "nld", false),
                                                                      new CLanguageInfo(SystemLanguage.Russian   , "ru", "rus", false),
                                                                      new CLanguageInfo(SystemLanguage.Portuguese, "pt", "por", false),
                                                                      new CLanguageInfo(SystemLanguage.Polish    , "pl", "pol", false),
                                                                      new CLanguageInfo(SystemLanguage.Czech     , "cz", "cze", false),
                                                                      new CLanguageInfo(SystemLanguage.Hungarian , "hu", "hun", false),
                                                                      new CLanguageInfo(SystemLanguage.Romanian  , "ro", "ron", false),
                                                                      new CLanguageInfo(SystemLanguage.Turkish   , "tr", "tur", false),
                                                                      new CLanguageInfo(SystemLanguage.Croatian  , "hr", "hrv", false),
                                                                      new CLanguageInfo(SystemLanguage.Swedish   , "se", "swe", false),
                                                                      new CLanguageInfo(SystemLanguage.Portuguese, "br", "por", false),
                                                                      new CLanguageInfo(SystemLanguage.Bulgarian , "bg", "bul", false),
                                                                      new CLanguageInfo(SystemLanguage.Danish    , "dk", "dan", false),
                                                                      new CLanguageInfo(SystemLanguage.Greek     , "gr", "ell", false),
                                                                      new CLanguageInfo(SystemLanguage.Farsi     , "ir", "fas", false)
                                                                    }
                                                        );
        /// <summary>
        /// Set and cleared with the manager's lifetime, so Instance is null before OnAddManager and
        /// after OnRemoveManager.
        /// </summary>
        private static CLanguageManager s_Instance = null;

        public static CLanguageManager Instance { get { return s_Instance; } }

        /// <summary>
        /// Becomes true only at the end of Init; CSteamManager waits for it before applying the
        /// client language.
        /// </summary>
        private bool m_bInit = false;
        public bool Initialized { get { return m_bInit; } }

        private SystemLanguage m_defaultLanguage = SystemLanguage.English;
        /// <summary>
        /// Null until Init or a Set method runs. The twoLetterCode and threeLetterCode getters
        /// dereference it, so reading them earlier throws NullReferenceException.
        /// </summary>
        private CLanguageInfo m_curLanguageInfo  = null;
        private CLanguageInfo m_defaultLanguageInfo = null;

        protected override void OnAddManager()
        {
            base.OnAddManager();
            s_Instance = this;
        }

        /// <summary>
        /// Must run before any code getter is read. The default entry is resolved first so its
        /// codes are available, then the device language goes through the same fallback path as
        /// every other setter.
        /// </summary>
        public void Init()
        {
            CDralaviaLocaXmlIO.XmlPath = "Assets/Resources/Data/" + CGenerals.TEXTS_XML;

            m_defaultLanguageInfo = FindBySystemLanguage(m_defaultLanguage);
            CDralaviaDebug.Assert(m_defaultLanguageInfo != null, "CLanguageInfo for default language " + m_defaultLanguage + " not found!");

            SystemLanguage sysLang = GetSystemLanguage();
            SetGameLanguageBySystemLanguage(sysLang);

            m_bInit = true;
        }

        protected override void OnRemoveManager()
        {
            base.OnRemoveManager();
            s_Instance = null;
        }

        public string twoLetterCode
        {
            get { return m_curLanguageInfo.twoLetterCode; }
        }

        public string threeLetterCode
        {
            get { return m_curLanguageInfo.threeLetterCode; }
        }
        
        /// <summary>
        /// Both getters read m_defaultLanguageInfo, which only Init fills, so they throw if called
        /// before Init.
        /// </summary>
        public string defaultLanguageTwoLetterCode { get { return m_defaultLanguageInfo.twoLetterCode; } }
        public string defaultLanguageThreeLetterCode { get { return m_defaultLanguageInfo.threeLetterCode; } }

        /// <summary>
        /// A null or disabled row is swapped for the English row, so after this runs the active
        /// language is an enabled row. For example, asking for Russian, which is disabled, yields
        /// English.
        /// </summary>
        private void SetGameLanguage(CLanguageInfo _language)
        {
            if(_language == null || !_language.bEnabled)
            {
                CDralaviaDebug.LogWarning("Language unknown or not yet enabled for release. Using default language.");
                _language = FindBySystemLanguage(m_defaultLanguage); // set game language based on system default language
                CDralaviaDebug.Assert(_language != null, "Default language not found!");
            }

            CDralaviaDebug.Log("Setting game language to: " + _language);
            m_curLanguageInfo = _language;

            // The localization manager receives the three-letter code, while its default language
            // is always set to eng whichever language was chosen.
            CDralaviaLocaManager.GetInstance().Language = m_curLanguageInfo.threeLetterCode;
            CDralaviaLocaManager.GetInstance().DefaultLanguage = "eng";
        }

        public void SetGameLanguageBySystemLanguage(SystemLanguage _language)
        {
            CLanguageInfo langInfo = FindBySystemLanguage(_language);
            SetGameLanguage(langInfo);
        }

        public void SetGameLanguageByTwoLetterCode(string _twoLetterCode)
        {
            CLanguageInfo langInfo = FindByTwoLetterCode(_twoLetterCode);
            SetGameLanguage(langInfo);
        }

        public void SetGameLanguageByThreeLetterCode(string _threeLetterCode)
        {
            CLanguageInfo langInfo = FindByThreeLetterCode(_threeLetterCode);
            SetGameLanguage(langInfo);
        }

        /// <summary>
        /// Linear search that returns the first match, or null. Portuguese has two rows, pt and br,
        /// so this returns the pt row; FindByThreeLetterCode with por also returns the pt row.
        /// </summary>
        public CLanguageInfo FindBySystemLanguage(SystemLanguage _lang)
        {
            for (int i = 0; i < m_languages.Count; ++i)
            {
                CLanguageInfo info = m_languages[i];
                if (info.systemLangCode == _lang)
                    return info;
            }
            return null;
        }
        /// <summary>
        /// The comparison is exact and case-sensitive, so DE does not match de, and an unknown code
        /// returns null, which SetGameLanguage turns into English.
        /// </summary>
        public CLanguageInfo FindByTwoLetterCode(string _twoLetterCode)
        {
            for (int i = 0; i < m_languages.Count; ++i)
            {
                CLanguageInfo info = m_languages[i];
                if (info.twoLetterCode == _twoLetterCode)
                    return info;
            }
            return null;
        }
        public CLanguageInfo FindByThreeLetterCode(string _threeLetterCode)
        {
            for (int i = 0; i < m_languages.Count; ++i)
            {
                CLanguageInfo info = m_languages[i];
                if (info.threeLetterCode == _threeLetterCode)
                    return info;
            }
            return null;
        }

        /// <summary>
        /// Returns the device language, except in the editor, where German is returned. If reading
        /// the language throws, the error is logged and English is returned.
        /// </summary>
        public SystemLanguage GetSystemLanguage()
        {
            SystemLanguage flashLanguage = SystemLanguage.Farsi;

            try
            {
                flashLanguage = Application.systemLanguage;
                if (CDralaviaAppInfo.IsInEditor())
                {
                    flashLanguage = SystemLanguage.German;// for testing purposes
                }
            }
            catch (Exception ex)
            {
                CDralaviaDebug.LogError(ex.Message);
                flashLanguage = SystemLanguage.English;
            }

            return flashLanguage;
        }
    }
}
