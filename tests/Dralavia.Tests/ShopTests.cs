/*
 * Tests the potion, tool and armory shops, their menu items, the collection panel and the season
 * bar. Each scene object is built in code, then the tests step frames, tap keys and check texts,
 * coins, game data, save slots and achievements. The builders (ShopArea, Slot, MagicShop,
 * ToolShop, Armory) lay out the child objects the components look up by name. Bottles, ManaOre and
 * GrindStones seed level records in the shared game data. Each test passes its data setup as the
 * first callback to LevelContentTests.Level and its scene builder as the second.
 */
using System;
using System.Linq;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The shops, their items and the collection panel.</summary>
public class ShopTests : GameTest
{
    /// <summary>
    /// Shorthand for the singletons the tests seed and read; each read fetches the instance anew
    /// instead of caching one.
    /// </summary>
    static CDralaviaGUIManager Gui { get { return CDralaviaGUIManager.GetInstance(); } }
    static CDralaviaGameDataManager Data { get { return CDralaviaGameDataManager.Instance; } }
    static CDralaviaGameManager Game { get { return CDralaviaGameManager.GetInstance(); } }

    /// <summary>
    /// Wraps one LevelContentTests.Line into a one-entry dialog, passing the flag for both of
    /// Line's last two arguments; the tests see its text as the id between # signs, e.g. Say(901)
    /// reads "#901#".
    /// </summary>
    static CDralaviaDialog.DialogInfo[] Say(int message, bool buttons = false)
    {
        return new[] { LevelContentTests.Line(message, true, buttons, buttons) };
    }

    /// <summary>
    /// A shop area as the level holds it: the keeper's animator, the trigger with its loader and
    /// arrow, and the shop's panel (hidden until shown) with its title, dialog, item menu, name,
    /// price and currency texts; fill adds the shop's items to the menu.
    /// </summary>
    static T ShopArea<T>(Vector3 position, Action<T, Transform> fill) where T : CDralaviaShop
    {
        // Build returns the GameObject, so the shop component is captured from inside the
        // callback.
        T shop = null;
        GameObject ui = LevelFixture.Build("ShopUI", Vector3.zero, go =>
        {
            // The panel's title; the shop-area test checks it is hidden while the game is paused.
            LevelFixture.Child(go.transform, "txt_Title");
            shop = go.AddComponent<T>();
            shop.m_dialogue = LevelContentTests.DialogBox<CDralaviaShopDialog>("ShopDialog", Vector3.zero);
            // Parented under the panel with worldPositionStays false, so Said finds the message
            // under m_dialogue.
            shop.m_dialogue.transform.SetParent(go.transform, false);
            shop.m_itemMenu = LevelFixture.Child(go.transform, "Items");
            shop.m_nameTxt = LevelFixture.Child(go.transform, "Name", typeof(Text)).GetComponent<Text>();
            shop.m_priceTxt = LevelFixture.Child(go.transform, "Price", typeof(Text)).GetComponent<Text>();
            shop.m_currencyTxt = LevelFixture.Child(go.transform, "Currency", typeof(Text)).GetComponent<Text>();
            // Runs last, after the dialog, menu and text fields are set on the shop.
            fill(shop, shop.m_itemMenu.transform);
        });
        // The panel starts hidden; the shop-area test shows the loader activates it only after a
        // delay of between 25 and 35 frames.
        ui.SetActive(false);
        // A 3x2 trigger box centred on position; moving the player to x = -10 takes it well
        // outside the area built at x = 1.
        LevelFixture.Build("ShopArea", position, go =>
        {
            var trigger = go.AddComponent<BoxCollider2D>();
            trigger.isTrigger = true;
            trigger.size = new Vector2(3f, 2f);
            // The keeper's Animator is the first Animator under the area, which is how the
            // shop-area test reads its start and end bools.
            LevelFixture.Child(go.transform, "Keeper", typeof(Animator));
            var loader = go.AddComponent<CDralaviaShopLoader>();
            loader.m_ArrowObj = LevelFixture.Child(go.transform, "Arrow");
            loader.m_ArrowObj.SetActive(false);
            // The loader gets the panel GameObject, not the component; the shop-area test asserts
            // it then resolves m_shop to this same shop.
            loader.m_UiShop = ui;
        });
        return shop;
    }

    /// <summary>A slot of a shop's menu: the item (with its animator), the price tag, and the icon and greyed icon.</summary>
    static CDralaviaShopItem Slot(Transform menu, string slot, string item, string priceId, Action<CDralaviaShopItem> fill = null)
    {
        // The item, PriceTag, Icon and Icon_NA are siblings under one slot object, so an item
        // reaches its tag and icons through transform.parent.
        Transform parent = LevelFixture.Child(menu, slot).transform;
        // The item carries its own Animator, which the refusal test reads for the "buy" bool.
        CDralaviaShopItem shopItem = LevelFixture.Child(parent, item, typeof(Animator)).AddComponent<CDralaviaShopItem>();
        LevelFixture.Child(parent, "PriceTag", typeof(Image));
        LevelFixture.Child(parent, "Icon", typeof(Image));
        LevelFixture.Child(parent, "Icon_NA", typeof(Image));
        // Every slot shares one name id and a message-800 dialog, which is why many menus show the
        // same name and "#800#" until fill overrides them.
        shopItem.m_priceID = priceId;
        shopItem.m_nameID = 17090;
        shopItem.m_dialog = Say(800, true);
        // Runs after the defaults are set, so fill can replace any of them.
        if (fill != null) fill(shopItem);
        return shopItem;
    }

    /// <summary>
    /// Marks the first n levels as holding a collected bottle with the given potion;
    /// EPotionType.None is an empty bottle. For example, Bottles(None, Fire) names levels 0 and 1
    /// "1-1" and "1-2", leaving bottle 0 empty and bottle 1 with Fire.
    /// </summary>
    static void Bottles(params EPotionType[] potions)
    {
        for (int i = 0; i < potions.Length; i++)
        {
            Data.LevelInfos[i].LevelName = "1-" + (i + 1);
            Data.LevelInfos[i].HasBottle = Data.LevelInfos[i].BottleCollected = true;
            Data.SetPotion(i, potions[i]);
        }
    }

