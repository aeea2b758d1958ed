/*
 * Runs the "4-2_Leaky_Lake_Rupert" level with the same start sequence as the other level logics.
 * It prepares the camera before base.OnStart, registers as current logic, turns off shooter mode,
 * and refreshes and ensures the HUD. It then starts the level sound and finally clears the
 * player's LadderDown flag. OnEnd stops the level sound and nulls the instance.
 */
using UnityEngine;
using DRALAVIA;
using MoreMountains.CorgiEngine;

public class CDralaviaLeakyLake : CLogic
{
	private static CDralaviaLeakyLake m_Instance = null;
	
	public static CDralaviaLeakyLake Instance
	{
		get
		{
			return m_Instance;
		}
	}

	public CDralaviaLeakyLake()
	{
		Scene = "4-2_Leaky_Lake_Rupert";
	}

	public override void OnStart()
	{
        DRALAVIA.CDralaviaCameraManager.Instance.PreInitCameraTransition();

        base.OnStart();
		
		m_Instance = this;
		// Lets the game manager reach this level logic for as long as it runs.
		CDralaviaGameManager.GetInstance().m_CurrentLogic = this;
		
		if(InputManager.Instance && InputManager.Instance.m_playerActions != null)
		{
			InputManager.Instance.m_playerActions.m_isShooter = false;
		}
		
		if(CDralaviaGUIManager.GetInstance())
		{
			CDralaviaGUIManager.GetInstance().RefreshHUD();
		}
		
		CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "Starting 4-2_Leaky_Lake_Rupert");

        if (CDralaviaGUIManager.GetInstance() != null && CDralaviaGUIManager.GetInstance().m_HUD_UI != null)
        {
            CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (CDralaviaGUIManager.GetInstance() != null)
        {
            // InitHUD must set m_HUD_UI, because the next line dereferences it without a check.
            CDralaviaGUIManager.GetInstance().InitHUD();
            CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }

        CDralaviaAudioMixer.Instance.PlayLvlSound();

        // Runs last, so the player enters this level with LadderDown false regardless of the state
        // it had before.
        CDralaviaGameManager.GetInstance().Player.LadderDown = false;
    }

	public override void OnEnd()
	{
		if(CAudioManager.Instance != null)
		{
			CDralaviaAudioMixer.Instance.StopLvlSound();
		}
		
		base.OnEnd();
		m_Instance = null;
	}
}
