/*
 * Collects touch, mouse and keyboard input once per frame and shares it through a static
 * singleton. OnUpdateManager first fills a touch array from the device. Unless the GUI manager
 * reports a button hovered or pressed, it then runs zoom, rotate and scroll detection, where an
 * active scroll holds off zoom and rotate and the reverse. Last, it derives click-down, click and
 * click-up flags from a single touch or the Fire1 button. Zoom and rotate each take one source per
 * frame: a queued step, a two-finger touch, or the mouse. OnLateUpdateManager counts down a static
 * click delay, and typed characters go into an editable text buffer.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CInputManager : CDralaviaManagerBase
{
    // singleton
    private static CInputManager    s_Instance                  = null;

    // click delay
    private static int              s_ClickDelay                = 0;

    // properties
    private SInputTouch[]           m_touches                   = new SInputTouch[10];
    /// <summary>
    /// Number of valid slots in the ten-slot touch array; device touches beyond ten are dropped,
    /// and slots at or above this count keep data from earlier frames.
    /// </summary>
    private int                     m_touchCount                = 0;
    /// <summary>
    /// Touch count of the previous frame, saved at the start of each update so Scrolling can tell a
    /// new single touch from a held one.
    /// </summary>
    private int                     m_lastTouchCount            = 0;
    private bool                    m_DebugTouchEnabled         = false;

    /// <summary>
    /// Index of the newest simulated touch while Left Alt is held; -1 means no simulated touch is
    /// registered.
    /// </summary>
    private int                     m_debugTouchCurIdx          = -1;
    private Vector2                 m_debugTouchMousePosition   = Vector2.zero;
    private Vector2                 m_debugTouchLastMousePosition = Vector2.zero;

    private bool                    m_bInputClickDown           = false;
    private bool                    m_bInputClick               = false;
    private bool                    m_bInputClickUp             = false;
    private bool                    m_bForceClick               = false;

    private bool                    m_bBackPressed              = false;

    /// <summary>
    /// When set, the click flags are withheld while a zoom, rotate or scroll gesture is active,
    /// unless ForceClick is on.
    /// </summary>
    private bool                    m_bExclusiveClickOrScrolling = false;

    //Zooming
    private bool                    m_bEnableZoom               = false;
    private float                   m_currentZoom               = 0.0f;
    /// <summary>
    /// Pending step of plus or minus 10 queued by Zoom(bool); the next zoom pass consumes it and
    /// resets it to zero.
    /// </summary>
    private float                   m_currentZoomButton         = 0.0f;

    /// <summary>
    /// Vectors from the second touch to the first at their previous and current positions; pinch
    /// zoom and twist rotate each recompute both before use.
    /// </summary>
    private Vector2                 prevTouchVec                = Vector2.zero;
    private Vector2                 currentTouchVec             = Vector2.zero;

    private bool                    m_bActivatedZoom            = false;
    /// <summary>
    /// World-space pivot of the current zoom; it is zero while no zoom is active, and zero also
    /// marks a pinch whose pivot is not fixed yet.
    /// </summary>
    private Vector2                 m_zoomPoint                 = Vector2.zero;

    //Rotate
    private bool                    m_bEnableRotate             = false;
    private bool                    m_bActivatedRotate          = false;
    private float                   m_currentRotate             = 0.0f;
    private float                   m_currentRotateButton       = 0.0f;
    private Vector2                 m_rotatePoint               = Vector2.zero;

    //Scrolling
    private bool                    m_bEnableScrolling          = false;
    /// <summary>
    /// Public and writable from outside; while true, zoom and rotate are not processed.
    /// </summary>
    public bool                     bActivatedScrolling         = false;
    private Vector2                 m_deltaPosition             = Vector2.zero;
    /// <summary>
    /// The per-frame delta is cleared on release, but this total since the press keeps its last
    /// value until the EnableScrolling setter runs.
    /// </summary>
    private Vector2                 m_deltaPositionFull         = Vector2.zero;
    /// <summary>
    /// When set, a scroll only starts if the press hits this element or one of its children.
    /// </summary>
    CGuiElement                     m_ScrollGuiElement          = null;

    //Acceleration
    Vector2                         preMousePosition            = Vector2.zero;
    /// <summary>
    /// Normalized input positions tracked by Scrolling: the press start and the current frame,
    /// alongside the previous frame's position.
    /// </summary>
    Vector2                         startMousePosition          = Vector2.zero;
    Vector2                         currentMousePosition        = Vector2.zero;

    //Parallax
    public bool                     bActivatedAcceleration      = false;

    //TextInput
    string                          m_sKeyBoardText             = "";

    /// <summary>
    /// Resets gesture, scroll and text state before publishing this object as the singleton.
    /// </summary>
    protected override void OnAddManager()
    {
        m_currentZoom = 0;
        m_currentZoomButton = 0;
        prevTouchVec = Vector2.zero;
        currentTouchVec = Vector2.zero;
        m_bActivatedZoom = false;

        bActivatedScrolling = false;
        m_deltaPosition = Vector2.zero;
        m_deltaPositionFull = Vector2.zero;

        preMousePosition = Vector2.zero;
        startMousePosition = Vector2.zero;
        currentMousePosition = Vector2.zero;

        m_sKeyBoardText = "";

        // Instance stays null until a manager is added, and OnRemoveManager sets it back to null.
        s_Instance = this;
    }

    protected override void OnRemoveManager()
    {
        s_Instance = null;
    }

    // get a touch
    public SInputTouch GetTouch(int _idx)
    {
        // Indexes 0 to GetTouchCount() - 1 are current; higher slots hold stale data, and 10 or
        // more throws IndexOutOfRangeException.
        return m_touches[_idx];
    }

    // get the amount of touches 
    public int GetTouchCount()
    {
        return m_touchCount;
    }

    // manage debug touches
    void UpdateDebugTouchInput()
    {
        // The previous mouse position is kept so each simulated touch can report a per-frame
        // delta.
        m_debugTouchLastMousePosition   = m_debugTouchMousePosition;
        m_debugTouchMousePosition       = Input.mousePosition;

        // check if debug touch should be active
        if(Input.GetKey(KeyCode.LeftAlt))
        {
            // put all touches in stationary phase
            if(m_debugTouchCurIdx > 0)
            {
                // Touches older than the newest are set to Stationary each frame, so only the
                // newest follows the mouse.
                for(int i = 0; i < m_debugTouchCurIdx; ++i)
                {
                    m_touches[i].phase = TouchPhase.Stationary;
                }
            }

            // new touch
            bool bNewTouch = false;

            // touch start
            if(Input.GetMouseButtonDown(0))
            {
                // Each press with Left Alt takes the next slot and wraps after the tenth: with
                // slots 0 to 9 in use, the next press reuses slot 0 and the count drops to 1.
                m_debugTouchCurIdx = (m_debugTouchCurIdx + 1) % m_touches.Length;
                bNewTouch = true;
                CDralaviaDebug.Log("Registered debug touch " + m_debugTouchCurIdx);
            }

            // touch down
            if(Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
            {
                if(m_debugTouchCurIdx > -1)
                {
                    SInputTouch t = m_touches[m_debugTouchCurIdx];
                    t.fingerId      = -1;
                    t.position      = m_debugTouchMousePosition;
                    // The delta is measured against last frame's mouse position, so a press with
                    // no movement yields zero and the Stationary phase.
                    t.deltaPosition = t.position - m_debugTouchLastMousePosition;

                    // phase
                    if(bNewTouch)
                    {
                        t.phase     = TouchPhase.Began;
                    }
                    else if(Mathf.Approximately(t.deltaPosition.magnitude, 0.0f))
                    {
                        t.phase     = TouchPhase.Stationary;
                    }
                    else
                    {
                        t.phase     = TouchPhase.Moved;
                    }

                    // done
                    m_touches[m_debugTouchCurIdx] = t;
                    CDralaviaDebug.Log("Updated debug touch " + m_debugTouchCurIdx + ": " + m_touches[m_debugTouchCurIdx].ToString());
                }
            }
            // touch end
            else if(Input.GetMouseButtonUp(0))
            {
                if(m_debugTouchCurIdx > -1)
                {
                    SInputTouch t = m_touches[m_debugTouchCurIdx];
                    t.phase         = TouchPhase.Ended;

                    // done
                    m_touches[m_debugTouchCurIdx] = t;
                    CDralaviaDebug.Log("Ended debug touch " + m_debugTouchCurIdx);
                }
            }

            // adjust touch count
            m_touchCount = m_debugTouchCurIdx + 1;
        }
        // touch release
        else if(Input.GetKeyUp(KeyCode.LeftAlt))
        {
            if(m_debugTouchCurIdx > -1)
            {
                // Releasing Left Alt drops all simulated touches at once, without reporting an
                // Ended phase.
                m_debugTouchCurIdx  = -1;
                m_touchCount        = 0;
                CDralaviaDebug.Log("Released all debug touches");
            }
        }
        else
        {
            // touch start
            if(Input.GetMouseButtonDown(0))
            {
                // Without Left Alt the left button acts as one touch in slot 0: Began on press,
                // Moved or Stationary while held, Ended for the release frame, then no touches.
                SInputTouch t   = new SInputTouch();
                t.position      = m_debugTouchMousePosition;
                t.tapCount      = 1;
                t.phase         = TouchPhase.Began;
                t.fingerId      = -1;

                // done
                m_touches[0]    = t;
                m_touchCount    = 1;
            }
            // touch down
            else if(Input.GetMouseButton(0))
            {
                SInputTouch t       = m_touches[0];
                t.position          = m_debugTouchMousePosition;
                t.deltaPosition     = (m_debugTouchMousePosition - m_debugTouchLastMousePosition);

                // phase
                if(Mathf.Approximately(t.deltaPosition.magnitude, 0.0f))
                {
                    t.phase = TouchPhase.Stationary;
                }
                else
                {
                    t.phase = TouchPhase.Moved;
                }

                // done
                m_touchCount = 1;
                m_touches[0] = t;
            }
            // touch end
            else if(Input.GetMouseButtonUp(0))
            {
                SInputTouch t   = m_touches[0];
                t.phase         = TouchPhase.Ended;

                // done
                m_touchCount    = 1;
                m_touches[0]    = t;
            }
            // touch off
            else
            {
                m_touchCount    = 0;
            }
        }
    }

    // manage touches
    void UpdateTouchInput()
    {
        // store touches
        m_touchCount = Math.Min(Input.touchCount, m_touches.Length);
        // Each frame overwrites only the first touchCount slots.
        for(int i = 0; i < m_touchCount; ++i)
        {
            m_touches[i].CopyFrom(Input.GetTouch(i));
        }
    }

    /// <summary>
    /// The order matters: touches are refreshed first, gestures read them next, and the click flags
    /// read the gesture flags last.
    /// </summary>
    protected override void OnUpdateManager(float aTimeElapsed)
    {
        // Saved before the touch array is refreshed, because Scrolling compares it with the new
        // count.
        m_lastTouchCount = GetTouchCount();

        // Device touches take precedence; mouse simulation runs only without touch support and
        // only when DebugTouchEnabled returns true.
        if(Input.touchSupported)
        {
            UpdateTouchInput();
        }
        else if(DebugTouchEnabled)
        {
            UpdateDebugTouchInput();
        }

        // only react if not touching any gui element
        bool bIgnoreInput = (CGuiManager.Instance != null && (CGuiManager.Instance.IsAnyButtonOver() || CGuiManager.Instance.IsAnyButtonPressed()));
        // While a GUI button is hovered or pressed, gesture flags keep last frame's values and all
        // three click flags are cleared below.
        if(!bIgnoreInput)
        {
            if(m_bEnableZoom)
            {
                // Zoom runs only while no scroll is active, and Scrolling below runs only while
                // neither zoom nor rotate is active.
                if(!bActivatedScrolling)
                {
                    Zoom();
                }
            }
            else
            {
                m_bActivatedZoom = false;
            }

            if(m_bEnableRotate)
            {
                if(!bActivatedScrolling)
                {
                    Rotate();
                }
            }
            else
            {
                m_bActivatedRotate = false;
            }

            // ForceClick turns scrolling off, so a press is reported as a click even when
            // ExclusiveClickOrScrolling is set.
            if(m_bEnableScrolling &&
               !m_bForceClick)
            {
                if(!m_bActivatedZoom && !m_bActivatedRotate)
                {
                    Scrolling();
                }
            }
            else
            {
                bActivatedScrolling = false;
            }
        }

        // handle click event
        bool bHandleInputEvents = (!ExclusiveClickOrScrolling) || 
                                  (m_bForceClick || (!m_bActivatedZoom && !m_bActivatedRotate && !bActivatedScrolling));
        // Clicks are reported unless a GUI button takes the input; with ExclusiveClickOrScrolling
        // set, an active gesture also blocks them unless ForceClick is on.
        bHandleInputEvents = bHandleInputEvents && !bIgnoreInput;

        // TouchSupported is also true when simulated touch was enabled through the setter, so
        // simulated touches take this branch.
        if(TouchSupported)
        {
            int nCount = GetTouchCount();
            // Only a lone touch produces click flags; a second finger clears all three.
            if(bHandleInputEvents && nCount == 1 && GetTouch(0).phase == TouchPhase.Began)
            {
                m_bInputClickDown = true;
            }
            else
            {
                m_bInputClickDown = false;
            }

            // Relies on TouchPhase ordering Began, Moved, Stationary, Ended, Canceled: below Ended
            // means the finger is down, Ended or Canceled means it lifted.
            if(bHandleInputEvents && nCount == 1 && GetTouch(0).phase < TouchPhase.Ended)
            {
                m_bInputClick = true;
            }
            else
            {
                m_bInputClick = false;
            }

            if(bHandleInputEvents && nCount == 1 && GetTouch(0).phase >= TouchPhase.Ended)
            {
                m_bInputClickUp = true;
            }
            else
            {
                m_bInputClickUp = false;
            }
        }
        else
        {
            if(bHandleInputEvents && Input.GetButtonDown("Fire1"))
            {
                m_bInputClickDown = true;
            }
            else
            {
                m_bInputClickDown = false;
            }

            if(bHandleInputEvents && Input.GetButton("Fire1"))
            {
                m_bInputClick = true;
            }
            else
            {
                m_bInputClick = false;
            }

            if(bHandleInputEvents && Input.GetButtonUp("Fire1"))
            {
                m_bInputClickUp = true;
            }
            else
            {
                m_bInputClickUp = false;
            }

            // Escape is cached only on this non-touch path, and IsBackKeyReleased consumes the
            // cached value.
            m_bBackPressed = Input.GetKeyUp(KeyCode.Escape);
        }

        // text input
        if(TouchSupported == false ||
           DebugTouchEnabled == true)
        {
            // Typed characters are read only without touch support or when DebugTouchEnabled
            // returns true.
            TextInput();
        }
    }

    public static bool IsValidClick
    {
        get
        {
            // Also true at -1, because after the countdown the late update alternates between 0
            // and -1.
            return s_ClickDelay <= 0;
        }
    }

    public static void EnableClickDelay()
    {
        // Blocks clicks for four late updates: the value goes 4, 3, 2, 1, and clicks are valid
        // again at 0.
        s_ClickDelay = 4;
    }

    protected override void OnLateUpdateManager()
    {
        base.OnLateUpdateManager();

        // Counting down from 0 gives -1, which the next call resets to 0, so the value never sinks
        // below -1.
        if(s_ClickDelay >= 0)
        {
            --s_ClickDelay;
        }
        else
        {
            s_ClickDelay = 0;
        }
    }

    public Vector2 PreMousePosition
    {
        get { return preMousePosition; }
    }

    public Vector2 StartMousePosition
    {
        get { return startMousePosition; }
    }

    public Vector2 GetInputPosition()
    {
        Vector2 v = Vector2.zero;
        // Maps the mouse to -0.5..0.5 around the screen center: x 200 on an 800-pixel-wide screen
        // gives 0.25 - 0.5 = -0.25.
        v.x = Input.mousePosition.x / Screen.width - 0.5f;
        v.y = Input.mousePosition.y / Screen.height - 0.5f;
        return v;
    }

    public static CInputManager Instance
    {
        get { return s_Instance; }
    }

    public bool DebugTouchEnabled
    {
        get { return false; }
        set { m_DebugTouchEnabled = value; }
    }

    public bool TouchSupported
    {
        // True after simulated touch was switched on through the setter, even on a device without
        // touch.
        get { return m_DebugTouchEnabled || Input.touchSupported; }
    }

    public bool KeyboardDone
    {
        get { return false; }
    }

    public bool EnableZoom
    {
        get { return m_bEnableZoom; }
        set
        {
            m_bEnableZoom = value;

            // Turning zoom off also ends an active zoom at once.
            if(!m_bEnableZoom)
            {
                m_bActivatedZoom = false;
            }
        }
    }

    public bool EnableRotate
    {
        get { return m_bEnableRotate; }
        set
        {
            m_bEnableRotate = value;

            if(!m_bEnableRotate)
            {
                m_bActivatedRotate = false;
            }
        }
    }

    public bool EnableScrolling
    {
        get { return m_bEnableScrolling; }
        set
        {
            // Any assignment, even of the current value, clears both scroll deltas.
            m_deltaPositionFull = Vector2.zero;
            m_deltaPosition = Vector2.zero;
            m_bEnableScrolling = value;

            if(!m_bEnableScrolling)
            {
                bActivatedScrolling = false;
            }
        }
    }

    public bool ExclusiveClickOrScrolling
    { 
        get { return m_bExclusiveClickOrScrolling; }
        set { m_bExclusiveClickOrScrolling = value; }
    }

    public bool ForceClick
    { 
        get { return m_bForceClick; }
        set { m_bForceClick = value; }
    }

    public CGuiElement ScrollGuiElement
    {
        get { return m_ScrollGuiElement; }
        set { m_ScrollGuiElement = value; }
    }

    public bool InputClickDown
    { 
        get { return m_bInputClickDown; }
    }

    public bool InputClick
    { 
        get { return m_bInputClick; }
    }

    public bool InputClickUp
    { 
        get { return m_bInputClickUp; }
    }

    public Vector3 InputClickPosition
    { 
        // Raw Input.mousePosition in pixels, not the normalized position that Scrolling uses.
        get { return Input.mousePosition; }
    }

    public static bool IsBackKeyReleased()
    {
        // Returns false without a manager; otherwise a release cached during the update is
        // reported once and cleared, with a fallback to the live Escape state.
        if(s_Instance == null)
        {
            return false;
        }

        // cached?
        if(s_Instance.m_bBackPressed)
        {
            s_Instance.m_bBackPressed = false;
            return true;
        }

        // really?
        return Input.GetKeyUp(KeyCode.Escape);
    }

    public bool ActivatedZoom
    { 
        get { return m_bActivatedZoom; }
    }

    public float CurrentZoom
    { 
        get { return m_currentZoom; }
    }

    public Vector2 ZoomPoint
    { 
        get { return m_zoomPoint; }
    }

    public bool ActivatedRotate
    { 
        get { return m_bActivatedRotate; }
    }

    public float CurrentRotate
    { 
        get { return m_currentRotate; }
    }

    public bool ActivatedScrolling
    { 
        get { return bActivatedScrolling; }
    }

    public Vector2 CurrentScrollDeltaPosition
    { 
        get { return m_deltaPosition; }
    }

    public Vector2 ScrollDeltaPosition
    { 
        get { return m_deltaPositionFull; }
    }

    public bool ActivatedParallaxEffect
    { 
        get { return bActivatedAcceleration; }
    }

    public String KeyboardText
    {
        get { return m_sKeyBoardText; }
        set { m_sKeyBoardText = value; }
    }

    /// <summary>
    /// Only one source runs per frame: a queued step first, otherwise a pinch when TouchSupported
    /// is true, otherwise the scroll wheel; the pivot is cleared when no zoom results.
    /// </summary>
    private void Zoom()
    {
        if(m_currentZoomButton != 0)
        {
            ProcessStepZoom();
        }
        else if(TouchSupported)
        {
            ProcessTouchZoom();
        }
        else
        {
            ProcessMouseZoom();
        }

        if(!m_bActivatedZoom)
        {
            m_zoomPoint = Vector2.zero;
        }
    }

    public void Zoom(bool bIn)
    {
        // A step is ignored while a zoom is active or zoom is disabled; the queued +10 (in) or -10
        // (out) is applied by the next update.
        if(ActivatedZoom || !EnableZoom)
        {
            return;
        }

        if(bIn)
        {
            m_currentZoomButton = 10f;
        }
        else
        {
            m_currentZoomButton = -10f;
        }
    }

    private void ProcessStepZoom()
    {
        // A step activates zoom for that update and takes the mouse world position as pivot.
        m_currentZoom = m_currentZoomButton;
        m_currentZoomButton = 0.0f;
        m_bActivatedZoom = true;
        m_zoomPoint = CUnityUtils.GetMousePosInWorldspace();
    }

    private void ProcessTouchZoom()
    {
        // Any touch count other than two ends the pinch.
        if(GetTouchCount() == 2)
        {
            m_bActivatedZoom = true;

            // prevTouchVec rebuilds the earlier pair vector by subtracting each touch's delta from
            // its position.
            currentTouchVec = (CUnityUtils.GetTouchPosNormalized(0) - CUnityUtils.GetTouchPosNormalized(1));
            prevTouchVec = ((CUnityUtils.GetTouchPosNormalized(0) - CUnityUtils.GetTouchDeltaNormalized(0)) -
                            (CUnityUtils.GetTouchPosNormalized(1) - CUnityUtils.GetTouchDeltaNormalized(1)));

            // Growth of the distance between the touches times 1000: a distance rising from 0.30
            // to 0.31 gives 10, and a shrinking distance gives a negative value.
            m_currentZoom = ((currentTouchVec.magnitude - prevTouchVec.magnitude) * 1000) +
                          (m_currentZoomButton);

            m_currentZoomButton = 0.0f;

            if(!Mathf.Approximately(m_currentZoom, 0.0f))
            {
                m_bActivatedZoom = true;
                // The pivot is fixed at the touch midpoint when none is set, and kept until a
                // frame without zoom lets Zoom() clear it.
                if(m_zoomPoint == Vector2.zero)
                {
                    m_zoomPoint = CUnityUtils.GetInputPosInWorldspace(CalcFocusTouchPoint(GetTouch(0).position, GetTouch(1).position));
                }
            }
            else
            {
                m_bActivatedZoom = false;
            }
        }
        else
        {
            m_bActivatedZoom = false;
        }
    }

    private void ProcessMouseZoom()
    {
        // The wheel axis is scaled by 100, so an axis value of 0.1 gives 10, the same size as one
        // step.
        m_currentZoom = Input.GetAxis("Mouse ScrollWheel") * 100f +
                      (m_currentZoomButton);
        m_currentZoomButton = 0.0f;

        if(!Mathf.Approximately(m_currentZoom, 0.0f))
        {
            m_bActivatedZoom = true;
            m_zoomPoint = CUnityUtils.GetMousePosInWorldspace();
        }
        else
        {
            m_bActivatedZoom = false;
        }
    }

    private Vector2 CalcFocusTouchPoint(Vector2 _touch1, Vector2 _touch2)
    {
        // Midpoint of the two touches: (0,0) and (100,0) give (50,0); equal points return the
        // first one, since a zero vector normalizes to zero.
        Vector2 Dist = _touch2 - _touch1;
        return _touch1 + Dist.magnitude * 0.5f * Dist.normalized;
    }

    private void Rotate()
    {
        // Uses the same source priority and pivot reset as Zoom(), applied to rotation.
        if(m_currentRotateButton != 0)
        {
            ProcessStepRotate();
        }
        else if(TouchSupported)
        {
            ProcessTouchRotate();
        }
        else
        {
            ProcessMouseRotate();
        }

        if(!m_bActivatedRotate)
        {
            m_rotatePoint = Vector2.zero;
        }
    }

    public void StepRotate(bool bLeft)
    {
        // Ignored while rotating or when rotation is disabled; bLeft queues +10, otherwise -10.
        if(ActivatedRotate || !EnableRotate)
        {
            return;
        }

        if(bLeft)
        {
            m_currentRotateButton = 10f;
        }
        else
        {
            m_currentRotateButton = -10f;
        }
    }

    private void ProcessStepRotate()
    {
        m_currentRotate = m_currentRotateButton;
        m_currentRotateButton = 0.0f;
        m_bActivatedRotate = true;
        m_rotatePoint = CUnityUtils.GetMousePosInWorldspace();
    }

    private void ProcessTouchRotate()
    {
        if(GetTouchCount() == 2)
        {
            m_bActivatedRotate = true;

            currentTouchVec = (CUnityUtils.GetTouchPosNormalized(0) - CUnityUtils.GetTouchPosNormalized(1));
            prevTouchVec = ((CUnityUtils.GetTouchPosNormalized(0) - CUnityUtils.GetTouchDeltaNormalized(0)) -
                            (CUnityUtils.GetTouchPosNormalized(1) - CUnityUtils.GetTouchDeltaNormalized(1)));

            // Signed angle between the current and previous pair vectors, scaled by -25000/180, so
            // a value of 1 gives about -138.9.
            m_currentRotate = (CUnityUtils.AngleSigned(currentTouchVec, prevTouchVec) / 180 * -25000f) +
                              (m_currentRotateButton);
            m_currentRotateButton = 0.0f;

            if(!Mathf.Approximately(m_currentRotate, 0.0f))
            {
                m_bActivatedRotate = true;
                if(m_rotatePoint == Vector2.zero)
                {
                    m_rotatePoint = CUnityUtils.GetInputPosInWorldspace(CalcFocusTouchPoint(GetTouch(0).position, GetTouch(1).position));
                }
            }
            else
            {
                m_bActivatedRotate = false;
            }
        }
        else
        {
            m_bActivatedRotate = false;
        }
    }

    private void ProcessMouseRotate()
    {
        // Mouse rotation needs the left button with Left Alt, or the right button without the
        // left; horizontal mouse movement times 100 gives the amount.
        if((Input.GetMouseButton(0) && Input.GetKey(KeyCode.LeftAlt)) ||
           (Input.GetMouseButton(1) && !Input.GetMouseButton(0)))
        {
            m_currentRotate = Input.GetAxis("Mouse X") * 100f +
                              (m_currentRotateButton);
            m_currentRotateButton = 0.0f;

            m_bActivatedRotate = true;
            m_rotatePoint = CUnityUtils.GetMousePosInWorldspace();
        }
        else
        {
            m_bActivatedRotate = false;
        }
    }

    private void Scrolling()
    {
        if(!m_bEnableScrolling)
        {
            return;
        }

        bool bPress     = false;
        bool bHold      = false;
        bool bRelease   = false;

        // get input position
        Vector3 vCurrentMousePosition = Vector3.zero;
        if(TouchSupported)
        {
            // With one finger the input is held, and it counts as a press when the previous frame
            // had a different count; zero or several fingers count as a release on every frame.
            if(GetTouchCount() == 1)
            {
                vCurrentMousePosition   = CUnityUtils.GetTouchPosNormalized(0);
                bHold = true;
                if(m_lastTouchCount != 1)
                {
                    bPress = true;
                }
            }
            else
            {
                bRelease = true;
            }
        }
        else
        {
            vCurrentMousePosition = CUnityUtils.GetMousePosNormalized();
            bPress      = Input.GetButtonDown("Fire1");
            bHold       = Input.GetButton("Fire1");
            bRelease    = Input.GetButtonUp("Fire1");
        }


        // handle scrolling
        if(bPress)
        {
            // A press outside ScrollGuiElement does not start a scroll.
            if(m_ScrollGuiElement == null || CheckScrollAreaContainedInputPosition())
            {
                startMousePosition       = vCurrentMousePosition;
                preMousePosition         = startMousePosition;
                bActivatedScrolling      = true;
            }
        }

        // Example: start 0.20, previous 0.25, current 0.30 gives a per-frame delta of 0.05 and a
        // total delta of 0.10.
        if(bHold)
        {
            currentMousePosition  = vCurrentMousePosition;
            m_deltaPosition       = (currentMousePosition - preMousePosition) * 1f;
            m_deltaPositionFull   = (currentMousePosition - startMousePosition) * 1f;
            preMousePosition      = currentMousePosition;
        }
        else if (bRelease)
        {
            // Release ends the scroll but leaves the start point and the total delta in place.
            bActivatedScrolling      = false;
            preMousePosition         = Vector2.zero;
            currentMousePosition     = Vector2.zero;
            m_deltaPosition          = Vector2.zero;
        }
    }

    public void SetScrollAreaVisible(bool _visible)
    {
        // Writes only when the visibility changes, and does nothing without a scroll element.
        if(m_ScrollGuiElement != null && m_ScrollGuiElement.RenderActive != _visible)
        {
            m_ScrollGuiElement.RenderActive = _visible;
        }
    }

    private bool CheckScrollAreaContainedInputPosition()
    {
        return CheckScrollAreaContainedInputPosition(GetInputPosition());
    }

    private bool CheckScrollAreaContainedInputPosition(Vector2 _inputPosition)
    {
        if(m_ScrollGuiElement != null)
        {
            // Hit-tests the raw mouse pixel position against the element and its children; without
            // an element, any position counts as inside.
            if(m_ScrollGuiElement.HitTestSelfAndChilds(Input.mousePosition))
            {
                return true;
            }
        }
        else
        {
            return true;
        }

        return false;
    }

    private void Acceleration()
    {
    }

    private void TextInput()
    {
        string s = Input.inputString;

        for(int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            // Backspace removes the last character if there is one, newline and carriage return
            // are dropped, and every other character is appended.
            if(c == "\b"[0])
            {
                if(m_sKeyBoardText.Length != 0)
                {
                    m_sKeyBoardText = m_sKeyBoardText.Substring(0, m_sKeyBoardText.Length - 1);
                }
            }
            else if(c != "\n"[0] && c != "\r"[0])
            {
                m_sKeyBoardText += c.ToString();
            }
        }
    }

    public void CloseKeyboard()
    {
    }

    public void StartTextFieldModification(CTextFieldModificationParams _params)
    {
        // A null text is replaced by an empty string in the params object itself, with a warning,
        // so the buffer is not set to null here.
        if(_params.text == null)
        {
            _params.text = "";
            CDralaviaDebug.LogWarning("Text must not be null!");
        }
        m_sKeyBoardText = _params.text;
    }

    public void StartTextFieldModification(string _text)
    {
        m_sKeyBoardText = _text;
    }

    public void ChangeTextFieldModification(string _text)
    {
        m_sKeyBoardText = _text;
    }

    /** Checks if an object or any of its childs are clicked either by touch or mouse. */
    public bool CheckGameObjectClicked(GameObject _object)
    {
        // Uses the camera held by CCamera.MainCamera.
        return CheckGameObjectClicked(_object, CCamera.MainCamera);
    }

    /** Checks if an object or any of its childs are clicked either by touch or mouse. */
    public bool CheckGameObjectClicked(GameObject _object, UnityEngine.Camera _camera)
    {
        if(TouchSupported)
        {
            int nCount = GetTouchCount();
            for(int i = 0; i < nCount; ++i)
            {
                SInputTouch t = GetTouch(i);

                bool bHitTest = CUnityUtils.HitTest(_object.transform, t.position, _camera);
                // Child colliders are tested only when the object itself is missed;
                // GetComponentsInChildren also returns colliders on the object itself.
                Collider[] colliders = _object.GetComponentsInChildren<Collider>();

                if(!bHitTest)
                {
                    for(int j = 0; j < colliders.Length; j++)
                    {
                        if(CUnityUtils.HitTest(colliders[j].transform, t.position, _camera))
                        {
                            bHitTest = true;
                        }
                    }
                }

                // Only a first tap in its Began phase counts, and any touch in the list can
                // satisfy this.
                if(bHitTest && t.phase == TouchPhase.Began && t.tapCount == 1)
                {
                    return true;
                }
            }
        }
        else
        {
            bool bHitTest = CUnityUtils.HitTest(_object.transform, Input.mousePosition, _camera);
            Collider[] colliders = _object.GetComponentsInChildren<Collider>();

            if(!bHitTest)
            {
                for(int i = 0; i < colliders.Length; i++)
                {
                    if(CUnityUtils.HitTest(colliders[i].transform, Input.mousePosition, _camera))
                    {
                        bHitTest = true;
                    }
                }
            }

            // A mouse click counts only on the frame Fire1 goes down.
            if(bHitTest && Input.GetButtonDown("Fire1"))
            {
                return true;
            }
        }

        return false;
    }
}
