using System.Linq;

namespace DRALAVIA
{
    /// <summary>
    /// Progress of one world-map level: which collectibles the level has and which are collected.
    /// An empty LevelName marks a free entry that GetLevelInfo can claim. Field order in Serialize
    /// is part of the save format.
    /// </summary>
    public class CDralaviaLevelInfo : IArchivable
    {
        public string LevelName = string.Empty;
        public bool LevelCompleted;
        public bool ShowInfoBox;

        public bool[] CollectedSeeds = new bool[5];
        public bool HasManaSource;
        public bool ManaSource;
        public bool HasGrindStone;
        public bool[] GrindStones = new bool[2];
        public bool HasBottle;
        public bool BottleCollected;

        /// <summary>
        /// Number of collected seeds.
        /// </summary>
        public int Seeds
        {
            get { return CollectedSeeds.Count(x => x); }
        }

        /// <summary>
        /// Number of collected grindstones.
        /// </summary>
        public int InfoGrindStones
        {
            get { return GrindStones.Count(x => x); }
        }

        public CDralaviaLevelInfo()
        {
        }

        /// <summary>
        /// Copies every field; the arrays are copied too, so the two infos do not share them.
        /// </summary>
        public CDralaviaLevelInfo(CDralaviaLevelInfo _info)
        {
            LevelName       = _info.LevelName;
            LevelCompleted  = _info.LevelCompleted;
            ShowInfoBox     = _info.ShowInfoBox;
            CollectedSeeds  = (bool[])_info.CollectedSeeds.Clone();
            HasManaSource   = _info.HasManaSource;
            ManaSource      = _info.ManaSource;
            HasGrindStone   = _info.HasGrindStone;
            GrindStones     = (bool[])_info.GrindStones.Clone();
            HasBottle       = _info.HasBottle;
            BottleCollected = _info.BottleCollected;
        }

        public void Serialize(DataArchive Ar)
        {
            Ar.Serialize(ref LevelName);
            Ar.Serialize(ref LevelCompleted);
            Ar.Serialize(ref ShowInfoBox);
            Ar.Serialize(ref CollectedSeeds);
            Ar.Serialize(ref HasManaSource);
            Ar.Serialize(ref ManaSource);
            Ar.Serialize(ref HasGrindStone);
            Ar.Serialize(ref GrindStones);
            Ar.Serialize(ref HasBottle);
            Ar.Serialize(ref BottleCollected);
        }
    }
}
