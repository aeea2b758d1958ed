/*
 * Settings menu logic with a parameter object that carries an optional GameObject to toggle.
 * OnParams copies that object when one is given. OnStart and OnEnd set and clear input's
 * dialog-open flag around the menu's lifetime. CloseSettings hides the GUI confirm and abort
 * buttons before removing this logic.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;

public class CDralaviaSettingsUIParams : CLogicParams
{
    public GameObject m_hideObject;

    public CDralaviaSettingsUIParams()
        : base()
    {
    }
}

public class CDralaviaSettingsMenu : CLogicUGui
{
    public CDralaviaSettingsMenu()
        : base()
    {
        Scene = "SettingsMenu";
        IsPopup = false;
        m_Instance = this;
    }
    public static CDralaviaSettingsMenu Instance
    {
        get { return m_Instance; }
    }

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
        // A null _Params, or a params object without an m_hideObject, leaves the current
        // m_hideObject unchanged.
        if (_Params != null && (_Params as CDralaviaSettingsUIParams).m_hideObject)
        {
            m_hideObject = (_Params as CDralaviaSettingsUIParams).m_hideObject;
        }
    }

    public GameObject m_hideObject;
    public override void OnStart()
    {
        InputManager.Instance.m_dialogOpen = true;
        base.OnStart();

    }

    public override void OnEnd()
    {
        InputManager.Instance.m_dialogOpen = false;
        m_Instance = null;
        base.OnEnd();
    }

    public void CloseSettings()
    {

        CDralaviaGUIManager.GetInstance().ShowBtnConfirm(false);
        CDralaviaGUIManager.GetInstance().ShowBtnAbort(false);
        CLogicManager.Instance.RemoveLogic(this);
    }

    /// <summary>
    /// Reports whether an instance is currently registered, which lasts from construction until
    /// OnEnd.
    /// </summary>
    public bool IsActive()
    {
        return (Instance != null) ? true : false;
    }

    /// <summary>
    /// Passing true deactivates m_hideObject and passing false reactivates it; nothing happens if
    /// no object was passed.
    /// </summary>
    public void DisableObjects(bool _show)
    {
        if (m_hideObject)
        {
            m_hideObject.SetActive(!_show);
        }
    }

    private static CDralaviaSettingsMenu m_Instance = null;
}
