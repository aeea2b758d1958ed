// Stand-in for Super Tilemap Editor's TilemapGroup and Tilemap (outside asset): a tilemap keeps its
// tile data by grid cell and its grid bounds; nothing is drawn and no tile colliders are built.
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
	public partial class TilemapGroup : MonoBehaviour
	{
		/// <summary>The tilemaps among this object's children.</summary>
		public List<Tilemap> Tilemaps
		{
			get { return new List<Tilemap>(GetComponentsInChildren<Tilemap>(true)); }
		}

		public Tilemap FindTilemapByName(string name)
		{
			return Tilemaps.Find(tilemap => tilemap.name == name);
		}
	}

	public partial class Tilemap : MonoBehaviour
	{
		public Tileset Tileset;
		public Vector2 CellSize = Vector2.one;
		public string SortingLayerName = "Default";
		public int MinGridX;
		public int MinGridY;
		public int MaxGridX;
		public int MaxGridY;

		private readonly Dictionary<long, uint> m_TileData = new Dictionary<long, uint>();

		public int GridWidth { get { return MaxGridX - MinGridX + 1; } }
		public int GridHeight { get { return MaxGridY - MinGridY + 1; } }

		/// <summary>The cell's tile data, or empty (all bits set) where no tile is.</summary>
		public uint GetTileData(int gridX, int gridY)
		{
			uint data;
			return m_TileData.TryGetValue(Key(gridX, gridY), out data) ? data : uint.MaxValue;
		}

		/// <summary>Sets a cell and grows the grid bounds to hold it.</summary>
		public void SetTileData(int gridX, int gridY, uint tileData)
		{
			m_TileData[Key(gridX, gridY)] = tileData;
			MinGridX = Mathf.Min(MinGridX, gridX);
			MinGridY = Mathf.Min(MinGridY, gridY);
			MaxGridX = Mathf.Max(MaxGridX, gridX);
			MaxGridY = Mathf.Max(MaxGridY, gridY);
		}

		/// <summary>Rebuilds meshes, colliders and tile objects; the stand-in has none to build.</summary>
		public void Refresh(bool refreshMesh, bool refreshMeshCollider, bool refreshTileObjects, bool invalidateBrushes)
		{
		}

		private static long Key(int gridX, int gridY)
		{
			return ((long)gridX << 32) | (uint)gridY;
		}
	}
}