    // Magic shop

    static readonly EPotionType[] Grid =
    {
        EPotionType.Fire, EPotionType.Ice, EPotionType.Water, EPotionType.Thunder, EPotionType.Tornado,
        EPotionType.Comet, EPotionType.Spirit, EPotionType.Nightmare, EPotionType.Tendril,
    };

    /// <summary>The potion shop: nine potions on a 3x3 grid, the second row for two barks, the third for three and the cheat.</summary>
    static CDralaviaMagicShop MagicShop()
    {
        // Builds all nine slots of the fixed potion order. Each slot's type, row requirement,
        // cheat flag and price id come from its index.
        return ShopArea<CDralaviaMagicShop>(new Vector3(1f, 1f, 0f), (shop, menu) =>
        {
            // Slot i is named Select_column_row with column i % 3 and row i / 3, so i = 4 becomes
            // Select_1_1; the arrow keys move across these names.
            for (int i = 0; i < Grid.Length; i++)
            {
                // A per-iteration copy of the potion type for the callback to use.
                EPotionType type = Grid[i];
                Slot(menu, "Slot" + i, "Select_" + (i % 3) + "_" + (i / 3), "Potion" + type, item =>
                {
                    item.m_type = type;
                    // The callback runs synchronously inside Slot, so reading the loop variable i
                    // here sees its current value. Rows map to requirements: indices 0–2 have
                    // none, 3–5 need Wasp and 6–8 need Spider.
                    item.m_requirementType = i < 3 ? CDralaviaShopItem.RequirementType.none : i < 6 ? CDralaviaShopItem.RequirementType.Wasp : CDralaviaShopItem.RequirementType.Spider;
                    // Only the first row starts available; the shop-item test shows the items
                    // recompute this from collected barks once the level runs.
                    item.m_available = i < 3;
                    item.m_needCheat = i >= 6;
                    // The frame is the slot's PriceTag; the shop-item test shows it is hidden with
                    // its cheat-only slot.
                    item.m_itemFrame = item.transform.parent.Find("PriceTag").gameObject;
                });
            }
            // Unlike every other entry, m_soldOut is a plain number rather than a dialog.
            shop.m_shopDialogues = new CDralaviaMagicShop.ShopDialogues
            {
                m_welcome = Say(901), m_firstBottleFound = Say(902), m_noBottles = Say(903), m_outOfEmptyBottles = Say(904, true),
                m_noEmptyBottles = Say(905, true), m_selectEmptyBottles = Say(906, true), m_noMoney = Say(907, true), m_notAvailable = Say(908, true),
                m_haveThisPotion = Say(909, true), m_soldOut = 15001,
            };
        });
    }

    /// <summary>
    /// Reads the dialog's current message from the txt_Panel/txt_Message path the dialog box is
    /// built with.
    /// </summary>
    static string Said(CDralaviaShop shop) { return shop.m_dialogue.transform.Find("txt_Panel/txt_Message").GetComponent<Text>().text; }

    static SaveGameData ReadSlot(int slot)
    {
        var data = new SaveGameData();
        // The callback asserts a successful load, so a failed read fails the test instead of
        // returning empty data.
        CSaveDataManager.Instance.ReadDataFromSlot("User", slot, data, (n, i, r, d) => Assert.Equal(LoadDataResult.Success, r));
        return data;
    }

    /// <summary>Steps into the shop area, waits for its panel and opens the shop with Up.</summary>
    static void EnterAndOpen()
    {
        // 40 frames is past the panel's delay; the shop-area test sees it still hidden at 25
        // frames and shown at 35.
        StandInEngine.Step(40);
        StandInEngine.TapKey(KeyCode.UpArrow);
    }

    [Fact]
    public void UpOpensTheMagicShopAndInfoBuysTheSelectedPotionIntoTheEmptyBottleTakingTheCoinsAndSaving()
    {
        CDralaviaMagicShop shop = null;
        LevelContentTests.Level(() =>
        {
            // Fresh save data in slot 0, so that ReadSlot(0) later sees only what the purchase
            // saved.
            Data.SetSaveData(new SaveGameData(), 0);
            // The selected bottle 0 is empty and bottle 1 holds Fire. With 250 coins and a
            // 100-coin Ice potion, the buy leaves 150.
            Bottles(EPotionType.None, EPotionType.Fire);
            Data.FirstBottleDialogueCompleted = true;
            Game.AddPoints(250);
        }, () => shop = MagicShop());
        StandInEngine.Step(40);
        Assert.True(shop.gameObject.activeSelf);

        StandInEngine.TapKey(KeyCode.UpArrow);
        Assert.True(shop.IsOpen());
        // The greeting is the welcome, since the first-bottle dialogue is marked done (compare the
        // no-bottles test).
        Assert.Equal("#901#", Said(shop));
        StandInEngine.TapKey(KeyCode.Return);
        StandInEngine.Step();
        // GetComponentsInChildren skips inactive objects, so Single proves only the selected
        // item's object is active.
        Assert.Equal("Select_0_0", shop.m_itemMenu.GetComponentsInChildren<CDralaviaShopItem>().Single().name);
        Assert.Equal("Spin attack", shop.m_nameTxt.text);
        // Select_0_0 is Fire, which bottle 1 already holds, so it is shown as sold out.
        Assert.Equal("Sold out", shop.m_priceTxt.text);

        // Right moves to Select_1_0, which is Ice.
        StandInEngine.TapKey(KeyCode.RightArrow);
        Assert.Equal("100 Coins", shop.m_priceTxt.text);
        Assert.Equal("#800#", Said(shop));

        LevelContentTests.Press(KeyCode.L);
        Assert.Equal(150, Game.Points);
        // The potion goes into the selected bottle, bottle 0. The bottle HUD updates, Ice is now
        // owned and shows sold out, and the save slot holds the potion and the coins.
        Assert.Equal(EPotionType.Ice, Data.GetPotion(0));
        Assert.Equal(EPotionType.Ice, Gui.PotionUI.PlayerPotions[0]);
        Assert.Equal("Ice", Gui.PotionUI.PotionUI.sprite.name);
        Assert.Equal("Sold out", shop.m_priceTxt.text);
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ui_shop_buy_00"));
        Assert.False(CAudioManager.Instance.IsPlaying("sfx_ui_shop_noCash_00"));
        SaveGameData saved = ReadSlot(0);
        Assert.Equal(EPotionType.Ice, saved.Potions[0]);
        Assert.Equal(150, saved.Coins);
        // The purchase shows the autosave marker and hides the info button; 70 frames later the
        // button returns, so the next buy in other tests waits that long.
        Assert.True(Gui.m_autoSave.activeSelf);
        Assert.False(Gui.m_btnInfo.activeSelf);
        StandInEngine.Step(70);
        Assert.True(Gui.m_btnInfo.activeSelf);

        // E cycles the bottle HUD to the next bottle, which holds Fire.
        StandInEngine.TapKey(KeyCode.E);
        Assert.Equal("Fire", Gui.PotionUI.PotionUI.sprite.name);
        // Backspace closes the shop and its menu and clears the dialog-open input flag.
        StandInEngine.TapKey(KeyCode.Backspace);
        Assert.False(shop.IsOpen() || shop.m_itemMenu.activeSelf);
        Assert.False(InputManager.Instance.m_dialogOpen);
        Assert.Empty(StandInEngine.Errors);
    }

