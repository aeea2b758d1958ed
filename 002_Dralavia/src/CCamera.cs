/*
 * Drives one orthographic 2D camera: it zooms and scrolls from CInputManager input, clamps its
 * position to arena bounds derived from the ortho size and screen aspect ratio, and can pin its
 * height to a flat or sloped ground line. Each frame Update runs an active tracking shot or screen
 * shake, or otherwise reads zoom and scroll input. With the smoothing option it then eases the
 * real camera toward the target size and position and moves the scene's parallax layers. Targets
 * are kept in m_orthoSize and m_camPosition, and the setters clamp them but write them to the
 * camera at once only when smoothing is off. ActivateCamera recomputes size limits and bounds and
 * is meant to run after the arena globals change.
 */
using UnityEngine;

/// <summary>
/// This camera is set as the last camera in order to create the final image 
/// out of all previous cameras.
/// </summary>
[System.Reflection.Obfuscation(Exclude=true)]
public class CCamera : MonoBehaviour {
	///
	/// static references
	///
	private static Camera m_MainCamera;
	/// <summary>
	/// Static camera shared by every CCamera; Instance adds the component to its GameObject,
	/// creating the camera first when none is set.
	/// </summary>
	public static Camera MainCamera
	{
		get { return CCamera.m_MainCamera; }
		set { CCamera.m_MainCamera = value; }
	}
	
	private static CCamera instance;
	public static CCamera Instance
	{
		// Lazily builds the singleton. Unity runs Awake inside AddComponent on an active object,
		// so the size limits and bounds are already set up when the instance is returned.
		get
		{
			if(instance == null) {
				if(MainCamera == null) {
					CCamera.MainCamera = CUnityUtils.CreateOrthoMainCamera("CCMainCamera", 150, -5);
				}
				
				instance = MainCamera.gameObject.AddComponent<CCamera>();
				instance.GetComponent<Camera>().orthographic = true;
			}

			return instance;			
		}
	}


	private bool m_bActiveManualUpdate = false;
	/// <summary>
	/// While true, Update skips zoom and scroll input. StartTrackingShot sets it and
	/// StopTrackingShot clears it.
	/// </summary>
	public bool ActiveManualUpdate
	{
		get { return m_bActiveManualUpdate; }
		set { m_bActiveManualUpdate = value; }
	}
	
	public bool ActiveTrackingShot
	{
		get {return this.m_bTrackingShotActive; }
	}
	
	private bool m_bActiveScreenShakeUpdate = false;
	/// <summary>
	/// Blocks a second StartScreenShake while one runs; UpdateScreenShake clears it after the last
	/// step.
	/// </summary>
	public bool ActiveScreenShakeUpdate
	{
		get { return m_bActiveScreenShakeUpdate; }
		set { m_bActiveScreenShakeUpdate = value; }
	}
	
	/// <summary>
	/// Starts from the global setting; the private ActivateCamera only ever sets it to true.
	/// </summary>
	private bool m_bCameraYFix = CGameGlobals.cameraYFix;
	
	// fix camera yscroll position offset
	private float m_fCameraYFixPos = 0.0f; 
	
	/// <summary>
	/// Two points of a ground line. The normalized direction between them is zero when both are
	/// equal (Vector2.zero in most overloads), and GetCameraYScrollPos then uses the flat height
	/// m_fCameraYFixPos.
	/// </summary>
	private Vector2 m_vCameraFixLeftPosition = Vector2.zero;
	private Vector2 m_vCameraFixRightPosition = Vector2.zero;
	
	private Vector2 m_vCameraFixDirection = Vector2.zero;

	// camera
	private float m_fSmoothPositionFactor = 1.0f;
	
	/// <summary>
	/// Lowest allowed ground height, set in ActivateCamera to the smaller of -m_maxOrthoSize and
	/// the given fix height.
	/// </summary>
	private float m_fOrigCameraYFixPos = 0.0f;
	
	private bool m_bSmoothOption = CGameGlobals.cameraSmoothOption;
	/// <summary>
	/// Adds to the camera z in SetDirectCamPos and shifts the origin used by ParallaxEffect; the
	/// x/y bounds ignore it.
	/// </summary>
	private Vector3 m_origPosCorrection = new Vector3(0, 0, 0);
	
	// event handling experiments
	public bool RemoteControl = false;
	
	/// <summary>
	/// Camera that is driven, taken in Awake; ForceOrthoSize falls back to MainCamera when it is
	/// null.
	/// </summary>
	public Camera m_Camera;
	
	private float m_origOrthoSize;
	private float m_maxOrthoSize;
	private float m_minOrthoSize;
	private bool m_bExtendedXArea = false;
	/// <summary>
	/// A value of -1 means no manual limit; ActivateCamera stores only positive values, so earlier
	/// limits persist otherwise.
	/// </summary>
	private float m_fMaxOrthoSizeManual = -1f;
	private float m_fMinOrthoSizeManual = -1f;
	/// <summary>
	/// Target ortho size. Under smoothing the camera's real orthographicSize reaches it over
	/// several frames.
	/// </summary>
	private float m_orthoSize = 0;
	/// <summary>
	/// Target position; transform.position follows it at once or by easing.
	/// </summary>
	private Vector3 m_camPosition;
	private Vector3 m_origPos;
	/// <summary>
	/// Cached bounds from the parameterless CalcMinMaxPositions, based on the camera's real size,
	/// not the target.
	/// </summary>
	private float m_MinXpos;
	private float m_MaxXpos;
	private float m_MinYpos;
	private float m_MaxYpos;
	
	//screenShake
	private float m_fScreenShakeOrthoSizeDiff = 0;
	private float m_fScreenShakeStepDelay = 0;
	private int m_iScreenShakeStepNum = 0;
	private float m_fScreenShakeCurrentTimer = 0;
	private int m_iScreenShakeCurrentStep = 0;
	/// <summary>
	/// Size restored when the shake ends.
	/// </summary>
	private float m_fScreenShakeSavedOrthoSize = 0;
	
