/*
 * Runs an in-game upgrade counter with two entries: a move upgrade that unlocks three attacks in
 * turn, and a bayonet upgrade with three levels that costs points plus grindstones. Pressing up
 * near the shop opens it with a welcome dialogue, and confirming steps through that dialogue until
 * it ends. After that, directional input toggles between the two entries. Purchases go through
 * Buy, which checks CanBuy, deducts points, writes the new level to the game data manager,
 * refreshes price, sold-out text and icons, and saves. CheckAvailable makes the two entries
 * alternate, so only one of them can be bought at a time.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using System;
using DRALAVIA;
using UnityEngine;
using UnityEngine.UI;

/// <summary> Shop for upgrade bayonet and player.</summary>
public class CDralaviaArmoryShop : CDralaviaShop
{
    /// <summary>DialoguesID is per type their IDs>.</summary>
    [Serializable]
    public class ShopDialogues
    {
        /// <summary> Dialogues for welcom.</summary>
        public CDralaviaDialog.DialogInfo[] m_welcome;
        /// <summary> Dialogues for not enough money.</summary>
        public CDralaviaDialog.DialogInfo[] m_noMoney;
        /// <summary> Dialogues for not enough grindstones.</summary>
        public CDralaviaDialog.DialogInfo[] m_noGrindStone;
        /// <summary> Dialogues for done with upgrade.</summary>
        public CDralaviaDialog.DialogInfo[] m_soldOut;
        /// <summary> Dialogues for not available.</summary>
        public CDralaviaDialog.DialogInfo[] m_notAvailable;
        /// <summary> Id for the sold out text</summary>
        public int m_soldOutID = 15001;
    }
    /// <summary>
    /// Dialogue sets that Update and CanBuy pick from for the welcome and for each kind of refused
    /// purchase.
    /// </summary>
    public ShopDialogues m_shopDialogues;

    /// <summary> The text for the sold out</summary>
    public Text m_soldOutTxt;
    /// <summary> Text for the grindstone price of the bayonet upgrade</summary>
    public Text m_secPriceValue;

    /// <summary>
    /// Looked up by name in Start under element_Items, and every other method assumes both items
    /// are set.
    /// </summary>
    private CDralaviaShopItem m_bayonetItem;  //Item to buy bayonet
    private CDralaviaShopItem m_moveItem;     //Item to buy move

    /// <summary>
    /// Bayonet icon sprites indexed by the bayonet level clamped to 0..2, so each array needs at
    /// least three entries; the Grey array goes to the Icon_NA image.
    /// </summary>
    public Sprite[] m_bayonetUpgradeState;
    public Sprite[] m_bayonetGreyState;
    /// <summary>
    /// Move icon sprites indexed by the attack count clamped to 0..2, so each array needs at least
    /// three entries; the Grey array goes to the Icon_NA image.
    /// </summary>
    public Sprite[] m_attackUpgrades;
    public Sprite[] m_attackGrey;

    /// <summary>
    /// Localization IDs for the move entry's name, indexed by the attack count clamped to 2.
    /// </summary>
    private int[] m_moveNames = new int[3] { 17090, 17091, 17092 };

    //--------------------------------------------------------------------------------------------
    /// <summary> init</summary>
    protected override void Start () 
    {
        base.Start();
        // Both entries are found by child name, so renaming Bayonet or Move in the hierarchy makes
        // Start fail.
        Transform itemMenu = m_itemMenu.transform.Find("element_Items");
        m_bayonetItem = itemMenu.Find("Bayonet").GetComponentInChildren<CDralaviaShopItem>();
        m_moveItem = itemMenu.Find("Move").GetComponentInChildren<CDralaviaShopItem>();

        // Kept hidden until Select shows it.
        m_bayonetItem.gameObject.SetActive(false);

        // Needs both items found above; it fills m_selectionObjs, which RefreshItems later walks.
        SetSelectionItems();
        SetBayonetUpgradeState();
        SetMoveUpgrade();

        // Select flips m_isChange before reading it, so starting at true makes the first selection
        // the move entry.
        m_isChange = true;
    }

	//--------------------------------------------------------------------------------------------
    /// <summary> Navi in the menu and buys. Dialogues.</summary>
	protected override void Update () 
    {
        // While waiting, the whole frame is skipped, base.Update included.
        if (m_doWait){ return; }

        // Opening needs a fresh up press while the shop is closed and the game is not paused; the
        // else-if keeps that same press from also navigating in this frame.
        if (!m_shopOpen && InputManager.Instance.m_playerActions.Move.Up.WasPressed && 
            !PersistentSingleton<GameManager>.Instance.Paused)
        {
            m_shopOpen = true;
            SetDialog(m_shopDialogues.m_welcome);
            m_dialogue.RestartDialogue();
            SetBayonetUpgradeState();
            SetMoveUpgrade();
            m_welcom = true;
            Time.timeScale = 1;
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_00", PlayType.sfx, 0f);
        }
        else if(m_shopOpen)
        {
            // During the welcome dialogue, input only advances the dialogue, and navigation starts
            // once it has finished.
            if (!m_welcom)
            {
                NavShopMenu();
            }
            else if(InputManager.Instance.m_playerActions.Confirm.WasPressed)
            {
                // Stays in welcome mode until the dialogue reports it is finished; sold-out and
                // availability flags are recomputed on every confirm.
                m_welcom = !m_dialogue.IsFinish();
                RefreshItems();
                CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_switch_00", PlayType.sfx, 0f);
            }
        }

        base.Update();
	}

    //--------------------------------------------------------------------------------------------
    /// <summary> Nav shop</summary>
    protected override void NavShopMenu()
	{
        if (InputManager.Instance.m_playerActions.Move.Up.WasPressed ||
            InputManager.Instance.m_playerActions.Move.Down.WasPressed ||
            InputManager.Instance.m_playerActions.Move.Left.WasPressed ||
            InputManager.Instance.m_playerActions.Move.Right.WasPressed)
		{
            // Any direction moves the cursor, and with two entries y cycles 0, 1, 0, so each press
            // toggles between them.
            m_seletionCur.y++;
            if (m_seletionCur.y > 1f) { m_seletionCur.y = 0f; }
		}

        // Rebuilds the display when the cursor moved, or when nothing is selected yet, as right
        // after opening.
        if (m_seletionCur != m_seletionOld || m_currentSelcted == null)
		{
			if (m_currentSelcted != null)
			{
				m_currentSelcted.SetActive(false);
			}
            m_seletionOld = m_seletionCur;
			Select();
            m_itemMenu.SetActive(true);
		}
        base.NavShopMenu();
    }

    //--------------------------------------------------------------------------------------------
    /// <summary> Tries to buy an item</summary>
    protected override void Buy()
    {
        CDralaviaShopItem shopItem = m_currentSelcted.GetComponent<CDralaviaShopItem>();
        Animator animator = shopItem.GetComponent<Animator>();
        // The buy animation is triggered before any check, so it also plays on a refused purchase.
        if (animator) { animator.SetTrigger(CDralaviaAnimationStrings.buyHash); }

        // The flag tells GetArmoryPrice which price to return: true for the bayonet, false for the
        // move.
        int price = shopItem.GetArmoryPrice(shopItem.m_toolWeaponType == CDralaviaShopItem.ToolWeaponType.Bayonet);

        if (CanBuy(price))
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00", PlayType.sfx, 0f);
            int restPoints = CDralaviaGameManager.GetInstance().Points - price;
            CDralaviaGameManager.GetInstance().SetPoints(restPoints);

            int upgrade = 0;

            if (shopItem.m_toolWeaponType == CDralaviaShopItem.ToolWeaponType.Move) //attacks
            {
                // The attack count doubles as the index of the next attack: 0 unlocks spin, 1
                // stomp and 2 round slash.
                upgrade = GetUpgrade(false);
                switch (upgrade)
                {
                    case 0: CDralaviaGameDataManager.Instance.SpinAttack = 1; break;
                    case 1: CDralaviaGameDataManager.Instance.StompAttack = 1; break; 
                    case 2: CDralaviaGameDataManager.Instance.RoundSlashAttack = 1; break; 
                }

                // Re-read after the unlock so the name and dialogue show the next step; after the
                // third purchase the count is 3 and is clamped to 2 to stay inside the three-entry
                // arrays.
                upgrade = GetUpgrade(false);

                //sets the vis
                upgrade = upgrade > 2 ? 2 : upgrade;
                m_nameTxt.text = CDralaviaLocaManager.GetInstance().Get(m_moveNames[upgrade]);
                
                SetDialog(m_moveItem.m_dialog[upgrade]);

                if (GetUpgrade(false) >= 3)
                {
                    SoldOut(true);
                    shopItem.m_soldOut = true;
                    shopItem.Refresh();

                    if (CDralaviaAchievementManager.Instance != null)
                    {
                        CDralaviaAchievementManager.Instance.CheckAchievements(CDralaviaAchievementManager.Achievements.SmoothMoves);
                    }
                }
                else { SoldOut(false, m_moveItem.GetArmoryPrice(false).ToString()); }

                CDralaviaGameManager.GetInstance().SaveCurrentValues();
                m_dialogue.StopForSave(gameObject);
            }
            else //bayonet
            {
                // Raises the bayonet level by one, capped at 3; for example, level 1 becomes 2.
                upgrade = GetUpgrade(true);

                if (upgrade > 2) { upgrade = 3; }
                else { upgrade++; }

                CDralaviaGameDataManager.Instance.BayonetUpgrade = upgrade;
                // Adds the grindstone price of the level just reached, at the same ID offset that
                // CanBuy checked as the current level plus one.
                CDralaviaGameDataManager.Instance.SpentGrindStones += CStaticDataManager.Instance.
                                                        GetInt(m_bayonetItem.m_secondPriceID + upgrade);

                if (upgrade == 3)
                {
                    SoldOut(true);
                    shopItem.m_soldOut = true;
                    shopItem.Refresh();
                    if (CDralaviaAchievementManager.Instance != null)
                    {
                        CDralaviaAchievementManager.Instance.CheckAchievements(CDralaviaAchievementManager.Achievements.SharpThinking);
                    }
                }
                else 
                {
                    // Redraws the move icons, then shows the next level's point price and, at ID
                    // offset level + 1, its grindstone price.
                    SetMoveUpgrade();
                    SoldOut(false, m_bayonetItem.GetArmoryPrice(true).ToString());
                    m_secPriceValue.text = CStaticDataManager.Instance.GetInt(m_bayonetItem.m_secondPriceID + (upgrade + 1)).ToString();
                    m_currencyTxt.enabled = true;
                }

                CDralaviaGameManager.GetInstance().SaveCurrentValues();
                m_dialogue.StopForSave(gameObject);
            }

            // Flips which entry can be bought next and redraws both icons.
            CheckAvailable();
        }
    }

    //--------------------------------------------------------------------------------------------
    /// <summary> If we can buy the upgrade</summary>
    /// <param name="_price"></param>
    /// <returns></returns>
    protected override bool CanBuy(int _price)
    {
        bool result = true;
        // A price of 0 counts as sold out; this check and the availability check return early
        // without playing the refusal sound.
        if (_price == 0) 
        {
            SetDialog(m_shopDialogues.m_soldOut);
            return false; 
        }

        CDralaviaShopItem shopItem = m_currentSelcted.GetComponent<CDralaviaShopItem>();
        if (!shopItem.m_available)
        {
            SetDialog(m_shopDialogues.m_notAvailable);
            return false;
        }

        // The first failing check picks the dialogue, in this order: points, then sold out, then
        // grindstones. For example, a bayonet at level 1 needs enough points plus the grindstone
        // price at m_secondPriceID + 2.
        if (CDralaviaGameManager.GetInstance().Points < _price)
        {
            SetDialog(m_shopDialogues.m_noMoney);
            result = false;
        }
        else if (shopItem.m_toolWeaponType == CDralaviaShopItem.ToolWeaponType.Move && 
                 GetUpgrade(false) >= 3)
        {
            SetDialog(m_shopDialogues.m_soldOut);
            result = false;
        }
        else if (shopItem.m_toolWeaponType == CDralaviaShopItem.ToolWeaponType.Bayonet && 
                 GetUpgrade(true) >= 3)
        {
            SetDialog(m_shopDialogues.m_soldOut);
            result = false;
        }
        else if(shopItem.m_toolWeaponType == CDralaviaShopItem.ToolWeaponType.Bayonet)
        {
            int stonePrice = CStaticDataManager.Instance.GetInt(m_bayonetItem.m_secondPriceID + 
                                                                (GetUpgrade(true) + 1));
            if (CDralaviaGameDataManager.Instance.AvailableGrindStones < stonePrice)
            {
                SetDialog(m_shopDialogues.m_noGrindStone);
                result = false;
            }
        }

        // Only refusals that reach this point play the no-cash sound.
        if (!result)
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_noCash_00", PlayType.sfx, 0f);
        }

        return result;
    }

    //--------------------------------------------------------------------------------------------
    /// <summary> Select the another type of shop items</summary>
    protected override void Select()
    {
        m_nameTxt.text = string.Empty;
        m_priceTxt.text = string.Empty;

        // Flips between the two entries without reading the cursor, so it relies on being called
        // exactly once per cursor change.
        m_isChange = !m_isChange;
        CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_cursor_00", PlayType.sfx, 0f);

        m_secPriceValue.gameObject.SetActive(false);

        if (m_isChange)
        {
            m_currentSelcted = m_bayonetItem.gameObject;
            m_nameTxt.text = m_bayonetItem.GetName();
            m_bayonetItem.gameObject.SetActive(true);
            int upgrade = GetUpgrade(true);
            if (GetUpgrade(true) >= 3)
            {
                SoldOut(true);
            }
            else
            {
                SoldOut(false, m_bayonetItem.GetArmoryPrice(true).ToString());
                m_secPriceValue.gameObject.SetActive(true);
                // Grindstone price for the next level, read at the same ID offset that CanBuy
                // uses.
                string priceTxt = upgrade < 3 ? CStaticDataManager.Instance.GetInt(m_bayonetItem.m_secondPriceID
                                                                   + (upgrade + 1)).ToString() : string.Empty;
                m_secPriceValue.text = priceTxt;
            }
            m_moveItem.gameObject.SetActive(false);
            SetDialog(m_bayonetItem.m_dialog);
        }
        else
        {
            int upgrade = GetUpgrade(false);
            // Clamped so that a fully bought move still indexes the last name and dialogue.
            upgrade = upgrade > 2 ? 2 : upgrade;
            m_currentSelcted = m_moveItem.gameObject;
            m_nameTxt.text = CDralaviaLocaManager.GetInstance().Get(m_moveNames[upgrade]);
            m_moveItem.gameObject.SetActive(true);
            // When the first argument is true, SoldOut ignores the price string.
            SoldOut(GetUpgrade(false) >= 3, m_moveItem.GetArmoryPrice(false).ToString());
            m_secPriceValue.gameObject.SetActive(false);
            m_bayonetItem.gameObject.SetActive(false);
            SetDialog(m_moveItem.m_dialog[upgrade]);
        }
    }

    //--------------------------------------------------------------------------------------------
    /// <summary> Closes the shop</summary>
    public override void CloseShop()
    {
        m_dialogue.CloseDialog();
        InputManager.Instance.m_dialogOpen = false;
        if (m_player)
        {
            m_player.StopRunning();
        }
        // Resets the toggle so the first Select after reopening shows the move entry again.
        m_isChange = true;

        base.CloseShop();
    }

    //--------------------------------------------------------------------------------------------
    /// <summary> Sets the selectable items (move and bayonet)</summary>
    protected override void SetSelectionItems()
    {
        // Index 0 is the move entry and index 1 the bayonet; both start hidden, and each is marked
        // sold out once its count reaches 3.
        m_selectionObjs = new CDralaviaShopItem[2];
        m_selectionObjs[0] = m_moveItem;
        m_selectionObjs[0].m_soldOut = GetUpgrade(false) >= 3;
        m_selectionObjs[0].Refresh();
        m_selectionObjs[0].gameObject.SetActive(false);
        m_selectionObjs[1] = m_bayonetItem;
        m_selectionObjs[1].m_soldOut = GetUpgrade(true) >= 3;
        m_selectionObjs[1].Refresh();
        m_selectionObjs[1].gameObject.SetActive(false);
    }

    //--------------------------------------------------------------------------------------------
    /// <summary> Refresh the items after exit talking</summary>
    protected void RefreshItems()
    {
        for (int i = 0; i < m_selectionObjs.Length; i++)
        {
            if (m_selectionObjs[i].m_toolWeaponType == CDralaviaShopItem.ToolWeaponType.Bayonet)
            {
                m_selectionObjs[i].m_soldOut = CDralaviaGameDataManager.Instance.BayonetUpgrade >= 3;
                m_selectionObjs[i].Refresh();     
            }
            else 
            {
                // Sums the three attack values in the same way as GetUpgrade(false).
                int totalAttack = CDralaviaGameDataManager.Instance.SpinAttack;
                totalAttack += CDralaviaGameDataManager.Instance.StompAttack;
                totalAttack += CDralaviaGameDataManager.Instance.RoundSlashAttack;
                m_selectionObjs[i].m_soldOut = totalAttack >= 3;
                m_selectionObjs[i].Refresh();     
            }
        }

        CheckAvailable(); // switches which of the two upgrades is available
    }

    //-------------------------------------------------------------------------------------------
    /// <summary> Set bayonet upgrade state for vis</summary>
    private void SetBayonetUpgradeState()
    {
        int moveUpgrade = GetUpgrade(true);
        // Level 3 has no sprite of its own, so it is clamped to 2 for the array index.
        if (moveUpgrade >= 3) { moveUpgrade = 2; }

        // Icon and Icon_NA are siblings under the item's parent, and Icon_NA takes the grey
        // sprite.
        m_bayonetItem.transform.parent.Find("Icon").GetComponent<Image>().sprite = 
                                                                    m_bayonetUpgradeState[moveUpgrade];
        m_bayonetItem.transform.parent.Find("Icon_NA").GetComponent<Image>().sprite = 
                                                                    m_bayonetGreyState[moveUpgrade];

        m_bayonetItem.Refresh();
    }

    //--------------------------------------------------------------------------------------------
    /// <summary> Set the vis for the move state</summary>
    private void SetMoveUpgrade()
    {
        int attackUpgrade = GetUpgrade(false);
        if (attackUpgrade >= 3) { attackUpgrade = 2; }
        m_moveItem.transform.parent.Find("Icon").GetComponent<Image>().sprite = 
                                                                m_attackUpgrades[attackUpgrade];

        m_moveItem.transform.parent.Find("Icon_NA").GetComponent<Image>().sprite =
                                                                 m_attackGrey[attackUpgrade];

        m_moveItem.Refresh();
    }

    //--------------------------------------------------------------------------------------------
    /// <summary>How many upgrades are done so far</summary>
    /// <param name="_bayonet"></param>
    /// <returns></returns>
    private int GetUpgrade(bool _bayonet)
    {
        // For the bayonet this returns the stored level, 0..3. For moves, Buy sets each attack
        // value to 1, so the sum counts unlocked attacks, 0..3.
        if (_bayonet) { return CDralaviaGameDataManager.Instance.BayonetUpgrade; }

        int countAttacks = 0;
        countAttacks += CDralaviaGameDataManager.Instance.SpinAttack;
        countAttacks += CDralaviaGameDataManager.Instance.StompAttack;
        countAttacks += CDralaviaGameDataManager.Instance.RoundSlashAttack;
        return countAttacks;
    }

    //--------------------------------------------------------------------------------------------
    /// <summary> See which one is still available to buy</summary>
    private void CheckAvailable()
    {
        int boomerang = GetUpgrade(true);
        int mana = GetUpgrade(false);

        // The move is available when both counts are equal, and the bayonet otherwise, so
        // purchases alternate. With moves at 1 and bayonet at 0, only the bayonet can be bought;
        // after that both are 1 and the move is next.
        if (mana == boomerang)
        {
            m_bayonetItem.m_available = false;
            m_moveItem.m_available = true;
        }
        else
        {
            m_bayonetItem.m_available = true;
            m_moveItem.m_available = false;
        }
        SetBayonetUpgradeState();
        SetMoveUpgrade();
    }

    //--------------------------------------------------------------------------------------------
    /// <summary> Change as sold out or not</summary>
    /// <param name="_soldOut"></param>
    /// <param name="_priceTxt"></param>
    private void SoldOut(bool _soldOut, string _priceTxt = "")
    {
        // When not sold out, shows the point price and currency and hides the sold-out label. When
        // sold out, also hides the grindstone price.
        if (!_soldOut)
        {
            m_priceTxt.text = _priceTxt;
            m_priceTxt.enabled = true;
            m_currencyTxt.enabled = true;
            m_soldOutTxt.enabled = false;
        }
        else
        {
            m_secPriceValue.gameObject.SetActive(false);
            m_soldOutTxt.text = CDralaviaLocaManager.GetInstance().Get(m_shopDialogues.m_soldOutID);
            m_soldOutTxt.enabled = true;
            m_currencyTxt.enabled = false;
            m_priceTxt.enabled = false;
        }
    }
}
