using System;
using System.Linq;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Issue 8: what a level holds beside the player and the enemies.</summary>
public class LevelContentTests : GameTest
{
    static CDralaviaGUIManager Gui { get { return CDralaviaGUIManager.GetInstance(); } }
    static CDralaviaGameDataManager Data { get { return CDralaviaGameDataManager.Instance; } }
    static CDralaviaGameManager Game { get { return CDralaviaGameManager.GetInstance(); } }

    /// <summary>
    /// LevelFixture.Level with more in its scene: boot, beforeLoad, the HUD, then the level manager,
    /// ground from x -20 to 20, the player at x 0, the start checkpoint and the season manager, then
    /// what inScene builds; one frame runs the Starts.
    /// </summary>
    public static CDralaviaCharacterBehavior Level(Action beforeLoad, Action inScene)
    {
        LevelFixture.Boot();
        if (beforeLoad != null) beforeLoad();
        LevelFixture.Hud();
        StandInEngine.Step();
        CDralaviaCharacterBehavior player = null;
        LevelFixture.LoadScene(() =>
        {
            LevelFixture.LevelManager();
            LevelFixture.Ground(new Vector3(0f, -0.5f, 0f), new Vector2(40f, 1f));
            LevelFixture.Ground(new Vector3(0f, -0.5f, 0f), new Vector2(40f, 1f), LevelFixture.PlatformsB);
            player = LevelFixture.Player(new Vector3(0f, 1f, 0f));
            LevelFixture.CheckPoint<CDralaviaCheckPoint>("Start", new Vector3(0f, 1f, 0f), 0);
            LevelFixture.Seasons();
            if (inScene != null) inScene();
        });
        StandInEngine.Step();
        return player;
    }

    /// <summary>Kills the player and runs the frames to its respawn.</summary>
    static void DieAndRespawn(CDralaviaCharacterBehavior player)
    {
        player.TakeDamage(1000, new GameObject("Enemy"), DamageType.Normal);
        StandInEngine.Step(125);
    }

    // Job 1: shootable checkpoint

    static CDralaviaCheckPointShooter BubbleCheckpoint(Vector3 position, int order)
    {
        CDralaviaCheckPointShooter checkpoint = LevelFixture.CheckPoint<CDralaviaCheckPointShooter>("Bubble", position, order);
        checkpoint.gameObject.layer = LevelFixture.Enemies;
        checkpoint.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
        checkpoint.CheckpointAnimator = checkpoint.gameObject.AddComponent<Animator>();
        checkpoint.BubbleAnimator = LevelFixture.Child(checkpoint.transform, "Bubble", typeof(Animator)).GetComponent<Animator>();
        return checkpoint;
    }

    [Fact]
    public void AnArrowActivatesTheBubbleCheckpointOnceWithItsAnimationsAndSoundAndARespawnComesBackThere()
    {
        CDralaviaCheckPointShooter checkpoint = null;
        CDralaviaCharacterBehavior player = Level(null, () => checkpoint = BubbleCheckpoint(new Vector3(4f, 1f, 0f), 1));
        StandInEngine.Step();
        Game.AddPoints(30);

        StandInEngine.TapKey(KeyCode.K);
        for (int i = 0; i < 20 && !checkpoint.Activated; i++) StandInEngine.Step();
        Assert.True(checkpoint.Activated);
        Assert.True(checkpoint.CheckpointAnimator.GetBool("Activate"));
        Assert.True(checkpoint.BubbleAnimator.GetBool("Burst"));
        Assert.Equal(CAutoDestruct.EDestructType.EDDT_Animation, checkpoint.BubbleAnimator.GetComponent<CAutoDestruct>().DestructType);
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ui_checkpoint_00"));

        Game.AddPoints(20);
        DieAndRespawn(player);
        Assert.Equal(new Vector3(4f, 1f, 0f), player.transform.position);
        Assert.Equal(30, Game.Points);
        Assert.Empty(StandInEngine.Errors);
    }

