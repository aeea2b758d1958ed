/*
 * Runs the potion shop. The Up input opens it with a welcome or no-bottle dialogue, Confirm steps
 * through that dialogue, and once the dialogue ends the cursor moves over a grid of child items
 * named Select_x_y. The base class sends Confirm, Info and Abort to item info, Buy and CloseShop.
 * Buy checks CanBuy, spends points, hands the potion to the potion UI, marks the item sold out and
 * saves. m_welcom separates the dialogue phase from menu navigation, and CloseShop sets it back to
 * true.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.ObjectModel;

using DRALAVIA;
using DRALAVIA.GUI;
using MoreMountains.Tools;
using MoreMountains.InventoryEngine;
using MoreMountains.CorgiEngine;

public class CDralaviaMagicShop : CDralaviaShop
{
    /// <summary>
    /// Dialogue sets the shop picks for each situation. m_soldOut is not a dialogue but the
    /// localization key whose text replaces the price of a potion the player already has.
    /// </summary>
    [System.Serializable]
    public class ShopDialogues
    {
        public CDralaviaDialog.DialogInfo[] m_welcome;
        public CDralaviaDialog.DialogInfo[] m_firstBottleFound;

        public CDralaviaDialog.DialogInfo[] m_noBottles;

        public CDralaviaDialog.DialogInfo[] m_outOfEmptyBottles;
        public CDralaviaDialog.DialogInfo[] m_noEmptyBottles;
        public CDralaviaDialog.DialogInfo[] m_selectEmptyBottles;

        public CDralaviaDialog.DialogInfo[] m_noMoney;

        public CDralaviaDialog.DialogInfo[] m_notAvailable;
        public CDralaviaDialog.DialogInfo[] m_haveThisPotion;

        public int m_soldOut;
    }
    public ShopDialogues m_shopDialogues;

    /// <summary>
    /// Highest cursor row index, with rows wrapping within 0..m_maxY. The default of 2 gives three
    /// rows, and Start lowers it to 1 when potions are not unlocked, which takes the last row out
    /// of navigation.
    /// </summary>
    int m_maxY = 2;

    protected bool m_dialogueOpen = false;

    bool m_noBottle = false;

    protected override void Start()
    {
        base.Start();

        // Read only here, so a bottle gained after Start does not switch the opening dialogue from
        // m_noBottles to m_welcome.
        m_noBottle = (CDralaviaGameDataManager.Instance.CurBottleCount == 0);

        bool unlockPotion = CDralaviaGameDataManager.Instance.UnlockPotion;

        if (!unlockPotion)
            m_maxY = 1;
    }

    protected override void Update()
    {
        if (m_doWait) return;

        // Checked before the open and phase tests, so it works in both the dialogue phase and the
        // menu phase.
        if (m_shopOpen && InputManager.Instance.m_playerActions.SetPotion.WasPressed)
        {
            CDralaviaGUIManager.GetInstance().SwitchPotion();
        }

        // Opening needs the game to be unpaused. An opened shop starts in the dialogue phase, so
        // menu navigation waits until that dialogue finishes.
        if (!m_shopOpen && InputManager.Instance.m_playerActions.Move.Up.WasPressed && !GameManager.Instance.Paused)
        {
            m_shopOpen = true;
            if (m_noBottle)
            {
                SetDialog(m_shopDialogues.m_noBottles);
            }
            else
            {
                SetDialog(m_shopDialogues.m_welcome);
            }            
            m_welcom = true;
            Time.timeScale = 1;
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_00");
        }
        else if(m_shopOpen)
        {
            if (!m_welcom)
            {
                NavShopMenu();
            }
            else
            {
                if (InputManager.Instance.m_playerActions.Confirm.WasPressed)
                {
                    // Confirm leaves the dialogue phase only once the dialogue reports it is
                    // finished; until then m_welcom stays true.
                    m_welcom = !m_dialogue.IsFinish();
                    // After the opening dialogue ends, and only if the player owns at least one
                    // bottle, the first-bottle dialogue is inserted once. The persisted flag stops
                    // it from repeating, and m_welcom is forced back to true so the menu waits for
                    // this dialogue too.
                    if(!m_welcom && !CDralaviaGameDataManager.Instance.FirstBottleDialogueCompleted && CDralaviaGameDataManager.Instance.CurBottleCount > 0)
                    {
                        SetDialog(m_shopDialogues.m_firstBottleFound);
                        CDralaviaGameDataManager.Instance.FirstBottleDialogueCompleted = true;
                        m_welcom = true;
                    }

                    // Items are gathered on the first Confirm, and later confirms only re-sync
                    // sold-out flags with the potion inventory. If the gather finds nothing, the
                    // array stays empty and the next Confirm tries again.
                    if (m_selectionObjs == null || m_selectionObjs.Length <= 0) SetSelectionItems();
                    else RefreshItems();

                    CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_switch_00");
                }
            }            
        }

        base.Update();
    }

    //only call 1 times
    protected override void SetSelectionItems()
    {
        // GetComponentsInChildren without includeInactive skips inactive objects, so the items
        // must be active at this point. Each one is then hidden so that only the item picked by
        // Select is shown.
        m_selectionObjs = m_itemMenu.GetComponentsInChildren<CDralaviaShopItem>();

        //Set sold out for potions that is already buyed
        for (int id = 0; id < m_selectionObjs.Length; ++id)
        {
            m_selectionObjs[id].m_soldOut = CDralaviaGUIManager.GetInstance().PotionUI.IsInInventory(m_selectionObjs[id].m_type);
            m_selectionObjs[id].Refresh();

            m_selectionObjs[id].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Does the same sold-out sync as SetSelectionItems but leaves visibility alone. It needs
    /// m_selectionObjs to be filled, which the caller in Update checks first.
    /// </summary>
    protected void RefreshItems()
    {
        for (int id = 0; id < m_selectionObjs.Length; ++id)
        {
            m_selectionObjs[id].m_soldOut = CDralaviaGUIManager.GetInstance().PotionUI.IsInInventory(m_selectionObjs[id].m_type);
            m_selectionObjs[id].Refresh();
        }
    }

    protected override void NavShopMenu()
    {
        if (InputManager.Instance.m_playerActions.Move.Up.WasPressed)
        {
            // Rows wrap. With m_maxY at 2, Up at row 0 goes to row 2 and Down at row 2 goes to row
            // 0. Columns always wrap within 0..2.
            m_seletionCur.y--;
            if (m_seletionCur.y < 0)
                m_seletionCur.y = m_maxY;
        }
        else if (InputManager.Instance.m_playerActions.Move.Down.WasPressed)
        {
            m_seletionCur.y++;
            if (m_seletionCur.y > m_maxY)
                m_seletionCur.y = 0;
        }
        else if (InputManager.Instance.m_playerActions.Move.Left.WasPressed)
        {
            m_seletionCur.x--;
            if (m_seletionCur.x < 0)
                m_seletionCur.x = 2;
        }
        else if (InputManager.Instance.m_playerActions.Move.Right.WasPressed)
        {
            m_seletionCur.x++;
            if (m_seletionCur.x > 2)
                m_seletionCur.x = 0;
        }

        // Reselects when the cursor moved, or after CloseShop cleared the selection, so the first
        // menu frame selects Select_0_0. The old item is hidden before Select shows the new one.
        if (m_seletionCur != m_seletionOld || m_currentSelcted == null)
        {
            if (m_currentSelcted != null)
                m_currentSelcted.SetActive(false);

            m_seletionOld = m_seletionCur;
            Select();
            m_itemMenu.SetActive(true);
        }

        // Confirm, Info and Abort are handled by the base after the cursor update.
        base.NavShopMenu();
    }

    protected override void Buy()
    {
        // The buy animation plays on every Info press, even for unavailable items or refused
        // purchases.
        Animator animator = m_currentSelcted.GetComponent<Animator>();
        animator.SetTrigger(CDralaviaAnimationStrings.buyHash);

        CDralaviaShopItem item = m_currentSelcted.GetComponent<CDralaviaShopItem>();
        if (item.m_available)
        {
            Transform parent = m_currentSelcted.transform.parent;
            Image price = parent.GetChild(1).GetComponent<Image>();

            int intPrice = item.GetPotionPrice();

            // The None check runs first, so CanBuy and its refusal dialogues are skipped for items
            // without a potion type.
            if (item.m_type != EPotionType.None && CanBuy(intPrice))
            {
                CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00");

                int curValue = CDralaviaGameManager.GetInstance().Points;

                // CanBuy has already made sure the points cover the price. Example: 120 points and
                // a price of 50 leave 70.
                CDralaviaGameManager.GetInstance().SetPoints(curValue - intPrice);

                CDralaviaGUIManager.GetInstance().PotionUI.BoughtPotion(item.m_type);

                item.m_soldOut = true;
                item.Refresh();

                // Re-runs Select so the name and price texts are evaluated again against the
                // inventory after the purchase.
                Select();

                // Saves only after both the points and the potion have been updated.
                CDralaviaGameManager.GetInstance().SaveCurrentValues();

                m_dialogue.StopForSave(gameObject);
            }
        }
    }

    /// <summary>
    /// Checks run in a fixed order, and only the first failure is reported: no free potion slot, a
    /// current potion that is not None, too few points, then already owning this potion type. Each
    /// refusal sets a dialogue and plays the same refusal sound. Example: a free slot, current
    /// potion None, 40 points and a price of 50 give m_noMoney.
    /// </summary>
    protected override bool CanBuy(int _price)
    {
        bool returnValue = true;

        CDralaviaShopItem item = m_currentSelcted.GetComponent<CDralaviaShopItem>();

        if (CDralaviaGUIManager.GetInstance().PotionUI.FindFreePotion() == -1)
        {
            // A bottle count equal to MaxPotionCount shows m_outOfEmptyBottles; a lower count
            // shows m_noEmptyBottles.
            if (CDralaviaGameDataManager.Instance.CurBottleCount == CDralaviaGameManager.GetInstance().MaxPotionCount)
                SetDialog(m_shopDialogues.m_outOfEmptyBottles);
            else
                SetDialog(m_shopDialogues.m_noEmptyBottles);

            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_noCash_00");

            returnValue = false;
        }
        else if (CDralaviaGUIManager.GetInstance().PotionUI.GetCurrentPotion() != EPotionType.None)
        {
            SetDialog(m_shopDialogues.m_selectEmptyBottles);
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_noCash_00");
            returnValue = false;
        }
        else if (CDralaviaGameManager.GetInstance().Points < _price)
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_noCash_00");

            SetDialog(m_shopDialogues.m_noMoney);

            returnValue = false;
        }
        else
        {
            bool haveIt = false;
            // A linear search of the persisted potion list; any match refuses the purchase.
            ReadOnlyCollection<EPotionType> potions = CDralaviaGameDataManager.Instance.Potions;
            for (int id = 0; id < potions.Count; ++id)
            {
                if (potions[id] == item.m_type)
                {
                    haveIt = true;
                    break;
                }
            }

            if (haveIt)
            {
                SetDialog(m_shopDialogues.m_haveThisPotion);
                returnValue = false;
                CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_noCash_00");
            }
        }
        return returnValue;
    }

    protected override void Select()
    {
        // Does nothing until SetSelectionItems has filled the array.
        if (m_selectionObjs == null || m_selectionObjs.Length <= 0) return;

        CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_cursor_00");

        string objName = string.Empty;

        // Vector2 components are floats, so a cursor at (1, 2) prints as Select_1_2 and must match
        // a child name exactly. If no child matches, nothing below runs.
        objName = "Select_" + m_seletionCur.x + "_" + m_seletionCur.y;

        string idTxt = string.Empty;
        for (int id = 0; id < m_selectionObjs.Length; id++)
        {
            if (m_selectionObjs[id].gameObject.name == objName)
            {
                // True only when the selection moved to a different object, which lets
                // ShowItemInfos restart the item dialogue once per newly selected item.
                m_isChange = false;
                if (m_currentSelcted != m_selectionObjs[id].gameObject)
                    m_isChange = true;

                m_currentSelcted = m_selectionObjs[id].gameObject;
                m_currentSelcted.SetActive(true);

                CDralaviaShopItem item = m_currentSelcted.GetComponent<CDralaviaShopItem>();

                if (item.m_available)
                {
                    SetDialog(item.m_dialog);
                    m_nameTxt.text = item.GetName();
                    // The price is followed by a localized string. A potion already in the
                    // inventory shows the sold-out text keyed by m_shopDialogues.m_soldOut
                    // instead.
                    m_priceTxt.text = item.GetPotionPrice().ToString() + " " + CDralaviaLocaManager.GetInstance().Get(6);
                    if(CDralaviaGUIManager.GetInstance().PotionUI.IsInInventory(item.m_type))
                    {
                        m_priceTxt.text = CDralaviaLocaManager.GetInstance().Get(m_shopDialogues.m_soldOut);
                    }
                }
                else
                {
                    SetDialog(m_shopDialogues.m_notAvailable);
                    m_nameTxt.text = string.Empty;
                    m_priceTxt.text = string.Empty;
                }

                return;
            }
        }
    }

    public override void CloseShop()
    {
        // Before the shared reset, this also clears the input manager's dialog flag and stops the
        // player running.
        m_dialogue.CloseDialog();
        InputManager.Instance.m_dialogOpen = false;

        if (m_player)
            m_player.StopRunning();

        base.CloseShop();
    }
}
