/*
 * Drives a proposal ending. OpenMarryDialogue shows a dialogue whose answer index is mapped to a
 * button and stored, then advances this object's Animator. StartLaunch starts the launch
 * animations and, after m_waitForBride seconds, compares the stored button with m_marryBtn. On a
 * match it triggers Patty's landing, and the white-fade ending runs once AfterCatch is called, as
 * CDralaviaBride.Land does; otherwise a black fade with a death sound follows. Both endings go
 * through Fade and finish in GoToMainMenu; until a result arrives the stored button is A, the
 * enum's first value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;
using DRALAVIA;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CDralaviaMarryMeController : MonoBehaviour
{
    public enum ButtonType
    {
        A,
        B,
        X,
        Y
    }

    public CDralaviaMarryMeDialogue      m_dialog;
    public ButtonType               m_marryBtn;
    public Animator                 m_launch;
    public Animator                 m_pattyAnim;    
    public float                    m_waitForBride = 1f;
    public float                    m_waitForBlackFade = 1f;
    public float                    m_waitForWhiteFade = 1f;
    public Image                    m_fader;

    private bool                    m_isBrideLanding;
    private ButtonType              m_dialogueResult;

    //--------------------------------------------------------------
    //
    // Methods
    //
    //--------------------------------------------------------------

    public void OpenMarryDialogue()
    {
        m_dialog.OpenDialog(DialogResult);
    }

    /// <summary>
    /// Maps answer index 0 to B, 1 to A, 2 to X and 3 to Y; any other index keeps the previous
    /// value. PlayNext fires for every index, so the sequence moves on even without a match.
    /// </summary>
    private void DialogResult(int _result)
    {
        switch (_result)
        {
            case 0: m_dialogueResult = ButtonType.B; break;
            case 1: m_dialogueResult = ButtonType.A; break;
            case 2: m_dialogueResult = ButtonType.X; break;
            case 3: m_dialogueResult = ButtonType.Y; break;
        }
               
        GetComponent<Animator>().SetTrigger("PlayNext");
    }

    public void StartLaunch()
    {
        m_launch.SetBool("start", true);
        m_pattyAnim.SetTrigger("start");

        // Launch audio is skipped when no audio manager exists, but the Bride coroutine still
        // starts.
        if (CAudioManager.Instance != null)
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_char_patty_launch_00", PlayType.Music, 0f);
            CAudioManager.Instance.Stop("sfx_char_patty_whistle_01");
        }

        StartCoroutine(Bride());     
    }

    /// <summary>
    /// Success path: shaking is turned off by StopScreenShake half a second later, and the fade
    /// waits m_waitForWhiteFade first.
    /// </summary>
    public void AfterCatch()
    {
        if(InputManager.Instance)
        {
            InputManager.Instance.StartVibraTime(1f, 0.5f);
        }
        FindObjectOfType<CCameraShakeController>().SetWantsCameraShake(true);
        StartCoroutine(StopScreenShake());

        // Transparent white makes Fade brighten the screen to white; Bride sets transparent black
        // for the failure path instead.
        Color col = Color.white;
        col.a = 0f;
        m_fader.color = col;

        FindObjectOfType<ParticleSystem>().Play();
        CDralaviaAudioMixer.Instance.SwitchSnapshot("patty_whistle", 0f);
        CDralaviaAudioMixer.Instance.StopLvlSound("Wedding");
        CAudioManager.Instance.PlayAndFadeIn("lvl_seasonTreeJingle", PlayType.Music, 0f);
        StartCoroutine(Fade(m_waitForWhiteFade));
    }

    private IEnumerator StopScreenShake()
    {
        yield return new WaitForSeconds(0.5f);
        FindObjectOfType<CCameraShakeController>().SetWantsCameraShake(false);
    }

    private IEnumerator Bride()
    {
        yield return new WaitForSeconds(m_waitForBride);
        if(m_dialogueResult == m_marryBtn)
        {
            m_pattyAnim.SetTrigger("land");
        }
        else
        {
            Color col = Color.black;
            col.a = 0f;
            m_fader.color = col;            
            StartCoroutine(Fade(m_waitForBlackFade));
        }
    }

    /// <summary>
    /// Waits _waitTime, then raises alpha by 0.01 per step with 0.02 s waits: from 0 that is about
    /// 100 steps, at least about 2 s, then 1 s on a full screen before the menu loads.
    /// </summary>
    private IEnumerator Fade(float _waitTime)
    {
        yield return new WaitForSeconds(_waitTime);
        if(m_dialogueResult != m_marryBtn)
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_ply_death_00", PlayType.Music, 0f);
        }

        Color col = m_fader.color;
        while (col.a < 1f)
        {
            col.a += 0.01f;
            m_fader.color = col;
            yield return new WaitForSeconds(0.02f);
        }
        yield return new WaitForSeconds(1f);        

        GoToMainMenu();
    }

    /// <summary>
    /// Removes the current scene's logic before adding the loading-scene logic, with title and map
    /// flags cleared and the world-map point set to MainMenu.
    /// </summary>
    private void GoToMainMenu()
    {
        CLogicManager.Instance.RemoveLogic(CLogicManager.Instance.GetLogicBySceneName(SceneManager.GetActiveScene().name));
        CDralaviaGameManager.GetInstance().m_goToTitle = false;
        CDralaviaGameManager.GetInstance().m_goToMap = false;
        CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = "MainMenu";
        CLogicManager.Instance.AddLogic<CDralaviaLoadingScene>();
    }
}
