using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Issue 7: the front end. The game boots as the host starts it; a scene's objects, which are not
/// written, are built by the test when the logic loads that scene, as the scene would hold them.
/// </summary>
public abstract class FrontEndTest : GameTest
{
    readonly Dictionary<string, Action> m_Scenes = new Dictionary<string, Action>();

    protected FrontEndTest()
    {
        SceneManager.sceneLoaded += BuildScene;
        Holds("LoadingScreen", () => new GameObject("LevelLogic").AddComponent<CDralaviaLevelLogic>());
        Holds("HUD", () => BuildHud());
        Holds("Credits", BuildCredits);
        Holds("SettingsMenu", () => Settings = Component<CDralaviaSettingsNav>("SettingsNav", null, n =>
        {
            n.m_btnTextIdConfirm = 22;
            n.m_menuSettings = Group(n.transform, "Settings", true, "btn_Controls", "btn_Sound");
            n.m_menuControls = Group(n.transform, "Controls", false, "btn_Controller", "btn_Keyboard");
            n.m_menuSound = Group(n.transform, "Sound", false, "Effects", "Music");
            foreach (GameObject row in n.m_menuSound.m_buttons) Obj("Indicator", row.transform, typeof(CDralaviaSliderIndicator));
            n.m_controller = Hidden("ControllerLayout", n.transform);
            n.m_keyboard = Hidden("KeyboardLayout", n.transform);
        }));
    }

    /// <summary>
    /// The credits scene: the canvas "Credits" with its text, the scrolled parent and the four entry
    /// templates, the sprites the image entries name, and the Skip/Abort navigation.
    /// </summary>
    protected static void BuildCredits()
    {
        GameObject credits = Obj("Credits", null, typeof(Canvas));
        Obj("txt_credits", credits.transform, typeof(Text));
        Transform scrolled = Obj("ScrolledElements", credits.transform).transform;
        foreach (string template in new[] { "Credits_Title", "Credits_Header", "Credits_Text" }) Obj(template, scrolled, typeof(Text));
        Obj("Credits_Image", scrolled, typeof(SpriteRenderer), typeof(Image));
        Component<CDralaviaCreditsSprites>("CreditsSprites", null, c =>
        {
            c.Sprites = new[] { new Sprite { name = "team_photo" }, new Sprite { name = "logo_title" } };
            c.NoPic = new Sprite { name = "nopic" };
        });
        Component<CDralaviaCreditsNav>("CreditsNav", null, n => { n.m_btnTextIdSkyp = 20; n.m_btnTextIdAbort = 20; });
    }

    /// <summary>The settings scene's navigation, once loaded.</summary>
    protected CDralaviaSettingsNav Settings;

    protected static CDralaviaGameManager Game { get { return CDralaviaGameManager.GetInstance(); } }
    protected static CDralaviaGUIManager Gui { get { return CDralaviaGUIManager.GetInstance(); } }
    protected static CLogicManager Logics { get { return CLogicManager.Instance; } }

    /// <summary>What the scene holds, built when it loads (into that scene).</summary>
    protected void Holds(string scene, Action build) { m_Scenes[scene] = build; }

    void BuildScene(Scene scene, LoadSceneMode mode)
    {
        Action build;
        if (!m_Scenes.TryGetValue(scene.name, out build)) return;
        Scene active = SceneManager.GetActiveScene();
        SceneManager.SetActiveScene(scene);
        build();
        SceneManager.SetActiveScene(active);
    }

    /// <summary>The start as the host does it, run until the title logic has started.</summary>
    protected static void Boot()
    {
        Program.CreateBootScene();
        StandInEngine.Step(3);
        Assert.NotNull(CDralaviaMenuTitleScreen.Instance);
    }

    protected static void NoErrors() { Assert.True(StandInEngine.Errors.Count == 0, string.Join("\n", StandInEngine.Errors)); }

    protected static void Seconds(float seconds) { StandInEngine.Step((int)Math.Ceiling(seconds * 60f)); }

    protected static void Tap(KeyCode key) { StandInEngine.TapKey(key); }

    protected static void Tap(params KeyCode[] keys) { foreach (KeyCode key in keys) Tap(key); }

