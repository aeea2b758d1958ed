/*
 * Runs xUnit facts that build small levels with StandInEngine and LevelFixture, drive them with
 * key presses, frames and direct calls, and then check the player, the HUD, the game data and the
 * save slot. The facts cover checkpoints, chests, pickups, coins, dialogs, tutorial signs, NPCs,
 * the bark and the end plank. Level is the common entry point: it boots, runs the caller's setup
 * before any scene exists, loads one scene with the ground, the player, a start checkpoint, the
 * season manager and the caller's objects, and then steps one frame. Builder helpers such as
 * BubbleCheckpoint, Chest, Placed, DialogBox and Treeling fill that scene, and Press, Touch, Heard
 * and DieAndRespawn advance it. Game, Data, Gui and the audio and input managers are reached as
 * singletons, so a fact that calls Level a second time resets StandInEngine first. Many facts end
 * by killing the player and checking that the respawn restores what the last checkpoint captured.
 */
using System;
using System.Linq;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>What a level holds beside the player and the enemies.</summary>
public class LevelContentTests : GameTest
{
    /// <summary>
    /// The GUI manager singleton, read on each access; the facts check its confirm, abort and info
    /// buttons, info box, white flash and auto-save icon directly on it.
    /// </summary>
    static CDralaviaGUIManager Gui { get { return CDralaviaGUIManager.GetInstance(); } }
    /// <summary>
    /// The game data singleton holding story progress, level infos, barks, treelings and
    /// achievement flags; facts write to it inside beforeLoad so the scene's components see those
    /// values when they start.
    /// </summary>
    static CDralaviaGameDataManager Data { get { return CDralaviaGameDataManager.Instance; } }
    /// <summary>
    /// The game manager singleton holding points, the current world map point and the flags for
    /// opening a level and going to the map.
    /// </summary>
    static CDralaviaGameManager Game { get { return CDralaviaGameManager.GetInstance(); } }

    /// <summary>
    /// LevelFixture.Level with more in its scene: boot, beforeLoad, the HUD, then the level manager,
    /// ground from x -20 to 20, the player at x 0, the start checkpoint and the season manager, then
    /// what inScene builds; one frame runs the Starts.
    /// </summary>
    public static CDralaviaCharacterBehavior Level(Action beforeLoad, Action inScene, CDralaviaSeasonManager.Season season = CDralaviaSeasonManager.Season.A)
    {
        // Boot runs first so the singletons that beforeLoad writes to already exist.
        LevelFixture.Boot();
        // Runs before the HUD and the scene are built, so whatever is written here (story
        // progress, map point, save data) is what each component reads in Start.
        if (beforeLoad != null) beforeLoad();
        // The HUD is created and gets one frame before the level scene loads, so the scene's
        // components find it already started.
        LevelFixture.Hud();
        StandInEngine.Step();
        CDralaviaCharacterBehavior player = null;
        // Everything built inside this lambda lands in the loaded scene; player is only assigned
        // in here, which is why it is declared null above.
        LevelFixture.LoadScene(() =>
        {
            LevelFixture.LevelManager();
            // A strip 40 wide and 1 high centred at y -0.5 spans x -20 to 20 with its top at y 0,
            // so the player placed at y 1 drops a short way onto it.
            LevelFixture.Ground(new Vector3(0f, -0.5f, 0f), new Vector2(40f, 1f));
            // A second strip of the same size and place on the PlatformsB layer.
            LevelFixture.Ground(new Vector3(0f, -0.5f, 0f), new Vector2(40f, 1f), LevelFixture.PlatformsB);
            player = LevelFixture.Player(new Vector3(0f, 1f, 0f));
            // The order 0 start checkpoint at the player's spot; DieAndRespawn returns the player
            // here unless a checkpoint with a higher order was activated.
            LevelFixture.CheckPoint<CDralaviaCheckPoint>("Start", new Vector3(0f, 1f, 0f), 0);
            // The season defaults to A; the fifth-season fact passes FifthSeason here so coin
            // values are already set when the coins start.
            LevelFixture.Seasons(season);
            // The caller's objects come last, after the level manager and the season manager exist
            // in the scene.
            if (inScene != null) inScene();
        });
        // This frame runs Start on everything in the new scene, so the returned player is already
        // set up.
        StandInEngine.Step();
        return player;
    }

    /// <summary>Presses the key for one frame; it is released for the next.</summary>
    public static void Press(KeyCode key)
    {
        // The key is down for exactly one stepped frame and released after it, so code polling
        // that frame sees the press once and the key is up on the next frame.
        StandInEngine.PressKey(key);
        StandInEngine.Step();
        StandInEngine.ReleaseKey(key);
    }

    /// <summary>Runs frames until the sound starts, at most the given number.</summary>
    public static bool Heard(string sound, int frames)
    {
        // Each pass steps before it checks, so even a sound that is already playing costs one
        // frame; frames of zero or less returns false without stepping.
        for (int i = 0; i < frames; i++)
        {
            StandInEngine.Step();
            // Returns on the first frame the sound plays, so a fact can read Time.time right
            // afterwards to learn when it started.
            if (CAudioManager.Instance.IsPlaying(sound)) return true;
        }
        return false;
    }

    /// <summary>Kills the player and runs the frames to its respawn.</summary>
    static void DieAndRespawn(CDralaviaCharacterBehavior player)
    {
        // 1000 damage from a fresh object named Enemy is far above any health the facts set, so
        // one hit kills the player.
        player.TakeDamage(1000, new GameObject("Enemy"), DamageType.Normal);
        // 125 frames cover the death and the respawn; the facts read position, points and object
        // state right after this.
        StandInEngine.Step(125);
    }

    // Shootable checkpoint

    static CDralaviaCheckPointShooter BubbleCheckpoint(Vector3 position, int order)
    {
        // Built as a CDralaviaCheckPointShooter at the given order; the facts activate it through
        // TakeDamage, not by the player walking into it.
        CDralaviaCheckPointShooter checkpoint = LevelFixture.CheckPoint<CDralaviaCheckPointShooter>("Bubble", position, order);
        // On the Enemies layer, so the player's arrows and melee strike it the way they strike an
        // enemy.
        checkpoint.gameObject.layer = LevelFixture.Enemies;
        // A solid 1 by 2 box for shots to hit.
        checkpoint.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
        // Both animators are read later: Activate on the checkpoint's own animator and Burst on
        // the child bubble's.
        checkpoint.CheckpointAnimator = checkpoint.gameObject.AddComponent<Animator>();
        checkpoint.BubbleAnimator = LevelFixture.Child(checkpoint.transform, "Bubble", typeof(Animator)).GetComponent<Animator>();
        return checkpoint;
    }

    [Fact]
    public void AnArrowActivatesTheBubbleCheckpointOnceWithItsAnimationsAndSoundAndARespawnComesBackThere()
    {
        CDralaviaCheckPointShooter checkpoint = null;
        // The checkpoint sits 4 units right of the player at x 0, in the line of fire of an arrow
        // shot from the start.
        CDralaviaCharacterBehavior player = Level(null, () => checkpoint = BubbleCheckpoint(new Vector3(4f, 1f, 0f), 1));
        StandInEngine.Step();
        // 30 points at the moment of activation, which is the total the respawn should bring back.
        Game.AddPoints(30);

        // K shoots an arrow; the loop gives it up to 20 frames to reach x 4 and stops once the
        // checkpoint reports activated.
        StandInEngine.TapKey(KeyCode.K);
        for (int i = 0; i < 20 && !checkpoint.Activated; i++) StandInEngine.Step();
        Assert.True(checkpoint.Activated);
        Assert.True(checkpoint.CheckpointAnimator.GetBool("Activate"));
        Assert.True(checkpoint.BubbleAnimator.GetBool("Burst"));
        // The bubble is set to destroy itself when its animation ends, through CAutoDestruct in
        // animation mode.
        Assert.Equal(CAutoDestruct.EDestructType.EDDT_Animation, checkpoint.BubbleAnimator.GetComponent<CAutoDestruct>().DestructType);
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ui_checkpoint_00"));

        // 20 more points bring the total to 50; after the respawn the player stands at the bubble
        // at x 4 and the total is back to the 30 held at activation.
        Game.AddPoints(20);
        DieAndRespawn(player);
        Assert.Equal(new Vector3(4f, 1f, 0f), player.transform.position);
        Assert.Equal(30, Game.Points);
        // The whole run must have logged no errors.
        Assert.Empty(StandInEngine.Errors);
    }

    [Fact]
    public void OnlyAPlayerProjectileActivatesTheBubbleCheckpointAndOnlyTheFirstTime()
    {
        CDralaviaCheckPointShooter checkpoint = null;
        // At x 1.5 the checkpoint is close enough for the player's melee swing from x 0.
        CDralaviaCharacterBehavior player = Level(null, () => checkpoint = BubbleCheckpoint(new Vector3(1.5f, 1f, 0f), 1));
        StandInEngine.Step();

        // Return swings a melee hit at the checkpoint; neither that nor a damage source on the
        // default layer activates it.
        StandInEngine.TapKey(KeyCode.Return);
        checkpoint.TakeDamage(10, new GameObject("EnemyShot"), DamageType.Normal);
        Assert.False(checkpoint.Activated);

        // An object on the PlayerProjectiles layer is what the checkpoint accepts as a player
        // shot.
        var shot = new GameObject("Arrow") { layer = LevelFixture.PlayerProjectiles };
        checkpoint.TakeDamage(10, shot, DamageType.Normal);
        Assert.True(checkpoint.Activated);
        // The points come after activation, so the checkpoint captured 0, and the respawn drops
        // the 40 back to 0.
        Game.AddPoints(40);
        // The Burst trigger is cleared before a second hit from the same shot, which shows that
        // the second hit does not set it again.
        checkpoint.BubbleAnimator.ResetTrigger("Burst");
        checkpoint.TakeDamage(10, shot, DamageType.Normal);
        Assert.False(checkpoint.BubbleAnimator.GetBool("Burst"));
        DieAndRespawn(player);
        Assert.Equal(0, Game.Points);
    }

    // Checkpoint purchase

    /// <summary>
    /// Map point 1-1 as the loading step leaves it: the HUD logic runs beside the level, so that a
    /// popup logic's scene loads next to them.
    /// </summary>
    public static CDralaviaCharacterBehavior LevelWithHudLogic(Action inScene, string point = "1-1", Action beforeLoad = null)
    {
        return Level(() =>
        {
            // The map point chooses the level's price table and level info; it is set before the
            // HUD logic starts.
            Game.m_currentWorldMapPoint = point;
            // The caller's own setup runs once the map point is set and before the HUD logic is
            // added.
            if (beforeLoad != null) beforeLoad();
            // Adds the HUD loader logic through the logic manager, so a popup logic such as the
            // checkpoint dialog can load its scene next to it.
            CLogicManager.Instance.AddLogic<CDralaviaHUDLoader>(new HUDLogicParams());
            // Two frames let the HUD logic start before Level builds the HUD and the scene.
            StandInEngine.Step(2);
        }, inScene);
    }

    /// <summary>The text panel a dialog finds in Start: txt_Panel with txt_Message and txt_Title.</summary>
    public static void DialogPanel(Transform dialog)
    {
        // The dialog looks these up by the paths txt_Panel/txt_Message and txt_Panel/txt_Title,
        // which Shown and Title also use, so the names must stay as they are.
        Transform panel = LevelFixture.Child(dialog, "txt_Panel").transform;
        LevelFixture.Child(panel, "txt_Message", typeof(Text));
        LevelFixture.Child(panel, "txt_Title", typeof(Text));
    }

    public static CDralaviaDialog.DialogInfo Line(int message, bool confirm = true, bool abort = false, bool info = false, bool skip = false)
    {
        // Builds one dialog line with title id 6, abort text id 20 and info text id 22; only the
        // message id and the button flags change between facts, and the dialog fact expects this
        // title to read Coins.
        return new CDralaviaDialog.DialogInfo { messageID = message, titleID = 6, showBtnConfirm = confirm, showBtnAbort = abort, BtnAbortID = 20, showBtnInfo = info, BtnInfoID = 22, showBtnSkip = skip };
    }

    /// <summary>
    /// What the "DialogCheckpoint" scene holds when it loads: its canvas root with the
    /// "DialogueCheckPoint" dialog (the cost text, then the text panel) asking one question with Info and Abort.
    /// </summary>
    void CheckpointDialogScene()
    {
        // Holds registers a builder for the DialogCheckpoint scene that runs when a logic loads
        // that scene, not now, so facts call this before the level is built.
        Holds("DialogCheckpoint", () =>
        {
            var canvas = new GameObject("Canvas", typeof(Canvas));
            // Built under the canvas, so the dialog is part of the loaded screen.
            LevelFixture.Build("DialogueCheckPoint", Vector3.zero, go =>
            {
                LevelFixture.Child(go.transform, "Cost", typeof(Text));
                DialogPanel(go.transform);
                // One line without confirm but with abort and info; in the purchase fact the info
                // button is the one that buys.
                go.AddComponent<CDralaviaCheckpointDialog>().m_Dialogs = new[] { Line(0, false, true, true) };
            }, canvas.transform);
            // CUGuiScreen goes on the canvas after the dialog has been placed under it.
            canvas.AddComponent<CUGuiScreen>();
        });
    }

