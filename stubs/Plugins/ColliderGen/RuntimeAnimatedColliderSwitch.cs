// Stand-in for 2D ColliderGen's RuntimeAnimatedColliderSwitch (outside asset): the game only
// fetches it and switches it on and off, which turns its animated collider shape on and off.
using UnityEngine;

public partial class RuntimeAnimatedColliderSwitch : MonoBehaviour
{
	/// <summary>
	/// Turns on the PolygonCollider2D of the sprite frame shown; without art there is one frame, the
	/// first shape. Until it is switched on, and once switched off, no shape is on.
	/// </summary>
	void Awake()
	{
		OnDisable();
	}

	void OnEnable()
	{
		PolygonCollider2D[] shapes = GetComponents<PolygonCollider2D>();
		for (int i = 0; i < shapes.Length; i++)
		{
			shapes[i].enabled = i == 0;
		}
	}

	void OnDisable()
	{
		foreach (PolygonCollider2D shape in GetComponents<PolygonCollider2D>())
		{
			shape.enabled = false;
		}
	}
}