    /// <summary>How often a logic of the type was started since the test began.</summary>
    protected int Started<T>() { return Regex.Matches(Log, "StartLogic: " + typeof(T).FullName + "\\b").Count; }

    /// <summary>From the title, Confirm, until the main menu has started.</summary>
    protected void ToMainMenu()
    {
        Holds("TitleScene", () => new GameObject("TitleNav").AddComponent<CDralaviaTitleNav>());
        Boot();
        Tap(KeyCode.Return);
        Seconds(2f);
        Assert.NotNull(CDralaviaMainMenu.Instance);
    }

    /// <summary>The point set, then the loading screen with its router, until the destination has started.</summary>
    protected static void LoadTo(string point)
    {
        Game.m_currentWorldMapPoint = point;
        Logics.AddLogic<CDralaviaLoadingScene>();
        Seconds(1.2f);
    }

    // ---- objects the scenes hold ----

    protected static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    protected static GameObject Hidden(string name, Transform parent, params Type[] components)
    {
        GameObject go = Obj(name, parent, components);
        go.SetActive(false);
        return go;
    }

    /// <summary>A menu entry: its highlight is the child "Select".</summary>
    protected static GameObject Entry(string name, Transform parent)
    {
        GameObject go = Obj(name, parent);
        Hidden("Select", go.transform);
        return go;
    }

    protected static CDralaviaMenuNav.GroupObject Group(Transform parent, string name, bool shown, params string[] entries)
    {
        GameObject root = Obj(name, parent);
        root.SetActive(shown);
        return new CDralaviaMenuNav.GroupObject { m_rootObject = root, m_buttons = entries.Select(e => Entry(e, root.transform)).ToArray() };
    }

    protected static bool Selected(GameObject entry) { return entry.transform.Find("Select").gameObject.activeSelf; }

    protected static T Component<T>(string name, Transform parent, Action<T> serialized) where T : Component
    {
        GameObject go = Hidden(name, parent);
        T component = go.AddComponent<T>();
        serialized(component);
        go.SetActive(true);
        return component;
    }

    /// <summary>
    /// The HUD scene: HUD_UI with the HUD and the pause splash under its first child and the four prompt
    /// buttons (each with its label) as its last children, set in the GUI manager as its inspector holds them (InitHUD finds
    /// the rest), the yes/no requester, the system info box, the auto-save icon and the overlay's
    /// loading screen.
    /// </summary>
    protected static CDralaviaGUIManager BuildHud()
    {
        var ui = new GameObject("HUD_UI");
        Transform canvas = Obj("Canvas", ui.transform).transform;
        Transform hud = Obj("HUD", canvas).transform;
        Transform panel = Obj("Panel", hud).transform;
        Transform info = Obj("InfoBox", panel).transform;
        foreach (string icon in new[] { "SeedIcon", "ManaOre", "Grindstone" }) Obj("Text", Obj(icon, info).transform, typeof(Text));
        Hidden("WhiteFlash", panel, typeof(Image));
        Obj("CoinsText", Obj("Coins", hud).transform, typeof(Text));
        CDralaviaUIArrows arrows = Component<CDralaviaUIArrows>("Arrows", hud, a => a.m_arrowSelectVis = Obj("Slots", a.transform).transform);
        GameObject pause = Hidden("PauseSplash", canvas);
        Obj("LoadingScreen", canvas, typeof(Image));
        GameObject[] buttons = new[] { "btn_Info", "btn_Confirm", "btn_Abort", "btn_Skip" }.Select(b => Hidden(b, ui.transform, typeof(Text))).ToArray();

        CDralaviaUIRequester requester = Component<CDralaviaUIRequester>("Requester", canvas, r =>
        {
            Transform root = Hidden("root", r.transform).transform;
            Obj("msg", root, typeof(Text));
            r.m_frames = new[] { Hidden("Frame", root), Hidden("FrameAutoSave", root) };
            r.m_backGround = new[] { Hidden("BG", root), Hidden("BGAutoSave", root) };
            r.m_yesSelection = Obj("Selection", Obj("Yes", root).transform);
            r.m_noSelection = Obj("Selection", Obj("No", root).transform);
        });
        ui.AddComponent<LevelSelector>().m_requestMsgDlg = requester;

        CDralaviaGUIManager gui = Component<CDralaviaGUIManager>("GUIManager", null, g =>
        {
            g.m_HUD_UI = ui;
            g.HUD = hud.gameObject;
            g.PauseScreen = pause;
            g.ArrowUI = arrows;
            g.m_btnInfo = buttons[0];
            g.m_btnConfirm = buttons[1];
            g.m_btnAbort = buttons[2];
            g.m_btnSkip = buttons[3];
            g.m_requester = requester;
            g.m_autoSave = Hidden("AutoSave", canvas, typeof(Animator));
            g.m_systemInfoPanel = Component<CDralaviaSystemInfo>("SystemInfo", canvas, s =>
            {
                s.m_root = Hidden("root", s.transform);
                s.m_msgText = Obj("msg", s.m_root.transform, typeof(Text)).GetComponent<Text>();
                s.m_massageInfos = new[]
                {
                    new CDralaviaSystemInfo.MassageInfo { infoType = CDralaviaSystemInfo.InfoType.TreelingPlant, BtnConfirmID = 22, showBtnAbort = true, BtnAbortID = 20, massageID = 56 },
                    new CDralaviaSystemInfo.MassageInfo { infoType = CDralaviaSystemInfo.InfoType.BonusLevel, BtnConfirmID = 22, massageID = 59 },
                };
            });
        });
        return gui;
    }
}