	// tracking shots
	private bool m_bTrackingShotActive = false;
	/// <summary>
	/// Index 0 holds the camera position when the shot starts; the other entries are the requested
	/// waypoints.
	/// </summary>
	private Vector2[] m_vTrackingShotPositions;
	private Vector2 m_vTrackingShotPositionEnd;
	/// <summary>
	/// Index of the waypoint being approached; it is at least 1 during a shot, so index-1 is the
	/// start of the segment.
	/// </summary>
	private int m_iTrackingShotCurrentPositionIdx;
	/// <summary>
	/// Total path length versus the length of finished segments; their comparison chooses
	/// acceleration or braking.
	/// </summary>
	private float m_fTrackingShotTotalWay = 0;
	private float m_fTrackingShotCurrentWay = 0;
	private Vector2 m_vTrackingShotAcceleration = new Vector2(0,0);
	private Vector2 m_vTrackingShotVelocity = new Vector2(0,0);
	private Vector2 m_vTrackingShotLastPosition = new Vector2(0,0);
	private bool m_bTrackingShotAccelerate = false;
	//optional, when zero then not enabled
	private float m_fTrackingShotAccPercentage = 0; //0.0f - 1.0f
	private float m_fTrackingShotDeaccPercentage = 0;
	private float m_fTrackingShotTotalTime = 0;
	private float m_fTrackingShotSpeedFactor = 0; 
	/// <summary>
	/// Zero means none; otherwise this size is applied when braking starts and again at the stop.
	/// </summary>
	private float m_fSpecialOrthoSize = 0;
	
	public float OrthoSize
	{
		get { return m_orthoSize; }
		// Stores the value clamped to [m_minOrthoSize, m_maxOrthoSize]; with min 64 and max 84,
		// setting 100 stores 84. The early return compares the raw input with the stored value.
		set
		{
			// no change
			if(value == m_orthoSize) {
				return;
			}
			
			if(value > m_maxOrthoSize) {
				m_orthoSize = m_maxOrthoSize;
			} else if(value < m_minOrthoSize) {
				m_orthoSize = m_minOrthoSize;
			} else {
				m_orthoSize = value;
			}
		
			// Without smoothing the size is applied now, and CamPos is reassigned from the
			// transform so that the position is clamped again against the bounds the new size
			// changed. With smoothing, Update eases toward the size.
			if(m_Camera.orthographicSize != m_orthoSize && m_bSmoothOption == false) {
				m_Camera.orthographicSize = m_orthoSize;
				
				//Change Camera Position depending on size
				CamPos = base.transform.position;
			}
		}

	}

	public bool IsOrthoSizeAdjusted()
	{
		// False while smoothing is still easing the real size toward the target; UpdateScreenShake
		// waits for true before its next step.
		if(m_Camera.orthographicSize != m_orthoSize)
		{
			return false;
		}
		return true;
	}

	
	public Vector3 CamPos
	{	
		get{ return m_camPosition; }
		// Under the y fix, y is replaced by the ground-line height for this x. Then x and y are
		// clamped to bounds recomputed from the camera's real size, and the result is stored
		// without a second check.
		set{
			
			// no change
			if(value == m_camPosition) {
				return;
			}
			
			if(m_bCameraYFix) {
				value.y = CalcYFixPos(m_Camera.orthographicSize, value.x);
			}
			
			CalcMinMaxPositions();
		
			if(value.x< m_MinXpos)
			{
				value.x = m_MinXpos;
			}
			else if(value.x> m_MaxXpos)
			{
				value.x = m_MaxXpos;
			}
			
			if(value.y< m_MinYpos)
			{
				value.y = m_MinYpos;
			}
			else if(value.y > m_MaxYpos)
			{
				value.y = m_MaxYpos;
			}
			
			SetDirectCamPos(value, false);
		}
		
	}
	
	/// <summary>
	/// With _bCheck it clamps against bounds for the target size m_orthoSize, which matters under
	/// smoothing when the real size lags. Z is always rebuilt from the origin, and the transform is
	/// written only without smoothing.
	/// </summary>
	public void SetDirectCamPos(Vector2 _camPos, bool _bCheck)
	{
		if(_bCheck)
		{
			Vector2 minPos;
			Vector2 maxPos;
			CalcMinMaxPositions(m_orthoSize, out minPos, out maxPos);
			
			if(_camPos.x < minPos.x)
			{
				_camPos.x = minPos.x;
			}
			else if(_camPos.x > maxPos.x)
			{
				_camPos.x = maxPos.x;
			}
			
			if(_camPos.y < minPos.y)
			{
				_camPos.y = minPos.y;
			}
			else if(_camPos.y > maxPos.y)
			{
				_camPos.y = maxPos.y;
			}
		}

		// Converting from Vector2 gives z 0, so z is replaced on the next line.
		Vector3 newCamPos = _camPos;
		newCamPos.z = m_origPos.z + m_origPosCorrection.z;

		m_camPosition = newCamPos;
		
		if(m_bSmoothOption == false) {
			// set position directly
			transform.position = m_camPosition;
		}
	}
	
	public void SetCustomOrthoSize(float _orthoSize)
	{
		SetCustomOrthoSize(_orthoSize, true);
	}
	
	/// <summary>
	/// Sets the target size. Under the y fix it also rebuilds the target position: x is kept, or
	/// set to 0 when centring; y comes from the ground line; both are clamped to bounds for the
	/// requested size. Only m_camPosition is written, not the transform.
	/// </summary>
	public void SetCustomOrthoSize(float _orthoSize, bool _centerPos)
	{
		OrthoSize = _orthoSize;
		
		if(m_bCameraYFix) {
			float xpos = CamPos.x;
			if(_centerPos) {
				xpos = 0;
			}
			float fixYPos = CalcYFixPos(OrthoSize, xpos);
			
			Vector3 newCamPos = CamPos;
			newCamPos.y = fixYPos;
			newCamPos.x = xpos;
			
			Vector2 minPos;
			Vector2 maxPos;
			CalcMinMaxPositions(_orthoSize, out minPos, out maxPos);
			
			if(newCamPos.x < minPos.x)
			{
				newCamPos.x = minPos.x;
			}
			else if(newCamPos.x > maxPos.x)
			{
				newCamPos.x = maxPos.x;
			}
			
			if(newCamPos.y < minPos.y)
			{
				newCamPos.y = minPos.y;
			}
			else if(newCamPos.y > maxPos.y)
			{
				newCamPos.y = maxPos.y;
			}
			
			m_camPosition = newCamPos;
		}
	}
	
