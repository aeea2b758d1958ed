using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Issue 12, jobs 6 to 12: the framework's input, quality, screens, cameras, meshes, effects and utilities.</summary>
public class FrameworkTests : GameTest
{
    static T Manager<T>(string name) where T : CDralaviaManagerBase, new()
    {
        return CDralaviaMasterManager.Instance.AddManager<T>(name);
    }

    /// <summary>An orthographic camera tagged MainCamera looking at the origin, 10 units tall.</summary>
    static Camera MainCamera()
    {
        Camera camera = CUnityUtils.CreateOrthoMainCamera("Main", 5f, -10f);
        return camera;
    }

    static string R(Vector2 v) { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F3} {1:F3}", v.x, v.y); }

    static void Hold(string button, int frames)
    {
        StandInEngine.PressButton(button);
        StandInEngine.Step(frames);
    }

    // ---- Job 6: pointer input ----

    [Fact]
    public void ClickFlagsFollowFire1ButAreHeldBackWhileTheGuiHasAButtonUnderThePointer()
    {
        CInputManager input = Manager<CInputManager>("InputManager");
        CGuiManager gui = Manager<CGuiManager>("GuiManager");
        var flags = new List<string>();
        System.Action note = () => flags.Add((input.InputClickDown ? "D" : "-") + (input.InputClick ? "C" : "-") + (input.InputClickUp ? "U" : "-"));

        Hold("Fire1", 1); note();
        StandInEngine.Step(); note();
        StandInEngine.ReleaseButton("Fire1");
        StandInEngine.Step(); note();
        StandInEngine.Step(); note();
        Assert.Equal(new[] { "DC-", "-C-", "--U", "---" }, flags);

        GameObject screen = CGuiCreator.CreateGuiScreen(null);
        GameObject button = new GameObject("Ok");
        button.transform.SetParent(screen.transform.Find("GuiNull"), false);
        button.AddComponent<CGuiButton>();
        StandInEngine.SetMousePosition(new Vector3(640f, 360f, 0f));
        StandInEngine.Step(2);
        Assert.True(gui.IsAnyButtonOver());
        Hold("Fire1", 1);
        Assert.False(input.InputClickDown || input.InputClick);
    }

    [Fact]
    public void TheWheelZoomButtonStepsZoomAndARightDragRotatesOnlyWhileEnabled()
    {
        MainCamera();
        CInputManager input = Manager<CInputManager>("InputManager");
        StandInEngine.SetMousePosition(new Vector3(960f, 360f, 0f));
        StandInEngine.ScrollMouse(0.1f);
        StandInEngine.Step();
        Assert.False(input.ActivatedZoom);

        input.EnableZoom = true;
        StandInEngine.ScrollMouse(0.1f);
        StandInEngine.Step();
        Assert.True(input.ActivatedZoom);
        Assert.Equal(10f, input.CurrentZoom, 3);
        Assert.Equal("4.444 0.000", R(input.ZoomPoint));
        StandInEngine.Step();
        Assert.False(input.ActivatedZoom);
        Assert.Equal(Vector2.zero, input.ZoomPoint);
        input.Zoom(false);
        StandInEngine.Step();
        Assert.Equal(-10f, input.CurrentZoom);

        input.EnableRotate = true;
        StandInEngine.PressKey(KeyCode.Mouse1);
        StandInEngine.Step();
        StandInEngine.SetMousePosition(new Vector3(1010f, 360f, 0f));
        StandInEngine.Step();
        Assert.True(input.ActivatedRotate);
        Assert.Equal(500f, input.CurrentRotate, 3);
        StandInEngine.ReleaseKey(KeyCode.Mouse1);
        StandInEngine.Step();
        Assert.False(input.ActivatedRotate);
        input.StepRotate(true);
        StandInEngine.Step();
        Assert.Equal(10f, input.CurrentRotate);
        input.EnableRotate = false;
        Assert.False(input.ActivatedRotate);
    }

