/*
 * Scene logic for the 0-2_Season_Tree scene. OnStart publishes this object as Instance and current
 * logic, marks input as in the hub area with a dialog open, and turns shooter input off. It shows
 * or hides the whole HUD according to story progress, enables the first child of the HUD UI, runs
 * the game manager's cheat check and starts the level sound. OnEnd stops the sound and clears
 * Instance.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;

public class CDralaviaSeasonTree : CLogic
{
    public CDralaviaSeasonTree()
        : base()
    {
        Scene = "0-2_Season_Tree";
    }

    public static CDralaviaSeasonTree Instance
    {
        get { return m_Instance; }
    }

    public override void OnStart()
    {
        base.OnStart();

        m_Instance = this;
        // These two writes are not guarded, so InputManager.Instance must exist when this scene
        // starts.
        InputManager.Instance.m_isHubArea = true;
        InputManager.Instance.m_dialogOpen = true;
        CDralaviaGameManager.GetInstance().m_CurrentLogic = this;

        if (InputManager.Instance && InputManager.Instance.m_playerActions != null)
        {
            InputManager.Instance.m_playerActions.m_isShooter = false;
        }

        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().RefreshHUD();
            // Progress 0 hides the HUD and any other value shows it; for example, progress 1 shows
            // it.
            if (CDralaviaGameDataManager.Instance.StoryProgress == 0)
                CDralaviaGUIManager.GetInstance().HUD.SetActive(false);
            else
                CDralaviaGUIManager.GetInstance().HUD.SetActive(true);
        }

        CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "Starting 0-2_Season_Tree");

        if (CDralaviaGUIManager.GetInstance() != null && CDralaviaGUIManager.GetInstance().m_HUD_UI != null)
        {
            CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (CDralaviaGUIManager.GetInstance() != null)
        {
            CDralaviaGUIManager.GetInstance().InitHUD();
            CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }
        // The cheat check runs after the HUD is set up and before the level sound starts.
        CDralaviaGameManager.GetInstance().CheckCheats();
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

    private static CDralaviaSeasonTree m_Instance = null;
}
