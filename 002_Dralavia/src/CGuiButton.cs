using UnityEngine;
using System;
using System.Collections.Generic;


/*! \brief Filter for buttons. Derive from this object for setting command restrictions on buttons
 * 
 */
public class CGuiButtonFilter
{
  	public int GetNumFilters()
	{
		if( m_FilterList != null )
			return m_FilterList.Count;
		else
			return 0;
	}

 	public bool ButtonAllowed( CGuiButton _Button )
  	{
  		return ButtonAllowed( _Button, CStateObjects.EState.STATE_OVER );
  	}
  	
  	/*! \brief Check button wether it allows other buttons to react on mouse over at the same time
  	 * 
  	 *  @param _Button Button to check
  	 */
  	public bool ButtonAllowed( CGuiButton _Button, CStateObjects.EState _TargetState )
  	{

		if ( m_FilterList != null )
		{
			for (int i=0; i<m_FilterList.Count; i++)
			{
				if ( !m_FilterList[i].Filter.ButtonAllowed( _Button, _TargetState ) )
					return false;
			}
		}
  		
  		return true;
  	}
  
  /*! \brief Add a new filter to button filter list
   * 
   *  @param _Filter Filter to add
   *  @param _Priority Priority of new filter
   */
  public void AddFilter( IGuiButtonFilter _Filter, int _Priority )
  {
    if ( m_FilterList == null )
      m_FilterList = new List<FilterEntry>(4);
    
    FilterEntry entry;
    entry = new FilterEntry();
    entry.Priority = _Priority;
    entry.Filter = _Filter;
    
    m_FilterList.Add( entry );
    m_FilterList.Sort( SortFilters );
  }
  
  /*! \brief Remove filter from button filter list
   * 
   *  @param _Filter Filter to remove
   */
	public bool RemoveFilter( IGuiButtonFilter _Filter )
	{
		if ( m_FilterList != null )
		{
			for (int i=0; i<m_FilterList.Count; i++)
			{
				if ( m_FilterList[i].Filter == _Filter )
				{
					m_FilterList.RemoveAt( i );
					return true;
				}
			}
		}

		return false;
	}
	
  
  private static int SortFilters( FilterEntry _l, FilterEntry _r )
  {
	if ( _l.Priority < _r.Priority )
      return 1;
	else if ( _l.Priority > _r.Priority )
      return -1;
		
    return 0;
  }

	private struct FilterEntry
	{
		public int Priority;
		public IGuiButtonFilter Filter;
	}
  
	private List<FilterEntry> m_FilterList;
}
 
/***********************************************
 * Class for implementing button state objects *
 ***********************************************/
[System.Serializable]
public class CStateObjects
{
	public enum EState
	{
		STATE_DISABLED,
		STATE_NORMAL,
		STATE_OVER,
		STATE_PRESSED,
		STATE_ALERT,
		STATE_EOL
	}

	public GameObject m_Disabled;
	public GameObject m_Normal;
	public GameObject m_Over;
	public GameObject m_Pressed;
	public GameObject m_Alert;

	public GameObject this[ EState eState ]
	{
		get {
			switch( eState )
			{
			case EState.STATE_DISABLED:
				return m_Disabled;
			case EState.STATE_NORMAL:
				return m_Normal;
			case EState.STATE_OVER:
				return m_Over;
			case EState.STATE_PRESSED:
				return m_Pressed;
			case EState.STATE_ALERT:
				return m_Alert;
			default:
				return null;
			}
		}
		set {
			switch( eState )
			{
			case EState.STATE_DISABLED:
				m_Disabled = value;
				break;
			case EState.STATE_NORMAL:
				m_Normal = value;
				break;
			case EState.STATE_OVER:
				m_Over = value;
				break;
			case EState.STATE_PRESSED:
				m_Pressed = value;
				break;
			case EState.STATE_ALERT:
				m_Alert = value;
				break;
			default:
				return;
			}
		}
	}

}




/*! \brief  GUI button
 * 
 * 
 *  
 */
[ExecuteInEditMode]
public class CGuiButton : CGuiElement
{
	/*** CGuiElement start ***/
	public override void Start()
	{
		// now we can search for button groups, because we know that the button group
		//  is already initialized
		SearchAndSetupButtonGroup();
		m_eNextState = CStateObjects.EState.STATE_EOL;
		m_bMouseOver = false;
	
		var scaleObject = m_bUseDefaultScales ? s_vStateScales : m_vStateScales;
	
		if (m_bSelected == false && scaleObject.Length > (int)m_eState)
		{
			var scale = scaleObject[(int)m_eState];
		}
		else if (scaleObject.Length > 3)
		{
			var scale = scaleObject[3];
		}

		if(m_bUseStateScales) transform.localScale = scaleObject[(int)m_eState];
		m_vLastScale = transform.localScale;
		
		base.Start();
	}
	