	public float ZoomFactor
	{
		get{
			// Real size over the base 64; a size of 96 gives 1.5.
			return m_Camera.orthographicSize/m_origOrthoSize;	
		}
				
	}
	
	
	public void CalcMaxOrthoSize()
	{
		// The size limit is the smaller of a width-based value (scaled by the inverse aspect
		// ratio) and a fixed height-based value, minus 12. With screenAspectRatio 16/9: width
		// value ≈ 96.4, height value ≈ 128.4, result ≈ 84.4.
		float maxXOrthoSize = (1f/CGameGlobals.screenAspectRatio * 1928.5f) * (80f/900f);
		float maxYOrthoSize = 1444f * (80f/900f);
		
		if(maxXOrthoSize < maxYOrthoSize) {
			m_maxOrthoSize = maxXOrthoSize;
		} else {
			m_maxOrthoSize = maxYOrthoSize;
		}
		
		m_maxOrthoSize -= 12f;
		
		// A manual maximum only lowers the limit, and only if it is positive and above the current
		// m_minOrthoSize. That value comes from the previous CalcMinOrthoSize because this method
		// runs first.
		if(m_maxOrthoSize > m_fMaxOrthoSizeManual && m_fMaxOrthoSizeManual > m_minOrthoSize && m_fMaxOrthoSizeManual > 0)
		{
			m_maxOrthoSize = m_fMaxOrthoSizeManual;
		}
		
		CDralaviaDebug.Log("maxYOrthoSize: " + maxYOrthoSize + " maxXOrthoSize " + maxXOrthoSize, CDralaviaLogType.eEditor);
	}

	/// <summary>
	/// The minimum is the base size 64. A manual minimum can only raise it, and only while it stays
	/// below the maximum.
	/// </summary>
	public void CalcMinOrthoSize()
	{
		// zoom in one level only
		m_minOrthoSize = m_origOrthoSize / 1f;

		if(m_fMinOrthoSizeManual > m_minOrthoSize && m_fMinOrthoSizeManual > 0 && m_fMinOrthoSizeManual < m_maxOrthoSize)
		{
			m_minOrthoSize = m_fMinOrthoSizeManual;
		}

	}
	
	void Awake() {

		// The Camera is switched off and handed to CameraCombinerHandler, so it does not render
		// directly; OnDisable deregisters it.
		Camera camera = GetComponent<Camera>();
		if( (bool)camera ) {
			camera.enabled = false; // Shut off
			CameraCombinerHandler.RegisterCamera( camera );
		}
		


		m_Camera = GetComponent<Camera>();
		
		// set culling mask to layers we want to draw
		m_Camera.cullingMask = 17; // Show UI and Cards

		// Z is moved to -500 before the origin is cached, so SetDirectCamPos later uses -500 plus
		// the correction.
		transform.position = new Vector3(transform.position.x, transform.position.y, -500);

		m_origOrthoSize = 64.0f;
		
		CalcMaxOrthoSize();
		CalcMinOrthoSize();

		// The target starts at 64, so the OrthoSize assignment below sees a change and clamps to
		// the maximum.
		m_orthoSize = m_origOrthoSize;
		
		// cache the origin position and set actual camera position.
		m_origPos = transform.position;
		m_camPosition = m_origPos;
		
		CalcMinMaxPositions();
		
		// zoom out to maximum size
		OrthoSize = m_maxOrthoSize;
	}