/// <summary>Jobs 1 to 3: the loading router, the loading and HUD logics, the title.</summary>
public class FrontEndTests : FrontEndTest
{
    // Job 1

    [Fact]
    public void TheLoadingScreenSwapsItselfForTheHudAndTheDestinationOnce()
    {
        Boot();
        Logics.RemoveLogic(CDralaviaMenuTitleScreen.Instance);
        LoadTo("PlayMenu");

        Assert.Null(Logics.GetLogic<CDralaviaLoadingScene>());
        Assert.NotNull(Logics.GetLogic<CDralaviaHUDLoader>());
        Assert.Equal(1, Started<CDralaviaPlayMenu>());
        Assert.True(SceneManager.GetSceneByName("PlayMenu").isLoaded);
        Assert.False(SceneManager.GetSceneByName("LoadingScreen").isLoaded);
        NoErrors();
    }

    [Fact]
    public void WithoutTheSlotsTheRouterLoadsAfterSevenSecondsAndOnlyOnce()
    {
        Boot();
        Logics.RemoveLogic(CDralaviaMenuTitleScreen.Instance);
        Game.m_SlotsLoaded = false;
        LoadTo("PlayMenu");
        Assert.Equal(0, Started<CDralaviaPlayMenu>());

        Seconds(9f);
        Assert.Equal(1, Started<CDralaviaPlayMenu>());
        Assert.Equal(1, Started<CDralaviaHUDLoader>());
        Assert.Contains("LOADING takes too long", Log);
    }

    // Job 3

    [Fact]
    public void ConfirmOnTheTitleLeadsThroughTheLoadingScreenToTheMainMenuWithTheMusicKept()
    {
        Holds("TitleScene", () => new GameObject("TitleNav").AddComponent<CDralaviaTitleNav>());
        Boot();
        Seconds(0.5f);
        Tap(KeyCode.Return);
        Seconds(0.5f);
        Assert.Null(CDralaviaMenuTitleScreen.Instance);
        Assert.NotNull(CDralaviaLoadingScene.Instance);

        Seconds(1.2f);
        Assert.Equal("MainMenu", Game.m_currentWorldMapPoint);
        Assert.NotNull(CDralaviaMainMenu.Instance);
        Assert.True(CAudioManager.Instance.IsPlaying("lvl_main_theme"));
        Assert.False(Gui.HUD.activeSelf);
        NoErrors();
    }
}

/// <summary>Jobs 4 to 6: the main menu, the save-slot menu and the settings.</summary>
public class FrontEndMenuTests : FrontEndTest
{
    CDralaviaMainMenuNav m_Main;

    CDralaviaPlayMenuNav m_Slots;

