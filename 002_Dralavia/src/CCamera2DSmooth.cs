/*
 * Adds eased motion on top of CCamera2D: Update first applies drag inertia, then nudges position
 * and orthographic size back out of a tolerance band inside the camera limits, and can pin the
 * camera's y to a sloped line while fix scrolling is active. The per-frame UpdateAdjustPosition
 * and UpdateAdjustOrthoSize overrides move the live values toward their targets and snap instead
 * of overshooting, and ClampTargetCameraPosition keeps the result within the limits. Drag deltas
 * reach m_vScrollSpeed through CalcScrollingCameraPosition and are decayed in Update. Activate
 * must run before the border logic, since it sets the tolerance and the reduced maximum
 * orthographic size that Update compares against.
 */
using UnityEngine;

public class CCamera2DSmooth : CCamera2D
{
	private static CCamera2DSmooth m_instance;

	protected float m_fPositionCurrentTotalDistance;

	/// <summary>
	/// Width of the band just inside the position limits in which Update eases the camera inward;
	/// zero turns the band easing off.
	/// </summary>
	protected float m_fPositionBorderTolerance;

	/// <summary>
	/// Largest orthographic size for the arena shrunk by the tolerance on every side, computed in
	/// Activate; sizes above it are eased down in Update.
	/// </summary>
	protected float m_fOrthoSizeMaxMinusTolerance;

	protected bool m_bFixScrollActive;

	/// <summary>
	/// Endpoints of the fix-scroll line; the camera's y is derived from its x along this line and
	/// clamped between the two endpoint heights.
	/// </summary>
	protected Vector2 m_vFixScrollLeftPosition;

	protected Vector2 m_vFixScrollRightPosition;

	protected Vector2 m_vFixScrollDirection;

	/// <summary>
	/// Copies of the endpoints and direction used for the line lookup; ActivateFixScrolling sets
	/// them equal to the originals.
	/// </summary>
	protected Vector2 m_vFixScrollCurrentLeftPosition;

	protected Vector2 m_vFixScrollCurrentRightPosition;

	protected Vector2 m_vFixScrollCurrentDirection;

	private bool m_bSmoothScrollingEnabled;

	private bool m_bSmoothScrollingActive;

	/// <summary>
	/// Last drag delta, kept as inertia and decayed each frame by m_fScrollStiffness.
	/// </summary>
	protected Vector2 m_vScrollSpeed;

	protected float m_fOrthoSizeSmoothFactor = 1f;

	protected float m_fPositionSmoothFactor = 1f;

	protected float m_fPositionBorderToleranceSmoothFactor = 1f;

	/// <summary>
	/// None of the Activate overloads set this, so it stays 1 here.
	/// </summary>
	protected float m_fOrthoSizeBorderToleranceSmoothFactor = 1f;

	/// <summary>
	/// Scales how much of the scroll speed is removed per second in Update; larger values stop the
	/// inertia sooner.
	/// </summary>
	private float m_fScrollStiffness = 1f;

	public static CCamera2DSmooth Instance
	{
		get
		{
			// The first access asks CCamera2D.InitCamera for the Unity camera and attaches this
			// component to its GameObject; later accesses reuse that instance.
			if (m_instance == null)
			{
				CCamera2D.InitCamera(out m_instanceUnityCamera);
				m_instance = m_instanceUnityCamera.gameObject.AddComponent<CCamera2DSmooth>();
			}
			return m_instance;
		}
	}

	public bool SmoothScrollingEnabled
	{
		get
		{
			return m_bSmoothScrollingEnabled;
		}
		set
		{
			m_bSmoothScrollingEnabled = value;
		}
	}

	public float ScrollStiffness
	{
		get
		{
			return m_fScrollStiffness;
		}
		set
		{
			m_fScrollStiffness = value;
		}
	}

	/// <summary>
	/// True while Update is applying inertia; cleared once the speed falls below 0.1.
	/// </summary>
	public bool SmoothScrollingActive
	{
		get
		{
			return m_bSmoothScrollingActive;
		}
	}

	public override void Activate(Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos, CameraType _cameraType, float _initOrthoSize)
	{
		// Defaults used here: border tolerance 10, all smoothing factors 1, camera not flipped,
		// and culling mask 17.
		int cullingMask = 17;
		Activate(_leftBottomBorderPos, _rightTopRightPos, 10f, 1f, 1f, 1f, _initOrthoSize, false, cullingMask, _cameraType);
	}

	public virtual void Activate(Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos, float _borderTolerance, float _borderToleranceSmoothFactor, float _orthoSizeSmoothFactor, float _positionSmoothFactor, float _initOrthoSize, bool _cameraFlipped, int _cullingmask)
	{
		// This overload forwards the tolerance and smooth-factor arguments and always passes
		// CameraType.Vertical.
		Activate(_leftBottomBorderPos, _rightTopRightPos, _borderTolerance, _borderToleranceSmoothFactor, _orthoSizeSmoothFactor, _positionSmoothFactor, _initOrthoSize, _cameraFlipped, _cullingmask, CameraType.Vertical);
	}