	private void SearchAndSetupButtonGroup()
	{
		if (transform.parent && m_bIsGroupButton)
		{
			var curObject = transform.parent.gameObject;
			int depth = 1;
			while(curObject)
			{
				var bg = curObject.GetComponent<CGuiButtonGroup>();

				if (bg)
				{
					if (!bg.AddButton(this, depth)) break;
					m_ButtonGroup = bg;
					if (m_bSelected) m_ButtonGroup.Select(this);
					break;
				}
				
				if (curObject.transform && curObject.transform.parent)
					curObject = curObject.transform.parent.gameObject;
				else
					curObject = null;
				depth++;
			}
		}
	}
	
	
	/**************************
	 * CGuiElement::ScreenUpdate
	 **************************/
	public override void ScreenUpdate()
	{
		base.ScreenUpdate();
		
		//don't allow button input if hidden or disabled:
		if (!IsVisible() || !Enabled)
			return;

		if (m_vStateScales != null && m_bUseStateScales)
			UpdateScaling ();

		m_bMouseOver = false;
		if (HitTest(Input.mousePosition) && !BlockedByOtherButtons)
		{
			m_bMouseOver = true;
		}

		bool bMouseDown = Input.GetButton("Fire1");
		bool bMouseClick = Input.GetButtonDown("Fire1");
		
		// mouse over: button state "normal"
		if (m_eState == CStateObjects.EState.STATE_NORMAL && m_eNextState != CStateObjects.EState.STATE_DISABLED && m_bMouseOver)
		{
			ChangeState( CStateObjects.EState.STATE_OVER );
		}
		if (m_eState == CStateObjects.EState.STATE_OVER)
		{
			// mouse click: button state "pressed"
			if (bMouseClick)
			{
				ChangeState( CStateObjects.EState.STATE_PRESSED ); 
			}
			
			// mouse no longer over button: button state "normal"
			if(!m_bMouseOver)
			{
				ChangeState( CStateObjects.EState.STATE_NORMAL );
			}
		}
		// mouse not clicked any more: button state "over"
		if (m_eState == CStateObjects.EState.STATE_PRESSED && !bMouseDown)
			ChangeState( CStateObjects.EState.STATE_OVER );
		
		
	}
	
    private void ChangeState(CStateObjects.EState eWantedState)
	{
		if(eWantedState == m_eState || m_eNextState == eWantedState) 
			return;
		
		// check filters
		if ( s_ButtonFilters != null )
		{
			if ( s_ButtonFilters != null && !s_ButtonFilters.ButtonAllowed(this) )
				return;
		}

		// check wether we can execute new state
		if ( HighestPriority < m_Priority )
		{
			// restore last state
			if ( HighestPriorityButton )
				HighestPriorityButton.RestoreLastState();

			// update last state
			HighestPriority = Priority;
			HighestPriorityButton = this;
			
			// set last scale
			m_vLastScale = transform.localScale;

			m_eNextState = eWantedState;
			m_fStateTime = 0f;
		}
    }
	

	
	private void RestoreLastState()
	{
  		m_eNextState = CStateObjects.EState.STATE_EOL;
	}

