/*
 * Keeps inspector lists that pair each TilemapGroup and Tileset found under this object with a
 * season B counterpart. SearchForNewData scans the child groups, adds an entry for each group and
 * tileset not yet listed, and drops group entries whose season A group is no longer found; tileset
 * entries are never removed. The existence checks match either column, so objects already assigned
 * as season B are not listed again as new season A entries. GetTilesetSeasonB looks up a pairing,
 * and the season name helpers label the columns from the season manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;

namespace DRALAVIA
{

    [Serializable]
    public class TilemapGroupSeasonObject
    {
        /// <summary>
        /// Set to true for each newly found group by SearchForNewData.
        /// </summary>
        public bool Create;

        [SerializeField]
        public TilemapGroup Group_SeasonA;

        [SerializeField]
        public TilemapGroup Group_SeasonB;
    }

    [Serializable]
    public class TilesetSeasonObject
    {
        [SerializeField]
        public Tileset Tileset_SeasonA;
        [SerializeField]
        public Tileset Tileset_SeasonB;
    }

    /**
     * \class CDralaviaSeasonTilemaps
     * \brief Class that needs to be added to every seasonal TilemapGroup.
     * 
     * New tilemaps are detected automatically.
     */
    [ExecuteInEditMode]
    public class CDralaviaSeasonTilemaps : MonoBehaviour
    {
        [SerializeField]
        public List<TilemapGroupSeasonObject> SeasonTilemapGroups; //!< contains all groups in hierarchy
        [SerializeField]
        public List<TilesetSeasonObject> SeasonTilesets; //!< contains all tileset in hierarchy

        [HideInInspector]
        public GameObject SeasonBFolder; //!< not used

        public bool ShowTilemapGroups;
        public bool OverwriteExistingSeasonB = true;

        /**
         * \brief Syncs script values and hierarchy.
         */
        public void SearchForNewData()
        {
            if (SeasonTilemapGroups == null)
            {
                SeasonTilemapGroups = new List<TilemapGroupSeasonObject>();
            }
            if (SeasonTilesets == null)
            {
                SeasonTilesets = new List<TilesetSeasonObject>();
            }

            // Without the includeInactive argument inactive groups are not returned, so their
            // entries are dropped by the cleanup below.
            TilemapGroup[] FoundGroups = GetComponentsInChildren<TilemapGroup>();
            foreach (TilemapGroup FoundGroup in FoundGroups)
            {
                //Group
                if (!IsExistingGroupObject(FoundGroup))
                {
                    //not existing yet. add new object
                    TilemapGroupSeasonObject GroupsObject = new TilemapGroupSeasonObject();
                    // Only the season A side is filled; season B stays empty until assigned.
                    GroupsObject.Group_SeasonA = FoundGroup;
                    GroupsObject.Create = true;
                    SeasonTilemapGroups.Add(GroupsObject);
                }

                //Tilesets
                foreach (Tilemap tileMap in FoundGroup.Tilemaps)
                {
                    // A tilemap with no tileset counts as listed whenever some entry still has an
                    // empty season B slot, since null matches null.
                    if (!IsExistingTilesetObject(tileMap.Tileset))
                    {
                        TilesetSeasonObject TilesetObject = new TilesetSeasonObject();
                        TilesetObject.Tileset_SeasonA = tileMap.Tileset;
                        SeasonTilesets.Add(TilesetObject);
                    }
                }
            }

            //delete not needed members (removed secific groups)
            List<TilemapGroupSeasonObject> ToDelete = new List<TilemapGroupSeasonObject>();
            // Removals are collected first because removing from the list inside its own foreach
            // would throw.
            foreach (TilemapGroupSeasonObject Group in SeasonTilemapGroups)
            {
                bool bFoundGroup = false;
                for (int i = 0; i < FoundGroups.Length; i++)
                {
                    // Only the season A group is compared, so an entry is dropped when its A group
                    // is gone even if its B group remains.
                    if (FoundGroups[i] == Group.Group_SeasonA)
                    {
                        bFoundGroup = true;
                        break;
                    }
                }
                if (!bFoundGroup)
                {
                    ToDelete.Add(Group);
                }
            }
            foreach (TilemapGroupSeasonObject Group in ToDelete)
            {
                SeasonTilemapGroups.Remove(Group);
            }
            ToDelete.Clear();
        }

        /**
         * \brief Check whether this Group has already been added to @ref SeasonTilemapGroups.
         * 
         * @param _group tilemap group to check for
         */
        public bool IsExistingGroupObject(TilemapGroup _group)
        {
            // Returns on the first entry that matches either column.
            foreach (TilemapGroupSeasonObject GroupObject in SeasonTilemapGroups)
            {
                if (GroupObject.Group_SeasonA == _group)
                {
                    return true;
                }
                if (GroupObject.Group_SeasonB == _group)
                {
                    return true;
                }
            }
            return false;
        }

        /**
         * \brief Check whether this Tileset has already been added to @ref SeasonTilesets.
         * 
         * @param _tileset Tileset to check for
         */
        public bool IsExistingTilesetObject(Tileset _tileset)
        {
            foreach (TilesetSeasonObject TilesetObject in SeasonTilesets)
            {
                if (TilesetObject.Tileset_SeasonA == _tileset)
                {
                    return true;
                }
                if (TilesetObject.Tileset_SeasonB == _tileset)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first matching entry's season B tileset, which is null both when no entry
        /// matches and when the pairing is not yet assigned.
        /// </summary>
        public Tileset GetTilesetSeasonB(Tileset _seasonA)
        {
            foreach (TilesetSeasonObject TilesetObject in SeasonTilesets)
            {
                if (TilesetObject.Tileset_SeasonA == _seasonA)
                {
                    return TilesetObject.Tileset_SeasonB;
                }
            }
            return null;
        }

        /**
         * \brief depending on current scene used season.
         * 
         * Normally retrieved from Manager.
         */
        public string GetSeasonNameA()
        {
            CDralaviaSeasonManager seasonMgr = CDralaviaSeasonManager.Instance;
            if (seasonMgr == null)
            {
                // When the singleton instance is null, the scene is searched for a manager
                // instead.
                seasonMgr = GameObject.FindObjectOfType<CDralaviaSeasonManager>();
            }


            // Season.A gets a fixed label; every other value uses its enum name.
            if (seasonMgr.SeasonA == CDralaviaSeasonManager.Season.A)
            {
                return "Season A";
            }
            return seasonMgr.SeasonA.ToString();
        }

        /**
         * \brief depending on current scene used season.
         * 
         * Normally retrieved from Manager.
         */
        public string GetSeasonNameB()
        {
            CDralaviaSeasonManager seasonMgr = CDralaviaSeasonManager.Instance;
            if (seasonMgr == null)
            {
                seasonMgr = GameObject.FindObjectOfType<CDralaviaSeasonManager>();
            }

            if (seasonMgr.SeasonB == CDralaviaSeasonManager.Season.A)
            {
                // As in GetSeasonNameA, Season.A maps to a fixed label and other values to their
                // enum name.
                return "Season b";
            }
            return seasonMgr.SeasonB.ToString();
        }
    }
}
