/*
 * Runs the hub area and defines a parameter type holding one flag. OnStart marks the input manager
 * as being in the hub, registers this logic with the game manager, switches shooter input off,
 * shows the whole HUD and starts the level sound. OnEnd clears the hub flag, stops the sound and
 * clears the static instance.
 */
using UnityEngine;

/// <summary>
/// Carries the single flag m_rightPos.
/// </summary>
public class HUBAreaParams : CLogicParams
{
    public bool m_rightPos;
};

class CDralaviaHUBScreen : CLogic
{
    public HUBAreaParams Params;
    private static CDralaviaHUBScreen m_Instance = null;         // class called by GameOver-Screen Logic

    public CDralaviaHUBScreen()
    {
        this.Scene = "Hub_Area";
    }

    public static CDralaviaHUBScreen Instance
    {
        get
        {
            return m_Instance;
        }
    }

    public override void OnStart()
    {
        base.OnStart();
        // Set after base.OnStart, so Instance is null until the hub has started.
        m_Instance = this;

        // Set here and cleared again in OnEnd.
        MoreMountains.CorgiEngine.InputManager.Instance.m_isHubArea = true;

        DRALAVIA.CDralaviaGameManager.GetInstance().m_CurrentLogic = this;
        if (MoreMountains.CorgiEngine.InputManager.Instance && MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions != null)
            MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.m_isShooter = false;

        if (DRALAVIA.CDralaviaGUIManager.GetInstance())
        {
            DRALAVIA.CDralaviaGUIManager.GetInstance().RefreshHUD();
        }

        // init HUD
        if (DRALAVIA.CDralaviaGUIManager.GetInstance() != null && DRALAVIA.CDralaviaGUIManager.GetInstance().HUD != null)
        {
            // Unlike the levels, the whole HUD object is activated rather than only its first
            // child.
            DRALAVIA.CDralaviaGUIManager.GetInstance().HUD.gameObject.SetActive(true);
        }
        else if (DRALAVIA.CDralaviaGUIManager.GetInstance() != null)
        {
            DRALAVIA.CDralaviaGUIManager.GetInstance().InitHUD();
            DRALAVIA.CDralaviaGUIManager.GetInstance().HUD.gameObject.SetActive(true);
        }
        CDralaviaAudioMixer.Instance.PlayLvlSound();
    }

    public override void OnEnd()
    {
        MoreMountains.CorgiEngine.InputManager.Instance.m_isHubArea = false;

        // The sound is stopped without a CAudioManager check, and the instance is cleared before
        // base.OnEnd runs.
        CDralaviaAudioMixer.Instance.StopLvlSound();
        m_Instance = null;
        base.OnEnd();
    }


}