    [Fact]
    public void TheMagicShopRefusesWithoutAnEmptySelectedBottleTheCoinsOrWhenThePotionIsOwnedAndLocksRowsByBarks()
    {
        CDralaviaMagicShop shop = null;
        LevelContentTests.Level(() =>
        {
            // The selected bottle 0 holds Fire and bottles 1 and 2 are empty. One bark is
            // collected, which leaves the Wasp row locked, and the shop-item test shows it opens
            // at two barks.
            Bottles(EPotionType.Fire, EPotionType.None, EPotionType.None);
            Data.FirstBottleDialogueCompleted = true;
            Data.CollectedBarks[0] = true;
            Game.AddPoints(50);
        }, () => shop = MagicShop());
        EnterAndOpen();
        StandInEngine.TapKey(KeyCode.Return);
        StandInEngine.TapKey(KeyCode.RightArrow);

        // Buying into a full selected bottle is refused with 906 and the no-cash sound, though the
        // item still plays its "buy" animation.
        LevelContentTests.Press(KeyCode.L);
        Assert.Equal("#906#", Said(shop));
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ui_shop_noCash_00"));
        Assert.True(shop.m_itemMenu.GetComponentInChildren<CDralaviaShopItem>().GetComponent<Animator>().GetBool("buy"));
        StandInEngine.Step();
        // E selects the empty bottle 1; now 50 coins are short of Ice's 100, giving 907.
        StandInEngine.TapKey(KeyCode.E);
        StandInEngine.TapKey(KeyCode.L);
        Assert.Equal("#907#", Said(shop));

        Game.AddPoints(500);
        // Fire is already held in bottle 0, so Left to Fire and buy gives 909 even with 550 coins.
        StandInEngine.TapKey(KeyCode.LeftArrow);
        StandInEngine.TapKey(KeyCode.L);
        Assert.Equal("#909#", Said(shop));

        // Row 1 is locked: the message is 908, the price text is empty, Slot3's greyed icon shows,
        // and buying takes no coins.
        StandInEngine.TapKey(KeyCode.DownArrow);
        Assert.Equal("Select_0_1", shop.m_itemMenu.GetComponentInChildren<CDralaviaShopItem>().name);
        Assert.Equal("#908#", Said(shop));
        Assert.Equal(string.Empty, shop.m_priceTxt.text);
        Assert.True(shop.m_itemMenu.transform.Find("Slot3/Icon_NA").gameObject.activeSelf);
        StandInEngine.TapKey(KeyCode.L);
        Assert.Equal(550, Game.Points);
        // Down from row 1 wraps to row 0, because the cheat row's slots are hidden without
        // UnlockPotion.
        StandInEngine.TapKey(KeyCode.DownArrow);
        Assert.Equal("Select_0_0", shop.m_itemMenu.GetComponentInChildren<CDralaviaShopItem>().name);
        Assert.False(shop.m_itemMenu.transform.Find("Slot6").gameObject.activeSelf);
        Assert.Equal(new[] { EPotionType.Fire, EPotionType.None, EPotionType.None }, Gui.PotionUI.PlayerPotions.Take(3));
    }

