/*
 * Base for the shop UIs. It holds the dialogue box, item menu, name and price texts and a grid
 * cursor, and leaves SetSelectionItems, Select, Buy and CanBuy to subclasses. While the shop is
 * open, Update closes and deactivates it on Pause and otherwise stops the player running every
 * frame. NavShopMenu sends Confirm to ShowItemInfos, Info to Buy and Abort to CloseShop, each only
 * when the dialogue box accepts that button. DoWait suspends all of Update.
 */
using UnityEngine;
using UnityEngine.UI;
using DRALAVIA;
using DRALAVIA.GUI;
using MoreMountains.InventoryEngine;
using MoreMountains.CorgiEngine;


public class CDralaviaShop : MonoBehaviour
{
    public CDralaviaShopDialog m_dialogue;
    public GameObject m_itemMenu;

    public Text m_nameTxt;
    public Text m_priceTxt;

    public Text m_currencyTxt;

    protected GameObject m_pauseMenu;

    protected bool m_shopOpen = false;

    protected Vector2 m_seletionCur = Vector2.zero;
    protected Vector2 m_seletionOld = Vector2.zero;

    protected bool m_welcom = true;

    protected bool m_isChange = true;

    protected CDralaviaShopItem[] m_selectionObjs;
    protected GameObject m_currentSelcted;

    protected CDralaviaCharacterBehavior m_player;

    protected bool m_doWait = false;

    /// <summary>
    /// Resets the cursor and the open flag whenever the object is deactivated, including through
    /// the Pause path in Update.
    /// </summary>
    protected virtual void OnDisable()
    {
        m_seletionCur = Vector2.zero;
        m_seletionOld = Vector2.zero;

        m_shopOpen = false;
    }

    protected virtual void Start()
    {
        m_player = FindObjectOfType<CDralaviaCharacterBehavior>();
    }

    protected virtual void Update()
    {
        if (m_doWait) return;

        if (m_shopOpen)
        {
            // Pause closes the shop and deactivates this object, which also triggers OnDisable.
            if (InputManager.Instance.m_playerActions.Pause.WasPressed)
            {
                CloseShop();
                gameObject.SetActive(false);
            }
            else
            {
                // Stopping the run every frame keeps the player from moving while the shop is
                // open.
                if (m_player)
                {
                    m_player.StopRunning();
                }
                else
                {
                    Debug.Log("Player = NULL");
                }
            }
        }
    }

    protected virtual void SetSelectionItems() { }

    protected virtual void NavShopMenu()
    {
        if (InputManager.Instance.m_playerActions.Confirm.WasPressed)
        {
            if (m_dialogue.IsConfirm(false))
                ShowItemInfos();
        }
        else if (InputManager.Instance.m_playerActions.Info.WasPressed)
        {
            if (m_dialogue.IsInfoBtn(false))
                Buy();
        }
        else if (InputManager.Instance.m_playerActions.Abort.WasPressed)
        {
            if (m_dialogue.IsAbortBtn(true))
                CloseShop();
        }
    }

    protected virtual void Buy() { }

    protected virtual bool CanBuy(int _price) { return true; }

    /// <summary>
    /// Returns to the state a fresh open expects: dialogue phase, cursor at (0, 0), menu hidden and
    /// no selection. Because nothing is selected, the next NavShopMenu call reselects.
    /// </summary>
    public virtual void CloseShop()
    {
        m_shopOpen = false;
        m_welcom = true;

        m_seletionCur = Vector2.zero;
        m_seletionOld = Vector2.zero;
        m_itemMenu.SetActive(false);

        if (m_currentSelcted != null)
            m_currentSelcted.SetActive(false);

        m_dialogue.CloseDialog();
        m_currentSelcted = null;
    }    

    protected virtual void Select() { }

    protected void SetDialog(CDralaviaDialog.DialogInfo[] _dialog)
    {       
        // Copies the entries into a new array so that replacing entries in the dialogue box leaves
        // the caller's array untouched, then restarts from entry 0.
        m_dialogue.m_Dialogs = new CDralaviaDialog.DialogInfo[_dialog.Length];
        _dialog.CopyTo(m_dialogue.m_Dialogs, 0);

        m_dialogue.RestartDialogue(0);
    }

    protected void SetDialog(CDralaviaDialog.DialogInfo _dialog)
    {
        m_dialogue.m_Dialogs = new CDralaviaDialog.DialogInfo[1];
        m_dialogue.m_Dialogs[0] = _dialog;

        m_dialogue.RestartDialogue(0);
    }

    protected void ShowItemInfos()
    {
        CDralaviaShopItem item = m_currentSelcted.GetComponent<CDralaviaShopItem>();
        // m_isChange, set by Select, limits this to once per newly selected item. The restart
        // begins at entry 1 rather than 0.
        if (item && m_isChange)
        {
            m_isChange = false;

            SetDialog(item.m_dialog);

            m_dialogue.RestartDialogue(1);
        }        
    }

    public virtual bool IsOpen() { return m_shopOpen; }

    public void DoWait(bool _wait) { m_doWait = _wait; }
}
