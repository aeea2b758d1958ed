/*
 * Runs the 1-3 Furious Frog level. The constructor names its scene. OnStart prepares the camera
 * transition, marks a dialog as open on the input manager, registers this logic with the game
 * manager, switches shooter input off, refreshes and shows the HUD and starts the level sound.
 * OnEnd stops that sound and clears the static instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class CDralaviaFuriousFrog : CLogic
{

    private static CDralaviaFuriousFrog m_Instance = null;         // class called by GameOver-Screen Logic

    public CDralaviaFuriousFrog()
    {
        this.Scene = "1-3_Furious_Frog";
    }

    public static CDralaviaFuriousFrog Instance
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
        // Set after base.OnStart, so Instance is null until the level has started and again after
        // OnEnd.
        m_Instance = this;
        // Only this level sets the input manager's dialog-open flag at start; OnEnd does not reset
        // it.
        if (MoreMountains.CorgiEngine.InputManager.Instance)
            MoreMountains.CorgiEngine.InputManager.Instance.m_dialogOpen = true;
        DRALAVIA.CDralaviaGameManager.GetInstance().m_CurrentLogic = this;
        // Shooter mode is turned off only when the input manager and its player actions both
        // exist.
        if (MoreMountains.CorgiEngine.InputManager.Instance && MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions != null)
            MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.m_isShooter = false;

        if (DRALAVIA.CDralaviaGUIManager.GetInstance())
        {
            DRALAVIA.CDralaviaGUIManager.GetInstance().RefreshHUD();
        }

        // Checks m_bScreenInit after the base start, with the scene name as the message.
        CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "1-3_Furious_Frog");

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

        // start audio
        CDralaviaAudioMixer.Instance.PlayLvlSound();
    }

    public override void OnEnd()
    {
        // The level sound is stopped only when CAudioManager.Instance exists.
        if (CAudioManager.Instance != null)
        {
            CDralaviaAudioMixer.Instance.StopLvlSound();
        }

        base.OnEnd();
        m_Instance = null;
    }
}
