/*
 * Gathers static helpers and settings shared across the game and its tilemap editor tooling.
 * Constants and static flags hold layer numbers, feature switches and gameplay values. A
 * copy-and-paste clipboard for tileset colliders and tilemap cells keeps its data in static
 * fields, so a copy call must come before the matching paste, and each copy replaces the previous
 * one. Screen tests map positions through the CameraStart camera to viewport coordinates,
 * player-scope tests compare bounds against a fixed window around a point, and raycast helpers
 * probe for ground and ladders. Further helpers read loot and AP amounts from CStaticDataManager,
 * set layers, find parent transforms and switch the active scene.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

namespace DRALAVIA
{
    public static class CGenerals
    {
        public static string TEXTS_XML = "Texts.xml";
        public const bool HighResVersion = true;
        /// <summary>
        /// Unlike the const HighResVersion, these switches are mutable statics, so they can be
        /// changed while the game runs.
        /// </summary>
        public static bool OptimizedSeasonCamera = true;
        public static bool OptimizedSeasonTilemapsRange = true;
        public static bool OptimizedSeasonObjectsEffects = true;
        public static bool OptimizedSeasonObjectsRange = true;
        public static bool OptimizedAIRaycasts = true;
        public static bool OptimizedSeasonTilemaps = false;
        public static bool OptimizedLevel = false;
        /// <summary>
        /// Three state filter for generating the tilemap-outlines on demand.
        /// </summary>
        public enum CheckState { Ignore = 5, Unset = 10, Set = 15 };

        public static string PathRessourcesFolder = "Assets/";
        public static string PathPrefabFolder = "_LevelSegments";
        #region LAYER
        public const int LAYER_DEFAULT = 0;
        public const int LAYER_PLAYER = 9;
        public const int LAYER_PLAYER_MELEE = 31;
        public const int LAYER_PROJECTILES = 12;
        public const int LAYER_PLAYER_PROJECTILES = 16;
        public const int LAYER_ENEMIES = 13;
        public const int LAYER_ENEMIES_A = 28;
        public const int LAYER_ENEMIES_B = 29;
        public const int LAYER_PLATFORMS = 8;
        public const int LAYER_INVISIBLE = 10;
        public const int LAYER_ONEWAYPLATFORMS = 11;
        public const int LAYER_LADDER = 15;
        public const int LAYER_PLATFORMS_B = 25;
        public const int LAYER_Camera_A = 26;
        public const int LAYER_Camera_B = 27;
        public const int LAYER_ONEWAYPLATFORMS_B = 30;
        public const int LAYER_MOVINGPLATFORMS = 18;
        public const int LAYER_MOVINGONEWAYPLATFORMS = 20;
        public const int LAYER_ZIPLINE = 19;
        #endregion

        public const bool DrawRaycastsGizmos = false;

        public const int HealthHeartValue = 20;

        #region COPY COLLIDER DATA

        /// <summary>
        /// Filled by CopyTilesetCollider and read by PasteSavedTilesetCollider; null until a
        /// tileset has been copied, so a paste before it is refused.
        /// </summary>
        private static List<CreativeSpore.SuperTilemapEditor.TileColliderData> m_TileColliderData = null;
        private static string m_TileColliderDataName = null;

        /// <summary>
        /// Speichert die Collider des übergebenen Tilesets in einer statischen Variable, z.B. um die Collider in andere Tilesets zu kopieren.
        /// </summary>
        /// <param name="_tileset"></param>
        public static void CopyTilesetCollider(CreativeSpore.SuperTilemapEditor.Tileset _tileset)
        {
            if (_tileset == null)
            {
                return;
            }
            
            // Each tile's collider data is cloned, so editing the tileset afterwards leaves the
            // saved copy unchanged.
            int size = _tileset.GetTilesetSize();
            m_TileColliderData = new List<CreativeSpore.SuperTilemapEditor.TileColliderData>(size);
            for (int I = 0; I < size; ++I)
            {
                m_TileColliderData.Add(_tileset.GetTile(I).collData.Clone());
            }

            m_TileColliderDataName = _tileset.name;
        }

        /// <summary>
        /// Fügt dem Tileset die einmalig gespeicherten Collider hinzu. Funktioniert nur, wenn die aktuellen Collider in die neuen kopiert wurden.
        /// Die gleiche Funktion kann auch benutzt werden um nach dem Editieren der Collider den Ursprungszustand wiederherzustellen.
        /// </summary>
        /// <param name="_tileset"></param>
        public static void PasteSavedTilesetCollider(CreativeSpore.SuperTilemapEditor.Tileset _tileset)
        {
            if (_tileset == null)
            {
                return;
            }

            // Refuses to paste before any copy, or when the tile counts differ, for example 256
            // saved entries against a 64-tile tileset.
            if (m_TileColliderData == null || _tileset.GetTilesetSize() != m_TileColliderData.Count)
            {
                CDralaviaDebug.LogError("Tileset Größe stimmt nicht mit kopierten Daten überein!");
                return;
            }

            for (int I = 0; I < m_TileColliderData.Count; ++I)
            {
                // Cloning again on paste keeps the saved list independent of the tileset, so the
                // same data can be pasted any number of times.
                _tileset.GetTile(I).collData = m_TileColliderData[I].Clone();
            }
        }

        public static void OnInspectorGUI_TilemapEditor_Collider(CreativeSpore.SuperTilemapEditor.Tileset _tileset)
        {
        }

        #endregion

        #region COPY MAP DATA

        /// <summary>
        /// Cell values are captured row by row, from MinGridY upward and within each row from
        /// MinGridX to MaxGridX; paste reads them in the same order.
        /// </summary>
        private static List<UInt32> m_TilemapData = null;
        private static string m_TilemapDataName = null;
        private static bool m_TilemapDataOverrideFlag = false;
        
        /// <summary>
        /// Speichert die Tiles der Map in einer statischen Variable, um die Settings in andere Maps zu kopieren.
        /// </summary>
        /// <param name="_tilemap"></param>
        public static void CopyTilemapMap(CreativeSpore.SuperTilemapEditor.Tilemap _tilemap)
        {
            if (_tilemap == null)
            {
                return;
            }

            // A fresh list is made for each copy, so earlier saved cells are discarded.
            m_TilemapData = new List<UInt32>();
            for (int Y = _tilemap.MinGridY; Y <= _tilemap.MaxGridY; ++Y)
            {
                for (int X = _tilemap.MinGridX; X <= _tilemap.MaxGridX; ++X)
                {
                    m_TilemapData.Add(_tilemap.GetTileData(X, Y));
                }
            }

            m_TilemapDataName = _tilemap.name;
        }

        /// <summary>
        /// Fügt der Map die einmalig gespeicherten Tiles hinzu. Funktioniert nur, wenn die aktuellen Tiles in die neuen kopiert wurden.
        /// Die gleiche Funktion kann auch benutzt werden um nach dem Editieren der Tiles den Ursprungszustand wiederherzustellen.
        /// </summary>
        /// <param name="_tilemap"></param>
        public static void PasteSavedTilemapMap(CreativeSpore.SuperTilemapEditor.Tilemap _tilemap, bool _override)
        {
            if (_tilemap == null)
            {
                return;
            }

            // Cell count of the target's bounds; for example, X from -2 to 1 and Y from 0 to 2
            // give 4 * 3 = 12 cells.
            int cells = (_tilemap.MaxGridX - _tilemap.MinGridX + 1) * (_tilemap.MaxGridY - _tilemap.MinGridY + 1);
            // Saved data may be larger than the target, and entries are consumed in order without
            // regard to the source width. With a 4-wide source and a 3-wide target, the target's
            // second row starts at the source's fourth cell of the first row.
            if (m_TilemapData == null || m_TilemapData.Count < cells)
            {
                CDralaviaDebug.LogError("Tilemap Größe stimmt nicht mit kopierten Daten überein!");
                return;
            }

            int index = 0;
            for (int Y = _tilemap.MinGridY; Y <= _tilemap.MaxGridY; ++Y)
            {
                for (int X = _tilemap.MinGridX; X <= _tilemap.MaxGridX; ++X)
                {
                    // Without _override, only cells whose current data equals UInt32.MaxValue are
                    // written. The index still advances for skipped cells, so later cells stay
                    // aligned.
                    if (_override || _tilemap.GetTileData(X, Y) == UInt32.MaxValue)
                    {
                        _tilemap.SetTileData(X, Y, m_TilemapData[index]);
                    }
                    ++index;
                }
            }
            // Refreshes the tilemap once, after all cells are set.
            _tilemap.Refresh(true, true, false, false);
        }

        public static void OnInspectorGUI_TilemapEditor_Map(CreativeSpore.SuperTilemapEditor.Tilemap _tilemap)
        {
        }
        #endregion

        #region ACTIVATE DEACTIVATE TILEMAPS
        public static void SetTilemapObjectsActive(Camera _cam, bool _active)
        {
            // The CameraStart camera selects SeasonA; any other camera selects SeasonB.
            if (_cam == CDralaviaCameraManager.Instance.CameraStart)
            {
                CDralaviaSeasonManager.Instance.SetTilemapObjectsActive(CDralaviaSeasonManager.Instance.SeasonA, _active);
            }
            else
            {
                CDralaviaSeasonManager.Instance.SetTilemapObjectsActive(CDralaviaSeasonManager.Instance.SeasonB, _active);
            }
        }
        #endregion

        #region DEFAULT EDITOR DRAWS
        public static void OnInspectorGUI_TilemapGroupEditor(CreativeSpore.SuperTilemapEditor.TilemapGroup _tilemapGroup)
        {
        }

        public static void OnInspectorGUI_TileProperties_Parameters(CreativeSpore.SuperTilemapEditor.ParameterContainer _params)
        {
        }
        #endregion

        public static bool IsCustomTile(CreativeSpore.SuperTilemapEditor.Tile _tile)
        {
            // Reads the tile's TileType parameter with 0 as the default value, and treats any
            // value other than NONE as custom.
            CDralaviaSeasonManager.CustomTileProperty type = (CDralaviaSeasonManager.CustomTileProperty)_tile.paramContainer.GetIntParam("TileType", 0);
            if (type != CDralaviaSeasonManager.CustomTileProperty.NONE)
            {
                return true;
            }
            return false;
        }

        public static bool IsOnScreen(Transform _transform)
        {
            if (CDralaviaCameraManager.Instance == null || CDralaviaCameraManager.Instance.CameraStart == null)
            {
                CDralaviaDebug.LogError("IsOnScreen: Camera invalid!");
                return false;
            }
            // Viewport coordinates run from 0 to 1 across the camera view, and the strict
            // comparisons count a point exactly on an edge as off screen.
            Vector3 point = CDralaviaCameraManager.Instance.CameraStart.WorldToViewportPoint(_transform.position);
            if (point.x > 0f && point.x < 1f && point.y > 0f && point.y < 1f)
            {
                return true;
            }
            return false;
        }

        public static bool IsOnScreen(Vector3 _pos)
        {
            // Same test for a raw position, without the camera check of the Transform overload.
            Vector3 point = CDralaviaCameraManager.Instance.CameraStart.WorldToViewportPoint(_pos);
            if (point.x > 0f && point.x < 1f && point.y > 0f && point.y < 1f)
            {
                return true;
            }
            return false;
        }

        public static bool IsOutOfVerticalScreen(Transform _transform, Vector3 _objectSize)
        {
            if (CDralaviaCameraManager.Instance == null || CDralaviaCameraManager.Instance.CameraStart == null)
            {
                return false;
            }
            // Subtracting the full size moves the tested point down and to the left of the
            // position for a positive size, so this is true only when that shifted point lies
            // above the top of the view.
            var objectScreenPos = CDralaviaCameraManager.Instance.CameraStart.WorldToViewportPoint(_transform.position - _objectSize);
            return (objectScreenPos.y > 1f);
        }

        public static bool IsOutOfVerticalDownScreen(Transform _transform, Vector3 _objectSize)
        {
            if (CDralaviaCameraManager.Instance == null || CDralaviaCameraManager.Instance.CameraStart == null)
            {
                return false;
            }
            // Uses the same shifted point as IsOutOfVerticalScreen and is true when it lies below
            // the bottom of the view.
            var objectScreenPos = CDralaviaCameraManager.Instance.CameraStart.WorldToViewportPoint(_transform.position - _objectSize);
            return (objectScreenPos.y < 0f);
        }

        public static bool IsOutOfLeftScreen(Transform _transform, Vector3 _objectSize)
        {
            if (CDralaviaCameraManager.Instance == null || CDralaviaCameraManager.Instance.CameraStart == null)
            {
                return false;
            }
            // Adds the size instead, moving the point up and to the right; a negative viewport z
            // means the point is behind the camera, which also counts as out.
            var objectScreenPos = CDralaviaCameraManager.Instance.CameraStart.WorldToViewportPoint(_transform.position + _objectSize);
            return (objectScreenPos.z < 0f || objectScreenPos.x < 0f);
        }

        public static bool IsOutOfHorizontalPlayerScope(Transform scopeMidPos, Transform _transform, Vector3 _objectSize)
        {
            // The scope is a window 8 units to each side of scopeMidPos, and the object is out
            // only when its bounds do not overlap it. With the mid at x = 0 and a size of 2, a
            // center at x = 9 gives a minimum of 8 and still counts as in, while x = 9.1 is out.
            var objectMin = _transform.position - _objectSize * 0.5f;
            var objectMax = _transform.position + _objectSize * 0.5f;
            
            if (scopeMidPos.position.x - 8f > objectMax.x || scopeMidPos.position.x + 8f < objectMin.x)
            {
                return true;
            }
            return false;
        }

        public static bool IsOutOfVerticalPlayerScope(Transform scopeMidPos, Transform _transform, Vector3 _objectSize)
        {
            // Same overlap test on the y axis, with the same 8-unit half-height.
            var objectMin = _transform.position - _objectSize * 0.5f;
            var objectMax = _transform.position + _objectSize * 0.5f;

            if (scopeMidPos.position.y - 8f > objectMax.y || scopeMidPos.position.y + 8f < objectMin.y)
            {
                return true;
            }
            return false;
        }
        
        public static Vector2 GetPlayerMidPosition()
        {
            // Lifts the player's pivot by 0.7 units; z is dropped by the Vector2 return type.
            return CDralaviaGameManager.GetInstance().Player.transform.position + new Vector3(0f, 0.7f, 0f);
        }

        public static Vector2 GetMidScreenWorldPos()
        {
            // World position of the viewport centre of CameraStart, reduced to x and y.
            return CDralaviaCameraManager.Instance.CameraStart.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0f));
        }

        public static void ShowEffect(GameObject ActivateEffect, Vector3 _pos, Quaternion _rot, Vector3 _localScale)
        {
            if (ActivateEffect != null)
            {
                GameObject effect = GameObject.Instantiate(ActivateEffect, _pos, _rot);
                // Does nothing for a null prefab; the clone's localScale is replaced with the
                // given value.
                effect.transform.localScale = _localScale;
            }
        }
        
        public static bool CheckForHoles(Vector2 _Pos, float _xDirection, float _xColliderSize, Vector2 _HoleDetectionOffset, float HoleDetectionRaycastLength, Vector3 _localScale)
        {
            // The ray origin sits ahead of the collider edge in the walking direction, lowered by
            // half the y scale and raised by the offset. For example, position (10, 5), direction
            // 1, collider width 2, offset (0.5, 0.2) and scale y 1 give (11.5, 4.7).
            var objectRayPos = new Vector2(_Pos.x + (_xDirection * (_HoleDetectionOffset.x + Mathf.Abs(_xColliderSize) / 2)), _Pos.y + _HoleDetectionOffset.y - (_localScale.y / 2));
            RaycastHit2D hit = MoreMountains.Tools.MMDebug.RayCast(objectRayPos, Vector2.down, HoleDetectionRaycastLength, 1 << LayerMask.NameToLayer("Platforms") |
                                                                                                                           1 << LayerMask.NameToLayer("MovingPlatforms") |
                                                                                                                           1 << LayerMask.NameToLayer("OneWayPlatforms") |
                                                                                                                           1 << LayerMask.NameToLayer("MovingOneWayPlatforms") |
                                                                                                                           1 << LayerMask.NameToLayer("PlatformsB") |
                                                                                                                           1 << LayerMask.NameToLayer("OneWayPlatformsB"), Color.green, false);
            // True means a hole: the downward ray met none of the six platform layers within
            // HoleDetectionRaycastLength.
            if (!hit)
            {
                return true;
            }
            return false;
        }

        public static bool CheckForLadder(Vector2 _Pos, Vector2 _HoleDetectionOffset, float HoleDetectionRaycastLength, Vector3 _localScale, Vector2 _direction)
        {
            var objectRayPos = new Vector2(_Pos.x, _Pos.y + _HoleDetectionOffset.y - (_localScale.y / 2));
            // Casts from the unchanged horizontal position along _direction against the ladder
            // layer only, and returns true when nothing is hit.
            RaycastHit2D hit = MoreMountains.Tools.MMDebug.RayCast(objectRayPos, _direction, HoleDetectionRaycastLength, 1 << LAYER_LADDER, Color.red, false);
            if (!hit)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Groups 0 and 1 have their own keys; any other value, including negatives, falls back to
        /// the high group.
        /// </summary>
        public static int GetLootValue(int _enemyLootGroup)
        {
            if (_enemyLootGroup == 0)
            {
                return CStaticDataManager.Instance.GetInt("CoinsEnemyGroupLow_0");
            }
            else if (_enemyLootGroup == 1)
            {
                return CStaticDataManager.Instance.GetInt("CoinsEnemyGroupNormal_1");
            }
            else
            {
                return CStaticDataManager.Instance.GetInt("CoinsEnemyGroupHigh_2");
            }
        }

        /// <summary>
        /// Groups 0 to 2 map to their own keys; any other value, including negatives, reads the
        /// super group.
        /// </summary>
        public static int GetAPValue(int _enemyAPGroup)
        {
            if (_enemyAPGroup == 0)
            {
                return CStaticDataManager.Instance.GetInt("APEnemyGroupLow");
            }
            else if (_enemyAPGroup == 1)
            {
                return CStaticDataManager.Instance.GetInt("APEnemyGroupNormal");
            }
            else if (_enemyAPGroup == 2)
            {
                return CStaticDataManager.Instance.GetInt("APEnemyGroupHigh");
            }
            else
            {
                return CStaticDataManager.Instance.GetInt("APEnemyGroupSuper");
            }
        }

        public static void SetLayerWithChilds(GameObject _obj, int _layer)
        {
            // Only the object and its direct children change layer; grandchildren keep theirs.
            _obj.layer = _layer;
            if (_obj.transform.childCount > 0)
            {
                for (int I = 0; I < _obj.transform.childCount; ++I)
                {
                    _obj.transform.GetChild(I).gameObject.layer = _layer;
                }
            }
        }

        public static float GetPlayerDifference(Vector3 _position)
        {
            // Both positions convert to Vector2, so the distance ignores depth.
            return Vector2.Distance(CDralaviaGameManager.GetInstance().Player.transform.position, _position);
        }

        public static Transform GetEnemiesParent(GameObject _ai)
        {
            // Prefers the AI's own parent and falls back to the scene object named Enemies when it
            // has none.
            if (_ai.transform.parent)
            {
                return _ai.transform.parent;
            }
            return GetEnemiesParent();
        }

        public static Transform GetEnemiesParent()
        {
            // GameObject.Find searches active objects by name; when none is found, reading
            // transform throws.
            return GameObject.Find("Enemies").transform;
        }
        
        public static void SetActiveSzene(string _szeneName)
        {
            if (string.IsNullOrEmpty(_szeneName))
            {
                CDralaviaDebug.LogError("SetActiveSzene: scene name invalid!");
                return;
            }

            // The scene must already be loaded for GetSceneByName to find it.
            Scene scene = SceneManager.GetSceneByName(_szeneName);
            SceneManager.SetActiveScene(scene);

            CDralaviaDebug.LogError("SetActiveSzene: " + _szeneName);
        }
    }
}
