/*
 * Screen logic for the "LoadingScreen" scene, which CDralaviaLevelLogic later removes by that
 * name. Constructing it turns autosave off when a GUI manager exists, and Instance returns it only
 * between OnStart and OnEnd.
 */
using UnityEngine;
using DRALAVIA;

public class CDralaviaLoadingScene : CLogicUGui
{
    private static CDralaviaLoadingScene m_Instance = null;

    public CDralaviaLoadingScene()
    {
        Scene = "LoadingScreen";
        IsPopup = false;

        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().DisableAutoSave();
        }
    }

    public static CDralaviaLoadingScene Instance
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

        if (MoreMountains.CorgiEngine.InputManager.Instance)
        {
            MoreMountains.CorgiEngine.InputManager.Instance.m_dialogOpen = false;
        }

        CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "LoadingScreen");
    }

    public override void OnEnd()
    {
        base.OnEnd();
        m_Instance = null;
    }
}