	/*************************
	 * CGuiElement::ScreenPostUpdate
	 *************************/
	 #if UNITY_5
	 #pragma warning disable 618
	 #endif
	public override void ScreenPostUpdate( CGuiElement _Parent )
	{
		base.ScreenPostUpdate( _Parent );
		
		//don't allow button input if hidden or disabled:
		if (!IsVisible() || !Enabled)
			return;
		
		if (m_eNextState != CStateObjects.EState.STATE_EOL && HighestPriority > Priority)
		{
			// sfx overwrite ?
			if ( m_SfxPress != null && m_SfxPress.Length > 0 )
			{
				if ( m_SfxPress != "#NONE#" )
					CAudioManager.Instance.Play(m_SfxPress, PlayType.Once);
			}
			// default sfx ?
			else if ( s_SfxPressDefault != null && s_SfxPressDefault != string.Empty )
				CAudioManager.Instance.Play(s_SfxPressDefault, PlayType.Once);
		}
		// change states
		if (m_eNextState != CStateObjects.EState.STATE_EOL && m_eState != m_eNextState)
		{
			// sounds
			if(m_eNextState == CStateObjects.EState.STATE_PRESSED && m_eState != CStateObjects.EState.STATE_PRESSED && CAudioManager.Instance != null)
			{
				if ( m_SfxPress != null && m_SfxPress.Length > 0 )
				{
					if ( m_SfxPress != "#NONE#" )
						CAudioManager.Instance.Play(m_SfxPress, PlayType.Once);
				}
				else
					CAudioManager.Instance.Play(s_SfxPressDefault, PlayType.Once);
			}
			if ( CheckButton && m_eNextState == CStateObjects.EState.STATE_PRESSED )
				Selected = !Selected;

			// unpress button when in a swipe process on it
			if(!m_bLocked)
				if( !SwipeCheck() )
					OnGuiButtonEvent(this, m_eNextState, EventIdentifier);
			
			// setup group selection
			switch ( m_eNextState )
			{
			case CStateObjects.EState.STATE_PRESSED:
				if ( m_ButtonGroup && !CheckButton )
					m_ButtonGroup.Select( this );
				break;
			case CStateObjects.EState.STATE_DISABLED:
			case CStateObjects.EState.STATE_NORMAL:
			case CStateObjects.EState.STATE_OVER:
			case CStateObjects.EState.STATE_ALERT:
				break;
			default:
				break;
			}
		
			m_vLastScale = transform.localScale;
			m_fStateTime = 0f;
			m_eState = m_eNextState;
			m_eNextState = CStateObjects.EState.STATE_EOL;
		}
		
		for( CStateObjects.EState i=CStateObjects.EState.STATE_DISABLED; i<CStateObjects.EState.STATE_EOL; i++)
        {
            if(m_StateObjects[i] != null)
            {
                CGuiElement guiElement = m_StateObjects[i].GetComponent<CGuiElement>();
                if(guiElement)
				{
                    guiElement.RenderActive = false;
				} 
            }
        }

		if ( !m_bSelected )
		{
			if ( m_SelectedObj )
			{
				CGuiElement guiElement = m_SelectedObj.GetComponent<CGuiElement>();
				if ( guiElement )
                    guiElement.RenderActive = false;
			}
			for( CStateObjects.EState i=CStateObjects.EState.STATE_DISABLED; i<CStateObjects.EState.STATE_EOL; i++)
			{
				if(m_StateObjects[i] != null && m_eState == i)
				{
                    CGuiElement guiElement = m_StateObjects[i].GetComponent<CGuiElement>();
                    if(guiElement)
                        guiElement.RenderActive = true;
				}
			}
		}
		else
		{
			if ( m_SelectedObj )
			{
				CGuiElement guiElement = m_SelectedObj.GetComponent<CGuiElement>();
				if ( guiElement )
                    guiElement.RenderActive = true;
			}
			else
			{
				if(m_StateObjects[CStateObjects.EState.STATE_PRESSED])
				{
					CGuiElement guiElement = m_StateObjects[CStateObjects.EState.STATE_PRESSED].GetComponent<CGuiElement>();
					if(guiElement)
						guiElement.RenderActive = true;
				}
			}
		}
		
		// update all buttons over state
		if(CGuiManager.Instance != null)
		{
			CGuiManager.Instance.SetAnyButtonPressed( m_eState );
			if (m_bMouseOver)
				CGuiManager.Instance.SetAnyButtonOver( true );
		}
		
		m_bMouseOver = false;
		

		if(m_bLocked)
			m_bLocked = Input.GetButton("Fire1");
		
		// update swipe status of each button
		SwipeUpdate();
	}
	
	public bool GetMouseOver(){return m_bMouseOver;}
	
	private void UpdateScaling()
  	{
		if ((int)m_eState >= 0 && (int)m_eState < (int)CStateObjects.EState.STATE_EOL)
		{
			var scaleObject = m_bUseDefaultScales ? s_vStateScales : m_vStateScales;
			Vector3 vScale;
			if(m_bSelected == false)
			{
				vScale = scaleObject[(int)m_eState];
			}
			else
			{
				vScale = scaleObject[4];
			}
			
			m_fStateTime = Mathf.Clamp(m_fStateTime, 0f, 1f);
			vScale = Vector3.Lerp(m_vLastScale, vScale, m_fStateTime);
			
			m_fStateTime += CUtils.DeltaTimeUnaffected * 10f;
			transform.localScale = vScale;
		}
	}
	
