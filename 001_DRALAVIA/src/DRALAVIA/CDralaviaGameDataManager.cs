/*
 * Holds the active SaveGameData and its slot number, exposes the save's fields as properties, and
 * writes the save back through CSaveDataManager. SetSaveData installs a loaded save and pushes its
 * coins into the game manager's Points. SaveDataToCurrentSlot copies Points back into Coins before
 * writing, so during play the live coin count sits in the game manager. Collection totals walk the
 * saved level list, but in place of the saved entry named like the current level they use the live
 * current level info. The difficulty helpers turn the saved difficulty into scaling factors from
 * static data.
 */
using UnityEngine;
using DRALAVIA;
using System.Collections.ObjectModel;
using System.Linq;

namespace DRALAVIA
{
    public class CDralaviaGameDataManager : CDralaviaManagerBase
    {
        public static CDralaviaGameDataManager Instance { get; private set; } // Instance for CDralaviaGameDataManager

        private SaveGameData m_SaveData;
        /// <summary>
        /// -1 means no slot is selected, and then SaveDataToCurrentSlot writes nothing.
        /// </summary>
        private int m_Slot = -1;

        public int SaveSlot
        {
            get
            {
                return m_Slot;
            }
        }

        public SaveGameData SaveData { get { return m_SaveData; } }

        public CDralaviaGameDataManager()
        {
            // Starts with a fresh SaveGameData, so property reads have an object before
            // SetSaveData is called.
            m_SaveData = new SaveGameData();
        }

        public void SetSaveData(SaveGameData Data, int Slot)
        {
            m_SaveData = Data;
            m_Slot = Slot;
            // Replaces the game manager's points with the loaded coins.
            CDralaviaGameManager.GetInstance().SetPoints(Coins);
        }

        public void SaveDataToCurrentSlot()
        {
            if (m_Slot >= 0)
            {
                if (CDralaviaGUIManager.GetInstance())
                    CDralaviaGUIManager.GetInstance().ShowAutoSave(1.0f);
                // Pulls the live Points into the save before writing, which is the reverse of
                // SetSaveData.
                Coins = CDralaviaGameManager.GetInstance().Points;
                // Writes the whole save object under the name User into the current slot.
                CSaveDataManager.Instance.WriteDataToSlot("User", m_Slot, m_SaveData, OnWriteCompleted);
            }
        }

        private void OnWriteCompleted(string SaveName, int Slot, SaveDataResult Result, IArchivable Data)
        {
        }

        public int CollectedManaOre
        {
            get
            {
                int count = 0;
                CDralaviaLevelInfo curLevel = CDralaviaGameManager.GetInstance().GetCurrentLevelInfo;
                // The saved entry for the current level is skipped and the live current level is
                // counted below, so each level counts once. Example: saved levels A and B both
                // have mana and the current level is B, not yet collected live, so the count is 1.
                foreach (CDralaviaLevelInfo level in m_SaveData.m_LevelInfos)
                {
                    if (curLevel == null || (curLevel != null && level.LevelName != curLevel.LevelName))
                    {
                        if (level.ManaSource)
                        {
                            count += 1;
                        }
                    }
                }

                //count them always live in case levels getting "abandoned"
                if (curLevel != null && curLevel.ManaSource)
                    count += 1;

                return count;
            }
        }

        public int AvailableManaOre
        {
            get
            {
                return CollectedManaOre;
            }
        }

        public int SpentGrindStones { get; set; }

        public int CollectedGrindStones
        {
            get
            {
                int collected = 0;
                CDralaviaLevelInfo curLevel = CDralaviaGameManager.GetInstance().GetCurrentLevelInfo;
                foreach (DRALAVIA.CDralaviaLevelInfo level in m_SaveData.m_LevelInfos)
                {
                    if (curLevel == null || (curLevel != null && level.LevelName != curLevel.LevelName))
                    {
                        // Each true entry in a level's GrindStones counts one; for example, flags
                        // true, false, true add 2.
                        collected += level.GrindStones.Sum(x => x ? 1 : 0);
                    }
                }
                if (curLevel != null)
                    collected += curLevel.GrindStones.Sum(x => x ? 1 : 0);
                return collected;
            }
        }