    public FrontEndMenuTests()
    {
        Holds("PlayMenu", () => m_Slots = Component<CDralaviaPlayMenuNav>("SlotsNav", null, n =>
        {
            n.m_btnTextIdConfirm = 22;
            n.m_btnTextIdAbort = 20;
            n.m_root = Obj("Slots", n.transform);
            n.m_menuSlots = SlotGroup(n.m_root.transform, "SlotList", true, "Slot0", "Slot1", "Slot2", "Slot3");
            foreach (GameObject slot in n.m_menuSlots.m_buttons)
            {
                Obj("txt_Progress", slot.transform, typeof(Text));
                Obj("img_BG", slot.transform, typeof(Image));
            }
            n.m_menuNewGame = SlotGroup(n.transform, "NewGame", false, "btn_Play", "btn_Easy", "btn_Normal", "btn_Hard");
            n.m_menuNewGame.m_frame = Hidden("Frame", n.m_menuNewGame.m_rootObject.transform);
            n.m_menuContinue = SlotGroup(n.transform, "Continue", false, "btn_Continue", "btn_Delete");
            n.m_newGame = new Sprite { name = "slot_new" };
            n.m_usedSlot = new Sprite { name = "slot_used" };
            n.m_autoSave = Hidden("AutoSaveInfo", n.transform);
        }));
        Holds("MainMenu", () => m_Main = Component<CDralaviaMainMenuNav>("MenuNav", null, n =>
        {
            n.m_btnTextIdConfirm = 22;
            n.m_menuMain = Group(n.transform, "Main", true, "btn_Play", "btn_Settings", "btn_Extras");
            n.m_menuBonus = Group(n.transform, "Extras", false, "btn_Wedding", "btn_Credits");
            Obj("txt_Name", n.m_menuBonus.m_buttons[0].transform, typeof(Text));
            n.m_availableFont = new Font();
            n.m_notAvailableFont = new Font();
            n.m_hideObject = Obj("Logo", n.transform);
        }));
    }

    static CDralaviaPlayMenuNav.GroupObject SlotGroup(Transform parent, string name, bool shown, params string[] entries)
    {
        CDralaviaMenuNav.GroupObject group = Group(parent, name, shown, entries);
        return new CDralaviaPlayMenuNav.GroupObject { m_rootObject = group.m_rootObject, m_buttons = group.m_buttons };
    }

    static string SlotText(int slot) { return GameObject.Find("Slot" + slot).transform.Find("txt_Progress").GetComponent<Text>().text; }

    static void Save(int slot, int difficulty, int story, params string[] completed)
    {
        var save = new SaveGameData { Difficulty = difficulty, StoryProgress = story };
        for (int i = 0; i < completed.Length; i++) { save.m_LevelInfos[i].LevelName = completed[i]; save.m_LevelInfos[i].LevelCompleted = true; }
        CSaveDataManager.Instance.WriteDataToSlot("User", slot, save, (n, s, r, d) => Assert.Equal(SaveDataResult.Ok, r));
    }

    static SaveGameData Saved(int slot)
    {
        var save = new SaveGameData();
        LoadDataResult result = LoadDataResult.Failed;
        CSaveDataManager.Instance.ReadDataFromSlot("User", slot, save, (n, s, r, d) => result = r);
        return result == LoadDataResult.Ok ? save : null;
    }

    /// <summary>The main menu, then Play, with the slots saved before the game manager reads them.</summary>
    void ToSlots(Action saves)
    {
        Holds("TitleScene", () => new GameObject("TitleNav").AddComponent<CDralaviaTitleNav>());
        Program.CreateBootScene();
        StandInEngine.Step();
        saves();
        Game.ReloadSaveGames();
        StandInEngine.Step(2);
        Tap(KeyCode.Return);
        Seconds(2f);
        Tap(KeyCode.Return);
        Seconds(2f);
        Assert.NotNull(CDralaviaPlayMenu.Instance);
    }

    // Job 5