    [Fact]
    public void OnlyAPlayerProjectileActivatesTheBubbleCheckpointAndOnlyTheFirstTime()
    {
        CDralaviaCheckPointShooter checkpoint = null;
        CDralaviaCharacterBehavior player = Level(null, () => checkpoint = BubbleCheckpoint(new Vector3(1.5f, 1f, 0f), 1));
        StandInEngine.Step();

        StandInEngine.TapKey(KeyCode.Return);
        checkpoint.TakeDamage(10, new GameObject("EnemyShot"), DamageType.Normal);
        Assert.False(checkpoint.Activated);

        var shot = new GameObject("Arrow") { layer = LevelFixture.PlayerProjectiles };
        checkpoint.TakeDamage(10, shot, DamageType.Normal);
        Assert.True(checkpoint.Activated);
        Game.AddPoints(40);
        checkpoint.BubbleAnimator.ResetTrigger("Burst");
        checkpoint.TakeDamage(10, shot, DamageType.Normal);
        Assert.False(checkpoint.BubbleAnimator.GetBool("Burst"));
        DieAndRespawn(player);
        Assert.Equal(0, Game.Points);
    }

    // Job 2: checkpoint purchase

    /// <summary>
    /// Map point 1-1 as the loading step leaves it: the HUD logic runs beside the level, so that a
    /// popup logic's scene loads next to them.
    /// </summary>
    public static CDralaviaCharacterBehavior LevelWithHudLogic(Action inScene)
    {
        return Level(() =>
        {
            Game.m_currentWorldMapPoint = "1-1";
            CLogicManager.Instance.AddLogic<CDralaviaHUDLoader>(new HUDLogicParams());
            StandInEngine.Step();
        }, inScene);
    }

    /// <summary>The text panel a dialog finds in Start: txt_Panel with txt_Message and txt_Title.</summary>
    public static void DialogPanel(Transform dialog)
    {
        Transform panel = LevelFixture.Child(dialog, "txt_Panel").transform;
        LevelFixture.Child(panel, "txt_Message", typeof(Text));
        LevelFixture.Child(panel, "txt_Title", typeof(Text));
    }

    public static CDralaviaDialog.DialogInfo Line(int message, bool confirm = true, bool abort = false, bool info = false, bool skip = false)
    {
        return new CDralaviaDialog.DialogInfo { messageID = message, titleID = 6, showBtnConfirm = confirm, showBtnAbort = abort, BtnAbortID = 20, showBtnInfo = info, BtnInfoID = 22, showBtnSkip = skip };
    }

