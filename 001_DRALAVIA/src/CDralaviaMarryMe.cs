/*
 * Scene logic for the Bonus_MarryMe scene. OnStart runs the base start, then publishes this object
 * as Instance and as the game manager's current logic. It refreshes the HUD, turns shooter input
 * off and keeps the whole HUD hidden, creating it first if the GUI manager has none, then starts
 * the level sound. OnEnd stops the "Wedding" sound and clears Instance, so Instance is non-null
 * only between OnStart and OnEnd.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;

public class CDralaviaMarryMe : CLogic
{
    public CDralaviaMarryMe()
        : base()
    {
        Scene = "Bonus_MarryMe";
    }

    public static CDralaviaMarryMe Instance
    {
        get { return m_Instance; }
    }

    public override void OnStart()
    {
        base.OnStart();

        m_Instance = this;

        CDralaviaGameManager.GetInstance().m_CurrentLogic = this;

        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().RefreshHUD();
        }

        if (InputManager.Instance && InputManager.Instance.m_playerActions != null)
        {
            InputManager.Instance.m_playerActions.m_isShooter = false;
        }

        CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "Bonus_MarryMe");

        if (CDralaviaGUIManager.GetInstance() != null && CDralaviaGUIManager.GetInstance().HUD != null)
        {
            CDralaviaGUIManager.GetInstance().HUD.SetActive(false);
        }
        else if (CDralaviaGUIManager.GetInstance() != null)
        {
            // InitHUD runs only when HUD is null, so the SetActive on the next line relies on
            // InitHUD having filled HUD.
            CDralaviaGUIManager.GetInstance().InitHUD();
            CDralaviaGUIManager.GetInstance().HUD.SetActive(false);
        }

        CDralaviaAudioMixer.Instance.PlayLvlSound();
    }

    public override void OnEnd()
    {
        if (CAudioManager.Instance != null)
        {
            CDralaviaAudioMixer.Instance.StopLvlSound("Wedding");
        }
        base.OnEnd();

        m_Instance = null;
    }

    private static CDralaviaMarryMe m_Instance = null;
}
