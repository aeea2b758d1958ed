/*
 * Base GUI element: a sized, aligned rectangle that keeps its own doubly linked list of child
 * elements alongside Unity's transform hierarchy. An element joins the element on its parent
 * transform when enabled or started, and leaves that list when disabled; SetParent moves both the
 * transform and the list entry. Two recursive passes run down this list. ScreenUpdate runs the
 * children before the element's update receiver, and ScreenPostUpdate copies the parent's
 * effective enabled and render flags down and then syncs the Unity renderer. Hit testing, gizmo
 * outlines and subclass sprite placement all use the rectangle given by Size and
 * GetRelativeAnchor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CGuiElement : CGuiCallbackReceiver
{
	public enum EAlignH
	{
		Left,
		Center,
		Right
	}

	public enum EAlignV
	{
		Top,
		Center,
		Bottom
	}

	/// <summary>
	/// When set, outlines are drawn for every scene camera, not only when the current camera is
	/// this element's GUI camera.
	/// </summary>
	public static bool DrawGizmosEditor;

	protected bool m_bDirty = true;

	/// <summary>
	/// Width and height in local units, 100 by 100 by default. Size wraps this field and also calls
	/// OnResize.
	/// </summary>
	[SerializeField]
	public Vector2 m_vSize = new Vector2(100f, 100f);

	[SerializeField]
	private EAlignH m_eAlignH = EAlignH.Center;

	[SerializeField]
	private EAlignV m_eAlignV = EAlignV.Center;

	[SerializeField]
	private bool m_bRenderActive = true;

	/// <summary>
	/// Inherited flags are not serialized; UpdateGuiStates refreshes them from the parent's
	/// effective values during ScreenPostUpdate.
	/// </summary>
	private bool m_bRenderActiveInherited = true;

	[SerializeField]
	private bool m_bEnabled = true;

	private bool m_bEnabledInherited = true;

	/// <summary>
	/// Updated only on elements without a Renderer, which copy their parent's IsVisible result in
	/// UpdateParent.
	/// </summary>
	private bool m_bVisible = true;

	/// <summary>
	/// Child list links: the parent holds the first and last child, and siblings point at each
	/// other. All of them are null while the element is unlinked.
	/// </summary>
	protected CGuiElement m_Parent;

	protected CGuiElement m_FirstChild;

	protected CGuiElement m_LastChild;

	protected CGuiElement m_Next;

	protected CGuiElement m_Prev;

	private CGuiTextComponent m_ElemTextComponent;

	private CGuiScreen m_Screen;

	private Renderer m_Renderer;

	private Collider m_Collider;

	private IScreenUpdateReceiver m_ScreenUpdateReceiver;

	/// <summary>
	/// Walks the list for this exact element, unlinks it, and moves the first or last child pointer
	/// when it sat at an end. Returns false for null or a non-child. The removed element's own
	/// links are cleared so that AppendChild can add it again cleanly.
	/// </summary>
	protected bool RemoveChild(CGuiElement _RemoveMe)
	{
		if (_RemoveMe != null)
		{
			for (CGuiElement cGuiElement = m_FirstChild; cGuiElement != null; cGuiElement = cGuiElement.m_Next)
			{
				if (cGuiElement == _RemoveMe)
				{
					CGuiElement next = cGuiElement.m_Next;
					CGuiElement prev = cGuiElement.m_Prev;
					if ((bool)prev)
					{
						prev.m_Next = next;
					}
					else
					{
						m_FirstChild = next;
					}
					if ((bool)next)
					{
						next.m_Prev = prev;
					}
					else
					{
						m_LastChild = prev;
					}
					cGuiElement.m_Parent = null;
					cGuiElement.m_Next = null;
					cGuiElement.m_Prev = null;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Appends at the tail in constant time. It does not remove the child from another parent's
	/// list, which is why SetParent calls RemoveChild on the old parent first.
	/// </summary>
	protected void AppendChild(CGuiElement _NewChild)
	{
		if (_NewChild == null)
		{
			return;
		}
		CGuiElement lastChild = m_LastChild;
		// Empty list: only the first and last pointers need setting, because the child's own links
		// are still cleared.
		if (lastChild == null)
		{
			_NewChild.m_Parent = this;
			m_FirstChild = _NewChild;
			m_LastChild = _NewChild;
			return;
		}
		_NewChild.m_Prev = lastChild;
		lastChild.m_Next = _NewChild;
		_NewChild.m_Parent = this;
		m_LastChild = _NewChild;
	}

	/// <summary>
	/// Asserts, while walking the list, that no child appears twice.
	/// </summary>
	protected void CheckForDoubleEntries()
	{
		HashSet<CGuiElement> hashSet = new HashSet<CGuiElement>();
		for (CGuiElement cGuiElement = m_FirstChild; cGuiElement != null; cGuiElement = cGuiElement.m_Next)
		{
			CDralaviaDebug.Assert(hashSet.Add(cGuiElement), "Entry already in list!: " + cGuiElement.name);
		}
	}

	public Vector2 Size
	{
		get
		{
			return m_vSize;
		}
		set
		{
			m_vSize = value;
			OnResize();
		}
	}

	public bool RenderActiveInherited
	{
		get
		{
			return m_bRenderActiveInherited;
		}
	}

	/// <summary>
	/// Write-only shortcut that sets both own flags; the inherited flags are left unchanged.
	/// </summary>
	public bool Activated
	{
		set
		{
			RenderActive = value;
			Enabled = value;
		}
	}

	public bool EnabledInherited
	{
		get
		{
			return m_bEnabledInherited;
		}
		protected set
		{
			m_bEnabledInherited = value;
		}
	}

	public IScreenUpdateReceiver ScreenUpdateReceiver
	{
		get
		{
			return m_ScreenUpdateReceiver;
		}
		set
		{
			m_ScreenUpdateReceiver = value;
		}
	}

	protected void SetCollider(Collider _Collider)
	{
		m_Collider = _Collider;
	}

	protected Renderer GetRenderer()
	{
		return m_Renderer;
	}

	/// <summary>
	/// Moves the transform to the scene root first; SetParent(null) then takes the element out of
	/// the old parent's list. Returns that old parent, or null.
	/// </summary>
	public CGuiElement ClearParent()
	{
		CGuiElement parent = m_Parent;
		base.transform.parent = null;
		SetParent((CGuiElement)null);
		return parent;
	}

	public void SetParent(Transform _Parent)
	{
		CGuiElement cGuiElement = null;
		if (_Parent != null)
		{
			cGuiElement = _Parent.GetComponent<CGuiElement>();
		}
		SetParent(cGuiElement);
	}

	/// <summary>
	/// With a live parent, the transform moves under it, and the list entry moves only when the
	/// parent actually changes, so setting the same parent again leaves the list alone. A null or
	/// destroyed parent unlinks the element and moves the transform to the scene root. Returns the
	/// previous list parent.
	/// </summary>
	public CGuiElement SetParent(CGuiElement _Parent)
	{
		CGuiElement parent = m_Parent;
		if ((bool)_Parent)
		{
			base.transform.parent = _Parent.transform;
			if (parent != _Parent)
			{
				if (parent != null)
				{
					parent.RemoveChild(this);
				}
				if (_Parent != null)
				{
					_Parent.AppendChild(this);
				}
			}
		}
		else
		{
			if (parent != null)
			{
				parent.RemoveChild(this);
			}
			m_Parent = null;
			base.transform.parent = null;
		}
		return parent;
	}

	public CGuiElement GetParent()
	{
		return m_Parent;
	}

	/// <summary>
	/// Looks only at the immediate parent transform. If that transform has no CGuiElement, the
	/// element stays unlinked even when an element exists further up. Does nothing when the element
	/// is already linked.
	/// </summary>
	protected void SetDefaultParent()
	{
		if ((bool)m_Parent)
		{
			return;
		}
		Transform parent = base.gameObject.transform.parent;
		CGuiElement cGuiElement = null;
		if (parent != null)
		{
			cGuiElement = parent.GetComponent<CGuiElement>();
		}
		if (cGuiElement != null)
		{
			SetParent(cGuiElement);
		}
	}

	private void OnEnable()
	{
		SetDefaultParent();
	}

	/// <summary>
	/// The transform stays where it is, but the element leaves the parent's list, so the parent's
	/// passes no longer reach it. OnEnable links it back.
	/// </summary>
	private void OnDisable()
	{
		CGuiElement parent = m_Parent;
		if (parent != null)
		{
			parent.RemoveChild(this);
		}
		m_Parent = null;
	}

	public virtual EAlignV AlignV
	{
		get
		{
			return m_eAlignV;
		}
		set
		{
			m_eAlignV = value;
			UpdateVertices();
		}
	}

	public EAlignH AlignH
	{
		get
		{
			return m_eAlignH;
		}
		set
		{
			m_eAlignH = value;
			UpdateVertices();
		}
	}

	public bool Enabled
	{
		get
		{
			// Effective value: the own flag AND the flag inherited from the parent. The setter
			// changes only the own flag, and children see the change after the next
			// ScreenPostUpdate.
			return m_bEnabled && m_bEnabledInherited;
		}
		set
		{
			m_bEnabled = value;
		}
	}

	public bool RenderActive
	{
		get
		{
			return m_bRenderActive && m_bRenderActiveInherited;
		}
		set
		{
			m_bRenderActive = value;
		}
	}

	public bool OwnRenderActive
	{
		get
		{
			return m_bRenderActive;
		}
	}

	public bool OwnEnabled
	{
		get
		{
			return m_bEnabled;
		}
	}

	/// <summary>
	/// Offset from the pivot to the rectangle's centre. A Left-aligned element 100 wide gets x =
	/// 50, so it spans 0 to 100. Top with height 40 gives y = -20, spanning -40 to 0. Center leaves
	/// that axis at 0.
	/// </summary>
	public Vector3 GetRelativeAnchor()
	{
		float x = 0f;
		float y = 0f;
		switch (m_eAlignH)
		{
		case EAlignH.Left:
			x = Size.x * 0.5f;
			break;
		case EAlignH.Right:
			x = Size.x * -0.5f;
			break;
		}
		switch (m_eAlignV)
		{
		case EAlignV.Top:
			y = Size.y * -0.5f;
			break;
		case EAlignV.Bottom:
			y = Size.y * 0.5f;
			break;
		}
		return new Vector3(x, y, 0f);
	}

	public virtual void UpdateVertices()
	{
	}

	protected virtual void OnResize()
	{
	}

	private CGuiTextComponent GuiTextComponent
	{
		get
		{
			// Walks up from this object to the root and returns the first CGuiTextComponent found,
			// or null.
			for (GameObject gameObject = base.gameObject; (bool)gameObject; gameObject = gameObject.transform.parent.gameObject)
			{
				MonoBehaviour x = gameObject.GetComponent<CGuiTextComponent>();
				if ((bool)x)
				{
					return x as CGuiTextComponent;
				}
				if (!gameObject.transform.parent)
				{
					break;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Clamps the screen position to the camera's view rect before converting it to world space,
	/// then tests this element and, failing that, its descendants. Returns false when no GuiScreen
	/// camera is found above.
	/// </summary>
	public bool HitTestSelfAndChilds(Vector3 _vPos)
	{
		Camera camera = GetCamera();
		if ((bool)camera)
		{
			Vector3 vWorldPos = camera.ScreenToWorldPoint(CUnityUtils.ClampCameraViewRect(camera, _vPos));
			if (HitTestWorldCoords(vWorldPos))
			{
				return true;
			}
			return HitTestChildsWorldCoords(vWorldPos);
		}
		return false;
	}

	public bool HitTestChildsWorldCoords(Vector3 _vViewPortPos)
	{
		// GetComponentsInChildren searches the whole transform subtree including this object,
		// which the self check skips; inactive objects are left out by default. This test uses the
		// transform tree, not the child list.
		CGuiElement[] componentsInChildren = base.gameObject.GetComponentsInChildren<CGuiElement>();
		foreach (CGuiElement cGuiElement in componentsInChildren)
		{
			if ((bool)cGuiElement && cGuiElement != this && cGuiElement.HitTestWorldCoords(_vViewPortPos))
			{
				return true;
			}
		}
		return false;
	}

	public bool HitTest(Vector3 _vPos)
	{
		Camera camera = GetCamera();
		if ((bool)camera)
		{
			Vector3 vWorldPos = camera.ScreenToWorldPoint(CUnityUtils.ClampCameraViewRect(camera, _vPos));
			return HitTestWorldCoords(vWorldPos);
		}
		return false;
	}

	public virtual bool HitTestWorldCoords(Vector3 _vWorldPos)
	{
		return HitTestWorldCoords(_vWorldPos, Size);
	}

	/// <summary>
	/// Local-space test with inclusive edges. For size 100x40 centred at the pivot, x in [-50, 50]
	/// and y in [-20, 20] hit.
	/// </summary>
	public bool HitTestWorldCoords(Vector3 _vWorldPos, Vector2 _size)
	{
		// Converts to local space so that position, rotation and scale are all honoured; z is
		// ignored.
		_vWorldPos = base.transform.InverseTransformPoint(_vWorldPos);
		Vector3 relativeAnchor = GetRelativeAnchor();
		float num = relativeAnchor.x - _size.x * 0.5f;
		float num2 = relativeAnchor.x + _size.x * 0.5f;
		float num3 = relativeAnchor.y - _size.y * 0.5f;
		float num4 = relativeAnchor.y + _size.y * 0.5f;
		if (_vWorldPos.x >= num && _vWorldPos.x <= num2 && _vWorldPos.y >= num3 && _vWorldPos.y <= num4)
		{
			return true;
		}
		return false;
	}

	public Collider GetCollider()
	{
		if ((bool)m_Collider)
		{
			return m_Collider;
		}
		m_Collider = base.gameObject.GetComponent<Collider>();
		return m_Collider;
	}

	/// <summary>
	/// Links to the parent element and lets subclasses size themselves. In play mode only, it then
	/// applies the position adjustment once to the starting world position. Finally it caches the
	/// renderer and syncs it with RenderActive.
	/// </summary>
	public virtual void Start()
	{
		SetDefaultParent();
		OnResize();
		if ((bool)base.gameObject)
		{
			CGuiPositionAdjComponent component = base.gameObject.GetComponent<CGuiPositionAdjComponent>();
			if ((bool)component && Application.isPlaying)
			{
				base.transform.position = component.Init(base.transform.position);
			}
		}
		if (!m_Renderer)
		{
			m_Renderer = base.gameObject.GetComponent<Renderer>();
		}
		UpdateUnityRendererState();
	}

	/// <summary>
	/// Tests only the own enabled flag, not the inherited one. Children are updated before this
	/// element's receiver.
	/// </summary>
	public virtual void ScreenUpdate()
	{
		if (m_bEnabled)
		{
			ScreenUpdateChilds();
			if (m_ScreenUpdateReceiver != null)
			{
				m_ScreenUpdateReceiver.ScreenUpdate();
			}
		}
	}

	protected void ScreenUpdateChilds()
	{
		for (CGuiElement cGuiElement = m_FirstChild; cGuiElement != null; cGuiElement = cGuiElement.m_Next)
		{
			cGuiElement.ScreenUpdate();
		}
	}

	/// <summary>
	/// Runs parent first, then children, and each child receives this element after its flags were
	/// refreshed. A hidden ancestor therefore reaches the whole subtree in one pass: if A hides
	/// itself, B under A reads false from A, and C under B reads false from B.
	/// </summary>
	public virtual void ScreenPostUpdate(CGuiElement _Parent)
	{
		UpdateGuiStates(_Parent);
		UpdateUnityRendererState();
		ScreenPostUpdateChilds();
	}

	protected void UpdateGuiStates(CGuiElement _Parent)
	{
		// Root elements, called with null, keep their last inherited values, which start as true.
		if ((bool)_Parent)
		{
			m_bRenderActiveInherited = _Parent.RenderActive;
			m_bEnabledInherited = _Parent.Enabled;
		}
	}

	protected void ScreenPostUpdateChilds()
	{
		for (CGuiElement cGuiElement = m_FirstChild; cGuiElement != null; cGuiElement = cGuiElement.m_Next)
		{
			cGuiElement.ScreenPostUpdate(this);
		}
	}

	/// <summary>
	/// Writes renderer.enabled only when it differs from RenderActive. Elements without a renderer
	/// take their parent's visibility instead.
	/// </summary>
	public void UpdateUnityRendererState()
	{
		if ((bool)GetRenderer())
		{
			bool enabled = GetRenderer().enabled;
			bool renderActive = RenderActive;
			if (enabled != renderActive)
			{
				GetRenderer().enabled = renderActive;
			}
		}
		else
		{
			UpdateParent();
		}
	}

	protected void UpdateParent()
	{
		CGuiElement parent = GetParent();
		if ((bool)parent)
		{
			m_bVisible = parent.IsVisible();
		}
	}

	protected virtual void OnDrawGizmosSelected()
	{
		DrawElementGizmos(Color.red);
	}

	protected virtual void OnDrawGizmos()
	{
		DrawElementGizmos(Color.green);
	}

	/// <summary>
	/// Draws the outline only in the editor. It skips elements with zero size, and skips cameras
	/// other than this element's GUI camera unless DrawGizmosEditor is set.
	/// </summary>
	protected void DrawElementGizmos(Color _GizmoColor)
	{
		if (!CDralaviaAppInfo.IsInEditor())
		{
			return;
		}
		if (Size.x > 0f || Size.y > 0f)
		{
			if (!(Camera.current == GetCamera()) && !DrawGizmosEditor)
			{
				return;
			}
			Vector3[] array = new Vector3[4];
			Vector3 vector = (Vector3)Size;
			// Height is negated so that, starting at anchor minus (w/2, -h/2), the corners run
			// top-left, top-right, bottom-right, bottom-left. A centred 100x40 element gives
			// (-50,20), (50,20), (50,-20), (-50,-20).
			vector.y = 0f - vector.y;
			Vector3 vector2 = GetRelativeAnchor();
			vector2 -= vector * 0.5f;
			array[0] = base.transform.TransformPoint(vector2);
			array[1] = base.transform.TransformPoint(vector2 + new Vector3(vector.x, 0f, 0f));
			array[2] = base.transform.TransformPoint(vector2 + vector);
			array[3] = base.transform.TransformPoint(vector2 + new Vector3(0f, vector.y, 0f));
			Color color = Gizmos.color;
			Gizmos.color = _GizmoColor;
			Gizmos.DrawLine(array[0], array[1]);
			Gizmos.DrawLine(array[1], array[2]);
			Gizmos.DrawLine(array[2], array[3]);
			Gizmos.DrawLine(array[3], array[0]);
			// The colour is restored before the sphere, so the 3-unit pivot marker uses the
			// previous gizmo colour.
			Gizmos.color = color;
			Gizmos.DrawSphere(base.transform.TransformPoint(0f, 0f, 0f), 3f);
		}
	}

	public void DrawDebugFrame()
	{
		DrawDebugFrame(new Vector3(0f, 0f, 0f));
	}

	/// <summary>
	/// Same outline shifted by a local offset. It is drawn only for an enabled renderer and does
	/// not change the gizmo colour.
	/// </summary>
	public void DrawDebugFrame(Vector3 _vOffset)
	{
		Renderer component = GetComponent<Renderer>();
		if (CDralaviaAppInfo.IsInEditor() && (Size.x > 0f || Size.y > 0f) && (bool)component && component.enabled)
		{
			Vector3[] array = new Vector3[4];
			Vector3 vector = (Vector3)Size;
			vector.y = 0f - vector.y;
			Vector3 relativeAnchor = GetRelativeAnchor();
			_vOffset += relativeAnchor;
			_vOffset -= vector * 0.5f;
			array[0] = base.transform.TransformPoint(_vOffset);
			array[1] = base.transform.TransformPoint(_vOffset + new Vector3(vector.x, 0f, 0f));
			array[2] = base.transform.TransformPoint(_vOffset + vector);
			array[3] = base.transform.TransformPoint(_vOffset + new Vector3(0f, vector.y, 0f));
			Gizmos.DrawLine(array[0], array[1]);
			Gizmos.DrawLine(array[1], array[2]);
			Gizmos.DrawLine(array[2], array[3]);
			Gizmos.DrawLine(array[3], array[0]);
		}
	}

	public Camera GetCamera()
	{
		CGuiScreen screen = GetScreen();
		if ((bool)screen)
		{
			return screen.GetComponent<Camera>();
		}
		return null;
	}

	/// <summary>
	/// Found once by walking up the hierarchy and then cached. A missing or destroyed screen is
	/// searched for again on the next call.
	/// </summary>
	public CGuiScreen GetScreen()
	{
		if (!m_Screen && (bool)base.gameObject)
		{
			m_Screen = GetScreen(base.gameObject);
		}
		return m_Screen;
	}

	/// <summary>
	/// Checks the object itself before its ancestors, and returns null when nothing up to the root
	/// has a CGuiScreen.
	/// </summary>
	public static CGuiScreen GetScreen(GameObject _Object)
	{
		while ((bool)_Object)
		{
			CGuiScreen component = _Object.GetComponent<CGuiScreen>();
			if ((bool)component)
			{
				return component;
			}
			if (!_Object.transform.parent)
			{
				break;
			}
			_Object = _Object.transform.parent.gameObject;
		}
		return null;
	}

	protected bool IsVisible()
	{
		return m_bVisible && RenderActive;
	}

	public void PlayAnimQueued(string _AnimName)
	{
		Animation component = GetComponent<Animation>();
		if ((bool)component)
		{
			// PlayNow starts the queued clip at once instead of waiting for the other clips to
			// finish.
			component.PlayQueued(_AnimName, QueueMode.PlayNow);
		}
	}

	public void StopAnim(string _AnimName)
	{
		Animation component = GetComponent<Animation>();
		if ((bool)component)
		{
			component.Stop();
		}
	}

	/// <summary>
	/// Recurses only through children that carry a CGuiElement; a child without one ends the
	/// recursion down that branch.
	/// </summary>
	public void SetLayer(int _Layer)
	{
		base.gameObject.layer = _Layer;
		SetLayerChilds(_Layer);
	}

	protected void SetLayerChilds(int _Layer)
	{
		Transform transform = base.gameObject.transform;
		int childCount = transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if ((bool)child)
			{
				GameObject gameObject = child.gameObject;
				if ((bool)gameObject)
				{
					CGuiElement component = gameObject.GetComponent<CGuiElement>();
					if ((bool)component && component != this)
					{
						component.SetLayer(_Layer);
					}
				}
			}
		}
	}

	/// <summary>
	/// Depth first: the element handles the change before its transform children, following the
	/// same branch rule as SetLayer.
	/// </summary>
	public void OnResolutionChangedRecursive()
	{
		OnResolutionChanged();
		OnResolutionChangedChilds();
	}

	public virtual void OnResolutionChanged()
	{
	}

	private void OnResolutionChangedChilds()
	{
		Transform transform = base.gameObject.transform;
		int childCount = transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child != null)
			{
				GameObject gameObject = child.gameObject;
				if (gameObject != null)
				{
					CGuiElement component = gameObject.GetComponent<CGuiElement>();
					if (component != null && component != this)
					{
						component.OnResolutionChangedRecursive();
					}
				}
			}
		}
	}

	/// <summary>
	/// The getter reads only the cached component, which the setter fills, so it returns 0 until a
	/// value has been set here. The setter looks only at this object, not at its ancestors.
	/// </summary>
	public virtual int LocaId
	{
		get
		{
			if ((bool)m_ElemTextComponent)
			{
				return m_ElemTextComponent.LocaId;
			}
			return 0;
		}
		set
		{
			if (!m_ElemTextComponent)
			{
				m_ElemTextComponent = GetComponent<CGuiTextComponent>();
			}
			CDralaviaDebug.Assert(m_ElemTextComponent, "No CGuiTextComponent available for LocaId!");
			m_ElemTextComponent.LocaId = value;
		}
	}

	/// <summary>
	/// Cached the same way as LocaId: the getter returns string.Empty until the setter has found
	/// the component.
	/// </summary>
	public virtual string Text
	{
		get
		{
			if ((bool)m_ElemTextComponent)
			{
				return m_ElemTextComponent.Text;
			}
			return string.Empty;
		}
		set
		{
			if (!m_ElemTextComponent)
			{
				m_ElemTextComponent = GetComponent<CGuiTextComponent>();
			}
			CDralaviaDebug.Assert(m_ElemTextComponent, "No CGuiTextComponent available for Text!");
			m_ElemTextComponent.Text = value;
		}
	}
}
