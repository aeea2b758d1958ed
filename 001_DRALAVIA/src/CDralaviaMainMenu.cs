/*
 * Main menu screen logic. It is exposed through Instance between OnStart and OnEnd; on start it
 * turns off shooter input, refreshes and then hides the HUD, and makes sure menu music is playing
 * without restarting a track that is already heard.
 */
using UnityEngine;
using DRALAVIA;

public class CDralaviaMainMenu : CLogic
{
    private static CDralaviaMainMenu m_Instance = null;

    public CDralaviaMainMenu()
    {
        Scene = "MainMenu";
    }

    public static CDralaviaMainMenu Instance
    {
        get
        {
            return m_Instance;
        }
    }

    public override void OnStart()
    {
        base.OnStart();
        m_Instance = this;

        if ( MoreMountains.CorgiEngine.InputManager.Instance &&  MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions != null) {
            MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.m_isShooter = false;
        }
        
        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().RefreshHUD();
            CDralaviaGUIManager.GetInstance().HUD.SetActive(false);
        }

        CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "Starting MainMenu");
        // Enable a song without jingle
        if (CDralaviaGameManager.GetInstance().m_melodieCheat)
        {
            // Checking IsPlaying first keeps the boss theme from fading in again while it plays.
            // Without the cheat, the title loop starts only when lvl_main_theme is not playing;
            // for menu points, StopSfx leaves that theme running.
            if (CAudioManager.Instance != null && !CAudioManager.Instance.IsPlaying("lvl_Boss_Final_theme"))
            {
                CAudioManager.Instance.PlayAndFadeIn("lvl_Boss_Final_theme"); // BGLOOP
            }
        }
        else if (!CAudioManager.Instance.IsPlaying("lvl_main_theme"))
        {
            // switch to loop Title sound
            CDralaviaAudioMixer.Instance.PlayLvlSound("Title");
        }
    }

    public override void OnEnd()
    {
        base.OnEnd();
        m_Instance = null;
    }
}
