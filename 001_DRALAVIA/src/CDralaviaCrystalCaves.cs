/*
 * Runs the 4-1 Crystal Caves level. The constructor names its scene. OnStart prepares the camera
 * transition, registers this logic with the game manager, turns shooter input on, refreshes and
 * shows the HUD and starts the level sound. OnEnd stops that sound and clears the static instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class CDralaviaCrystalCaves : CLogic
{

    private static CDralaviaCrystalCaves m_Instance = null;         // class called by GameOver-Screen Logic

    public CDralaviaCrystalCaves()
    {
        this.Scene = "4-1_Crystal_Caves_Torvin";
    }

    public static CDralaviaCrystalCaves Instance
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

        // The instance is set only after base.OnStart, so Instance is null until the level has
        // started and again after OnEnd.
        m_Instance = this;
        DRALAVIA.CDralaviaGameManager.GetInstance().m_CurrentLogic = this;

        if (DRALAVIA.CDralaviaGUIManager.GetInstance())
        {
            DRALAVIA.CDralaviaGUIManager.GetInstance().RefreshHUD();
        }
        // Shooter input is switched on here; the other levels and the hub set it to false.
        if (MoreMountains.CorgiEngine.InputManager.Instance && MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions != null)
            MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.m_isShooter = true;


        // Checks m_bScreenInit after base.OnStart, with the level name as the message.
        CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "Starting CrystalCaves");

        // init HUD
        if (DRALAVIA.CDralaviaGUIManager.GetInstance() != null && DRALAVIA.CDralaviaGUIManager.GetInstance().m_HUD_UI != null)
        {
            // Only the HUD's first child is activated; if no HUD exists yet, it is built first.
            DRALAVIA.CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (DRALAVIA.CDralaviaGUIManager.GetInstance() != null)
        {
            DRALAVIA.CDralaviaGUIManager.GetInstance().InitHUD();
            DRALAVIA.CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }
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
