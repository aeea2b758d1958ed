/*
 * Logic for the Story_Intro scene, which plays its own sound track and sends the game to scene
 * "0-2" through the loading scene when StartGame is called. Instance is set in the constructor and
 * cleared in OnEnd.
 */
using DRALAVIA;
using UnityEngine;

public class CDralaviaStoryIntro : CLogic
{
    public CDralaviaStoryIntro()
        : base()
    {
        Scene = "Story_Intro";
        m_Instance = this;
    }

    public static CDralaviaStoryIntro Instance
    {
        get { return m_Instance; }
    }

    public override void OnStart()
    {
        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().HUD.SetActive(false);
        }

        base.OnStart();

        CDralaviaAudioMixer.Instance.PlayLvlSound("Story_Intro");
    }

    public override void OnEnd()
    {
        CDralaviaAudioMixer.Instance.StopLvlSound("Story_Intro");

        m_Instance = null;

        base.OnEnd();
    }

    /// <summary>
    /// The destination flags are set after this logic is removed but before the loading scene is
    /// added, and the UI sound plays last with no fade-in time.
    /// </summary>
    public void StartGame()
    {
        CDralaviaAudioMixer.Instance.StopLvlSound("Story_Intro");

        CLogicManager.Instance.RemoveLogic(this);

        CDralaviaGameManager.GetInstance().m_goToTitle = false;
        CDralaviaGameManager.GetInstance().m_goToMap = false;
        CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = "0-2";

        CLogicManager.Instance.AddLogic<CDralaviaLoadingScene>();

        CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00", PlayType.Unique, 0.0f);
    }

    private static CDralaviaStoryIntro m_Instance = null;
}
