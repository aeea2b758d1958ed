/*
 * Keeps the GUI layout fitted to the screen's aspect ratio. It derives a virtual GUI
 * half-resolution from the current screen size, then moves edge-anchored elements so each keeps
 * its distance to its own screen edge when the width changes. Each update first clears the
 * per-frame button flags that buttons report through the SetAnyButton methods. When the screen
 * size differs from the last computed one, or a delayed recount falls due, the update does four
 * things in order: it backs up the old halves, recomputes them, re-places every
 * CGuiPositionAdjComponent, and notifies screens and subscribers. The static instance is set on
 * add and cleared on remove.
 */
using System;
using UnityEngine;

public class CGuiManager : CDralaviaManagerBase
{

	private static CGuiManager				m_Instance;
	
	/// <summary>
	/// Reference half size of a 1280x720 (16:9) layout that element positions are authored against;
	/// nothing here changes it.
	/// </summary>
	private Vector3							m_vGuiResHalf			= new Vector3(640f, 360f, 0f);
	
	private Vector3							m_vScreenResolution;

	private Vector3							m_vBaseCorrectionFactor;
	
	private float							m_fScreenAspect			= 1f;

	/// <summary>
	/// Reference half height stretched to the current aspect, then multiplied by
	/// TargetGuiScalingFactor; 1024x768 with factors of 1 gives (480, 360).
	/// </summary>
	private Vector3							m_vGuiResHalfVirt;

	private CStateObjects.EState			m_eButtonState			= CStateObjects.EState.STATE_NORMAL;
	private bool							m_bAnyButtonOver		= false;
	
	/// <summary>
	/// Countdown to one delayed second recalculation; at -1 it is idle and is no longer
	/// decremented.
	/// </summary>
	private int 							m_CurrentRecalcValue	= -1;
	private int 							m_RecalcDelayFrames		= -1;

	private CDralaviaGenericDelegate< Action > 	m_OnResolutionChanged	= new CDralaviaGenericDelegate< Action >();

	public CGuiManager()
	{

	}

	public static CGuiManager Instance
	{
		get
		{
			return m_Instance;
		}
	}
	
	#region buttonStates
	/// <summary>
	/// Keeps the highest EState value reported since the last update reset it, so the declaration
	/// order of the enum members decides which state wins.
	/// </summary>
	public void SetAnyButtonPressed(CStateObjects.EState _eState)
	{
		if( _eState > m_eButtonState )
		{
			m_eButtonState = _eState;
		}
	}
	
	public bool IsAnyButtonPressed()
	{
		if( m_eButtonState == CStateObjects.EState.STATE_PRESSED )
		{
			return true;
		}
		return false;
	}
	
	public void SetAnyButtonOver( bool _over )
	{
		m_bAnyButtonOver = _over;
	}
	
	public bool IsAnyButtonOver()
	{
		return m_bAnyButtonOver;
	}
	#endregion
	
	public string GetInfo()
	{
		return "CGuiManager:\n";
	}

	protected override void OnAddManager()
	{
		m_Instance = this;
		CalculateCorrectionFactors();
	}

	protected override void OnRemoveManager()
	{
		m_Instance = null;
	}

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		// reset the flags
		m_eButtonState 		= CStateObjects.EState.STATE_NORMAL;
		m_bAnyButtonOver 	= false;
		
		// A countdown that has just reached 0 forces a recalculation even though the size is
		// unchanged.
		if( m_vScreenResolution.x != CCameraCombiner.ScreenSize.x ||
			m_vScreenResolution.y != CCameraCombiner.ScreenSize.y ||
			m_CurrentRecalcValue == 0 )
		{
			// backup resolution half before updating it
			Vector3 vGuiResHalfPrevAspect 		= m_vGuiResHalf;
			Vector3 vGuiResHalfVirtPrevAspect	= m_vGuiResHalfVirt;
			
			// calculate aspect ratio correction
			// this will also update the virtual resolution ;)
			CalculateCorrectionFactors();
				
			// update positions that are aspect ratio adjusted.
			CGuiPositionAdjComponent[] aArray = UnityEngine.Object.FindObjectsOfType<CGuiPositionAdjComponent>();
			
			foreach( CGuiPositionAdjComponent component in aArray )
			{
				// backup current pos
				Vector3 vCurrentPos = component.transform.position;
									
				// restore untranslated position
				Vector3 vRestored = RestoreTranslatedPosition( vCurrentPos, vGuiResHalfPrevAspect, vGuiResHalfVirtPrevAspect, component );
				
				// set new translated position
				component.transform.position = GetTranslatedPosition( vRestored, component );
			}
			
			ResolutionChanged();
			
			// The delayed pass must not re-arm itself. With RecalcDelayFrames 3, a size change
			// sets the counter to 3, which decrements to 2 in the same frame, then to 1 and 0 on
			// later frames. The pass after that recalculates again and drops to -1. A delay of 0
			// or less gives no second pass.
			if (m_CurrentRecalcValue != 0)
			{
				m_CurrentRecalcValue = m_RecalcDelayFrames;
			}
		}
		
