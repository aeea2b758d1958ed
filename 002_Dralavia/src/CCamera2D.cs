using UnityEngine;

/// <summary>
/// Orthographic 2D camera kept inside an arena given by its left-bottom and right-top corners.
/// Scroll input moves a target position, and every frame the ortho size and the position move
/// to their targets, clamped so the view never leaves the arena.
/// </summary>
public class CCamera2D : MonoBehaviour
{
	protected static Camera m_instanceUnityCamera;

	protected Vector2 m_vArenaLeftBottom;

	protected Vector2 m_vArenaSize;

	/// <summary>
	/// Limits of the camera centre for the current ortho size.
	/// </summary>
	protected Vector2 m_vPositionLeftBottom;

	protected Vector2 m_vPositionRightTop;

	protected float m_fOrthoSizeMin;

	protected float m_fOrthoSizeMax;

	protected float m_fOrthoSizeTargetValue;

	protected bool m_bClampCamera = true;

	private Vector2 m_vPositionTargetValue;

	private bool m_bActivated;

	private bool m_bInputBlocked;

	private bool m_bFlippedCamera;

	private bool m_bScrollingFreezeYActive;

	public Vector2 Position
	{
		get
		{
			return m_instanceUnityCamera.transform.position;
		}
	}

	public Vector2 PositionTargetValue
	{
		get
		{
			return m_vPositionTargetValue;
		}
	}

	public float OrthoSizeTargetValue
	{
		get
		{
			return m_fOrthoSizeTargetValue;
		}
	}

	public bool ClampCamera
	{
		get
		{
			return m_bClampCamera;
		}
		set
		{
			m_bClampCamera = value;
		}
	}

	public bool Activated
	{
		get
		{
			return m_bActivated;
		}
	}

	public bool InputBlocked
	{
		get
		{
			return m_bInputBlocked;
		}
		set
		{
			m_bInputBlocked = value;
		}
	}

	public bool FlippedCamera
	{
		get
		{
			return m_bFlippedCamera;
		}
	}

	/// <summary>
	/// While set, scroll input moves the camera only sideways.
	/// </summary>
	public bool ScrollingFreezeYActive
	{
		get
		{
			return m_bScrollingFreezeYActive;
		}
		set
		{
			m_bScrollingFreezeYActive = value;
		}
	}

	/// <summary>
	/// Uses the main camera, or creates one when the scene has none, and makes it orthographic.
	/// </summary>
	public static void InitCamera(out Camera _camera)
	{
		_camera = Camera.main;
		if (_camera == null)
		{
			_camera = new GameObject("Camera2D").AddComponent<Camera>();
		}
		_camera.orthographic = true;
	}

	internal static void ResetInternal()
	{
		m_instanceUnityCamera = null;
	}

	public virtual void Activate(Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos, CameraType _cameraType, float _initOrthoSize)
	{
		Activate(_leftBottomBorderPos, _rightTopRightPos, _initOrthoSize, false, m_instanceUnityCamera.cullingMask, _cameraType);
	}

	public void Activate(Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos, float _initOrthoSize, bool _cameraFlipped, int _cullingmask, CameraType _cameraType)
	{
		m_vArenaLeftBottom = _leftBottomBorderPos;
		m_vArenaSize = _rightTopRightPos - _leftBottomBorderPos;
		m_bFlippedCamera = _cameraFlipped;
		m_instanceUnityCamera.cullingMask = _cullingmask;

		CalcOrthoSizeLimits(m_vArenaSize, out m_fOrthoSizeMin, out m_fOrthoSizeMax);
		m_fOrthoSizeTargetValue = Mathf.Clamp(_initOrthoSize, m_fOrthoSizeMin, m_fOrthoSizeMax);
		SetSaveOrthoSize(m_fOrthoSizeTargetValue);

		m_vPositionTargetValue = ClampTargetCameraPosition(Position);
		AdjustCameraPosition(m_vPositionTargetValue);
		m_bActivated = true;
	}

	public virtual void Update()
	{
		if (!m_bActivated)
		{
			return;
		}
		if (!m_bInputBlocked && CInputManager.Instance.ActivatedScrolling)
		{
			// Screen units (0..1 across the screen) to world units: the view is twice the ortho size
			// high and the screen aspect times that wide.
			Vector2 _positionDiff = CInputManager.Instance.CurrentScrollDeltaPosition * (2f * m_instanceUnityCamera.orthographicSize);
			_positionDiff.x *= (float)Screen.width / Screen.height;
			if (m_bScrollingFreezeYActive)
			{
				_positionDiff.y = 0f;
			}
			CalcScrollingCameraPosition(_positionDiff);
		}
		UpdateAdjustOrthoSize();
		UpdateAdjustPosition();
	}

