/*
 * Runs the summer bonus level as a CLogic. OnStart stores the object as Instance and as the game
 * manager's current logic, sets the bonus level flag, refreshes and shows the HUD, starts music
 * for the current world map point, and hides the mana, arrow and potion UI. OnEnd clears the flag,
 * stops the music that PlayLvlSound recorded, calls the base and then releases Instance.
 */
using UnityEngine;

using DRALAVIA;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CDralaviaBonusLevelSummer : CLogic
{
    private static CDralaviaBonusLevelSummer m_Instance = null;
    public static CDralaviaBonusLevelSummer Instance
    {
        get
        {
            return m_Instance;
        }
    }

    public CDralaviaBonusLevelSummer()
    {
        Scene = "2-4_Bonus_Level_Summer";
    }

    public override void OnStart()
    {
        base.OnStart();

        m_Instance = this;
        CDralaviaGameManager.GetInstance().m_CurrentLogic = this;
        CDralaviaGameManager.GetInstance().m_isBolusLvl = true;

        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().RefreshHUD();
        }

        CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "Starting 2-4_Bonus_Level_Summer");

        if (CDralaviaGUIManager.GetInstance() != null && CDralaviaGUIManager.GetInstance().m_HUD_UI != null)
        {
            CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (CDralaviaGUIManager.GetInstance() != null)
        {
            // When the GUI manager has no HUD yet, it is built first so that child 0 can be
            // enabled in both branches.
            CDralaviaGUIManager.GetInstance().InitHUD();
            CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }

        CDralaviaAudioMixer.Instance.PlayLvlSound();

        CDralaviaUpgradeSeasonbar.Instance.SetNoManaBar();
        CDralaviaGUIManager.GetInstance().SetActiveArrowUI(false);
        CDralaviaGUIManager.GetInstance().SetActivePotionUI(false);
    }

    public override void OnEnd()
    {
        CDralaviaGameManager.GetInstance().m_isBolusLvl = false;

        if (CAudioManager.Instance != null)
        {
            CDralaviaAudioMixer.Instance.StopLvlSound();
        }

        base.OnEnd();
        // Instance is released only after base.OnEnd has run.
        m_Instance = null;
    }
}
