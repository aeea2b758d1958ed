// Stands in for the Corgi Engine asset's MoreMountains.Tools.MMDebug.
using UnityEngine;

namespace MoreMountains.Tools
{
	/// <summary>
	/// Debug helpers. Nothing is drawn; the ray is cast through Physics2D.
	/// </summary>
	public static partial class MMDebug
	{
		public static RaycastHit2D RayCast(Vector2 rayOriginPoint, Vector2 rayDirection, float rayDistance, LayerMask mask, Color color, bool drawGizmo = false)
		{
			return Physics2D.Raycast(rayOriginPoint, rayDirection, rayDistance, mask);
		}
	}
}