	public void SwipeUpdate()
	{
		if (m_fSwipeTolerance <= 0f)
			return;
		
		Vector2 mousePosition = new Vector2();
		bool buttonDown = false;
		bool buttonUp = false;
		bool buttonPressed = false;
		
		mousePosition = Input.mousePosition;
		buttonDown = Input.GetButtonDown("Fire1");
		
		buttonUp = Input.GetButtonUp ("Fire1");

		buttonPressed = Input.GetButton ("Fire1");

		//begin a swipe process
		if (buttonDown && HitTest(mousePosition))
		{
			m_bSwipeBegin = true;
			m_totalSwipeDistance = 0.0f;
			m_LastSwipePosition = mousePosition;
		}
		else if (m_bSwipeBegin && buttonPressed && HitTest(mousePosition))
		{
			m_totalSwipeDistance += (m_LastSwipePosition - mousePosition).sqrMagnitude;
			m_LastSwipePosition = mousePosition;
		}
		else if(buttonUp)
		{
			//end all swiping processes
			m_bSwipeBegin = false;
			m_totalSwipeDistance = 0;
			
		}
	}
	
	public bool SwipeCheck()
	{
		//no tolerance check needed (swiping not active)
		if (m_fSwipeTolerance <= 0.0f)
			return false;
		
		//begin swiping process. tolerance reached
		if (m_bSwipeBegin && m_totalSwipeDistance > m_fSwipeTolerance)
		{
			return true;
		}
		return false;
	}
	
	public void SetSwipeTolerance(bool _active)
	{
		SetSwipeTolerance(_active, 5.0f);
	}
	public void SetSwipeTolerance(bool _active, float _tolerance)
	{
		if(_active) m_fSwipeTolerance = _tolerance;
		else m_fSwipeTolerance = -1.0f;
	}
	/*************************
	 * CGuiButton::AddButtonFilter
	 *************************/
	public static void AddButtonFilter( IGuiButtonFilter _Filter, int _Priority )
	{
		if ( s_ButtonFilters == null )
			s_ButtonFilters = new CGuiButtonFilter();
			
		s_ButtonFilters.AddFilter( _Filter, _Priority );
	}
	
	/*************************
	 * CGuiButton::RemoveButtonFilter
	 *************************/
	public static bool RemoveButtonFilter( IGuiButtonFilter _Filter )
	{
		if ( s_ButtonFilters != null )
			return s_ButtonFilters.RemoveFilter( _Filter );

		return false;
	}

	/*************************
	 * CGuiButton::GetNumButtonFilters
	 *************************/
	public static int GetNumButtonFilters()
	{
		if ( s_ButtonFilters != null )
			return s_ButtonFilters.GetNumFilters();

		return 0;
	}
	 
	public CStateObjects.EState State
	{ 
		get {
			return m_eState;
		}
		
		set {
			m_eState = value;
		}
	}

	protected void SetMouseOver(bool _bMouseOver)
	{
		m_bMouseOver = _bMouseOver;
	}
		








 #region variables
	public CStateObjects m_StateObjects = new CStateObjects(); //!< Reference to game object that represents the different button state

 	[SerializeField] private CStateObjects.EState 		m_eState = CStateObjects.EState.STATE_NORMAL; //!< Button state
  	private CStateObjects.EState 		m_eNextState = CStateObjects.EState.STATE_EOL;		  //!< Next button state

  	public bool m_bUseDefaultScales = true;
	public Vector3[] m_vStateScales;
	public bool m_bUseStateScales;
	
	private bool  m_bMouseOver;				//!< True if mouse is over the button
	[SerializeField] private bool  m_bSelected;				//!< True if button is selected (in button group)

	[SerializeField] private string 	m_EventIdentifier = string.Empty; //!< additional information that gets send with callback event

	[SerializeField] private string m_SfxPress = string.Empty;     	//!< Sfx file which ist used for the strong press sound effect. 

	private bool m_bLocked = true; //check if the mouse is pressed while entering the button when showing up (needed for popups)
	
	[SerializeField] private GameObject m_SelectedObj;   //!< Game object which ist used for the selected state

	[SerializeField] private bool              m_bCheckButton;  //!< Function like check box
	
  	[SerializeField] private float  	m_Priority;					//!< Button priority

 	protected internal static CGuiButtonFilter s_ButtonFilters = null;		//!< Button filters