	public void OnDisable(){

		CameraCombinerHandler.DeregisterCamera( GetComponent<Camera>() );

	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update () {
		// Manual or shake mode suppresses input handling. A tracking shot wins only while manual
		// mode is on. With manual mode on, no shot and no shake, nothing moves the camera.
		if(ActiveManualUpdate || ActiveScreenShakeUpdate) {
			if(ActiveManualUpdate && m_bTrackingShotActive)
			{
				UpdateTrackingShot();
			} else if(ActiveScreenShakeUpdate)
			{
				UpdateScreenShake();
			}
			
		} else {
			// check for zoom input
			Zoom();
			// check for move scroll input
			Scrolling();
		}
		
		// perform experimental camera smooth stuff
		if(CGameGlobals.cameraSmoothOption == true) {
			
			bool activeMoves = false;
			bool activeZooms = false;
			// Size eases at 250 units per second and position at 300 × SmoothPositionFactor; at 60
			// fps that is about 4.2 and 5 units a frame.
			if(m_Camera.orthographicSize != m_orthoSize) {
				m_Camera.orthographicSize = Mathf.MoveTowards(m_Camera.orthographicSize, m_orthoSize, Time.deltaTime * 250);
				activeZooms = true;
			}
			
			Vector3 curPos = transform.position;
			if(curPos != m_camPosition) {
				float speedFactor = Time.deltaTime * 300 * m_fSmoothPositionFactor;
				// move smooth to next position
				curPos = Vector3.MoveTowards(transform.position, m_camPosition, speedFactor);
				activeMoves = true;
			}
			
			// only update position/ortho size if any change happened
			if(activeMoves || activeZooms) {
				Vector3 lastPos = transform.position;
				// The eased position is clamped against bounds for the real, intermediate size.
				transform.position = SetPositionCorrection(curPos);
				// When only moving, an axis that clamping held still gets its target set to the
				// actual value, so the camera stops chasing an unreachable target.
				if(activeZooms == false) {
					// correct useless fraction if zoom is off
					if(transform.position.x == lastPos.x) {
						m_camPosition.x = transform.position.x;
					}
					if(transform.position.y == lastPos.y) {
						m_camPosition.y = transform.position.y;
					}
				}
				
				// In smooth mode the parallax runs whenever something moved; in direct mode it
				// runs only during zoom or scroll input.
				ParallaxEffect(true);
			}
		} else {
			ParallaxEffect();
		}
		
		// snap ortho camera zoom out to normal size
		if(CInputManager.Instance.ActivatedZoom == false) {
			SnapToNormalOrthoSize();
		}
		
		// The scroll area shows whenever the real size differs from the maximum, that is, while
		// zoomed in.
		if(m_Camera.orthographicSize != m_maxOrthoSize) {
			CInputManager.Instance.SetScrollAreaVisible(true);
		}
		else
		{
			CInputManager.Instance.SetScrollAreaVisible(false);
		}

	}
	/// <summary>
	/// Reading Instance may create the camera. Limits are recomputed max first, then min, then the
	/// cached bounds.
	/// </summary>
	public bool ActivateCamera()
	{
		if(Instance != null) {

			CalcMaxOrthoSize();
			CalcMinOrthoSize();
			CalcMinMaxPositions();
			return true;
		}
		return false;
	}

	public bool ActivateCamera(float _orthoSize)
	{
		// Passing -1 for the manual limits leaves earlier ones unchanged; zero fix points give a
		// zero direction.
		return ActivateCamera(_orthoSize, false, 0, Vector2.zero, Vector2.zero, false, -1, -1);
	}

	public bool ActivateCamera(float _initOrthoSize, bool _cameraFlipped, float _manualMaxOrthoSize)
	{
		return ActivateCamera(_initOrthoSize, false, 0, Vector2.zero, Vector2.zero, _cameraFlipped, _manualMaxOrthoSize, -1);
	}
	
	public bool ActivateCamera(float _initOrthoSize, float _cameraYFixPos, bool _cameraFlipped)
	{
		// Enables the y fix with a flat ground line at _cameraYFixPos.
		return ActivateCamera(_initOrthoSize, true, _cameraYFixPos, Vector2.zero, Vector2.zero, _cameraFlipped, -1, -1);
	}

	public bool ActivateCamera(float _initOrthoSize, float _cameraYFixPos, bool _cameraFlipped, float _manualMaxOrthoSize, float _manualMinOrthoSize)
	{
		return ActivateCamera(_initOrthoSize, true, _cameraYFixPos, Vector2.zero, Vector2.zero, _cameraFlipped, _manualMaxOrthoSize, _manualMinOrthoSize);
	}

	public bool ActivateCamera(float _initOrthoSize, Vector2 _cameraLeftFixPos, Vector2 _cameraRightFixPos, bool _cameraFlipped, float _manualMaxOrthoSize, float _manualMinOrthoSize)
	{
		// Enables the y fix along the sloped line between the two points; the flat height passed
		// is 0.
		return ActivateCamera(_initOrthoSize, true, 0, _cameraLeftFixPos, _cameraRightFixPos, _cameraFlipped, _manualMaxOrthoSize, _manualMinOrthoSize);
	}

	private bool ActivateCamera(float _initOrthoSize, bool _cameraYFix, float _cameraYFixPos, Vector2 _cameraLeftFixPos, Vector2 _cameraRightFixPos, bool _cameraFlipped, float _manualMaxOrthoSize, float _manualMinOrthoSize)
	{
		// Manual limits are stored before ActivateCamera so that the recalculation uses them.
		if(_manualMaxOrthoSize > 0)
		{
			m_fMaxOrthoSizeManual = _manualMaxOrthoSize;
		}

		if(_manualMinOrthoSize > 0)
		{
			m_fMinOrthoSizeManual = _manualMinOrthoSize;
		}

		if(ActivateCamera()) {
			
			// position
			if(_cameraYFix) {
				m_bCameraYFix = _cameraYFix;
				// calculate fix pos
				m_fOrigCameraYFixPos = -m_maxOrthoSize;
				if(m_fOrigCameraYFixPos > _cameraYFixPos) {
					m_fOrigCameraYFixPos = _cameraYFixPos;
				}

				m_fCameraYFixPos = _cameraYFixPos;

				
				m_vCameraFixLeftPosition = _cameraLeftFixPos;
				m_vCameraFixRightPosition = _cameraRightFixPos;

				m_vCameraFixDirection = (m_vCameraFixRightPosition - m_vCameraFixLeftPosition).normalized;
			}

			// init camera orthoSize
			ForceOrthoSize(_initOrthoSize);
			
			// flipped view
			if(_cameraFlipped) {
				// This only sets the flip; nothing in this class clears it.
				m_bFlippedCamera = true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The target goes through the clamping setter, but the camera receives the unclamped value at
	/// once. This skips easing, and the real size can differ from the target until Update pulls
	/// them together.
	/// </summary>
	public void ForceOrthoSize(float _orthoSize) {
		if(m_Camera == null) {
			m_Camera = MainCamera;
		}
		
		OrthoSize = _orthoSize;
		m_Camera.orthographicSize = _orthoSize;
	}

	
	/// <summary>
	/// Saves the size and zooms in by _fOrthoSizeDiff. The min clamp in OrthoSize can shorten this
	/// near the limit. From then on Update routes to UpdateScreenShake instead of input.
	/// </summary>
	public void StartScreenShake(float _fStepDelay, int _iStepNum, float _fOrthoSizeDiff)
	{
		if(ActiveScreenShakeUpdate)
		{
			// screen shake already in progress
			return;
		}
		
		
		ActiveScreenShakeUpdate = true;
		
		m_fScreenShakeStepDelay = _fStepDelay;
		m_iScreenShakeStepNum = _iStepNum;
		m_fScreenShakeCurrentTimer = m_fScreenShakeStepDelay;
		
		m_iScreenShakeCurrentStep = m_iScreenShakeStepNum;
		
		m_fScreenShakeOrthoSizeDiff = _fOrthoSizeDiff;
		
		m_fScreenShakeSavedOrthoSize = OrthoSize;
		OrthoSize -= _fOrthoSizeDiff;
	}
	
	
	/// <summary>
	/// Each step waits for its timer and for the real size to reach the target, then counts down.
	/// Example: 4 steps, diff 10, saved 80, delay 0.2: start 70; step 3 → 80 after 0.15; step 2 →
	/// 75 after 0.1; step 1 → 80 after 0.05; then restore 80 and finish. With 1 step it restores on
	/// the first step.
	/// </summary>
	public void UpdateScreenShake()
	{
		// count timer
		if(m_fScreenShakeCurrentTimer > 0)
		{
			m_fScreenShakeCurrentTimer -= CUtils.DeltaTime;
		} 
		// change camera orthosize
		if(m_fScreenShakeCurrentTimer <= 0 && IsOrthoSizeAdjusted())
		{ 	
			if(--m_iScreenShakeCurrentStep > 0)
			{
				float decFactor = (float)m_iScreenShakeCurrentStep / (float) m_iScreenShakeStepNum;
				m_fScreenShakeCurrentTimer = m_fScreenShakeStepDelay * decFactor;

				if((m_iScreenShakeStepNum - m_iScreenShakeCurrentStep) % 2 == 0)
				{
					OrthoSize = m_fScreenShakeSavedOrthoSize - decFactor * m_fScreenShakeOrthoSizeDiff;
				} else {
					OrthoSize = m_fScreenShakeSavedOrthoSize;
				}
			} else 
			{
				OrthoSize = m_fScreenShakeSavedOrthoSize;
				ActiveScreenShakeUpdate = false;
			}
		}


	}
	
	/// <summary>
	/// Zoom the specified ActivatedZoom and CenterOfZoom.
	/// </summary>
	private void Zoom() {
		// Positive CurrentZoom shrinks the size (zooms in) at 500 units per second.
		if(CInputManager.Instance.ActivatedZoom == true) {	
			float zoomSpeed = 500;

			OrthoSize -= CInputManager.Instance.CurrentZoom * zoomSpeed * Time.deltaTime;

			// Height at the current x, used for the final clamp; it is recomputed at the zoom
			// point's x when moving.
			float fixYPos = CalcYFixPos(OrthoSize, CamPos.x);
			

			// Only while strictly between the limits and zooming in does the target slide toward
			// ZoomPoint at 400 units per second. Under the y fix its y is replaced by the ground
			// height.
			if (OrthoSize < m_maxOrthoSize
				&& OrthoSize > m_minOrthoSize
				&& CInputManager.Instance.CurrentZoom > 0) {
				
				// position camera on zoom-to-point

				Vector2 newPosition = CInputManager.Instance.ZoomPoint;
				fixYPos = CalcYFixPos(OrthoSize, newPosition.x);
				if(m_bCameraYFix)
				{
					newPosition.y = fixYPos;
					CamPos = Vector2.MoveTowards(CamPos, newPosition, Time.deltaTime * 400.0f);
				} else {
					CamPos = Vector2.MoveTowards(CamPos, newPosition, Time.deltaTime * 400.0f);
				}
				
				
				
			}

			// ensure that position does not go outside bounds; y follows the ground line only
			// under the y fix (without it fixYPos is not a position)
			Vector3 zoomPosition = CamPos;
			if(m_bCameraYFix) {
				zoomPosition.y = fixYPos;
			}
			// Clamped against the target size, because CamPos clamps against the real size, which
			// lags under smoothing.
			SetDirectCamPos(zoomPosition, true);
		}
	}
	
	/// <summary>
	/// Scrolling this instance.
	/// </summary>
	private void Scrolling() {
		if(CInputManager.Instance != null && CInputManager.Instance.ActivatedScrolling == true) {
			
			// The scroll delta scales with the real size over 64, so at size 128 the same input
			// moves twice as far. A flipped camera reverses the direction to match the mirrored
			// projection.
			Vector3 scrollCameraDelta = CInputManager.Instance.CurrentScrollDeltaPosition * (m_Camera.orthographicSize/64);
			if(scrollCameraDelta.magnitude > 0){

				Vector3 camPosPersp = CamPos;			 // does result in camera fix positions

				if(!FlippedCamera) {
					camPosPersp -= scrollCameraDelta;
				} else {
					camPosPersp += scrollCameraDelta;
				}

				// cameraYFpostion has to be modified by scrolling - but should not have any effect on scrollborders
				if(m_bCameraYFix) {
					// Under the y fix the vertical part of the scroll is discarded; the ground
					// line sets y.
					camPosPersp.y = CalcYFixPos(m_Camera.orthographicSize, camPosPersp.x);
				}

				CamPos = camPosPersp;

			} else {
				// With no delta the target resets to the real position, which cancels any pending
				// smooth movement.
				CamPos = transform.position;
			}
		}
	}
	
	
	/// <summary>
	/// Parallaxes the effect.
	/// </summary>
	/// <returns><c>true</c>, if effect was parallaxed, <c>false</c> otherwise.</returns>
	private bool ParallaxEffect() {
		return ParallaxEffect(false);
	}
	
	/// <summary>
	/// Parallaxes the effect.
	/// </summary>
	/// <returns><c>true</c>, if effect was parallaxed, <c>false</c> otherwise.</returns>
	/// <param name="_force">parse by update - set to true to force parallaxed background paint all times.</param>
	private bool ParallaxEffect(bool _force) {
		
		// scroll background layer(s) with opposite vector
		if(_force == true || CInputManager.Instance.ActivatedZoom || CInputManager.Instance.ActivatedScrolling) {
			if(CSceneManager.Instance.SceneControl != null) {
				// Camera offset from its origin plus correction, in x/y only.
				Vector3 delta = transform.position - (m_origPos+m_origPosCorrection);
				delta.z = 0;
				
				// scroll layers
				if(CSceneManager.Instance.SceneControl.SceneLayers != null) {
					for(int i=0; i<CSceneManager.Instance.SceneControl.SceneLayers.Length; i++) {
						if(CSceneManager.Instance.SceneControl.SceneLayers[i] != null) {
							if(CSceneManager.Instance.SceneControl.SceneLayers[i].LayerObject != null) {
								Transform t = CSceneManager.Instance.SceneControl.SceneLayers[i].LayerObject.transform;
								float relation = CSceneManager.Instance.SceneControl.SceneLayers[i].ParallaxRelation;
								Vector3 originalPos = CSceneManager.Instance.SceneControl.SceneLayerOriginalPositions[i];

								// Each layer moves against the camera by its relation; with
								// relation 0.5 and the camera 10 units right, the layer sits 5
								// units left of its original position. SceneLayerOriginalPositions
								// is indexed in step with SceneLayers.
								t.position = originalPos - delta * relation;
							}
						}
					}
				}
				
				// Zoom is 0 at the maximum size and grows when zooming in.
				float zoom = 1-(m_Camera.orthographicSize/m_maxOrthoSize);
				
				//  scale layers
				if(CSceneManager.Instance.SceneControl.SceneLayers != null) {
					for(int i=0; i<CSceneManager.Instance.SceneControl.SceneLayers.Length; i++) {
						if(CSceneManager.Instance.SceneControl.SceneLayers[i] != null) {
							if(CSceneManager.Instance.SceneControl.SceneLayers[i].LayerObject != null) {
								float relation = CSceneManager.Instance.SceneControl.SceneLayers[i].ParallaxRelation;
								
								if(relation < 0) {
									// Only layers with a negative relation scale. With size 64,
									// maximum 84.4 and relation -0.5: zoom ≈ 0.242, scale ≈ 0.879.
									float newScale = 1 - (zoom * (-relation));
									Vector3 scale = CSceneManager.Instance.SceneControl.SceneLayers[i].LayerObject.transform.localScale;
									scale.x = newScale;
									scale.y = newScale;
									CSceneManager.Instance.SceneControl.SceneLayers[i].LayerObject.transform.localScale = scale;
								}
							}
						}
					}
				}
			
				// True only when a scene control existed and the layers were processed.
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Snaps to normal orthographic size.
	/// </summary>
	private void SnapToNormalOrthoSize() {
		// Runs each frame while zoom input is inactive and pulls any target within the snap area
		// of 64 to exactly 64.
		if(OrthoSize >= 64.0f - CGameGlobals.cameraOrthoSnapArea && OrthoSize <= 64.0f + CGameGlobals.cameraOrthoSnapArea) {
			OrthoSize = 64.0f;
		}
	}
	
	private Vector3 SetPositionCorrection(Vector3 _position)
	{
		// Uses bounds for the real size; z passes through unchanged.
		CalcMinMaxPositions();
		
		if(_position.x < m_MinXpos) {
			_position.x = m_MinXpos;
		} else if(_position.x > m_MaxXpos) {
			_position.x = m_MaxXpos;
		}
		
		if(_position.y < m_MinYpos) {
			_position.y = m_MinYpos;
		} else if(_position.y > m_MaxYpos) {
			_position.y = m_MaxYpos;
		}
			
		return _position;
	}
	
	public float CalcYFixPos(float _orthoSize, float _cameraXPos)
	{
		Vector2 minPos, maxPos;
		CalcMinMaxPositions(_orthoSize, out minPos, out maxPos);
		
		// Camera y is the ground height plus m_orthoSize, so the ground sits at the bottom edge of
		// the view. The offset uses the stored target size, while the bounds above use _orthoSize.
		float scrollablePos = GetCameraYScrollPos(_cameraXPos)+ m_orthoSize;
		
		float minScrollPos = m_fOrigCameraYFixPos + m_orthoSize;
		
		// curve
		if(scrollablePos < minScrollPos)
		{
			// Ground at -50 with size 64 gives 14; the floor m_fOrigCameraYFixPos + size raises
			// lower values.
			scrollablePos = minScrollPos;
		}
		
		
		float cameraPos;
		// restrict to scrollable positions
		if(scrollablePos < minPos.y) {
			cameraPos = minPos.y;
		} else {
			cameraPos = scrollablePos;
		}
		
		return cameraPos;
	}
	
	
	public float GetCameraYScrollPos(float _cameraXPos)
	{
		if(m_vCameraFixDirection == Vector2.zero) {
			return m_fCameraYFixPos;
		}
		// xdist is the distance along the line to reach the given x. With points (0,0) and (10,5)
		// and x = 4: dir (0.894, 0.447), xdist ≈ 4.47, y = 2.
		float xdist = (_cameraXPos - m_vCameraFixLeftPosition.x) / m_vCameraFixDirection.x;
		float ypos = m_vCameraFixLeftPosition.y + xdist * m_vCameraFixDirection.y;
		
		// Result is clamped between the lower and higher y of the two points, so positions beyond
		// either end stay level.
		float yBottomFix = m_vCameraFixLeftPosition.y > m_vCameraFixRightPosition.y ? m_vCameraFixLeftPosition.y : m_vCameraFixRightPosition.y;
		float yTopFix		= m_vCameraFixLeftPosition.y < m_vCameraFixRightPosition.y ? m_vCameraFixLeftPosition.y : m_vCameraFixRightPosition.y;
		if(ypos > yBottomFix) {
			ypos = yBottomFix;
		} else if(ypos < yTopFix) {
			ypos = yTopFix;
		}
		
			
		return ypos;
	}
	
	///
	/// CalcMinMaxPositions
	///
  
	public void CalcMinMaxPositions(float _orthoSize, out Vector2 _minPos, out Vector2 _maxPos)
	{
		// initialize values
		_minPos = Vector2.zero;
		_maxPos = Vector2.zero;
		
		// The view half-width is orthoSize × aspect, so the centre can travel half the arena width
		// minus that. With arena width 400, size 64 and aspect 16/9: 200 − 113.8 = 86.2, giving
		// the range [-86.2, 86.2] before the ArenaPos shift.
		_maxPos.x = (CGameGlobals.ArenaSize.x * 0.5f)
			- _orthoSize * CGameGlobals.screenAspectRatio;
		 
		_minPos.x = -_maxPos.x; 
		
		_maxPos.y = (CGameGlobals.ArenaSize.y * 0.5f)
			- _orthoSize;
		 
		 _minPos.y = -_maxPos.y;
		
		// add orig position offset
		AddOrigPosCorrection(ref _minPos, ref _maxPos);
		
		CDralaviaDebug.Log("CalcMinMaxPositions: OrthoSize: " + m_Camera.orthographicSize + " minPos: " + _minPos + " max Pos: " + _maxPos);
	}
	
	///
	/// CalcMinMaxPositions
	///
	private void CalcMinMaxPositions()
	{
		// initialize values
		Vector2 minPos, maxPos;
		// Computes the bounds for the real camera size and caches them for CamPos and
		// SetPositionCorrection.
		CalcMinMaxPositions(m_Camera.orthographicSize, out minPos, out maxPos);
		
		m_MaxXpos = maxPos.x;
		m_MinXpos = minPos.x;
		
		m_MaxYpos = maxPos.y;
		m_MinYpos = minPos.y;
		
		CDralaviaDebug.Log("CalcMinMaxPositions: OrthoSize: " + m_Camera.orthographicSize + " minPos: " + minPos + " max Pos: " + maxPos);
	}
	
	private void AddOrigPosCorrection(ref Vector2 _minPos, ref Vector2 _maxPos)
	{
		// The bounds are built around 0 and then moved to the arena centre.
		_maxPos = _maxPos + CGameGlobals.ArenaPos; 
		_minPos = _minPos + CGameGlobals.ArenaPos;
	}
	
	public void SetManualBorderPositions(Vector2 _leftPos, Vector2 _rightPos)
	{
		// Writes the shared arena globals: left (-100,-50) and right (300,150) give centre
		// (100,50) and size (400,200). The size limits are recomputed; the cached bounds refresh
		// on the next CamPos set.
		CGameGlobals.ArenaPos = (_leftPos + _rightPos) * 0.5f;
		CGameGlobals.ArenaSize.x = _rightPos.x - _leftPos.x;
		CGameGlobals.ArenaSize.y = _rightPos.y - _leftPos.y;
		
		CalcMaxOrthoSize();
		CalcMinOrthoSize();
		
		CDralaviaDebug.Log("ArenaPos: " + CGameGlobals.ArenaPos + " ArenaSize: " + CGameGlobals.ArenaSize, CDralaviaLogType.eEditor);
	}
	
	public void StartTrackingShot(Vector2 _endPos, float _speedFactor)
	{
		// Keeps the current target size as the end size for the y offset.
		StartTrackingShot(_endPos, _speedFactor, OrthoSize);
	}
	
	public void StartTrackingShot(Vector2 _endPos, float _speedFactor, float _OrthoSizeStart, float _specialOrthoSize)
	{
		// The start size is applied without centring. The special size is stored after the inner
		// call because that call resets it to 0.
		SetCustomOrthoSize(_OrthoSizeStart, false);
		StartTrackingShot(_endPos, _speedFactor, OrthoSize);
		
		m_fSpecialOrthoSize = _specialOrthoSize;
	}
	
	public void StartTrackingShot(Vector2 _endPos, float _speedFactor, float _endOrthoSize)
	{
		Vector2[] posArray = new Vector2[1];
		posArray[0] = _endPos;
		StartTrackingShot(posArray, _speedFactor, _endOrthoSize);
	}
	
	public void StartTrackingShot(Vector2[] _positions, float _speedFactor, float _endOrthoSize)
	{
		// Null or empty input is ignored and leaves any running shot untouched.
		if(_positions == null || _positions.Length == 0)
		{
			return;
		}
		
		m_bTrackingShotActive = true;
		
		m_vTrackingShotPositions = null;
		
		m_iTrackingShotCurrentPositionIdx = 0;
		m_fTrackingShotTotalWay = 0;
		m_fTrackingShotCurrentWay = 0;
		
		m_vTrackingShotAcceleration = Vector2.zero;
		m_vTrackingShotVelocity = Vector2.zero;
		m_vTrackingShotLastPosition = base.transform.position;
		
		m_bTrackingShotAccelerate = true;
		
		m_fSpecialOrthoSize = 0;
		
		// Manual mode sends Update to UpdateTrackingShot and blocks input.
		ActiveManualUpdate = true;
		m_fTrackingShotSpeedFactor = _speedFactor;
		
		
		
		m_vTrackingShotPositions = new Vector2[_positions.Length + 1]; //because we add the current position
		// add current position
		m_vTrackingShotPositions[0] = transform.position;

		// iterate through the given array
		for(int i = 0; i < _positions.Length; i++)
		{
			if(m_bCameraYFix)
			{
				// Under the y fix each waypoint is raised by the end size, the same offset as the
				// ground-line rule. This changes the caller's array in place.
				_positions[i].y += _endOrthoSize;
			}

			// save it into array
			m_vTrackingShotPositions[i + 1] = _positions[i];
			
			// Sums the segment lengths; from (0,0) to (30,40) the total is 50.
			m_fTrackingShotTotalWay += Vector2.Distance(m_vTrackingShotPositions[i + 1], m_vTrackingShotPositions[i]);
		}

		m_vTrackingShotPositionEnd = m_vTrackingShotPositions[m_vTrackingShotPositions.Length - 1];
		m_iTrackingShotCurrentPositionIdx = 1;

		// calc initial acceleration toward second position
		CalcTrackingShotAcceleration();
	}
	
	public void UpdateTrackingShot()
	{
		// move the camera to current target position (in case the tagret has changed in the meantime)
		// clamp the camera position inside big wall positions
		CamPos = m_vTrackingShotPositions[m_iTrackingShotCurrentPositionIdx];

		// if currentTarget position has changed, recalculate current acceleration
		if((Vector2)CamPos != m_vTrackingShotPositions[m_iTrackingShotCurrentPositionIdx]) {
			m_vTrackingShotPositions[m_iTrackingShotCurrentPositionIdx] = CamPos;
			CalcTrackingShotAcceleration();
		}
		
		// if the next tracking position was reached, set the next tracking position
		if(Vector2.Distance(transform.position, m_vTrackingShotPositions[m_iTrackingShotCurrentPositionIdx]) < 1)
		{
			// add the calculated way of the finished part and set the next position
			m_fTrackingShotCurrentWay += Vector2.Distance(m_vTrackingShotPositions[m_iTrackingShotCurrentPositionIdx], m_vTrackingShotPositions[m_iTrackingShotCurrentPositionIdx - 1]);
			
			// last position reached - stop tracking shot
			if(m_iTrackingShotCurrentPositionIdx == m_vTrackingShotPositions.Length - 1) {
				StopTrackingShot();
				return;
			}
			
			// else set new position and new accelration vector
			m_iTrackingShotCurrentPositionIdx++;
			CalcTrackingShotAcceleration();
		}
		
		// at the first half of the way between 2 positions - accelerate the camera
		if(m_bTrackingShotAccelerate && m_fTrackingShotTotalWay * 0.5f > m_fTrackingShotCurrentWay + Vector2.Distance(transform.position, m_vTrackingShotPositions[m_iTrackingShotCurrentPositionIdx - 1])) {
			
			m_vTrackingShotVelocity += m_vTrackingShotAcceleration * CUtils.DeltaTime * 30.0f;
			
		} 
		// after half way the camera should start slowing down
		else {
			
			// set special orthosize
			if(m_bTrackingShotAccelerate && m_fSpecialOrthoSize > 0)
			{
				SetCustomOrthoSize(m_fSpecialOrthoSize, false);
			}
			
			// just do this once
			m_bTrackingShotAccelerate = false;	
			
			// Braking stops at the speed it had whenever an axis would change sign, so the camera
			// never reverses.
			Vector2 oldVelocity = m_vTrackingShotVelocity;
			m_vTrackingShotVelocity -= m_vTrackingShotAcceleration * CUtils.DeltaTime * 30.0f;
			
			// stop the camera if the new slowdown velocity would cause movement in the other way
			if((m_vTrackingShotVelocity.x > 0 && oldVelocity.x < 0) || 
				(m_vTrackingShotVelocity.x < 0 && oldVelocity.x > 0) ||
			   (m_vTrackingShotVelocity.y > 0 && oldVelocity.y < 0) || 
			   (m_vTrackingShotVelocity.y < 0 && oldVelocity.y > 0))
			{
				m_vTrackingShotVelocity = oldVelocity;
			}

		}
		
		// The transform moves directly here, scaled by delta time × 30.
		transform.position += (Vector3)m_vTrackingShotVelocity * CUtils.DeltaTime * 30.0f;
		
		// if the way was blocked because of the borders, just stop the camera
		// happens usually when the end position dependent on a character that moved into the wall
		if(Vector2.Distance(transform.position, m_vTrackingShotLastPosition) == 0
		   || (m_vTrackingShotPositions[m_iTrackingShotCurrentPositionIdx].x > m_vTrackingShotPositions[m_iTrackingShotCurrentPositionIdx-1].x && transform.position.x > m_vTrackingShotPositions[m_iTrackingShotCurrentPositionIdx].x)
			|| (m_vTrackingShotPositions[m_iTrackingShotCurrentPositionIdx].x < m_vTrackingShotPositions[m_iTrackingShotCurrentPositionIdx-1].x && transform.position.x < m_vTrackingShotPositions[m_iTrackingShotCurrentPositionIdx].x))
		{
			StopTrackingShot();
			CDralaviaDebug.LogWarning("manual stop camera tracking shot", CDralaviaLogType.eEditor);
		}
			
		
		// save last position for stop mechanism
		m_vTrackingShotLastPosition = transform.position;
	}
	
	private void CalcTrackingShotAcceleration()
	{
		// Acceleration is the speed factor times the unit direction of the current segment; factor
		// 2 on (0,0)→(30,40) gives (1.2,1.6).
		m_vTrackingShotAcceleration = m_fTrackingShotSpeedFactor  * (m_vTrackingShotPositions[m_iTrackingShotCurrentPositionIdx] - m_vTrackingShotPositions[m_iTrackingShotCurrentPositionIdx - 1]).normalized;
	}
	
	private void StopTrackingShot() {
		// restore special orthosize
		if(m_fSpecialOrthoSize > 0)
		{
			// The special size is applied once more, then cleared, and the target is set to the
			// clamped end waypoint.
			OrthoSize = m_fSpecialOrthoSize;
		}
		m_fSpecialOrthoSize = 0;
		
		m_bTrackingShotActive = false;
		ActiveManualUpdate = false;
		
		CamPos = m_vTrackingShotPositionEnd;
	}

	
	/// <summary>
	/// Gets a value indicating whether this camera is flipped.
	/// </summary>
	/// <value><c>true</c> if flipped; otherwise, <c>false</c>.</value>
	public bool FlippedCamera
	{
		// Scrolling reverses its delta when this is true; OnPreCull mirrors the image.
		get{ return m_bFlippedCamera; }
	}
	
	public Vector3 OrigPosCorrection
	{
		get { return m_origPosCorrection;}
		// Affects the camera z and the parallax origin, not the bounds.
		set { m_origPosCorrection = value;}
	}
	
	public float SmoothPositionFactor
	{
		get { return m_fSmoothPositionFactor;}
		// Multiplies the easing speed of the position in Update.
		set { m_fSmoothPositionFactor = value;}
	}
	
	public bool SmoothOption
	{
		// When false, the OrthoSize and position setters write the camera immediately.
		get { return m_bSmoothOption;}
		set { m_bSmoothOption = value;}
	}
	
	// flipped camera for timeplayer
	private bool m_bFlippedCamera = false;
	void OnPreCull () {
		// flip the camera if turnaround effect is on
		if(m_bFlippedCamera) {
			// set camera to PrePerspective and CalcMatrix - otherwise scharp camera edge will flicker
			Camera mainCam = GetComponent<Camera>();
			// The matrices are reset before the mirror scale is applied, so multiplying by x = -1
			// every frame does not build up across frames.
			mainCam.ResetWorldToCameraMatrix();
			mainCam.ResetProjectionMatrix();
			mainCam.projectionMatrix = mainCam.projectionMatrix * Matrix4x4.Scale(new Vector3(-1,1,1));
		}
	}
}