        public int AvailableGrindStones
        {
            get
            {
                return CollectedGrindStones;
            }
        }

        public int CollectedSeeds
        {
            get
            {
                // Reads the level list through the static Instance rather than through this
                // object's save data, so Instance must be set.
                DRALAVIA.CDralaviaLevelInfo[] levels = (CDralaviaGameDataManager.Instance).LevelInfos;
                int seeds = 0;
                CDralaviaLevelInfo curLevel = CDralaviaGameManager.GetInstance().GetCurrentLevelInfo;
                for (int i = 0; i < levels.Length; i++)
                {
                    if (curLevel == null || (curLevel != null && levels[i].LevelName != curLevel.LevelName))
                    {
                        seeds += levels[i].Seeds;
                    }
                }
                if (curLevel != null)
                    seeds += curLevel.Seeds;
                return seeds;
            }
        }

        public bool[] CollectedBarks
        {
            get
            {
                // Returns the save's own array, so writing an element changes the save data;
                // PlantTreelings, Achievements and UsedBossHelp behave the same way.
                return m_SaveData.m_Barks;
            }
        }

        public bool[] PlantTreelings
        {
            get
            {
                return m_SaveData.m_Treelings;
            }
        }

        public int CollectedBarksCount
        {
            get
            {
                int count = 0;
                for (int i = 0; i < m_SaveData.m_Barks.Length; i++)
                {
                    count += m_SaveData.m_Barks[i] ? 1 : 0;
                }
                return count;
            }
        }

        public void SetPotion(int PotionIndex, EPotionType Potion)
        {
            // Stored as a byte in the raw array; GetPotion reads it back through the typed Potions
            // view.
            m_SaveData.m_Potions[PotionIndex] = (byte)Potion;
        }

        public EPotionType GetPotion(int PotionIndex)
        {
            return m_SaveData.Potions[PotionIndex];
        }

        public int Coins
        {
            get
            {
                return m_SaveData.Coins;
            }
            set
            {
                m_SaveData.Coins = value;
            }
        }

        public ReadOnlyCollection<EPotionType> Potions
        {
            get
            {
                return m_SaveData.Potions;
            }
        }

        public CDralaviaLevelInfo[] LevelInfos { get { return m_SaveData.m_LevelInfos; } }

        /// <summary>
        /// The MaxedOut achievement requires this to be 3.
        /// </summary>
        public int ManaUpgrade
        {
            get
            {
                return m_SaveData.ManaUpgrade;
            }
            set
            {
                m_SaveData.ManaUpgrade = value;
            }
        }

        public int SpentManaOre
        {
            get
            {
                return m_SaveData.SpentManaOre;
            }
            set
            {
                m_SaveData.SpentManaOre = value;
            }
        }

        /// <summary>
        /// The LongLiveTheFox achievement requires this to be 5.
        /// </summary>
        public int HeartUpgrade
        {
            get
            {
                return m_SaveData.HeartUpgrade;
            }
            set
            {
                m_SaveData.HeartUpgrade = value;
            }
        }

        public int CurBottleCount
        {
            get
            {

                int bottleCount = 0;
                foreach (CDralaviaLevelInfo item in m_SaveData.m_LevelInfos)
                {
                    if (item.HasBottle && item.BottleCollected)
                    {
                        // Skips the saved entry of the current level; the live current level is
                        // added below, so it counts once.
                        if (CDralaviaGameManager.GetInstance().GetCurrentLevelInfo == null || CDralaviaGameManager.GetInstance().GetCurrentLevelInfo.LevelName != item.LevelName)
                        {
                            bottleCount++;
                        }
                    }
                }

                if (CDralaviaGameManager.GetInstance().GetCurrentLevelInfo != null && CDralaviaGameManager.GetInstance().GetCurrentLevelInfo.HasBottle && CDralaviaGameManager.GetInstance().GetCurrentLevelInfo.BottleCollected)
                {
                    bottleCount++;
                }

                return bottleCount;
            }
        }

