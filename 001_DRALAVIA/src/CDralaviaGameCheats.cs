/*
 * Watches directional presses and unlocks cheats when the latest presses spell one of five fixed
 * sequences. Update feeds each new press to CheckCeate as a U, D, L or R letter. The letters are
 * appended to a running string and every sequence is tested with EndsWith, so a code counts
 * wherever it ends in the stream. A match sets flags on CDralaviaGameManager, plays a sound or
 * switches the music, and clears the buffer. Without a match, the buffer is trimmed so it never
 * grows past 32 letters.
 */
using UnityEngine;
using DRALAVIA;

public class CDralaviaGameCheats : MonoBehaviour
{
    /// <summary>
    /// Buffer of recent letters; m_curCheatePos counts how many letters it holds.
    /// </summary>
    private string m_curCheatArray;
    private string[] m_cheatsArray;
    private int m_curCheatePos;
    private bool m_cheatGold;
    private bool m_cheatHearts;
    private bool m_cheatMap;
    private bool m_cheatMelodie;
    private bool m_cheatPotions;

    void Awake()
    {
        this.m_cheatsArray = new string[5];
        this.m_cheatsArray[0] = "RLUDRRLLUDUDUUDD";
        this.m_cheatsArray[1] = "LRLRDUDULLRRDDUU";
        this.m_cheatsArray[2] = "LLLRDDDURRRLUUUD";
        this.m_cheatsArray[3] = "LRDULLRRDDUULRDU";
        this.m_cheatsArray[4] = "UDLRUDLRUDLRUDLR";
        this.m_curCheatArray = string.Empty;
    }

    void Start()
    {
        // Level unlocking is switched off each time this component starts.
        CDralaviaGameManager.GetInstance().m_unlockAllLvl = false;
        Reset();
    }

    void Update()
    {
        this.CheckInput();
    }

    private void CheckInput()
    {
        // Only one direction is taken per frame, checked in the order up, down, left, right.
        if (MoreMountains.CorgiEngine.InputManager.Instance)
        {
            if (MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.Up.WasPressed)
            {
                this.CheckCeate("U");
            }
            else if (MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.Down.WasPressed)
            {
                this.CheckCeate("D");
            }
            else if (MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.Left.WasPressed)
            {
                this.CheckCeate("L");
            }
            else if (MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.Right.WasPressed)
            {
                this.CheckCeate("R");
            }
        }
    }

    private void CheckCeate(string _curChar)
    {
        this.m_curCheatArray += _curChar;
        this.m_cheatGold = this.m_curCheatArray.EndsWith(this.m_cheatsArray[0]);
        this.m_cheatHearts = this.m_curCheatArray.EndsWith(this.m_cheatsArray[1]);
        this.m_cheatMap = this.m_curCheatArray.EndsWith(this.m_cheatsArray[2]);
        this.m_cheatMelodie = this.m_curCheatArray.EndsWith(this.m_cheatsArray[3]);
        this.m_cheatPotions = this.m_curCheatArray.EndsWith(this.m_cheatsArray[4]);
        this.m_curCheatePos++;
        if (this.m_cheatGold || this.m_cheatHearts || this.m_cheatMap || this.m_cheatMelodie || this.m_cheatPotions)
        {
            if (this.m_cheatGold)
            {
                CAudioManager.Instance.Play("sfx_char_patty_launch_00");
                CDralaviaGameManager.GetInstance().m_goldCheat = true;
            }

            if (this.m_cheatHearts)
            {
                CAudioManager.Instance.Play("sfx_char_patty_launch_00");
                CDralaviaGameManager.GetInstance().m_allHearts = true;
            }

            if (this.m_cheatMap)
            {
                CAudioManager.Instance.Play("sfx_char_patty_launch_00");
                CDralaviaGameManager.GetInstance().m_mapUnlocked = true;
            }

            if (this.m_cheatMelodie)
            {
                // Instead of a sound, this code stops the title music and fades in the final boss
                // theme.
                CDralaviaAudioMixer.Instance.StopLvlSound("Title");
                CAudioManager.Instance.PlayAndFadeIn("lvl_Boss_Final_theme", PlayType.sameObject, 1);
                CDralaviaGameManager.GetInstance().m_melodieCheat = true;
            }

            if (this.m_cheatPotions)
            {
                CAudioManager.Instance.Play("sfx_char_patty_launch_00");
                CDralaviaGameManager.GetInstance().m_potionsUnlocked = true;
            }
            this.Reset();
        }
        else if (this.m_curCheatePos >= 32)
        {
            this.ResetFirstInputs();
        }
    }

    /// <summary>
    /// Clears the buffer and the counter. The melody and potion flags are recomputed from the
    /// buffer on the next press anyway.
    /// </summary>
    private void Reset()
    {
        this.m_curCheatePos = 0;
        this.m_cheatGold = false;
        this.m_cheatHearts = false;
        this.m_cheatMap = false;
        this.m_curCheatArray = string.Empty;
    }

    private void ResetFirstInputs()
    {
        this.m_curCheatArray = this.m_curCheatArray.Remove(0, 16);
        this.m_curCheatePos = 16;
        Debug.Log(this.m_curCheatArray);
    }
}