    [Fact]
    public void WithoutBottlesTheMagicShopSaysSoAndWithTheFirstBottleItTellsOnceOfItAndWithAllBottlesFullItIsOutOfBottles()
    {
        CDralaviaMagicShop shop = null;
        // No setup means no bottles, so opening gives 903 instead of the welcome.
        LevelContentTests.Level(null, () => shop = MagicShop());
        EnterAndOpen();
        Assert.Equal("#903#", Said(shop));

        // Reset lets one test start three separate levels.
        StandInEngine.Reset();
        // One empty bottle, with the first-bottle dialogue not yet done. After the welcome, Return
        // shows 902 once and sets the flag, and the next Return reaches the menu.
        LevelContentTests.Level(() => Bottles(EPotionType.None), () => shop = MagicShop());
        EnterAndOpen();
        Assert.Equal("#901#", Said(shop));
        StandInEngine.TapKey(KeyCode.Return);
        Assert.Equal("#902#", Said(shop));
        Assert.True(Data.FirstBottleDialogueCompleted);
        StandInEngine.TapKey(KeyCode.Return);
        StandInEngine.Step();
        Assert.Equal("#800#", Said(shop));

        StandInEngine.Reset();
        LevelContentTests.Level(() =>
        {
            // Four full bottles, with UnlockPotion making the cheat row visible.
            Bottles(EPotionType.Fire, EPotionType.Ice, EPotionType.Water, EPotionType.Comet);
            Data.FirstBottleDialogueCompleted = Data.UnlockPotion = true;
            Game.AddPoints(500);
        }, () => shop = MagicShop());
        EnterAndOpen();
        StandInEngine.TapKey(KeyCode.Return);
        // Up from row 0 wraps to row 2, which is visible here.
        StandInEngine.TapKey(KeyCode.UpArrow);
        Assert.Equal("Select_0_2", shop.m_itemMenu.GetComponentInChildren<CDralaviaShopItem>().name);
        StandInEngine.TapKey(KeyCode.DownArrow);
        // Right lands on Ice, which bottle 1 holds, yet 904 is shown, so with every bottle full
        // that refusal comes before the owned-potion one.
        StandInEngine.TapKey(KeyCode.RightArrow);
        StandInEngine.TapKey(KeyCode.L);
        Assert.Equal("#904#", Said(shop));
    }


    // Tool shop

    /// <summary>The tool shop: the heart and the mana bar under element_Items, their grey and upgrade icons, the ore price text.</summary>
    static CDralaviaToolShop ToolShop()
    {
        // Builds the two upgrade slots under element_Items, with the ore price text, the three
        // mana bar sprites and the tool-shop dialogues.
        return ShopArea<CDralaviaToolShop>(new Vector3(1f, 1f, 0f), (shop, menu) =>
        {
            Transform items = LevelFixture.Child(menu, "element_Items").transform;
            Slot(items, "Heart", "HeartItem", "Heart", item => { item.m_toolWeaponType = CDralaviaShopItem.ToolWeaponType.Heart; item.m_available = true; });
            Slot(items, "Manabar", "ManabarItem", "Manabar", item =>
            {
                item.m_toolWeaponType = CDralaviaShopItem.ToolWeaponType.Manabar;
                // A second price id, for the ore the mana bar also costs.
                item.m_secondPriceID = "ManabarOre";
                item.m_available = true;
            });
            // The ore price text; the tests read "4", then "6", and find it hidden once the bar is
            // maxed.
            shop.m_secPriceValue = LevelFixture.Child(shop.transform, "OrePrice", typeof(Text)).GetComponent<Text>();
            shop.m_manaUpgradeState = new[] { new Sprite { name = "bar1" }, new Sprite { name = "bar2" }, new Sprite { name = "bar3" } };
            // Here m_soldOut is a dialog (911) and the number goes in m_soldOutID.
            shop.m_shopDialogues = new CDralaviaToolShop.ShopDialogues
            {
                m_welcome = Say(901), m_noMoney = Say(907, true), m_noManaOrb = Say(910, true), m_soldOut = Say(911, true), m_soldOutID = 15001,
            };
        });
    }

