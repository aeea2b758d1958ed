using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;
using DRALAVIA;

/// <summary>
/// CDralaviaTitleNav.
/// </summary>
public class CDralaviaTitleNav : MonoBehaviour
{
    private bool m_canStart = false;
    private float m_timer = 0;
    /// <summary>
    /// Start is blocked for 6.8 s after a wait begins; Start calls MustWait(false), so input is
    /// accepted at once.
    /// </summary>
    private float m_waitTime = 6.8f;
    private float m_waitBeforStart = 0.3f;
    private bool m_stopNav = false;

    /// <summary>
    /// Start is called before the first frame update.
    /// </summary>
    private void Start()
    {
        MustWait(false);
    }

    /// <summary>
    /// Musts the wait.
    /// </summary>
    /// <param name="_wait">If set to <c>true</c> wait.</param>
    private void MustWait(bool _wait)
    {
        m_canStart = !_wait;
        m_timer = 0;
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    private void Update()
    {
        if (m_stopNav)
        {
            return;
        }
        if (m_canStart)
        {
            if (InputManager.Instance.m_playerActions.Confirm.WasPressed)
            {
                StartCoroutine(WaitToStart());
            }
            else if (InputManager.Instance.m_playerActions.Pause.WasPressed)
            {
                CloseGame();
            }
        }
        else
        {
            m_timer += Time.deltaTime;

            if (m_timer > m_waitTime)
            {
                m_canStart = true;
                if(CDralaviaGameManager.GetInstance())
                {
                    CDralaviaGameManager.GetInstance().m_ShowSplash = false;
                }
            }
        }
    }

    /// <summary>
    /// Waits to start.
    /// </summary>
    /// <returns>The to start.</returns>
    private IEnumerator WaitToStart()
    {
        // Navigation stops first so repeated confirms cannot start the scene twice during the 0.3
        // s delay.
        m_stopNav = true;
        CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00");
        yield return new WaitForSeconds(m_waitBeforStart);
        CDralaviaMenuTitleScreen.Instance.StartGameScene();
    }

    public void CloseGame()
    {
    }

    /// <summary>
    /// Close the game.
    /// </summary>
    /// <param name="_request">If set to <c>true</c> request.</param>
    private void Close(bool _request, CDralaviaUIRequester.RequestType _type)
    {
        // Quits only on a positive answer; a negative one leaves the title screen unchanged.
        if (_request)
        {
            Application.Quit();
        }
        else
        {
            return;
        }
    }
}