    static CDralaviaCheckPoint ShopCheckpoint(Vector3 position, int order)
    {
        CDralaviaCheckPoint checkpoint = null;
        // A checkpoint bought through a dialog: the 2 by 2 trigger lets the player stand in it,
        // ArrowCheckpoint is the prompt expected while it is unbought, and
        // CDralaviaOpenDialogCheckpoint opens the dialog on Up.
        LevelFixture.Build("Shop", position, go =>
        {
            checkpoint = go.AddComponent<CDralaviaCheckPoint>();
            // Order 1 ranks it above the start checkpoint's 0, so a respawn after buying comes
            // back here.
            checkpoint.OrderId = order;
            checkpoint.CheckpointAnimator = go.AddComponent<Animator>();
            var trigger = go.AddComponent<BoxCollider2D>();
            trigger.isTrigger = true;
            trigger.size = new Vector2(2f, 2f);
            LevelFixture.Child(go.transform, "ArrowCheckpoint");
            go.AddComponent<CDralaviaOpenDialogCheckpoint>();
        });
        return checkpoint;
    }

    static CDralaviaCheckpointDialog OpenCheckpointDialog()
    {
        // Up inside the trigger starts the dialog logic; two frames let its scene load and the
        // dialog start, and FindObjectOfType returns null if it never loaded.
        StandInEngine.TapKey(KeyCode.UpArrow);
        StandInEngine.Step(2);
        return UnityEngine.Object.FindObjectOfType<CDralaviaCheckpointDialog>();
    }

    /// <summary>
    /// Reads the message text under txt_Panel/txt_Message; a dialog without the children that
    /// DialogPanel builds makes Find return null and this call throw.
    /// </summary>
    static string Shown(CDralaviaDialog dialog) { return dialog.transform.Find("txt_Panel/txt_Message").GetComponent<Text>().text; }

    [Fact]
    public void UpAtTheCheckpointOffersItForItsLevelPriceAndInfoBuysItCapturingTheLevelState()
    {
        CheckpointDialogScene();
        CDralaviaCheckPoint checkpoint = null;
        // At x 0.5 the 2 by 2 trigger reaches from x -0.5 to 1.5, so the player at x 0 is already
        // inside and Up works without walking.
        CDralaviaCharacterBehavior player = LevelWithHudLogic(() => checkpoint = ShopCheckpoint(new Vector3(0.5f, 1f, 0f), 1));
        // 25 coins, of which the 1-1 price takes 20.
        Game.AddPoints(25);
        StandInEngine.Step();
        GameObject arrow = checkpoint.transform.Find("ArrowCheckpoint").gameObject;
        Assert.True(arrow.activeSelf);

        CDralaviaCheckpointDialog dialog = OpenCheckpointDialog();
        Assert.NotNull(CDralaviaCheckpointDialogLogic.Instance);
        // The 1-1 price is 20; the Cost text holds the same number but stays hidden.
        Assert.Matches(@"^Activate this checkpoint for 20 coins\? \(\d+\)$", Shown(dialog));
        Assert.Equal("20", dialog.transform.Find("Cost").GetComponent<Text>().text);
        Assert.False(dialog.transform.Find("Cost").gameObject.activeSelf);
        Assert.True(checkpoint.CheckpointAnimator.GetBool("Talk"));
        Assert.True(Gui.m_btnInfo.activeSelf && Gui.m_btnAbort.activeSelf);
        Assert.True(InputManager.Instance.m_dialogOpen);

        // L presses the info button, which buys the checkpoint here: 25 - 20 leaves 5.
        Press(KeyCode.L);
        Assert.True(checkpoint.Activated);
        Assert.Equal(5, Game.Points);
        Assert.True(checkpoint.CheckpointAnimator.GetBool("Activate"));
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ui_checkpoint_00"));
        Assert.True(CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.A));

        // Backspace closes the dialog, and 15 frames let its logic unload and release the input.
        StandInEngine.TapKey(KeyCode.Backspace);
        StandInEngine.Step(15);
        Assert.Null(CDralaviaCheckpointDialogLogic.Instance);
        Assert.False(dialog != null && dialog.transform.Find("txt_Panel").gameObject.activeSelf);
        Assert.False(checkpoint.CheckpointAnimator.GetBool("Talk"));
        Assert.False(InputManager.Instance.m_dialogOpen);
        // The arrow prompt is expected gone once the checkpoint is bought.
        Assert.False(arrow.activeSelf);