    [Fact]
    public void AnEmptySlotStartsANewGameFromTheDefaultSaveWithTheChosenDifficulty()
    {
        ToSlots(() => Save(0, 2, 5, "1-1", "1-2", "1-3", "1-4"));
        Assert.Equal("Normal 25%", SlotText(0));
        Assert.Equal("New game", SlotText(1));

        Tap(KeyCode.DownArrow, KeyCode.Return);
        Assert.True(m_Slots.m_menuNewGame.m_rootObject.activeSelf);
        Assert.True(Selected(m_Slots.m_menuNewGame.m_buttons[2]));
        Tap(KeyCode.DownArrow, KeyCode.Return);
        Assert.True(m_Slots.m_menuNewGame.m_buttons[0].activeSelf);
        Tap(KeyCode.Return);
        Assert.True(Gui.m_requester.m_root.activeSelf);
        Assert.Equal("The game saves automatically. Do not switch off while the save icon is shown.", Gui.m_requester.m_root.transform.Find("msg").GetComponent<Text>().text);

        Tap(KeyCode.Return);
        Seconds(2f);
        Assert.Equal("Intro", Game.m_currentWorldMapPoint);
        Assert.NotNull(CDralaviaStoryIntro.Instance);
        Assert.Equal(3, CDralaviaGameDataManager.Instance.Difficulty);
        Assert.False(CDralaviaGameDataManager.Instance.UnlockPotion);
        var fromDefault = new SaveGameData();
        CSaveDataManager.Instance.ReadDefaultSaveData("User", fromDefault);
        Assert.Equal(fromDefault.CurArrowCount, CDralaviaGameDataManager.Instance.CurArrowCount);
        Assert.Equal(fromDefault.m_LevelInfos.Select(l => l.LevelName), CDralaviaGameDataManager.Instance.LevelInfos.Select(l => l.LevelName));
        Assert.Equal(3, Game.SaveGames[1].Difficulty);
        NoErrors();
    }