        public void SetBottleCountCheat(int Count)
        {
            // Requests above MaxPotionCount are ignored, and the count is only raised, never
            // lowered.
            if (Count > CDralaviaGameManager.GetInstance().MaxPotionCount)
                return;

            if (CurBottleCount < Count)
            {
                // Marks uncollected bottles in level list order and recounts after each one. For
                // example, with 1 counted, Count 3 and no current level, the first two uncollected
                // bottle levels become collected.
                foreach (CDralaviaLevelInfo item in m_SaveData.m_LevelInfos)
                {
                    if (item.HasBottle && item.BottleCollected == false)
                        item.BottleCollected = true;

                    if (CurBottleCount >= Count)
                        break;
                }
            }
        }



        public int CurArrowCount
        {
            get
            {
                return m_SaveData.CurArrowCount;
            }
            set
            {
                m_SaveData.CurArrowCount = value;
            }
        }

        public bool FirstBottleDialogueCompleted
        {
            get
            {
                return m_SaveData.FirstBottleDialogueCompleted;
            }
            set
            {
                m_SaveData.FirstBottleDialogueCompleted = value;
            }
        }

        public int BossFrogTries
        {
            get
            {
                return m_SaveData.BossFrogTries;
            }
            set
            {
                m_SaveData.BossFrogTries = value;
            }
        }

        public int BossWaspTries
        {
            get
            {
                return m_SaveData.BossWaspTries;
            }
            set
            {
                m_SaveData.BossWaspTries = value;
            }
        }

        public int BossSpiderTries
        {
            get
            {
                return m_SaveData.BossSpiderTries;
            }
            set
            {
                m_SaveData.BossSpiderTries = value;
            }
        }

        public int BossHyenaTries
        {
            get
            {
                return m_SaveData.BossHyenaTries;
            }
            set
            {
                m_SaveData.BossHyenaTries = value;
            }
        }

        public int BossWitchTries
        {
            get
            {
                return m_SaveData.BossWitchTries;
            }
            set
            {
                m_SaveData.BossWitchTries = value;
            }
        }

        /// <summary>
        /// The SharpThinking achievement requires this to be 3.
        /// </summary>
        public int BayonetUpgrade
        {
            get
            {
                return m_SaveData.BayonetUpgrade;
            }
            set
            {
                m_SaveData.BayonetUpgrade = value;
            }
        }

        /// <summary>
        /// The SmoothMoves achievement requires this, StompAttack and RoundSlashAttack all to equal
        /// 1.
        /// </summary>
        public int SpinAttack
        {
            get
            {
                return m_SaveData.SpinAttack;
            }
            set
            {
                m_SaveData.SpinAttack = value;
            }
        }

        public int StompAttack
        {
            get
            {
                return m_SaveData.StompAttack;
            }
            set
            {
                m_SaveData.StompAttack = value;
            }
        }

        public int RoundSlashAttack
        {
            get
            {
                return m_SaveData.RoundSlashAttack;
            }
            set
            {
                m_SaveData.RoundSlashAttack = value;
            }
        }

        /// <summary>
        /// The Victory and dontUseDrugs achievements require this to be 20.
        /// </summary>
        public int StoryProgress
        {
            get
            {
                return m_SaveData.StoryProgress;
            }
            set
            {
                m_SaveData.StoryProgress = value;
            }
        }

        public int Difficulty
        {
            get
            {
                return m_SaveData.Difficulty;
            }
            set
            {
                m_SaveData.Difficulty = value;
            }
        }

        public bool UnlockPotion
        {
            get
            {
                return m_SaveData.m_unlockPotion;
            }
            set
            {
                m_SaveData.m_unlockPotion = value;
            }
        }

        /// <summary>
        /// The achievement manager writes its results straight into this array, indexed by enum
        /// value minus one.
        /// </summary>
        public bool[] Achievements
        {
            get
            {
                return m_SaveData.m_achievements;
            }
        }

