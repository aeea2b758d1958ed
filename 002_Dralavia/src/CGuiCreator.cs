/*
 * Static factory helpers that build GUI objects in the scene. Each element creator makes a new
 * named GameObject, parents it under the given object's transform when one is passed, resets its
 * local position to the origin and attaches one GUI component; only some of them return the new
 * object. CreateGuiScreen builds a root instead: an orthographic camera with the screen and
 * pixel-perfect components, plus a zero-sized element child.
 */
using UnityEngine;

public class CGuiCreator
{
	/// <summary>
	/// Adds a CGuiTextComponent only when the object has none, so calling it twice still leaves a
	/// single component. Expects a non-null parent.
	/// </summary>
	public static void CreateTextComponent(GameObject parent)
	{
		if (parent.GetComponent<CGuiTextComponent>() == null)
		{
			parent.AddComponent<CGuiTextComponent>();
		}
	}

	public static GameObject CreateGuiScreen(GameObject parent)
	{
		// Unlike the elements made below, the screen object is not zeroed after parenting, and
		// setting transform.parent keeps its world position.
		GameObject gameObject = new GameObject("GuiScreen");
		if (parent != null && gameObject != null)
		{
			gameObject.transform.parent = parent.transform;
		}
		gameObject.AddComponent<Camera>();
		Camera component = gameObject.GetComponent<Camera>();
		// An orthographic size is half the view height, so 384 shows 768 world units vertically,
		// matching the 768 target height set below. Depth 20 makes this camera render after
		// cameras of lower depth.
		component.orthographic = true;
		component.orthographicSize = 384f;
		component.depth = 20f;
		GameObject gameObject2 = new GameObject("GuiNull");
		gameObject2.transform.parent = gameObject.transform;
		// Placed 10 units along the camera's forward axis, beyond the default near clipping plane.
		gameObject2.transform.localPosition = new Vector3(0f, 0f, 10f);
		CGuiElement cGuiElement = gameObject2.AddComponent<CGuiElement>();
		cGuiElement.Size = new Vector3(0f, 0f, 0f);
		gameObject.AddComponent<CGuiScreen>();
		tk2dPixelPerfectHelper tk2dPixelPerfectHelper = gameObject.AddComponent<tk2dPixelPerfectHelper>();
		// The helper is told that the sprite collection was built for an orthographic size of 1 at
		// a height of 768, and that the target resolution height is 768, in step with the camera's
		// 768-unit view.
		tk2dPixelPerfectHelper.collectionOrthoSize = 1f;
		tk2dPixelPerfectHelper.collectionTargetHeight = 768;
		tk2dPixelPerfectHelper.targetResolutionHeight = 768f;
		return gameObject;
	}

	/// <summary>
	/// Called after parenting, because setting transform.parent keeps the world position. Without
	/// this, the local position would be the parent's offset negated.
	/// </summary>
	public static void ZeroRelativePosition(GameObject go)
	{
		if ((bool)go.transform)
		{
			go.transform.localPosition = new Vector3(0f, 0f, 0f);
		}
	}

	public static void CreateGuiElement(GameObject parent)
	{
		GameObject gameObject = new GameObject("GuiElement");
		if (parent != null && gameObject != null)
		{
			gameObject.transform.parent = parent.transform;
		}
		ZeroRelativePosition(gameObject);
		gameObject.AddComponent<CGuiElement>();
	}

	public static void CreateGuiList(GameObject parent)
	{
		// This list object is named GuiElement, the same name CreateGuiElement uses; only the
		// attached component tells the two apart.
		GameObject gameObject = new GameObject("GuiElement");
		if (parent != null && gameObject != null)
		{
			gameObject.transform.parent = parent.transform;
		}
		ZeroRelativePosition(gameObject);
		gameObject.AddComponent<CGuiList>();
	}

	public static GameObject CreateGuiImage(GameObject parent)
	{
		GameObject gameObject = new GameObject("GuiImage");
		if (parent != null && gameObject != null)
		{
			gameObject.transform.parent = parent.transform;
		}
		ZeroRelativePosition(gameObject);
		gameObject.AddComponent<CGuiImage>();
		return gameObject;
	}

	public static GameObject CreateGuiScreenDarkener(GameObject parent)
	{
		GameObject gameObject = new GameObject("GuiScreenDarkener");
		if (parent != null && gameObject != null)
		{
			gameObject.transform.parent = parent.transform;
		}
		ZeroRelativePosition(gameObject);
		gameObject.AddComponent<CGuiScreenDarkener>();
		return gameObject;
	}

	public static void CreateGuiButton(GameObject parent)
	{
		GameObject gameObject = new GameObject("GuiButton");
		if (parent != null && gameObject != null)
		{
			gameObject.transform.parent = parent.transform;
		}
		ZeroRelativePosition(gameObject);
		gameObject.AddComponent<CGuiButton>();
	}

	public static void CreateGuiProductButton(GameObject parent)
	{
		GameObject gameObject = new GameObject("GuiProductButton");
		if (parent != null && gameObject != null)
		{
			gameObject.transform.parent = parent.transform;
		}
		ZeroRelativePosition(gameObject);
		gameObject.AddComponent<CGuiProductButton>();
	}

	public static void CreateGuiBackButton(GameObject parent)
	{
		GameObject gameObject = new GameObject("GuiBackButton");
		if (parent != null && gameObject != null)
		{
			gameObject.transform.parent = parent.transform;
		}
		ZeroRelativePosition(gameObject);
		gameObject.AddComponent<CGuiBackButton>();
	}

	public static GameObject CreateGuiTextBox(GameObject parent)
	{
		GameObject gameObject = new GameObject("GuiTextBox");
		if (parent != null && gameObject != null)
		{
			gameObject.transform.parent = parent.transform;
		}
		ZeroRelativePosition(gameObject);
		gameObject.AddComponent<CGuiTextBox>();
		return gameObject;
	}

	public static GameObject CreateGuiButtonGroup(GameObject parent)
	{
		GameObject gameObject = new GameObject("GuiButtonGroup");
		if (parent != null && gameObject != null)
		{
			gameObject.transform.parent = parent.transform;
		}
		ZeroRelativePosition(gameObject);
		gameObject.AddComponent<CGuiButtonGroup>();
		return gameObject;
	}

	public static GameObject CreateGuiImageSliced(GameObject parent)
	{
		GameObject gameObject = new GameObject("GuiImageSliced");
		if (parent != null && gameObject != null)
		{
			gameObject.transform.parent = parent.transform;
		}
		ZeroRelativePosition(gameObject);
		gameObject.AddComponent<CGuiImageSliced>();
		return gameObject;
	}
}
