/*
 * Drives the world map, hub, season tree, wedding scene and level exit through the FrontEndTest
 * helpers, then checks the game state each one leaves behind. The constructor hands BuildWorldMap
 * to Holds, and BuildWorldMap fills m_Map, so the map tests read the map through that field once
 * ToMap has loaded a point. Playing writes a save into slot 0 before any scene loads. The key and
 * time helpers then let movement, dialogs and fades run, so their results can be asserted. The
 * wedding and exit tests build their own objects with BuildWedding, Rick and Exit, and Saved reads
 * slot 0 back to show whether a save was written.
 */
using System;
using System.Linq;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The world map, the hub, season tree and wedding, the level exit.</summary>
public class FrontEndMapTests : FrontEndTest
{
    /// <summary>
    /// Set only inside BuildWorldMap; every test that reads it has loaded the map through ToMap
    /// first.
    /// </summary>
    CDralaviaWorldMapNav m_Map;

    public FrontEndMapTests()
    {
        // BuildWorldMap is handed over under the name WorldMap, not called here, so m_Map stays
        // null until that builder runs.
        Holds("WorldMap", BuildWorldMap);
    }

    /// <summary>
    /// Creates a map point of type T at (x, 0, 0) and gives it a visible name from its x, then lets
    /// the caller set the rest. For x 2 the visible name is "100" plus "2", which gives the 1002
    /// the walking test expects in m_currentWorldMapPointName. The hub at x -2 gets 100-2.
    /// </summary>
    static T Point<T>(string name, Transform parent, float x, Action<T> serialized) where T : CDralaviaWorldMapNavPoint
    {
        return Component<T>(name, parent, p =>
        {
            p.transform.position = new Vector3(x, 0f, 0f);
            p.m_visibleName = "100" + x;
            // Runs after the shared position and name are set, so a caller can overwrite either.
            serialized(p);
        });
    }

    /// <summary>
    /// Builds one waypoint per x, in order, each at y 0.5 except the last, which sits at y 0 like
    /// the points. For example, Way(ways, 1f, 2f) gives (1, 0.5) then (2, 0). The raised steps are
    /// what let the walking test see Fox.y above 0 between points.
    /// </summary>
    static Transform[] Way(Transform parent, params float[] xs)
    {
        return xs.Select((x, i) => { Transform t = Obj("wp", parent).transform; t.position = new Vector3(x, i < xs.Length - 1 ? 0.5f : 0f, 0f); return t; }).ToArray();
    }

