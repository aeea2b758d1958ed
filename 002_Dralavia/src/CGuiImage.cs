/*
 * GUI element drawn with a tk2d sprite. It makes sure a sprite exists on start, derives Size from
 * the sprite's data, and rescales the sprite so that Size matches a requested width, height or
 * both. Alignment changes reach the sprite through UpdateVertices as an anchor offset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CGuiImage : CGuiElement
{
	/// <summary>
	/// Typed as the base sprite so that a sliced sprite can be held; the Sprite getter then returns
	/// null, since it casts to tk2dSprite.
	/// </summary>
	protected tk2dBaseSprite m_Sprite;

	public tk2dSprite Sprite
	{
		get
		{
			if (m_Sprite == null)
			{
				m_Sprite = base.gameObject.GetComponent<tk2dSprite>();
			}
			return m_Sprite as tk2dSprite;
		}
		set
		{
			m_Sprite = value;
		}
	}

	/// <summary>
	/// Reads the m_Sprite field, which Start or the Sprite getter fills, and does nothing before
	/// then. Non-legacy sliced sprites use their dimensions. Other sprites take width from vertex 1
	/// minus vertex 0 and height from vertex 2 minus vertex 1, times scale: x values 0 and 64 at
	/// scale 2 give a width of 128.
	/// </summary>
	public void RecalculateSize()
	{
		if ((bool)m_Sprite)
		{
			bool flag = true;
			if (m_Sprite is tk2dSlicedSprite)
			{
				tk2dSlicedSprite tk2dSlicedSprite = m_Sprite as tk2dSlicedSprite;
				if (!tk2dSlicedSprite.legacyMode)
				{
					flag = false;
					Size = tk2dSlicedSprite.dimensions;
				}
			}
			if (flag)
			{
				tk2dSpriteDefinition tk2dSpriteDefinition = m_Sprite.collection.spriteDefinitions[m_Sprite.spriteId];
				if (tk2dSpriteDefinition != null && tk2dSpriteDefinition.positions.Length >= 4)
				{
					Vector2 size = default(Vector2);
					size.x = (tk2dSpriteDefinition.positions[1].x - tk2dSpriteDefinition.positions[0].x) * m_Sprite.scale.x;
					size.y = (tk2dSpriteDefinition.positions[2].y - tk2dSpriteDefinition.positions[1].y) * m_Sprite.scale.y;
					Size = size;
				}
			}
		}
	}

	/// <summary>
	/// Replaces the shared mesh with a private copy, so that edits to it stay on this object.
	/// </summary>
	public void InstantiateMesh()
	{
		base.GetComponent<MeshFilter>().mesh = Object.Instantiate(base.GetComponent<MeshFilter>().sharedMesh);
	}

	public override void Start()
	{
		// Runs before the base Start so the sprite already exists when OnResize and the renderer
		// lookup run.
		CheckAndAddComponent();
		base.Start();
	}

	protected virtual void CheckAndAddComponent()
	{
		m_Sprite = base.gameObject.GetComponent<tk2dSprite>();
		if (!m_Sprite)
		{
			m_Sprite = base.gameObject.AddComponent<tk2dSprite>();
		}
	}

	/// <summary>
	/// Uniform scale by target/current width. For example, 200 over a measured width of 100 scales
	/// the sprite by 2, and Size with it. A zero measured width divides by zero.
	/// </summary>
	public void ScaleToHSize(float _fSizeH)
	{
		RecalculateSize();
		float num = _fSizeH / m_vSize.x;
		m_Sprite.scale *= num;
		Vector3 size = Size;
		size *= num;
		Size = size;
	}

	public void ScaleToVSize(float _fSizeV)
	{
		RecalculateSize();
		float num = _fSizeV / m_vSize.y;
		m_Sprite.scale *= num;
		Vector3 size = Size;
		size *= num;
		Size = size;
	}

	public void ScaleToSize(Vector2 _NewSize)
	{
		RecalculateSize();
		// Per-axis factors: going from 100x50 to 200x25 multiplies the scale by 2 in x and by 0.5
		// in y.
		float num = _NewSize.x / m_vSize.x;
		float num2 = _NewSize.y / m_vSize.y;
		Vector3 scale = m_Sprite.scale;
		scale.x *= num;
		scale.y *= num2;
		m_Sprite.scale = scale;
		Size = _NewSize;
	}

	public void ScaleToSize(float _fSizeX, float _fSizeY)
	{
		ScaleToSize(new Vector2(_fSizeX, _fSizeY));
	}

	public override void UpdateVertices()
	{
		if ((bool)m_Sprite)
		{
			m_Sprite.AnchorOffset = GetRelativeAnchor();
			// The anchor is divided by the sprite's scale per axis, so anchor (50,-20,0) at scale
			// (2,2,1) becomes (25,-10,0).
			m_Sprite.AnchorOffset = new Vector3(m_Sprite.AnchorOffset.x / m_Sprite.scale.x, m_Sprite.AnchorOffset.y / m_Sprite.scale.y, m_Sprite.AnchorOffset.z / m_Sprite.scale.z);
			m_Sprite.UpdateVertices();
		}
	}
}
