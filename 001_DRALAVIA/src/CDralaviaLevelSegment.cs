/*
 * Lays out copies of a tilemap prefab as children of this object, end to end along x or y
 * according to LevelManager's building type, and keeps LevelManager.LevelBounds covering them.
 * Segment size comes from the prefab's "Main" tilemap: grid width or height times cell size. When
 * a second prefab is set, each segment gets a companion at the same position, so m_LevelSegments
 * holds two entries per segment, main first, and positions and bounds count it in pairs.
 * CreateNewSegment appends one segment, Refresh rebuilds the list from the child order, and both
 * end by recomputing the bounds from the list count.
 */
using System.Collections.Generic;
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

[ExecuteInEditMode]
public class CDralaviaLevelSegment : MonoBehaviour {

    /// <summary>
    /// Prefab to spawn
    /// </summary>
    public GameObject m_LevelSegmentPrefab;

    /// <summary>
    /// If the level segment is in "Level_Middle" Layer an additional gameobject must be used for the foreground.
    /// </summary>
    public GameObject m_LevelSegmentSecPrefab;

    /// <summary>
    /// All spawned levelsegments
    /// </summary>
    public List<GameObject> m_LevelSegments;

    /// <summary>
    /// Both add methods run the same steps; the direction comes from
    /// LevelManager.Instance.m_BuildingTyp, not from which method is called.
    /// </summary>
    public void AddLevelSegmentHorizontal()
    {
        CreateNewSegment();
        // The bounds are derived from the list count, so they are refreshed only after the new
        // segment is listed.
        RefreshLevelBounds();
    }

    public void AddLevelSegmentVertical()
    {
        CreateNewSegment();
        RefreshLevelBounds();
    }

