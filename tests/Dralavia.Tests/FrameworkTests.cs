/*
 * Each test drives the framework's managers and components through StandInEngine. It builds
 * objects, presses buttons or keys, moves the mouse, scrolls, types or steps frames, and then
 * checks the state the framework exposes. Static helpers build the shared fixtures: managers
 * registered with the master manager, cameras, scene controls with particle effects, mesh
 * children, test textures and particle systems. Some helpers read or write private fields by
 * reflection when a checked value has no public setter or getter. The number of frames stepped
 * between an input and a check decides which per-frame flags are visible. Log is searched for
 * messages the framework writes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The framework's input, quality, screens, cameras, meshes, effects and utilities.</summary>
public class FrameworkTests : GameTest
{
    /// <summary>
    /// Every manager in these tests comes through here: AddManager on the master manager singleton
    /// registers a T under the given name, and the returned instance is what the test holds.
    /// </summary>
    static T Manager<T>(string name) where T : CDralaviaManagerBase, new()
    {
        return CDralaviaMasterManager.Instance.AddManager<T>(name);
    }

    /// <summary>An orthographic camera tagged MainCamera looking at the origin, 10 units tall.</summary>
    static Camera MainCamera()
    {
        // An orthographic size of 5 is the half-height that makes the view 10 units tall. Zoom
        // points and click tests below convert pixels to world units through it.
        Camera camera = CUnityUtils.CreateOrthoMainCamera("Main", 5f, -10f);
        return camera;
    }

    /// <summary>
    /// Formats a vector to three decimals with the invariant culture, so float vectors compare as
    /// strings whatever the device's decimal separator. For example, (4.4444, 0) becomes "4.444
    /// 0.000".
    /// </summary>
    static string R(Vector2 v) { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F3} {1:F3}", v.x, v.y); }

    /// <summary>
    /// The button stays pressed after this returns, so callers release it themselves when the test
    /// needs an up edge.
    /// </summary>
    static void Hold(string button, int frames)
    {
        StandInEngine.PressButton(button);
        StandInEngine.Step(frames);
    }

    // ---- Pointer input ----

    [Fact]
    public void ClickFlagsFollowFire1ButAreHeldBackWhileTheGuiHasAButtonUnderThePointer()
    {
        CInputManager input = Manager<CInputManager>("InputManager");
        CGuiManager gui = Manager<CGuiManager>("GuiManager");
        var flags = new List<string>();
        // Each entry is three letters, D for click down, C for click held and U for click up, with
        // '-' for a false flag.
        System.Action note = () => flags.Add((input.InputClickDown ? "D" : "-") + (input.InputClick ? "C" : "-") + (input.InputClickUp ? "U" : "-"));

        // On the first frame after the press, down and held are both set ("DC-"). On the next
        // frame only held remains.
        Hold("Fire1", 1); note();
        StandInEngine.Step(); note();
        // After the release, one frame reports only the up flag and the frame after it reports
        // nothing, giving "--U" then "---".
        StandInEngine.ReleaseButton("Fire1");
        StandInEngine.Step(); note();
        StandInEngine.Step(); note();
        Assert.Equal(new[] { "DC-", "-C-", "--U", "---" }, flags);

        // A CGuiButton under the screen's GuiNull sits at the screen centre, where the pointer is
        // put. Two frames let the GUI find it under the pointer.
        GameObject screen = CGuiCreator.CreateGuiScreen(null);
        GameObject button = new GameObject("Ok");
        button.transform.SetParent(screen.transform.Find("GuiNull"), false);
        button.AddComponent<CGuiButton>();
        StandInEngine.SetMousePosition(new Vector3(640f, 360f, 0f));
        StandInEngine.Step(2);
        Assert.True(gui.IsAnyButtonOver());
        // With a GUI button under the pointer, a Fire1 press raises neither click down nor click
        // held.
        Hold("Fire1", 1);
        Assert.False(input.InputClickDown || input.InputClick);
    }

    [Fact]
    public void TheWheelZoomButtonStepsZoomAndARightDragRotatesOnlyWhileEnabled()
    {
        MainCamera();
        CInputManager input = Manager<CInputManager>("InputManager");
        StandInEngine.SetMousePosition(new Vector3(960f, 360f, 0f));
        // While EnableZoom is false, a wheel scroll does not activate zoom.
        StandInEngine.ScrollMouse(0.1f);
        StandInEngine.Step();
        Assert.False(input.ActivatedZoom);

        input.EnableZoom = true;
        StandInEngine.ScrollMouse(0.1f);
        StandInEngine.Step();
        Assert.True(input.ActivatedZoom);
        // The pointer is 320 pixels right of the 640,360 centre. On a 720-pixel-high view 10 units
        // tall, that is 320 / 72 = 4.444 world units, which is the reported ZoomPoint. One wheel
        // step gives a CurrentZoom of 10.
        Assert.Equal(10f, input.CurrentZoom, 3);
        Assert.Equal("4.444 0.000", R(input.ZoomPoint));
        // The zoom activation and ZoomPoint last for one frame only. The next step clears both.
        StandInEngine.Step();
        Assert.False(input.ActivatedZoom);
        Assert.Equal(Vector2.zero, input.ZoomPoint);
        // Zoom(false) takes effect on the following frame as a CurrentZoom of -10.
        input.Zoom(false);
        StandInEngine.Step();
        Assert.Equal(-10f, input.CurrentZoom);

        input.EnableRotate = true;
        // The right mouse button is held and the pointer moves 50 pixels. In this setup that drag
        // reads as a CurrentRotate of 500.
        StandInEngine.PressKey(KeyCode.Mouse1);
        StandInEngine.Step();
        StandInEngine.SetMousePosition(new Vector3(1010f, 360f, 0f));
        StandInEngine.Step();
        Assert.True(input.ActivatedRotate);
        Assert.Equal(500f, input.CurrentRotate, 3);
        StandInEngine.ReleaseKey(KeyCode.Mouse1);
        StandInEngine.Step();
        Assert.False(input.ActivatedRotate);
        // StepRotate(true) gives a fixed rotate value of 10 on the next frame.
        input.StepRotate(true);
        StandInEngine.Step();
        Assert.Equal(10f, input.CurrentRotate);
        // Turning rotation off clears ActivatedRotate at once, without waiting for a frame.
        input.EnableRotate = false;
        Assert.False(input.ActivatedRotate);
    }

    [Fact]
    public void ADragScrollsInScreenUnitsFromItsScrollAreaAndAnExclusiveScrollHoldsBackClicks()
    {
        CInputManager input = Manager<CInputManager>("InputManager");
        // With exclusive mode on, the press that starts a scroll does not also raise a click.
        input.EnableScrolling = true;
        input.ExclusiveClickOrScrolling = true;
        StandInEngine.SetMousePosition(new Vector3(640f, 360f, 0f));
        Hold("Fire1", 1);
        Assert.True(input.ActivatedScrolling);
        Assert.False(input.InputClickDown);
        StandInEngine.SetMousePosition(new Vector3(704f, 396f, 0f));
        StandInEngine.Step();
        // Deltas are fractions of the screen. A 64-pixel move across 1280 is 0.05, and a 36-pixel
        // move across 720 is also 0.05.
        Assert.Equal("0.050 0.050", R(input.CurrentScrollDeltaPosition));
        StandInEngine.SetMousePosition(new Vector3(768f, 396f, 0f));
        StandInEngine.Step();
        // CurrentScrollDeltaPosition holds only this frame's move. ScrollDeltaPosition sums every
        // move of the drag: 0.05 + 0.05 = 0.1 in x and 0.05 + 0 = 0.05 in y.
        Assert.Equal("0.050 0.000", R(input.CurrentScrollDeltaPosition));
        Assert.Equal("0.100 0.050", R(input.ScrollDeltaPosition));
        // ForceClick raises InputClick even while an exclusive scroll is holding clicks back.
        input.ForceClick = true;
        StandInEngine.Step();
        Assert.True(input.InputClick);
        input.ForceClick = false;
        StandInEngine.ReleaseButton("Fire1");
        // The release ends the scroll and zeroes the frame delta, but the summed delta keeps its
        // last value.
        StandInEngine.Step();
        Assert.False(input.ActivatedScrolling);
        Assert.Equal(Vector2.zero, input.CurrentScrollDeltaPosition);
        Assert.Equal("0.100 0.050", R(input.ScrollDeltaPosition));

        // With a scroll area, only a press on it scrolls; the area shows while asked to.
        GameObject screen = CGuiCreator.CreateGuiScreen(null);
        // The area sits 300 units to the side of the screen's centre, so a press at the centre
        // lands off it.
        CGuiElement area = new GameObject("ScrollArea").AddComponent<CGuiElement>();
        area.transform.SetParent(screen.transform.Find("GuiNull"), false);
        area.transform.localPosition = new Vector3(300f, 0f, 0f);
        input.ScrollGuiElement = area;
        Hold("Fire1", 1);
        Assert.False(input.ActivatedScrolling);
        StandInEngine.ReleaseButton("Fire1");
        // Moves the pointer onto the area by projecting its world position through the GUI
        // screen's own camera. A press there now starts scrolling.
        StandInEngine.SetMousePosition(screen.GetComponent<Camera>().WorldToScreenPoint(area.transform.position));
        StandInEngine.Step();
        Hold("Fire1", 1);
        Assert.True(input.ActivatedScrolling);
        // Hiding the scroll area turns its RenderActive off. Disabling scrolling then clears
        // ActivatedScrolling at once.
        input.SetScrollAreaVisible(false);
        Assert.False(area.RenderActive);
        input.EnableScrolling = false;
        Assert.False(input.ActivatedScrolling);
    }

    [Fact]
    public void TypedTextGoesToTheKeyboardTextWithBackspacesAndWithoutLineBreaks()
    {
        CInputManager input = Manager<CInputManager>("InputManager");
        input.StartTextFieldModification("Nam");
        // The typed "x" is removed by the backspace that follows it, "ed" is appended to "Nam",
        // and the carriage return and newline are dropped, giving "Named".
        StandInEngine.TypeText("x\bed\r\n");
        StandInEngine.Step();
        Assert.Equal("Named", input.KeyboardText);
        input.ChangeTextFieldModification("");
        // A backspace on empty text leaves it empty.
        StandInEngine.TypeText("\b");
        StandInEngine.Step();
        Assert.Equal("", input.KeyboardText);
        // A null text logs an error and leaves the keyboard text as an empty string.
        input.StartTextFieldModification(new CTextFieldModificationParams { text = null });
        Assert.Equal("", input.KeyboardText);
        Assert.Contains("Text must not be null!", Log);
    }

    [Fact]
    public void AfterAClickDelayClicksAreInvalidForFourLateUpdates()
    {
        Manager<CInputManager>("InputManager");
        Assert.True(CInputManager.IsValidClick);
        // The delay makes clicks invalid for the next three steps. The fourth step makes them
        // valid again.
        CInputManager.EnableClickDelay();
        StandInEngine.Step(3);
        Assert.False(CInputManager.IsValidClick);
        StandInEngine.Step();
        Assert.True(CInputManager.IsValidClick);
    }

    [Fact]
    public void AnObjectCountsAsTappedOnTheFrameFire1GoesDownOverItOrOneOfItsChildColliders()
    {
        // CCamera.MainCamera is set here, and CheckGameObjectClicked is called without a camera
        // argument until the last check.
        CCamera.MainCamera = MainCamera();
        CInputManager input = Manager<CInputManager>("InputManager");
        GameObject chest = new GameObject("Chest");
        chest.transform.position = new Vector3(2f, 1f, 0f);
        GameObject lid = new GameObject("Lid");
        lid.transform.SetParent(chest.transform, false);
        // The lid's 2x1 box is centred on the chest at (2, 1), so it spans x 1 to 3 and y 0.5 to
        // 1.5. The point (2.9, 1.4) is inside it, while (3.1, 1.4) used later is just outside.
        lid.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 1f);
        StandInEngine.SetMousePosition(CCamera.MainCamera.WorldToScreenPoint(new Vector3(2.9f, 1.4f, 0f)));

        Hold("Fire1", 1);
        // The chest has no collider of its own, but the hit on its child's collider counts. It
        // counts only on the frame Fire1 went down, not on the frame after.
        Assert.True(input.CheckGameObjectClicked(chest));
        StandInEngine.Step();
        Assert.False(input.CheckGameObjectClicked(chest));
        StandInEngine.ReleaseButton("Fire1");
        StandInEngine.SetMousePosition(CCamera.MainCamera.WorldToScreenPoint(new Vector3(3.1f, 1.4f, 0f)));
        Hold("Fire1", 1);
        // A fresh press just outside the lid does not count, even with the camera passed in
        // explicitly.
        Assert.False(input.CheckGameObjectClicked(chest, CCamera.MainCamera));
    }

    // ---- Device quality ----

    /// <summary>A scene's SceneControl with one particle effect of emission 100 in each priority group.</summary>
    static CSceneControl SceneControl(string name)
    {
        GameObject control = new GameObject(name);
        // The object is inactive when the component is added, so CSceneControl's Awake and
        // OnEnable run at SetActive(true), after the three effect groups are assigned.
        control.SetActive(false);
        CSceneControl scene = control.AddComponent<CSceneControl>();
        System.Func<string, GameObject[]> effect = n =>
        {
            GameObject go = new GameObject(name + n);
            go.AddComponent<ParticleSystem>().emissionRate = 100f;
            return new[] { go };
        };
        scene.LowPrioEffects = effect("Low");
        scene.NormalPrioEffects = effect("Normal");
        scene.HighPrioEffects = effect("High");
        control.SetActive(true);
        return scene;
    }

    static float[] Emission(CSceneControl scene)
    {
        // Returns one value per group in the order low, normal, high. Each value is the emission
        // rate of the group's first object rounded to two decimals, or -1 when that object is
        // inactive.
        return new[] { scene.LowPrioEffects, scene.NormalPrioEffects, scene.HighPrioEffects }
            .Select(g => g[0].activeSelf ? (float)System.Math.Round(g[0].GetComponent<ParticleSystem>().emissionRate, 2) : -1f).ToArray();
    }

    [Fact]
    public void TheFpsTestScalesTheEffectsOfTheSceneByPriorityAndANewSceneControlTakesTheScaling()
    {
        CSceneManager scenes = Manager<CSceneManager>("SceneManager");
        CSceneControl first = SceneControl("Forest");
        // The scene manager picks up the newly enabled scene control after one frame.
        StandInEngine.Step();
        Assert.Same(first, scenes.SceneControl);

        // 22.5 frames a second is three quarters of the 30 of the reference.
        StandInEngine.SetFrameStep(1f / 22.5f);
        // The test has not changed emission after 112 frames, about 4.98 s at 22.5 frames a
        // second. By 114 frames, about 5.07 s, it has set the index and scaled each priority group
        // differently.
        scenes.StartDeviceQualityTest();
        StandInEngine.Step(112);
        Assert.Equal(new[] { 100f, 100f, 100f }, Emission(first));
        StandInEngine.Step(2);
        Assert.Equal(0.75f, scenes.CustomPerformanceIndex, 3);
        Assert.Equal(new[] { 50f, 66.5f, 75f }, Emission(first));

        // When a second scene control appears, the first one's effects go back to 100 and the
        // scaling moves to the new control.
        CSceneControl second = SceneControl("Cave");
        StandInEngine.Step();
        Assert.Same(second, scenes.SceneControl);
        Assert.Equal(new[] { 100f, 100f, 100f }, Emission(first));
        Assert.Equal(new[] { 50f, 66.5f, 75f }, Emission(second));

        // At or below the lowest index the low group is switched off and the others keep their floor.
        scenes.CustomPerformanceIndex = 0.4f;
        Assert.Equal(new[] { -1f, 33f, 50f }, Emission(second));
        // A value of 2 is not taken: the index reads back as 0.75 and the emissions stay as they
        // were.
        scenes.CustomPerformanceIndex = 2f;
        Assert.Equal(0.75f, scenes.CustomPerformanceIndex, 3);
        Assert.Equal(new[] { 50f, 66.5f, 75f }, Emission(second));
        // Once the scene control is destroyed, the manager holds no scene control after the next
        // frame.
        Object.Destroy(second.gameObject);
        StandInEngine.Step();
        Assert.Null(scenes.SceneControl);
    }

    [Theory]
    [InlineData(480, 320, 0, "Quarter Res")]
    [InlineData(1280, 720, 1, "Half Res")]
    [InlineData(2560, 1440, -1, "Full Res")]
    public void TextureQualityIsPickedByTheScreenResolution(int width, int height, int level, string shown)
    {
        CSceneManager scenes = Manager<CSceneManager>("SceneManager");
        // Starting from -1 means the full-resolution case passes only if AdjustTextureQuality
        // leaves the level at -1. The smaller screens set levels 0 and 1.
        QualitySettings.SetQualityLevel(-1);
        Screen.SetResolution(width, height, true);
        scenes.AdjustTextureQuality();
        Assert.Equal(level, QualitySettings.GetQualityLevel());
        Assert.Contains("Quality Setting: " + shown, Log);
    }

    // ---- Screens, timers, dev overlay ----

    [Fact]
    public void TheScreenManagerRunsItsScreensThroughOneGuiLogicOnceAFrame()
    {
        CScreenManager screens = Manager<CScreenManager>("ScreenManager");
        GameObject screen = CGuiCreator.CreateGuiScreen(null);
        GameObject button = new GameObject("Ok");
        button.transform.SetParent(screen.transform.Find("GuiNull"), false);
        CGuiButton ok = button.AddComponent<CGuiButton>();
        // State scales make the button ease its scale when its state changes, which the localScale
        // check below measures.
        ok.m_bUseStateScales = true;
        // AddScreen gives the screen a CLogicGui as its ParentLogic. The same object is also the
        // screen's GUI callback receiver.
        screens.AddScreen(screen.GetComponent<CGuiScreen>());
        CLogicGui logic = screen.GetComponent<CGuiScreen>().ParentLogic;
        Assert.Same(logic, screen.GetComponent<CGuiScreen>().GuiCallbackReceiver);

        StandInEngine.SetMousePosition(new Vector3(640f, 360f, 0f));
        StandInEngine.Step(2);
        // After two frames with the pointer on the button, its state is STATE_OVER.
        Assert.Equal(CStateObjects.EState.STATE_OVER, ok.State);
        // The scale eases toward 1.1 in a tenth of a second, one step a frame.
        StandInEngine.Step(3);
        Assert.InRange(button.transform.localScale.x, 1.03f, 1.07f);

        GameObject second = CGuiCreator.CreateGuiScreen(null);
        screens.AddScreen(second.GetComponent<CGuiScreen>());
        // A second screen joins the same logic rather than getting its own, so the logic holds two
        // screens.
        Assert.Same(logic, second.GetComponent<CGuiScreen>().ParentLogic);
        Assert.Equal(2, logic.GuiScreens.Count);
        // Destroying a screen removes it from the logic within two frames, and no engine errors
        // are reported.
        Object.Destroy(second);
        StandInEngine.Step(2);
        Assert.Single(logic.GuiScreens);
        Assert.Empty(StandInEngine.Errors);
    }

    [Fact]
    public void TimersFireAfterTheirUpdatesOrTimeAndRepeatWhenTheirCallbackSaysSo()
    {
        CTimerManager timers = Manager<CTimerManager>("TimerManager");
        var fired = new List<string>();
        int repeats = 0;
        // Expected firing order: "past" is already due and fires on frame 1. "hourly" has a
        // negative span and fires at once. "again" fires on frames 2, 4 and 6, and its third call
        // stops repeating because repeats reaches 3. "three" fires on frame 3. "later" does not
        // fire within 8 frames.
        timers.AddWaitForUpdates("three", 3, t => fired.Add(t.m_Identifier + "@" + Time.frameCount));
        timers.AddWaitForUpdates("again", 2, t => { fired.Add(t.m_Identifier + "@" + Time.frameCount); if (++repeats < 3) t.RepeatAfterUpdates(2); });
        timers.AddTimer("past", new System.DateTime(2000, 1, 1), t => fired.Add(t.m_Identifier + "@" + Time.frameCount));
        CTimerManager.STimer later = timers.AddTimer("later", 3600f, t => fired.Add(t.m_Identifier));
        // The repeat pushes this timer an hour ahead, so it stays pending and RemoveTimer finds it
        // below.
        CTimerManager.STimer hourly = timers.AddTimer("hourly", System.TimeSpan.FromSeconds(-1), t => { fired.Add(t.m_Identifier); t.RepeatAfterSeconds(3600f); });
        StandInEngine.Step(8);
        Assert.Equal(new[] { "past@1", "hourly", "again@2", "three@3", "again@4", "again@6" }, fired);

        // SetCompleted makes the hour-long timer fire on the next step.
        later.SetCompleted();
        StandInEngine.Step();
        Assert.Equal("later", fired.Last());
        Assert.True(timers.RemoveTimer(hourly));
        // "later" has already fired, so removing it returns false.
        Assert.False(timers.RemoveTimer(later));
        timers.AddWaitForUpdates("cleared", 1, t => fired.Add(t.m_Identifier));
        // Clear drops the just-added "cleared" timer, so the count stays at the six earlier calls
        // plus "later".
        timers.Clear();
        StandInEngine.Step(2);
        Assert.Equal(7, fired.Count);
    }

    [Fact]
    public void TheDevOverlayShowsTheAverageFpsWithItsInfoInTheFontOfItsNameOnTheTopScreensLayer()
    {
        GameObject font = new GameObject("RionSans_24");
        // The text box takes this font object, as the Assert.Same on fps.m_TextMesh.font checks.
        font.AddComponent<tk2dFontData>().material = new Material(Shader.Find("tk2d/BlendVertexColor"));
        GameObject screen = CGuiCreator.CreateGuiScreen(null);
        // The overlay's text ends up on layer 9, the layer of this GUI screen.
        screen.layer = 9;
        CDevManager dev = Manager<CDevManager>("DevManager");
        dev.EnableFpsText = true;
        dev.InfoText = "build 7";
        // After 60 frames the fps text shows the average with one decimal, followed by a space and
        // the InfoText.
        StandInEngine.Step(60);

        CGuiTextBox fps = GameObject.Find("FpsText").GetComponent<CGuiTextBox>();
        Assert.Equal("60.0 build 7", fps.Text);
        Assert.Same(font.GetComponent<tk2dFontData>(), fps.m_TextMesh.font);
        Assert.Equal(TextAnchor.UpperRight, fps.m_TextMesh.anchor);
        Assert.Equal(9, fps.gameObject.layer);
        // ShowOutputText writes to a GUIText named OutputText. Setting GUIActive to false disables
        // that GUIText.
        dev.ShowOutputText("Half Res");
        Assert.Equal("Half Res", GameObject.Find("OutputText").GetComponent<GUIText>().text);
        dev.GUIActive = false;
        Assert.False(GameObject.Find("OutputText").GetComponent<GUIText>().enabled);
    }

    [Fact]
    public void WhileScrollingTheDevOverlayRunsTheDeviceQualityTest()
    {
        CInputManager input = Manager<CInputManager>("InputManager");
        input.EnableScrolling = true;
        CSceneManager scenes = Manager<CSceneManager>("SceneManager");
        Manager<CDevManager>("DevManager");
        // At 15 frames a second against the reference of 30, the test lands at an index of 15 / 30
        // = 0.5.
        StandInEngine.SetFrameStep(1f / 15f);
        // Fire1 is held for two frames so that scrolling is active and the overlay starts the
        // quality test. The 80 further frames let the test finish.
        Hold("Fire1", 2);
        StandInEngine.ReleaseButton("Fire1");
        StandInEngine.Step(80);
        Assert.Equal(0.5f, scenes.CustomPerformanceIndex, 3);
    }

    // ---- Cameras ----

    static CSceneControl.CSceneLayer Layer(string name, float relation)
    {
        GameObject layer = new GameObject(name);
        // Each layer object starts at z 100. The camera later moves it in x by its
        // ParallaxRelation and scales it when zooming.
        layer.transform.position = new Vector3(0f, 0f, 100f);
        return new CSceneControl.CSceneLayer { LayerObject = layer, ParallaxRelation = relation };
    }

    /// <summary>The legacy camera in a level 800x400 units with two parallax layers, and the managers it reads.</summary>
    static CCamera LegacyCamera(out CSceneControl scene)
    {
        CInputManager input = Manager<CInputManager>("InputManager");
        // Scrolling and zoom are enabled because the camera reads its drag and wheel input from
        // the input manager.
        input.EnableScrolling = true;
        input.EnableZoom = true;
        Manager<CSceneManager>("SceneManager");
        GameObject control = new GameObject("SceneControl");
        // The control is inactive when CSceneControl is added, so its parallax layers are assigned
        // before the component is enabled.
        control.SetActive(false);
        scene = control.AddComponent<CSceneControl>();
        scene.SceneLayers = new[] { Layer("Hills", 0.5f), Layer("Clouds", -0.5f) };
        control.SetActive(true);
        CCamera camera = new GameObject("GameCamera", typeof(Camera)).AddComponent<CCamera>();
        // Limits the camera to x -400 to 400 and y -200 to 200. The clamping checks below are
        // derived from these limits.
        camera.SetManualBorderPositions(new Vector2(-400f, -200f), new Vector2(400f, 200f));
        return camera;
    }

    [Fact]
    public void TheLegacyCameraScrollsWithADragWithinTheArenaZoomsWithTheWheelAndMovesItsParallaxLayers()
    {
        CSceneControl scene;
        CCamera camera = LegacyCamera(out scene);
        Camera view = camera.GetComponent<Camera>();
        // After 40 frames the camera has zoomed fully out and sits at (0, 0, -500). Its own Camera
        // is disabled.
        StandInEngine.Step(40);
        // Fully zoomed out for 16:9, and drawn by the combiner rather than on its own.
        float max = 9f / 16f * 1928.5f * (80f / 900f) - 12f;
        Assert.Equal(max, view.orthographicSize, 3);
        Assert.False(view.enabled);
        Assert.Equal(new Vector3(0f, 0f, -500f), camera.transform.position);

        StandInEngine.SetMousePosition(new Vector3(640f, 360f, 0f));
        Hold("Fire1", 1);
        StandInEngine.SetMousePosition(new Vector3(320f, 360f, 0f));
        StandInEngine.Step(2);
        // A quarter of the screen, times 84.42 / 64.
        float moved = 0.25f * max / 64f;
        Assert.Equal(moved, camera.transform.position.x, 3);
        // Each layer moves opposite to the camera by its relation. The 0.5 layer goes to about
        // -0.165, and the -0.5 layer goes to about +0.165.
        Assert.Equal(-moved * 0.5f, scene.SceneLayers[0].LayerObject.transform.position.x, 3);
        Assert.Equal(moved * 0.5f, scene.SceneLayers[1].LayerObject.transform.position.x, 3);
        StandInEngine.ReleaseButton("Fire1");
        StandInEngine.Step();

        // A target far outside the limits is clamped so the view stays inside. For x, 400 minus
        // the half-width max × 16/9 ≈ 150.1 gives about 249.9. For y, -200 plus the half-height
        // max gives about -115.6.
        camera.SetDirectCamPos(new Vector2(1000f, -500f), true);
        Assert.Equal(400f - max * 16f / 9f, camera.CamPos.x, 1);
        Assert.Equal(-200f + max, camera.CamPos.y, 1);
        camera.SetDirectCamPos(Vector2.zero, false);
        StandInEngine.Step(60);

        // One wheel step sets OrthoSize to 64 at once. The view's orthographicSize reaches 64
        // within the next 10 frames, and the camera's y stays at 0.
        StandInEngine.ScrollMouse(0.1f);
        StandInEngine.Step();
        Assert.Equal(64f, camera.OrthoSize);
        StandInEngine.Step(10);
        Assert.Equal(64f, view.orthographicSize);
        Assert.Equal(0f, camera.transform.position.y, 3);
        // Layers of a negative relation shrink as the view narrows.
        Assert.Equal(1f - (1f - 64f / max) * 0.5f, scene.SceneLayers[1].LayerObject.transform.localScale.x, 3);
        Assert.Equal(1f, scene.SceneLayers[0].LayerObject.transform.localScale.x);
    }

    [Fact]
    public void AScreenShakeSwingsTheZoomLessEachStepAndATrackingShotTravelsToItsEnd()
    {
        CSceneControl scene;
        CCamera camera = LegacyCamera(out scene);
        StandInEngine.Step(40);
        float max = camera.OrthoSize;
        // Only distinct OrthoSize values are recorded. The shake dips by 2, returns, dips by 1 and
        // returns, so each swing is half as deep as the one before it.
        camera.StartScreenShake(0.1f, 4, 2f);
        var sizes = new List<float> { camera.OrthoSize };
        // The loop stops as soon as the shake reports it is inactive, or after 60 frames,
        // whichever comes first.
        for (int i = 0; i < 60 && camera.ActiveScreenShakeUpdate; i++)
        {
            StandInEngine.Step();
            if (camera.OrthoSize != sizes.Last()) sizes.Add(camera.OrthoSize);
        }
        Assert.False(camera.ActiveScreenShakeUpdate);
        Assert.Equal(new[] { max - 2f, max, max - 1f, max }, sizes);

        // Halfway checks show the camera still travelling between the start and the end in x.
        // After 300 more frames the shot is over and both CamPos and the transform sit exactly on
        // (100, 50).
        camera.StartTrackingShot(new Vector2(100f, 50f), 1f);
        Assert.True(camera.ActiveTrackingShot);
        StandInEngine.Step(10);
        Assert.True(camera.ActiveTrackingShot);
        Assert.InRange(camera.transform.position.x, 1f, 99f);
        StandInEngine.Step(300);
        Assert.False(camera.ActiveTrackingShot);
        Assert.Equal(new Vector2(100f, 50f), (Vector2)camera.CamPos);
        Assert.Equal(new Vector2(100f, 50f), (Vector2)camera.transform.position);
    }

    [Fact]
    public void TheCombinerRendersTheRegisteredCamerasOfTheVisibleSideOfTheFadeInDepthOrder()
    {
        Manager<CInputManager>("InputManager");
        var rendered = new List<string>();
        System.Func<string, int, float, Camera> camera = (name, mask, depth) =>
        {
            Camera c = new GameObject(name).AddComponent<Camera>();
            c.cullingMask = mask;
            c.depth = depth;
            // Each camera logs its name when the combiner renders it, so the list records the
            // render order.
            c.gameObject.AddComponent<DRALAVIA.CCameraEvents>().OnPreRenderEvent += () => rendered.Add(name);
            // A registered camera's own Camera is disabled, as the check on front shows.
            CameraCombinerHandler.RegisterCamera(c);
            return c;
        };
        Camera front = camera("Front", 1, 2f);
        camera("Back", 1, 1f);
        camera("Summer", 1 << 9, 0f);
        // This camera sees only layer 8, which neither fade side draws, so it never renders.
        camera("Skipped", 1 << 8, 3f);
        StandInEngine.Step();
        Assert.False(front.enabled);
        // Before any fade value is set, both sides render, in ascending depth order: 0, then 1,
        // then 2.
        Assert.Equal(new[] { "Summer", "Back", "Front" }, rendered);

        // A fade of 1 renders only the layer-9 camera. A fade of 0 renders only the cameras that
        // see layer 0.
        CameraCombinerHandler.SetFadeValue(1f);
        rendered.Clear();
        StandInEngine.Step();
        Assert.Equal(new[] { "Summer" }, rendered);
        CameraCombinerHandler.SetFadeValue(0f);
        rendered.Clear();
        StandInEngine.Step();
        Assert.Equal(new[] { "Back", "Front" }, rendered);

        CameraCombinerHandler.EnableRendering(false);
        rendered.Clear();
        StandInEngine.Step();
        Assert.Empty(rendered);
        CameraCombinerHandler.EnableRendering(true);
        // The fade stays at 0, so after deregistering Front only Back renders. A single combiner
        // exists, and it carries the MainCamera tag.
        CameraCombinerHandler.DeregisterCamera(front);
        StandInEngine.Step();
        Assert.Equal(new[] { "Back" }, rendered);
        Assert.Single(Object.FindObjectsOfType<CCameraCombiner>());
        Assert.Equal("MainCamera", Object.FindObjectOfType<CCameraCombiner>().tag);
    }

    [Fact]
    public void AFlippedLegacyCameraIsMirroredWhenTheCombinerRendersIt()
    {
        CSceneControl scene;
        CCamera camera = LegacyCamera(out scene);
        CCamera.MainCamera = camera.GetComponent<Camera>();
        // After this activation the camera reports FlippedCamera. Its projection's m00 is
        // negative, which mirrors x.
        camera.ActivateCamera(64f, true, -1f);
        StandInEngine.Step();
        Assert.True(camera.FlippedCamera);
        Assert.True(camera.GetComponent<Camera>().projectionMatrix.m00 < 0f);
    }

    [Fact]
    public void TheSmoothCameraGlidesOnAfterADragAndEasesBackOutOfItsBorderBand()
    {
        CInputManager input = Manager<CInputManager>("InputManager");
        input.EnableScrolling = true;
        CCamera2DSmooth camera = CCamera2DSmooth.Instance;
        // The borders are ±358 by ±200. The initial orthographic size of 200 fills the height
        // exactly.
        camera.Activate(new Vector2(-358f, -200f), new Vector2(358f, 200f), CameraType.Vertical, 300f);
        camera.SmoothScrollingEnabled = true;
        camera.ScrollStiffness = 20f;
        Camera view = camera.GetComponent<Camera>();
        Assert.Equal(200f, view.orthographicSize);
        StandInEngine.Step(120);
        // The zoom eases back inside the 10 units wide band: the view is 380 high.
        Assert.Equal(190f, view.orthographicSize, 1);
        // The view's half-width at size 190 on 16:9 is 337.8, so the highest target x is 358 -
        // 337.8 = 20.2.
        float limit = 358f - 190f * 16f / 9f;

        Vector3 at = new Vector3(640f, 360f, 0f);
        StandInEngine.SetMousePosition(at);
        Hold("Fire1", 1);
        float x0 = camera.PositionTargetValue.x;
        // The drag is 6.4 of 1280 pixels, a two-hundredth of the screen. Moving the pointer left
        // moves the target right.
        StandInEngine.SetMousePosition(at + new Vector3(-6.4f, 0f, 0f));
        StandInEngine.Step();
        // A two-hundredth of the screen dragged is a two-hundredth of the 675.6 wide view.
        float step = 0.01f * 190f * 16f / 9f;
        Assert.Equal(x0 + step, camera.PositionTargetValue.x, 2);
        Assert.InRange(camera.PositionTargetValue.y, -1f, 1f);
        StandInEngine.ReleaseButton("Fire1");
        StandInEngine.Step();
        // After the release the camera keeps gliding. The glide stops within 31 frames, at least
        // three drag steps further on, without passing the limit.
        Assert.True(camera.SmoothScrollingActive);
        StandInEngine.Step(30);
        Assert.False(camera.SmoothScrollingActive);
        Assert.InRange(camera.PositionTargetValue.x, x0 + 3f * step, limit);

        // A target far outside is clamped to the limit at once. After 600 frames the actual
        // position rests between 9 and 10 units inside that limit.
        camera.SetCameraPosition(new Vector2(5000f, 0f));
        Assert.Equal(limit, camera.PositionTargetValue.x, 2);
        StandInEngine.Step(600);
        Assert.InRange(camera.Position.x, limit - 10f, limit - 9f);
    }

    // ---- Meshes and textures ----

    /// <summary>The caller's per-object combiner settings, handed to CMeshCombiner.UpdateMeshes by type.</summary>
    sealed class RockGroup : MonoBehaviour, IMeshCombinerParams
    {
        public int Group;
        /// <summary>
        /// CMeshCombiner reads the group from this component; the test passes its type to
        /// UpdateMeshes.
        /// </summary>
        public int GetCombinerGroup() { return Group; }
    }

    /// <summary>
    /// A unit quad of four corners and two triangles, shared by every rock, so combined vertex
    /// positions show each rock's world offset directly.
    /// </summary>
    static readonly Mesh Quad = new Mesh { name = "Quad", vertices = new[] { new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(1f, 1f, 0f), new Vector3(0f, 1f, 0f) }, triangles = new[] { 0, 1, 2, 0, 2, 3 } };

    static GameObject Rock(Transform parent, string name, Vector3 position, int group, Material material)
    {
        GameObject rock = new GameObject(name);
        rock.transform.SetParent(parent, false);
        rock.transform.localPosition = position;
        rock.AddComponent<MeshFilter>().sharedMesh = Quad;
        rock.AddComponent<MeshRenderer>().sharedMaterial = material;
        rock.AddComponent<RockGroup>().Group = group;
        return rock;
    }

    static Dictionary<int, Mesh> Combined(CMeshCombiner combiner)
    {
        // Reads the combiner's private group dictionary. Each value's private m_Mesh field is
        // collected under the group key.
        var groups = (System.Collections.IDictionary)typeof(CMeshCombiner).GetField("m_GroupedMeshs", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(combiner);
        var meshes = new Dictionary<int, Mesh>();
        foreach (System.Collections.DictionaryEntry e in groups)
            meshes[(int)e.Key] = (Mesh)e.Value.GetType().GetField("m_Mesh", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(e.Value);
        return meshes;
    }

    [Fact]
    public void TheMeshCombinerMergesTheActiveChildMeshesOfEachGroupInWorldSpaceAndHidesThem()
    {
        Material stone = new Material(Shader.Find("Diffuse")) { name = "Stone" };
        CMeshCombiner combiner = new GameObject("Rocks").AddComponent<CMeshCombiner>();
        // The combiner sits at x 100, so combined vertices come out at child position plus 100,
        // which shows they are in world space.
        combiner.transform.position = new Vector3(100f, 0f, 0f);
        GameObject a = Rock(combiner.transform, "A", new Vector3(0f, 0f, 0f), 1, stone);
        Rock(combiner.transform, "B", new Vector3(10f, 0f, 0f), 1, stone);
        GameObject c = Rock(combiner.transform, "C", new Vector3(0f, 10f, 0f), 2, stone);
        // The two rocks with group -1 are collected under key -1. The test also expects a key -2
        // holding a 4-vertex mesh.
        Rock(combiner.transform, "Loose1", new Vector3(0f, 20f, 0f), -1, stone);
        Rock(combiner.transform, "Loose2", new Vector3(0f, 30f, 0f), -1, stone);
        GameObject off = Rock(combiner.transform, "Off", new Vector3(0f, 40f, 0f), 1, stone);
        off.SetActive(false);
        combiner.UpdateMeshes(typeof(RockGroup));
        StandInEngine.Step();

        Dictionary<int, Mesh> meshes = Combined(combiner);
        // A and B are merged into group 1. A's quad covers x 100 to 101 and B's covers 110 to 111.
        // B's triangle indices are offset by A's 4 vertices.
        Assert.Equal(new[] { -2, -1, 1, 2 }, meshes.Keys.OrderBy(k => k));
        Assert.Equal(new[] { new Vector3(100f, 0f, 0f), new Vector3(101f, 0f, 0f), new Vector3(101f, 1f, 0f), new Vector3(100f, 1f, 0f),
                             new Vector3(110f, 0f, 0f), new Vector3(111f, 0f, 0f), new Vector3(111f, 1f, 0f), new Vector3(110f, 1f, 0f) }, meshes[1].vertices);
        Assert.Equal(new[] { 0, 1, 2, 0, 2, 3, 4, 5, 6, 4, 6, 7 }, meshes[1].triangles);
        Assert.Equal(4, meshes[-2].vertexCount);
        // Merged rocks have their renderers disabled. The inactive rock is left out and keeps its
        // renderer enabled.
        Assert.False(a.GetComponent<MeshRenderer>().enabled);
        Assert.True(off.GetComponent<MeshRenderer>().enabled);

        // A mesh moved to another group is merged with that group's on the next update.
        c.GetComponent<RockGroup>().Group = 1;
        combiner.UpdateMeshes(typeof(RockGroup));
        StandInEngine.Step();
        Assert.Equal(12, Combined(combiner)[1].vertexCount);
        Assert.False(meshes[1]);
    }

    static Texture2D Picture(int width, int height)
    {
        Texture2D texture = new Texture2D(width, height);
        Color[] pixels = new Color[width * height];
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++) pixels[y * width + x] = new Color(x / 4f, y / 4f, 0f, 1f);
        texture.SetPixels(pixels);
        return texture;
    }

    static string Pixels(Texture2D texture)
    {
        // Prints each pixel's red and green, up to three decimals with the invariant culture, in
        // GetPixels order.
        return string.Join(" ", texture.GetPixels().Select(c => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.###},{1:0.###}", c.r, c.g)));
    }

    [Fact]
    public void TextureScaleResizesByNearestPixelOrBilinearly()
    {
        Texture2D point = Picture(4, 4);
        // Point scaling halves 4x4 by taking every second source pixel, so the kept values are 0
        // and 0.5 on each axis.
        CTextureScale.Point(point, 2, 2);
        Assert.Equal(2, point.width);
        Assert.Equal("0,0 0.5,0 0,0.5 0.5,0.5", Pixels(point));

        Texture2D smooth = Picture(4, 4);
        CTextureScale.Bilinear(smooth, 2, 2);
        // Bilinear results of 0.375 fall between 0.25 and 0.5, the values of the second and third
        // source columns.
        Assert.Equal("0,0 0.375,0 0,0.375 0.375,0.375", Pixels(smooth));

        Texture2D big = Picture(2, 2);
        // Enlarging repeats each source pixel, so the first row of 4 reads 0, 0, 0.25, 0.25.
        CTextureScale.Point(big, 4, 4);
        Assert.Equal(16, big.GetPixels().Length);
        Assert.Equal("0,0 0,0 0.25,0 0.25,0", string.Join(" ", Pixels(big).Split(' ').Take(4)));
    }

    static float Area(Vector2[] polygon, int[] triangles)
    {
        float area = 0f;
        for (int i = 0; i < triangles.Length; i += 3)
        {
            Vector2 a = polygon[triangles[i]], b = polygon[triangles[i + 1]], c = polygon[triangles[i + 2]];
            // Half the absolute cross product gives each triangle's area whatever its winding, so
            // a reversed polygon sums to the same total.
            area += System.Math.Abs((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) * 0.5f;
        }
        return area;
    }

    [Fact]
    public void TheTriangulatorCutsAPolygonOfEitherWindingIntoTrianglesCoveringIt()
    {
        // An L shape, a 2x2 square minus a 1x1 corner, with area 3. Its six corners give four
        // triangles, or 12 indices.
        Vector2[] l = { new Vector2(0f, 0f), new Vector2(2f, 0f), new Vector2(2f, 1f), new Vector2(1f, 1f), new Vector2(1f, 2f), new Vector2(0f, 2f) };
        int[] triangles = new Triangulator(l).Triangulate();
        Assert.Equal(12, triangles.Length);
        Assert.Equal(3f, Area(l, triangles), 4);
        int[] reversed = new Triangulator(l.Reverse().ToArray()).Triangulate();
        Assert.Equal(3f, Area(l.Reverse().ToArray(), reversed), 4);
        // Two points enclose no area and produce no triangles.
        Assert.Empty(new Triangulator(new[] { Vector2.zero, Vector2.one }).Triangulate());
    }

    // ---- Effects ----

    static ParticleSystem Particles(GameObject go, float duration, float lifetime)
    {
        ParticleSystem particles = go.AddComponent<ParticleSystem>();
        // The duration has no public setter here, so the private m_Duration field is written by
        // reflection.
        typeof(ParticleSystem).GetField("m_Duration", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(particles, duration);
        particles.startLifetime = lifetime;
        particles.playOnAwake = false;
        return particles;
    }

    [Fact]
    public void AnEffectControlStartsACopyOfItsTemplateThatRemovesItselfWhenItsParticlesAreDone()
    {
        GameObject sparks = new GameObject("Sparks");
        sparks.SetActive(false);
        GameObject small = new GameObject("Small");
        small.transform.SetParent(sparks.transform, false);
        Particles(small, 0.5f, 0.5f);
        GameObject burst = new GameObject("Burst");
        burst.transform.SetParent(sparks.transform, false);
        burst.transform.localPosition = new Vector3(3f, 0f, 0f);
        Particles(burst, 1f, 0.5f);
        CEffectControl control = sparks.AddComponent<CEffectControl>();
        control.EffectObjects = new[] { small, burst };
        sparks.SetActive(true);
        StandInEngine.Step();
        // Enabling the control deactivates its effect objects and turns their playOnAwake on.
        Assert.False(small.activeSelf || burst.activeSelf);
        Assert.True(burst.GetComponent<ParticleSystem>().playOnAwake);

        control.StartEffect(7);
        // The copy is the last child of the control. It is active and keeps the burst's local
        // position.
        GameObject copy = sparks.transform.Cast<Transform>().Last().gameObject;
        Assert.True(copy.activeInHierarchy);
        Assert.Equal(new Vector3(3f, 0f, 0f), copy.transform.localPosition);
        // 1.5 is the burst's duration of 1 plus its start lifetime of 0.5.
        Assert.Equal(1.5f, copy.GetComponent<CAutoDestruct>().LifeTime);
        // At 85 frames (about 1.42 s) the copy still exists. By 95 frames (about 1.58 s) it has
        // removed itself, and the template burst remains.
        StandInEngine.Step(85);
        Assert.True(copy);
        StandInEngine.Step(10);
        Assert.False(copy);
        Assert.True(burst);
    }

    [Theory]
    [InlineData(CAutoDestruct.EDestructType.Destroy)]
    [InlineData(CAutoDestruct.EDestructType.Deactivate)]
    [InlineData(CAutoDestruct.EDestructType.Hide)]
    public void AnAutoDestructEndsItsObjectByItsTypeAfterItsLifetimeAndTellsItsListeners(CAutoDestruct.EDestructType type)
    {
        GameObject puff = new GameObject("Puff");
        puff.SetActive(false);
        SpriteRenderer look = puff.AddComponent<SpriteRenderer>();
        Animator animator = puff.AddComponent<Animator>();
        CAutoDestruct destruct = puff.AddComponent<CAutoDestruct>();
        destruct.DestructType = type;
        int told = 0;
        destruct.AddListener(() => told++);
        // Adding the components while inactive means the lifetime is worked out at activation,
        // from the animator.
        puff.SetActive(true);
        // No lifetime set: the animator's state (1 s here) gives it.
        Assert.Equal(1f, destruct.LifeTime);
        // After 55 frames (about 0.92 s) the object is still active and visible. By 65 frames it
        // has ended.
        StandInEngine.Step(55);
        Assert.True(puff.activeSelf && look.enabled);
        StandInEngine.Step(10);

        // Exactly one outcome holds for each type. Destroy removes the object. Deactivate turns it
        // off. Hide keeps it active but disables the renderer, the animator and the auto-destruct
        // itself.
        Assert.Equal(type == CAutoDestruct.EDestructType.Destroy, !puff);
        Assert.Equal(type == CAutoDestruct.EDestructType.Deactivate, puff && !puff.activeSelf);
        Assert.Equal(type == CAutoDestruct.EDestructType.Hide, puff && puff.activeSelf && !look.enabled && !animator.enabled && !destruct.enabled);
        // The listener runs once, whichever type ended the object.
        Assert.Equal(1, told);
    }

    [Fact]
    public void AnAutoDestructWaitsForItsAnimationAndStartsAgainWhenReinitOrUnhidden()
    {
        GameObject ring = new GameObject("Ring");
        ring.SetActive(false);
        Animation animation = ring.AddComponent<Animation>();
        AnimationClip clip = new AnimationClip { name = "Spin" };
        // The clip's length is written through its private field, so the playing animation runs
        // for 2 s.
        typeof(AnimationClip).GetField("m_Length", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(clip, 2f);
        animation.clip = clip;
        CAutoDestruct destruct = ring.AddComponent<CAutoDestruct>();
        destruct.DestructType = CAutoDestruct.EDestructType.Deactivate;
        destruct.Reinit = true;
        destruct.LifeTime = 0.5f;
        ring.SetActive(true);
        animation.Play();
        // Although LifeTime is 0.5, the ring stays active at 1 s while the 2 s animation plays. It
        // is off by about 2.17 s.
        StandInEngine.Step(60);
        Assert.True(ring.activeSelf);
        StandInEngine.Step(70);
        Assert.False(ring.activeSelf);

        // With Reinit set, reactivating restarts the countdown. With no animation playing, the 0.5
        // s lifetime applies: still on at about 0.33 s, off by about 0.67 s.
        ring.SetActive(true);
        StandInEngine.Step(20);
        Assert.True(ring.activeSelf);
        StandInEngine.Step(20);
        Assert.False(ring.activeSelf);

        GameObject glow = new GameObject("Glow");
        SpriteRenderer look = glow.AddComponent<SpriteRenderer>();
        CAutoDestruct hide = glow.AddComponent<CAutoDestruct>();
        hide.DestructType = CAutoDestruct.EDestructType.Hide;
        hide.LifeTime = 0.25f;
        StandInEngine.Step(20);
        Assert.False(look.enabled);
        // Hide disables the auto-destruct itself, as the Hide case of the theory above shows, so
        // it is enabled again before Unhide.
        hide.enabled = true;
        // Unhide makes the sprite visible again and restarts the 0.25 s lifetime: still shown at
        // about 0.17 s, hidden by about 0.33 s.
        hide.Unhide();
        Assert.True(look.enabled);
        StandInEngine.Step(10);
        Assert.True(look.enabled);
        StandInEngine.Step(10);
        Assert.False(look.enabled);
    }

    [Fact]
    public void AnAutoDestructMadeToGoWhenInvisibleGoesOnceNoneOfItsRenderersIsSeen()
    {
        GameObject leaves = new GameObject("Leaves");
        leaves.SetActive(false);
        leaves.AddComponent<SpriteRenderer>();
        GameObject leaf = new GameObject("Leaf");
        leaf.transform.SetParent(leaves.transform, false);
        leaf.AddComponent<SpriteRenderer>();
        CAutoDestruct destruct = leaves.AddComponent<CAutoDestruct>();
        destruct.LifeTime = 100f;
        destruct.DestructIfInvisble = true;
        leaves.SetActive(true);
        // Activation adds a CVisible to the child renderer, so the child's visibility is tracked
        // along with the root's.
        Assert.NotNull(leaf.GetComponent<CVisible>());
        leaves.SendMessage("OnBecameVisible");
        leaf.SendMessage("OnBecameVisible");
        StandInEngine.Step();

        // While the root is still seen the object stays, despite its 100 s lifetime. Once the root
        // also becomes invisible, it is destroyed on the next frame.
        leaf.SendMessage("OnBecameInvisible");
        StandInEngine.Step();
        Assert.True(leaves);
        leaves.SendMessage("OnBecameInvisible");
        StandInEngine.Step();
        Assert.False(leaves);
    }

    [Fact]
    public void ATk2dAutoDestructWaitsForItsSpriteAnimationAfterItsParticleLifetime()
    {
        GameObject hit = new GameObject("Hit");
        hit.SetActive(false);
        Particles(hit, 0.5f, 0.25f);
        tk2dAnimatedSprite sprite = hit.AddComponent<tk2dAnimatedSprite>();
        sprite.Playing = true;
        CAutoDestructTK2D destruct = hit.AddComponent<CAutoDestructTK2D>();
        destruct.spriteAnimations = new[] { sprite };
        hit.SetActive(true);
        // 0.75 is the particle duration of 0.5 plus the start lifetime of 0.25.
        Assert.Equal(0.75f, destruct.LifeTime);
        // At 1 s, past that lifetime, the object remains because the sprite is still playing. It
        // is destroyed on the frame after playing stops.
        StandInEngine.Step(60);
        Assert.True(hit);
        sprite.Playing = false;
        StandInEngine.Step();
        Assert.False(hit);
    }

    [Fact]
    public void AnObjectWithDontDestroyOnLoadOutlivesASingleSceneLoad()
    {
        GameObject keeper = new GameObject("Keeper", typeof(CDontDestroyOnLoad));
        GameObject child = new GameObject("Child");
        child.transform.SetParent(keeper.transform, false);
        GameObject local = new GameObject("Local");
        // After the load, the keeper and its child remain and have moved to the DontDestroyOnLoad
        // scene. The plain object from the old scene is gone.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Next");
        StandInEngine.Step();
        Assert.True(keeper && child);
        Assert.False(local);
        Assert.Equal("DontDestroyOnLoad", child.scene.name);
    }

    // ---- Utilities ----

    [Fact]
    public void ACachedValueIsBuiltOnceOnFirstReadAndARefCountedSpriteSignsOffAtItsLastReference()
    {
        int built = 0;
        var size = new CCachedValue<int>(() => ++built * 100);
        // ToString reports "null" before the first read and does not build the value, so built
        // stays 0.
        Assert.Equal("null", size.ToString());
        Assert.Equal(0, built);
        // The implicit conversion builds the value once. Later reads return the cached 100 without
        // calling the function again.
        int first = size;
        Assert.Equal(100, first);
        Assert.Equal(100, size.GetValue());
        Assert.Equal("100", size.ToString());
        Assert.Equal(1, built);
        // Assigning a new function causes a rebuild on the next read. The counter is now 2, giving
        // 200.
        size.CreateValueFunc = () => ++built * 100;
        Assert.Equal(200, (int)size);

        var sprite = new CRefCountedSprite(new Sprite());
        // The first DecRefCount after the increment returns false. The next returns true, and so
        // does a further call after that.
        sprite.IncRefCount();
        Assert.False(sprite.DecRefCount());
        Assert.True(sprite.DecRefCount());
        Assert.True(sprite.DecRefCount());
        Assert.Equal(4096, CDralaviaHelper.GetMaxSupportedTextureSize());
    }

    [Fact]
    public void NumbersParseWithAPointWhateverTheDevicesCulture()
    {
        System.Globalization.CultureInfo before = System.Globalization.CultureInfo.CurrentCulture;
        // German formatting uses a comma as the decimal separator, so the parser's invariant
        // behaviour shows. The finally block restores the culture for later tests.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            float f;
            int i;
            // Surrounding spaces and an exponent are accepted, so " -1.5e2 " parses to -150.
            Assert.True(CNumberParser.TryParseFloat(" -1.5e2 ", out f));
            Assert.Equal(-150f, f);
            Assert.False(CNumberParser.TryParseFloat("1,5", out f));
            Assert.True(CNumberParser.TryParseInt("+42", out i));
            Assert.Equal(42, i);
            // A point is rejected for integers, both as a thousands separator in "1.000" and as a
            // decimal point in "4.5".
            Assert.False(CNumberParser.TryParseInt("1.000", out i));
            Assert.False(CNumberParser.TryParseInt("4.5", out i));
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = before;
        }
    }

    /// <summary>A caller's listener: notes each event and runs an action on it.</summary>
    sealed class Listener : IDralaviaEventListener
    {
        public readonly List<string> Heard = new List<string>();
        public System.Action OnEvent;
        public void OnDralaviaEvent(object aSource, int aEventId, object aEventData)
        {
            // A null event data prints as nothing, so a dispatch without data reads "2  from Shop"
            // with two spaces.
            Heard.Add(aEventId + " " + aEventData + " from " + aSource);
            if (OnEvent != null) OnEvent();
        }
    }

    [Fact]
    public void ListenersAddedOrRemovedDuringADispatchTakeEffectAfterIt()
    {
        var dispatcher = new CDralaviaEventDispatcher("Shop");
        var first = new Listener();
        var late = new Listener();
        var leaving = new Listener();
        // During the first dispatch this listener adds late, removes leaving and clears its own
        // action, so those changes are made mid-dispatch.
        first.OnEvent = () => { dispatcher.AddDralaviaEventListener(late); dispatcher.RemoveDralaviaEventListener(leaving); first.OnEvent = null; };
        dispatcher.AddDralaviaEventListener(first);
        dispatcher.AddDralaviaEventListener(leaving);

        dispatcher.DispatchDralaviaEvent(1, "coin");
        // The changes wait until the dispatch ends. leaving still hears event 1, and late does
        // not.
        Assert.Equal(new[] { "1 coin from Shop" }, leaving.Heard);
        Assert.Empty(late.Heard);
        dispatcher.DispatchDralaviaEvent(2);
        Assert.Equal(new[] { "1 coin from Shop", "2  from Shop" }, first.Heard);
        // By event 2 the pending changes are applied: late hears it and leaving no longer does.
        Assert.Equal(new[] { "2  from Shop" }, late.Heard);
        Assert.Single(leaving.Heard);

        dispatcher.RemoveAllDralaviaEventListeners();
        // After RemoveAllDralaviaEventListeners no listener hears event 3, and a dispatcher with
        // no listeners dispatches without error.
        new CDralaviaEventDispatcher().DispatchDralaviaEvent(3);
        dispatcher.DispatchDralaviaEvent(3);
        Assert.Equal(2, first.Heard.Count);

        var nesting = new Listener();
        var next = new Listener();
        // This listener dispatches event 5 from inside event 4's dispatch and adds late during it.
        nesting.OnEvent = () => { nesting.OnEvent = null; dispatcher.AddDralaviaEventListener(late); dispatcher.DispatchDralaviaEvent(5); };
        dispatcher.AddDralaviaEventListener(nesting);
        dispatcher.AddDralaviaEventListener(next);
        dispatcher.DispatchDralaviaEvent(4);
        // The nested event 5 reaches next before event 4 does. late, added while the outer
        // dispatch ran, hears neither; its only entry is still event 2.
        Assert.Equal(new[] { "5  from Shop", "4  from Shop" }, next.Heard);
        Assert.Single(late.Heard);
        dispatcher.DispatchDralaviaEvent(6);
        Assert.Equal("6  from Shop", late.Heard.Last());
    }

    [Fact]
    public void AButtonsSpecialStateSetsTheTriggerOfItsAnimator()
    {
        GameObject go = new GameObject("Buy");
        Animator animator = go.AddComponent<Animator>();
        UnityEngine.UI.Button buy = go.AddComponent<UnityEngine.UI.Button>();
        System.Func<string, string> after = show =>
        {
            // The four triggers are reset first, so afterwards only the trigger set by this call
            // reads true.
            foreach (string t in new[] { "Special", "Highlighted", "Normal", "Disabled" }) animator.ResetTrigger(t);
            // true sets the Special trigger. false sets Normal, or Disabled once the button is not
            // interactable.
            buy.SetButtonSpecialState(show == "special");
            return string.Join(",", new[] { "Special", "Highlighted", "Normal", "Disabled" }.Where(animator.GetBool));
        };
        Assert.Equal("Special", after("special"));
        Assert.Equal("Normal", after(""));
        buy.interactable = false;
        Assert.Equal("Disabled", after(""));
        // A non-interactable button reports Selected as false and STATE_NORMAL as its next state.
        Assert.False(buy.Selected());
        Assert.Equal(CStateObjects.EState.STATE_NORMAL, buy.NextState());
    }
}
