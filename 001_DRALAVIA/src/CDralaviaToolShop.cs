/*
 * Runs a two-item shop on top of CDralaviaShop's shared menu and dialog state: one item is a heart
 * upgrade and the other is a mana bar upgrade. Pressing Up while the shop is closed and the game
 * is unpaused opens it with a welcome dialog. Confirm steps through that dialog, and once it ends
 * Update hands input to NavShopMenu. Any direction press moves the cursor between two slots, and
 * Select alternates which item is shown by flipping m_isChange. Buy first checks CanBuy, then
 * takes points, raises the stored upgrade level, saves, and redraws the price text for the next
 * level or shows the sold-out label.
 */
using UnityEngine;
using UnityEngine.UI;

public class CDralaviaToolShop : CDralaviaShop
{
    /// <summary>
    /// Inspector-set dialogs for each shop outcome, plus the localization ID of the sold-out label
    /// that replaces the price text.
    /// </summary>
    [System.Serializable]
    public class ShopDialogues
    {
        public CDralaviaDialog.DialogInfo[] m_welcome;
        public CDralaviaDialog.DialogInfo[] m_noMoney;
        public CDralaviaDialog.DialogInfo[] m_noManaOrb;
        public CDralaviaDialog.DialogInfo[] m_soldOut;
        public int m_soldOutID;
    }

    /// <summary>
    /// Shows the mana ore price of the mana bar upgrade. It is hidden whenever the heart is shown
    /// or the mana bar is sold out.
    /// </summary>
    public Text m_secPriceValue;
    public ShopDialogues m_shopDialogues;
    /// <summary>
    /// Icons for the mana bar, indexed by the current ManaUpgrade clamped to 2, so at least three
    /// sprites are needed.
    /// </summary>
    public Sprite[] m_manaUpgradeState;

    /// <summary>
    /// Both items are found by child name in Start. Select, Buy and SetManabarUpgradeState use
    /// these fields directly rather than going through m_selectionObjs.
    /// </summary>
    private CDralaviaShopItem m_heartItem;
    private CDralaviaShopItem m_manabarItem;

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        // The item menu must hold element_Items with Heart and Manabar children, or Find returns
        // null and the following lines throw.
        Transform itemsMenu = m_itemMenu.transform.Find("element_Items");

        m_heartItem = itemsMenu.Find("Heart").GetComponentInChildren<CDralaviaShopItem>();
        m_manabarItem = itemsMenu.Find("Manabar").GetComponentInChildren<CDralaviaShopItem>();
        m_manabarItem.gameObject.SetActive(false);