    [Fact]
    public void ADragScrollsInScreenUnitsFromItsScrollAreaAndAnExclusiveScrollHoldsBackClicks()
    {
        CInputManager input = Manager<CInputManager>("InputManager");
        input.EnableScrolling = true;
        input.ExclusiveClickOrScrolling = true;
        StandInEngine.SetMousePosition(new Vector3(640f, 360f, 0f));
        Hold("Fire1", 1);
        Assert.True(input.ActivatedScrolling);
        Assert.False(input.InputClickDown);
        StandInEngine.SetMousePosition(new Vector3(704f, 396f, 0f));
        StandInEngine.Step();
        Assert.Equal("0.050 0.050", R(input.CurrentScrollDeltaPosition));
        StandInEngine.SetMousePosition(new Vector3(768f, 396f, 0f));
        StandInEngine.Step();
        Assert.Equal("0.050 0.000", R(input.CurrentScrollDeltaPosition));
        Assert.Equal("0.100 0.050", R(input.ScrollDeltaPosition));
        input.ForceClick = true;
        StandInEngine.Step();
        Assert.True(input.InputClick);
        input.ForceClick = false;
        StandInEngine.ReleaseButton("Fire1");
        StandInEngine.Step();
        Assert.False(input.ActivatedScrolling);
        Assert.Equal(Vector2.zero, input.CurrentScrollDeltaPosition);
        Assert.Equal("0.100 0.050", R(input.ScrollDeltaPosition));

        // With a scroll area, only a press on it scrolls; the area shows while asked to.
        GameObject screen = CGuiCreator.CreateGuiScreen(null);
        CGuiElement area = new GameObject("ScrollArea").AddComponent<CGuiElement>();
        area.transform.SetParent(screen.transform.Find("GuiNull"), false);
        area.transform.localPosition = new Vector3(300f, 0f, 0f);
        input.ScrollGuiElement = area;
        Hold("Fire1", 1);
        Assert.False(input.ActivatedScrolling);
        StandInEngine.ReleaseButton("Fire1");
        StandInEngine.SetMousePosition(screen.GetComponent<Camera>().WorldToScreenPoint(area.transform.position));
        StandInEngine.Step();
        Hold("Fire1", 1);
        Assert.True(input.ActivatedScrolling);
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
        StandInEngine.TypeText("x\bed\r\n");
        StandInEngine.Step();
        Assert.Equal("Named", input.KeyboardText);
        input.ChangeTextFieldModification("");
        StandInEngine.TypeText("\b");
        StandInEngine.Step();
        Assert.Equal("", input.KeyboardText);
        input.StartTextFieldModification(new CTextFieldModificationParams { text = null });
        Assert.Equal("", input.KeyboardText);
        Assert.Contains("Text must not be null!", Log);
    }

    [Fact]
    public void AfterAClickDelayClicksAreInvalidForFourLateUpdates()
    {
        Manager<CInputManager>("InputManager");
        Assert.True(CInputManager.IsValidClick);
        CInputManager.EnableClickDelay();
        StandInEngine.Step(3);
        Assert.False(CInputManager.IsValidClick);
        StandInEngine.Step();
        Assert.True(CInputManager.IsValidClick);
    }

    [Fact]
    public void AnObjectCountsAsTappedOnTheFrameFire1GoesDownOverItOrOneOfItsChildColliders()
    {
        CCamera.MainCamera = MainCamera();
        CInputManager input = Manager<CInputManager>("InputManager");
        GameObject chest = new GameObject("Chest");
        chest.transform.position = new Vector3(2f, 1f, 0f);
        GameObject lid = new GameObject("Lid");
        lid.transform.SetParent(chest.transform, false);
        lid.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 1f);
        StandInEngine.SetMousePosition(CCamera.MainCamera.WorldToScreenPoint(new Vector3(2.9f, 1.4f, 0f)));

