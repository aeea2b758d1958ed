using System.Collections.ObjectModel;
using System.Linq;

namespace DRALAVIA
{
    /// <summary>
    /// One save slot: level progress, upgrades, story and achievement flags. Field order in
    /// Serialize is the on-disk format; reordering or inserting fields breaks existing saves and
    /// the default save file.
    /// </summary>
    public class SaveGameData : IArchivable
    {
        /// <summary>
        /// The 16 map levels, the season tree, the hub and spare entries. A slot read from storage
        /// keeps the number of entries it was saved with.
        /// </summary>
        private const int LevelInfoCount = 20;
        /// <summary>
        /// Levels "1-1" to "4-4" count towards Progress.
        /// </summary>
        private const int LevelCount = 16;

        public CDralaviaLevelInfo[] m_LevelInfos;
        public bool[] m_Barks = new bool[4];
        public bool[] m_Treelings = new bool[4];
        /// <summary>
        /// One EPotionType per bottle.
        /// </summary>
        public byte[] m_Potions = new byte[4];
        /// <summary>
        /// Indexed by the Achievements enum value minus one.
        /// </summary>
        public bool[] m_achievements = new bool[(int)CDralaviaAchievementManager.Achievements.max - 1];
        /// <summary>
        /// Indexed by boss id 0 to 4.
        /// </summary>
        public bool[] m_usedBossHelp = new bool[5];

        public int Coins;
        public int ManaUpgrade;
        public int SpentManaOre;
        public int HeartUpgrade;
        public int CurArrowCount;
        public int BayonetUpgrade;
        public int SpinAttack;
        public int StompAttack;
        public int RoundSlashAttack;
        public int BossFrogTries;
        public int BossWaspTries;
        public int BossSpiderTries;
        public int BossHyenaTries;
        public int BossWitchTries;
        public int StoryProgress;
        public int Difficulty;
        public int m_treasureCount;
        public int m_stompKills;

        public bool FirstBottleDialogueCompleted;
        public bool m_unlockPotion;
        public bool m_usedPattyLaunch;
        public bool m_usedPotion;

        public SaveGameData()
        {
            m_LevelInfos = new CDralaviaLevelInfo[LevelInfoCount];
            for (int i = 0; i < m_LevelInfos.Length; i++)
            {
                m_LevelInfos[i] = new CDralaviaLevelInfo();
            }
        }

        /// <summary>
        /// Read-only view of the bottles, built from m_Potions on every call.
        /// </summary>
        public ReadOnlyCollection<EPotionType> Potions
        {
            get { return new ReadOnlyCollection<EPotionType>(m_Potions.Select(p => (EPotionType)p).ToList()); }
        }

        /// <summary>
        /// Completed levels "1-1" to "4-4" in percent, e.g. 7 of 16 gives 43.75.
        /// </summary>
        public float Progress
        {
            get
            {
                int completed = 0;
                foreach (CDralaviaLevelInfo level in m_LevelInfos)
                {
                    string name = level.LevelName;
                    if (level.LevelCompleted && name.Length == 3 && name[1] == '-' && name[0] >= '1' && name[0] <= '4' && name[2] >= '1' && name[2] <= '4')
                    {
                        completed++;
                    }
                }
                return completed * 100.0f / LevelCount;
            }
        }

        public void Serialize(DataArchive Ar)
        {
            Ar.Serialize(ref m_LevelInfos);
            Ar.Serialize(ref m_Barks);
            Ar.Serialize(ref m_Treelings);
            Ar.Serialize(ref m_Potions);
            Ar.Serialize(ref m_achievements);
            Ar.Serialize(ref m_usedBossHelp);

            Ar.Serialize(ref Coins);
            Ar.Serialize(ref ManaUpgrade);
            Ar.Serialize(ref SpentManaOre);
            Ar.Serialize(ref HeartUpgrade);
            Ar.Serialize(ref CurArrowCount);
            Ar.Serialize(ref BayonetUpgrade);
            Ar.Serialize(ref SpinAttack);
            Ar.Serialize(ref StompAttack);
            Ar.Serialize(ref RoundSlashAttack);
            Ar.Serialize(ref BossFrogTries);
            Ar.Serialize(ref BossWaspTries);
            Ar.Serialize(ref BossSpiderTries);
            Ar.Serialize(ref BossHyenaTries);
            Ar.Serialize(ref BossWitchTries);
            Ar.Serialize(ref StoryProgress);
            Ar.Serialize(ref Difficulty);
            Ar.Serialize(ref m_treasureCount);
            Ar.Serialize(ref m_stompKills);

            Ar.Serialize(ref FirstBottleDialogueCompleted);
            Ar.Serialize(ref m_unlockPotion);
            Ar.Serialize(ref m_usedPattyLaunch);
            Ar.Serialize(ref m_usedPotion);
        }
    }
}
