/*
 * Runs the end-of-level plank. Child CDralaviaCheckHitZone triggers call AddHitZone, and the first
 * real zone hit while airborne starts the launch. SetPlank(1) animates the plank and child
 * animators and swaps the level and whistle audio for the launch sound. StopPlayer then launches
 * the player, pauses the game and starts ShowScore. After m_waitSec, ShowScore opens the reward
 * panel with Result as its callback. When the panel calls Result(true), Update starts Close, which
 * removes the level and HUD logic and returns to the map. m_used limits this to one run per plank.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CDralaviaHitZone : MonoBehaviour
{
    [Space(20)]
    public bool m_isBonusLvL;
    [SerializeField]
    private CDralaviaPattyLounch m_pattyLounch;

    [SerializeField]
    private Animator[] m_animators;

    /// <summary>
    /// False until ShowScore has opened the reward panel. While it is true, Update waits for
    /// m_doClose and SetPlank(-1) may lower the plank.
    /// </summary>
    private bool m_plankUsed;

    [Space(35)]
    public float m_waitSec = 1f;
    public int m_coinsNormalJ = 50;
    public int m_coinsDoubleJ = 75;
    public int m_coinsStomp = 100;

    [SerializeField]
    private List<CDralaviaCheckHitZone.HitZone> m_hitZones = new List<CDralaviaCheckHitZone.HitZone>();

    private int m_rewardCoins;

    private int m_animState = Animator.StringToHash("start");

    /// <summary>
    /// Movement flags collected from zone reports stay true once set. CheckRewardCoins reads them
    /// in stomp, double jump, jump order.
    /// </summary>
    private bool m_jumping;
    private bool m_doubelJump;
    private bool m_stompAttack;

    private bool m_used;
    private bool m_doClose;

    private void Update()
    {
        if (m_plankUsed)
        {
            if (m_doClose)
            {
                // Cleared before starting Close so the coroutine starts once rather than on every
                // frame.
                m_plankUsed = false;
                StartCoroutine(Close());
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D _col)
    {
        if (!m_plankUsed)
        {
            if (_col.tag == "Player")
            {
                if (!m_used)
                {
                    // The plank's own trigger launches only when zones are already recorded and an
                    // earlier report has set a movement flag.
                    if (m_hitZones.Count > 0)
                    {
                        if (m_jumping || m_doubelJump || m_stompAttack)
                        {
                            SetPlank(1);
                            m_used = true;
                            InputManager.Instance.m_dialogOpen = true;
                        }
                    }
                }
            }
        }
    }

    public void AddHitZone(CDralaviaCheckHitZone _hitZone, bool _jumping, bool _doublejump, bool _stompAttack)
    {
        AddHitZone(_hitZone.m_hitZone, _jumping, _doublejump, _stompAttack);
    }

    public void AddHitZone(CDralaviaCheckHitZone.HitZone _hitZone, bool _jumping, bool _doublejump, bool _stompAttack)
    {
        // After the first real zone hit, m_used turns every later report into a no-op, so this
        // path adds at most one zone.
        if (m_hitZones == null || m_used) return;

        if (!m_jumping) m_jumping = _jumping;
        if (!m_doubelJump) m_doubelJump = _doublejump;
        if (!m_stompAttack) m_stompAttack = _stompAttack;

        // A none report only records movement flags, and it lowers the plank only if the score was
        // already shown. It does not mark the plank as used.
        if (_hitZone == CDralaviaCheckHitZone.HitZone.none)
            SetPlank(-1);
        else
        {
            SetPlank(1);
            m_used = true;
            InputManager.Instance.m_dialogOpen = true;
            m_hitZones.Add(_hitZone);
        }
    }

    private void SetPlank(int _state)
    {
        // The !m_plankUsed guard keeps the launch from replaying after the reward panel has
        // opened.
        if (!m_plankUsed && _state == 1)
        {
            CDralaviaCharacterBehavior player = CDralaviaGameManager.GetInstance().Player.GetComponent<CDralaviaCharacterBehavior>();

            GetComponent<Animator>().SetBool("start", true);
            if (CDralaviaAudioMixer.Instance)
                CDralaviaAudioMixer.Instance.StopLvlSound();

            CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Instance.SeasonA);
            if (m_pattyLounch && m_pattyLounch.m_soundName && CDralaviaAudioMixer.Instance)
            {
                CAudioManager.Instance.Stop(m_pattyLounch.m_soundName.name);
                CDralaviaAudioMixer.Instance.BackToSeasonSound(0f);
            }
            CAudioManager.Instance.PlayAndFadeIn("sfx_char_patty_launch_00", PlayType.Play, 0f);

            foreach (var item in m_animators)
            {
                item.SetBool(m_animState, true);
            }
            StopPlayer();
        }
        else if (_state == -1 && m_plankUsed)
        {
            GetComponent<Animator>().SetBool("start", false);
            m_plankUsed = false;
        }
    }

    private void StopPlayer()
    {
        CDralaviaCharacterBehavior player = CDralaviaGameManager.GetInstance().Player.GetComponent<CDralaviaCharacterBehavior>();

        if (player)
        {
            player.StopRunning();
            player.PattyLounchJump();
            CDralaviaGameManager.GetInstance().Paused = true;
            CancelInvoke();
            StartCoroutine(ShowScore());
        }
    }

    private IEnumerator ShowScore()
    {
        yield return new WaitForSeconds(m_waitSec);

        if (!m_plankUsed)
        {
            // Takes the highest recorded zone number, with a floor of 1. Recorded zones [1, 3]
            // give 3, and an empty list gives 1.
            int temp = 1;
            foreach (var item in m_hitZones)
            {
                if (temp < (int)item)
                    temp = (int)item;
            }
            m_rewardCoins = CheckRewardCoins(temp);
            CDralaviaGameManager.GetInstance().SaveCurrentValues();
            CDralaviaRewardPanelParams _param = new CDralaviaRewardPanelParams(temp, m_rewardCoins, m_isBonusLvL, Result);
            CLogicManager.Instance.AddLogic<CDralaviaRewardPanel>(_param);
            if (CDralaviaAchievementManager.Instance != null)
            {
                CDralaviaAchievementManager.Instance.CheckOnLevelEnd();
            }
            m_plankUsed = true;
        }
    }

    private IEnumerator Close()
    {
        yield return new WaitForSeconds(.5f);
        CLogicManager.Instance.RemoveLogic(CDralaviaGameManager.GetInstance().m_CurrentLogic);
        CLogicManager.Instance.RemoveLogic(CLogicManager.Instance.GetLogicBySceneName("HUD"));
        CDralaviaGameManager.GetInstance().GotoMap();
    }

    private int CheckRewardCoins(int _hitZone)
    {
        // Zone 1 doubles the reward. With default values, a stomp in zone 1 gives RoundToInt(100 *
        // 2) = 200, and a double jump in zone 3 gives 75. With no movement flag set, the reward is
        // 0.
        float _factor = _hitZone == 1 ? 2f : 1f;
        if (m_stompAttack)
            return Mathf.RoundToInt(m_coinsStomp * _factor);
        if (m_doubelJump)
            return Mathf.RoundToInt(m_coinsDoubleJ * _factor);
        if (m_jumping)
            return Mathf.RoundToInt(m_coinsNormalJ * _factor);

        return 0;
    }

    private void Result(bool _close)
    {
        m_doClose = _close;
    }
}