    [Fact]
    public void AUsedSlotContinuesOnTheWorldMapAtTheHub()
    {
        ToSlots(() => Save(2, 1, 11, "1-1"));
        Assert.Equal("Easy 6%", SlotText(2));
        Tap(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Assert.True(m_Slots.m_menuContinue.m_rootObject.activeSelf);
        Assert.True(Selected(m_Slots.m_menuContinue.m_buttons[0]));

        Tap(KeyCode.Return, KeyCode.Return);
        Seconds(2f);
        Assert.Equal("HUB_Area", Game.m_currentWorldMapPoint);
        Assert.NotNull(CDralaviaWorldMap.Instance);
        Assert.Equal(11, CDralaviaGameDataManager.Instance.StoryProgress);
        NoErrors();
    }

    [Fact]
    public void DeleteOnAUsedSlotAsksThenDeletesItAndShowsTheListAgain()
    {
        ToSlots(() => Save(3, 3, 5));
        Tap(KeyCode.UpArrow, KeyCode.Return, KeyCode.RightArrow);
        Assert.True(Selected(m_Slots.m_menuContinue.m_buttons[1]));
        Tap(KeyCode.Return);
        Assert.Equal("Delete this save game?", Gui.m_requester.m_root.transform.Find("msg").GetComponent<Text>().text);
        Assert.False(Gui.m_requester.m_yesSelection.activeSelf);

        Tap(KeyCode.LeftArrow);
        Assert.True(Gui.m_requester.m_yesSelection.activeSelf);
        Tap(KeyCode.Return);
        Seconds(2f);
        Assert.Null(Saved(3));
        Assert.NotNull(CDralaviaPlayMenu.Instance);
        Assert.Equal("New game", SlotText(3));
        NoErrors();
    }

    [Fact]
    public void NoToTheDeleteQuestionKeepsTheSlotAndAbortOnTheListGoesBackToTheMainMenu()
    {
        ToSlots(() => Save(0, 3, 5));
        Tap(KeyCode.Return, KeyCode.RightArrow, KeyCode.Return, KeyCode.Return);
        Seconds(1f);
        Assert.NotNull(Saved(0));
        Assert.True(m_Slots.m_root.activeSelf);

        Tap(KeyCode.Backspace, KeyCode.Backspace);
        Seconds(2f);
        Assert.Equal("MainMenu", Game.m_currentWorldMapPoint);
        Assert.NotNull(CDralaviaMainMenu.Instance);
        Assert.Null(CDralaviaPlayMenu.Instance);
        Assert.True(CAudioManager.Instance.IsPlaying("lvl_main_theme"));
        NoErrors();
    }

    // Job 4

    [Fact]
    public void PlayOnTheMainMenuLeadsToTheSaveSlotMenu()
    {
        ToMainMenu();
        Tap(KeyCode.Return);
        Seconds(2f);
        Assert.Equal("PlayMenu", Game.m_currentWorldMapPoint);
        Assert.NotNull(CDralaviaPlayMenu.Instance);
        Assert.Null(CDralaviaMainMenu.Instance);
        Assert.NotNull(Gui);
        NoErrors();
    }

    [Fact]
    public void SettingsOpenOverTheMainMenuWhichWaitsAndTakesTheCursorBackToSettings()
    {
        ToMainMenu();
        Tap(KeyCode.DownArrow, KeyCode.Return);
        StandInEngine.Step(2);
        Assert.NotNull(CDralaviaSettingsMenu.Instance);
        Assert.Same(m_Main.m_hideObject, CDralaviaSettingsMenu.Instance.m_hideObject);
        Assert.False(m_Main.m_menuMain.m_rootObject.activeSelf);
        Assert.True(InputManager.Instance.m_dialogOpen);

        Tap(KeyCode.Backspace);
        StandInEngine.Step(2);
        Assert.Null(CDralaviaSettingsMenu.Instance);
        Assert.False(SceneManager.GetSceneByName("SettingsMenu").isLoaded);
        Assert.True(m_Main.m_menuMain.m_rootObject.activeSelf);
        Assert.True(Selected(m_Main.m_menuMain.m_buttons[1]));
        Assert.False(Selected(m_Main.m_menuMain.m_buttons[0]));
        Assert.False(InputManager.Instance.m_dialogOpen);

        Tap(KeyCode.UpArrow, KeyCode.Return);
        Seconds(2f);
        Assert.NotNull(CDralaviaPlayMenu.Instance);
        NoErrors();
    }

    [Theory]
    [InlineData(20, "Wedding")]
    [InlineData(19, "MainMenu")]
    public void TheWeddingInTheExtrasOpensOnlyWhenASaveHasFinishedTheStory(int progress, string point)
    {
        ToMainMenu();
        Game.SaveGames[2].StoryProgress = progress;
        Tap(KeyCode.UpArrow, KeyCode.Return);
        Assert.True(m_Main.m_menuBonus.m_rootObject.activeSelf);
        Assert.True(Selected(m_Main.m_menuBonus.m_buttons[0]));

        Tap(KeyCode.Return);
        Seconds(2f);
        Assert.Equal(point, Game.m_currentWorldMapPoint);
        Assert.Equal(point == "Wedding", CDralaviaMarryMe.Instance != null);
        NoErrors();
    }

    [Fact]
    public void CreditsInTheExtrasAreShownAsFromTheMenuAndAbortLeavesTheExtras()
    {
        ToMainMenu();
        Tap(KeyCode.UpArrow, KeyCode.Return, KeyCode.Backspace);
        Assert.False(m_Main.m_menuBonus.m_rootObject.activeSelf);
        Assert.True(Selected(m_Main.m_menuMain.m_buttons[2]));

        Tap(KeyCode.Return, KeyCode.DownArrow, KeyCode.Return);
        Seconds(2f);
        Assert.True(Game.m_isMenu);
        Assert.Equal("CreditsOutro", Game.m_currentWorldMapPoint);
        Assert.NotNull(CDralaviaCredits.Instance);
        NoErrors();
    }

    // Job 6

    [Fact]
    public void TheSoundSlidersSetTheVolumesLiveAndAreSavedOnLeaving()
    {
        ToMainMenu();
        Tap(KeyCode.DownArrow, KeyCode.Return);
        StandInEngine.Step(2);
        Tap(KeyCode.DownArrow, KeyCode.Return);
        Assert.True(Settings.m_menuSound.m_rootObject.activeSelf);
        Assert.False(m_Main.m_hideObject.activeSelf);

        Tap(KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow);
        Assert.Equal(0.7f, CAudioManager.Instance.GetCategoryVolume(AudioCategory.SFX), 3);
        Assert.True(CAudioManager.Instance.GetCategoryMute(AudioCategory.MUSIC));
        Tap(KeyCode.DownArrow);
        for (int i = 0; i < 12; i++) Tap(KeyCode.LeftArrow);
        Tap(KeyCode.RightArrow, KeyCode.RightArrow);
        Assert.Equal(0.2f, CAudioManager.Instance.GetCategoryVolume(AudioCategory.Music), 3);
        Transform indicator = Settings.m_menuSound.m_buttons[1].GetComponentInChildren<CDralaviaSliderIndicator>().transform;
        Assert.Equal(1.11f + 0.49f * 2 - 3.55f, indicator.localPosition.x, 3);

        Tap(KeyCode.Backspace);
        Assert.True(Settings.m_menuSettings.m_rootObject.activeSelf);
        Assert.True(m_Main.m_hideObject.activeSelf);
        Assert.True(Gui.m_autoSave.activeSelf);
        CDralaviaMasterManager.Instance.OnApplicationQuit();
        CDralaviaMasterManager.Instance.AddManager<CSaveDataManager>("SaveDataManager");
        CDralaviaMasterManager.Instance.AddManager<CSettingsManager>("SettingsManager");
        Assert.Equal(0.2f, CSettingsManager.Instance.MusicVolume, 3);
        Assert.Equal(0.7f, CSettingsManager.Instance.EffectsVolume, 3);
    }

    [Fact]
    public void TheControlsViewsOpenAndCloseAndAbortOnTheTopListClosesTheSettings()
    {
        ToMainMenu();
        Tap(KeyCode.DownArrow, KeyCode.Return);
        StandInEngine.Step(2);
        Tap(KeyCode.Return);
        Assert.True(Settings.m_menuControls.m_rootObject.activeSelf);
        Tap(KeyCode.Return);
        Assert.True(Settings.m_controller.activeSelf);
        Assert.False(Settings.m_menuControls.m_rootObject.activeSelf);
        Tap(KeyCode.DownArrow, KeyCode.Backspace);
        Assert.False(Settings.m_controller.activeSelf);
        Assert.True(Selected(Settings.m_menuControls.m_buttons[0]));

        Tap(KeyCode.DownArrow, KeyCode.Return);
        Assert.True(Settings.m_keyboard.activeSelf);
        Tap(KeyCode.Backspace, KeyCode.Backspace);
        Assert.False(Settings.m_keyboard.activeSelf);
        Assert.True(Settings.m_menuSettings.m_rootObject.activeSelf);

        Tap(KeyCode.Backspace);
        StandInEngine.Step(2);
        Assert.Null(CDralaviaSettingsMenu.Instance);
        Assert.False(SceneManager.GetSceneByName("SettingsMenu").isLoaded);
        NoErrors();
    }
}

/// <summary>Jobs 7 and 8: the credits and the story intro and outro.</summary>
public class FrontEndStoryTests : FrontEndTest
{
    static Transform Scrolled { get { return GameObject.Find("ScrolledElements").transform; } }