        Hold("Fire1", 1);
        Assert.True(input.CheckGameObjectClicked(chest));
        StandInEngine.Step();
        Assert.False(input.CheckGameObjectClicked(chest));
        StandInEngine.ReleaseButton("Fire1");
        StandInEngine.SetMousePosition(CCamera.MainCamera.WorldToScreenPoint(new Vector3(3.1f, 1.4f, 0f)));
        Hold("Fire1", 1);
        Assert.False(input.CheckGameObjectClicked(chest, CCamera.MainCamera));
    }

    // ---- Job 7: device quality ----

    /// <summary>A scene's SceneControl with one particle effect of emission 100 in each priority group.</summary>
    static CSceneControl SceneControl(string name)
    {
        GameObject control = new GameObject(name);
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
        return new[] { scene.LowPrioEffects, scene.NormalPrioEffects, scene.HighPrioEffects }
            .Select(g => g[0].activeSelf ? (float)System.Math.Round(g[0].GetComponent<ParticleSystem>().emissionRate, 2) : -1f).ToArray();
    }

    [Fact]
    public void TheFpsTestScalesTheEffectsOfTheSceneByPriorityAndANewSceneControlTakesTheScaling()
    {
        CSceneManager scenes = Manager<CSceneManager>("SceneManager");
        CSceneControl first = SceneControl("Forest");
        StandInEngine.Step();
        Assert.Same(first, scenes.SceneControl);

        // 22.5 frames a second is three quarters of the 30 of the reference.
        StandInEngine.SetFrameStep(1f / 22.5f);
        scenes.StartDeviceQualityTest();
        StandInEngine.Step(112);
        Assert.Equal(new[] { 100f, 100f, 100f }, Emission(first));
        StandInEngine.Step(2);
        Assert.Equal(0.75f, scenes.CustomPerformanceIndex, 3);
        Assert.Equal(new[] { 50f, 66.5f, 75f }, Emission(first));

        CSceneControl second = SceneControl("Cave");
        StandInEngine.Step();
        Assert.Same(second, scenes.SceneControl);
        Assert.Equal(new[] { 100f, 100f, 100f }, Emission(first));
        Assert.Equal(new[] { 50f, 66.5f, 75f }, Emission(second));

        // At or below the lowest index the low group is switched off and the others keep their floor.
        scenes.CustomPerformanceIndex = 0.4f;
        Assert.Equal(new[] { -1f, 33f, 50f }, Emission(second));
        scenes.CustomPerformanceIndex = 2f;
        Assert.Equal(0.75f, scenes.CustomPerformanceIndex, 3);
        Assert.Equal(new[] { 50f, 66.5f, 75f }, Emission(second));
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
        QualitySettings.SetQualityLevel(-1);
        Screen.SetResolution(width, height, true);
        scenes.AdjustTextureQuality();
        Assert.Equal(level, QualitySettings.GetQualityLevel());
        Assert.Contains("Quality Setting: " + shown, Log);
    }

    // ---- Job 8: screens, timers, dev overlay ----

    [Fact]
    public void TheScreenManagerRunsItsScreensThroughOneGuiLogicOnceAFrame()
    {
        CScreenManager screens = Manager<CScreenManager>("ScreenManager");
        GameObject screen = CGuiCreator.CreateGuiScreen(null);
        GameObject button = new GameObject("Ok");
        button.transform.SetParent(screen.transform.Find("GuiNull"), false);
        CGuiButton ok = button.AddComponent<CGuiButton>();
        ok.m_bUseStateScales = true;
        screens.AddScreen(screen.GetComponent<CGuiScreen>());
        CLogicGui logic = screen.GetComponent<CGuiScreen>().ParentLogic;
        Assert.Same(logic, screen.GetComponent<CGuiScreen>().GuiCallbackReceiver);

        StandInEngine.SetMousePosition(new Vector3(640f, 360f, 0f));
        StandInEngine.Step(2);
        Assert.Equal(CStateObjects.EState.STATE_OVER, ok.State);
        // The scale eases toward 1.1 in a tenth of a second, one step a frame.
        StandInEngine.Step(3);
        Assert.InRange(button.transform.localScale.x, 1.03f, 1.07f);

        GameObject second = CGuiCreator.CreateGuiScreen(null);
        screens.AddScreen(second.GetComponent<CGuiScreen>());
        Assert.Same(logic, second.GetComponent<CGuiScreen>().ParentLogic);
        Assert.Equal(2, logic.GuiScreens.Count);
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
        timers.AddWaitForUpdates("three", 3, t => fired.Add(t.m_Identifier + "@" + Time.frameCount));
        timers.AddWaitForUpdates("again", 2, t => { fired.Add(t.m_Identifier + "@" + Time.frameCount); if (++repeats < 3) t.RepeatAfterUpdates(2); });
        timers.AddTimer("past", new System.DateTime(2000, 1, 1), t => fired.Add(t.m_Identifier + "@" + Time.frameCount));
        CTimerManager.STimer later = timers.AddTimer("later", 3600f, t => fired.Add(t.m_Identifier));
        CTimerManager.STimer hourly = timers.AddTimer("hourly", System.TimeSpan.FromSeconds(-1), t => { fired.Add(t.m_Identifier); t.RepeatAfterSeconds(3600f); });
        StandInEngine.Step(8);
        Assert.Equal(new[] { "past@1", "hourly", "again@2", "three@3", "again@4", "again@6" }, fired);

        later.SetCompleted();
        StandInEngine.Step();
        Assert.Equal("later", fired.Last());
        Assert.True(timers.RemoveTimer(hourly));
        Assert.False(timers.RemoveTimer(later));
        timers.AddWaitForUpdates("cleared", 1, t => fired.Add(t.m_Identifier));
        timers.Clear();
        StandInEngine.Step(2);
        Assert.Equal(7, fired.Count);
    }

    [Fact]
    public void TheDevOverlayShowsTheAverageFpsWithItsInfoInTheFontOfItsNameOnTheTopScreensLayer()
    {
        GameObject font = new GameObject("RionSans_24");
        font.AddComponent<tk2dFontData>().material = new Material(Shader.Find("tk2d/BlendVertexColor"));
        GameObject screen = CGuiCreator.CreateGuiScreen(null);
        screen.layer = 9;
        CDevManager dev = Manager<CDevManager>("DevManager");
        dev.EnableFpsText = true;
        dev.InfoText = "build 7";
        StandInEngine.Step(60);

        CGuiTextBox fps = GameObject.Find("FpsText").GetComponent<CGuiTextBox>();
        Assert.Equal("60.0 build 7", fps.Text);
        Assert.Same(font.GetComponent<tk2dFontData>(), fps.m_TextMesh.font);
        Assert.Equal(TextAnchor.UpperRight, fps.m_TextMesh.anchor);
        Assert.Equal(9, fps.gameObject.layer);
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
        StandInEngine.SetFrameStep(1f / 15f);
        Hold("Fire1", 2);
        StandInEngine.ReleaseButton("Fire1");
        StandInEngine.Step(80);
        Assert.Equal(0.5f, scenes.CustomPerformanceIndex, 3);
    }
}
