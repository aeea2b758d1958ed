/*
 * Keeps the music and effects volumes in a serializable settings object and saves it through
 * CSaveDataManager. When the manager is added it starts an asynchronous load; the result replaces
 * the held object and, on success, pushes the volumes to the audio manager. SetSaveData swaps in a
 * new object and writes it out at once.
 */
using DRALAVIA;
using UnityEngine;

namespace DRALAVIA
{
	public class CSettingsSaveData : IArchivable
	{		
        public float MusicVolume = 1.0f;
        public float EffectsVolume = 1.0f;

		public CSettingsSaveData()
		{
		}

		/// <summary>
		/// Field order here fixes the stored layout, music volume first and effects second, and the
		/// same order is used for reading and writing.
		/// </summary>
		public void Serialize(DataArchive Ar)
		{
            Ar.Serialize(ref MusicVolume);
            Ar.Serialize(ref EffectsVolume);
		}

	}
	public class CSettingsManager : CDralaviaManagerBase
    {
		/// <summary>
		/// Starts with both volumes at 1.0, so the properties work before the load completes.
		/// </summary>
		private CSettingsSaveData m_SaveData;

        /// <summary>
        /// Setting a volume changes only the held object; nothing is written until SetSaveData
        /// runs.
        /// </summary>
        public float MusicVolume
        {
            get
            {
                return m_SaveData.MusicVolume;
            }
            set
            {
                m_SaveData.MusicVolume = value;
            }
        }

        public float EffectsVolume
        {
            get
            {
                return m_SaveData.EffectsVolume;
            }
            set
            {
                m_SaveData.EffectsVolume = value;
            }
		}

        public CSettingsSaveData SaveData
        {
            get
            {
                return m_SaveData;
            }
        }

        public static CSettingsManager Instance { get; private set; }

        public CSettingsManager()
        {
            m_SaveData = new CSettingsSaveData();
        }

        /// <summary>
        /// Data becomes the held object by reference and is written to the Settings entry
        /// immediately.
        /// </summary>
        public void SetSaveData(CSettingsSaveData Data)
        {
            m_SaveData = Data;
            CSaveDataManager.Instance.WriteDataToSettings(m_SaveData, OnWriteCompleted);
        }

        private void OnWriteCompleted(string SaveName, int Slot, SaveDataResult Result, IArchivable Data)
        {
            switch(Result)
            {
                case SaveDataResult.Ok:
                    {
                        CSettingsSaveData SaveData = (CSettingsSaveData)Data;
                        break;
                    }

                case SaveDataResult.Failed:
                    {
                        CDralaviaDebug.LogError("CAN'T SAVE SETTINGS");
                        break;
                    }
            }
        }

        /// <summary>
        /// LoadSettings dereferences CSaveDataManager.Instance, so that manager must already be
        /// added, or this throws NullReferenceException.
        /// </summary>
        protected override void OnAddManager()
		{
	        Instance = this;
            base.OnAddManager();
            LoadSettings();
		}

        protected override void OnRemoveManager()
        {
            base.OnRemoveManager();
			Instance = null;
		}

		public void LoadSettings()
        {
            CSettingsSaveData Data = new CSettingsSaveData();
            CSaveDataManager.Instance.ReadDataFromSettings(Data, OnSettingsLoaded);
        }

        /// <summary>
        /// On success the loaded object replaces the defaults; on failure fresh defaults are used
        /// and no volumes are pushed. Any other result leaves the held object unchanged.
        /// </summary>
        private void OnSettingsLoaded(string SaveName, int Slot, LoadDataResult Result, IArchivable Data)
        {
            switch(Result)
            {
                case LoadDataResult.Ok:
                    {
                        m_SaveData = Data as CSettingsSaveData;

                        // Volumes reach the audio manager only if it exists when the load
                        // finishes.
                        if(CAudioManager.Instance != null)
                        {
                            CAudioManager.Instance.SetCategoryVolume(AudioCategory.Fx, m_SaveData.EffectsVolume);
                            CAudioManager.Instance.SetCategoryVolume(AudioCategory.Music, m_SaveData.MusicVolume);
                        }

                        break;
                    }


                case LoadDataResult.Failed:
                    {
                        CDralaviaDebug.LogError(string.Format("CAN'T LOAD SETTINGS, USE DEFAULT"));
                        m_SaveData = new CSettingsSaveData();
                        break;
                    }
            }
        }
	}
}