    /// <summary>
    /// The map: the hub at x -2 with its four branches, the first season's levels 1-1 to 1-4 at x 0 to 6
    /// joined by waypoints, the fox, the level name, info box, coins and confirm prompt.
    /// </summary>
    void BuildWorldMap()
    {
        Transform points = Obj("MapPoints", null).transform;
        Transform ways = Obj("Ways", null).transform;
        // Index 0 is left empty so that p[i] matches level 1-i.
        var p = new CDralaviaWorldMapNavPoint[5];
        CDralaviaWorldMapNavHubArea hub = Point<CDralaviaWorldMapNavHubArea>("HUB_Area", points, -2f, h =>
        {
            h.m_available = true;
            h.m_direction = h.m_backDirection = CDralaviaWorldMapNavPoint.MoveToNext.HubArea;
        });
        // Levels 1-1 to 1-4 sit at x 0, 2, 4 and 6.
        for (int i = 1; i <= 4; i++)
            p[i] = Point<CDralaviaWorldMapNavPoint>("1-" + i, points, 2f * (i - 1), n =>
            {
                n.m_direction = CDralaviaWorldMapNavPoint.MoveToNext.Right;
                n.m_backDirection = CDralaviaWorldMapNavPoint.MoveToNext.Left;
                // n.name is already the point's name here, so 1-2 gets Level1-2 and only 1-4 is
                // marked as a bonus level.
                n.m_levelName = "Level" + n.name;
                n.m_isBonusLvl = n.name == "1-4";
            });
        // The first points of the other three seasons sit left of the hub at x -4, -5 and -6, with
        // nothing set beyond position and name.
        var others = new[] { "2-1", "3-1", "4-1" }.Select((n, i) => Point<CDralaviaWorldMapNavPoint>(n, points, -4f - i, q => { })).ToArray();
        hub.m_firstPoint = p[1].transform;
        // The hub's path to 1-1 runs through (-1, 0.5), then (0, 0), ending on 1-1's x.
        hub.m_firstPointNav = Way(ways, -1f, 0f);
        hub.m_secondPoint = others[0].transform;
        hub.m_thirdPoint = others[1].transform;
        hub.m_fourthPoint = others[2].transform;
        // The other three branches get empty waypoint lists.
        hub.m_secondPointNav = hub.m_thirdPointNav = hub.m_fourthPointNav = new Transform[0];
        for (int i = 1; i <= 4; i++)
        {
            // Each level links back to the one before it, with the hub behind 1-1.
            p[i].m_firstPoint = i == 1 ? hub.transform : p[i - 1].transform;
            // The way back starts one unit right of the previous point and ends on it; for 1-2
            // that is (1, 0.5), then (0, 0).
            p[i].m_firstPointNav = Way(ways, p[i].m_firstPoint.position.x + 1f, p[i].m_firstPoint.position.x);
            // 1-4 has no next point. For the others, the way forward runs from x+1 to x+2, so 1-2
            // reaches 1-3 through (3, 0.5) and (4, 0).
            p[i].m_secondPoint = i == 4 ? null : p[i + 1].transform;
            p[i].m_secondPointNav = Way(ways, p[i].transform.position.x + 1f, p[i].transform.position.x + 2f);
        }

        // The navigator starts at the hub and finds the points under MapPoints. The fox gets an
        // Animator because the walking test reads its Running flag.
        m_Map = Component<CDralaviaWorldMapNav>("MapNav", null, m =>
        {
            m.m_startPoint = hub.transform;
            m.m_mapPoints = points;
            m.m_player = Obj("Fox", null, typeof(Animator)).transform;
            m.m_txtLevelName = Obj("txt_LevelName", null, typeof(Text)).GetComponent<Text>();
            m.m_infoBox = Obj("InfoBox", null).transform;
            // Each info-box icon gets a Text child; the walking test reads the seed count, such as
            // 1/5, from the SeedIcon one.
            foreach (string icon in new[] { "SeedIcon", "ManaOre", "Grindstone" }) Obj("Text", Obj(icon, m.m_infoBox).transform, typeof(Text));
            m.m_coinsText = Obj("txt_Coins", null, typeof(Text)).GetComponent<Text>();
            // The confirm prompt starts hidden, and the walking test expects it to appear once the
            // fox stops on a point.
            m.m_btnConfirm = Hidden("btn_Confirm", null).transform;
        });
    }

    /// <summary>A slot in play whose story has reached the map and whose completed levels are given.</summary>
    static void Playing(int story, params string[] completed)
    {
        // Difficulty 2 is fixed for every slot; only StoryProgress and the completed list vary.
        var save = new SaveGameData { Difficulty = 2, StoryProgress = story };
        // Completed levels fill m_LevelInfos from index 0 in the order given. Each is marked
        // completed, with its info box shown and only its first seed collected, which is how the
        // walking test comes to read 1/5.
        for (int i = 0; i < completed.Length; i++)
        {
            save.m_LevelInfos[i].LevelName = completed[i];
            save.m_LevelInfos[i].LevelCompleted = true;
            save.m_LevelInfos[i].ShowInfoBox = true;
            save.m_LevelInfos[i].CollectedSeeds[0] = true;
        }
        // Stored as slot 0, the slot that Saved reads back from.
        CDralaviaGameDataManager.Instance.SetSaveData(save, 0);
    }

    static void ToMap(string point)
    {
        // The flag is set before loading, and the assert then requires that the load ended with a
        // world map in place.
        Game.m_goToMap = true;
        LoadTo(point);
        Assert.NotNull(CDralaviaWorldMap.Instance);
    }