    /// <summary>
    /// What the "DialogCheckpoint" scene holds when it loads: its canvas root with the
    /// "DialogueCheckPoint" dialog (the cost text, then the text panel) asking one question with Info and Abort.
    /// </summary>
    static void CheckpointDialogScene()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name != "DialogCheckpoint") return;
            var canvas = new GameObject("Canvas", typeof(Canvas));
            UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(canvas, scene);
            LevelFixture.Build("DialogueCheckPoint", Vector3.zero, go =>
            {
                LevelFixture.Child(go.transform, "Cost", typeof(Text));
                DialogPanel(go.transform);
                go.AddComponent<CDralaviaCheckpointDialog>().m_Dialogs = new[] { Line(0, false, true, true) };
            }, canvas.transform);
            canvas.AddComponent<CUGuiScreen>();
        };
    }

    static CDralaviaCheckPoint ShopCheckpoint(Vector3 position, int order)
    {
        CDralaviaCheckPoint checkpoint = null;
        LevelFixture.Build("Shop", position, go =>
        {
            checkpoint = go.AddComponent<CDralaviaCheckPoint>();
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
        StandInEngine.TapKey(KeyCode.UpArrow);
        StandInEngine.Step(2);
        return UnityEngine.Object.FindObjectOfType<CDralaviaCheckpointDialog>();
    }

    static string Shown(CDralaviaDialog dialog) { return dialog.transform.Find("txt_Panel/txt_Message").GetComponent<Text>().text; }

    [Fact]
    public void UpAtTheCheckpointOffersItForItsLevelPriceAndInfoBuysItCapturingTheLevelState()
    {
        CheckpointDialogScene();
        CDralaviaCheckPoint checkpoint = null;
        CDralaviaCharacterBehavior player = LevelWithHudLogic(() => checkpoint = ShopCheckpoint(new Vector3(0.5f, 1f, 0f), 1));
        Game.AddPoints(25);
        StandInEngine.Step();
        GameObject arrow = checkpoint.transform.Find("ArrowCheckpoint").gameObject;
        Assert.True(arrow.activeSelf);

        CDralaviaCheckpointDialog dialog = OpenCheckpointDialog();
        Assert.NotNull(CDralaviaCheckpointDialogLogic.Instance);
        Assert.Matches(@"^Activate this checkpoint for 20 coins\? \(\d+\)$", Shown(dialog));
        Assert.Equal("20", dialog.transform.Find("Cost").GetComponent<Text>().text);
        Assert.False(dialog.transform.Find("Cost").gameObject.activeSelf);
        Assert.True(checkpoint.CheckpointAnimator.GetBool("Talk"));
        Assert.True(Gui.m_btnInfo.activeSelf && Gui.m_btnAbort.activeSelf);
        Assert.True(InputManager.Instance.m_dialogOpen);

        StandInEngine.PressKey(KeyCode.L);
        StandInEngine.Step();
        StandInEngine.ReleaseKey(KeyCode.L);
        Assert.True(checkpoint.Activated);
        Assert.Equal(5, Game.Points);
        Assert.True(checkpoint.CheckpointAnimator.GetBool("Activate"));
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ui_checkpoint_00"));
        Assert.True(CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.A));

        StandInEngine.TapKey(KeyCode.Backspace);
        StandInEngine.Step(15);
        Assert.Null(CDralaviaCheckpointDialogLogic.Instance);
        Assert.False(dialog != null && dialog.transform.Find("txt_Panel").gameObject.activeSelf);
        Assert.False(checkpoint.CheckpointAnimator.GetBool("Talk"));
        Assert.False(InputManager.Instance.m_dialogOpen);
        Assert.False(arrow.activeSelf);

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
        Game.m_currentWorldMapPoint = "0-3";
        Game.AddPoints(5);
        StandInEngine.Step();

        CDralaviaCheckpointDialog dialog = OpenCheckpointDialog();
        Assert.Matches("for 10 coins", Shown(dialog));
        Assert.Contains(StandInEngine.Errors, e => e.Contains("Checkpoint Dialog Cost: default xml value"));

        StandInEngine.PressKey(KeyCode.L);
        StandInEngine.Step();
        Assert.False(checkpoint.Activated);
        Assert.Equal(5, Game.Points);
        Assert.True(CAudioManager.Instance.IsPlaying("FX_UI_shop_noCash_00"));
        Assert.False(checkpoint.CheckpointAnimator.GetBool("Activate"));
    }


    // Job 3: treasure chest

    /// <summary>A coin prefab as the level manager's drops hold it: a dynamic body with a trigger circle and its sprite.</summary>
    public static GameObject CoinPrefab(string name)
    {
        GameObject go = LevelFixture.Prefab(name, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer));
        go.GetComponent<Rigidbody2D>().gravityScale = 0f;
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        go.GetComponent<CircleCollider2D>().radius = 0.3f;
        go.AddComponent<CDralaviaCoin>();
        return go;
    }

    static void CoinDrops()
    {
        LevelManager.Instance.m_coinPrefabsGold = CoinPrefab("CoinGold");
        LevelManager.Instance.m_coinPrefabsSilver = CoinPrefab("CoinSilver");
        LevelManager.Instance.m_coinPrefabsCopper = CoinPrefab("CoinCopper");
    }

    static TreasureChest Chest(EChestType type, Vector3 position, Action<TreasureChest> fill = null)
    {
        TreasureChest chest = null;
        LevelFixture.Build("Chest", position, go =>
        {
            go.layer = LevelFixture.Enemies;
            go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
            go.AddComponent<Animator>();
            chest = go.AddComponent<TreasureChest>();
            chest.ChestType = type;
            chest.InitialHealth = 10;
            if (fill != null) fill(chest);
        });
        return chest;
    }

    static int CoinsLying { get { return UnityEngine.Object.FindObjectsOfType<CDralaviaCoin>().Sum(c => c.PointsToAdd); } }

    [Fact]
    public void AMeleeHitOpensTheGoldChestOnceDroppingItsCoinsCountsItForTheTreasureHunterAndARespawnClosesItAgain()
    {
        TreasureChest chest = null;
        CDralaviaCharacterBehavior player = Level(() => Data.TreasureCount = 9, () => chest = Chest(EChestType.Gold, new Vector3(1.5f, 0.5f, 0f)));
        CoinDrops();
        StandInEngine.Step();

        StandInEngine.TapKey(KeyCode.Return);
        Assert.True(chest.GetComponent<Animator>().GetBool("Open"));
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ui_treasure_open_00"));
        Assert.Equal(25, CoinsLying);
        Assert.Equal(10, Data.TreasureCount);
        Assert.True(Data.Achievements[(int)CDralaviaAchievementManager.Achievements.TreasureHunter - 1]);
        Assert.False(chest.GetComponent<Collider2D>().enabled);

        StandInEngine.Step(30);
        StandInEngine.TapKey(KeyCode.Return);
        Assert.Equal(10, Data.TreasureCount);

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
        pickup.IsDynamicallySpawned = true;
        return pickup;
    }

    static GameObject GhostPrefab()
    {
        GameObject ghost = LevelFixture.Prefab("ChestGhost", typeof(Animator));
        SimpleProjectile shot = LevelFixture.Prefab("GhostShot", typeof(Rigidbody2D), typeof(BoxCollider2D)).AddComponent<SimpleProjectile>();
        shot.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        shot.GetComponent<BoxCollider2D>().isTrigger = true;
        shot.GetComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
        shot.Speed = 8f;
        shot.Damage = 20;
        shot.OnScreenCheck = false;
        shot.CollisionMask = 1 << LevelFixture.PlayerLayer;
        ghost.AddComponent<CDralaviaChestGhost>().ProjectileTemplate = shot.gameObject;
        return ghost;
    }

    [Fact]
    public void ChestsDropTheirBottleGrindstoneOrAGhostThatShootsAtThePlayerOnlyForAMeleeHitAndTakeThemBackOnARespawn()
    {
        TreasureChest bottleChest = null, stoneChest = null, ghostChest = null;
        CDralaviaCharacterBehavior player = Level(null, () =>
        {
            bottleChest = Chest(EChestType.Bottle, new Vector3(5f, 0.5f, 0f), c => { c.BottleTemplate = PickupPrefab<CDralaviaPickupBottle>("Bottle").gameObject; c.BottleOffset = Vector3.up; });
            stoneChest = Chest(EChestType.GrindStone, new Vector3(7f, 0.5f, 0f), c => { c.GrindStoneTemplate = PickupPrefab<CDralaviaPickupGrindStone>("Grindstone").gameObject; c.GrindStoneIndex = 1; });
            ghostChest = Chest(EChestType.Ghost, new Vector3(6f, 0.5f, 0f), c => { c.GhostTemplate = GhostPrefab(); c.GhostOffset = new Vector3(0f, 0.5f, 0f); });
        });
        StandInEngine.Step();
        GameObject melee = player.GetComponent<CharacterMelee>().MeleeCollider;

        bottleChest.TakeDamage(10, new GameObject("Arrow") { layer = LevelFixture.PlayerProjectiles }, DamageType.Normal);
        Assert.False(bottleChest.GetComponent<Animator>().GetBool("Open"));
        Assert.Null(UnityEngine.Object.FindObjectOfType<CDralaviaPickupBottle>());

        bottleChest.TakeDamage(10, melee, DamageType.Normal);
        stoneChest.TakeDamage(10, melee, DamageType.Normal);
        Assert.Equal(new Vector3(5f, 1.5f, 0f), UnityEngine.Object.FindObjectOfType<CDralaviaPickupBottle>().transform.position);
        Assert.Equal(1, UnityEngine.Object.FindObjectOfType<CDralaviaPickupGrindStone>().ItemId);

        ghostChest.TakeDamage(10, melee, DamageType.Normal);
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_eny_chest_ghost_appear_00"));
        CDralaviaChestGhost ghost = UnityEngine.Object.FindObjectOfType<CDralaviaChestGhost>();
        Assert.Equal(new Vector3(6f, 1f, 0f), ghost.transform.position);
        ghost.SendMessage("FireProjectile");
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_eny_chest_ghost_shoot_00"));
        StandInEngine.Step(60);
        Assert.Equal(80, player.HealthFox);
        Assert.Equal(3, Data.TreasureCount);
        Assert.Empty(StandInEngine.Errors);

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
        Level(() => { Data.LevelInfos[0].LevelName = "1-1"; Data.LevelInfos[0].BottleCollected = true; },
            () => chest = Chest(EChestType.Bottle, new Vector3(1.5f, 0.5f, 0f), c => c.BottleTemplate = PickupPrefab<CDralaviaPickupBottle>("Bottle").gameObject));
        Assert.True(chest.GetComponent<Animator>().GetBool("Open"));

        StandInEngine.TapKey(KeyCode.Return);
        Assert.Null(UnityEngine.Object.FindObjectOfType<CDralaviaPickupBottle>());
        Assert.False(chest.GetComponent<Collider2D>().enabled);
        Assert.Equal(1, Data.TreasureCount);
    }

}