        // Adding 40 makes 45, but the respawn keeps only the 5 captured at purchase and puts the
        // player back at x 0.5.
        Game.AddPoints(40);
        DieAndRespawn(player);
        Assert.Equal(5, Game.Points);
        Assert.Equal(new Vector3(0.5f, 1f, 0f), player.transform.position);
        Assert.Empty(StandInEngine.Errors);
    }


    [Fact]
    public void ALevelWithoutAPriceTableChargesTheDefaultWithAnErrorAndTooFewCoinsRefuseTheCheckpoint()
    {
        CheckpointDialogScene();
        CDralaviaCheckPoint checkpoint = null;
        LevelWithHudLogic(() => checkpoint = ShopCheckpoint(new Vector3(0.5f, 1f, 0f), 1));
        // The map point switches to 0-3 after the level has loaded and before the dialog opens, so
        // the dialog looks up a point with no price table.
        Game.m_currentWorldMapPoint = "0-3";
        Game.AddPoints(5);
        StandInEngine.Step();

        CDralaviaCheckpointDialog dialog = OpenCheckpointDialog();
        // With no table the price falls back to 10, and an error naming the default value is
        // logged.
        Assert.Matches("for 10 coins", Shown(dialog));
        Assert.Contains(StandInEngine.Errors, e => e.Contains("Checkpoint Dialog Cost: default xml value"));

        // 5 coins are fewer than 10, so the purchase is refused with the no-cash sound, no points
        // move and Activate stays off.
        StandInEngine.PressKey(KeyCode.L);
        StandInEngine.Step();
        Assert.False(checkpoint.Activated);
        Assert.Equal(5, Game.Points);
        Assert.True(CAudioManager.Instance.IsPlaying("FX_UI_shop_noCash_00"));
        Assert.False(checkpoint.CheckpointAnimator.GetBool("Activate"));
    }


    // Treasure chest

    /// <summary>
    /// A coin as the level holds it or the level manager drops it: a body with its circle (the
    /// solid part once it lies) and a trigger box to be picked up, and its sprite; in a bubble, the
    /// bubble is child 0, the body kinematic and the circle a trigger.
    /// </summary>
    public static CDralaviaCoin Coin(string name, Vector3 position, bool prefab = true, bool inBubble = false)
    {
        // With prefab true the coin is made as a template through LevelFixture.Prefab, as the
        // level manager's drop slots need; otherwise it is built in the scene.
        GameObject go = prefab ? LevelFixture.Prefab(name) : LevelFixture.Build(name, position, g => { });
        // The position is set again here because Prefab is given none.
        go.transform.position = position;
        if (inBubble) LevelFixture.Child(go.transform, "Bubble", typeof(SpriteRenderer));
        // A loose coin gets a dynamic body with gravityScale 0 and a solid circle; a coin in a
        // bubble gets a kinematic body with gravityScale 1 and a trigger circle, and the bubble
        // fact expects popping to turn it dynamic with a solid circle.
        go.AddComponent<Rigidbody2D>().bodyType = inBubble ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        go.GetComponent<Rigidbody2D>().gravityScale = inBubble ? 1f : 0f;
        go.AddComponent<CircleCollider2D>().radius = 0.3f;
        go.GetComponent<CircleCollider2D>().isTrigger = inBubble;
        // A 0.6 square trigger, separate from the circle, is what the player touches to collect
        // the coin.
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        go.GetComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
        go.AddComponent<SpriteRenderer>();
        CDralaviaCoin coin = go.AddComponent<CDralaviaCoin>();
        // m_inBubble has to agree with the bubble object at child index 0, which the coin bubble
        // fact reads.
        coin.m_inBubble = inBubble;
        return coin;
    }

    static void CoinDrops()
    {
        // The level manager spawns chest coins from these three templates; the gold chest fact
        // adds up their values as they lie.
        LevelManager.Instance.m_coinPrefabsGold = Coin("CoinGold", Vector3.zero).gameObject;
        LevelManager.Instance.m_coinPrefabsSilver = Coin("CoinSilver", Vector3.zero).gameObject;
        LevelManager.Instance.m_coinPrefabsCopper = Coin("CoinCopper", Vector3.zero).gameObject;
    }

    static TreasureChest Chest(EChestType type, Vector3 position, Action<TreasureChest> fill = null)
    {
        TreasureChest chest = null;
        LevelFixture.Build("Chest", position, go =>
        {
            // On the Enemies layer, so the player's melee and arrows reach it the same way they
            // reach an enemy.
            go.layer = LevelFixture.Enemies;
            go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
            go.AddComponent<Animator>();
            chest = go.AddComponent<TreasureChest>();
            chest.ChestType = type;
            // 10 health, and each hit in the facts deals 10 damage.
            chest.InitialHealth = 10;
            // fill sets the chest's template and offset inside the build, before the frame that
            // starts it.
            if (fill != null) fill(chest);
        });
        return chest;
    }

    /// <summary>
    /// Adds PointsToAdd over every coin in the scene, so coins that have not been collected add up
    /// to what was dropped; the gold chest is expected to drop 25.
    /// </summary>
    static int CoinsLying { get { return UnityEngine.Object.FindObjectsOfType<CDralaviaCoin>().Sum(c => c.PointsToAdd); } }

    [Fact]
    public void AMeleeHitOpensTheGoldChestOnceDroppingItsCoinsCountsItForTheTreasureHunterAndARespawnClosesItAgain()
    {
        TreasureChest chest = null;
        // TreasureCount starts at 9; the opening takes it to 10, at which point the fact expects
        // TreasureHunter to be set.
        CDralaviaCharacterBehavior player = Level(() => Data.TreasureCount = 9, () => chest = Chest(EChestType.Gold, new Vector3(1.5f, 0.5f, 0f)));
        CoinDrops();
        StandInEngine.Step();

        // Return swings the melee at the chest 1.5 units away.
        StandInEngine.TapKey(KeyCode.Return);
        Assert.True(chest.GetComponent<Animator>().GetBool("Open"));
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ui_treasure_open_00"));
        Assert.Equal(25, CoinsLying);
        Assert.Equal(10, Data.TreasureCount);
        // Achievement flags are indexed by the enum value minus one.
        Assert.True(Data.Achievements[(int)CDralaviaAchievementManager.Achievements.TreasureHunter - 1]);
        // The chest's collider goes off once it is open.
        Assert.False(chest.GetComponent<Collider2D>().enabled);

        // A second swing 30 frames later leaves the count at 10, so the chest counts only once.
        StandInEngine.Step(30);
        StandInEngine.TapKey(KeyCode.Return);
        Assert.Equal(10, Data.TreasureCount);

        // The respawn closes the chest, turns its collider and component back on and takes the
        // count back to 9.
        DieAndRespawn(player);
        Assert.False(chest.GetComponent<Animator>().GetBool("Open"));
        Assert.True(chest.GetComponent<Collider2D>().enabled && chest.enabled);
        Assert.Equal(9, Data.TreasureCount);
        Assert.Empty(StandInEngine.Errors);
    }


    /// <summary>A pickup prefab spawned at run time: a trigger box with its pickup component.</summary>
    public static T PickupPrefab<T>(string name) where T : CDralaviaPickup
    {
        GameObject go = LevelFixture.Prefab(name, typeof(BoxCollider2D), typeof(SpriteRenderer));
        go.GetComponent<BoxCollider2D>().isTrigger = true;
        T pickup = go.AddComponent<T>();
        // The pickup is flagged as spawned at run time rather than placed in the level.
        pickup.IsDynamicallySpawned = true;
        return pickup;
    }

    static GameObject GhostPrefab()
    {
        GameObject ghost = LevelFixture.Prefab("ChestGhost", typeof(Animator));
        // The ghost's shot template: a kinematic 0.3 trigger moving at speed 8 and dealing 20
        // damage, with the on-screen check off.
        SimpleProjectile shot = LevelFixture.Prefab("GhostShot", typeof(Rigidbody2D), typeof(BoxCollider2D)).AddComponent<SimpleProjectile>();
        shot.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        shot.GetComponent<BoxCollider2D>().isTrigger = true;
        shot.GetComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
        shot.Speed = 8f;
        shot.Damage = 20;
        shot.OnScreenCheck = false;
        // Shifting 1 by the player's layer number builds a mask with only that layer set.
        shot.CollisionMask = 1 << LevelFixture.PlayerLayer;
        // The ghost fires copies of this template; the fact triggers that with the FireProjectile
        // message.
        ghost.AddComponent<CDralaviaChestGhost>().ProjectileTemplate = shot.gameObject;
        return ghost;
    }

    [Fact]
    public void ChestsDropTheirBottleGrindstoneOrAGhostThatShootsAtThePlayerOnlyForAMeleeHitAndTakeThemBackOnARespawn()
    {
        TreasureChest bottleChest = null, stoneChest = null, ghostChest = null;
        CDralaviaCharacterBehavior player = Level(null, () =>
        {
            // The bottle chest at x 5, the grindstone chest at x 7 and the ghost chest at x 6,
            // each with its own template and offset.
            bottleChest = Chest(EChestType.Bottle, new Vector3(5f, 0.5f, 0f), c => { c.BottleTemplate = PickupPrefab<CDralaviaPickupBottle>("Bottle").gameObject; c.BottleOffset = Vector3.up; });
            stoneChest = Chest(EChestType.GrindStone, new Vector3(7f, 0.5f, 0f), c => { c.GrindStoneTemplate = PickupPrefab<CDralaviaPickupGrindStone>("Grindstone").gameObject; c.GrindStoneIndex = 1; });
            ghostChest = Chest(EChestType.Ghost, new Vector3(6f, 0.5f, 0f), c => { c.GhostTemplate = GhostPrefab(); c.GhostOffset = new Vector3(0f, 0.5f, 0f); });
        });
        StandInEngine.Step();
        // The player's melee collider object is passed as the damage source, the way a real swing
        // reports it.
        GameObject melee = player.GetComponent<CharacterMelee>().MeleeCollider;

        // An arrow hit leaves the bottle chest shut and drops nothing: these chests open only to
        // melee.
        bottleChest.TakeDamage(10, new GameObject("Arrow") { layer = LevelFixture.PlayerProjectiles }, DamageType.Normal);
        Assert.False(bottleChest.GetComponent<Animator>().GetBool("Open"));
        Assert.Null(UnityEngine.Object.FindObjectOfType<CDralaviaPickupBottle>());

        bottleChest.TakeDamage(10, melee, DamageType.Normal);
        stoneChest.TakeDamage(10, melee, DamageType.Normal);
        // BottleOffset up places the bottle at (5, 0.5) plus (0, 1), that is (5, 1.5).
        Assert.Equal(new Vector3(5f, 1.5f, 0f), UnityEngine.Object.FindObjectOfType<CDralaviaPickupBottle>().transform.position);
        // GrindStoneIndex 1 becomes the spawned grindstone's ItemId.
        Assert.Equal(1, UnityEngine.Object.FindObjectOfType<CDralaviaPickupGrindStone>().ItemId);

        ghostChest.TakeDamage(10, melee, DamageType.Normal);
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_eny_chest_ghost_appear_00"));
        CDralaviaChestGhost ghost = UnityEngine.Object.FindObjectOfType<CDralaviaChestGhost>();
        // A ghost offset of 0.5 above the chest at (6, 0.5) gives (6, 1).
        Assert.Equal(new Vector3(6f, 1f, 0f), ghost.transform.position);
        ghost.SendMessage("FireProjectile");
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_eny_chest_ghost_shoot_00"));
        // 60 frames give the shot, moving at 8, time to cross the 6 units to the player; one
        // 20-damage hit leaves 80.
        StandInEngine.Step(60);
        Assert.Equal(80, player.HealthFox);
        // Three chests opened from a count of 0 give 3.
        Assert.Equal(3, Data.TreasureCount);
        Assert.Empty(StandInEngine.Errors);

        // After the respawn the bottle, grindstone and ghost are all gone and the count is back to
        // 0.
        StandInEngine.Step(60);
        DieAndRespawn(player);
        Assert.Null(UnityEngine.Object.FindObjectOfType<CDralaviaPickupBottle>());
        Assert.Null(UnityEngine.Object.FindObjectOfType<CDralaviaPickupGrindStone>());
        Assert.Null(UnityEngine.Object.FindObjectOfType<CDralaviaChestGhost>());
        Assert.Equal(0, Data.TreasureCount);
    }

    [Fact]
    public void AChestWhoseBottleIsAlreadyCollectedShowsOpenAndOpensWithoutDroppingIt()
    {
        TreasureChest chest = null;
        // Level info 0 is named 1-1 with its bottle marked collected, and the chest is expected to
        // start in the open state.
        Level(() => { Data.LevelInfos[0].LevelName = "1-1"; Data.LevelInfos[0].BottleCollected = true; },
            () => chest = Chest(EChestType.Bottle, new Vector3(1.5f, 0.5f, 0f), c => c.BottleTemplate = PickupPrefab<CDralaviaPickupBottle>("Bottle").gameObject));
        Assert.True(chest.GetComponent<Animator>().GetBool("Open"));

        // A melee hit still turns off the collider and counts the chest, but no bottle drops.
        StandInEngine.TapKey(KeyCode.Return);
        Assert.Null(UnityEngine.Object.FindObjectOfType<CDralaviaPickupBottle>());
        Assert.False(chest.GetComponent<Collider2D>().enabled);
        Assert.Equal(1, Data.TreasureCount);
    }


    // Pickups

    /// <summary>A pickup placed in the level: its sprite, animator and trigger box.</summary>
    static T Placed<T>(string name, Vector3 position, Action<T> fill = null) where T : Component
    {
        T pickup = null;
        // fill runs inside the build, after the sprite, animator, trigger box and T have been
        // added and before the frame that starts them.
        LevelFixture.Build(name, position, go =>
        {
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<Animator>();
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            pickup = go.AddComponent<T>();
            if (fill != null) fill(pickup);
        });
        return pickup;
    }

    static void Touch(CDralaviaCharacterBehavior player, Component pickup)
    {
        // Moves the player onto the pickup and steps once, so the trigger overlap is picked up in
        // that frame.
        player.transform.position = pickup.transform.position;
        StandInEngine.Step();
    }

    /// <summary>
    /// Reads the count text of one info box entry; passing true includes inactive children, so it
    /// works while the text is hidden.
    /// </summary>
    static string InfoCount(string entry) { return Gui.m_infoBox.Find(entry).GetComponentInChildren<Text>(true).text; }

    [Fact]
    public void PickupsHealFillManaCollectTheSeedManaSourceAndBottleIntoTheLevelCopyHideAndComeBackAtARespawn()
    {
        CDralaviaPickupHealth health = null, farHealth = null;
        CDralaviaPickupMana mana = null;
        CDralaviaMagicseed seed = null;
        CDralaviaManasource source = null;
        CDralaviaPickupBottle bottle = null;
        CDralaviaCharacterBehavior player = Level(() =>
        {
            // Level info 0 is set up as 1-1 with the info box shown and with a mana source and a
            // bottle, before the scene loads.
            CDralaviaLevelInfo info = Data.LevelInfos[0];
            info.LevelName = "1-1";
            info.ShowInfoBox = info.HasManaSource = info.HasBottle = true;
        }, () =>
        {
            // With cameras in place, the heart at x 2 starts shown and the heart at x 12 starts
            // with its sprite and collider off.
            LevelFixture.Cameras();
            health = Placed<CDralaviaPickupHealth>("Heart", new Vector3(2f, 1f, 0f));
            farHealth = Placed<CDralaviaPickupHealth>("FarHeart", new Vector3(12f, 1f, 0f));
            mana = Placed<CDralaviaPickupMana>("Mana", new Vector3(3f, 1f, 0f), m => m.ManaToAdd = 30f);
            seed = Placed<CDralaviaMagicseed>("Seed", new Vector3(4f, 1f, 0f), m => m.m_seedID = 2);
            source = Placed<CDralaviaManasource>("ManaSource", new Vector3(5f, 1f, 0f));
            bottle = Placed<CDralaviaPickupBottle>("Bottle", new Vector3(6f, 1f, 0f));
        });
        StandInEngine.Step(2);
        Assert.True(health.GetComponent<SpriteRenderer>().enabled && health.GetComponent<Collider2D>().enabled);
        Assert.False(farHealth.GetComponent<SpriteRenderer>().enabled || farHealth.GetComponent<Collider2D>().enabled);

        // 50 health plus the heart's 20 gives 70, which the HUD draws as three full hearts, a half
        // and an empty one.
        player.HealthFox = 50;
        Touch(player, health);
        Assert.Equal(70, player.HealthFox);
        Assert.Equal(new[] { "full", "full", "full", "half", "empty" }, Gui.HealthUI.HealthSprites.Take(5).Select(h => h.sprite.name));
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ui_pickup_heart_00"));
        Assert.False(health.gameObject.activeSelf);

        // 100 mana plus 30 gives 130; the bar fills to mana over 300, here about 0.433, checked to
        // three places.
        player.ManaFox = 100f;
        Touch(player, mana);
        Assert.InRange(player.ManaFox, 130f, 131f);
        Assert.Equal(player.ManaFox / 300f, Gui.ManaBarUI.ManaFillImage.fillAmount, 3);
        Assert.False(mana.gameObject.activeSelf);

        // Touching the seed does nothing until ActivateSeedCollider is sent; after that, two
        // frames take it and mark seed 2 collected.
        Touch(player, seed);
        Assert.True(seed.gameObject.activeSelf);
        seed.SendMessage("ActivateSeedCollider");
        StandInEngine.Step(2);
        Assert.False(seed.gameObject.activeSelf);
        Assert.True(Game.IsSeedCollected(2));
        Assert.True(Gui.m_infoBox.gameObject.activeSelf);
        // The info box first shows 0/5 and counts up to 1/5 within 50 frames.
        Assert.Equal("0/5", InfoCount("SeedIcon"));
        StandInEngine.Step(50);
        Assert.Equal("1/5", InfoCount("SeedIcon"));

        Touch(player, source);
        Assert.True(Game.IsManaSourceCollected());
        Assert.False(source.gameObject.activeSelf);

        // A touch right after the mana source leaves the bottle in place; after 120 frames a
        // second touch collects it and raises the bottle count to 1.
        Touch(player, bottle);
        Assert.True(bottle.gameObject.activeSelf);
        StandInEngine.Step(120);
        Touch(player, bottle);
        Assert.False(bottle.gameObject.activeSelf);
        Assert.True(Game.IsBottleCollected());
        Assert.Equal(1, Data.CurBottleCount);
        // The first potion slot in the HUD turns on.
        Assert.True(Gui.PotionUI.m_potionSelectVis.GetChild(0).gameObject.activeSelf);
        Assert.Empty(StandInEngine.Errors);

        // After the respawn every pickup is active again, the level's collected flags are cleared
        // and seed 2's slot, index 1, is false.
        StandInEngine.Step(60);
        DieAndRespawn(player);
        Assert.True(health.gameObject.activeSelf && mana.gameObject.activeSelf && seed.gameObject.activeSelf && source.gameObject.activeSelf && bottle.gameObject.activeSelf);
        Assert.False(Game.IsSeedCollected(2) || Game.IsManaSourceCollected() || Game.IsBottleCollected());
        Assert.Equal(0, Data.CurBottleCount);
        Assert.False(Data.LevelInfos[0].CollectedSeeds[1]);
    }


    [Fact]
    public void SeedsAndManaSourcesTheSaveHoldsAsCollectedStayHiddenAndOnlyACharacterTakesAPickup()
    {
        CDralaviaMagicseed seed = null, other = null;
        CDralaviaManasource source = null;
        CDralaviaPickupMana mana = null;
        Level(() =>
        {
            CDralaviaLevelInfo info = Data.LevelInfos[0];
            info.LevelName = "1-1";
            // CollectedSeeds[2] is seed id 3, since seed id 2 used index 1 in the fact above;
            // ManaSource true marks the source as already taken.
            info.CollectedSeeds[2] = info.ManaSource = true;
        }, () =>
        {
            LevelFixture.Cameras();
            seed = Placed<CDralaviaMagicseed>("Seed3", new Vector3(4f, 1f, 0f), m => m.m_seedID = 3);
            other = Placed<CDralaviaMagicseed>("Seed4", new Vector3(5f, 1f, 0f), m => m.m_seedID = 4);
            source = Placed<CDralaviaManasource>("ManaSource", new Vector3(6f, 1f, 0f));
            mana = Placed<CDralaviaPickupMana>("Mana", new Vector3(3f, 1f, 0f));
        });
        StandInEngine.Step(2);
        // Seed 3 and the mana source start hidden, while seed 4 stays.
        Assert.False(seed.gameObject.activeSelf);
        Assert.True(other.gameObject.activeSelf);
        Assert.False(source.gameObject.activeSelf);

        // The LevelFixture target placed on the mana pickup isn't a character, so the pickup stays
        // active.
        LevelFixture.Target(mana.transform.position);
        StandInEngine.Step(2);
        Assert.True(mana.gameObject.activeSelf);
    }


    // Coins and the Corgi helpers

    [Fact]
    public void AnArrowPopsTheCoinBubbleTheCoinFallsAndThePlayerCollectsItsPointsWhileADroppedCoinFlickersAndExpires()
    {
        CDralaviaCoin bubble = null, dropped = null;
        CDralaviaCharacterBehavior player = Level(null, () =>
        {
            // The bubble coin at x 4 lies in the line of an arrow shot from x 0, and the dropped
            // coin lies at x -4 behind the player.
            bubble = Coin("BubbleCoin", new Vector3(4f, 1f, 0f), false, true);
            dropped = Coin("DroppedCoin", new Vector3(-4f, 0.5f, 0f), false);
            // Made kinematic, so physics does not move it while the fact watches it flicker.
            dropped.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            // The bubble coin gets LifeTime 0, while the dropped coin keeps its default lifetime,
            // which the end of the fact measures.
            bubble.LifeTime = 0f;
        });
        // The material is fetched once; its colour alpha is what the flicker changes.
        Material sprite = dropped.GetComponent<SpriteRenderer>().material;

        // K shoots; within 20 frames the bubble child goes inactive, the body turns dynamic and
        // the circle becomes solid.
        StandInEngine.TapKey(KeyCode.K);
        for (int i = 0; i < 20 && bubble.transform.GetChild(0).gameObject.activeSelf; i++) StandInEngine.Step();
        Assert.False(bubble.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(RigidbodyType2D.Dynamic, bubble.GetComponent<Rigidbody2D>().bodyType);
        Assert.False(bubble.GetComponent<CircleCollider2D>().isTrigger);
        bool fell = false;
        // The coin then falls and plays its fall sound within 60 frames, ending below its start
        // height of 1.
        for (int i = 0; i < 60 && !fell; i++)
        {
            StandInEngine.Step();
            fell = CAudioManager.Instance.IsPlaying("sfx_ui_coin_fall_00");
        }
        Assert.True(fell);
        Assert.True(bubble.transform.position.y < 1f);

        // Collecting gives 10 points, shown in the HUD, and by the next frame the coin is
        // destroyed, which Unity's == null comparison reports as true.
        Touch(player, bubble);
        Assert.Equal(10, Game.Points);
        Assert.Equal("10", Gui.PointsText.text);
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ui_pickup_coin_00"));
        StandInEngine.Step();
        Assert.True(bubble == null);

        // Until 2.9 seconds of game time the dropped coin's alpha never dips below 1, so it has
        // not started to flicker.
        float faintest = 1f;
        while (Time.time < 2.9f)
        {
            StandInEngine.Step();
            faintest = Mathf.Min(faintest, sprite.color.a);
        }
        Assert.Equal(1f, faintest);
        // Within the next 30 frames its alpha reaches 0 at least once.
        for (int i = 0; i < 30; i++)
        {
            StandInEngine.Step();
            faintest = Mathf.Min(faintest, sprite.color.a);
        }
        Assert.Equal(0f, faintest);
        // It still exists 260 frames later and is gone 40 frames after that.
        StandInEngine.Step(260);
        Assert.False(dropped == null);
        StandInEngine.Step(40);
        Assert.True(dropped == null);
        Assert.Empty(StandInEngine.Errors);
    }


    [Fact]
    public void InTheFifthSeasonCoinsAreWorthTheBonusValueButTheShooterFinalCoinKeepsItsOwnSilentlyAndADroppedCoinFallsThroughToItsHeight()
    {
        CDralaviaCoin small = null, final = null, falling = null;
        CDralaviaCharacterBehavior player = Level(null, () =>
        {
            // A plain coin, and a coin with CDralaviaShooterFinalCoin whose value is set to 50.
            small = Coin("Coin", new Vector3(2f, 1f, 0f), false);
            final = Coin("FinalCoin", new Vector3(4f, 1f, 0f), false);
            final.gameObject.AddComponent<CDralaviaShooterFinalCoin>();
            final.PointsToAdd = 50;
            falling = Coin("Falling", new Vector3(-5f, 3f, 0f), false);
        }, CDralaviaSeasonManager.Season.FifthSeason);
        // In the fifth season the plain coin starts worth 1, while the final coin keeps its 50.
        Assert.Equal(1, small.PointsToAdd);
        Assert.Equal(50, final.PointsToAdd);

        // The totals go to 1 and then 51, and the final coin plays no pickup sound.
        Touch(player, small);
        Assert.Equal(1, Game.Points);
        Touch(player, final);
        Assert.Equal(51, Game.Points);
        Assert.False(CAudioManager.Instance.IsPlaying("sfx_ui_pickup_coin_00"));

        // The coin falls from y 3 at 2 units a second with collision off until it is below height
        // 1; after 30 frames its circle is still a trigger, and after 60 it is solid again.
        falling.DisableCollisionUntilUnderHeight(1f);
        falling.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, -2f);
        StandInEngine.Step(30);
        Assert.True(falling.GetComponent<CircleCollider2D>().isTrigger);
        StandInEngine.Step(30);
        Assert.False(falling.GetComponent<CircleCollider2D>().isTrigger);
    }

    /// <summary>An item of the Corgi helpers as a level holds it: a sprite with a trigger circle and its pickup effect.</summary>
    static T CorgiItem<T>(string name, Vector3 position, Action<T> fill = null) where T : Component
    {
        T item = null;
        LevelFixture.Build(name, position, go =>
        {
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<CircleCollider2D>().isTrigger = true;
            item = go.AddComponent<T>();
            // Effect is set through reflection because T is only known to be a Component; each
            // item gets a template named after it plus Effect, so the coin spawns
            // CoinEffect(Clone).
            item.GetType().GetField("Effect").SetValue(item, LevelFixture.Prefab(name + "Effect"));
            if (fill != null) fill(item);
        });
        return item;
    }

    [Fact]
    public void TheCorgiPickupsGivePointsHealthSlowTimeAndAWeaponThenComeBackWhenThePlayerRespawnsAtTheirCheckpoint()
    {
        Coin coin = null;
        Stimpack stimpack = null;
        TimeModifier slow = null;
        WeaponUpgrade upgrade = null;
        // The weapon template is made before the level, outside the scene's build.
        Weapon crossbow = LevelFixture.Prefab("Crossbow").AddComponent<Weapon>();
        CDralaviaCharacterBehavior player = Level(null, () =>
        {
            coin = CorgiItem<Coin>("Coin", new Vector3(2f, 1f, 0f), c => c.PointsToAdd = 5);
            stimpack = CorgiItem<Stimpack>("Stimpack", new Vector3(3f, 1f, 0f), c => c.HealthToGive = 30);
            slow = CorgiItem<TimeModifier>("Slow", new Vector3(4f, 1f, 0f));
            upgrade = CorgiItem<WeaponUpgrade>("Upgrade", new Vector3(5f, 1f, 0f), c => c.WeaponToGive = crossbow);
        });

        // 5 points, the effect clone appears and the coin deactivates.
        Touch(player, coin);
        Assert.Equal(5, Game.Points);
        Assert.NotNull(GameObject.Find("CoinEffect(Clone)"));
        Assert.False(coin.gameObject.activeSelf);

        // 40 health plus the stimpack's 30 gives 70.
        player.HealthFox = 40;
        Touch(player, stimpack);
        Assert.Equal(70, player.HealthFox);
        Assert.False(stimpack.gameObject.activeSelf);

        // The slow item halves the time scale at once and hides its sprite and collider; between
        // 55 and 65 frames later the scale is 1 again, the object is inactive and its sprite is
        // back on.
        Touch(player, slow);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.False(slow.GetComponent<SpriteRenderer>().enabled || slow.GetComponent<CircleCollider2D>().enabled);
        StandInEngine.Step(55);
        Assert.Equal(0.5f, Time.timeScale);
        StandInEngine.Step(10);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(slow.gameObject.activeSelf);
        Assert.True(slow.GetComponent<SpriteRenderer>().enabled);

        // The upgrade puts a Crossbow clone under the player, and no child named Bow is left.
        Touch(player, upgrade);
        Assert.NotNull(player.transform.Find("Crossbow(Clone)"));
        Assert.Null(player.transform.Find("Bow"));
        Assert.False(upgrade.gameObject.activeSelf);

        // After the respawn all four items are active again.
        StandInEngine.Step(60);
        DieAndRespawn(player);
        Assert.True(coin.gameObject.activeSelf && stimpack.gameObject.activeSelf && slow.gameObject.activeSelf && upgrade.gameObject.activeSelf);
    }

    [Fact]
    public void TheHealthBarFollowsThePlayersHealthHipsterGuiHidesTheAvatarAndBackgroundMusicLoopsItsClip()
    {
        Transform bar = null;
        // A clip made in code; the music's AudioSource is expected to hold this same instance.
        AudioClip theme = new AudioClip { name = "theme" };
        CDralaviaCharacterBehavior player = Level(null, () =>
        {
            // ForegroundSprite is the child whose scale shows the health.
            LevelFixture.Build("HealthBar", Vector3.zero, go => bar = (go.AddComponent<HealthBar>().ForegroundSprite = LevelFixture.Child(go.transform, "Foreground").transform));
            LevelFixture.Build("Music", Vector3.zero, go => go.AddComponent<BackgroundMusic>().SoundClip = theme);
        });
        // Avatar is added to the HUD after the level has loaded, and HipsterGUI, built next, hides
        // it on its first frame.
        GameObject avatar = LevelFixture.Child(Gui.HUD.transform, "Avatar");
        LevelFixture.Build("Hipster", Vector3.zero, go => go.AddComponent<HipsterGUI>());
        StandInEngine.Step();
        Assert.False(avatar.activeSelf);

        // 30 health gives the foreground an x scale of 0.3.
        player.HealthFox = 30;
        StandInEngine.Step();
        Assert.Equal(new Vector3(0.3f, 1f, 1f), bar.localScale);

        // The AudioSource on the music object plays the clip on a loop with spatial blend 0, which
        // is fully 2D.
        AudioSource music = UnityEngine.Object.FindObjectOfType<BackgroundMusic>().GetComponent<AudioSource>();
        Assert.Same(theme, music.clip);
        Assert.True(music.loop && music.isPlaying);
        Assert.Equal(0f, music.spatialBlend);
    }


    // Dialog box

    /// <summary>A dialog object: its text panel, the fonts of its speakers and its lines.</summary>
    public static T DialogBox<T>(string name, Vector3 position, params CDralaviaDialog.DialogInfo[] lines) where T : CDralaviaDialog
    {
        T dialog = null;
        LevelFixture.Build(name, position, go =>
        {
            DialogPanel(go.transform);
            dialog = go.AddComponent<T>();
            dialog.m_Dialogs = lines;
            // Each speaker font gets its own named Font, so facts can tell by name which font the
            // title uses.
            dialog.m_fontSettings.fontNormal = new Font { name = "normal" };
            dialog.m_fontSettings.fontRick = new Font { name = "rick" };
            dialog.m_fontSettings.fontPatty = new Font { name = "patty" };
        });
        return dialog;
    }

    /// <summary>
    /// Reads the title text under txt_Panel/txt_Title.
    /// </summary>
    static Text Title(CDralaviaDialog dialog) { return dialog.transform.Find("txt_Panel/txt_Title").GetComponent<Text>(); }
    /// <summary>
    /// The panel can be hidden while the dialog object itself stays active, so this checks
    /// txt_Panel and not the dialog.
    /// </summary>
    static bool PanelShown(CDralaviaDialog dialog) { return dialog.transform.Find("txt_Panel").gameObject.activeSelf; }

    [Fact]
    public void UpInTheDialogTriggerOpensTheDialogWhichTalksLineByLineOnConfirmAndItsTimerAndClosesOnTheAbortItsLastLineAllows()
    {
        Animator patty = null;
        CDralaviaDialog dialog = null;
        CDralaviaOpenDialog opener = null;
        CDralaviaCharacterBehavior player = Level(null, () =>
        {
            // Patty's animator receives the first line's talk parameters.
            patty = LevelFixture.Build("Patty", new Vector3(2f, 1f, 0f), go => go.AddComponent<Animator>()).GetComponent<Animator>();
            // Line one uses Patty's font and animator; line two uses Rick's font with the special
            // talk and is timed for one second; line three has abort only.
            CDralaviaDialog.DialogInfo first = Line(3);
            first.fontType = CDralaviaDialog.FontTypes.Patty;
            first.anim = patty;
            CDralaviaDialog.DialogInfo second = Line(4);
            second.fontType = CDralaviaDialog.FontTypes.Rick;
            second.talkType = CDralaviaDialog.TalkTypes.Special;
            second.timeDialog = true;
            second.waitTime = 1f;
            dialog = DialogBox<CDralaviaDialog>("Dialog", Vector3.zero, first, second, Line(19, false, true));
            // The dialog starts inactive, and the opener is expected to turn it on when the player
            // is in its trigger.
            dialog.gameObject.SetActive(false);
            LevelFixture.Build("Talk", new Vector3(1f, 1f, 0f), go =>
            {
                var trigger = go.AddComponent<BoxCollider2D>();
                trigger.isTrigger = true;
                // A 3 by 2 trigger at x 1 covers x -0.5 to 2.5, so the player at x 0 is inside.
                trigger.size = new Vector2(3f, 2f);
                LevelFixture.Child(LevelFixture.Child(go.transform, "ArrowCheckpoint").transform, "Sprite", typeof(SpriteRenderer));
                opener = go.AddComponent<CDralaviaOpenDialog>();
                opener.m_Dialog = dialog;
            });
        });
        StandInEngine.Step();
        Assert.True(opener.transform.Find("ArrowCheckpoint").gameObject.activeSelf);
        Assert.True(dialog.gameObject.activeSelf);
        // The season is switched away from A, and opening the dialog is expected to bring A back.
        CDralaviaSeasonManager.Instance.SwitchSeason();

        // Up opens line one with Patty's font, Patty's TalkID 1 and Talk on, only the confirm
        // button, and the dialog input flag set.
        StandInEngine.TapKey(KeyCode.UpArrow);
        Assert.True(PanelShown(dialog));
        Assert.Equal("Return to the world map?", Shown(dialog));
        Assert.Equal("Coins", Title(dialog).text);
        Assert.Equal("patty", Title(dialog).font.name);
        Assert.Equal(1, patty.GetInteger("TalkID"));
        Assert.True(patty.GetBool("Talk"));
        Assert.True(Gui.m_btnConfirm.activeSelf);
        Assert.False(Gui.m_btnAbort.activeSelf);
        Assert.True(InputManager.Instance.m_dialogOpen);
        Assert.True(CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.A));

        // Confirm moves to line two: Rick's font, Patty's TalkID back to 0, the player's TalkID 2
        // for the special talk and the player's horizontal speed 0.
        StandInEngine.TapKey(KeyCode.Return);
        Assert.StartsWith("The game saves automatically.", Shown(dialog));
        Assert.Equal("rick", Title(dialog).font.name);
        Assert.Equal(0, patty.GetInteger("TalkID"));
        Assert.Equal(2, player.GetComponent<Animator>().GetInteger("TalkID"));
        Assert.Equal(0f, player.GetComponent<CorgiController>().Speed.x);

        // The timed line is still shown after 55 frames and replaced by line three within 10 more;
        // the player's TalkID is then -1 and only abort shows.
        StandInEngine.Step(55);
        Assert.StartsWith("The game saves automatically.", Shown(dialog));
        StandInEngine.Step(10);
        Assert.Equal("Delete this save game?", Shown(dialog));
        Assert.Equal(-1, player.GetComponent<Animator>().GetInteger("TalkID"));
        Assert.True(Gui.m_btnAbort.activeSelf && !Gui.m_btnConfirm.activeSelf);

        // Confirm does nothing on a line without a confirm button.
        StandInEngine.TapKey(KeyCode.Return);
        Assert.True(PanelShown(dialog));
        // Abort closes the panel at once with the back sound, but the input flag stays set until
        // 14 more frames have run.
        Press(KeyCode.Backspace);
        Assert.False(PanelShown(dialog));
        Assert.False(Gui.m_btnAbort.activeSelf);
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ui_shop_back_00"));
        Assert.True(InputManager.Instance.m_dialogOpen);
        StandInEngine.Step(14);
        Assert.False(InputManager.Instance.m_dialogOpen);

        // Moving the player to x -8 takes it out of the trigger, which turns the dialog off and
        // hides the arrow.
        player.transform.position = new Vector3(-8f, 1f, 0f);
        StandInEngine.Step(2);
        Assert.False(dialog.gameObject.activeSelf);
        Assert.False(opener.transform.Find("ArrowCheckpoint").gameObject.activeSelf);
    }


    static SaveGameData ReadSlot(int slot)
    {
        var data = new SaveGameData();
        // Reads slot for the user User into a fresh SaveGameData; the callback fails the fact
        // unless the read reports Success.
        CSaveDataManager.Instance.ReadDataFromSlot("User", slot, data, (n, i, r, d) => Assert.Equal(LoadDataResult.Success, r));
        return data;
    }

    [Fact]
    public void TheBossHintLineMarksTheHelpUsedAndSavesPausingTheDialogOnlyTheFirstTime()
    {
        CDralaviaDialog dialog = null;
        // Save data is set for slot 0, so the hint can be written back to it.
        Level(() => Data.SetSaveData(new SaveGameData(), 0), () => dialog = DialogBox<CDralaviaDialog>("Hint", Vector3.zero, Line(51), Line(3)));

        // Opens the hint for boss 2, with the hint line first and one more line after it.
        dialog.OpenHintDialog(2);
        StandInEngine.Step();
        // Confirming marks boss 2's help used, saves it to slot 0 with the auto-save icon showing,
        // and keeps the hint line up without a confirm button.
        Press(KeyCode.Return);
        Assert.True(Data.UsedBossHelp[2]);
        Assert.True(ReadSlot(0).m_usedBossHelp[2]);
        Assert.True(Gui.m_autoSave.activeSelf);
        Assert.Equal("#51#", Shown(dialog));
        Assert.False(Gui.m_btnConfirm.activeSelf);
        // Confirm is ignored while the hint holds the dialog; the next line comes within 10 more
        // frames, with confirm shown again.
        StandInEngine.Step(60);
        Press(KeyCode.Return);
        Assert.Equal("#51#", Shown(dialog));
        StandInEngine.Step(10);
        Assert.Equal("Return to the world map?", Shown(dialog));
        Assert.True(Gui.m_btnConfirm.activeSelf);
        Press(KeyCode.Return);
        Assert.False(PanelShown(dialog));

        // Once the icon has hidden, a second opening goes straight to the next line and no
        // auto-save icon shows.
        StandInEngine.Step(70);
        Assert.False(Gui.m_autoSave.activeSelf);
        dialog.OpenHintDialog(2);
        StandInEngine.Step();
        Press(KeyCode.Return);
        Assert.Equal("Return to the world map?", Shown(dialog));
        Assert.False(Gui.m_autoSave.activeSelf);
    }

    [Fact]
    public void TheShopDialogKeepsItsLastLineOpenAgainstConfirmAndAbortAndKeepsThePlayerStopped()
    {
        CDralaviaShopDialog dialog = null;
        CDralaviaCharacterBehavior player = Level(null, () => dialog = DialogBox<CDralaviaShopDialog>("ShopDialog", Vector3.zero, Line(3), Line(4, true, true)));
        // SetDialog opens the shop dialog directly with its own lines, with no trigger involved.
        dialog.SetDialog(dialog.m_Dialogs);
        // Right stays held for the rest of the fact; the dialog holds the input and x is recorded.
        StandInEngine.PressKey(KeyCode.RightArrow);
        StandInEngine.Step(10);
        Assert.True(InputManager.Instance.m_dialogOpen);
        float x = player.transform.position.x;

        // Confirm reaches the last line, which IsFinish reports; further confirm and abort leave
        // the panel open, and the player moves at most 0.05 even though Right is held.
        StandInEngine.TapKey(KeyCode.Return);
        Assert.StartsWith("The game saves", Shown(dialog));
        StandInEngine.TapKey(KeyCode.Return);
        Assert.True(dialog.IsFinish());
        StandInEngine.TapKey(KeyCode.Return);
        StandInEngine.TapKey(KeyCode.Backspace);
        StandInEngine.Step(20);
        Assert.True(PanelShown(dialog));
        Assert.False(dialog.IsDialogClose());
        Assert.InRange(player.transform.position.x, x, x + 0.05f);
    }

    [Fact]
    public void ACheckpointTriggerDialogShowsACostMessageWithItsStaticDataPriceAndAMissingPriceKeyIsReported()
    {
        CDralaviaCheckpointDialog dialog = null;
        CDralaviaOpenDialog opener = null, broken = null;
        Level(null, () =>
        {
            dialog = DialogBox<CDralaviaCheckpointDialog>("CheckpointDialog", Vector3.zero, Line(0, false, true, true));
            // Two openers share one dialog: a key with a price at x 1, within reach, and a key
            // with no price at x 15, far away.
            foreach (string key in new[] { "1_1Checkpoint_3", "NoSuchPrice" })
                LevelFixture.Build("Checkpoint " + key, key == "NoSuchPrice" ? new Vector3(15f, 1f, 0f) : new Vector3(1f, 1f, 0f), go =>
                {
                    go.AddComponent<BoxCollider2D>().isTrigger = true;
                    go.GetComponent<BoxCollider2D>().size = new Vector2(3f, 2f);
                    LevelFixture.Child(go.transform, "ArrowCheckpoint");
                    LevelFixture.Child(go.transform, "Cost", typeof(Text));
                    var open = go.AddComponent<CDralaviaOpenDialog>();
                    // A checkpoint-type opener whose price is read by the key from static data,
                    // with message id 20030.
                    open.m_dialogType = CDralaviaOpenDialog.DialogType.Checkpoint;
                    open.m_Dialog = dialog;
                    open.m_xmlCostID = key;
                    open.m_messageIDs = new[] { 20030 };
                    if (key == "NoSuchPrice") broken = open; else opener = open;
                });
        });
        // The first cost text reads 30 and stays hidden; the missing key leaves 0 and logs an
        // error naming the key.
        Assert.Equal("30", opener.GetComponentInChildren<Text>(true).text);
        Assert.False(opener.transform.Find("Cost").gameObject.activeSelf);
        Assert.Equal("0", broken.GetComponentInChildren<Text>(true).text);
        Assert.Contains(StandInEngine.Errors, e => e.Contains("xmlCostID: NoSuchPrice"));

        // Up at the near opener fills its price of 30 into the message.
        StandInEngine.TapKey(KeyCode.UpArrow);
        Assert.Equal("Activate this checkpoint for 30 coins? (4)", Shown(dialog));
    }


    // Tutorial signs

    static CDralaviaTutorial TutorialSign(Vector3 position, out CDralaviaTutorialOpen sign, out GameObject[] pictures)
    {
        // Three lines, paired by index with the three tutorial entries below.
        CDralaviaTutorial tutorial = DialogBox<CDralaviaTutorial>("Tutorial", Vector3.zero, Line(3), Line(4), Line(19));
        Transform images = LevelFixture.Child(LevelFixture.Child(tutorial.transform, "Panel_img").transform, "images").transform;
        GameObject[] pics = { LevelFixture.Child(images, "Jump"), LevelFixture.Child(images, "Shoot") };
        // Entries 0 and 2 show the Jump and Shoot pictures, and entry 1 shows none, so the picture
        // panel hides on the middle line.
        tutorial.m_tutDialogs = new[]
        {
            new CDralaviaTutorial.TutInfo { showImage = true, VisObject = pics[0] },
            new CDralaviaTutorial.TutInfo(),
            new CDralaviaTutorial.TutInfo { showImage = true, VisObject = pics[1] },
        };
        // Starts inactive, and the sign is expected to turn it on when the player is in range.
        tutorial.gameObject.SetActive(false);
        CDralaviaTutorialOpen open = null;
        LevelFixture.Build("Sign", position, go =>
        {
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            go.GetComponent<BoxCollider2D>().size = new Vector2(3f, 2f);
            open = go.AddComponent<CDralaviaTutorialOpen>();
            // The arrow prompt with a sprite child, off until the player enters.
            open.m_Arrow = LevelFixture.Child(go.transform, "Arrow");
            LevelFixture.Child(open.m_Arrow.transform, "Sprite", typeof(SpriteRenderer));
            open.m_Arrow.SetActive(false);
            open.m_Tutorial = tutorial;
        });
        // The out values are set after the build, once the lambda has filled open and pics.
        sign = open;
        pictures = pics;
        return tutorial;
    }

    [Fact]
    public void AtATutorialSignUpOpensTheTutorialConfirmPagesThroughItsLinesWithTheirPicturesAndTheLastLineClosesIt()
    {
        CDralaviaTutorial tutorial = null;
        CDralaviaTutorialOpen sign = null;
        GameObject[] pictures = null;
        // The sign at x 1 with a 3 by 2 trigger reaches x -0.5 to 2.5, covering the player at x 0.
        Level(null, () => tutorial = TutorialSign(new Vector3(1f, 1f, 0f), out sign, out pictures));
        StandInEngine.Step();
        Assert.True(sign.m_Arrow.activeSelf);
        Assert.True(tutorial.gameObject.activeSelf);
        Transform panel = tutorial.transform.Find("Panel_img");
        // The time scale is 0.5 before opening, and the tutorial is expected to set it back to 1.
        Time.timeScale = 0.5f;

        StandInEngine.TapKey(KeyCode.UpArrow);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("Return to the world map?", Shown(tutorial));
        Assert.True(InputManager.Instance.m_dialogOpen);
        // Line one shows the panel with the Jump picture, and the input is held.
        Assert.True(panel.gameObject.activeSelf && pictures[0].activeSelf);

        // Line two has no picture, so both the panel and Jump hide.
        StandInEngine.TapKey(KeyCode.Return);
        Assert.StartsWith("The game saves", Shown(tutorial));
        Assert.False(panel.gameObject.activeSelf || pictures[0].activeSelf);

        // Line three shows Shoot, and the arrow's sprite stays off while the tutorial is open.
        StandInEngine.TapKey(KeyCode.Return);
        Assert.Equal("Delete this save game?", Shown(tutorial));
        Assert.True(panel.gameObject.activeSelf && pictures[1].activeSelf);
        Assert.False(sign.m_Arrow.GetComponentInChildren<SpriteRenderer>().enabled);

        // Confirm on the last line closes the panel, frees the input and shows the arrow's sprite
        // again; two frames later the tutorial object is active with its picture off.
        Press(KeyCode.Return);
        Assert.False(PanelShown(tutorial) || panel.gameObject.activeSelf);
        Assert.False(InputManager.Instance.m_dialogOpen);
        Assert.True(sign.m_Arrow.GetComponentInChildren<SpriteRenderer>().enabled);
        StandInEngine.Step(2);
        Assert.True(tutorial.gameObject.activeSelf);
        Assert.False(pictures[1].activeSelf);
    }

    [Fact]
    public void PauseClosesAnOpenTutorialAndLeavingTheSignHidesItAndFreesTheInput()
    {
        CDralaviaTutorial tutorial = null;
        CDralaviaTutorialOpen sign = null;
        GameObject[] pictures = null;
        CDralaviaCharacterBehavior player = Level(null, () => tutorial = TutorialSign(new Vector3(1f, 1f, 0f), out sign, out pictures));
        StandInEngine.Step();
        StandInEngine.TapKey(KeyCode.UpArrow);

        // Escape closes the open tutorial and turns it off, and the game is not left paused.
        Press(KeyCode.Escape);
        Assert.False(tutorial.gameObject.activeSelf);
        Assert.False(PanelShown(tutorial));
        Assert.False(GameManager.Instance.Paused);

        // Two frames later Up opens the tutorial again.
        StandInEngine.Step(2);
        StandInEngine.TapKey(KeyCode.UpArrow);
        Assert.True(PanelShown(tutorial));
        // Moving to x -10 leaves the sign's trigger, which hides the tutorial and the arrow and
        // clears the input and the confirm button.
        player.transform.position = new Vector3(-10f, 1f, 0f);
        StandInEngine.Step(2);
        Assert.False(tutorial.gameObject.activeSelf || sign.m_Arrow.activeSelf);
        Assert.False(InputManager.Instance.m_dialogOpen);
        Assert.False(Gui.m_btnConfirm.activeSelf);
    }


    // NPCs

    [Fact]
    public void AtStoryProgress10PattyTurnsTheFoxTalksAfterASecondAndOnClosingAdvancesTheStoryAndFadesAway()
    {
        CDralaviaDialog dialog = null;
        GameObject patty = null;
        // Story progress 10 is the step at which this fact expects Patty to appear.
        CDralaviaCharacterBehavior player = Level(() => Data.StoryProgress = 10, () =>
        {
            dialog = DialogBox<CDralaviaDialog>("PattyDialog", Vector3.zero, Line(3));
            patty = LevelFixture.Build("Patty", new Vector3(2f, 1f, 0f), go =>
            {
                go.AddComponent<SpriteRenderer>();
                go.AddComponent<CDralaviaNPCPatty>().m_dialog = dialog;
            });
        });
        // Once the level has started, the player's x scale is -1, and the input is held before any
        // text shows.
        Assert.Equal(-1f, player.transform.localScale.x);
        Assert.True(InputManager.Instance.m_dialogOpen);
        Assert.False(PanelShown(dialog));
        // The text sound starts within 70 frames, between 1 and 1.1 seconds of game time, with the
        // single line shown.
        Assert.True(Heard("sfx_ui_shop_text_00", 70));
        Assert.InRange(Time.time, 1f, 1.1f);
        Assert.Equal("Return to the world map?", Shown(dialog));

        // Closing the line raises progress to 11 and puts the player in outro state.
        StandInEngine.TapKey(KeyCode.Return);
        Assert.Equal(11, Data.StoryProgress);
        Assert.True(player.BehaviorState.IsOutro);
        // The white flash image is used as a black fade: after 60 frames it is active, its red
        // channel is black's, and its alpha is part way.
        Image fader = Gui.m_whiteFlash.GetComponent<Image>();
        StandInEngine.Step(60);
        Assert.True(Gui.m_whiteFlash.activeSelf);
        Assert.Equal(Color.black.r, fader.color.r);
        Assert.InRange(fader.color.a, 0.4f, 0.9f);
        // 60 frames later Patty's sprite is off and the player's x scale is 1 again.
        StandInEngine.Step(60);
        Assert.False(patty.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(1f, player.transform.localScale.x);
        // After 60 more, Patty is inactive, the fade is off and reset to white, and the outro has
        // ended.
        StandInEngine.Step(60);
        Assert.False(patty.activeSelf);
        Assert.False(Gui.m_whiteFlash.activeSelf);
        Assert.Equal(Color.white, fader.color);
        Assert.False(player.BehaviorState.IsOutro);
    }

    [Fact]
    public void BeforeOrAfterStoryProgress10PattyIsNotThere()
    {
        GameObject patty = null;
        // At progress 11 Patty is inactive once the level has started and does not hold the input.
        Level(() => Data.StoryProgress = 11, () => patty = LevelFixture.Build("Patty", Vector3.zero, go => go.AddComponent<CDralaviaNPCPatty>().m_dialog = DialogBox<CDralaviaDialog>("PattyDialog", Vector3.zero, Line(3))));
        Assert.False(patty.activeSelf);
        Assert.False(InputManager.Instance.m_dialogOpen);
    }

    /// <summary>
    /// A one-line dialog array, used for each of the season tree's story steps.
    /// </summary>
    static CDralaviaDialog.DialogInfo[] Lines(int message) { return new[] { Line(message) }; }

    /// <summary>
    /// The season tree as its level holds it: its sprite and a child, its dialog, the lines for each
    /// story step, Patty, the fox's intro animator, the arrow burst that flies to the HUD, the witch
    /// that replaces it and its particles.
    /// </summary>
    static CDralaviaNPCSeasontree SeasonTree(out CDralaviaDialog dialog)
    {
        // An empty dialog; the tree is expected to fill it with the lines for the current story
        // step.
        CDralaviaDialog box = DialogBox<CDralaviaDialog>("TreeDialog", Vector3.zero);
        CDralaviaNPCSeasontree tree = null;
        LevelFixture.Build("SeasonTree", new Vector3(4f, 1f, 0f), go =>
        {
            go.AddComponent<SpriteRenderer>();
            LevelFixture.Child(go.transform, "Crown", typeof(SpriteRenderer));
            tree = go.AddComponent<CDralaviaNPCSeasontree>();
            tree.m_dialogue = box;
            // One array per story step; the facts tell which one opened by the text shown.
            tree.m_dialogues = new CDralaviaNPCSeasontree.Dialogues
            {
                m_Intro = Lines(3), m_Bark_1 = Lines(4), m_Bark_2 = Lines(19), m_Bark_3 = Lines(24), m_Bark_4 = Lines(59), m_Default = Lines(6),
            };
            CDralaviaNPCSeasontree.ObjectSettings settings = tree.m_objectSettings;
            // Patty, the HUD arrow position and the leaves are created under the tree's parent,
            // the same parent that holds the player.
            settings.m_patty = LevelFixture.Child(go.transform.parent, "Patty");
            settings.m_patty.SetActive(false);
            settings.m_foxIntroAnim = new RuntimeAnimatorController { name = "FoxIntro" };
            // The send effect flies at speed 10 with one of three named materials, and its HUD
            // burst plays where it arrives.
            GameObject send = LevelFixture.Prefab("ArrowSend", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            var arrow = send.AddComponent<CDralaviaSendNewArrowToHUD>();
            arrow.m_hudBurst = LevelFixture.Prefab("HudBurst", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            arrow.m_sentMaterials = new[] { new Material(Shader.Find("Sprites/Default")) { name = "green" }, new Material(Shader.Find("Sprites/Default")) { name = "red" }, new Material(Shader.Find("Sprites/Default")) { name = "blue" } };
            arrow.m_speed = 10f;
            settings.m_sendEffect = send;
            settings.m_hudBurstPos = LevelFixture.Child(go.transform.parent, "HudArrowPosition").transform;
            // The burst target sits at (-4, 6).
            settings.m_hudBurstPos.position = new Vector3(-4f, 6f, 0f);
            // The witch template has an animated Body child.
            settings.m_witchTransition = LevelFixture.Prefab("Witch");
            LevelFixture.Child(settings.m_witchTransition.transform, "Body", typeof(Animator));
            // The leaf particles stay off until the tree transforms.
            settings.m_particle = LevelFixture.Child(go.transform.parent, "Leaves", typeof(ParticleSystem));
            settings.m_particle.SetActive(false);
        });
        dialog = box;
        return tree;
    }

    [Fact]
    public void TheSeasonTreesSecondBarkDialogGivesTheFireArrowWhichBurstsToTheHudAndSavesTheStoryStep()
    {
        CDralaviaDialog dialog = null;
        CDralaviaNPCSeasontree tree = null;
        CDralaviaCharacterBehavior player = Level(() =>
        {
            // Map point 0-2, save slot 0, story progress 2 and one arrow.
            Game.m_currentWorldMapPoint = "0-2";
            Data.SetSaveData(new SaveGameData(), 0);
            Data.StoryProgress = 2;
            Data.CurArrowCount = 1;
        }, () =>
        {
            tree = SeasonTree(out dialog);
            // The player's own controller is named Fox, so the fact can see it swapped for
            // FoxIntro and back.
            tree.transform.parent.Find("Player").GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = "Fox" };
        });
        Animator fox = player.GetComponent<Animator>();
        // Once the level has started, the second bark line is already shown, Patty is active, and
        // the fox runs FoxIntro with HasBow set.
        Assert.Equal("Delete this save game?", Shown(dialog));
        Assert.True(tree.m_objectSettings.m_patty.activeSelf);
        Assert.Equal("FoxIntro", fox.runtimeAnimatorController.name);
        Assert.True(fox.GetBool("HasBow"));

        // Closing the line moves progress from 2 to 5 and arrows from 1 to 2, saves both to slot
        // 0, plays the jingle and turns off walk hurt.
        Press(KeyCode.Return);
        Assert.False(PanelShown(dialog));
        Assert.Equal(5, Data.StoryProgress);
        Assert.Equal(2, Data.CurArrowCount);
        SaveGameData saved = ReadSlot(0);
        Assert.Equal(5, saved.StoryProgress);
        Assert.Equal(2, saved.CurArrowCount);
        Assert.True(CAudioManager.Instance.IsPlaying("lvl_seasonTreeJingle"));
        Assert.False(LevelManager.Instance.EnabledWalkHurt);

        // After 92 frames the fox gets the bow; within 30 more the send effect appears with the
        // red material, 1.1 above the player's centre object.
        StandInEngine.Step(92);
        Assert.True(fox.GetBool("GetBow") && fox.GetBool("Wait"));
        CDralaviaSendNewArrowToHUD burst = null;
        for (int i = 0; i < 30 && burst == null; i++)
        {
            StandInEngine.Step();
            burst = UnityEngine.Object.FindObjectOfType<CDralaviaSendNewArrowToHUD>();
        }
        Assert.Equal("red", burst.GetComponent<ParticleSystemRenderer>().material.name);
        Assert.Equal(player.CenterObject.transform.position + new Vector3(0f, 1.1f, 0f), burst.transform.position);
        // 45 frames bring it within 0.1 of (-4, 6); the HUD burst plays under the arrow UI, and
        // its name is checked with StartsWith because an instanced material's name carries a
        // suffix.
        StandInEngine.Step(45);
        Assert.True(Vector3.Distance(burst.transform.position, new Vector3(-4f, 6f, 0f)) <= 0.1f);
        Transform hudBurst = Gui.ArrowUI.transform.Find("HudBurst(Clone)");
        Assert.True(hudBurst.GetComponent<ParticleSystem>().isPlaying);
        Assert.StartsWith("red", hudBurst.GetComponent<ParticleSystemRenderer>().material.name);
        // The burst is gone 70 frames later, and the arrow UI shows red with selection slot 2 on.
        StandInEngine.Step(70);
        Assert.True(hudBurst == null);
        Assert.Equal("red", Gui.ArrowUI.ArrowUI.sprite.name);
        Assert.True(Gui.ArrowUI.m_arrowSelectVis.GetChild(2).gameObject.activeSelf);

        // 240 frames later Patty is gone, the fox has its own controller back, the flash is off
        // and walk hurt is on again.
        StandInEngine.Step(240);
        Assert.False(tree.m_objectSettings.m_patty.activeSelf);
        Assert.Equal("Fox", fox.runtimeAnimatorController.name);
        Assert.False(Gui.m_whiteFlash.activeSelf);
        Assert.True(LevelManager.Instance.EnabledWalkHurt);
        Assert.Empty(StandInEngine.Errors);
    }

    [Fact]
    public void TheSeasonTreesFourthBarkTurnsItIntoTheWitchAndGoesToTheMap()
    {
        CDralaviaDialog dialog = null;
        CDralaviaNPCSeasontree tree = null;
        CDralaviaCameraManager cameras = null;
        // Runs through the HUD logic at 0-2 with progress 4, so the map transition can load its
        // scene.
        LevelWithHudLogic(() => { tree = SeasonTree(out dialog); cameras = LevelFixture.Cameras(); }, "0-2", () => Data.StoryProgress = 4);
        Assert.Equal("New game", Shown(dialog));
        Assert.False(tree.m_objectSettings.m_patty.activeSelf);

        // Closing sets progress to 10; thunder follows within 40 frames and rumble within 70 more.
        StandInEngine.TapKey(KeyCode.Return);
        Assert.Equal(10, Data.StoryProgress);
        Assert.True(Heard("sfx_boss_witch_thunder_00", 40));
        Assert.True(Heard("sfx_boss_witch_rumble_00", 70));
        // 45 frames later the post-processor camera is shaken off zero, the witch is spawned, the
        // tree's sprite and crown are hidden and its leaf particles show.
        Transform shaken = cameras.PostProcessor.transform;
        StandInEngine.Step(45);
        Assert.NotEqual(Vector3.zero, shaken.localPosition);
        Assert.NotNull(GameObject.Find("Witch(Clone)"));
        Assert.False(tree.GetComponent<SpriteRenderer>().enabled || tree.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(tree.m_objectSettings.m_particle.activeSelf);

        // Within 900 frames the loading scene logic appears, with go-to-map set and the rumble
        // stopped.
        for (int i = 0; i < 900 && CLogicManager.Instance.GetLogic<CDralaviaLoadingScene>() == null; i++) StandInEngine.Step();
        Assert.NotNull(CLogicManager.Instance.GetLogic<CDralaviaLoadingScene>());
        Assert.True(Game.m_goToMap);
        Assert.False(CAudioManager.Instance.IsPlaying("sfx_boss_witch_rumble_00"));
    }

    [Fact]
    public void TheSeasonTreeIntroOpensTheFirstLevelItsDefaultTalkHidesPattyAndAtTheStoryEndItIsGone()
    {
        CDralaviaDialog dialog = null;
        CDralaviaNPCSeasontree tree = null;
        // Progress 0 shows the intro line; closing it opens 1-1 on the map, sets progress 5 and
        // gives no arrow.
        Level(() => { Game.m_currentWorldMapPoint = "0-2"; Data.StoryProgress = 0; }, () => tree = SeasonTree(out dialog));
        Assert.Equal("Return to the world map?", Shown(dialog));
        StandInEngine.TapKey(KeyCode.Return);
        Assert.Equal("1-1", Game.m_openNewLvl);
        Assert.Equal(5, Data.StoryProgress);
        Assert.Equal(0, Data.CurArrowCount);
        // No arrow effect appears even after 400 frames.
        StandInEngine.Step(400);
        Assert.Null(UnityEngine.Object.FindObjectOfType<CDralaviaSendNewArrowToHUD>());

        // Reset clears the engine so Level can build a fresh level in the same fact.
        StandInEngine.Reset();
        // Progress 7 gives the default talk and leaves Patty hidden.
        Level(() => Data.StoryProgress = 7, () => tree = SeasonTree(out dialog));
        Assert.Equal("Coins", Shown(dialog));
        Assert.False(tree.m_objectSettings.m_patty.activeSelf);

        StandInEngine.Reset();
        // Progress 20 turns the tree off and shows no dialog.
        Level(() => Data.StoryProgress = 20, () => tree = SeasonTree(out dialog));
        Assert.False(tree.gameObject.activeSelf);
        Assert.False(PanelShown(dialog));
    }


    // Left: coins reach the save

    [Fact]
    public void CoinsCollectedInALevelReachTheSlotWhenTheLevelSavesAndComeBackWhenThePlayMenuTakesTheSlotAgain()
    {
        CDralaviaCoin coin = null;
        CDralaviaCharacterBehavior player = Level(() =>
        {
            // The play menu takes slot 0 before the level loads.
            new CDralaviaPlayMenu().StartGame(0, 1);
            StandInEngine.Step(2);
        }, () => coin = Coin("Coin", new Vector3(2f, 1f, 0f), false));
        // The points the slot brought are the base for the checks below.
        int start = Game.Points;

        // Collecting the coin worth 10 and saving writes start plus 10 to slot 0.
        Touch(player, coin);
        Game.SaveCurrentValues();
        Assert.Equal(start + 10, ReadSlot(0).Coins);

        // Resetting points to 0, reloading the saves and starting slot 0 again bring back start
        // plus 10, both in the game and in the HUD.
        Game.SetPoints(0);
        Game.ReloadSaveGames();
        new CDralaviaPlayMenu().StartGame(0);
        Assert.Equal(start + 10, Game.Points);
        Assert.Equal((start + 10).ToString(), Gui.PointsText.text);
    }


    // Level end by bark

    static CDralaviaPickupBark Bark(Vector3 position, int id, out Image flash)
    {
        CDralaviaPickupBark bark = null;
        // The flash image is created here, and m_flashColor below makes it start as transparent
        // white.
        Image image = LevelFixture.Build("Flash", Vector3.zero, go => go.AddComponent<Image>()).GetComponent<Image>();
        // An outro dialog with one line, checked by the bark fact.
        CDralaviaDialog outro = DialogBox<CDralaviaDialog>("OutroDialog", Vector3.zero, Line(24));
        LevelFixture.Build("Bark", position, go =>
        {
            LevelFixture.Child(go.transform, "BarkSprite", typeof(SpriteRenderer));
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            bark = go.AddComponent<CDralaviaPickupBark>();
            // The facts expect bark id 2 to set CollectedBarks[1] and id 4 to set index 3, so the
            // flag index is the id minus one.
            bark.m_barkID = id;
            bark.m_flash = image;
            bark.m_flashColor = new Color(1f, 1f, 1f, 0f);
            bark.m_outroDialog = outro;
            bark.Effect = LevelFixture.Prefab("BarkEffect");
        });
        flash = image;
        return bark;
    }

    [Fact]
    public void TheBarkMarksItselfCollectedSetsTheStoryStepSavesPlaysTheOutroOnTheGroundAndGoesToTheMap()
    {
        CDralaviaPickupBark bark = null;
        Image flash = null;
        CDralaviaCharacterBehavior player = Level(() =>
        {
            // Map point 1-3, save slot 0 and story progress 1.
            Game.m_currentWorldMapPoint = "1-3";
            Data.SetSaveData(new SaveGameData(), 0);
            Data.StoryProgress = 1;
        }, () => bark = Bark(new Vector3(3f, 1f, 0f), 2, out flash));
        // 30 points and a season switch, then 100 frames before the touch.
        Game.AddPoints(30);
        CDralaviaSeasonManager.Instance.SwitchSeason();
        StandInEngine.Step(100);

        // Touching starts the outro and the pickup sound, brings the season back to A, marks bark
        // id 2 at index 1, raises progress to 2, and saves the barks, the progress and the 30
        // coins with 1-3 completed.
        Touch(player, bark);
        Assert.True(player.BehaviorState.IsOutro);
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_bark_pickup_00"));
        Assert.True(CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.A));
        Assert.True(Data.CollectedBarks[1]);
        Assert.Equal(2, Data.StoryProgress);
        SaveGameData saved = ReadSlot(0);
        Assert.True(saved.m_Barks[1]);
        Assert.Equal(2, saved.StoryProgress);
        Assert.Equal(30, saved.Coins);
        Assert.Contains(Data.LevelInfos, l => l.LevelName == "1-3" && l.LevelCompleted);
        Assert.True(Gui.m_autoSave.activeSelf);
        // The sprite child and the collider go off, but the bark object itself stays active.
        Assert.False(bark.transform.GetChild(0).gameObject.activeSelf || bark.GetComponent<Collider2D>().enabled);
        Assert.True(bark.gameObject.activeSelf);

        // The win jingle starts within 15 frames and the outro text within 30 more.
        Assert.True(player.GetComponent<Animator>().GetBool("StartOutro"));
        Assert.True(Heard("lvl_win", 15));
        Assert.True(Heard("sfx_ui_shop_text_00", 30));
        Assert.Equal("Return to the title screen?", Shown(bark.m_outroDialog));
        // 110 frames later the flash is part way through its fade.
        StandInEngine.Step(110);
        Assert.InRange(flash.color.a, 0.05f, 0.9f);
        // Within 200 frames loading for the map starts, the jingle stops and there is no current
        // level info.
        for (int i = 0; i < 200 && CLogicManager.Instance.GetLogic<CDralaviaLoadingScene>() == null; i++) StandInEngine.Step();
        Assert.True(Game.m_goToMap);
        Assert.NotNull(CLogicManager.Instance.GetLogic<CDralaviaLoadingScene>());
        Assert.False(CAudioManager.Instance.IsPlaying("lvl_win"));
        Assert.Null(Game.GetCurrentLevelInfo);
    }

    [Fact]
    public void AfterTheStoryEndABarkKeepsTheStoryStepAndTheOutroWaitsForThePlayerToLand()
    {
        CDralaviaPickupBark bark = null;
        Image flash = null;
        // At progress 20 the bark with id 4 hangs at (0, 3), above the player.
        CDralaviaCharacterBehavior player = Level(() => Data.StoryProgress = 20, () => bark = Bark(new Vector3(0f, 3f, 0f), 4, out flash));
        // The target is placed on the bark, and its collider is still on afterwards.
        LevelFixture.Target(bark.transform.position);
        StandInEngine.Step(2);
        Assert.True(bark.GetComponent<Collider2D>().enabled);

        // Holding Space jumps into the bark; within 60 frames it is collected at index 3 and
        // progress stays at 20.
        StandInEngine.PressKey(KeyCode.Space);
        for (int i = 0; i < 60 && !Data.CollectedBarks[3]; i++) StandInEngine.Step();
        StandInEngine.ReleaseKey(KeyCode.Space);
        Assert.True(Data.CollectedBarks[3]);
        Assert.Equal(20, Data.StoryProgress);
        // StartOutro stays off in mid-air, and is set one frame after the player is grounded
        // again.
        Assert.False(player.GetComponent<Animator>().GetBool("StartOutro"));
        for (int i = 0; i < 120 && !player.GetComponent<CorgiController>().State.IsGrounded; i++) StandInEngine.Step();
        StandInEngine.Step();
        Assert.True(player.GetComponent<Animator>().GetBool("StartOutro"));
    }


    // Level end by plank

    /// <summary>What the "Reward" scene holds when it loads: its canvas root with the reward panel, its four ratings and the shooter's.</summary>
    void RewardScene()
    {
        Holds("Reward", () =>
        {
            var canvas = new GameObject("Canvas", typeof(Canvas));
            LevelFixture.Build("Reward", Vector3.zero, go =>
            {
                var reward = go.AddComponent<CDralaviaReward>();
                reward.m_CoinsTxt = LevelFixture.Child(go.transform, "Coins", typeof(Text)).GetComponent<Text>();
                // Two rating rows with four children each, all off; the plank facts expect child 1
                // of Rating to light.
                foreach (string zone in new[] { "Rating", "RatingShooter" })
                {
                    var rating = LevelFixture.Child(go.transform, zone, typeof(RectTransform)).GetComponent<RectTransform>();
                    for (int i = 0; i < 4; i++) LevelFixture.Child(rating, zone + i).SetActive(false);
                    if (zone == "Rating") reward.m_RewardZone = rating; else reward.m_RewardZoneShooter = rating;
                }
            }, canvas.transform);
            // CUGuiScreen goes on the canvas after the reward panel.
            canvas.AddComponent<CUGuiScreen>();
        });
    }

    /// <summary>
    /// The end plank at x with its animator, Patty's animator in its serialized list, and its hit
    /// zones: zone 1 in the middle, zone 2 three units to the right.
    /// </summary>
    static CDralaviaHitZone Plank(float zoneHeight, out Animator patty, float x = 0f)
    {
        CDralaviaHitZone plank = null;
        Animator pattyAnimator = null;
        LevelFixture.Build("Plank", new Vector3(x, 0.2f, 0f), go =>
        {
            go.AddComponent<Animator>();
            plank = go.AddComponent<CDralaviaHitZone>();
            pattyAnimator = LevelFixture.Child(go.transform, "Patty", typeof(Animator)).GetComponent<Animator>();
            // m_animators is non-public, so Patty's animator is placed in it through reflection.
            typeof(CDralaviaHitZone).GetField("m_animators", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(plank, new[] { pattyAnimator });
            foreach (var zone in new[] { CDralaviaCheckHitZone.HitZone.Hitzone1, CDralaviaCheckHitZone.HitZone.Hitzone2 })
            {
                GameObject child = LevelFixture.Child(go.transform, zone.ToString(), typeof(BoxCollider2D));
                // Zone 1 sits at the plank's x and zone 2 three units right, both zoneHeight above
                // the plank.
                child.transform.localPosition = new Vector3(zone == CDralaviaCheckHitZone.HitZone.Hitzone1 ? 0f : 3f, zoneHeight, 0f);
                child.GetComponent<BoxCollider2D>().isTrigger = true;
                // Each zone is a 1 by 0.4 trigger.
                child.GetComponent<BoxCollider2D>().size = new Vector2(1f, 0.4f);
                child.AddComponent<CDralaviaCheckHitZone>().m_hitZone = zone;
            }
        });
        patty = pattyAnimator;
        return plank;
    }

    [Fact]
    public void AJumpIntoTheFirstZoneOfThePlankLaunchesPattyPaysTwiceTheJumpRewardSavesChecksTheAchievementsAndGoesToTheMap()
    {
        RewardScene();
        CDralaviaHitZone plank = null;
        Animator patty = null;
        // Map point 1-2 with save data in slot 0, through the HUD logic so the Reward scene can
        // load beside it.
        CDralaviaCharacterBehavior player = LevelWithHudLogic(() => plank = Plank(2.5f, out patty), "1-2", () => Data.SetSaveData(new SaveGameData(), 0));
        // 40 points and a season switch, then 100 frames.
        Game.AddPoints(40);
        CDralaviaSeasonManager.Instance.SwitchSeason();
        StandInEngine.Step(100);

        // Holding Space jumps; zone 1 at 0.2 + 2.5 = 2.7 above the player's x 0 is hit during the
        // jump, and Patty's launch sound starts within 60 frames.
        StandInEngine.PressKey(KeyCode.Space);
        bool launched = false;
        for (int i = 0; i < 60 && !launched; i++)
        {
            StandInEngine.Step();
            launched = CAudioManager.Instance.IsPlaying("sfx_char_patty_launch_00");
        }
        StandInEngine.ReleaseKey(KeyCode.Space);
        Assert.True(launched);
        // Both start bools are set, the season is back to A, the game is paused and the input is
        // held.
        Assert.True(plank.GetComponent<Animator>().GetBool("start"));
        Assert.True(patty.GetBool("start"));
        Assert.True(CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.A));
        Assert.True(Game.Paused);
        Assert.True(InputManager.Instance.m_dialogOpen);

        // 62 frames later slot 0 holds the 40 coins, 1-2 is completed, FlyingHigh is unlocked in
        // data and SuperFox in the saved slot.
        StandInEngine.Step(62);
        Assert.Equal(40, ReadSlot(0).Coins);
        Assert.Contains(Data.LevelInfos, l => l.LevelName == "1-2" && l.LevelCompleted);
        Assert.True(Data.Achievements[(int)CDralaviaAchievementManager.Achievements.FlyingHigh - 1]);
        Assert.True(ReadSlot(0).m_achievements[(int)CDralaviaAchievementManager.Achievements.SuperFox - 1]);
        // The reward screen appears within 5 frames.
        CDralaviaReward reward = null;
        for (int i = 0; i < 5 && reward == null; i++)
        {
            StandInEngine.Step();
            reward = UnityEngine.Object.FindObjectOfType<CDralaviaReward>();
        }
        Assert.NotNull(CLogicManager.Instance.GetLogicBySceneName("Reward"));
        // 50 frames in, the counter shows between 45 and 55 and the points are still unpaid.
        StandInEngine.Step(50);
        Assert.InRange(int.Parse(reward.m_CoinsTxt.text.Replace(" Coins", "")), 45, 55);
        Assert.Equal(40, Game.Points);
        // 60 frames later it shows 100 Coins, rating child 1 is lit, the points are 40 + 100 = 140
        // and confirm is shown.
        StandInEngine.Step(60);
        Assert.Equal("100 Coins", reward.m_CoinsTxt.text);
        Assert.True(reward.m_RewardZone.GetChild(1).gameObject.activeSelf);
        Assert.Equal(140, Game.Points);
        Assert.True(Gui.m_btnConfirm.activeSelf);

        // Confirm frees the input, the map starts loading within 60 frames, and the Reward and HUD
        // logics are gone a frame later.
        StandInEngine.TapKey(KeyCode.Return);
        Assert.False(InputManager.Instance.m_dialogOpen);
        for (int i = 0; i < 60 && CLogicManager.Instance.GetLogic<CDralaviaLoadingScene>() == null; i++) StandInEngine.Step();
        Assert.NotNull(CLogicManager.Instance.GetLogic<CDralaviaLoadingScene>());
        Assert.True(Game.m_goToMap);
        StandInEngine.Step();
        Assert.Null(CLogicManager.Instance.GetLogicBySceneName("Reward"));
        Assert.Null(CLogicManager.Instance.GetLogicBySceneName("HUD"));
    }


    [Fact]
    public void WalkingOntoAPlankZoneCountsNothingAndADoubleJumpInTheSecondZonePaysItsRewardOnce()
    {
        RewardScene();
        CDralaviaHitZone plank = null;
        Animator patty = null;
        // The plank at x 3 and y 0.2 with zones 0.8 higher puts zone 1 at (3, 1), where the
        // walking player passes.
        CDralaviaCharacterBehavior player = LevelWithHudLogic(() => plank = Plank(0.8f, out patty, 3f));
        // Walking right into zone 1 starts nothing.
        StandInEngine.PressKey(KeyCode.RightArrow);
        for (int i = 0; i < 120 && player.transform.position.x < 3f; i++) StandInEngine.Step();
        StandInEngine.ReleaseKey(KeyCode.RightArrow);
        Assert.True(player.transform.position.x >= 3f);
        Assert.False(plank.GetComponent<Animator>().GetBool("start"));

        // The zones are reported directly: zone 2 and then zone 1, each with the flags shown.
        plank.AddHitZone(CDralaviaCheckHitZone.HitZone.Hitzone2, true, true, false);
        plank.AddHitZone(CDralaviaCheckHitZone.HitZone.Hitzone1, true, false, true);
        // The reward reads 75 Coins with rating child 1 lit, and the points rise from 0 to 75,
        // paid once.
        StandInEngine.Step(70);
        CDralaviaReward reward = UnityEngine.Object.FindObjectOfType<CDralaviaReward>();
        StandInEngine.Step(100);
        Assert.Equal("75 Coins", reward.m_CoinsTxt.text);
        Assert.True(reward.m_RewardZone.GetChild(1).gameObject.activeSelf);
        Assert.Equal(75, Game.Points);
    }


    // Treeling

    /// <summary>The HUD's system info panel: its message text, a hidden root and the treeling prompts (plant: Confirm or Abort; too few seeds: Confirm).</summary>
    static CDralaviaSystemInfo SystemInfo()
    {
        CDralaviaSystemInfo info = null;
        LevelFixture.Build("SystemInfo", Vector3.zero, go =>
        {
            info = go.AddComponent<CDralaviaSystemInfo>();
            // The message text sits under a root that starts hidden.
            info.m_root = LevelFixture.Child(go.transform, "Root");
            info.m_msgText = LevelFixture.Child(info.m_root.transform, "Message", typeof(Text)).GetComponent<Text>();
            info.m_root.SetActive(false);
            // Two prompts by type: the plant prompt with confirm and abort, and the too-few-seeds
            // prompt with confirm only.
            info.m_massageInfos = new[]
            {
                new CDralaviaSystemInfo.MassageInfo { infoType = CDralaviaSystemInfo.InfoType.TreelingPlant, massageID = 20000, BtnConfirmID = 22, showBtnAbort = true, BtnAbortID = 20 },
                new CDralaviaSystemInfo.MassageInfo { infoType = CDralaviaSystemInfo.InfoType.Treeling, massageID = 20010, BtnConfirmID = 22 },
            };
        }, Gui.transform);
        // Registered as the GUI's system info panel, where the treeling finds it.
        Gui.m_systemInfoPanel = info;
        return info;
    }

    static CDralaviaTreeling Treeling(int id, Vector3 position)
    {
        CDralaviaTreeling treeling = null;
        CDralaviaDialog dialog = DialogBox<CDralaviaDialog>("TreelingDialog", Vector3.zero);
        LevelFixture.Build("Treeling" + id, position, go =>
        {
            var trigger = go.AddComponent<BoxCollider2D>();
            trigger.isTrigger = true;
            trigger.size = new Vector2(3f, 2f);
            LevelFixture.Child(go.transform, "Sparkle", typeof(ParticleSystem));
            treeling = go.AddComponent<CDralaviaTreeling>();
            treeling.m_treelingID = id;
            // A treeling needs 10 seeds.
            treeling.m_needMagicSeeds = 10;
            // One line for the dialog that follows planting.
            treeling.m_plant = new[] { Line(3) };
            treeling.m_dialog = dialog;
            treeling.m_ArrowObj = LevelFixture.Child(go.transform, "Arrow");
            treeling.m_ArrowObj.SetActive(false);
            treeling.m_treelingVis = go.AddComponent<SpriteRenderer>();
            treeling.m_anim = go.AddComponent<Animator>();
            treeling.m_leavesToShow = new[] { LevelFixture.Child(go.transform, "Leaves") };
            treeling.m_leavesToShow[0].SetActive(false);
            // The flash starts transparent and off.
            treeling.m_whiteFlash = LevelFixture.Child(go.transform, "Flash", typeof(Image)).GetComponent<Image>();
            treeling.m_whiteFlash.color = new Color(1f, 1f, 1f, 0f);
            treeling.m_whiteFlash.gameObject.SetActive(false);
        });
        return treeling;
    }

    static void Seeds(int count)
    {
        // Seed i goes to level info 2 + i / 5, named 2-(i / 5 + 1), at slot i % 5; for example i =
        // 7 marks slot 2 of LevelInfos[3], named 2-2, and Seeds(10) fills LevelInfos[2] and [3].
        for (int i = 0; i < count; i++)
        {
            Data.LevelInfos[2 + i / 5].LevelName = "2-" + (i / 5 + 1);
            Data.LevelInfos[2 + i / 5].CollectedSeeds[i % 5] = true;
        }
    }

    [Fact]
    public void UpAtAnOpenTreelingAsksToPlantItAndConfirmPlantsItSavesOpensWorldThreeAndShowsItsLeavesAndDialog()
    {
        CDralaviaTreeling treeling = null;
        CDralaviaCharacterBehavior player = Level(() =>
        {
            // Save slot 0, progress 5, the first two barks and 10 seeds.
            Data.SetSaveData(new SaveGameData(), 0);
            Data.StoryProgress = 5;
            Data.CollectedBarks[0] = Data.CollectedBarks[1] = true;
            Seeds(10);
        }, () => { treeling = Treeling(1, new Vector3(1f, 1f, 0f)); Treeling(0, new Vector3(12f, 1f, 0f)); });
        // Created after the level, once Gui exists.
        CDralaviaSystemInfo info = SystemInfo();
        StandInEngine.Step();
        Assert.True(treeling.m_ArrowObj.activeSelf);
        Assert.True(treeling.GetComponentInChildren<ParticleSystem>().isPlaying);
        // 10 points, which the save should hold later.
        Game.AddPoints(10);

        // Up shows the plant prompt with confirm and abort and the text sound, holds the input and
        // hides the arrow.
        LevelContentTests.Press(KeyCode.UpArrow);
        Assert.True(info.m_root.activeSelf);
        Assert.Equal("Activate this checkpoint for 10 coins? (1)", info.m_msgText.text);
        Assert.True(Gui.m_btnConfirm.activeSelf && Gui.m_btnAbort.activeSelf);
        Assert.True(InputManager.Instance.m_dialogOpen);
        Assert.False(treeling.m_ArrowObj.activeSelf);
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ui_shop_text_00"));

        // Confirm plants treeling 1, saves it with the 10 coins to slot 0, opens 3-1, starts the
        // plant animation and stops the sparkle and the player.
        StandInEngine.TapKey(KeyCode.Return);
        Assert.False(info.m_root.activeSelf);
        Assert.True(Data.PlantTreelings[1]);
        Assert.True(ReadSlot(0).m_Treelings[1]);
        Assert.Equal(10, ReadSlot(0).Coins);
        Assert.Equal("3-1", Game.m_openNewLvl);
        Assert.True(treeling.m_anim.GetBool("plant"));
        Assert.False(treeling.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.Equal(0f, player.GetComponent<CorgiController>().Speed.x);

        // After 60 frames the flash is on and the leaves still hidden; 150 frames more show the
        // leaves.
        StandInEngine.Step(60);
        Assert.True(treeling.m_whiteFlash.gameObject.activeSelf);
        Assert.False(treeling.m_leavesToShow[0].activeSelf);
        StandInEngine.Step(150);
        Assert.True(treeling.m_leavesToShow[0].activeSelf);
        // Up to 200 more frames bring up the follow-up dialog, with the flash off.
        for (int i = 0; i < 200 && !PanelShown(treeling.m_dialog); i++) StandInEngine.Step();
        Assert.Equal("Return to the world map?", Shown(treeling.m_dialog));
        Assert.False(treeling.m_whiteFlash.gameObject.activeSelf);

        // After that dialog, Up at the planted treeling asks nothing more.
        StandInEngine.TapKey(KeyCode.Return);
        StandInEngine.TapKey(KeyCode.UpArrow);
        Assert.False(info.m_root.activeSelf);

        // With an enemy body at x 12, Up still brings up no prompt.
        LevelFixture.Build("Enemy", new Vector3(12f, 1f, 0f), go => { go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic; go.AddComponent<BoxCollider2D>(); });
        StandInEngine.Step(2);
        StandInEngine.TapKey(KeyCode.UpArrow);
        Assert.False(info.m_root.activeSelf);
    }

    [Fact]
    public void WithTooFewSeedsTheTreelingSaysSoADeclinedPlantKeepsItAndTheLastTreelingWaitsForTheStoryEnd()
    {
        CDralaviaTreeling treeling = null, forest = null;
        Level(() =>
        {
            Data.StoryProgress = 5;
            Data.CollectedBarks[0] = true;
            // 4 seeds fill slots 0 to 3 of LevelInfos[2], short of the 10 needed.
            Seeds(4);
        }, () => { treeling = Treeling(0, new Vector3(1f, 1f, 0f)); forest = Treeling(3, new Vector3(12f, 1f, 0f)); });
        CDralaviaSystemInfo info = SystemInfo();
        StandInEngine.Step();
        // Treeling 3 starts with its sprite off before the story end.
        Assert.False(forest.m_treelingVis.enabled);

        // Up shows the too-few-seeds prompt with no abort; confirming closes it, keeps the arrow
        // and plants nothing, and the input is free 8 frames later.
        StandInEngine.TapKey(KeyCode.UpArrow);
        Assert.Equal("Activate this checkpoint for 10 coins? (2)", info.m_msgText.text);
        Assert.False(Gui.m_btnAbort.activeSelf);
        StandInEngine.TapKey(KeyCode.Return);
        Assert.False(info.m_root.activeSelf);
        Assert.True(treeling.m_ArrowObj.activeSelf);
        Assert.False(Data.PlantTreelings[0]);
        StandInEngine.Step(8);
        Assert.False(InputManager.Instance.m_dialogOpen);

        // With 10 seeds the plant prompt offers abort; aborting plants nothing, keeps the arrow,
        // frees the input and leaves no level to open.
        Seeds(10);
        StandInEngine.TapKey(KeyCode.UpArrow);
        Assert.True(Gui.m_btnAbort.activeSelf);
        StandInEngine.TapKey(KeyCode.Backspace);
        Assert.False(Data.PlantTreelings[0]);
        Assert.True(treeling.m_ArrowObj.activeSelf);
        Assert.False(InputManager.Instance.m_dialogOpen);
        Assert.Equal(string.Empty, Game.m_openNewLvl);

        StandInEngine.Reset();
        // At progress 20 with treeling 3 planted, it is visible, ready and leafy, with no arrow.
        Level(() => { Data.StoryProgress = 20; Data.PlantTreelings[3] = true; }, () => forest = Treeling(3, new Vector3(1f, 1f, 0f)));
        Assert.True(forest.m_treelingVis.enabled);
        Assert.True(forest.m_anim.GetBool("isReady"));
        Assert.True(forest.m_leavesToShow[0].activeSelf);
        Assert.False(forest.m_ArrowObj.activeSelf);
    }

}