    static void Hold(KeyCode key, float seconds)
    {
        // Keeps a key down for the given time, then releases it and steps once more, as the
        // walking test does by hand before checking that the fox has stopped.
        StandInEngine.PressKey(key);
        Seconds(seconds);
        StandInEngine.ReleaseKey(key);
        StandInEngine.Step();
    }

    Vector3 Fox { get { return m_Map.m_player.position; } }

    /// <summary>
    /// Looks the point up by object name, so each point name must stay unique in the scene.
    /// </summary>
    static float At(string point) { return GameObject.Find(point).transform.position.x; }

    [Fact]
    public void TheFoxWalksFromItsPointToTheNextOpenOneAndConfirmLoadsThatLevel()
    {
        // Story 5 with 1-1 completed is what leaves 1-2 open; the slot's single seed shows as 1/5
        // below.
        Boot();
        Playing(5, "1-1");
        // Set before loading, so the coin text already shows 42 when the map opens.
        Game.SetPoints(42);
        ToMap("1-1");
        Assert.Equal(At("1-1"), Fox.x);
        Assert.Equal("42", m_Map.m_coinsText.text);
        Assert.Equal("1/5", m_Map.m_infoBox.Find("SeedIcon").GetComponentInChildren<Text>().text);
        // After SetInfoBox the box is expected to be hidden, and no level info may carry the name
        // -1.
        Game.SetInfoBox(m_Map.m_infoBox);
        Assert.False(m_Map.m_infoBox.gameObject.activeSelf);
        Assert.DoesNotContain(CDralaviaGameDataManager.Instance.LevelInfos, info => info.LevelName == "-1");

        // After 0.3 s the fox is on the raised first waypoint of the way to 1-2, so both its x and
        // its y have moved.
        StandInEngine.PressKey(KeyCode.RightArrow);
        Seconds(0.3f);
        Assert.True(m_Map.m_player.GetComponent<Animator>().GetBool("Running"));
        Assert.True(Fox.x > At("1-1") && Fox.y > 0f);
        Seconds(2f); // on to 1-2, where the locked 1-3 stops it
        StandInEngine.ReleaseKey(KeyCode.RightArrow);
        StandInEngine.Step();
        // Compared to one decimal place, since the fox ends its walk near, not exactly on, 1-2's
        // x.
        Assert.Equal(At("1-2"), Fox.x, 1);
        Assert.False(m_Map.m_player.GetComponent<Animator>().GetBool("Running"));
        Assert.True(m_Map.m_btnConfirm.gameObject.activeSelf);
        // The level name text wraps the visible name 1002 in # marks.
        Assert.Equal("#1002#", m_Map.m_txtLevelName.text);

        // Confirm then loads 1-2. After 1.5 s the map is gone, the current point is 1-2 and the
        // level's logic has started once.
        Tap(KeyCode.Return);
        Seconds(1.5f);
        Assert.Equal("1-2", Game.m_currentWorldMapPoint);
        Assert.Equal("1002", Game.m_currentWorldMapPointName);
        Assert.Null(CDralaviaWorldMap.Instance);
        Assert.Equal(1, Started<CDralaviaGorgeousGorge>());
    }

    [Fact]
    public void ConfirmOnABonusLevelWithoutItsSeedsShowsTheBonusInfoInstead()
    {
        Boot();
        // 1-4 is open here because 1-3 is completed, and the slot holds only each completed
        // level's first seed.
        Playing(5, "1-1", "1-2", "1-3");
        ToMap("1-4");
        Assert.Equal(At("1-4"), Fox.x);
        // Forced on so the test can see Confirm hide it, along with the level name.
        m_Map.m_btnConfirm.gameObject.SetActive(true);

        // On this bonus point, Confirm opens the info panel and marks a dialog as open instead of
        // loading the level.
        Tap(KeyCode.Return);
        Assert.True(Gui.m_systemInfoPanel.m_root.activeSelf);
        Assert.Equal("New game", Gui.m_systemInfoPanel.m_msgText.text);
        Assert.False(m_Map.m_btnConfirm.gameObject.activeSelf);
        Assert.False(m_Map.m_txtLevelName.gameObject.activeSelf);
        Assert.True(InputManager.Instance.m_dialogOpen);

        // A second Return closes the panel, restores the prompt and clears the dialog flag, with
        // the map still loaded at 1-4.
        Tap(KeyCode.Return);
        Seconds(0.5f);
        Assert.False(Gui.m_systemInfoPanel.m_root.activeSelf);
        Assert.True(m_Map.m_btnConfirm.gameObject.activeSelf);
        Assert.False(InputManager.Instance.m_dialogOpen);
        Assert.NotNull(CDralaviaWorldMap.Instance);
        Assert.Equal("1-4", Game.m_currentWorldMapPoint);
        NoErrors();
    }