	protected virtual void UpdateAdjustOrthoSize()
	{
		SetSaveOrthoSize(Mathf.Clamp(m_fOrthoSizeTargetValue, m_fOrthoSizeMin, m_fOrthoSizeMax));
	}

	protected virtual void UpdateAdjustPosition()
	{
		AdjustCameraPosition(ClampTargetCameraPosition(m_vPositionTargetValue));
	}

	protected virtual Vector2 ClampTargetCameraPosition(Vector2 _newPosition)
	{
		if (m_bClampCamera)
		{
			_newPosition.x = Mathf.Clamp(_newPosition.x, m_vPositionLeftBottom.x, m_vPositionRightTop.x);
			_newPosition.y = Mathf.Clamp(_newPosition.y, m_vPositionLeftBottom.y, m_vPositionRightTop.y);
		}
		return _newPosition;
	}

	/// <summary>
	/// Dragging moves the view with the finger, so the target moves against the drag unless the
	/// camera is flipped.
	/// </summary>
	protected virtual void CalcScrollingCameraPosition(Vector2 _positionDiff)
	{
		SetCameraPosition(m_bFlippedCamera ? PositionTargetValue + _positionDiff : PositionTargetValue - _positionDiff);
	}

	/// <summary>
	/// The largest ortho size keeps the view inside the arena on both axes; only that end is
	/// limited, so a smaller size (as CCamera2DSmooth eases to inside its border band) is kept.
	/// </summary>
	protected void CalcOrthoSizeLimits(Vector2 _arenaSize, out float _minOrthoSize, out float _maxOrthoSize)
	{
		float aspect = (float)Screen.width / Screen.height;
		_maxOrthoSize = Mathf.Min(_arenaSize.x / (2f * aspect), _arenaSize.y * 0.5f);
		_minOrthoSize = 0f;
	}

	/// <summary>
	/// The centre stays half a view inside the arena on every side; an arena smaller than the
	/// view keeps the centre in its middle.
	/// </summary>
	protected void CalcCameraPositionLimits()
	{
		float halfHeight = m_instanceUnityCamera.orthographicSize;
		float halfWidth = halfHeight * Screen.width / Screen.height;
		Vector2 arenaRightTop = m_vArenaLeftBottom + m_vArenaSize;
		m_vPositionLeftBottom = new Vector2(m_vArenaLeftBottom.x + halfWidth, m_vArenaLeftBottom.y + halfHeight);
		m_vPositionRightTop = new Vector2(arenaRightTop.x - halfWidth, arenaRightTop.y - halfHeight);
		if (m_vPositionLeftBottom.x > m_vPositionRightTop.x)
		{
			m_vPositionLeftBottom.x = m_vPositionRightTop.x = m_vArenaLeftBottom.x + m_vArenaSize.x * 0.5f;
		}
		if (m_vPositionLeftBottom.y > m_vPositionRightTop.y)
		{
			m_vPositionLeftBottom.y = m_vPositionRightTop.y = m_vArenaLeftBottom.y + m_vArenaSize.y * 0.5f;
		}
	}

	/// <summary>
	/// True once the camera has reached its target position.
	/// </summary>
	protected bool IsPositionAdjusted()
	{
		return Position == m_vPositionTargetValue;
	}

	/// <summary>
	/// Sets the target position, clamped to the arena; the camera moves there in Update.
	/// </summary>
	public void SetCameraPosition(Vector2 _position)
	{
		m_vPositionTargetValue = ClampTargetCameraPosition(_position);
	}

	/// <summary>
	/// Moves the camera itself at once, keeping its depth.
	/// </summary>
	protected void AdjustCameraPosition(Vector2 _position)
	{
		Transform cameraTransform = m_instanceUnityCamera.transform;
		cameraTransform.position = new Vector3(_position.x, _position.y, cameraTransform.position.z);
	}

	protected void AdjustPositionTargetValue(Vector2 _position)
	{
		m_vPositionTargetValue = _position;
	}

	/// <summary>
	/// Sets the ortho size and recomputes the position limits that depend on it.
	/// </summary>
	protected void SetSaveOrthoSize(float _orthoSize)
	{
		m_instanceUnityCamera.orthographicSize = _orthoSize;
		CalcCameraPositionLimits();
	}
}
