/*
 * Trigger zone for a shop. When the Player-tagged collider enters, it plays the start animation
 * and, after m_waitToShow seconds, shows the arrow and shop UI if the player is still inside and
 * the game is not paused. While the player stays, OnTriggerStay shows or hides them according to
 * the pause state, and leaving runs ResetShop to hide everything and close the shop. Update hides
 * the title text while the shop UI is active but not open and the game is paused.
 */
using UnityEngine;
using System.Collections;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

/// <summary>
/// Shop loader. Call when player enter in particular trigger and start shop
/// </summary>
public class CDralaviaShopLoader : MonoBehaviour
{
    public GameObject m_ArrowObj;
    public GameObject m_UiShop;

    public CDralaviaShop m_shop;
    public float m_distToPlayer;

    public float m_waitToShow = 0.5f;

    private Animator m_anim;

    private bool m_waitForOpen = false;
    private bool m_playerInShopArea = false;

    private GameObject m_titleTxt;

    private Collider2D m_playerCol;
    private Collider2D m_colliderSelf;

    private void Start()
    {
        m_anim = transform.GetComponentInChildren<Animator>();
        // m_shop is always replaced by the component on m_UiShop, so any inspector value is
        // overwritten. m_UiShop needs a child named txt_Title.
        m_shop = m_UiShop.transform.GetComponent<CDralaviaShop>();

        m_titleTxt = m_UiShop.transform.Find("txt_Title").gameObject;

        m_playerCol = DRALAVIA.CDralaviaGameManager.GetInstance().Player.GetComponent<Collider2D>();
        m_colliderSelf = GetComponent<Collider2D>();
    }

    private void Update()
    {
        if (m_shop)
        {
            if (m_UiShop.activeSelf && !m_shop.IsOpen() && GameManager.Instance.Paused)
            {
                m_titleTxt.SetActive(false);
            }
            else
            {
                m_titleTxt.SetActive(true);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            if (m_anim)
            {
                m_anim.SetBool(CDralaviaAnimationStrings.endHash, false);
                m_anim.SetBool(CDralaviaAnimationStrings.startHash, true);
            }

            m_playerInShopArea = true;
            // Started by name. WaitForSeconds uses scaled time, so the delay does not elapse while
            // Time.timeScale is 0.
            StartCoroutine("StartShop");
        }
    }
    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            ResetShop();
        }
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        // Both branches call Show, so Show is skipped only while the arrow is hidden and the start
        // delay is still running. Staying in the zone therefore cannot bypass m_waitToShow.
        if (col.tag == "Player" && !m_ArrowObj.activeSelf && !m_waitForOpen)
        {
            Show();
        }
        else if (col.tag == "Player" && m_ArrowObj.activeSelf)
        {
            Show();
        }
    }

    private void Show()
    {
        if (!GameManager.Instance.Paused)
        {
            SetActive(true);
        }
        else
        {
            SetActive(false);
        }
    }
    private IEnumerator StartShop()
    {
        // Blocks OnTriggerStay from showing the UI early. Example: with m_waitToShow at 0.5 and
        // the player leaving after 0.3 seconds, ResetShop clears m_playerInShopArea and nothing is
        // shown.
        m_waitForOpen = true;
        yield return new WaitForSeconds(m_waitToShow);
        m_waitForOpen = false;

        if (m_playerInShopArea && !GameManager.Instance.Paused)
        {
            SetActive(true);
        }
    }

    private void SetActive(bool _activ)
    {
        m_ArrowObj.SetActive(_activ);
        m_UiShop.SetActive(_activ);

        // Hiding the UI also closes its dialogue, so no dialogue stays open while the shop UI is
        // hidden.
        if (!_activ && m_shop)
        {
            m_shop.m_dialogue.CloseDialog();
        }
    }

    public void ResetShop()
    {
        m_playerInShopArea = false;

        if (m_anim)
        {
            m_anim.SetBool(CDralaviaAnimationStrings.endHash, true);
            m_anim.SetBool(CDralaviaAnimationStrings.startHash, false);
        }

        m_ArrowObj.SetActive(false);

        if (m_UiShop)
        {
            m_UiShop.SetActive(false);
        }

        //Close dialog, authorize player to move again, ready to restart dialog
        if (m_UiShop && m_UiShop.GetComponent<CDralaviaMagicShop>() != null)
        {
            // Only the first matching shop type among magic, tool and armory is closed. The UI was
            // deactivated above, which runs the shop's OnDisable if it was active, before
            // CloseShop is called.
            m_UiShop.GetComponent<CDralaviaMagicShop>().CloseShop();
        }
        else if (m_UiShop && m_UiShop.GetComponent<CDralaviaToolShop>() != null)
        {
            m_UiShop.GetComponent<CDralaviaToolShop>().CloseShop();
        }
        else if (m_UiShop && m_UiShop.GetComponent<CDralaviaArmoryShop>() != null)
        {
            m_UiShop.GetComponent<CDralaviaArmoryShop>().CloseShop();
        }
    }
}
