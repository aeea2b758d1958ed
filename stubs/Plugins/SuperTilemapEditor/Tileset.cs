// Stand-in for Super Tilemap Editor's Tileset, Tile, TileColliderData and ParameterContainer
// (outside asset): a tileset is a list of tiles with their collider data and parameters.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
	// A ScriptableObject in the asset; the engine stand-in has no ScriptableObject, so a plain asset object.
	public partial class Tileset : UnityEngine.Object
	{
		public List<Tile> Tiles = new List<Tile>();

		public int GetTilesetSize()
		{
			return Tiles.Count;
		}

		public Tile GetTile(int tileId)
		{
			return Tiles[tileId];
		}
	}

	[Serializable]
	public partial class Tile
	{
		public TileColliderData collData;
		public ParameterContainer paramContainer = new ParameterContainer();
	}

	[Serializable]
	public partial struct TileColliderData
	{
		public Vector2[] vertices;

		public TileColliderData Clone()
		{
			TileColliderData clone = this;
			clone.vertices = vertices == null ? null : (Vector2[])vertices.Clone();
			return clone;
		}
	}

	[Serializable]
	public partial class ParameterContainer
	{
		public List<Parameter> parameterList = new List<Parameter>();

		public int GetIntParam(string name, int defaultValue)
		{
			Parameter param = parameterList.Find(p => p.name == name);
			return param != null ? param.intValue : defaultValue;
		}
	}

	[Serializable]
	public partial class Parameter
	{
		public string name;
		public int intValue;
	}
}
