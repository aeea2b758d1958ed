/*
 * Forwards game achievement unlocks to Steam. A table built in the constructor maps each listed
 * game achievement to its Steam identifier. The manager subscribes to CDralaviaAchievementManager
 * when it is added and unsubscribes when it is removed. Each unlock event is looked up in the
 * table and triggered through the Steam client held by CSteamManager.
 */
using System.Collections.Generic;
using DRALAVIA;
using UnityEngine;

namespace DRALAVIA
{
    internal class CSteamAchievementManager : CDralaviaManagerBase
    {

        /// <summary>
        /// Maps 15 game achievements to Steam identifiers; Dictionary.Add throws on a duplicate
        /// key, so each achievement can appear only once.
        /// </summary>
        public readonly Dictionary<CDralaviaAchievementManager.Achievements, string> AchievementMapping;

        public CSteamAchievementManager()
        {
            Dictionary<CDralaviaAchievementManager.Achievements, string> Mapping = new Dictionary<CDralaviaAchievementManager.Achievements, string>();
            Mapping.Add(CDralaviaAchievementManager.Achievements.DeathFromAbove, "NEW_ACHIEVEMENT_1_0");
            Mapping.Add(CDralaviaAchievementManager.Achievements.HaveMercy, "NEW_ACHIEVEMENT_1_1");
            Mapping.Add(CDralaviaAchievementManager.Achievements.GreedyFox, "NEW_ACHIEVEMENT_1_2");
            Mapping.Add(CDralaviaAchievementManager.Achievements.MaxedOut, "NEW_ACHIEVEMENT_1_3");
            Mapping.Add(CDralaviaAchievementManager.Achievements.SmoothMoves, "NEW_ACHIEVEMENT_1_4");
            Mapping.Add(CDralaviaAchievementManager.Achievements.SharpThinking, "NEW_ACHIEVEMENT_1_5");
            Mapping.Add(CDralaviaAchievementManager.Achievements.LongLiveTheFox, "NEW_ACHIEVEMENT_1_6");
            Mapping.Add(CDralaviaAchievementManager.Achievements.TreasureHunter, "NEW_ACHIEVEMENT_1_7");
            Mapping.Add(CDralaviaAchievementManager.Achievements.DrinkUp, "NEW_ACHIEVEMENT_1_8");
            Mapping.Add(CDralaviaAchievementManager.Achievements.BonusLevel, "NEW_ACHIEVEMENT_1_9");
            Mapping.Add(CDralaviaAchievementManager.Achievements.SuperFox, "NEW_ACHIEVEMENT_1_10");
            Mapping.Add(CDralaviaAchievementManager.Achievements.Victory, "NEW_ACHIEVEMENT_1_11");
            Mapping.Add(CDralaviaAchievementManager.Achievements.AMadRun, "NEW_ACHIEVEMENT_1_12");
            Mapping.Add(CDralaviaAchievementManager.Achievements.dontUseDrugs, "NEW_ACHIEVEMENT_1_13");
            Mapping.Add(CDralaviaAchievementManager.Achievements.FlyingHigh, "NEW_ACHIEVEMENT_1_14");

            AchievementMapping = Mapping;
		}

        protected override void OnAddManager()
        {
            base.OnAddManager();

            // CDralaviaAchievementManager.Instance is dereferenced without a check, so that
            // manager must already be added.
            CDralaviaAchievementManager.Instance.AddListener(OnAchievementChanged);
        }

        protected override void OnUpdateManager(float aTimeElapsed)
        {
            base.OnUpdateManager(aTimeElapsed);
        }

        /// <summary>
        /// Only unlock events are handled, and an event with Unlocked false is ignored. An
        /// achievement missing from the table is logged and skipped.
        /// </summary>
        private void OnAchievementChanged(bool Unlocked, CDralaviaAchievementManager.Achievements Achievement)
	    {
            if(Unlocked)
            {
                string TrophyId = string.Empty;
                if(!AchievementMapping.TryGetValue(Achievement, out TrophyId))
                {
                    CDralaviaDebug.LogError("Failed to obtain Trophy ID for " + Achievement);
                    return;
                }

                // Needs CSteamManager.Instance and its client to be set, which holds once that
                // manager has been added. When Trigger returns false, the error is logged and
                // StoreStats is called.
                bool Result = CSteamManager.Instance.SteamClient.Achievements.Trigger((TrophyId), true);
                if(Result)
                    CDralaviaDebug.Log("Request to unlock achievement: " + Result);
                else
                {
                    CDralaviaDebug.LogError("Request to unlock achievement: " + Result);	
                    CSteamManager.Instance.SteamClient.Stats.StoreStats();
                }
			}
		}

        protected override void OnRemoveManager()
        {
            base.OnRemoveManager();
            // Null-checked because the achievement manager may already be gone when this one is
            // removed.
            if(CDralaviaAchievementManager.Instance != null)
                CDralaviaAchievementManager.Instance.RemoveListener(OnAchievementChanged);
        }
    }
}
