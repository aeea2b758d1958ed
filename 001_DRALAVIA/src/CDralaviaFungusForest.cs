/*
 * Runs the 2-1 Fungus Forest level. The constructor names its scene. OnStart prepares the camera
 * transition, registers this logic as the game manager's current logic, switches shooter input
 * off, refreshes and shows the HUD and starts the level sound. OnEnd stops that sound and clears
 * the static instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class CDralaviaFungusForest : CLogic
{

    private static CDralaviaFungusForest m_Instance = null;         // class called by GameOver-Screen Logic

    public CDralaviaFungusForest()
    {
        this.Scene = "2-1_Fungus_Forest_Kelbo";
    }

    public static CDralaviaFungusForest Instance
    {
        get
        {
            return m_Instance;
        }
    }

    public override void OnStart()
    {
        DRALAVIA.CDralaviaCameraManager.Instance.PreInitCameraTransition();
        base.OnStart();
        // Set right after base.OnStart, so Instance is null before the level starts and after
        // OnEnd.
        m_Instance = this;
        DRALAVIA.CDralaviaGameManager.GetInstance().m_CurrentLogic = this;
        // Shooter mode is turned off only when the input manager and its player actions both
        // exist.
        if (MoreMountains.CorgiEngine.InputManager.Instance && MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions != null)
            MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.m_isShooter = false;

        if (DRALAVIA.CDralaviaGUIManager.GetInstance())
        {
            DRALAVIA.CDralaviaGUIManager.GetInstance().RefreshHUD();
        }

        // Checks m_bScreenInit once the base start has run.
        CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "2-1 Fungus Forest");

        // init HUD
        if (DRALAVIA.CDralaviaGUIManager.GetInstance() != null && DRALAVIA.CDralaviaGUIManager.GetInstance().m_HUD_UI != null)
        {
            // Only the HUD's first child is activated.
            DRALAVIA.CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (DRALAVIA.CDralaviaGUIManager.GetInstance() != null)
        {
            // Reached when the GUI manager exists but its HUD has not been created yet.
            DRALAVIA.CDralaviaGUIManager.GetInstance().InitHUD();
            DRALAVIA.CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }
        CDralaviaAudioMixer.Instance.PlayLvlSound();
    }

    public override void OnEnd()
    {
        if (CAudioManager.Instance != null)
        {
            // The level sound is stopped only when CAudioManager.Instance exists; the instance is
            // cleared after base.OnEnd.
            CDralaviaAudioMixer.Instance.StopLvlSound();
        }
        base.OnEnd();
        m_Instance = null;
    }
}