        SetSelectionItems();
        SetManabarUpgradeState();
        // Select flips this flag before reading it, so starting at false makes the first selection
        // land on the heart.
        m_isChange = false; // because we switch (true - heart shop/ false - manabar shop)
    }

    // Update is called once per frame
    protected override void Update()
    {
        // While waiting, the whole frame is skipped, including base.Update.
        if (m_doWait)
        {
            return;
        }
        
        // Opening needs all three conditions: the shop is closed, Up was pressed this frame, and
        // the Corgi GameManager is not paused.
        if ( !m_shopOpen && MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.Move.Up.WasPressed && !MoreMountains.Tools.PersistentSingleton<MoreMountains.CorgiEngine.GameManager>.Instance.Paused )
        {
            m_shopOpen = true;
            SetDialog(m_shopDialogues.m_welcome);
            m_dialogue.RestartDialogue(0);
            // The mana icon is refreshed on every opening because the stored upgrade level may
            // have changed since Start.
            SetManabarUpgradeState();
            m_welcom = true;
            // Restores normal time scale so the dialog runs even if time was stopped before
            // opening.
            Time.timeScale = 1;
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_00");
        }
        else if(m_shopOpen)
        {
            if (!m_welcom)
            {
                NavShopMenu();
            }
            else if (MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.Confirm.WasPressed)
            {
                // Each Confirm press rechecks the dialog. Once IsFinish reports true, m_welcom
                // clears and the following frames go to NavShopMenu.
                m_welcom = !m_dialogue.IsFinish();
                RefreshItems();
                CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_switch_00");
            }
        }
        
        base.Update();
    }

    override protected void NavShopMenu()
    {
        if (MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.Move.Up.WasPressed || MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.Move.Down.WasPressed || MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.Move.Left.WasPressed || MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.Move.Right.WasPressed) 
        {
            // With two items every direction acts as one toggle, and y cycles 0, 1, 0.
            m_seletionCur.y++;
            if (m_seletionCur.y > 1.0f)
            {
                m_seletionCur.y = 0;
            }
        }        

        // A null selection also forces Select, which is what shows the heart on the first
        // navigation frame after the welcome dialog.
        if (m_seletionCur != m_seletionOld || m_currentSelcted== null)
        {
            if (m_currentSelcted != null) m_currentSelcted.SetActive(false);
            m_seletionOld = m_seletionCur;
            Select();
            m_itemMenu.SetActive(true);
        }

        base.NavShopMenu();
    }

    override protected void Buy()
    {
        // Select must have set m_currentSelcted before Buy runs.
        CDralaviaShopItem currentItem = m_currentSelcted.GetComponent<CDralaviaShopItem>();
        Animator anim = currentItem.GetComponent<Animator>();
        if (anim)
        {
            // The buy animation is triggered before CanBuy, so it also plays on refused purchases.
            anim.SetTrigger(CDralaviaAnimationStrings.buyHash);
        }
        // GetToolPrice takes true for the heart and false for the mana bar. CanBuy treats a price
        // of 0 as sold out.
        int price = currentItem.GetToolPrice(currentItem.m_toolWeaponType == CDralaviaShopItem.ToolWeaponType.Heart);
        if (CanBuy(price))
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00");
            int p = DRALAVIA.CDralaviaGameManager.GetInstance().Points;
            // Points are spent before the upgrade is applied. Mana ore is not deducted here; it is
            // tracked through SpentManaOre below.
            DRALAVIA.CDralaviaGameManager.GetInstance().SetPoints(p - price);

            if (currentItem.m_toolWeaponType == CDralaviaShopItem.ToolWeaponType.Heart)
            {
                // Clamps the heart level at 5: a value above 4 becomes 5, otherwise the level is
                // incremented, so levels 0 to 4 become 1 to 5.
                if(DRALAVIA.CDralaviaGameDataManager.Instance.HeartUpgrade > 4)
                    DRALAVIA.CDralaviaGameDataManager.Instance.HeartUpgrade = 5;
                else
                    DRALAVIA.CDralaviaGameDataManager.Instance.HeartUpgrade++;

                // Each heart purchase adds 20 to maximum health and refills the player to the new
                // maximum, for example 100 becomes 120 with health 120.
                int health = DRALAVIA.CDralaviaGameManager.GetInstance().Player.MaxHealthC + 20;
                DRALAVIA.CDralaviaGameManager.GetInstance().Player.MaxHealthC = health;
                DRALAVIA.CDralaviaGameManager.GetInstance().Player.Health = health;
                DRALAVIA.CDralaviaGUIManager.GetInstance().ShowHearts();
                DRALAVIA.CDralaviaGUIManager.GetInstance().RefreshHealth();
                // At level 5 the price becomes the sold-out label and the currency text hides. The
                // achievement is checked only if its manager exists.
                if (DRALAVIA.CDralaviaGameDataManager.Instance.HeartUpgrade == 5)
                {
                    m_secPriceValue.gameObject.SetActive(false);
                    m_priceTxt.text = CDralaviaLocaManager.GetInstance().Get(m_shopDialogues.m_soldOutID);
                    m_currencyTxt.enabled = false;
                    currentItem.m_soldOut = true;
                    currentItem.Refresh();

                    if (CDralaviaAchievementManager.Instance != null)
                    {
                        CDralaviaAchievementManager.Instance.CheckAchievements(CDralaviaAchievementManager.Achievements.LongLiveTheFox);
                    }
                }
                else
                {
                    m_priceTxt.text = m_heartItem.GetToolPrice(true).ToString();
                    m_currencyTxt.enabled = true;
                }
                
                // Values are saved after the upgrade and health change are applied, then the
                // dialog is stopped for the save with this object passed in.
                DRALAVIA.CDralaviaGameManager.GetInstance().SaveCurrentValues();
                m_dialogue.StopForSave(gameObject);
                

            }
            else
            {
                // Same clamp as the heart, with a cap of 3 mana upgrades.
                if(DRALAVIA.CDralaviaGameDataManager.Instance.ManaUpgrade > 2)
                    DRALAVIA.CDralaviaGameDataManager.Instance.ManaUpgrade = 3;
                else
                    DRALAVIA.CDralaviaGameDataManager.Instance.ManaUpgrade++;
                // Adds the base second-price value from static data to the spent mana ore total.
                DRALAVIA.CDralaviaGameDataManager.Instance.SpentManaOre += CStaticDataManager.Instance.GetInt(m_manabarItem.m_secondPriceID);
                DRALAVIA.CDralaviaCharacterBehavior player = (DRALAVIA.CDralaviaCharacterBehavior)DRALAVIA.CDralaviaGameManager.GetInstance().Player;
                // Refills the player's mana to the game manager's current maximum, which is read
                // after the level has been raised.
                player.ManaFox = DRALAVIA.CDralaviaGameManager.GetInstance().CurMaxMana;
                CDralaviaUpgradeSeasonbar.Instance.SetUpgradeBar();
                DRALAVIA.CDralaviaGUIManager.GetInstance().RefreshMana();

                if(DRALAVIA.CDralaviaGameDataManager.Instance.ManaUpgrade == 3)
                {
                    m_secPriceValue.gameObject.SetActive(false);
                    m_priceTxt.text = CDralaviaLocaManager.GetInstance().Get(m_shopDialogues.m_soldOutID);
                    m_currencyTxt.enabled = false;
                    currentItem.m_soldOut = true;
                    currentItem.Refresh();

                    if (CDralaviaAchievementManager.Instance != null)
                    {
                        CDralaviaAchievementManager.Instance.CheckAchievements(CDralaviaAchievementManager.Achievements.MaxedOut);
                    }
                }
                else
                {
                    SetManabarUpgradeState();
                    m_priceTxt.text = m_manabarItem.GetToolPrice(false).ToString();
                    // Cost of the next level is the base second price times (ManaUpgrade + 1),
                    // capped at 6. With a base of 2 and ManaUpgrade now 1 this gives 4; at
                    // ManaUpgrade 2 it gives 6.
                    price = CStaticDataManager.Instance.GetInt(m_manabarItem.m_secondPriceID) * (DRALAVIA.CDralaviaGameDataManager.Instance.ManaUpgrade + 1);
                    if (price > 6) price = 6;
                    m_secPriceValue.text = price.ToString();
                    m_currencyTxt.enabled = true;
                }
                
                DRALAVIA.CDralaviaGameManager.GetInstance().SaveCurrentValues();
                m_dialogue.StopForSave(gameObject);
            }
        }
    }

    /// <summary>
    /// Checks run in order, and the first failing one sets its dialog and plays the refusal sound.
    /// A zero price returns at once with the sold-out dialog.
    /// </summary>
    override protected bool CanBuy(int _price)
    {
        bool flg = true;
        if(_price == 0)
        {
            SetDialog(m_shopDialogues.m_soldOut);
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_noCash_00");
            return false;
        }
        // The heart is refused as sold out when the behavior's MaxHealth is below MaxHealthC plus
        // 20, that is, when another purchase would pass that limit.
        int health = DRALAVIA.CDralaviaGameManager.GetInstance().Player.MaxHealthC + 20;
        CDralaviaShopItem currentItem = m_currentSelcted.GetComponent<CDralaviaShopItem>();
        if (DRALAVIA.CDralaviaGameManager.GetInstance().Points < _price)
        {
            SetDialog(m_shopDialogues.m_noMoney);
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_noCash_00");
            flg = false;
        }
        else if( currentItem.m_toolWeaponType == CDralaviaShopItem.ToolWeaponType.Heart 
            && DRALAVIA.CDralaviaGameManager.GetInstance().Player.BehaviorParameters.MaxHealth < health)
        {
            SetDialog(m_shopDialogues.m_soldOut);
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_noCash_00");
            flg = false;
        }
        else if(DRALAVIA.CDralaviaGameDataManager.Instance.ManaUpgrade > 3)
        {
            SetDialog(m_shopDialogues.m_soldOut);
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_noCash_00");
            flg = false;
        }
        else if (currentItem.m_toolWeaponType == CDralaviaShopItem.ToolWeaponType.Manabar)
        {
            // The mana bar also needs mana ore, computed with the same capped formula used in
            // Select and Buy.
            int secPrice = CStaticDataManager.Instance.GetInt(m_manabarItem.m_secondPriceID) * (DRALAVIA.CDralaviaGameDataManager.Instance.ManaUpgrade + 1);
            if (secPrice > 6) secPrice = 6;
            if (DRALAVIA.CDralaviaGameDataManager.Instance.AvailableManaOre < secPrice)
            {
                SetDialog(m_shopDialogues.m_noManaOrb);
                CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_noCash_00");
                flg = false;
            }
        }

        return flg;
    }

    protected override void Select()
    {
        // Both labels are cleared first, so an unavailable item leaves them empty.
        m_nameTxt.text = string.Empty;
        m_priceTxt.text = string.Empty;
        // Each call alternates the shown item: true shows the heart and false shows the mana bar.
        m_isChange = !m_isChange;
        CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_cursor_00");
        m_secPriceValue.gameObject.SetActive(false);
        if (m_isChange)
        {
            if (m_heartItem.m_available)
            {
                m_currentSelcted = m_heartItem.gameObject;
                m_nameTxt.text = m_heartItem.GetName();
                m_priceTxt.text = m_heartItem.GetToolPrice(true).ToString();
                m_heartItem.gameObject.SetActive(true);

                // A zero price marks the heart as sold out, so the sold-out label replaces the
                // number.
                if(m_heartItem.GetToolPrice(true) == 0)
                {
                    m_priceTxt.text = CDralaviaLocaManager.GetInstance().Get(m_shopDialogues.m_soldOutID);
                    m_currencyTxt.enabled = false;
                }
                else
                {
                    m_currencyTxt.enabled = true;
                }
                
                m_secPriceValue.gameObject.SetActive(false);
                m_manabarItem.gameObject.SetActive(false);
            }
            else
            {
                // When the item is unavailable, m_currentSelcted keeps whatever object it held
                // before.
                m_nameTxt.text = string.Empty;
                m_priceTxt.text = string.Empty;
            }

            // The item's dialog is set whether or not the item is available.
            SetDialog(m_heartItem.m_dialog);
        }
        else
        {
            if (m_manabarItem.m_available)
            {
                m_currentSelcted = m_manabarItem.gameObject;
                m_nameTxt.text = m_manabarItem.GetName();
                m_priceTxt.text = m_manabarItem.GetToolPrice(false).ToString();
                m_manabarItem.gameObject.SetActive(true);
                int secPrice = CStaticDataManager.Instance.GetInt(m_manabarItem.m_secondPriceID) * (DRALAVIA.CDralaviaGameDataManager.Instance.ManaUpgrade + 1);
                if (secPrice > 6) secPrice = 6;
                m_secPriceValue.text = secPrice.ToString();
                m_secPriceValue.gameObject.SetActive(true);

                // A zero price means sold out, so the label replaces the number and the ore price
                // is hidden again.
                if (m_manabarItem.GetToolPrice(false) == 0)
                {
                    m_priceTxt.text = CDralaviaLocaManager.GetInstance().Get(m_shopDialogues.m_soldOutID);
                    m_currencyTxt.enabled = false;
                    m_secPriceValue.gameObject.SetActive(false);
                }
                else
                {
                    m_currencyTxt.enabled = true;
                }

                m_heartItem.gameObject.SetActive(false);
            }
            else
            {
                m_nameTxt.text = string.Empty;
                m_priceTxt.text = string.Empty;
            }

            SetDialog(m_manabarItem.m_dialog);
        }
    }

    public override void CloseShop()
    {
        // Closes the dialog, releases the input's dialog flag and stops the player's run.
        // Resetting m_isChange makes the next opening start on the heart again.
        m_dialogue.CloseDialog();
        MoreMountains.CorgiEngine.InputManager.Instance.m_dialogOpen = false;
        if (m_player)
            m_player.StopRunning();

        m_isChange = false;

        base.CloseShop();
    }

    override protected void SetSelectionItems()
    {
        // Index 0 always holds the heart and index 1 the mana bar. Both start hidden until Select
        // shows one of them.
        m_selectionObjs = new CDralaviaShopItem[2];
        m_selectionObjs[0] = m_heartItem;
        // The sold-out limits match Buy's clamps: heart level 5 and mana level 3.
        m_selectionObjs[0].m_soldOut = DRALAVIA.CDralaviaGameDataManager.Instance.HeartUpgrade > 4;
        m_selectionObjs[0].Refresh();
        m_selectionObjs[0].gameObject.SetActive(false);
        m_selectionObjs[1] = m_manabarItem;
        m_selectionObjs[1].m_soldOut = (DRALAVIA.CDralaviaGameDataManager.Instance.ManaUpgrade >= 3);
        m_selectionObjs[1].Refresh();
        m_selectionObjs[1].gameObject.SetActive(false);
    }

    protected void RefreshItems()
    {
        // Any item that is not the heart is handled as the mana bar, and the mana icon is
        // refreshed along with it.
        for(int i = 0; i < m_selectionObjs.Length; i++)
        {
            if(m_selectionObjs[i].m_toolWeaponType == CDralaviaShopItem.ToolWeaponType.Heart)
            {
                m_selectionObjs[i].m_soldOut = DRALAVIA.CDralaviaGameDataManager.Instance.HeartUpgrade > 4;
                m_selectionObjs[i].Refresh();
            }
            else
            {
                m_selectionObjs[i].m_soldOut = (DRALAVIA.CDralaviaGameDataManager.Instance.ManaUpgrade >= 3);
                m_selectionObjs[i].Refresh();
                SetManabarUpgradeState();
            }
        }
    }

    private void SetManabarUpgradeState()
    {
        int upgrades = DRALAVIA.CDralaviaGameDataManager.Instance.ManaUpgrade;
        // Levels 0, 1, 2 and 3 map to sprites 0, 1, 2 and 2.
        if (upgrades >= 3) upgrades = 2;
        // The icon is a child named Icon under the item's parent. When the item is sold out, its
        // own Refresh sets its look instead.
        if (!m_manabarItem.m_soldOut) m_manabarItem.transform.parent.Find("Icon").GetComponent<Image>().sprite = m_manaUpgradeState[upgrades];
        else m_manabarItem.Refresh();
    }
}