    static string[] Texts() { return Scrolled.GetComponentsInChildren<Text>().Select(t => t.text).ToArray(); }

    // Job 7

    [Fact]
    public void CreditsAreBuiltFromTheDataFileScrollAndAbortReturnsToTheMainMenu()
    {
        Boot();
        Game.m_isMenu = true;
        LoadTo("CreditsOutro");
        Assert.NotNull(CDralaviaCredits.Instance);
        StandInEngine.Step();

        Assert.Equal(new[] { "Dralavia", "Game Design", "The design team", "Programming", "The programming team", "Framework and tools",
            "Art and Animation", "The art team", "Music and Sound", "The audio team", "Thank you for playing!" }, Texts());
        Assert.Equal(new[] { "logo_title" }, Scrolled.GetComponentsInChildren<SpriteRenderer>().Select(r => r.sprite.name));
        Assert.Null(GameObject.Find("Credits_Title"));
        Text first = Scrolled.GetComponentsInChildren<Text>().First(), last = Scrolled.GetComponentsInChildren<Text>().Last();
        Assert.Equal(TextAnchor.MiddleCenter, last.alignment);
        Assert.Equal(5f + 2f + 4 * 2f + 5 * 1f + 4f + 3f + 1f, first.transform.localPosition.y - last.transform.localPosition.y, 3);

        float y = Scrolled.localPosition.y;
        Seconds(2f);
        Assert.True(Scrolled.localPosition.y > y);

        Tap(KeyCode.Backspace);
        Seconds(1.5f);
        Assert.Null(CDralaviaCredits.Instance);
        Assert.NotNull(CDralaviaMainMenu.Instance);
        NoErrors();
    }