    [Fact]
    public void FromTheHubTheStickPicksAnOpenBranchAndLeftLeadsBack()
    {
        Boot();
        Playing(5);
        ToMap("HUB_Area");
        Assert.Equal(At("HUB_Area"), Fox.x);
        // Down leads nowhere from the hub in this map, so the fox stays where it is.
        Hold(KeyCode.DownArrow, 1f);
        Assert.Equal(At("HUB_Area"), Fox.x);

        // Right takes the first branch to 1-1. With no level completed, 1-2 stays closed, so the
        // second Right leaves the fox on 1-1.
        Hold(KeyCode.RightArrow, 1.5f);
        Assert.Equal(At("1-1"), Fox.x, 1);
        Hold(KeyCode.RightArrow, 1.5f);
        Assert.Equal(At("1-1"), Fox.x, 1);

        Hold(KeyCode.LeftArrow, 1.5f);
        Assert.Equal(At("HUB_Area"), Fox.x, 1);
        // Walking left flips the fox to face left.
        Assert.Equal(-1f, m_Map.m_player.localScale.x);

        // Emptying 1-1's way back turns the next Left into a jump rather than a walk. The short
        // Right after it leaves the fox between the two points.
        GameObject.Find("1-1").GetComponent<CDralaviaWorldMapNavPoint>().m_firstPointNav = new Transform[0];
        Hold(KeyCode.RightArrow, 1.5f);
        Hold(KeyCode.LeftArrow, 0.5f); // no way back: the fox is set on the hub at once
        Assert.Equal(At("HUB_Area"), Fox.x);
        Hold(KeyCode.RightArrow, 0.3f);
        Assert.InRange(Fox.x, At("HUB_Area") + 0.1f, At("1-1") - 0.1f);
        NoErrors();
    }

    [Fact]
    public void PauseOnTheMapHidesTheFoxAndThePromptsUntilItIsPressedAgain()
    {
        Boot();
        Playing(5, "1-1");
        ToMap("1-1");
        // Escape pauses the game and hides the fox and info box. The Right held while paused must
        // not move the fox, as the final position check shows.
        Tap(KeyCode.Escape);
        Assert.True(Game.Paused);
        Assert.True(Gui.PauseScreen.activeSelf);
        Assert.False(m_Map.m_player.gameObject.activeSelf);
        Assert.False(m_Map.m_infoBox.gameObject.activeSelf);
        Hold(KeyCode.RightArrow, 0.5f);

        Tap(KeyCode.Escape);
        Assert.False(Game.Paused);
        Assert.True(m_Map.m_player.gameObject.activeSelf);
        Assert.True(m_Map.m_infoBox.gameObject.activeSelf);
        Assert.Equal(At("1-1"), Fox.x);
    }

    /// <summary>
    /// Story 0 keeps 1-1 closed and story 5 opens it. 1-3 opens only once 1-2, the level before it,
    /// is completed. A finished first season at story 20 still leaves 2-1 closed.
    /// </summary>
    [Theory]
    [InlineData("1-1", 0, new string[0], false)]
    [InlineData("1-1", 5, new string[0], true)]
    [InlineData("1-3", 5, new[] { "1-1" }, false)]
    [InlineData("1-3", 5, new[] { "1-2" }, true)]
    [InlineData("2-1", 20, new[] { "1-1", "1-2", "1-3", "1-4" }, false)]
    public void APointIsOpenWithTheStoryOrWhenTheLevelBeforeItIsCompleted(string point, int story, string[] completed, bool open)
    {
        Boot();
        Playing(story, completed);
        ToMap("HUB_Area");
        Assert.Equal(open, GameObject.Find(point).GetComponent<CDralaviaWorldMapNavPoint>().m_available);
    }