	public virtual void Activate(Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos, float _borderTolerance, float _borderToleranceSmoothFactor, float _orthoSizeSmoothFactor, float _positionSmoothFactor, float _initOrthoSize, bool _cameraFlipped, int _cullingmask, CameraType _cameraType)
	{
		// The tolerance and factors are stored before the base Activate runs, so they are in place
		// when the arena size is read afterwards.
		m_fPositionBorderTolerance = _borderTolerance;
		m_fPositionBorderToleranceSmoothFactor = _borderToleranceSmoothFactor;
		m_fOrthoSizeSmoothFactor = _orthoSizeSmoothFactor;
		m_fPositionSmoothFactor = _positionSmoothFactor;
		Activate(_leftBottomBorderPos, _rightTopRightPos, _initOrthoSize, _cameraFlipped, _cullingmask, _cameraType);
		ScrollingFreezeYActive = true;
		// Each side of m_vArenaSize loses one tolerance, so a 100 by 60 arena with tolerance 10
		// becomes 80 by 40. Only the maximum size is kept; the minimum is discarded.
		Vector2 _arenaSize = new Vector2(m_vArenaSize.x - 2f * m_fPositionBorderTolerance, m_vArenaSize.y - 2f * m_fPositionBorderTolerance);
		float _minOrthoSize;
		CalcOrthoSizeLimits(_arenaSize, out _minOrthoSize, out m_fOrthoSizeMaxMinusTolerance);
	}

	public virtual void ActivateFixScrolling(Vector2 _fixScrollLeftPos, Vector2 _fixScrollRightPos)
	{
		m_bFixScrollActive = true;
		m_vFixScrollLeftPosition = _fixScrollLeftPos;
		m_vFixScrollRightPosition = _fixScrollRightPos;
		// Normalized so the line lookup works in unit steps; equal endpoints give a zero vector.
		m_vFixScrollDirection = (_fixScrollRightPos - _fixScrollLeftPos).normalized;
		m_vFixScrollCurrentDirection = m_vFixScrollDirection;
		m_vFixScrollCurrentLeftPosition = m_vFixScrollLeftPosition;
		m_vFixScrollCurrentRightPosition = m_vFixScrollRightPosition;
	}

	public virtual void DeactivateFixScrolling()
	{
		m_bFixScrollActive = false;
	}

	/// <summary>
	/// Returns false with a factor of 1 when both endpoints share a y; otherwise the factor is
	/// 1.3333334 divided by the x-to-y ratio, so endpoints (0,0) and (4,2) give ratio 2 and a
	/// factor of about 0.667.
	/// </summary>
	public virtual bool GetFixScrollPositionRatioFactor(out float _ratioFactor)
	{
		_ratioFactor = 1f;
		float deltaX = m_vFixScrollRightPosition.x - m_vFixScrollLeftPosition.x;
		float deltaY = m_vFixScrollRightPosition.y - m_vFixScrollLeftPosition.y;
		if (deltaY == 0f)
		{
			return false;
		}
		float ratio = deltaX / deltaY;
		_ratioFactor = 1.3333334f / ratio;
		return true;
	}