    [Theory]
    [InlineData("true", -10f)]
    [InlineData("false", 50f)]
    public void PastItsEndTheListWrapsToTheStartOrStopsThere(string endless, float expected)
    {
        Boot();
        LoadTo("Credits");
        var doc = new Dralavia.Xml.XmlDocument();
        doc.LoadXml("<credits><scrollSettings startScrollPositionY='-320' endScrollPositionY='1600' scrollSpeed='32' endlessScroll='" + endless + "'/></credits>");
        CDralaviaCredits.Instance.CreateCredits(doc.DocumentElement);
        Assert.Equal(-10f, Scrolled.localPosition.y);

        Scrolled.localPosition = new Vector3(0f, 49.99f, 0f);
        StandInEngine.Step(2);
        Assert.Equal(expected, Scrolled.localPosition.y, 1);
    }

    [Fact]
    public void CreditsAfterTheStoryEndSkipToTheWorldMapAtTheHub()
    {
        Boot();
        LoadTo("CreditsOutro");
        Tap(KeyCode.I);
        Seconds(1.5f);

        Assert.Null(CDralaviaCredits.Instance);
        Assert.Equal("HUB_Area", Game.m_currentWorldMapPoint);
        Assert.NotNull(CDralaviaWorldMap.Instance);
        NoErrors();
    }

    // Job 8

    static void BuildStory<T>(int panels) where T : CDralaviaIntro
    {
        Component<T>("Story", null, n =>
        {
            n.m_btnTextIdConfirm = 22;
            n.m_btnTextIdSkyp = 20;
            n.m_animLeaves = Obj("Leaves", n.transform, typeof(Animator)).GetComponent<Animator>();
            n.m_txtBox = Obj("txt_Story", n.transform, typeof(Text)).GetComponent<Text>();
            n.m_storyParts = Obj("Parts", n.transform).transform;
            for (int i = 0; i < panels; i++) Obj("Panel" + i, n.m_storyParts).SetActive(i == 0);
            n.m_textLocIds = new[] { 19, 24, 3 }.Take(panels).ToArray();
        });
    }

    static Transform Panels { get { return GameObject.Find("Parts").transform; } }

    [Fact]
    public void TheIntroShowsItsPanelsOnConfirmAndAfterTheLastGoesToTheSeasonTree()
    {
        Holds("Story_Intro", () => BuildStory<CDralaviaIntro>(2));
        Boot();
        LoadTo("Intro");
        Assert.True(CAudioManager.Instance.IsPlaying("lvl_Intro_theme"));
        Assert.Equal("Delete this save game?", GameObject.Find("txt_Story").GetComponent<Text>().text);
        Seconds(1f);
        Assert.True(Gui.m_btnConfirm.activeSelf);

        Tap(KeyCode.Return);
        Assert.True(GameObject.Find("Leaves").GetComponent<Animator>().GetBool("close"));
        Seconds(2f);
        Assert.False(Panels.GetChild(0).gameObject.activeSelf);
        Assert.True(Panels.GetChild(1).gameObject.activeSelf);
        Assert.Equal("Return to the title screen?", GameObject.Find("txt_Story").GetComponent<Text>().text);
        Seconds(1f);

        Tap(KeyCode.Return);
        Seconds(3.5f);
        Assert.Equal("0-2", Game.m_currentWorldMapPoint);
        Assert.Null(CDralaviaStoryIntro.Instance);
        Assert.NotNull(CDralaviaSeasonTree.Instance);
        Assert.False(CAudioManager.Instance.IsPlaying("lvl_Intro_theme"));
        NoErrors();
    }

    [Fact]
    public void SkipOnTheOutroGoesToTheOutroCredits()
    {
        Holds("Story_Outro", () => BuildStory<CDralaviaOutro>(3));
        Boot();
        LoadTo("Outro");
        Seconds(1f);
        Tap(KeyCode.I);
        Seconds(1.5f);

        Assert.Null(CDralaviaStoryOutro.Instance);
        Assert.Equal("CreditsOutro", Game.m_currentWorldMapPoint);
        Assert.NotNull(CDralaviaCredits.Instance);
        NoErrors();
    }
}
