/*
 * Plays Patty's scene only when story progress is exactly 10 on start; otherwise the object
 * deactivates itself. On start it marks a dialogue as open in InputManager, mirrors the player
 * horizontally and opens the dialogue after 1 s. Update polls until the dialogue closes, then puts
 * the player in outro state, moves progress to 11 and runs FadeToBlack, which hides Patty's
 * sprites under the black screen, restores the player's scale, ends the outro state and
 * deactivates the object.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;

public class CDralaviaNPCPatty : MonoBehaviour
{
    private bool m_startDialog;
    private CDralaviaCharacterBehavior m_player;
    public CDralaviaDialog m_dialog;

    /// <summary>
    /// Reuses the GUI white-flash image as a black fader: fade-in adds 0.01 alpha per 0.015 s step
    /// (about 100 steps, 1.5 s or more), fade-out removes 0.02 per roughly one-frame step, about 50
    /// steps. The image ends reset to opaque white and hidden.
    /// </summary>
    private System.Collections.IEnumerator FadeToBlack()
    {
        Image fader = CDralaviaGUIManager.GetInstance().m_whiteFlash.GetComponent<Image>();
        Color col = Color.black;
        col.a = 0f;
        fader.color = col;
        CDralaviaGUIManager.GetInstance().m_whiteFlash.SetActive(true);
        while (col.a < 1f)
        {
            col.a += 0.01f;
            fader.color = col;
            yield return new WaitForSeconds(0.015f);
        }
        foreach (SpriteRenderer spriteRenderer in base.transform.GetComponentsInChildren<SpriteRenderer>())
        {
            spriteRenderer.enabled = false;
        }
        CDralaviaGameManager.GetInstance().Player.transform.localScale = new Vector3(1f, 1f, 1f);
        yield return new WaitForSeconds(0.2f);
        while (col.a > 0f)
        {
            col.a -= 0.02f;
            fader.color = col;
            yield return new WaitForSeconds(0.001f);
        }
        yield return new WaitForSeconds(0.1f);
        if (this.m_player != null)
        {
            this.m_player.BehaviorState.IsOutro = false;
        }
        CDralaviaGUIManager.GetInstance().m_whiteFlash.SetActive(false);
        col = Color.white;
        fader.color = col;
        base.gameObject.SetActive(false);
    }

    private void Start()
    {
		this.m_startDialog = CDralaviaGameDataManager.Instance.StoryProgress == 10;
		
        if (this.m_startDialog)
        {
            InputManager.Instance.m_dialogOpen = true;
            CDralaviaGameManager.GetInstance().Player.transform.localScale = new Vector3(-1f, 1f, 1f);
            this.m_dialog.OpenDialogAfterSec(1f, false);
        }
        else
        {
            base.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // Clearing m_startDialog makes this run once; progress reaches 11 before the fade begins,
        // not after it.
        if (this.m_startDialog && this.m_dialog.IsDialogClose())
        {
            this.m_player = Object.FindObjectOfType<CDralaviaCharacterBehavior>();
            if (this.m_player != null)
            {
                this.m_player.BehaviorState.IsOutro = true;
            }
            this.m_startDialog = false;
            CDralaviaGameDataManager.Instance.StoryProgress = 11;
            base.StartCoroutine(this.FadeToBlack());
        }
    }
}
