/*
 * Runs the "4-3_Hysterical_Hyena" level. On start it prepares the camera transition before the
 * base start, then registers itself as the game manager's current logic. It marks the input
 * manager's dialog as open and turns off shooter mode. It then refreshes and ensures the HUD,
 * activating its first child, and starts the level sound. OnEnd stops that sound and clears the
 * static instance.
 */
using UnityEngine;
using DRALAVIA;
using MoreMountains.CorgiEngine;

public class CDralaviaHystericalHyena : CLogic
{
	private static CDralaviaHystericalHyena m_Instance = null;

	public static CDralaviaHystericalHyena Instance
	{
		get
		{
			return m_Instance;
		}
	}

	public CDralaviaHystericalHyena()
	{
		Scene = "4-3_Hysterical_Hyena";
	}

	public override void OnStart()
	{
        // Placed ahead of base.OnStart, so the camera is prepared before the base start logic
        // runs.
        DRALAVIA.CDralaviaCameraManager.Instance.PreInitCameraTransition();

        base.OnStart();
		
		m_Instance = this;
		CDralaviaGameManager.GetInstance().m_CurrentLogic = this;

		if(InputManager.Instance)
		{
			InputManager.Instance.m_dialogOpen = true;
		}

		if(InputManager.Instance && InputManager.Instance.m_playerActions != null)
		{
			InputManager.Instance.m_playerActions.m_isShooter = false;
		}
		
		if(CDralaviaGUIManager.GetInstance())
		{
			CDralaviaGUIManager.GetInstance().RefreshHUD();
		}

        CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "Starting 4-3_Hysterical_Hyena");

        // If the HUD UI already exists, its first child is simply re-enabled. Otherwise InitHUD is
        // called, and m_HUD_UI is read right after with no check, so InitHUD must leave it set.
        if (CDralaviaGUIManager.GetInstance() != null && CDralaviaGUIManager.GetInstance().m_HUD_UI != null)
        {
            CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (CDralaviaGUIManager.GetInstance() != null)
        {
            CDralaviaGUIManager.GetInstance().InitHUD();
            CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }

        CDralaviaAudioMixer.Instance.PlayLvlSound();
    }

	public override void OnEnd()
	{
		// Guards on CAudioManager but then calls CDralaviaAudioMixer.
		if(CAudioManager.Instance != null)
		{
			CDralaviaAudioMixer.Instance.StopLvlSound();
		}
		
		base.OnEnd();
		// Cleared only after base.OnEnd, so Instance still points here during the base teardown.
		m_Instance = null;
	}
}
