// Stand-in for 2D Toolkit's text mesh and font data (outside asset): the text mesh keeps the state
// the code sets and, as in the asset, comes with its MeshRenderer; nothing is drawn.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public partial class tk2dTextMesh : MonoBehaviour
{
	public tk2dFontData font;
	public Vector3 scale = Vector3.one;
	public TextAnchor anchor;

	/// <summary>Builds the text mesh; the stand-in draws no mesh.</summary>
	public void Init(bool forceBuild)
	{
	}
}

public partial class tk2dFontData : MonoBehaviour
{
	public Material material;
}
