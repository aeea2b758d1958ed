/*
 * Scene logic for the 3-1_Windy_Windmills_Level_Davor level. OnStart prepares the camera, runs the
 * base start, publishes Instance and current logic, refreshes the HUD, turns shooter input off,
 * shows the first HUD child and starts the level sound. OnUpdate adds a horizontal bound: a player
 * with health whose x position leaves the range 1 to 11 is killed through the level manager. OnEnd
 * stops the sound and clears Instance.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class CDralaviaWindyWindmills : CLogic
{
    public CDralaviaWindyWindmills()
        : base()
    {
        Scene = "3-1_Windy_Windmills_Level_Davor";
    }

    public static CDralaviaWindyWindmills Instance
    {
        get { return m_Instance; }
    }

    public override void OnStart()
    {

        CDralaviaCameraManager.Instance.PreInitCameraTransition();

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

        CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "3-1_Windy_Windmills_Level_Davor");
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

    public override void OnUpdate()
    {
        // Skips the check entirely while the game manager, its player or the level manager is
        // missing.
        if (GameManager.Instance && GameManager.Instance.Player && LevelManager.Instance)
        {
            // Both bounds are exclusive: x = 0.5 or x = 11.5 kills the player, while x = 1 or x =
            // 11 does not.
            if (GameManager.Instance.Player.transform.position.x < 1f || GameManager.Instance.Player.transform.position.x > 11f)
            {
                // Only a player with health above 0 is killed, so a player already at 0 or below
                // who is outside the range is left alone.
                if (GameManager.Instance.Player.Health > 0)
                {
                    LevelManager.Instance.KillPlayer();
                }
            }
        }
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

    private static CDralaviaWindyWindmills m_Instance = null;
}