	public override void Update()
	{
		base.Update();
		if (InputBlocked)
		{
			return;
		}
		// Each frame without active scrolling, the target moves by the stored delta (subtracted
		// normally, added when the camera is flipped) and the delta decays; with stiffness 1 and
		// deltaTime 0.5, a speed of (2,0) becomes (1,0).
		if (!CInputManager.Instance.ActivatedScrolling && m_bSmoothScrollingEnabled)
		{
			m_bSmoothScrollingActive = true;
			Vector2 _newPosition = PositionTargetValue;
			if (!FlippedCamera)
			{
				_newPosition -= m_vScrollSpeed;
			}
			else
			{
				_newPosition += m_vScrollSpeed;
			}
			m_vScrollSpeed -= m_vScrollSpeed * m_fScrollStiffness * Time.deltaTime;
			// Below 0.1 units the speed is zeroed and the active flag cleared, ending the inertia.
			if ((double)m_vScrollSpeed.magnitude < 0.1)
			{
				m_vScrollSpeed = default(Vector2);
				m_bSmoothScrollingActive = false;
			}
			SetCameraPosition(_newPosition);
		}
		// The border pass is skipped unless the camera is activated and either a tolerance is set
		// or fix scrolling is on.
		if (!Activated || !(m_fPositionBorderTolerance > 0f || m_bFixScrollActive))
		{
			return;
		}
		// Runs before the limit fields are read below.
		CalcCameraPositionLimits();
		float minY = m_vPositionLeftBottom.y + m_fPositionBorderTolerance;
		float maxY = m_vPositionRightTop.y - m_fPositionBorderTolerance;
		Vector2 position = Position;
		float orthoSize = m_instanceUnityCamera.orthographicSize;
		if (m_fPositionBorderTolerance > 0f && m_bClampCamera)
		{
			if (IsPositionAdjusted())
			{
				// Inside the band near an edge, each axis is pushed inward by tolerance times an
				// ease factor times this step; the else-if means at most one side per axis moves
				// per frame.
				float smoothStep = CUtils.DeltaTime * m_fPositionBorderToleranceSmoothFactor;
				if (position.x <= m_vPositionLeftBottom.x + m_fPositionBorderTolerance)
				{
					float easeFactor = CUtils.GetEaseFactor(CUtils.EaseType.Linear, position.x, m_vPositionLeftBottom.x + m_fPositionBorderTolerance, m_fPositionBorderTolerance);
					position.x += m_fPositionBorderTolerance * easeFactor * smoothStep;
				}
				else if (position.x >= m_vPositionRightTop.x - m_fPositionBorderTolerance)
				{
					float easeFactor2 = CUtils.GetEaseFactor(CUtils.EaseType.Linear, position.x, m_vPositionRightTop.x - m_fPositionBorderTolerance, m_fPositionBorderTolerance);
					position.x -= m_fPositionBorderTolerance * easeFactor2 * smoothStep;
				}
				if (position.y <= m_vPositionLeftBottom.y + m_fPositionBorderTolerance)
				{
					float easeFactor3 = CUtils.GetEaseFactor(CUtils.EaseType.Linear, position.y, m_vPositionLeftBottom.y + m_fPositionBorderTolerance, m_fPositionBorderTolerance);
					position.y += m_fPositionBorderTolerance * easeFactor3 * smoothStep;
				}
				else if (position.y >= m_vPositionRightTop.y - m_fPositionBorderTolerance)
				{
					float easeFactor4 = CUtils.GetEaseFactor(CUtils.EaseType.Linear, position.y, m_vPositionRightTop.y - m_fPositionBorderTolerance, m_fPositionBorderTolerance);
					position.y -= m_fPositionBorderTolerance * easeFactor4 * smoothStep;
				}
			}
			// A size above the reduced maximum shrinks by its excess times an ease factor and a
			// step of 10 times deltaTime; a reduced maximum of 5 and a size of 6 give an excess of
			// 1.
			if (orthoSize > m_fOrthoSizeMaxMinusTolerance)
			{
				float orthoSmoothStep = 10f * CUtils.DeltaTime * m_fOrthoSizeBorderToleranceSmoothFactor;
				float orthoSizeExcess = orthoSize - m_fOrthoSizeMaxMinusTolerance;
				float easeFactor5 = CUtils.GetEaseFactor(CUtils.EaseType.Linear, orthoSize, m_fOrthoSizeMaxMinusTolerance, m_fOrthoSizeMax - m_fOrthoSizeMaxMinusTolerance, 0.3f);
				orthoSize -= orthoSizeExcess * easeFactor5 * orthoSmoothStep;
			}
		}
		// Fix scrolling overrides y with the line's height at the current x, kept inside the inner
		// band.
		if (m_bFixScrollActive)
		{
			float fixScrollY = CUtils.Clamp(GetFixScrollingVectorFunctionYValue(position.x), minY, maxY);
			position.y = fixScrollY;
		}
		// The target is set to the same position so UpdateAdjustPosition, which moves Position
		// toward PositionTargetValue, does not pull the camera back.
		if (Position != position)
		{
			AdjustCameraPosition(position);
			AdjustPositionTargetValue(position);
		}
		// The eased size is also stored as the target value, keeping the size and its target
		// together.
		if (m_instanceUnityCamera.orthographicSize != orthoSize)
		{
			SetSaveOrthoSize(orthoSize);
			m_fOrthoSizeTargetValue = orthoSize;
		}
	}

