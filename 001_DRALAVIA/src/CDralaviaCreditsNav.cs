/*
 * Replaces the intro's start and navigation for the credits screen. Start disables the GUI buttons
 * and then shows each of skip, abort, confirm and info only when its text ID is positive. NavMenu
 * leaves the credits on Skip or Abort, going back to the menu when the game manager is in menu
 * mode and to the map otherwise. ButtonPress does nothing.
 */
using MoreMountains.Tools;
using UnityEngine;
using DRALAVIA;

public class CDralaviaCreditsNav : CDralaviaIntro  {

	protected override void Start()
	{		
        CDralaviaGUIManager.GetInstance().DisableButtons();
		CDralaviaGUIManager.GetInstance().ShowBtnSkip(m_btnTextIdSkyp>0, m_btnTextIdSkyp);
		CDralaviaGUIManager.GetInstance().ShowBtnAbort(m_btnTextIdAbort>0, m_btnTextIdAbort);
		CDralaviaGUIManager.GetInstance().ShowBtnConfirm(m_btnTextIdConfirm>0, m_btnTextIdConfirm);
		CDralaviaGUIManager.GetInstance().ShowBtnInfo(m_btnTextIdInfo>0, m_btnTextIdInfo);
	}

	protected override void NavMenu ()
	{				
		// Missing player actions are reset first, and input is only read on a later call.
		if(MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions == null)
		{
			MoreMountains.CorgiEngine.InputManager.Instance.ResetPlayerActions();
		}
		else if((MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.Skip.WasPressed && m_btnTextIdSkyp>0) || 
		   (MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.Abort.WasPressed && m_btnTextIdAbort>0))
		{			
			if(CDralaviaGameManager.GetInstance() && CDralaviaGameManager.GetInstance().m_isMenu)
			{
				CDralaviaCredits.Instance.BackToMenu();	
			}
			else
			{
				CDralaviaCredits.Instance.GoToMap();
			}
			
			m_canNav = true;
		}
	}

	protected override  void ButtonPress(bool _isSubMenu = false)
	{
	}
}
