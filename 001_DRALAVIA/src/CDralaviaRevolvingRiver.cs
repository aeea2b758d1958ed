/*
 * Scene logic for the 1-1_Revolving_River_Lorin level. OnStart prepares the camera transition,
 * runs the base start and publishes this object as Instance and current logic. It then turns
 * shooter input off, refreshes the HUD and shows the first child of the HUD UI, creating the HUD
 * if needed, before starting the level sound. OnEnd stops that sound, runs the base end and clears
 * Instance.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;

public class CDralaviaRevolvingRiver : CLogic
{
    public CDralaviaRevolvingRiver()
        : base()
    {
        Scene = "1-1_Revolving_River_Lorin";
    }

    public static CDralaviaRevolvingRiver Instance
    {
        get { return m_Instance; }
    }

    public override void OnStart()
    {

        // Runs ahead of base.OnStart, so the camera is prepared before the base start begins.
        CDralaviaCameraManager.Instance.PreInitCameraTransition();

        base.OnStart();

        m_Instance = this;

        CDralaviaGameManager.GetInstance().m_CurrentLogic = this;


        if (InputManager.Instance && InputManager.Instance.m_playerActions != null)
        {
            InputManager.Instance.m_playerActions.m_isShooter = false;
        }

        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().RefreshHUD();
        }

        CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "Starting 1-1_Revolving_River_Lorin");

        if (CDralaviaGUIManager.GetInstance() != null && CDralaviaGUIManager.GetInstance().m_HUD_UI != null)
        {
            // Only child 0 of the HUD UI is shown here; the other children keep whatever state
            // they already had.
            CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (CDralaviaGUIManager.GetInstance() != null)
        {
            // When m_HUD_UI is null, the next line relies on InitHUD having set it.
            CDralaviaGUIManager.GetInstance().InitHUD();
            CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }

        CDralaviaAudioMixer.Instance.PlayLvlSound();
    }

    public override void OnEnd()
    {
        if (CAudioManager.Instance != null)
        {
            CDralaviaAudioMixer.Instance.StopLvlSound();
        }
        base.OnEnd();

        m_Instance = null;
    }

    private static CDralaviaRevolvingRiver m_Instance = null;
}