    /// <summary>
    /// Marks count levels from index 4 as mana sources named "2-1", "2-2" and so on. ManaOre(6)
    /// writes indices 4–9, overlapping index 8 onward that GrindStones names "3-…".
    /// </summary>
    static void ManaOre(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Data.LevelInfos[4 + i].LevelName = "2-" + (i + 1);
            Data.LevelInfos[4 + i].ManaSource = true;
        }
    }

    /// <summary>
    /// The achievements array is indexed by the enum value minus one.
    /// </summary>
    static bool Achieved(CDralaviaAchievementManager.Achievements type) { return Data.Achievements[(int)type - 1]; }

    [Fact]
    public void TheToolShopSellsHeartsUpToFiveAndTheManaBarForCoinsAndOreAtItsStaticDataPrices()
    {
        CDralaviaToolShop shop = null;
        CDralaviaCharacterBehavior player = LevelContentTests.Level(() =>
        {
            Data.SetSaveData(new SaveGameData(), 0);
            // Hearts at 3 and the mana bar at 1. Four ore covers the bar's ore price, and 1000
            // coins pay for 250 + 300 for hearts and 250 for mana, leaving 200.
            Data.HeartUpgrade = 3;
            Data.ManaUpgrade = 1;
            ManaOre(4);
            Game.AddPoints(1000);
        }, () => shop = ToolShop());
        // With MaxHealth 200, heart level 4 gives 180 and level 5 gives 200.
        player.BehaviorParameters.MaxHealth = 200;
        EnterAndOpen();
        Assert.Equal("#901#", Said(shop));
        StandInEngine.TapKey(KeyCode.Return);
        StandInEngine.Step();
        Assert.Equal("250", shop.m_priceTxt.text);

        // 1000 − 250 = 750. Health is raised and refilled to 180, shown by nine active heart
        // sprites, and the level is saved.
        LevelContentTests.Press(KeyCode.L);
        Assert.Equal(750, Game.Points);
        Assert.Equal(4, Data.HeartUpgrade);
        Assert.Equal(180, player.MaxHealthC);
        Assert.Equal(180, player.HealthFox);
        Assert.Equal(9, Gui.HealthUI.HealthSprites.Count(h => h.gameObject.activeSelf));
        Assert.Equal("300", shop.m_priceTxt.text);
        Assert.Equal(4, ReadSlot(0).HeartUpgrade);
        // Waits out the autosave before buying again.
        StandInEngine.Step(70);
        StandInEngine.TapKey(KeyCode.L);
        // Level 5 is the last: the price reads Sold out, the currency text is off and
        // LongLiveTheFox is earned.
        Assert.Equal(5, Data.HeartUpgrade);
        Assert.Equal(200, player.MaxHealthC);
        Assert.Equal("Sold out", shop.m_priceTxt.text);
        Assert.False(shop.m_currencyTxt.enabled);
        Assert.True(Achieved(CDralaviaAchievementManager.Achievements.LongLiveTheFox));

        StandInEngine.Step(70);
        // Right selects the mana bar: 250 coins and 4 ore at level 1.
        StandInEngine.TapKey(KeyCode.RightArrow);
        Assert.Equal("250", shop.m_priceTxt.text);
        Assert.Equal("4", shop.m_secPriceValue.text);
        StandInEngine.TapKey(KeyCode.L);
        // 450 − 250 = 200 coins. Mana is now 250, the season bar widens to 1.8, and the next level
        // costs 350 coins and 6 ore.
        Assert.Equal(2, Data.ManaUpgrade);
        Assert.Equal(200, Game.Points);
        Assert.Equal(250f, ((CDralaviaCharacterBehavior)Game.Player).ManaFox);
        Assert.Equal(1.8f, CDralaviaUpgradeSeasonbar.Instance.GetComponent<RectTransform>().sizeDelta.x);
        Assert.Equal("350", shop.m_priceTxt.text);
        Assert.Equal("6", shop.m_secPriceValue.text);
        Assert.Equal(2, ReadSlot(0).ManaUpgrade);
    }

    [Fact]
    public void TheToolShopRefusesTheManaBarWithoutTheOreOrTheCoinsAndMarksWhatIsMaxedOutAsSoldOut()
    {
        CDralaviaToolShop shop = null;
        CDralaviaCharacterBehavior player = LevelContentTests.Level(() =>
        {
            // Hearts are maxed. Mana level 2 costs 350 coins and 6 ore, and only 300 coins and 4
            // ore are held.
            Data.HeartUpgrade = 5;
            Data.ManaUpgrade = 2;
            ManaOre(4);
            Game.AddPoints(300);
        }, () => shop = ToolShop());
        player.BehaviorParameters.MaxHealth = 200;
        EnterAndOpen();
        StandInEngine.TapKey(KeyCode.Return);
        StandInEngine.Step();
        // The maxed heart shows sold out and greyed from the first display, and trying to buy it
        // gives 911.
        Assert.Equal("Sold out", shop.m_priceTxt.text);
        Assert.True(shop.m_itemMenu.transform.Find("element_Items/Heart/Icon_NA").gameObject.activeSelf);
        StandInEngine.TapKey(KeyCode.L);
        Assert.Equal("#911#", Said(shop));

        StandInEngine.TapKey(KeyCode.RightArrow);
        // Short on both coins and ore, the refusal is 907, so coins are checked first. With 400
        // coins the ore shortfall gives 910.
        StandInEngine.TapKey(KeyCode.L);
        Assert.Equal("#907#", Said(shop));
        Game.AddPoints(100);
        StandInEngine.TapKey(KeyCode.L);
        Assert.Equal("#910#", Said(shop));
        // Six ore lets the buy go through: 400 − 350 = 50. Level 3 earns MaxedOut, turns the
        // season bar image off and hides the ore price.
        ManaOre(6);
        StandInEngine.TapKey(KeyCode.L);
        Assert.Equal(3, Data.ManaUpgrade);
        Assert.Equal(50, Game.Points);
        Assert.True(Achieved(CDralaviaAchievementManager.Achievements.MaxedOut));
        Assert.False(CDralaviaUpgradeSeasonbar.Instance.GetComponent<Image>().enabled);
        Assert.Equal("Sold out", shop.m_priceTxt.text);
        Assert.False(shop.m_secPriceValue.gameObject.activeSelf);
    }


    // Armory

    static Sprite[] Sprites(string name) { return new[] { new Sprite { name = name + "1" }, new Sprite { name = name + "2" }, new Sprite { name = name + "3" } }; }

    /// <summary>The armory: the bayonet and the moves under element_Items, their upgrade icons, the sold-out and grindstone texts.</summary>
    static CDralaviaArmoryShop Armory()
    {
        // Builds the bayonet and move slots under element_Items, the sold-out and grindstone
        // texts, the four sprite sets and the armory dialogues.
        return ShopArea<CDralaviaArmoryShop>(new Vector3(1f, 1f, 0f), (shop, menu) =>
        {
            Transform items = LevelFixture.Child(menu, "element_Items").transform;
            Slot(items, "Bayonet", "BayonetItem", "Bayonet", item =>
            {
                item.m_toolWeaponType = CDralaviaShopItem.ToolWeaponType.Bayonet;
                item.m_secondPriceID = "BayonetGrindstones";
                item.m_available = true;
            });
            // An empty price id, as the move's price does not come from the slot's own key; the
            // shop-item test shows GetArmoryPrice still returns 100.
            Slot(items, "Move", "MoveItem", string.Empty, item =>
            {
                item.m_toolWeaponType = CDralaviaShopItem.ToolWeaponType.Move;
                // One dialog per move, in purchase order: 821, then 822 after the first move is
                // bought.
                item.m_dialog = new[] { Say(821, true)[0], Say(822, true)[0], Say(823, true)[0] };
                item.m_available = true;
            });
            shop.m_soldOutTxt = LevelFixture.Child(shop.transform, "SoldOut", typeof(Text)).GetComponent<Text>();
            shop.m_secPriceValue = LevelFixture.Child(shop.transform, "StonePrice", typeof(Text)).GetComponent<Text>();
            shop.m_bayonetUpgradeState = Sprites("bayonet");
            shop.m_bayonetGreyState = Sprites("bayonetGrey");
            shop.m_attackUpgrades = Sprites("attack");
            shop.m_attackGrey = Sprites("attackGrey");
            shop.m_shopDialogues = new CDralaviaArmoryShop.ShopDialogues
            {
                m_welcome = Say(901), m_noMoney = Say(907, true), m_noGrindStone = Say(912, true), m_soldOut = Say(911, true), m_notAvailable = Say(908, true),
            };
        });
    }

    /// <summary>
    /// Two grindstones per level from index 8: i = 0 and 1 fill level 8, and i = 4 is stone 0 of
    /// level 10. GrindStones(5) names levels 8–10 "3-1" to "3-3".
    /// </summary>
    static void GrindStones(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Data.LevelInfos[8 + i / 2].LevelName = "3-" + (i / 2 + 1);
            Data.LevelInfos[8 + i / 2].GrindStones[i % 2] = true;
        }
    }

    /// <summary>
    /// Whether a named child under element_Items is active, e.g. "Move/Icon_NA".
    /// </summary>
    static bool Shown(CDralaviaShop shop, string icon) { return shop.m_itemMenu.transform.Find("element_Items/" + icon).gameObject.activeSelf; }

    [Fact]
    public void TheArmorySellsAMoveThenABayonetLevelInTurnForCoinsAndGrindstones()
    {
        CDralaviaArmoryShop shop = null;
        LevelContentTests.Level(() =>
        {
            Data.SetSaveData(new SaveGameData(), 0);
            // Four grindstones and 1000 coins: 100 for the first move and 200 coins plus 4 stones
            // for bayonet level 1, leaving 700.
            GrindStones(4);
            Game.AddPoints(1000);
        }, () => shop = Armory());
        EnterAndOpen();
        StandInEngine.TapKey(KeyCode.Return);
        StandInEngine.Step();
        Assert.Equal("Spin attack", shop.m_nameTxt.text);
        Assert.Equal("100", shop.m_priceTxt.text);
        Assert.Equal("#821#", Said(shop));

        LevelContentTests.Press(KeyCode.L);
        // The move is saved and the next one, Stomp attack at 200 with 822, is offered.
        Assert.Equal(1, Data.SpinAttack);
        Assert.Equal(900, Game.Points);
        Assert.Equal("Stomp attack", shop.m_nameTxt.text);
        Assert.Equal("200", shop.m_priceTxt.text);
        Assert.Equal("#822#", Said(shop));
        Assert.Equal(1, ReadSlot(0).SpinAttack);
        // After a move the move slot greys and the bayonet lights. In the cases shown, the bayonet
        // is offered only while moves bought outnumber bayonet levels, and otherwise a move is
        // offered.
        Assert.True(Shown(shop, "Move/Icon_NA") && Shown(shop, "Bayonet/Icon"));
        Assert.Equal("attack2", shop.m_itemMenu.transform.Find("element_Items/Move/Icon").GetComponent<Image>().sprite.name);
        StandInEngine.Step(70);
        // Moves are not available now, so buying one gives 908.
        StandInEngine.TapKey(KeyCode.L);
        Assert.Equal("#908#", Said(shop));
        Assert.Equal(0, Data.StompAttack);

        StandInEngine.TapKey(KeyCode.RightArrow);
        Assert.Equal("200", shop.m_priceTxt.text);
        Assert.Equal("4", shop.m_secPriceValue.text);
        // The grindstones are counted as spent. The next level costs 300 coins and 8 stones,
        // damage is 15, and the move slot lights again.
        StandInEngine.TapKey(KeyCode.L);
        Assert.Equal(1, Data.BayonetUpgrade);
        Assert.Equal(700, Game.Points);
        Assert.Equal(4, Data.SpentGrindStones);
        Assert.Equal("300", shop.m_priceTxt.text);
        Assert.Equal("8", shop.m_secPriceValue.text);
        Assert.Equal(15, Game.BayonetDamage);
        Assert.True(Shown(shop, "Move/Icon") && Shown(shop, "Bayonet/Icon_NA"));
    }

    [Fact]
    public void TheArmoryShowsWhatIsSoldOutFromTheFirstDisplayRefusesWithoutGrindstonesAndTheLastUpgradesEarnTheirAchievements()
    {
        CDralaviaArmoryShop shop = null;
        LevelContentTests.Level(() =>
        {
            // Two moves with bayonet level 2 make the third move the one on offer. Eight stones
            // are short of the 12 that bayonet level 3 needs.
            Data.ManaUpgrade = 3;
            Data.SpinAttack = Data.StompAttack = 1;
            Data.BayonetUpgrade = 2;
            GrindStones(8);
            Game.AddPoints(1000);
        }, () => shop = Armory());
        StandInEngine.Step(40);
        // The move icon is already right before the shop opens.
        Assert.True(Shown(shop, "Move/Icon") && !Shown(shop, "Move/Icon_NA"));

        StandInEngine.TapKey(KeyCode.UpArrow);
        StandInEngine.TapKey(KeyCode.Return);
        StandInEngine.Step();
        Assert.Equal("Round slash", shop.m_nameTxt.text);
        // Right selects the bayonet. With moves and bayonet levels equal, it is not on offer, so
        // buying gives 908 rather than the grindstone refusal.
        StandInEngine.TapKey(KeyCode.RightArrow);
        Assert.Equal("12", shop.m_secPriceValue.text);
        StandInEngine.TapKey(KeyCode.L);
        Assert.Equal("#908#", Said(shop));
        // Right wraps back to the move, and buying Round slash earns SmoothMoves. The sold-out
        // text replaces the price.
        StandInEngine.TapKey(KeyCode.RightArrow);
        StandInEngine.TapKey(KeyCode.L);
        Assert.Equal(1, Data.RoundSlashAttack);
        Assert.True(Achieved(CDralaviaAchievementManager.Achievements.SmoothMoves));
        Assert.Equal("Sold out", shop.m_soldOutTxt.text);
        Assert.True(shop.m_soldOutTxt.enabled && !shop.m_priceTxt.enabled);
        Assert.True(Shown(shop, "Move/Icon_NA"));

        // Now the bayonet is on offer, but 8 stones are short of 12, so buying gives 912.
        StandInEngine.Step(70);
        StandInEngine.TapKey(KeyCode.RightArrow);
        StandInEngine.TapKey(KeyCode.L);
        Assert.Equal("#912#", Said(shop));
        // Twelve stones on levels 8–13 are enough. Level 3 earns SharpThinking and greys the slot,
        // and a further buy gives 911.
        GrindStones(12);
        StandInEngine.TapKey(KeyCode.L);
        Assert.Equal(3, Data.BayonetUpgrade);
        Assert.True(Achieved(CDralaviaAchievementManager.Achievements.SharpThinking));
        Assert.True(Shown(shop, "Bayonet/Icon_NA"));
        StandInEngine.Step(70);
        StandInEngine.TapKey(KeyCode.L);
        Assert.Equal("#911#", Said(shop));
        // Two purchases here, costing 300 and 400 coins.
        Assert.Equal(1000 - 300 - 400, Game.Points);
    }


    // Shop area, items, collection panel, season bar

    [Fact]
    public void TheShopAreaGreetsThePlayerShowsThePanelAfterItsDelayKeepsItsTitleOffWhilePausedAndClosesTheShopOnLeaving()
    {
        CDralaviaMagicShop shop = null;
        // One empty bottle, so the shop has a bottle to talk about.
        CDralaviaCharacterBehavior player = LevelContentTests.Level(() => Bottles(EPotionType.None), () => shop = MagicShop());
        CDralaviaShopLoader loader = UnityEngine.Object.FindObjectOfType<CDralaviaShopLoader>();
        Animator keeper = loader.GetComponentInChildren<Animator>();
        // Right after the level starts, the keeper is already greeting the player, while the arrow
        // and panel are still hidden.
        Assert.True(keeper.GetBool("start") && !keeper.GetBool("end"));
        Assert.False(loader.m_ArrowObj.activeSelf || shop.gameObject.activeSelf);
        // Still hidden at 25 frames and shown by 35, when the loader also holds the shop.
        StandInEngine.Step(25);
        Assert.False(shop.gameObject.activeSelf);
        StandInEngine.Step(10);
        Assert.True(loader.m_ArrowObj.activeSelf && shop.gameObject.activeSelf);
        Assert.Same(shop, loader.m_shop);

        // Pausing hides the panel title and unpausing shows it again.
        StandInEngine.TapKey(KeyCode.Escape);
        Assert.True(GameManager.Instance.Paused);
        Assert.False(shop.transform.Find("txt_Title").gameObject.activeSelf);
        StandInEngine.TapKey(KeyCode.Escape);
        Assert.True(shop.transform.Find("txt_Title").gameObject.activeSelf);

        StandInEngine.TapKey(KeyCode.UpArrow);
        Assert.True(shop.IsOpen());
        Assert.True(InputManager.Instance.m_dialogOpen);
        // Leaving the 3x2 area makes the keeper say goodbye within two frames. It also hides the
        // arrow and panel, closes the shop and its dialog, and clears the input flag.
        player.transform.position = new Vector3(-10f, 1f, 0f);
        StandInEngine.Step(2);
        Assert.True(keeper.GetBool("end") && !keeper.GetBool("start"));
        Assert.False(loader.m_ArrowObj.activeSelf || shop.gameObject.activeSelf || shop.IsOpen());
        Assert.False(InputManager.Instance.m_dialogOpen);
        Assert.True(shop.m_dialogue.IsDialogClose());
    }

    [Fact]
    public void ShopItemsOpenWithTheBarksTheirPotionsNeedHideCheatOnlyPotionsAndPriceFromStaticDataWithMaximaAndMissingKeys()
    {
        CDralaviaShopItem wasp = null, spider = null, cheat = null, broken = null, heart = null, mana = null, move = null, bayonet = null;
        // Two barks, hearts maxed at 5 and mana at 2.
        LevelContentTests.Level(() => { Data.CollectedBarks[0] = Data.CollectedBarks[1] = true; Data.HeartUpgrade = 5; Data.ManaUpgrade = 2; }, () =>
        {
            // A bare parent with no shop, so the items are checked on their own.
            Transform menu = LevelFixture.Build("Menu", Vector3.zero, go => { }).transform;
            wasp = Slot(menu, "A", "Wasp", "PotionThunder", i => i.m_requirementType = CDralaviaShopItem.RequirementType.Wasp);
            spider = Slot(menu, "B", "Spider", "PotionSpirit", i => i.m_requirementType = CDralaviaShopItem.RequirementType.Spider);
            // Spider plus needCheat: without UnlockPotion, the whole slot and its frame are
            // hidden.
            cheat = Slot(menu, "C", "Cheat", "PotionTendril", i => { i.m_requirementType = CDralaviaShopItem.RequirementType.Spider; i.m_needCheat = true; i.m_itemFrame = i.transform.parent.Find("PriceTag").gameObject; });
            // A price id with no static-data entry.
            broken = Slot(menu, "D", "Broken", "PotionNoSuch");
            heart = Slot(menu, "E", "Heart", "Heart");
            mana = Slot(menu, "F", "Mana", "Manabar");
            move = Slot(menu, "G", "Move", string.Empty);
            bayonet = Slot(menu, "H", "Bayonet", "Bayonet");
        });
        // Two barks open the Wasp item; the Spider item needs a third.
        Assert.True(wasp.m_available);
        Assert.False(spider.m_available);
        Assert.False(cheat.transform.parent.gameObject.activeSelf || cheat.m_itemFrame.activeSelf);
        // Refresh sets Icon versus Icon_NA from availability; collecting bark 2 and refreshing
        // makes the Spider item available.
        wasp.Refresh();
        spider.Refresh();
        Assert.True(wasp.transform.parent.Find("Icon").gameObject.activeSelf && !wasp.transform.parent.Find("Icon_NA").gameObject.activeSelf);
        Assert.True(spider.transform.parent.Find("Icon_NA").gameObject.activeSelf);
        Data.CollectedBarks[2] = true;
        spider.Refresh();
        Assert.True(spider.m_available && spider.transform.parent.Find("Icon").gameObject.activeSelf);

        Assert.Equal(150, wasp.GetPotionPrice());
        // A missing key prices at 0 and logs an error naming the price id.
        Assert.Equal(0, broken.GetPotionPrice());
        Assert.Contains(StandInEngine.Errors, e => e.Contains("m_priceID: PotionNoSuch"));
        // A maxed heart prices at 0. Mana at level 2 gives the 350 coins the tool shop shows.
        Assert.Equal(0, heart.GetToolPrice(true));
        Assert.Equal(350, mana.GetToolPrice(false));
        Assert.Equal(100, move.GetArmoryPrice(false));
        Data.SpinAttack = Data.StompAttack = Data.RoundSlashAttack = 1;
        // Once all three moves are owned the price is 0 and the item is marked sold out.
        Assert.Equal(0, move.GetArmoryPrice(false));
        Assert.True(move.m_soldOut);
        Data.BayonetUpgrade = 1;
        // Bayonet level 1 gives the 300 the armory shows after its first level.
        Assert.Equal(300, bayonet.GetArmoryPrice(true));
        Assert.Equal("Spin attack", heart.GetName());
        Assert.Equal("#800#", heart.GetMessage());
    }

    [Fact]
    public void TheCollectionPanelCountsSeedsOreAndGrindstonesAndUnlocksTheBarksMovesAndBayonetLevelsOwned()
    {
        LevelContentTests.Level(() =>
        {
            // Seeds 0 and 3 on level 0 give 2 of 40. ManaOre(3) and GrindStones(5) give 3 of 6 and
            // 5 of 12.
            Data.LevelInfos[0].LevelName = "1-2";
            Data.LevelInfos[0].CollectedSeeds[0] = Data.LevelInfos[0].CollectedSeeds[3] = true;
            ManaOre(3);
            GrindStones(5);
            Data.CollectedBarks[1] = true;
            Data.StompAttack = 1;
            Data.BayonetUpgrade = 2;
        }, null);
        // Builds a group of count rows, each with a Count text at child 0 and Frame/Lock at child
        // 1, so a lock is reached by GetChild(1).GetChild(0).
        Func<Transform, string, int, Transform> rows = (parent, name, count) =>
        {
            Transform group = LevelFixture.Child(parent, name).transform;
            for (int i = 0; i < count; i++)
            {
                Transform row = LevelFixture.Child(group, name + i).transform;
                LevelFixture.Child(row, "Count", typeof(Text));
                LevelFixture.Child(LevelFixture.Child(row, "Frame").transform, "Lock");
            }
            return group;
        };
        CDralaviaInventory panel = null;
        LevelFixture.Build("Inventory", Vector3.zero, go =>
        {
            panel = go.AddComponent<CDralaviaInventory>();
            panel.m_currency = rows(go.transform, "Currency", 3);
            Transform barks = rows(go.transform, "Barks", 4);
            panel.m_barks = Enumerable.Range(0, 4).Select(i => barks.GetChild(i)).ToArray();
            panel.m_moves = rows(go.transform, "Moves", 3);
            panel.m_bayonet = rows(go.transform, "Bayonet", 3);
        });
        // True when row i of the group still shows its lock.
        Func<Transform, int, bool> locked = (group, i) => group.GetChild(i).GetChild(1).GetChild(0).gameObject.activeSelf;
        Assert.Equal(new[] { "2/40", "3/6", "5/12" }, Enumerable.Range(0, 3).Select(i => panel.m_currency.GetChild(i).GetComponentInChildren<Text>().text));
        // Only bark 1 is collected, so only its lock is off.
        Assert.Equal(new[] { true, false, true, true }, panel.m_barks.Select(b => b.GetChild(1).GetChild(0).gameObject.activeSelf));
        // Only Stomp (index 1) is owned; bayonet level 2 unlocks the first two bayonet rows.
        Assert.Equal(new[] { true, false, true }, Enumerable.Range(0, 3).Select(i => locked(panel.m_moves, i)));
        Assert.Equal(new[] { false, false, true }, Enumerable.Range(0, 3).Select(i => locked(panel.m_bayonet, i)));

        // Changed while hidden: re-enabling the panel shows bayonet row 2 unlocked and one more
        // seed counted.
        panel.gameObject.SetActive(false);
        Data.BayonetUpgrade = 3;
        Game.CollectSeed(5);
        panel.gameObject.SetActive(true);
        Assert.False(locked(panel.m_bayonet, 2));
        Assert.Equal("3/40", panel.m_currency.GetChild(0).GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void TheSeasonBarFitsTheManaUpgradeAndForTheBonusLevelsGrowsToTheFullBar()
    {
        // At mana level 1 the bar is 1.4 by 0.25, with its x at 0.7.
        LevelContentTests.Level(() => Data.ManaUpgrade = 1, null);
        CDralaviaUpgradeSeasonbar bar = CDralaviaUpgradeSeasonbar.Instance;
        RectTransform rect = bar.GetComponent<RectTransform>();
        Assert.Equal(new Vector2(1.4f, 0.25f), rect.sizeDelta);
        Assert.Equal(0.7f, rect.localPosition.x);

        // The bonus animation grows the bar over frames. After 10 frames it is between 1.5 and
        // 2.3, and after 70 it reaches 2.344 wide at x 1.1874.
        bar.StartCoroutine(bar.SetNoManaBarWithAnimation());
        StandInEngine.Step(10);
        Assert.InRange(rect.sizeDelta.x, 1.5f, 2.3f);
        StandInEngine.Step(60);
        Assert.Equal(2.344f, rect.sizeDelta.x);
        Assert.Equal(1.1874f, rect.localPosition.x);
        // After the animation, SetUpgradeBar at level 3 keeps the image on at full width, unlike
        // the shop purchase of level 3, which turned it off.
        Data.ManaUpgrade = 3;
        bar.SetUpgradeBar();
        Assert.True(bar.GetComponent<Image>().enabled);
        Assert.Equal(2.344f, rect.sizeDelta.x);
    }

}