    /// <summary>
    /// Rebuilds m_LevelSegments from the current children and moves each one to its slot; does
    /// nothing without a "Main" tilemap in the prefab or without a LevelManager instance.
    /// </summary>
    public void Refresh()
    {
        // Get Tilemap group and Tilemaps
        TilemapGroup orgTileSet = m_LevelSegmentPrefab.GetComponent<TilemapGroup>();
        Tilemap orgTileMap = orgTileSet.FindTilemapByName("Main");
        if (orgTileMap == null)
        {
            return;
        }

        if (LevelManager.Instance != null)
        {
            if (m_LevelSegments == null)
            {
                m_LevelSegments = new List<GameObject>();
            }
            // The list is cleared rather than patched, so it always follows the current hierarchy
            // order.
            m_LevelSegments.Clear();

            Vector3 LevelSegmentPos = Vector3.zero;

            /// If LevelSegment generation is only one directional and there is only one level Prefab for this direction.
            if (m_LevelSegmentSecPrefab == null)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    Transform ChildLevelSegment = transform.GetChild(i);
                    if (ChildLevelSegment.GetComponent<TilemapGroup>() == null)
                    {
                        continue;
                    }

                    if (LevelManager.Instance.m_BuildingTyp == ELevelBuilding.HORZ_Building)
                    {
                        // Step between segments: GridWidth 20 and CellSize.x 0.5 give (10, 0, 0),
                        // so the third listed segment lands at x = 20.
                        LevelSegmentPos = new Vector3(orgTileMap.GridWidth * orgTileMap.CellSize.x, 0, 0);
                    }
                    else
                    {
                        LevelSegmentPos = new Vector3(0, orgTileMap.GridHeight * orgTileMap.CellSize.y, 0);
                    }
                    // The slot index is the list count before adding, so children without a
                    // TilemapGroup are skipped without leaving a gap.
                    ChildLevelSegment.transform.position = LevelSegmentPos * m_LevelSegments.Count;
                    m_LevelSegments.Add(ChildLevelSegment.gameObject);
                }
            }
            else
            {
                int Var = 0;
                // Children are read in pairs: child i is the main segment and child i + 1 its
                // companion, the order in which CreateNewSegment parents them.
                for (int i = 0; i < transform.childCount; i += 2)
                {
                    Transform ChildLevelSegment = transform.GetChild(i);
                    Transform ChildLevelSegmentVar2 = transform.GetChild(i + 1);

                    // If the first child of a pair has no TilemapGroup, the whole pair is skipped
                    // and Var does not advance.
                    if (ChildLevelSegment.GetComponent<TilemapGroup>() == null)
                    {
                        continue;
                    }

                    if (LevelManager.Instance.m_BuildingTyp == ELevelBuilding.HORZ_Building)
                    {
                        LevelSegmentPos = new Vector3(orgTileMap.GridWidth * orgTileMap.CellSize.x, 0, 0);
                    }
                    else
                    {
                        LevelSegmentPos = new Vector3(0, orgTileMap.GridHeight * orgTileMap.CellSize.y, 0);
                    }
                    ChildLevelSegment.transform.position = LevelSegmentPos * Var;
                    ChildLevelSegmentVar2.transform.position = LevelSegmentPos * Var;
                    m_LevelSegments.Add(ChildLevelSegment.gameObject);
                    m_LevelSegments.Add(ChildLevelSegmentVar2.gameObject);
                    Var++;
                }
            }
            RefreshLevelBounds();
        }
    }

    public void DeleteSegment(GameObject _delSegment)
    {
        GameObject Seg_1 = _delSegment;
        // Only this object is removed; the other segments keep their positions and the bounds stay
        // as they are until Refresh runs. DestroyImmediate removes it at once, which also works in
        // edit mode.
        m_LevelSegments.Remove(_delSegment);
        if (Seg_1 != null)
        {
            DestroyImmediate(Seg_1);
        }
    }

    private void CreateNewSegment()
    {
        GameObject Seg_1 = Instantiate(m_LevelSegmentPrefab) as GameObject;
        Seg_1.transform.SetParent(this.transform);
        Seg_1.name = m_LevelSegmentPrefab.name + "_LevelSegment_" + m_LevelSegments.Count;

        TilemapGroup orgTileSet = m_LevelSegmentPrefab.GetComponent<TilemapGroup>();
        Tilemap orgTileMap = orgTileSet.FindTilemapByName("Main");
        if (orgTileMap == null)
        {
            return;
        }

        Vector3 LevelSegmentPos = Vector3.zero;
        // Without a LevelManager the step stays zero and the new segment is placed at the origin.
        if (LevelManager.Instance != null)
        {
            if (LevelManager.Instance.m_BuildingTyp == ELevelBuilding.HORZ_Building)
            {
                LevelSegmentPos = new Vector3(orgTileMap.GridWidth * orgTileMap.CellSize.x, 0, 0);
            }
            else
            {
                LevelSegmentPos = new Vector3(0, orgTileMap.GridHeight * orgTileMap.CellSize.y, 0);
            }
        }
        // A new segment goes after all existing segments. With a second prefab the list holds
        // two entries per segment, so they are counted in pairs, as in RefreshLevelBounds.
        LevelSegmentPos = LevelSegmentPos * (m_LevelSegmentSecPrefab ? m_LevelSegments.Count / 2 : m_LevelSegments.Count);
        // Read before the main segment is listed, so the companion's name carries the same number
        // as its main segment.
        int SegmentParent = m_LevelSegments.Count;
        Seg_1.transform.position = LevelSegmentPos;
        m_LevelSegments.Add(Seg_1);

        if (m_LevelSegmentSecPrefab)
        {
            GameObject Seg_2 = Instantiate(m_LevelSegmentSecPrefab) as GameObject;
            Seg_2.transform.SetParent(this.transform);
            Seg_2.name = m_LevelSegmentSecPrefab.name + "_SecondLevelSegment_" + SegmentParent;

            TilemapGroup orgTileSetLayer2 = m_LevelSegmentSecPrefab.GetComponent<TilemapGroup>();
            Tilemap orgTileMapLayer2 = null;
            // The companion is placed and listed only if its prefab has a tilemap on the "Default"
            // sorting layer; the loop keeps the last match, but only its presence is used.
            for (int i = 0; i < orgTileSetLayer2.Tilemaps.Count; i++)
            {
                if (orgTileSetLayer2.Tilemaps[i].SortingLayerName == "Default")
                {
                    orgTileMapLayer2 = orgTileSetLayer2.Tilemaps[i];
                }
            }

            if (orgTileMapLayer2 != null)
            {
                Seg_2.transform.position = LevelSegmentPos;
                m_LevelSegments.Add(Seg_2);
            }
        }
    }

    /// <summary>
    /// Writes LevelManager.LevelBounds as a box that starts at the origin and spans all segments
    /// along the building direction.
    /// </summary>
    private void RefreshLevelBounds()
    {
        if (LevelManager.Instance != null)
        {
            TilemapGroup orgTileSet = m_LevelSegmentPrefab.GetComponent<TilemapGroup>();
            Tilemap orgTileMap = orgTileSet.FindTilemapByName("Main");

            // Segment size in world units, as the segments are placed.
            float CT_Width = orgTileMap.GridWidth * orgTileMap.CellSize.x;
            float CT_Height = orgTileMap.GridHeight * orgTileMap.CellSize.y;

            float Bounds_CenterPos_X = 0;
            float Bounds_CenterPos_Y = 0;
            float Bounds_Size_X = 0;
            float Bounds_Size_Y = 0;

            int SegCount;
            if (m_LevelSegmentSecPrefab)
            {
                // Integer division turns list entries into segments: 6 entries with a companion
                // prefab count as 3.
                SegCount = m_LevelSegments.Count / 2;
            }
            else
            {
                SegCount = m_LevelSegments.Count;
            }

            if (LevelManager.Instance.m_BuildingTyp == ELevelBuilding.HORZ_Building)
            {
                // Example: segments 10 wide and 6 high, 3 of them horizontal, give center (15, 3)
                // and size (30, 6).
                Bounds_CenterPos_X = (CT_Width * SegCount) / 2f;
                Bounds_CenterPos_Y = CT_Height / 2f;
                Bounds_Size_X = CT_Width * SegCount;
                Bounds_Size_Y = CT_Height;
            }
            else
            {
                Bounds_CenterPos_X = CT_Width / 2f;
                Bounds_CenterPos_Y = (CT_Height * SegCount) / 2f;
                Bounds_Size_X = CT_Width;
                Bounds_Size_Y = CT_Height * SegCount;
            }

            // The height gets 1 extra unit and the depth is fixed at 5, so the example above ends
            // with size (30, 7, 5).
            Bounds LevelSegBounds = new Bounds(new Vector3(Bounds_CenterPos_X, Bounds_CenterPos_Y, 0), new Vector3(Bounds_Size_X, Bounds_Size_Y + 1, 5));
            LevelManager.Instance.LevelBounds = LevelSegBounds;
        }
    }
}