    [Fact]
    public void TheSecondTreelingOpensTheThirdSeasonAndTheMapCheatOpensEveryPoint()
    {
        Boot();
        Playing(5);
        // Index 1 is the second treeling, which opens 3-1. m_mapUnlocked opens every point, the
        // bonus 1-4 included, and is cleared once the map has turned it into m_unlockAllLvl.
        CDralaviaGameDataManager.Instance.PlantTreelings[1] = true;
        Game.m_mapUnlocked = true;
        ToMap("HUB_Area");
        Assert.True(GameObject.Find("3-1").GetComponent<CDralaviaWorldMapNavPoint>().m_available);
        Assert.True(GameObject.Find("1-4").GetComponent<CDralaviaWorldMapNavPoint>().m_available);
        Assert.True(Game.m_unlockAllLvl);
        Assert.False(Game.m_mapUnlocked);
    }

    [Fact]
    public void TheHubSetsHubInputShowsTheHudAndPlaysItsMusicUntilItEnds()
    {
        Boot();
        Playing(5);
        // Loading HUB_Area directly brings up the hub screen as the current logic, with hub input,
        // the HUD and the hub theme.
        LoadTo("HUB_Area");
        Assert.NotNull(CDralaviaHUBScreen.Instance);
        Assert.Same(CDralaviaHUBScreen.Instance, Game.m_CurrentLogic);
        Assert.True(InputManager.Instance.m_isHubArea);
        Assert.True(Gui.HUD.activeSelf);
        Assert.Equal("HUB_Area", CDralaviaAudioMixer.Instance.m_CurrentPlaySound);
        Assert.True(CAudioManager.Instance.IsPlaying("lvl_HA_theme"));

        // Removing the hub logic and stepping twice must undo its hub input flag and stop its
        // theme.
        Logics.RemoveLogic(CDralaviaHUBScreen.Instance);
        StandInEngine.Step(2);
        Assert.False(InputManager.Instance.m_isHubArea);
        Assert.False(CAudioManager.Instance.IsPlaying("lvl_HA_theme"));
        NoErrors();
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(5, true)]
    public void TheSeasonTreeLocksTheDialogAndShowsTheHudOnlyAfterTheIntroAndAppliesTheCheats(int story, bool hud)
    {
        Boot();
        Playing(story);
        Game.m_goldCheat = true;
        // 0-2 is the season tree. Story 0 keeps the HUD hidden while story 5 shows it. The input
        // lock and the first HUD child apply either way, and the gold cheat sets 99999 points and
        // then clears itself.
        LoadTo("0-2");
        Assert.NotNull(CDralaviaSeasonTree.Instance);
        Assert.True(InputManager.Instance.m_isHubArea);
        Assert.True(InputManager.Instance.m_dialogOpen);
        Assert.Equal(hud, Gui.HUD.activeSelf);
        Assert.True(Gui.m_HUD_UI.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(99999, Game.Points);
        Assert.False(Game.m_goldCheat);
        Assert.Equal("0-2", CDralaviaAudioMixer.Instance.m_CurrentPlaySound);
        NoErrors();
    }

    /// <summary>
    /// Both are set by BuildWedding and read by the wedding tests after AskTheQuestion.
    /// </summary>
    CDralaviaMarryMeController m_Wedding;
    CDralaviaBride m_Bride;

    /// <summary>
    /// The wedding scene: the controller with its animator, the two-line question (Yes on Confirm, No on
    /// Abort), the launch pad, Patty, the fader, Rick and the bride, a camera shake and the particles.
    /// </summary>
    void BuildWedding()
    {
        // The camera shake and hearts exist only as scene objects; the right-answer test finds the
        // hearts by type and expects them to be playing.
        Obj("Camera", null, typeof(CCameraShakeController));
        Obj("Hearts", null, typeof(ParticleSystem));
        CDralaviaMarryMeDialogue dialog = Component<CDralaviaMarryMeDialogue>("MarryDialogue", null, d =>
        {
            Transform panel = Obj("txt_Panel", d.transform).transform;
            Obj("txt_Message", panel, typeof(Text));
            Obj("txt_Title", panel, typeof(Text));
            d.m_fontSettings = new CDralaviaDialog.FontSettings();
            // Dialog 0 asks with a single button. Dialog 1 adds the abort button, which
            // AskTheQuestion checks is shown once Return moves on to it.
            d.m_Dialogs = new[]
            {
                new CDralaviaDialog.DialogInfo { titleID = 6, messageID = 19, BtnConfirmID = 22 },
                new CDralaviaDialog.DialogInfo { titleID = 6, messageID = 24, BtnConfirmID = 22, showBtnAbort = true, BtnAbortID = 20 },
            };
        });
        m_Wedding = Component<CDralaviaMarryMeController>("Wedding", null, w =>
        {
            w.gameObject.AddComponent<Animator>();
            w.m_dialog = dialog;
            // m_marryBtn is set to A. In these tests, answering with Return leads to the bride
            // landing, and Backspace does not.
            w.m_marryBtn = CDralaviaMarryMeController.ButtonType.A;
            w.m_launch = Obj("LaunchPad", null, typeof(Animator)).GetComponent<Animator>();
            w.m_pattyAnim = Obj("Patty", null, typeof(Animator)).GetComponent<Animator>();
            w.m_fader = Obj("Fader", null, typeof(Image)).GetComponent<Image>();
        });
        m_Bride = Component<CDralaviaBride>("Bride", null, b =>
        {
            // A bare sprite named rick_bride, so the landing test can tell by its name that Rick's
            // sprite was swapped.
            b.m_rickBride = new Sprite { name = "rick_bride" };
            b.m_rickSpriteRenderer = Obj("Rick", null, typeof(SpriteRenderer), typeof(Animator)).GetComponent<SpriteRenderer>();
            b.m_marryCntr = m_Wedding;
        });
    }

    /// <summary>The wedding up to the answer: the question opens by its animation event and is read on.</summary>
    void AskTheQuestion()
    {
        // Holds is called before Boot and LoadTo, the same order the constructor's map builder
        // gets.
        Holds("Bonus_MarryMe", BuildWedding);
        Boot();
        LoadTo("Wedding");
        Assert.NotNull(CDralaviaMarryMe.Instance);
        Assert.False(Gui.HUD.activeSelf);
        Assert.True(CAudioManager.Instance.IsPlaying("BonusMarryMe"));
        // The animation event that opens the question is invoked with SendMessage. The first
        // message must appear, and Return moves on to the second.
        m_Wedding.SendMessage("OpenMarryDialogue");
        Assert.Equal("Delete this save game?", GameObject.Find("txt_Message").GetComponent<Text>().text);
        Tap(KeyCode.Return);
        Assert.Equal("Return to the title screen?", GameObject.Find("txt_Message").GetComponent<Text>().text);
        Assert.True(Gui.m_btnAbort.activeSelf);
    }

    [Fact]
    public void TheRightAnswerLandsTheBrideAndTheWeddingEndsInTheMainMenu()
    {
        AskTheQuestion();
        // Return answers: the dialog closes and the controller's animator is told to play on.
        Tap(KeyCode.Return);
        Assert.False(m_Wedding.m_dialog.gameObject.activeSelf);
        Assert.True(m_Wedding.GetComponent<Animator>().GetBool("PlayNext"));

        // StartLaunch is also sent by hand. 1.1 s later, Patty's land flag is set and the dialog
        // flag is clear.
        m_Wedding.SendMessage("StartLaunch");
        Assert.True(m_Wedding.m_launch.GetBool("start"));
        Seconds(1.1f);
        Assert.False(InputManager.Instance.m_dialogOpen);
        Assert.True(m_Wedding.m_pattyAnim.GetBool("land"));
        // Land swaps Rick's sprite, stops his animator, starts the hearts and switches the music
        // to the jingle.
        m_Bride.SendMessage("Land");
        Assert.Equal("rick_bride", m_Bride.m_rickSpriteRenderer.sprite.name);
        Assert.False(m_Bride.m_rickSpriteRenderer.GetComponent<Animator>().enabled);
        Assert.True(UnityEngine.Object.FindObjectOfType<ParticleSystem>().isPlaying);
        Assert.True(CAudioManager.Instance.IsPlaying("lvl_seasonTreeJingle"));
        Assert.False(CAudioManager.Instance.IsPlaying("BonusMarryMe"));

        // At 4.5 s the fader is opaque white and the wedding is still loaded; 2.5 s more ends in
        // the main menu.
        Seconds(4.5f);
        Assert.Equal(Color.white.r, m_Wedding.m_fader.color.r);
        Assert.True(m_Wedding.m_fader.color.a >= 1f);
        Assert.NotNull(CDralaviaMarryMe.Instance);
        Seconds(2.5f);
        Assert.Equal("MainMenu", Game.m_currentWorldMapPoint);
        Assert.Null(CDralaviaMarryMe.Instance);
        Assert.NotNull(CDralaviaMainMenu.Instance);
        NoErrors();
    }

    [Fact]
    public void AnyOtherAnswerFadesToBlackWithoutTheBrideAndAlsoEndsInTheMainMenu()
    {
        AskTheQuestion();
        // Backspace gives the other answer. After the launch no landing happens and the fader
        // moves toward black rather than white, and 5 s more reach the main menu.
        Tap(KeyCode.Backspace);
        m_Wedding.SendMessage("StartLaunch");
        Seconds(2.5f);
        Assert.False(m_Wedding.m_pattyAnim.GetBool("land"));
        Assert.Equal(0f, m_Wedding.m_fader.color.r);
        Assert.True(m_Wedding.m_fader.color.a > 0f);

        Seconds(5f);
        Assert.Equal("MainMenu", Game.m_currentWorldMapPoint);
        Assert.NotNull(CDralaviaMainMenu.Instance);
    }

    /// <summary>
    /// Rick as a level holds him (tagged Player, his rigidbody and controller with the jump and duck collider sizes,
    /// his bounds), spawned standing on the ground.
    /// </summary>
    static CDralaviaCharacterBehavior Rick(float x)
    {
        // A 40 by 1 ground box centred at y -1, so its top is at y -0.5, below Rick, who spawns at
        // y 0.
        GameObject ground = Obj("Ground", null, typeof(BoxCollider2D));
        ground.layer = 8;
        ground.transform.position = new Vector3(0f, -1f, 0f);
        ground.GetComponent<BoxCollider2D>().size = new Vector2(40f, 1f);
        // Rick is built hidden and only activated once his tag, position, mask and colliders are
        // set, so his components start with that setup already in place.
        GameObject rick = Hidden("Rick", null, typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(Animator), typeof(CDralaviaCorgiController), typeof(PlayerBounds));
        rick.tag = "Player";
        rick.transform.position = new Vector3(x, 0f, 0f);
        // Layer 8 and the mask 1 << 8, which is 256, match, so the controller counts the ground as
        // a platform.
        rick.GetComponent<CDralaviaCorgiController>().PlatformMask = 1 << 8;
        CDralaviaCharacterBehavior character = rick.AddComponent<CDralaviaCharacterBehavior>();
        // One hidden collider serves as both the jump size and the duck size.
        character.JumpCollider = character.DuckCollider = Hidden("Sizes", rick.transform, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
        rick.SetActive(true);
        // Registered as the game's player before being returned.
        Game.Player = character;
        return character;
    }

    static CDralaviaGoToWorldMap Exit(string target)
    {
        // A trigger at x 5 that runs Rick out to the right and loads target; Rick(5f) spawns him
        // already inside it.
        return Component<CDralaviaGoToWorldMap>("Exit", null, e =>
        {
            e.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
            e.transform.position = new Vector3(5f, 0f, 0f);
            e.m_loadScene = target;
            e.m_runOutDirection = CDralaviaGoToWorldMap.Direction.Right;
        });
    }

    [Fact]
    public void TheExitSavesAndRunsRickOutThenLeavesTheHubForTheMap()
    {
        Boot();
        Playing(5, "1-1");
        LoadTo("HUB_Area");
        CDralaviaSeasonManager season = new GameObject("SeasonManager").AddComponent<CDralaviaSeasonManager>();
        // An empty target; with one level completed at story 5, this exit is expected to lead to
        // the map.
        CDralaviaGoToWorldMap exit = Exit("");
        CDralaviaCharacterBehavior rick = Rick(0f);
        // Two steps with Rick at x 0, outside the exit, before he is moved into it.
        StandInEngine.Step(2);

        // Entering the trigger pauses the game, frees Rick from his bounds, faces him right, locks
        // input and writes a save.
        rick.transform.position = exit.transform.position;
        StandInEngine.Step(2);
        Assert.True(Game.Paused);
        Assert.False(rick.GetComponent<PlayerBounds>().enabled);
        Assert.True(InputManager.Instance.m_dialogOpen);
        Assert.Equal(1f, rick.transform.localScale.x);
        Assert.NotNull(Saved());

        // After 1.2 s the hub and the season manager are gone; season == null uses Unity's check
        // for a destroyed object. 1.5 s more brings up the map.
        Seconds(1.2f);
        Assert.Null(CDralaviaHUBScreen.Instance);
        Assert.True(season == null);
        Seconds(1.5f);
        Assert.NotNull(CDralaviaWorldMap.Instance);
        NoErrors();
    }

    /// <summary>
    /// 0-2 at story 11 leads to 0-3. 0-2 at story 20 goes to the map and saves. A HUB_Area target
    /// keeps m_backToHub, and 1-1 just loads 1-1. m_backToHub starts true, so the last-but-one
    /// assert shows the exit clears it unless it heads to the hub or the map.
    /// </summary>
    [Theory]
    [InlineData("0-2", 11, "0-3", false, false, false)]
    [InlineData("0-2", 20, "HUB_Area", true, false, true)]
    [InlineData("HUB_Area", 5, "HUB_Area", false, true, false)]
    [InlineData("1-1", 5, "1-1", false, false, false)]
    public void TheExitGoesToItsSceneTheWitchAfterPattyOrTheMapOnceTheStoryIsDone(string target, int story, string point, bool toMap, bool backToHub, bool saved)
    {
        Boot();
        Playing(story);
        LoadTo("HUB_Area");
        Game.m_backToHub = true;
        CDralaviaGoToWorldMap exit = Exit(target);
        Rick(5f);
        // Rick spawns at x 5, inside the exit, so 1.2 s is enough to reach the loading scene.
        Seconds(1.2f);

        Assert.Null(CDralaviaHUBScreen.Instance);
        Assert.NotNull(CDralaviaLoadingScene.Instance);
        Assert.Equal(point, Game.m_currentWorldMapPoint);
        Assert.Equal(toMap, Game.m_goToMap);
        Assert.Equal(backToHub || toMap, Game.m_backToHub);
        Assert.Equal(saved, Saved() != null);
    }

    /// <summary>
    /// Reads slot 0 of User into a fresh SaveGameData. result stays Failed unless the callback has
    /// run with Ok before the call returns, so a failed read or a callback that has not run yet
    /// both give null.
    /// </summary>
    static SaveGameData Saved()
    {
        var save = new SaveGameData();
        LoadDataResult result = LoadDataResult.Failed;
        CSaveDataManager.Instance.ReadDataFromSlot("User", 0, save, (n, s, r, d) => result = r);
        return result == LoadDataResult.Ok ? save : null;
    }
}
