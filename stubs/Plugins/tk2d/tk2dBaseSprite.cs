// Stand-in for 2D Toolkit's sprite classes (outside asset, the studio's modified build with a public
// UpdateVertices and AnchorOffset): sprites keep the state the code sets; nothing is drawn.
using UnityEngine;

public abstract partial class tk2dBaseSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData collection;
	public int spriteId;
	public Vector3 scale = Vector3.one;
	public Color color = Color.white;
	public Vector3 AnchorOffset;

	/// <summary>Rebuilds the mesh from the sprite definition; the stand-in draws no mesh.</summary>
	public virtual void UpdateVertices()
	{
	}
}

public partial class tk2dSprite : tk2dBaseSprite
{
}

public partial class tk2dSlicedSprite : tk2dBaseSprite
{
	public bool legacyMode;
	public Vector2 dimensions = new Vector2(50, 50);
}

public partial class tk2dAnimatedSprite : tk2dSprite
{
	/// <summary>Whether a clip is playing; nothing plays in the stand-in unless set.</summary>
	public bool Playing { get; set; }
}

public partial class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
}

[System.Serializable]
public partial class tk2dSpriteDefinition
{
	public Vector3[] positions = new Vector3[0];
}

public partial class tk2dPixelPerfectHelper : MonoBehaviour
{
	public float collectionOrthoSize;
	public int collectionTargetHeight;
	public float targetResolutionHeight;
}
