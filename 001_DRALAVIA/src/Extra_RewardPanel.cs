using DRALAVIA;
using System;
using UnityEngine;

/// <summary>
/// Values passed to the reward scene. The result callback is handed straight to CDralaviaReward.
/// </summary>
public class CDralaviaRewardPanelParams : CLogicParams
{
    public int m_coins = 0;
    /// <summary>
    /// Starts at 1 when not set.
    /// </summary>
    public int m_hitZone = 1;
    public bool m_isBonusLvL = false;
    public Action<bool> m_result = null;

    public CDralaviaRewardPanelParams(int _hitZone, int _coints, bool _isBonusLvL, Action<bool> _result)
    {
        m_hitZone = _hitZone;
        m_coins = _coints;
        m_isBonusLvL = _isBonusLvL;
        m_result = _result;
    }
}

public class CDralaviaRewardPanel : CLogicUGui
{
    private CDralaviaRewardPanelParams m_params = null;
    private CDralaviaReward m_rewardPanel = null;

    public CDralaviaRewardPanel()
        : base()
    {
        Scene = "Reward";
        IsPopup = false;
    }


    /// <summary>
    /// The cast throws if the params are of another type, and a null parameter makes OnStart fail.
    /// </summary>
    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
        m_params = (CDralaviaRewardPanelParams)_Params;
    }

    public override void OnStart()
    {
        base.OnStart();
        CDralaviaDebug.Log("Starting Reward");

        // A CDralaviaReward must be present in the loaded scene, or Init is called on null.
        m_rewardPanel = UnityEngine.Object.FindObjectOfType<CDralaviaReward>();
        m_rewardPanel.Init(m_params.m_hitZone, m_params.m_coins, m_params.m_isBonusLvL, m_params.m_result);
    }

    public override void OnEnd()
    {
        base.OnEnd();
    }
}
