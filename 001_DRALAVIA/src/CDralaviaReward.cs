/*
 * Shows the end-of-level reward. Init stores its inputs and starts CoinsCounter, which counts the
 * coin text up one per frame with sounds, shows one rating child in the reward zones by coin
 * total, and adds the coins to the points. Update then waits for Confirm, hides the rating child
 * picked by the hit zone given to Init, removes the "Reward" logic, clears the dialog flag and
 * reports through the callback. The win sound is stopped whenever the object is disabled or
 * destroyed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Security;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using DRALAVIA;
using MoreMountains.CorgiEngine;

public class CDralaviaReward : MonoBehaviour
{
    public RectTransform m_RewardZone;
    public RectTransform m_RewardZoneShooter;
    public Text          m_CoinsTxt;

    /// <summary>
    /// -1 until Init; it selects which rating child Update hides: 0 means child 3, and n means
    /// child n-1.
    /// </summary>
    private int             m_hitZone = -1;
    private int             m_coins   = 0;
    /// <summary>
    /// Set only at the end of CoinsCounter, so Confirm is ignored while the coins are still
    /// counting.
    /// </summary>
    private bool            m_finish = false;
    private bool            m_isBonusLvL = false;
    private Action<bool>    m_result;
    private CCategorizedAudio m_winSound;


    #region Init
    /// <summary>
    /// _conts is the coin total to count up to; _result receives true once the player confirms.
    /// </summary>
    public void Init(int _hitzone, int _conts, bool _isBonusLvL, Action<bool> _result)
    {
        m_hitZone   = _hitzone;
        m_coins     = _conts;        
        m_finish    = false;
        m_isBonusLvL = _isBonusLvL;
        m_result    = _result;
        StartCoroutine(CoinsCounter());
    }
    #endregion //init

    #region Update
    void Update()
    {
        if (m_finish)
        {
            if (InputManager.Instance.m_playerActions.Confirm.WasPressed)
            {
                //close btn

                m_finish = false;


                // Zone 0 maps to child 3 and zone n to child n-1, e.g. 2 hides child 1; both zones
                // are cleared because either may have been shown.
                if (m_hitZone == 0)
                {
                    m_RewardZone.transform.GetChild(3).gameObject.SetActive(false);
                    m_RewardZoneShooter.transform.GetChild(3).gameObject.SetActive(false);
                }
                else
                {
                    m_RewardZone.transform.GetChild(m_hitZone - 1).gameObject.SetActive(false);
                    m_RewardZoneShooter.transform.GetChild(m_hitZone - 1).gameObject.SetActive(false);
                }

                CLogicManager.Instance.RemoveLogic(CLogicManager.Instance.GetLogicBySceneName("Reward"));
                InputManager.Instance.m_dialogOpen = false;

                // Deactivating first runs OnDisable, which stops the win sound before the callback
                // fires.
                this.gameObject.SetActive(false);
                m_result(true);
            }
        }
    }
    #endregion //UpdateS

    #region CoinCounter
    IEnumerator CoinsCounter()
    {
        int countCoins = 0;

        // Everything after this, including adding the points, depends on m_CoinsTxt being
        // assigned.
        if (m_CoinsTxt)
        {
            CDralaviaGUIManager.GetInstance().ShowAutoSave(1f);
            CDralaviaAudioMixer.Instance.StopLvlSound();
            CAudioManager.Instance.Stop("sfx_char_patty_whistle_00");

            string currency = CDralaviaLocaManager.GetInstance().Get(6);

            m_winSound = CAudioManager.Instance.PlayAndFadeIn("lvl_win");

            CCategorizedAudio counterSound = CAudioManager.Instance.PlayAndFadeIn("sfx_ui_score_countup_00", PlayType.Loop);

            m_CoinsTxt.text = "0 " + currency;
            // Counts one coin per frame, so 120 coins take 120 frames, about two seconds at 60
            // fps.
            while (countCoins < m_coins)
            {
                countCoins += 1;
                m_CoinsTxt.text = countCoins + " " + currency;
                yield return null;
            }

            CAudioManager.Instance.Stop(counterSound.name);
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_score_count_finish_00");

            // All rating children are hidden before exactly one is shown below.
            for (int i = 0; i < m_RewardZone.transform.childCount; ++i)
            {
                m_RewardZone.transform.GetChild(i).gameObject.SetActive(false);
            }

            for (int i = 0; i < m_RewardZoneShooter.transform.childCount; ++i)
            {
                m_RewardZoneShooter.transform.GetChild(i).gameObject.SetActive(false);
            }

            m_finish = true;
            CDralaviaGUIManager.GetInstance().ShowBtnConfirm(true, 22);

            // The total picks a child: 0 gives child 3, 1–50 child 2, 51–100 child 1, and above
            // 100 child 0; e.g. 75 shows child 1. The shooter zone is used in shooter play outside
            // bonus levels.
            if (m_coins == 0)
            { 
                if(InputManager.Instance.m_playerActions.m_isShooter && !m_isBonusLvL)
                    m_RewardZoneShooter.transform.GetChild(3).gameObject.SetActive(true);
                else
                    m_RewardZone.transform.GetChild(3).gameObject.SetActive(true);
            }
            else if (m_coins <= 50)
            {
                if (InputManager.Instance.m_playerActions.m_isShooter && !m_isBonusLvL)
                    m_RewardZoneShooter.transform.GetChild(2).gameObject.SetActive(true);
                else
                    m_RewardZone.transform.GetChild(2).gameObject.SetActive(true);
            }
            else if (m_coins <= 100)
            {
                if (InputManager.Instance.m_playerActions.m_isShooter && !m_isBonusLvL)
                    m_RewardZoneShooter.transform.GetChild(1).gameObject.SetActive(true);
                else
                    m_RewardZone.transform.GetChild(1).gameObject.SetActive(true);
            }
            else
            {
                if (InputManager.Instance.m_playerActions.m_isShooter && !m_isBonusLvL)
                    m_RewardZoneShooter.transform.GetChild(0).gameObject.SetActive(true);
                else
                    m_RewardZone.transform.GetChild(0).gameObject.SetActive(true);
            }

            // Points grow by the full total only after the count-up display ends.
            CDralaviaGameManager.GetInstance().SetPoints(CDralaviaGameManager.GetInstance().Points + m_coins);
        }
    }
    #endregion //CoinCounter

    private void OnDisable()
    {
        // Guards against the audio manager already being gone.
        if(m_winSound && CAudioManager.Instance != null)
            CAudioManager.Instance.Stop(m_winSound.name);
    }

    void OnDestroy()
    {
        if (m_winSound && CAudioManager.Instance != null)
            CAudioManager.Instance.Stop(m_winSound.name);
    }
}
