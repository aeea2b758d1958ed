/*
 * Logic for the Story_Outro scene. OnStart hides the HUD and disables the GUI buttons before the
 * base start, then plays the outro sound. StartOutroCredits sends the game to "CreditsOutro"
 * through the loading scene. Instance is set in the constructor and cleared in OnEnd.
 */
using DRALAVIA;
using UnityEngine;

public class CDralaviaStoryOutro : CLogic
{
    public CDralaviaStoryOutro()
        : base()
    {
        Scene = "Story_Outro";
        m_Instance = this;
    }

    public static CDralaviaStoryOutro Instance
    {
        get { return m_Instance; }
    }

    public override void OnStart()
    {
        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().HUD.SetActive(false);
            // Buttons are disabled here, and nothing in this file enables them again.
            CDralaviaGUIManager.GetInstance().DisableButtons();
        }

        base.OnStart();

        CDralaviaAudioMixer.Instance.PlayLvlSound("Story_Outro");
    }

    public override void OnEnd()
    {
        CDralaviaAudioMixer.Instance.StopLvlSound("Story_Outro");

        m_Instance = null;

        base.OnEnd();
    }

    /// <summary>
    /// Stops the outro sound and removes this logic before setting the destination flags and adding
    /// the loading scene.
    /// </summary>
    public void StartOutroCredits()
    {
        CDralaviaAudioMixer.Instance.StopLvlSound("Story_Outro");

        CLogicManager.Instance.RemoveLogic(this);

        CDralaviaGameManager.GetInstance().m_goToTitle = false;
        CDralaviaGameManager.GetInstance().m_goToMap = false;
        CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = "CreditsOutro";

        CLogicManager.Instance.AddLogic<CDralaviaLoadingScene>();

        CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00", PlayType.Unique, 0.0f);
    }

    private static CDralaviaStoryOutro m_Instance = null;
}