	protected override void UpdateAdjustOrthoSize()
	{
		if (m_instanceUnityCamera == null)
		{
			return;
		}
		// The size moves toward the target by the difference times an ease factor times
		// 60*deltaTime*factor; at 60 fps and factor 1 the step is 1, so size 5 with target 7
		// becomes 5 plus 2 times the ease factor.
		float smoothStep = 60f * CUtils.DeltaTime * m_fOrthoSizeSmoothFactor;
		float easeFactor = CUtils.GetEaseFactor(CUtils.EaseType.Linear, m_instanceUnityCamera.orthographicSize, OrthoSizeTargetValue, 100f, 0.2f);
		float sizeDiff = OrthoSizeTargetValue - m_instanceUnityCamera.orthographicSize;
		float newOrthoSize = m_instanceUnityCamera.orthographicSize + sizeDiff * easeFactor * smoothStep;
		// A step that would pass the target snaps to it, then the result is clamped to the minimum
		// and maximum size.
		if ((m_instanceUnityCamera.orthographicSize < OrthoSizeTargetValue && newOrthoSize > OrthoSizeTargetValue) || (m_instanceUnityCamera.orthographicSize > OrthoSizeTargetValue && newOrthoSize < OrthoSizeTargetValue))
		{
			newOrthoSize = OrthoSizeTargetValue;
		}
		newOrthoSize = CUtils.Clamp(newOrthoSize, m_fOrthoSizeMin, m_fOrthoSizeMax);
		SetSaveOrthoSize(newOrthoSize);
	}

	protected override void UpdateAdjustPosition()
	{
		// Same scheme as the size smoothing with a 30*deltaTime step and an ease factor from the
		// distance; each axis snaps to the target if it would overshoot, and the result is clamped
		// before it is applied.
		float smoothStep = 30f * CUtils.DeltaTime * m_fPositionSmoothFactor;
		Vector2 positionDiff = PositionTargetValue - Position;
		float easeFactor = CUtils.GetEaseFactor(CUtils.EaseType.Linear, 0f, positionDiff.magnitude, 500f, 0.2f);
		Vector3 _newPosition = Position + positionDiff * easeFactor * smoothStep;
		if ((Position.x < PositionTargetValue.x && _newPosition.x > PositionTargetValue.x) || (Position.x > PositionTargetValue.x && _newPosition.x < PositionTargetValue.x))
		{
			_newPosition.x = PositionTargetValue.x;
		}
		if ((Position.y < PositionTargetValue.y && _newPosition.y > PositionTargetValue.y) || (Position.y > PositionTargetValue.y && _newPosition.y < PositionTargetValue.y))
		{
			_newPosition.y = PositionTargetValue.y;
		}
		_newPosition = ClampTargetCameraPosition(_newPosition);
		AdjustCameraPosition(_newPosition);
	}

	protected override Vector2 ClampTargetCameraPosition(Vector2 _newPosition)
	{
		// With fix scrolling, y comes from the line and is kept in the inner band, then clamped
		// again to the full limits; with clamping off the position is returned unchanged.
		if (ClampCamera)
		{
			_newPosition.x = CUtils.Clamp(_newPosition.x, m_vPositionLeftBottom.x, m_vPositionRightTop.x);
			if (m_bFixScrollActive)
			{
				_newPosition.y = GetFixScrollingVectorFunctionYValue(_newPosition.x);
				float min = m_vPositionLeftBottom.y + m_fPositionBorderTolerance;
				float max = m_vPositionRightTop.y - m_fPositionBorderTolerance;
				_newPosition.y = CUtils.Clamp(_newPosition.y, min, max);
			}
			_newPosition.y = CUtils.Clamp(_newPosition.y, m_vPositionLeftBottom.y, m_vPositionRightTop.y);
		}
		return _newPosition;
	}

	public float GetFixScrollingVectorFunctionYValue(float _cameraXPos)
	{
		// Solves the line for the given x: the distance along the unit direction needed to reach
		// x, then the y at that distance. With endpoints (0,0) and (10,5), x = 4 gives a distance
		// of about 4.47 and y = 2.
		float distance = (_cameraXPos - m_vFixScrollCurrentLeftPosition.x) / m_vFixScrollCurrentDirection.x;
		float y = m_vFixScrollCurrentLeftPosition.y + distance * m_vFixScrollCurrentDirection.y;
		// y is held between the endpoint heights of the original line, then raised by the
		// orthographic size, which in Unity is half the view height, so the line marks the bottom
		// edge of the view.
		float maxY = ((m_vFixScrollLeftPosition.y > m_vFixScrollRightPosition.y) ? m_vFixScrollLeftPosition.y : m_vFixScrollRightPosition.y);
		float minY = ((m_vFixScrollLeftPosition.y < m_vFixScrollRightPosition.y) ? m_vFixScrollLeftPosition.y : m_vFixScrollRightPosition.y);
		if (y > maxY)
		{
			y = maxY;
		}
		else if (y < minY)
		{
			y = minY;
		}
		y += m_instanceUnityCamera.orthographicSize;
		return y;
	}

	protected override void CalcScrollingCameraPosition(Vector2 _positionDiff)
	{
		// Drag is applied only while Fire1 is held; the delta is saved as the scroll speed that
		// Update uses as inertia once scrolling stops.
		if (Input.GetButton("Fire1"))
		{
			base.CalcScrollingCameraPosition(_positionDiff);
			m_vScrollSpeed = _positionDiff;
		}
	}
}
