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
/// The front end. The game boots as the host starts it; a scene's objects, which are not
/// written, are built by the test when the logic loads that scene, as the scene would hold them.
/// </summary>
public abstract class FrontEndTest : GameTest
{
    protected FrontEndTest()
    {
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

    /// <summary>
    /// The point set, then the loading screen with its router, until the destination has started. The
    /// title goes first, as it does on Confirm (on it, releasing Escape quits and ends the process).
    /// </summary>
    protected static void LoadTo(string point)
    {
        Logics.RemoveLogic(CDralaviaMenuTitleScreen.Instance);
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
    /// The pause splash's menu: Resume (the Corgi pause button, closing the menu), Controls and the
    /// switch slot, which holds back to the title on the map and back to the map elsewhere; each
    /// entry with its "Selection" highlight, wired to the level selector.
    /// </summary>
    static void BuildPauseMenu(GameObject pause, LevelSelector selector)
    {
        Func<string, Button> button = name =>
        {
            Button b = Obj(name, pause.transform, typeof(Button), typeof(Text)).GetComponent<Button>();
            Hidden("Selection", b.transform);
            return b;
        };
        Button resume = button("btn_Resume"), controls = button("btn_Controls"), title = button("btn_BackToTitle"), map = button("btn_BackToMap");
        resume.onClick.AddListener(resume.gameObject.AddComponent<PauseButton>().PauseButtonAction);
        controls.onClick.AddListener(controls.gameObject.AddComponent<CDralaviaControlsButton>().ShowControls);
        title.onClick.AddListener(selector.BackToTitle);
        map.onClick.AddListener(selector.BackToMap);
        CDralaviaUIPauseNav nav = pause.AddComponent<CDralaviaUIPauseNav>();
        resume.onClick.AddListener(nav.ClosePauseMenu);
        nav.m_buttonsPauseMenu = new[] { resume, controls, map };
        nav.m_switchButtons = new[] { title, map };
        nav.m_txtBackToWorldMap = map.GetComponent<Text>();
        nav.m_fontNormal = new Font();
        nav.m_fontDisable = new Font();
    }

    /// <summary>
    /// The HUD scene: HUD_UI with the HUD and the pause splash under its first child and the four
    /// prompt buttons (each with its label) as its last children, set in the GUI manager as its
    /// inspector holds them (InitHUD finds the rest), the yes/no requester (updated before the pause
    /// menu that opens it), the system info box, the auto-save icon, the overlay's loading screen and
    /// the UI's event system.
    /// </summary>
    protected static CDralaviaGUIManager BuildHud()
    {
        var ui = new GameObject("HUD_UI");
        Obj("EventSystem", null, typeof(UnityEngine.EventSystems.EventSystem));
        Transform canvas = Obj("Canvas", ui.transform).transform;
        Transform hud = Obj("HUD", canvas).transform;
        Transform panel = Obj("Panel", hud).transform;
        Transform info = Obj("InfoBox", panel).transform;
        foreach (string icon in new[] { "SeedIcon", "ManaOre", "Grindstone" }) Obj("Text", Obj(icon, info).transform, typeof(Text));
        Hidden("WhiteFlash", panel, typeof(Image));
        Obj("CoinsText", Obj("Coins", hud).transform, typeof(Text));
        CDralaviaUIArrows arrows = Component<CDralaviaUIArrows>("Arrows", hud, a => a.m_arrowSelectVis = Obj("Slots", a.transform).transform);
        CDralaviaUIPotion potion = Component<CDralaviaUIPotion>("Potion", hud, b =>
        {
            b.PotionUI = Obj("Bottle", b.transform, typeof(Image)).GetComponent<Image>();
            b.m_potionSelectVis = Obj("Slots", b.transform).transform;
        });
        CDralaviaUIRequester requester = Component<CDralaviaUIRequester>("Requester", canvas, r =>
        {
            Transform root = Hidden("root", r.transform).transform;
            Obj("msg", root, typeof(Text));
            r.m_frames = new[] { Hidden("Frame", root), Hidden("FrameAutoSave", root) };
            r.m_backGround = new[] { Hidden("BG", root), Hidden("BGAutoSave", root) };
            r.m_yesSelection = Obj("Selection", Obj("Yes", root).transform);
            r.m_noSelection = Obj("Selection", Obj("No", root).transform);
        });
        GameObject pause = Hidden("PauseSplash", canvas);
        Obj("LoadingScreen", canvas, typeof(Image));
        GameObject[] buttons = new[] { "btn_Info", "btn_Confirm", "btn_Abort", "btn_Skip" }.Select(b => Hidden(b, ui.transform, typeof(Text))).ToArray();

        LevelSelector selector = ui.AddComponent<LevelSelector>();
        selector.m_requestMsgDlg = requester;
        BuildPauseMenu(pause, selector);

        CDralaviaGUIManager gui = Component<CDralaviaGUIManager>("GUIManager", null, g =>
        {
            g.m_HUD_UI = ui;
            g.HUD = hud.gameObject;
            g.PauseScreen = pause;
            g.ArrowUI = arrows;
            g.PotionUI = potion;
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

/// <summary>The loading router, the loading and HUD logics, the title.</summary>
public class FrontEndTests : FrontEndTest
{
    [Fact]
    public void TheLoadingScreenSwapsItselfForTheHudAndTheDestinationOnce()
    {
        Boot();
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
        Game.m_SlotsLoaded = false;
        LoadTo("PlayMenu");
        Assert.Equal(0, Started<CDralaviaPlayMenu>());

        Seconds(9f);
        Assert.Equal(1, Started<CDralaviaPlayMenu>());
        Assert.Equal(1, Started<CDralaviaHUDLoader>());
        Assert.Contains("LOADING takes too long", Log);
    }

    [Theory]
    [InlineData("0-2", true, false, "CDralaviaHUBScreen", "HUB_Area")]
    [InlineData("2-1", true, false, "CDralaviaWorldMap", "2-1")]
    [InlineData("3-2", false, true, "DRALAVIA.CDralaviaMenuTitleScreen", "3-2")]
    [InlineData("Title", false, false, "DRALAVIA.CDralaviaMenuTitleScreen", "")]
    [InlineData("SettingsMenu", false, false, "", "Settings")]
    [InlineData("Nowhere", false, false, "CDralaviaWorldMap", "Nowhere")]
    public void TheRouterPicksTheMapHubOrTitleFromTheFlagsAndOtherwiseFromThePoint(string point, bool toMap, bool toTitle, string started, string pointAfter)
    {
        Boot();
        Game.m_goToMap = toMap;
        Game.m_goToTitle = toTitle;
        LoadTo(point);

        string after = Log.Substring(Log.IndexOf("StartLogic: CDralaviaLoadingScene"));
        string[] logics = Regex.Matches(after, "StartLogic: (\\S+)").Cast<Match>().Select(m => m.Groups[1].Value).Where(n => n != "CDralaviaLoadingScene" && n != "CDralaviaHUDLoader").ToArray();
        Assert.Equal(started == "" ? new string[0] : new[] { started }, logics);
        Assert.Equal(pointAfter, Game.m_currentWorldMapPoint);
        Assert.False(Game.m_goToMap);
    }

    [Fact]
    public void TheLoadingLogicFreesTheInputAndTheHudOverlayShowsItsLoadingScreenOnlyWhenAsked()
    {
        Holds("LoadingScreen", () => { });
        Boot();
        Logics.RemoveLogic(CDralaviaMenuTitleScreen.Instance);
        CDralaviaHUDLoader hud = Logics.AddLogic<CDralaviaHUDLoader>(new HUDLogicParams { ShowLoadingScreen = true });
        StandInEngine.Step(2);
        Assert.Same(hud, CDralaviaHUDLoader.Instance);
        Assert.True(hud.m_loadingScreen.activeSelf);
        Assert.True(hud.m_loadingScreen.GetComponent<Image>().enabled);

        Gui.m_autoSave.SetActive(true);
        InputManager.Instance.m_dialogOpen = true;
        Logics.AddLogic<CDralaviaLoadingScene>();
        Assert.False(Gui.m_autoSave.activeSelf);
        StandInEngine.Step(2);
        Assert.NotNull(CDralaviaLoadingScene.Instance);
        Assert.False(InputManager.Instance.m_dialogOpen);

        Logics.RemoveLogic(hud);
        Logics.AddLogic<CDralaviaHUDLoader>(new HUDLogicParams());
        StandInEngine.Step(2);
        Assert.False(CDralaviaHUDLoader.Instance.m_loadingScreen.activeSelf);
        Assert.False(CDralaviaHUDLoader.Instance.m_loadingScreen.GetComponent<Image>().enabled);
        NoErrors();
    }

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