		if (m_CurrentRecalcValue > -1)
		{
			m_CurrentRecalcValue--;
		}
	}
	
	
	/// <summary>
	/// Screens are updated before the delegate fires, so subscribers see screens that already match
	/// the new resolution.
	/// </summary>
	internal void ResolutionChanged()
	{
		// update gui screens based on changed resolution
		CGuiScreen[] foundScreens = UnityEngine.Object.FindObjectsOfType<CGuiScreen>();
		foreach( CGuiScreen screen in foundScreens )
		{
			screen.OnResolutionChanged();
		}
		
		// let everyone else know, that they shall update their values too
		if( m_OnResolutionChanged.Valid )
		{
			m_OnResolutionChanged.Invoke();
		}
	}
	
	public static bool PreventGuiScalingOnResolutionChange = false;
	
	public Vector2 TargetGuiScalingFactor = new Vector2(1.0f, 1.0f);
	private Vector3 m_vGuiScalingBaseResolution = default(Vector3);
	
	/// <summary>
	/// With prevention on, factor x reduces algebraically to height/baseHeight, the same as y. For
	/// a base of 1280x720 followed by 1920x1080, both factors are 1.5, so the layout scales evenly
	/// instead of stretching.
	/// </summary>
	private void CalculateCorrectionFactors()
	{
		// save screen resolution that this calculation is based upon
		// can't use CCameraCombiner.ScreenWidth/Height because 
		// they are referring to values from the previous frame!
		int iScreenWidth 			= (int)CCameraCombiner.ScreenSize.x;
		int iScreenHeight 			= (int)CCameraCombiner.ScreenSize.y;
		
		m_vScreenResolution.x 		= iScreenWidth;
		m_vScreenResolution.y 		= iScreenHeight;
		
		float fRefScreenAspect 		= 16f/9f;
		
		m_fScreenAspect 					= m_vScreenResolution.x / m_vScreenResolution.y;
		
		if(PreventGuiScalingOnResolutionChange)
		{
			// The base resolution is captured by the first calculation made while the flag is set,
			// and nothing here resets it afterwards.
			if(m_vGuiScalingBaseResolution.y > 0)
			{
				float currentScreenAspectRatio = (float)m_vGuiScalingBaseResolution.x / (float)m_vGuiScalingBaseResolution.y;
				float currentScreenRatio = (float)m_fScreenAspect / currentScreenAspectRatio;
				TargetGuiScalingFactor.x = ((float)iScreenWidth / m_vGuiScalingBaseResolution.x) * (1.0f / currentScreenRatio);
				TargetGuiScalingFactor.y = ((float)iScreenHeight / m_vGuiScalingBaseResolution.y);
			}
			else
			{
				m_vGuiScalingBaseResolution = new Vector3(iScreenWidth, iScreenHeight);
				TargetGuiScalingFactor.x = 1.0f;
				TargetGuiScalingFactor.y = 1.0f;
			}
		}
		else
		{
			TargetGuiScalingFactor.x = 1.0f;
			TargetGuiScalingFactor.y = 1.0f;
		}
		
		m_vGuiResHalfVirt					= new Vector3(m_vGuiResHalf.y * m_fScreenAspect, m_vGuiResHalf.y, 0);
		
		m_vGuiResHalfVirt.x *= TargetGuiScalingFactor.x;
		m_vGuiResHalfVirt.y *= TargetGuiScalingFactor.y;
		
		// Ratio of the screen aspect to 16:9, for example 0.75 at 4:3; y is always 1.
		float fBaseCorrectionFactor_X 		= m_fScreenAspect / fRefScreenAspect;
		
		m_vBaseCorrectionFactor.x 			= fBaseCorrectionFactor_X;
		m_vBaseCorrectionFactor.y 			= 1f;
	}
	
	public Vector3 RestoreTranslatedPosition( Vector3 _vPos, CGuiPositionAdjComponent _posAdjComponent  )
	{
		return RestoreTranslatedPosition( _vPos, m_vGuiResHalf, m_vGuiResHalfVirt, _posAdjComponent );
	}
	
	/// <summary>
	/// Inverse of GetTranslatedPosition: shifts an edge-anchored offset back from the virtual half
	/// size to the reference half size. A coordinate of exactly 0 stays centred. The edge is taken
	/// from the side of the unadjusted position where there is one, since on a screen narrower than
	/// the reference an element near the centre is translated across it.
	/// </summary>
	public Vector3 RestoreTranslatedPosition( Vector3 _vPos, Vector3 _vGuiResHalf, Vector3 _vGuiResHalfVirt, CGuiPositionAdjComponent _posAdjComponent )
	{
		Vector3 vTranslated;
		
		vTranslated.x = _vPos.x;
		vTranslated.y = _vPos.y;
		vTranslated.z = _vPos.z;
		// OrigPos decides the side because the translated sign can flip. With reference half 640
		// and virtual half 480, x = 100 is placed at -60. Taking the side from -60 would push it
		// further left, but OrigPos 100 gives -60 - 480 + 640 = 100.
		float fSideX = ( _posAdjComponent.OrigPos.x != 0 ) ? _posAdjComponent.OrigPos.x : _vPos.x;
		float fSideY = ( _posAdjComponent.OrigPos.y != 0 ) ? _posAdjComponent.OrigPos.y : _vPos.y;
		
		if ( _posAdjComponent.m_bAdjustHorizontally )
		{
			if ( fSideX > 0 )
			{
				vTranslated.x = _vPos.x - _vGuiResHalfVirt.x;
				vTranslated.x += _vGuiResHalf.x;
			}
			else if ( fSideX < 0 )
			{
				vTranslated.x = _vPos.x + _vGuiResHalfVirt.x;
				vTranslated.x -= _vGuiResHalf.x;	
			}
		}
		
		if ( _posAdjComponent.m_bAdjustVertically )
		{
			if ( fSideY > 0 )
			{
				vTranslated.y = _vPos.y - _vGuiResHalfVirt.y;
				vTranslated.y += _vGuiResHalf.y;
			}
			else if ( fSideY < 0 )
			{
				vTranslated.y = _vPos.y + _vGuiResHalfVirt.y;
				vTranslated.y -= _vGuiResHalf.y;	
			}
		}
		
		return vTranslated;
	}
	
	public Vector3 GetTranslatedPosition( Vector3 _vPos, CGuiPositionAdjComponent _posAdjComponent )
	{
		return GetTranslatedPosition( _vPos, m_vGuiResHalf, m_vGuiResHalfVirt, _posAdjComponent );
	}
	
	/// <summary>
	/// Positive and negative coordinates are anchored to the right/top and left/bottom edges
	/// respectively. With half 640 and virtual half 480, x = 600 becomes 440, still 40 from the
	/// edge. Zero stays centred.
	/// </summary>
	public Vector3 GetTranslatedPosition( Vector3 _vPos, Vector3 _vGuiResHalf, Vector3 _vGuiResHalfVirt, CGuiPositionAdjComponent _posAdjComponent )
	{
		Vector3 vTranslated;

		vTranslated.x = _vPos.x;
		vTranslated.y = _vPos.y;
		vTranslated.z = _vPos.z;
		
		if ( _posAdjComponent.m_bAdjustHorizontally )
		{
			if ( _vPos.x > 0 )
			{
				vTranslated.x = _vPos.x - _vGuiResHalf.x;
				vTranslated.x += _vGuiResHalfVirt.x;
			}
			else if ( _vPos.x < 0 )
			{
				vTranslated.x = _vPos.x + _vGuiResHalf.x;
				vTranslated.x -= _vGuiResHalfVirt.x;	
			}
		}
		
		if ( _posAdjComponent.m_bAdjustVertically )
		{
			if ( _vPos.y > 0 )
			{
				vTranslated.y = _vPos.y - _vGuiResHalf.y;
				vTranslated.y += _vGuiResHalfVirt.y;
			}
			else if ( _vPos.y < 0 )
			{
				vTranslated.y = _vPos.y + _vGuiResHalf.y;
				vTranslated.y -= _vGuiResHalfVirt.y;	
			}
		}
		
		return vTranslated;
	}
	
	public Vector3 GetVirtualResolutionHalf()
	{
		return m_vGuiResHalfVirt;
	}
	
	public Vector3 GetVirtualResolution()
	{
		// Full virtual size, twice the half; at 4:3 with factors of 1 that is 960x720.
		return m_vGuiResHalfVirt * 2;
	}
	
	public int RecalcDelayFrames
	{
		get { return m_RecalcDelayFrames; }
		set { m_RecalcDelayFrames = value; }
	}
	
	public CDralaviaGenericDelegate< Action > OnResolutionChanged
	{
		get { return m_OnResolutionChanged; }
		set { m_OnResolutionChanged = value; }
	}
	
	public Vector3 ScreenResolution
	{
		get { return m_vScreenResolution; }
	}
	
	public Vector3 BaseCorrectionFactor
	{
		get { return m_vBaseCorrectionFactor; }
	}
}