	[SerializeField] private bool 		m_bIsGroupButton;
  	private object 			m_UserData;			//!< Store additional data which we want to pass as a callback parameter
  	private CGuiButtonGroupCallback 	m_GroupCallback;	//!< Group callback
  	private CGuiButtonGroup		m_ButtonGroup;		//!< Button group
  	private static string				s_SfxPressDefault;	//!< Default sound file
 	private static bool				s_bBlockedByOtherButtons;//!< Stops other buttons to post a mouse over
    public static Vector3[] s_vStateScales = {  Vector3.zero,                                 // Disabled (Unused!)
                                                Vector3.one,                                  // Normal 
							                    new Vector3( 1.1f, 1.1f, 1f ),                // Over  
                                                new Vector3( 1.15f, 1.15f, 1f ),              // Pressed
                                                Vector3.one                                   // Selected
                                             };
 	private static float				s_Priority;				//!< Current state priority
  	private static CGuiButton 			s_HighestPriorityButton;// Button with the highest priority ( on last frame )
  	
  	private float						m_fStateTime;			//!< Used for fade out
  	
  	
  	private Vector3						m_vLastScale;

	private float						m_fSwipeTolerance;
	private bool						m_bSwipeBegin;
	private float						m_totalSwipeDistance;
	private Vector2 					m_LastSwipePosition;
 #endregion variables






 #region properties
	public bool IsGroupButton
	{
		set
		{	
			m_bIsGroupButton = value;
		}
		get
		{
			return m_bIsGroupButton;
		}
	}
	
	public CGuiButtonGroupCallback GroupCallback
	{
		set
		{
			m_GroupCallback = value;
		}
		get
		{
			return m_GroupCallback;
		}
	}
	
  	/*! \brief  Swipe tolerance of button
  	 */
  	public float SwipeTolerance
  	{
  		get {
  				return m_fSwipeTolerance;
  			}
  			
  		set {
  				m_fSwipeTolerance = value;
  			}
  	}
  	
  	/*! \brief  Game object used for the selected state
  	 */
  	public GameObject SelectedObject
  	{
  		get {
  				return m_SelectedObj;
  			}
  			
  		set {
  				m_SelectedObj = value;
  			}
  	}

  	/*! \brief  Set BlockedByOtherButtons state to true/false
  	 */
  	public static bool BlockedByOtherButtons
  	{
  		get {
  				return s_bBlockedByOtherButtons;
  			}
  			
  		set {
  				s_bBlockedByOtherButtons = value;
  			}
  	}
  	
  	/*! \brief Get additional data
  	 */
  	public object UserData
  	{
  		get {
  			return m_UserData;
  			}
  			
  		set {
  			m_UserData = value;
  			}
  	}
    public string SfxPress
    {
        get
        {
            return m_SfxPress;
        }

        set
        {
            m_SfxPress = value;
        }
    }
  	
  	/*! \brief Get check flag
  	 */
  	public bool CheckButton
  	{
  		get {
  			return m_bCheckButton;
  			}
  			
  		set {
  			m_bCheckButton = value;
  			}
  	}
  	
  	/*! \brief  Default sound file
  	 *
  	 *	@return Returns Default sound file
  	 */ 
	public static string SfxPressDefault
  	{
  		get {
  				return s_SfxPressDefault;
  			}
  			
  		set {
  				s_SfxPressDefault = value;
  			}
  	}

    /*! \brief Get next button state
  	 *
  	 *	@return Returns Next button state, CStateObjects.EState.STATE_EOL if there is no next state
  	 */
    public CStateObjects.EState NextState
    {
        get
        {
            return m_eNextState;
        }

        set
        {
            m_eNextState = value;
        }
    }
  	
  	
  	/*! \brief  Get event identifier
  	 *
  	 *	@return Returns the event identifier
  	 */ 
  	public string EventIdentifier
  	{
  		get {
  				return m_EventIdentifier;
  			}
  			
  		set {
  				m_EventIdentifier = value;
  			}
  	}
  	
  	/*! \brief  Selection state of button
  	 */ 
  	public bool Selected
  	{
  		get {
  				return m_bSelected;
  			}
  			
  		set {
  				m_bSelected = value;
  				if ( m_GroupCallback != null )
  					m_GroupCallback.OnSelection( this, m_bSelected );
				
  			}
  	}
  	
  	/*! \brief  Priority state of button
  	 */
  	public float Priority
  	{
  		get {
				return m_Priority;
  			}
  			
  		set {
				m_Priority = value;
  			}
  	}

  	/*! \brief  Priority state of current frame
  	 */ 
  	public static float HighestPriority
  	{
  		get {
				return s_Priority;
  			}
  			
  		set {
				s_Priority = value;
  			}
  	}

  	/*! \brief  Button of current frame
  	 */ 
  	public static CGuiButton HighestPriorityButton
  	{
  		get {
				return s_HighestPriorityButton;
  			}
  			
  		set {
				s_HighestPriorityButton = value;
  			}
  	}
 #endregion properties
}
