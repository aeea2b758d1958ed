/*
 * Runs the fall bonus level as a CLogic. OnStart registers the object as the static Instance and
 * as the game manager's current logic, then flags a bonus level and shows the HUD's first child.
 * It then starts level music from the current world map point and hides the mana bar, arrows and
 * potions. OnEnd clears the flag, stops the recorded level music and drops Instance.
 */
using UnityEngine;

using DRALAVIA;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CDralaviaBonusLevelFall : CLogic
{
    private static CDralaviaBonusLevelFall m_Instance = null;
    public static CDralaviaBonusLevelFall Instance
    {
        get
        {
            return m_Instance;
        }
    }

    public CDralaviaBonusLevelFall()
    {
        Scene = "3-4_Bonus_Level_Fall";
    }

    public override void OnStart()
    {
        base.OnStart();

        // Set after base.OnStart, so any code reached from the base call still sees the previous
        // value of Instance.
        m_Instance = this;
        CDralaviaGameManager.GetInstance().m_CurrentLogic = this;
        CDralaviaGameManager.GetInstance().m_isBolusLvl = true;

        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().RefreshHUD();
        }

        CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "Starting 3-4_Bonus_Level_Fall");

        if (CDralaviaGUIManager.GetInstance() != null && CDralaviaGUIManager.GetInstance().m_HUD_UI != null)
        {
            CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (CDralaviaGUIManager.GetInstance() != null)
        {
            // This branch runs when the GUI manager has no HUD yet, and InitHUD must create it
            // before child 0 is enabled.
            CDralaviaGUIManager.GetInstance().InitHUD();
            CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }

        // The music follows the world map point, not Scene. At "3-4" it plays lvl_Bonus_theme and
        // records "3-4" for OnEnd's stop.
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
        // Cleared after base.OnEnd, the reverse of the order OnStart uses.
        m_Instance = null;
    }
}