        /// <summary>
        /// Indexed by boss 0 to 4 in the AMadRun check.
        /// </summary>
        public bool[] UsedBossHelp
        {
            get
            {
                return m_SaveData.m_usedBossHelp;
            }
        }

        /// <summary>
        /// The FlyingHigh achievement check reads this flag.
        /// </summary>
        public bool UsedPattyLaunch
        {
            get
            {
                return m_SaveData.m_usedPattyLaunch;
            }
            set
            {
                m_SaveData.m_usedPattyLaunch = value;
            }
        }

        public bool UsedPotion
        {
            get
            {
                return m_SaveData.m_usedPotion;
            }
            set
            {
                m_SaveData.m_usedPotion = value;
            }
        }

        /// <summary>
        /// The TreasureHunter achievement requires at least 10.
        /// </summary>
        public int TreasureCount
        {
            get
            {
                return m_SaveData.m_treasureCount;
            }
            set
            {
                m_SaveData.m_treasureCount = value;
            }
        }

        /// <summary>
        /// The DeathFromAbove achievement requires at least 3.
        /// </summary>
        public int StompKills
        {
            get
            {
                return m_SaveData.m_stompKills;
            }
            set
            {
                m_SaveData.m_stompKills = value;
            }
        }



        protected override void OnAddManager()
        {
            // Instance is set before the base call here and cleared after the base call on
            // removal; the difficulty helpers and CollectedSeeds read through it.
            Instance = this;
            base.OnAddManager();
        }
        protected override void OnUpdateManager(float aTimeElapsed)
        {
            base.OnUpdateManager(aTimeElapsed);
        }
        protected override void OnRemoveManager()
        {
            base.OnRemoveManager();
            Instance = null;
        }


        /// <summary>
        /// Difficulty 1 reads the easy value and 3 reads the hard one; any other value, such as 2,
        /// gives a factor of 1.0. The other helpers below follow the same mapping.
        /// </summary>
        public float DifficultySpeed()
        {
            switch (CDralaviaGameDataManager.Instance.Difficulty)
            {
                case 1: return CStaticDataManager.Instance.GetFloat("SpeedEasy");
                case 3: return CStaticDataManager.Instance.GetFloat("SpeedHard");
            }
            return 1.0f;
        }
        public float DifficultyHP()
        {
            switch (CDralaviaGameDataManager.Instance.Difficulty)
            {
                case 1: return CStaticDataManager.Instance.GetFloat("HPEasy");
                case 3: return CStaticDataManager.Instance.GetFloat("HPHard");
            }
            return 1.0f;
        }
        public float DifficultyProjectile()
        {
            switch (CDralaviaGameDataManager.Instance.Difficulty)
            {
                case 1: return CStaticDataManager.Instance.GetFloat("APProjectileEasy");
                case 3: return CStaticDataManager.Instance.GetFloat("APProjectileHard");
            }
            return 1.0f;
        }
        /// <summary>
        /// Attack scaling, read from APEasy and APHard.
        /// </summary>
        public float DifficultyAP()
        {
            switch (CDralaviaGameDataManager.Instance.Difficulty)
            {
                case 1: return CStaticDataManager.Instance.GetFloat("APEasy");
                case 3: return CStaticDataManager.Instance.GetFloat("APHard");
            }
            return 1.0f;
        }
        public float DifficultyAPProjectile()
        {
            switch (CDralaviaGameDataManager.Instance.Difficulty)
            {
                case 1: return CStaticDataManager.Instance.GetFloat("APProjectileEasy");
                case 3: return CStaticDataManager.Instance.GetFloat("APProjectileHard");
            }
            return 1.0f;
        }
        /// <summary>
        /// Boss scaling, read from BossEasy and BossHard.
        /// </summary>
        public float DifficultyBoss()
        {
            switch (CDralaviaGameDataManager.Instance.Difficulty)
            {
                case 1: return CStaticDataManager.Instance.GetFloat("BossEasy");
                case 3: return CStaticDataManager.Instance.GetFloat("BossHard");
            }
            return 1.0f;
        }
    }
}
