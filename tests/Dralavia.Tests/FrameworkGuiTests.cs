/*
 * Drives the GUI framework the way a caller does and checks the resulting positions, states,
 * events and materials. Screens come from CGuiCreator, elements and buttons are placed under the
 * screen's root, and pointer and button input is fed frame by frame through StandInEngine. GuiRoot
 * gives the root of a fresh screen whose camera is registered with the camera combiner, and most
 * tests build on it. Element and Button add components at local positions, and PointAt turns a
 * world point into a mouse position through the GUI camera. Later sections cover the paged
 * drag-and-drop list, the uGUI fade, clipping and raycast helpers, and CLogicUGui logics that get
 * pointer events on canvases of scenes declared with Holds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The framework's GUI as a caller of the library starts it.</summary>
public class FrameworkGuiTests : GameTest
{
    /// <summary>The GUI manager as CDralaviaGameInit adds it.</summary>
    static CGuiManager GuiManager()
    {
        CGuiManager.PreventGuiScalingOnResolutionChange = true;
        CGuiManager gui = CDralaviaMasterManager.Instance.AddManager<CGuiManager>("GuiManager");
        // Frames until the GUI repeats its fit after a resolution change. The first test sees the
        // second OnResolutionChanged about 30 frames after the first.
        gui.RecalcDelayFrames = 30;
        return gui;
    }

    /// <summary>A GUI screen from CGuiCreator, its camera rendered by the camera combiner, and its root element.</summary>
    static CGuiElement GuiRoot()
    {
        GameObject screen = CGuiCreator.CreateGuiScreen(null);
        // Registered so the camera combiner renders the GUI camera, as the game does.
        CameraCombinerHandler.RegisterCamera(screen.GetComponent<Camera>());
        // GuiNull sits at local (0, 0, 10), which is why world points in these tests use z = 10.
        return screen.transform.Find("GuiNull").GetComponent<CGuiElement>();
    }

    /// <summary>An element of that kind under the parent, at a local position, as a scene holds one.</summary>
    static T Element<T>(Component parent, string name, Vector3 local, Vector2 size) where T : CGuiElement
    {
        GameObject go = new GameObject(name);
        // worldPositionStays false keeps the local transform, so positions are measured from the
        // parent.
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = local;
        T element = go.AddComponent<T>();
        // Hit tests take the element's rectangle from this width and height.
        element.m_vSize = size;
        return element;
    }

    // ---- Fit to screen ----

    [Fact]
    public void AfterAScreenSizeChangeTheGuiKeepsEdgeDistancesTellsListenersAndDoesItAgainLater()
    {
        CGuiManager gui = GuiManager();
        CGuiElement root = GuiRoot();
        CGuiElement corner = Element<CGuiElement>(root, "TopRight", new Vector3(600f, 300f, 0f), new Vector2(40f, 40f));
        corner.gameObject.AddComponent<CGuiPositionAdjComponent>();
        CGuiElement centre = Element<CGuiElement>(root, "Centre", new Vector3(0f, 0f, 0f), new Vector2(40f, 40f));
        centre.gameObject.AddComponent<CGuiPositionAdjComponent>();
        int changes = 0;
        gui.OnResolutionChanged += () => changes++;
        // Three frames let the GUI fit itself once. At the first screen size the corner keeps its
        // local place, with z = 10 from the root.
        StandInEngine.Step(3);
        Assert.Equal(new Vector3(600f, 300f, 10f), corner.transform.position);

        // From the 1280x720 screen the other tests assume, to 2560x1080.
        Screen.SetResolution(2560, 1080, true);
        StandInEngine.Step(2);
        // 2560x1080 is 1.5 times the first height: the virtual half size is 1280x540, and 40 units stay to each edge.
        Assert.Equal(1240f, corner.transform.position.x, 3);
        Assert.Equal(480f, corner.transform.position.y, 3);
        // Only x and y are compared. An element at the centre has no edge distance to keep, so it
        // stays at the origin.
        Assert.Equal(Vector3.zero, (Vector3)(Vector2)centre.transform.position);
        Assert.Equal(1, changes);

        // No second notice within 29 more frames; the repeat pass comes on the next frame and
        // leaves the corner where the first pass put it.
        StandInEngine.Step(29);
        Assert.Equal(1, changes);
        StandInEngine.Step(1);
        Assert.Equal(2, changes);
        Assert.Equal(1240f, corner.transform.position.x, 3);

        // On a screen narrower than 16:9 an element just right of the centre keeps its edge distance left of it, and comes back.
        CGuiElement nearCentre = Element<CGuiElement>(root, "NearCentre", new Vector3(100f, 0f, 0f), new Vector2(40f, 40f));
        nearCentre.gameObject.AddComponent<CGuiPositionAdjComponent>();
        StandInEngine.Step();
        float wide = nearCentre.transform.position.x;
        // 960x720 keeps the 720 height, so the half width is 480. The element was 640 - 100 = 540
        // from the right edge, and 480 - 540 = -60.
        Screen.SetResolution(960, 720, true);
        StandInEngine.Step(2);
        Assert.Equal(-60f, nearCentre.transform.position.x, 3);
        Screen.SetResolution(2560, 1080, true);
        StandInEngine.Step(2);
        Assert.Equal(wide, nearCentre.transform.position.x, 3);
    }

    // ---- Element tree and buttons ----

    /// <summary>Gets the GUI events that bubble up to the object it is set on.</summary>
    sealed class Receiver : IGuiCallbackReceiver
    {
        public readonly List<string> Events = new List<string>();
        /// <summary>
        /// Button events are stored as identifier and state, for example "Ok STATE_PRESSED"; uGUI
        /// events are dropped.
        /// </summary>
        public void OnGuiEvent(string _EventName, bool _bEventStart) { Events.Add(_EventName); }
        public void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier) { Events.Add(_EventIdentifier + " " + _eState); }
        public void OnUGuiEvent(EventTriggerType _EventType, Selectable _Selectable) { }
    }

    /// <summary>The pointer on the screen pixel that the GUI camera shows at that world point.</summary>
    static void PointAt(CGuiElement element, Vector3 world)
    {
        // The GUI camera maps the world point to the screen pixel used as the mouse position.
        StandInEngine.SetMousePosition(element.GetCamera().WorldToScreenPoint(world));
    }

    /// <summary>A button with a child element with a renderer for each state, as a prefab holds it.</summary>
    static CGuiButton Button(Component parent, string name, Vector3 local)
    {
        // 100x40 and centred, so a button at (100, 50) covers x 50..150 and y 30..70.
        CGuiButton button = Element<CGuiButton>(parent, name, local, new Vector2(100f, 40f));
        // The identifier is the name, so events read as "Ok STATE_OVER".
        button.EventIdentifier = name;
        foreach (CStateObjects.EState state in new[] { CStateObjects.EState.STATE_NORMAL, CStateObjects.EState.STATE_OVER, CStateObjects.EState.STATE_PRESSED })
        {
            // Each state's look is a zero-size child whose renderer's enabled flag is what Shown
            // reads.
            CGuiElement look = Element<CGuiElement>(button, state.ToString(), Vector3.zero, Vector2.zero);
            look.gameObject.AddComponent<SpriteRenderer>();
            button.m_StateObjects[state] = look.gameObject;
        }
        return button;
    }

    static bool Shown(CGuiButton button, CStateObjects.EState state)
    {
        return button.m_StateObjects[state].GetComponent<Renderer>().enabled;
    }

    [Fact]
    public void AButtonUnderThePointerGoesOverPressedAndOverWithItsSoundLookAndEventsToTheReceiver()
    {
        // Added so IsPlaying can report the press sound.
        CAudioManager audio = CDralaviaMasterManager.Instance.AddManager<CAudioManager>("AudioManager");
        CGuiElement root = GuiRoot();
        var receiver = new Receiver();
        root.GetScreen().GuiCallbackReceiver = receiver;
        CGuiButton ok = Button(root, "Ok", new Vector3(100f, 50f, 0f));
        ok.SfxPress = "sfx_ui_checkpoint_00";
        // With state scales on, the test expects the settled pressed button at scale (1.15, 1.15,
        // 1).
        ok.m_bUseStateScales = true;

        // (140, 60) lies inside the button's x 50..150, y 30..70.
        PointAt(root, new Vector3(140f, 60f, 10f));
        StandInEngine.Step(2);
        Assert.Equal(CStateObjects.EState.STATE_OVER, ok.State);
        Assert.True(Shown(ok, CStateObjects.EState.STATE_OVER) && !Shown(ok, CStateObjects.EState.STATE_NORMAL));
        StandInEngine.PressButton("Fire1");
        StandInEngine.Step();
        Assert.Equal(CStateObjects.EState.STATE_PRESSED, ok.State);
        Assert.True(audio.IsPlaying("sfx_ui_checkpoint_00"));
        // Seven frames let looks and scale settle; the over look is then hidden and the pressed
        // one shown.
        StandInEngine.Step(7);
        Assert.True(Shown(ok, CStateObjects.EState.STATE_PRESSED) && !Shown(ok, CStateObjects.EState.STATE_OVER));
        Assert.Equal(new Vector3(1.15f, 1.15f, 1f), ok.transform.localScale);
        StandInEngine.ReleaseButton("Fire1");
        StandInEngine.Step();

        // The first over came while the button was still locked from its showing up.
        Assert.Equal(new[] { "Ok STATE_PRESSED", "Ok STATE_OVER" }, receiver.Events);
        // x -300 is far left of the button, so it falls back to normal and reports it.
        PointAt(root, new Vector3(-300f, 60f, 10f));
        StandInEngine.Step(2);
        Assert.Equal(CStateObjects.EState.STATE_NORMAL, ok.State);
        Assert.Equal("Ok STATE_NORMAL", receiver.Events.Last());
    }

    /// <summary>A caller's filter: it keeps the named button from changing state.</summary>
    sealed class Refuse : IGuiButtonFilter
    {
        readonly string m_Name;
        public Refuse(string name) { m_Name = name; }
        /// <summary>
        /// False only for the named button, so every state change of that one is refused.
        /// </summary>
        public bool ButtonAllowed(CGuiButton _Button, CStateObjects.EState _TargetState) { return _Button.name != m_Name; }
    }

    [Fact]
    public void OfOverlappingButtonsTheOneOfHigherPriorityTakesThePressUnlessAFilterRefusesIt()
    {
        CGuiManager gui = GuiManager();
        CGuiElement root = GuiRoot();
        // Low spans x -50..50 and High x -30..70, so the pointer at x 10 is over both.
        CGuiButton low = Button(root, "Low", new Vector3(0f, 0f, 0f));
        CGuiButton high = Button(root, "High", new Vector3(20f, 0f, 0f));
        // Higher priority wins the press; the other button still shows over, so both IsAnyButton
        // checks hold.
        high.Priority = 1f;
        PointAt(root, new Vector3(10f, 0f, 10f));
        StandInEngine.Step(2);
        StandInEngine.PressButton("Fire1");
        StandInEngine.Step();
        Assert.Equal(CStateObjects.EState.STATE_PRESSED, high.State);
        Assert.Equal(CStateObjects.EState.STATE_OVER, low.State);
        Assert.True(gui.IsAnyButtonPressed() && gui.IsAnyButtonOver());

        StandInEngine.ReleaseButton("Fire1");
        StandInEngine.Step();
        var refuse = new Refuse("High");
        // With High refused, the press goes to Low and High stays over.
        CGuiButton.AddButtonFilter(refuse, 1);
        StandInEngine.PressButton("Fire1");
        StandInEngine.Step();
        Assert.Equal(CStateObjects.EState.STATE_OVER, high.State);
        Assert.Equal(CStateObjects.EState.STATE_PRESSED, low.State);
        // Removal reports true once, then false because the filter is gone.
        Assert.True(CGuiButton.RemoveButtonFilter(refuse));
        Assert.False(CGuiButton.RemoveButtonFilter(refuse));
    }

    /// <summary>A caller's group callback, set on the buttons.</summary>
    sealed class Selections : CGuiButtonGroupCallback
    {
        public readonly List<string> Calls = new List<string>();
        public override void OnSelection(CGuiButton _Button, bool _bSelected) { Calls.Add(_Button.name + " " + _bSelected); }
    }

    static void Click(CGuiElement root, Vector3 world)
    {
        // Two frames to hover, one with Fire1 down, one after release: a full click as the buttons
        // and list arrows below expect it.
        PointAt(root, world);
        StandInEngine.Step(2);
        StandInEngine.PressButton("Fire1");
        StandInEngine.Step();
        StandInEngine.ReleaseButton("Fire1");
        StandInEngine.Step();
    }

    [Fact]
    public void AGroupKeepsOneOfItsButtonsSelectedAndACheckButtonTogglesWithEachPress()
    {
        CGuiElement root = GuiRoot();
        CGuiButtonGroup group = Element<CGuiButtonGroup>(root, "Group", Vector3.zero, Vector2.zero);
        var selections = new Selections();
        CGuiButton left = Button(group, "Left", new Vector3(-100f, 0f, 0f));
        CGuiButton right = Button(group, "Right", new Vector3(100f, 0f, 0f));
        // Both buttons belong to the group they are placed under, and report selection changes to
        // one callback.
        foreach (CGuiButton b in new[] { left, right }) { b.IsGroupButton = true; b.GroupCallback = selections; }
        CGuiButton check = Button(root, "Check", new Vector3(0f, 200f, 0f));
        check.CheckButton = true;
        check.SelectedObject = Element<CGuiElement>(check, "Tick", Vector3.zero, Vector2.zero).gameObject;
        check.SelectedObject.AddComponent<SpriteRenderer>();
        // One frame lets the group gather its buttons, in child order.
        StandInEngine.Step();
        Assert.Equal(new[] { left, right }, group.Buttons);

        Click(root, new Vector3(-100f, 0f, 10f));
        Click(root, new Vector3(100f, 0f, 10f));
        // Selecting Right first deselects Left, so the callback hears "Left False" before "Right
        // True".
        Assert.Equal(new[] { "Left True", "Left False", "Right True" }, selections.Calls);
        Assert.Same(right, group.GetSelected());
        Assert.False(left.Selected);

        Click(root, new Vector3(0f, 200f, 10f));
        Assert.True(check.Selected);
        Assert.True(check.SelectedObject.GetComponent<Renderer>().enabled);
        // The second click turns the check button off; one more frame passes before its tick
        // renderer is checked.
        Click(root, new Vector3(0f, 200f, 10f));
        StandInEngine.Step();
        Assert.False(check.Selected);
        Assert.False(check.SelectedObject.GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void RenderAndEnableFlagsPassDownTheTreeAndAHiddenOrDisabledButtonIgnoresThePointer()
    {
        CGuiElement root = GuiRoot();
        CGuiElement panel = Element<CGuiElement>(root, "Panel", Vector3.zero, new Vector2(400f, 400f));
        CGuiElement picture = Element<CGuiElement>(panel, "Picture", Vector3.zero, Vector2.zero);
        picture.gameObject.AddComponent<SpriteRenderer>();
        CGuiButton ok = Button(panel, "Ok", Vector3.zero);
        // The pointer rests on the button at the panel's centre throughout.
        PointAt(root, new Vector3(0f, 0f, 10f));

        // Hiding the panel clears the child picture's flag and renderer, and the hidden button
        // ignores the pointer.
        panel.RenderActive = false;
        StandInEngine.Step(2);
        Assert.False(picture.RenderActive || picture.GetComponent<Renderer>().enabled);
        Assert.Equal(CStateObjects.EState.STATE_NORMAL, ok.State);
        panel.RenderActive = true;
        // A disabled panel still draws, but its button is disabled and stays normal under the
        // pointer; enabling it again gives over.
        panel.Enabled = false;
        StandInEngine.Step(2);
        Assert.True(picture.GetComponent<Renderer>().enabled);
        Assert.False(ok.Enabled);
        Assert.Equal(CStateObjects.EState.STATE_NORMAL, ok.State);
        panel.Enabled = true;
        StandInEngine.Step(2);
        Assert.Equal(CStateObjects.EState.STATE_OVER, ok.State);

        // An inactive element leaves its parent's list and comes back when active again.
        picture.gameObject.SetActive(false);
        Assert.Null(picture.GetParent());
        picture.gameObject.SetActive(true);
        Assert.Same(panel, picture.GetParent());
    }

    [Fact]
    public void HitTestsTakeTheAlignedRectangleThroughTheScreenCameraAndChildrenCount()
    {
        CGuiElement root = GuiRoot();
        CGuiElement label = Element<CGuiElement>(root, "Label", new Vector3(100f, 100f, 0f), new Vector2(100f, 40f));
        // Left and Top alignment put the position at the rectangle's top-left corner, so Label
        // spans x 100..200 and y 60..100.
        label.AlignH = CGuiElement.EAlignH.Left;
        label.AlignV = CGuiElement.EAlignV.Top;
        // Badge is centred at world (50, 100), covering x 40..60 and y 90..110, outside Label.
        CGuiElement badge = Element<CGuiElement>(label, "Badge", new Vector3(-50f, 0f, 0f), new Vector2(20f, 20f));
        Camera camera = root.GetCamera();
        System.Func<float, float, Vector3> at = (x, y) => camera.WorldToScreenPoint(new Vector3(x, y, 10f));

        Assert.Same(root.GetScreen().GuiCamera, camera);
        // (190, 70) is inside; x 90 is left of it and y 110 above it.
        Assert.True(label.HitTest(at(190f, 70f)));
        Assert.False(label.HitTest(at(90f, 70f)));
        Assert.False(label.HitTest(at(150f, 110f)));
        Assert.False(label.HitTest(at(45f, 100f)));
        // (45, 100) misses Label but hits its Badge, so the test that includes children succeeds.
        Assert.True(label.HitTestSelfAndChilds(at(45f, 100f)));
        // An element under no GUI screen reports no hit.
        Assert.False(Element<CGuiElement>(new GameObject("Loose").transform, "Off", Vector3.zero, Vector2.one).HitTest(at(0f, 0f)));
    }

    [Fact]
    public void ABackButtonSendsItsEventWhenTheBackKeyIsReleased()
    {
        // The input manager supplies the back key.
        CDralaviaMasterManager.Instance.AddManager<CInputManager>("InputManager");
        CGuiElement root = GuiRoot();
        var receiver = new Receiver();
        root.GetScreen().GuiCallbackReceiver = receiver;
        CGuiBackButton back = Element<CGuiBackButton>(root, "Back", new Vector3(500f, 300f, 0f), new Vector2(50f, 50f));
        back.EventIdentifier = "Back";
        StandInEngine.Step(2);
        Assert.Empty(receiver.Events);

        // Releasing Escape gives the same event a released click gives: the identifier with
        // STATE_OVER.
        StandInEngine.TapKey(KeyCode.Escape);
        Assert.Equal(new[] { "Back STATE_OVER" }, receiver.Events);
    }

    [Fact]
    public void AnImageTakesItsSizeFromItsSpriteAndScalingKeepsItsProportions()
    {
        CGuiElement root = GuiRoot();
        var atlas = new GameObject("Atlas").AddComponent<tk2dSpriteCollectionData>();
        // One sprite whose corners span x -50..50 and y -25..25, so its natural size is 100x50.
        atlas.spriteDefinitions = new[] { new tk2dSpriteDefinition { positions = new[] { new Vector3(-50f, -25f, 0f), new Vector3(50f, -25f, 0f), new Vector3(50f, 25f, 0f), new Vector3(-50f, 25f, 0f) } } };
        CGuiImage image = CGuiCreator.CreateGuiImage(root.gameObject).GetComponent<CGuiImage>();
        CGuiImage sliced = CGuiCreator.CreateGuiImageSliced(root.gameObject).GetComponent<CGuiImage>();
        // One frame lets the created image set up its sprite before the atlas is given to it.
        StandInEngine.Step();
        image.Sprite.collection = atlas;

        image.RecalculateSize();
        Assert.Equal(new Vector2(100f, 50f), image.Size);
        // Width 200 doubles every axis and keeps the 2:1 proportion: 200x100.
        image.ScaleToHSize(200f);
        Assert.Equal(new Vector3(2f, 2f, 2f), image.Sprite.scale);
        Assert.Equal(new Vector2(200f, 100f), image.Size);
        // Height 50 brings the scale back to 1: 100x50.
        image.ScaleToVSize(50f);
        Assert.Equal(new Vector2(100f, 50f), image.Size);
        // Setting both sizes gives up the proportion: x scale 0.5, y scale 1.
        image.ScaleToSize(50f, 50f);
        Assert.Equal(new Vector2(50f, 50f), image.Size);
        Assert.Equal(new Vector3(0.5f, 1f, 1f), image.Sprite.scale);
        image.AlignH = CGuiElement.EAlignH.Left;
        Assert.Equal(new Vector3(50f, 0f, 0f), image.Sprite.AnchorOffset);

        // A sliced image takes its size from the sliced sprite's dimensions, not from the atlas.
        sliced.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(30f, 60f);
        sliced.RecalculateSize();
        Assert.Equal(new Vector2(30f, 60f), sliced.Size);
    }

    [Fact]
    public void TheCreatorBuildsAGuiScreenCameraAndNamedElementsUnderTheirParent()
    {
        GameObject screen = CGuiCreator.CreateGuiScreen(null);
        Camera camera = screen.GetComponent<Camera>();
        Assert.True(camera.orthographic);
        // An orthographic size of 384 shows 768 world units of height, the 768 target height, so
        // one unit is one pixel at that height.
        Assert.Equal(384f, camera.orthographicSize);
        Assert.Equal(20f, camera.depth);
        Assert.Equal(768f, screen.GetComponent<tk2dPixelPerfectHelper>().targetResolutionHeight);
        CGuiElement root = screen.transform.Find("GuiNull").GetComponent<CGuiElement>();
        Assert.Equal(Vector2.zero, root.Size);
        Assert.Equal(new Vector3(0f, 0f, 10f), root.transform.localPosition);
        Assert.Same(screen.GetComponent<CGuiScreen>(), root.GetScreen());

        GameObject parent = root.gameObject;
        CGuiCreator.CreateGuiElement(parent);
        CGuiCreator.CreateGuiButton(parent);
        CGuiCreator.CreateGuiProductButton(parent);
        CGuiCreator.CreateGuiBackButton(parent);
        CGuiCreator.CreateGuiButtonGroup(parent);
        CGuiCreator.CreateGuiScreenDarkener(parent);
        CGuiTextBox text = CGuiCreator.CreateGuiTextBox(parent).GetComponent<CGuiTextBox>();
        text.Text = "Hello";
        Assert.Equal("Hello", text.m_TextMesh.text);
        // Each child is named after its component type without the leading C, in creation order.
        Assert.Equal(new[] { "GuiElement CGuiElement", "GuiButton CGuiButton", "GuiProductButton CGuiProductButton", "GuiBackButton CGuiBackButton",
                             "GuiButtonGroup CGuiButtonGroup", "GuiScreenDarkener CGuiScreenDarkener", "GuiTextBox CGuiTextBox" },
            parent.transform.Cast<Transform>().Select(t => t.name + " " + t.GetComponent<CGuiElement>().GetType().Name));
        Assert.All(parent.transform.Cast<Transform>(), t => Assert.Same(root, t.GetComponent<CGuiElement>().GetParent()));
    }

    // ---- Paged drag-and-drop list ----

    /// <summary>The caller's list, closing the generic type as a component must be.</summary>
    sealed class ItemList : CFixedDragAndDropList<CGuiElement> { }

    /// <summary>
    /// The clipped list, closed the same way.
    /// </summary>
    sealed class ClippedItemList : CClippedList<CGuiElement> { }

    /// <summary>The caller's logic: a press released on an arrow goes to the list.</summary>
    sealed class ListPager : IGuiCallbackReceiver
    {
        public ItemList List;
        public void OnGuiEvent(string _EventName, bool _bEventStart) { }
        public void OnUGuiEvent(EventTriggerType _EventType, Selectable _Selectable) { }
        public void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
        {
            // Only the event sent on release is forwarded: its state is over while the button
            // still reads pressed. Hovering an arrow therefore does not turn pages.
            if (_eState == CStateObjects.EState.STATE_OVER && _Button.State == CStateObjects.EState.STATE_PRESSED) List.OnGuiButtonReleased(_Button, _EventIdentifier);
        }
    }

    /// <summary>A 200x200 list of 100x100 elements, two a row and four a page, under the GUI root.</summary>
    static L List<L>(CGuiElement root, int count) where L : CFixedDragAndDropList<CGuiElement>
    {
        // Two rows of two 100-unit items fill the 200x200 list, and the next page starts one list
        // width, 200, to the right; with swipe off, pages turn only by arrow or drag.
        L list = Element<L>(root, "List", Vector3.zero, new Vector2(200f, 200f));
        list.NumElementsHorizontal = 2;
        list.NumElementsPerPage = 4;
        list.SwipeEnabled = false;
        AddItems(list, count, "tk2d/BlendVertexColor");
        return list;
    }

    static void AddItems(CFixedDragAndDropList<CGuiElement> list, int count, string shader)
    {
        // Numbering starts at the current count, so items added later get new names.
        for (int i = list.Elements.Count; count-- > 0; i++)
        {
            CGuiElement item = new GameObject("Item" + i).AddComponent<CGuiElement>();
            item.m_vSize = new Vector2(100f, 100f);
            // Each item gets its own material with the given shader; the clipped list swaps
            // shaders by this name.
            item.gameObject.AddComponent<SpriteRenderer>().sharedMaterial = new Material(Shader.Find(shader));
            list.AppendElement(item, true);
        }
    }

    static string Layout(CFixedDragAndDropList<CGuiElement> list)
    {
        // Each element as its name, local x and y, and "-" when disabled.
        return string.Join(" ", list.Elements.Select(e => e.name + (Vector2)e.transform.localPosition + (e.Enabled ? "" : "-")));
    }

    [Fact]
    public void APagedListLaysItsElementsInRowsAndPagesAndTurnsPagesByItsArrowsWithPageDots()
    {
        CGuiElement root = GuiRoot();
        ItemList list = List<ItemList>(root, 6);
        list.ButtonArrowLeft = Button(root, "Left", new Vector3(-200f, 0f, 0f));
        list.ButtonArrowRight = Button(root, "Right", new Vector3(200f, 0f, 0f));
        // Arrow releases reach the list through this receiver.
        root.GetScreen().GuiCallbackReceiver = new ListPager { List = list };
        GameObject dot = new GameObject("Dot");
        dot.AddComponent<tk2dSprite>();
        dot.AddComponent<CGuiImage>();
        list.CurPagePrefab = dot;
        list.CurPageRoot = Element<CGuiElement>(root, "Dots", new Vector3(0f, -150f, 0f), Vector2.zero);
        // Dots are 20 apart and centred: with n pages, dot i sits at -n * 20 / 2 + i * 20. Two
        // pages give -20 and 0, three give -30, -10 and 10.
        list.CurPageOffset = 20f;
        var updated = new List<int>();
        list.ElementUpdated += (e, i) => updated.Add(i);
        StandInEngine.Step(2);

        // Page 0 holds Item0..3 at (±50, ±50). Page 1 starts 200 further right, so Item4 and Item5
        // sit at 150 and 250, disabled.
        Assert.Equal("Item0(-50.0, 50.0) Item1(50.0, 50.0) Item2(-50.0, -50.0) Item3(50.0, -50.0) Item4(150.0, 50.0)- Item5(250.0, 50.0)-", Layout(list));
        // ElementUpdated reports each index once, in order.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, updated);
        // On the first page only the right arrow shows, and the current page's dot is opaque while
        // the other has half alpha.
        Assert.False(list.ButtonArrowLeft.RenderActive);
        Assert.True(list.ButtonArrowRight.RenderActive);
        Transform dots = list.CurPageRoot.transform;
        Assert.Equal(new[] { "-20 1", "0 0.5" }, dots.Cast<Transform>().Select(d => d.localPosition.x + " " + d.GetComponent<tk2dSprite>().color.a));

        Click(root, new Vector3(200f, 0f, 10f));
        // The page index changes at once while the elements still slide: 30 frames in, Item5 lies
        // between its old 250 and its new 50.
        StandInEngine.Step(30);
        Assert.Equal(1, list.CurrentPage);
        Assert.InRange(list.Elements.Last().transform.localPosition.x, 51f, 249f);
        StandInEngine.Step(40);
        // After the slide, page 0's items sit 200 further left and are disabled.
        Assert.Equal("Item0(-250.0, 50.0)- Item1(-150.0, 50.0)- Item2(-250.0, -50.0)- Item3(-150.0, -50.0)- Item4(-50.0, 50.0) Item5(50.0, 50.0)", Layout(list));
        Assert.True(list.ButtonArrowLeft.RenderActive);
        Assert.False(list.ButtonArrowRight.RenderActive);
        Assert.Equal(new[] { 0.5f, 1f }, dots.Cast<Transform>().Select(d => d.GetComponent<tk2dSprite>().color.a));

        Click(root, new Vector3(-200f, 0f, 10f));
        Assert.Equal(0, list.CurrentPage);

        // Three more items make nine, so three pages. After a right-arrow click from page 0, the
        // middle dot is the opaque one.
        AddItems(list, 3, "tk2d/BlendVertexColor");
        StandInEngine.Step(70);
        Click(root, new Vector3(200f, 0f, 10f));
        StandInEngine.Step(70);
        Assert.Equal(new[] { "-30 0.5", "-10 1", "10 0.5" }, dots.Cast<Transform>().Select(d => d.localPosition.x + " " + d.GetComponent<tk2dSprite>().color.a));
    }

    [Fact]
    public void ADraggedElementDroppedOnAnotherTakesItsPlaceAndOneHeldOverAnArrowTurnsThePage()
    {
        CGuiElement root = GuiRoot();
        ItemList list = List<ItemList>(root, 6);
        list.ButtonArrowRight = Button(root, "Right", new Vector3(200f, 0f, 0f));
        // Holding a dragged element over an arrow for half a second turns the page.
        list.DragPageButtonTime = 0.5f;
        var events = new List<string>();
        list.AddElementStartDragging(e => events.Add("start " + e.name));
        list.AddElementStopDragging((e, on) => events.Add("stop " + e.name + " on " + (on == null ? "none" : on.name)));
        StandInEngine.Step(2);

        // (50, 50) is Item1; it is pressed there and dragged to (50, -50), over Item3.
        PointAt(root, new Vector3(50f, 50f, 10f));
        StandInEngine.PressButton("Fire1");
        StandInEngine.Step();
        PointAt(root, new Vector3(50f, -50f, 10f));
        StandInEngine.Step(2);
        Assert.Equal("Item3", list.CurrentHoveringElement.name);
        StandInEngine.ReleaseButton("Fire1");
        StandInEngine.Step(2);
        Assert.Equal(new[] { "start Item1", "stop Item1 on Item3" }, events);
        // Item1 is taken out and put at Item3's index in the shortened order 0, 2, 3, which gives
        // 0, 2, 1, 3.
        Assert.Equal("Item0(-50.0, 50.0) Item2(50.0, 50.0) Item1(-50.0, -50.0) Item3(50.0, -50.0) Item4(150.0, 50.0)- Item5(250.0, 50.0)-", Layout(list));

        PointAt(root, new Vector3(-50f, 50f, 10f));
        StandInEngine.PressButton("Fire1");
        StandInEngine.Step();
        // Item0 is dragged onto the right arrow at (200, 0) and held there.
        PointAt(root, new Vector3(200f, 0f, 10f));
        StandInEngine.Step(20);
        // 20 frames are too short for DragPageButtonTime, 40 are enough.
        Assert.Equal(0, list.CurrentPage);
        StandInEngine.Step(20);
        Assert.Equal(1, list.CurrentPage);
        StandInEngine.Step(70);
        StandInEngine.ReleaseButton("Fire1");
        StandInEngine.Step();
        // Dropping on no element keeps the turned page and reports none.
        Assert.Equal(1, list.CurrentPage);
        Assert.Equal("stop Item0 on none", events.Last());
    }

    [Fact]
    public void ASwipeScrollsTheListWithMomentumWithinItsRangeAndHoldsOffScrollingMeanwhile()
    {
        CInputManager input = CDralaviaMasterManager.Instance.AddManager<CInputManager>("InputManager");
        input.EnableScrolling = true;
        CGuiElement root = GuiRoot();
        ItemList list = List<ItemList>(root, 6);
        list.SwipeEnabled = true;
        list.DragDropEnabled = false;
        // The 600x200 swipe area is wider than the 200-wide list, reaching x -300..300.
        list.SwipeSizeEnabled = true;
        list.SwipeSize = new Vector2(600f, 200f);
        StandInEngine.Step(2);
        // With swiping on, no element is shown disabled.
        Assert.Equal("Item0(-50.0, 50.0) Item1(50.0, 50.0) Item2(-50.0, -50.0) Item3(50.0, -50.0) Item4(150.0, 50.0) Item5(250.0, 50.0)", Layout(list));

        // The centre of the 1280x720 screen, over the list.
        Vector3 at = new Vector3(640f, 360f, 0f);
        StandInEngine.SetMousePosition(at);
        StandInEngine.PressButton("Fire1");
        // Four frames moving the pointer 4 pixels left each give a list position of -16, one unit
        // per pixel here.
        for (int i = 0; i < 4; i++)
        {
            StandInEngine.Step();
            StandInEngine.SetMousePosition(at -= new Vector3(4f, 0f, 0f));
        }
        StandInEngine.Step();
        Assert.Equal(-16f, list.ListPosition);
        StandInEngine.ReleaseButton("Fire1");
        StandInEngine.Step();
        Assert.Equal(CFixedDragAndDropList<CGuiElement>.eSwipeState.PostSwipe, list.SwipeState);
        Assert.True(input.EnableScrolling);
        StandInEngine.Step(40);
        Assert.Equal(CFixedDragAndDropList<CGuiElement>.eSwipeState.NotSwiping, list.SwipeState);
        // Momentum carries the list past -16 but not to the end of its range, and the first
        // element follows at -50 plus the list position.
        Assert.InRange(list.ListPosition, -199f, -30f);
        Assert.Equal(-50f + list.ListPosition, list.Elements.First().transform.localPosition.x, 3);

        // The swipe area reaches out of the list.
        PointAt(root, new Vector3(250f, 0f, 10f));
        at = Input.mousePosition;
        StandInEngine.PressButton("Fire1");
        StandInEngine.Step();
        StandInEngine.SetMousePosition(at -= new Vector3(10f, 0f, 0f));
        StandInEngine.Step();
        // While Swiping, the input manager's scrolling is off.
        Assert.Equal(CFixedDragAndDropList<CGuiElement>.eSwipeState.Swiping, list.SwipeState);
        Assert.False(input.EnableScrolling);
        // 400 more pixels would go far past the range; the position stops at -200.
        StandInEngine.SetMousePosition(at -= new Vector3(400f, 0f, 0f));
        StandInEngine.Step(2);
        Assert.Equal(-200f, list.ListPosition);
    }

    /// <summary>
    /// Four decimals in invariant culture, so vectors compare with a fixed tolerance and the same
    /// decimal point on any machine.
    /// </summary>
    static string F(Vector4 v) { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F4} {1:F4} {2:F4} {3:F4}", v.x, v.y, v.z, v.w); }

    [Fact]
    public void AClippedListClipsItsElementsToItsPaddedRectAndAgainAfterAResolutionChange()
    {
        GuiManager();
        CGuiElement root = GuiRoot();
        // Empty at first; items added after the first frame are still clipped.
        ClippedItemList list = List<ClippedItemList>(root, 0);
        list.VisiblePaddingLeft = 10f;
        list.VisiblePaddingright = 20f;
        list.VisiblePaddingTop = 30f;
        list.VisiblePaddingBottom = 40f;
        StandInEngine.Step();
        // Materials with one of the three listed shaders get a scissored counterpart.
        // Sprites/Default has none and keeps its shared material.
        AddItems(list, 2, "tk2d/BlendVertexColor");
        AddItems(list, 1, "Sprites/Default");
        AddItems(list, 1, "dralavia/BlendShader2Colors");
        AddItems(list, 1, "dralavia/TextShaderRemoveOutline");
        Renderer clipped = list.Elements.First().GetComponent<Renderer>();
        Renderer plain = list.Elements.ElementAt(2).GetComponent<Renderer>();

        Assert.Equal("dralavia/ScissoredBlendVertexColor", clipped.material.shader.name);
        Assert.Equal("dralavia/ScissoredTextShader2Colors", list.Elements.ElementAt(3).GetComponent<Renderer>().material.shader?.name);
        Assert.Equal("dralavia/ScissoredTextShaderRemoveOutline", list.Elements.ElementAt(4).GetComponent<Renderer>().material.shader?.name);
        // The list edges at ±100 are widened by the paddings: left -110, right 120, bottom -140,
        // top 130. Each is then divided by the half screen, 640 or 360, into the -1..1 range.
        Assert.Equal(F(new Vector4(-110f / 640f, 120f / 640f, -140f / 360f, 130f / 360f)), F(clipped.material.GetVector("_ScissorRect")));
        Assert.Equal("Sprites/Default", plain.sharedMaterial.shader.name);

        Screen.SetResolution(2560, 1080, true);
        StandInEngine.Step(3);
        // The GUI is scaled by 1.5 and widened by 2.37 / 1.78.
        Vector4 rect = clipped.material.GetVector("_ScissorRect");
        // x becomes 0.75 of its 1280x720 value; the top edge reads 130 over the new half height
        // 540.
        Assert.Equal(-110f / 640f * 0.75f, rect.x, 5);
        Assert.Equal(130f / 540f, rect.w, 5);

        // A list drawn at twice its size has its padding doubled on every side.
        list.transform.localScale = new Vector3(2f, 2f, 1f);
        Screen.SetResolution(1280, 720, true);
        StandInEngine.Step(3);
        Assert.Equal(F(new Vector4(-220f / 640f, 240f / 640f, -280f / 360f, 260f / 360f)), F(clipped.material.GetVector("_ScissorRect")));
    }

    // ---- uGUI helpers ----

    /// <summary>A uGUI object under the parent with a RectTransform, as a canvas holds it.</summary>
    static GameObject Ui(string name, Transform parent, Vector3 position)
    {
        GameObject go = new GameObject(name);
        // The RectTransform is added before parenting, so the object joins the parent as a uGUI
        // object.
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        // A world position, set after parenting.
        go.transform.position = position;
        return go;
    }

    static Image Picture(string name, Transform parent)
    {
        // Placed at its parent's position.
        return Ui(name, parent, parent.position).AddComponent<Image>();
    }

    static void Fields(object target, params object[] nameValues)
    {
        // Arguments come in pairs of field name and value.
        for (int i = 0; i < nameValues.Length; i += 2)
        {
            System.Reflection.FieldInfo f = null;
            // Walks from the runtime type up through its base types until the field is found, so
            // private fields of a base class can be set.
            for (System.Type t = target.GetType(); f == null; t = t.BaseType)
                f = t.GetField((string)nameValues[i], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
            f.SetValue(target, nameValues[i + 1]);
        }
    }

    [Fact]
    public void AFadeHelperEasesItsGraphicsToTheProductOfItsChannelsAndLetsRaycastsThroughOnlyWhenOpaque()
    {
        GameObject menu = Ui("Menu", null, Vector3.zero);
        menu.AddComponent<Canvas>();
        menu.SetActive(false);
        CUGuiFadeHelper fade = menu.AddComponent<CUGuiFadeHelper>();
        // With raycast adjustment on, the Button's graphic gets a CIgnoreRaycast that the test
        // expects to pass only at full alpha.
        Fields(fade, "m_AdjustRaycast", true);
        Image title = Picture("Title", menu.transform);
        Image play = Picture("Play", menu.transform);
        play.gameObject.AddComponent<Button>();
        Image logo = Picture("Logo", menu.transform);
        logo.color = new Color(1f, 1f, 1f, 0.3f);
        // Ignored by the fade, Logo keeps its own 0.3 alpha.
        logo.gameObject.AddComponent<CUGuiIgnoredByFadeHelper>();
        Image inner = Picture("Inner", menu.transform);
        CUGuiFadeHelper innerFade = inner.gameObject.AddComponent<CUGuiFadeHelper>();
        // Inner's helper derives channel 0 from the outer helper and uses channel 1 reversed at
        // 0.2, so Deep ends at 1 × (1 - 0.2) = 0.8.
        Fields(innerFade, "m_Usage0", CUGuiFadeHelper.EUsage.DERIVE, "m_Usage1", CUGuiFadeHelper.EUsage.REVERSED, "m_Alpha1", 0.2f);
        Image deep = Picture("Deep", inner.transform);
        menu.SetActive(true);

        // Alpha is 0 after one frame, above 0.9 after 28 and full after 60.
        StandInEngine.Step();
        Assert.Equal(0f, title.color.a);
        StandInEngine.Step(27);
        Assert.True(title.color.a > 0.9f && title.color.a < 1f);
        StandInEngine.Step(32);
        Assert.Equal(new[] { 1f, 1f, 0.3f }, new[] { title, play, logo }.Select(g => g.color.a));
        Assert.True(play.GetComponent<CIgnoreRaycast>().IsRaycastLocationValid(Vector2.zero, null));
        Assert.Equal(0.8f, deep.color.a, 2);
        Assert.Contains(CUGuiFadeHelper.FadeHelpers, h => ReferenceEquals(h, innerFade));

        // Setting Alpha0 to 0 fades out; partway, with alpha between 0.5 and 0.9, raycasts are
        // already off.
        fade.Alpha0 = 0f;
        StandInEngine.Step(3);
        Assert.InRange(play.color.a, 0.5f, 0.9f);
        Assert.False(play.GetComponent<CIgnoreRaycast>().RaycastEnabled);
        StandInEngine.Step(60);
        Assert.Equal(0f, title.color.a);
        // Deep follows the outer fade to 0 through its derived channel.
        Assert.Equal(0f, deep.color.a, 2);
        // A destroyed helper has left the static FadeHelpers list by the next frame.
        Object.Destroy(inner.gameObject);
        StandInEngine.Step();
        Assert.DoesNotContain(CUGuiFadeHelper.FadeHelpers, h => ReferenceEquals(h, innerFade));
    }

    [Fact]
    public void InImmediateModeAFadeHelperShowsASetAlphaAtOnce()
    {
        GameObject panel = Ui("Panel", null, Vector3.zero);
        Image picture = Picture("Picture", panel.transform);
        CUGuiFadeHelper fade = panel.AddComponent<CUGuiFadeHelper>();
        fade.ImmediateMode = true;
        // Channel 1 is ignored, so its alpha of 0 does not zero the product. In immediate mode,
        // setting Alpha0 shows at once, without a frame.
        fade.Usage1 = CUGuiFadeHelper.EUsage.IGNORE;
        fade.Alpha1 = 0f;
        fade.Alpha0 = 0.5f;
        Assert.Equal(0.5f, picture.color.a);
        fade.SetAlpha(0, 1f);
        StandInEngine.Step();
        Assert.Equal(1f, picture.color.a);
        // Reversed, 0.7 shows as 1 - 0.7 = 0.3.
        fade.Usage0 = CUGuiFadeHelper.EUsage.REVERSED;
        fade.SetAlpha(0, 0.7f);
        Assert.Equal(0.3f, picture.color.a, 4);
    }

    [Fact]
    public void AClippingMaskGivesItsGraphicsTheirOwnScissoredMaterialsAndReappliesWhenToldOrAfterAResolutionChange()
    {
        GuiManager();
        CameraCombinerHandler.RegisterCamera(new GameObject("View").AddComponent<Camera>());
        GameObject canvas = Ui("Canvas", null, new Vector3(640f, 360f, 0f));
        // Scale factor 2 makes the mask's 100x50 cover 200x100 screen pixels.
        canvas.AddComponent<Canvas>().scaleFactor = 2f;
        GameObject maskObject = Ui("Mask", canvas.transform, new Vector3(400f, 300f, 0f));
        ((RectTransform)maskObject.transform).sizeDelta = new Vector2(100f, 50f);
        Image shown = Picture("Shown", maskObject.transform);
        Image hidden = Picture("Hidden", maskObject.transform);
        // An inactive graphic is clipped too.
        hidden.gameObject.SetActive(false);
        // The material before the mask is added; the mask must leave it untouched.
        Material shared = shown.material;
        CUGuiClippingMask mask = maskObject.AddComponent<CUGuiClippingMask>();

        // The rect 200x100 around (400, 300) on a 1280x720 screen, from -1 to 1.
        string expected = F(new Vector4(300f / 640f - 1f, 500f / 640f - 1f, 250f / 360f - 1f, 350f / 360f - 1f));
        Assert.Equal(expected, F(shown.material.GetVector("_ScissorRect")));
        Assert.Equal(expected, F(hidden.material.GetVector("_ScissorRect")));
        Assert.StartsWith("scis", shown.material.name);
        // Each graphic gets its own copy, named starting with "scis", and the shared material's
        // rect stays all zero.
        Assert.NotSame(shared, shown.material);
        Assert.Equal(F(new Vector4(0f, 0f, 0f, 0f)), F(shared.GetVector("_ScissorRect")));

        Image added = Picture("Added", maskObject.transform);
        // The setter marks the mask for a new pass, which runs on the next frame.
        added.gameObject.AddComponent<CUGuiClippingMaskSetter>();
        Assert.True(mask.NeedsApply);
        StandInEngine.Step();
        Assert.False(mask.NeedsApply);
        Assert.Equal(expected, F(added.material.GetVector("_ScissorRect")));

        Screen.SetResolution(2560, 1080, true);
        StandInEngine.Step(3);
        // At 2560x1080 the same pixel rect is divided by the new half sizes 1280 and 540.
        Assert.Equal(F(new Vector4(300f / 1280f - 1f, 500f / 1280f - 1f, 250f / 540f - 1f, 350f / 540f - 1f)), F(shown.material.GetVector("_ScissorRect")));
    }

    [Fact]
    public void RaycastFiltersPassOnlyWhenEnabledAndTheRectOneOnlyInsideItsCanvasScaledRect()
    {
        GameObject canvas = Ui("Canvas", null, Vector3.zero);
        // Scale factor 2 doubles the rect's size on screen.
        canvas.AddComponent<Canvas>().scaleFactor = 2f;
        GameObject button = Ui("Button", canvas.transform, new Vector3(100f, 100f, 0f));
        CIgnoreRaycast plain = button.AddComponent<CIgnoreRaycast>();
        CIgnoreRaycastRect rect = button.AddComponent<CIgnoreRaycastRect>();
        // A new RectTransform is 100x100; doubled, it covers 0..200 around the button at (100,
        // 100).
        rect.RectTransform = (RectTransform)button.transform;
        // Both filters refuse every point until RaycastEnabled is set.
        Assert.False(plain.IsRaycastLocationValid(new Vector2(100f, 100f), null));
        plain.RaycastEnabled = true;
        // Once enabled, the plain filter passes any point.
        Assert.True(plain.IsRaycastLocationValid(new Vector2(-999f, 0f), null));

        Assert.False(rect.IsRaycastLocationValid(new Vector2(100f, 100f), null));
        rect.RaycastEnabled = true;
        Assert.True(rect.IsRaycastLocationValid(new Vector2(190f, 10f), null));
        // x 210 is outside 0..200.
        Assert.False(rect.IsRaycastLocationValid(new Vector2(210f, 100f), null));
        // OverrideRectTest passes points outside the rect.
        rect.OverrideRectTest = true;
        Assert.True(rect.IsRaycastLocationValid(new Vector2(210f, 100f), null));

        CIgnoreRaycastRect manual = Ui("Free", canvas.transform, Vector3.zero).AddComponent<CIgnoreRaycastRect>();
        // An explicit Rect is tested directly: 0..10 holds (5, 5) but not (15, 5).
        manual.Rect = new Rect(0f, 0f, 10f, 10f);
        manual.RaycastEnabled = true;
        Assert.True(manual.IsRaycastLocationValid(new Vector2(5f, 5f), null));
        Assert.False(manual.IsRaycastLocationValid(new Vector2(15f, 5f), null));
    }

    [Fact]
    public void AVisibleComponentHandsOnItsRenderersVisibilityMessages()
    {
        GameObject sprite = new GameObject("Sprite");
        sprite.AddComponent<SpriteRenderer>();
        var seen = new List<bool>();
        CVisible visible = sprite.AddComponent<CVisible>();
        // Sent before any listener is added, so nothing is heard.
        sprite.SendMessage("OnBecameVisible");
        UnityEngine.Events.UnityAction<bool> note = v => seen.Add(v);
        visible.AddListener(note);
        sprite.SendMessage("OnBecameVisible");
        sprite.SendMessage("OnBecameInvisible");
        visible.RemoveListener(note);
        // Sent after the listener is removed, so it is not heard either.
        sprite.SendMessage("OnBecameVisible");
        Assert.Equal(new[] { true, false }, seen);
    }

    [Fact]
    public void FadeInComponentsEaseAlphaAndPositionTowardTheirTarget()
    {
        GuiManager();
        GameObject badge = new GameObject("Badge");
        Renderer look = badge.AddComponent<SpriteRenderer>();
        CFadeInComponentAlpha alpha = badge.AddComponent<CFadeInComponentAlpha>();
        // At speed 2 the test sees half alpha after 15 frames and full alpha after 31.
        alpha.m_fFadeSpeed = 2f;
        GameObject parent = new GameObject("Panel");
        parent.transform.position = new Vector3(0f, 100f, 0f);
        GameObject banner = new GameObject("Banner");
        banner.transform.SetParent(parent.transform, false);
        // Only horizontal adjustment, so the banner's y stays at the parent's 100.
        banner.AddComponent<CGuiPositionAdjComponent>().m_bAdjustVertically = false;
        CFadeInComponentPosition slide = banner.AddComponent<CFadeInComponentPosition>();
        slide.m_vStartPos = new Vector3(-600f, 0f, 0f);
        slide.m_vEndPos = new Vector3(-400f, 0f, 0f);
        StandInEngine.Step();

        // Both the _Color and _ColorFactor alphas follow the fade.
        alpha.FadeTo(1f);
        StandInEngine.Step(15);
        Assert.True(alpha.IsFading() && !alpha.IsFadedIn());
        Assert.Equal(0.5f, look.material.GetColor("_Color").a, 3);
        Assert.Equal(0.5f, look.material.GetColor("_ColorFactor").a, 3);
        StandInEngine.Step(16);
        Assert.True(alpha.IsFadedIn());
        Assert.Equal(1f, look.material.GetColor("_Color").a);
        // The second argument makes the fade immediate.
        alpha.FadeTo(0f, true);
        Assert.True(alpha.IsFadedOut());
        Assert.Equal(0f, look.material.GetColor("_Color").a);

        // On a 2560x1080 screen a left-side position moves 640 units further out.
        CameraCombinerHandler.RegisterCamera(new GameObject("View").AddComponent<Camera>());
        Screen.SetResolution(2560, 1080, true);
        StandInEngine.Step(3);
        slide.FadeTo(1f);
        // On the wide screen the start -600 becomes -1240 and the end -400 becomes -1040; 30
        // frames in, the banner is halfway, at -1140.
        StandInEngine.Step(30);
        Assert.True(slide.IsFading());
        Assert.Equal(-1140f, banner.transform.position.x, 2);
        Assert.Equal(100f, banner.transform.position.y, 3);
        StandInEngine.Step(31);
        Assert.Equal(-1040f, banner.transform.position.x, 2);
    }

    // ---- uGUI events to a logic ----

    /// <summary>A caller's screen logic: it notes what its hooks hear.</summary>
    class MenuLogic : CLogicUGui
    {
        public readonly List<string> Heard = new List<string>();
        /// <summary>
        /// The scene this logic loads; SceneHoldsCanvas gives it content.
        /// </summary>
        public MenuLogic() { Scene = "Menu"; }
        public override void OnUGuiButtonPressed(Selectable _Button, string _EventIdentifier) { Heard.Add("pressed " + _EventIdentifier); }
        public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier) { Heard.Add("released " + _EventIdentifier); }
        public override void OnUGuiGlobalButtonReleased(Selectable _Button, string _EventIdentifier) { Heard.Add("global " + _EventIdentifier); }
    }

    sealed class OverlayLogic : MenuLogic { public OverlayLogic() { Scene = "Overlay"; } }

    /// <summary>
    /// SceneAutoRemove false keeps the scene loaded after the logic is removed, which the cache
    /// test relies on.
    /// </summary>
    sealed class PauseLogic : MenuLogic { public PauseLogic() { Scene = "Pause"; SceneAutoRemove = false; } }

    /// <summary>What the named scene holds when it loads: a canvas root with these buttons.</summary>
    void SceneHoldsCanvas(string sceneName, params string[] buttons)
    {
        // Holds registers what the named scene creates when it loads: a canvas with an Image and
        // Button per name, and a CUGuiScreen.
        Holds(sceneName, () =>
        {
            GameObject canvas = new GameObject("Canvas", typeof(Canvas));
            foreach (string name in buttons) Picture(name, canvas.transform).gameObject.AddComponent<Button>();
            canvas.AddComponent<CUGuiScreen>();
        });
    }

    static void Pointer(CLogicUGui logic, string button, EventTriggerType type)
    {
        // The EventTrigger is expected on each button once its logic has started. Events go
        // straight to it instead of through a raycast.
        EventTrigger trigger = logic.FindElement<Button>(button).GetComponent<EventTrigger>();
        var data = new PointerEventData(EventSystem.current);
        if (type == EventTriggerType.PointerDown) trigger.OnPointerDown(data);
        else trigger.OnPointerClick(data);
    }

    [Fact]
    public void PressesAndClicksOnACanvasReachItsLogicAndOtherListeningLogicsAndAClickDelayBlocksTheNextClick()
    {
        CDralaviaMasterManager.Instance.AddManager<CLogicManager>("LogicManager");
        CDralaviaMasterManager.Instance.AddManager<CInputManager>("InputManager");
        CAudioManager audio = CDralaviaMasterManager.Instance.AddManager<CAudioManager>("AudioManager");
        SceneHoldsCanvas("Menu", "Play", "Quit");
        SceneHoldsCanvas("Overlay", "Close");
        MenuLogic menu = CLogicManager.Instance.AddLogic<MenuLogic>();
        // Two frames each for the scene to load and the logic to start.
        StandInEngine.Step(2);
        OverlayLogic overlay = CLogicManager.Instance.AddLogic<OverlayLogic>();
        StandInEngine.Step(2);
        Assert.True(menu.m_bStarted && overlay.m_bStarted);
        // The overlay now also hears buttons released in other logics.
        overlay.RegisterToGlobalButtonReleasedRecieverList();
        // Button data gives Play the identifier "play" and a press sound; Quit has none and
        // reports its name.
        CUGuiButtonData play = menu.FindElement<Button>("Play").gameObject.AddComponent<CUGuiButtonData>();
        play.m_ButtonIdentifier = "play";
        play.m_SfxPress = "sfx_ui_checkpoint_00";

        Pointer(menu, "Play", EventTriggerType.PointerDown);
        Pointer(menu, "Play", EventTriggerType.PointerClick);
        Assert.True(audio.IsPlaying("sfx_ui_checkpoint_00"));
        // A click right after another is blocked by the click delay and logged.
        Pointer(menu, "Quit", EventTriggerType.PointerClick);
        Assert.Contains("BLOCK BUTTONCLICK RELEASED ON: Quit", Log);
        // After four frames the delay has run out.
        StandInEngine.Step(4);
        Pointer(menu, "Quit", EventTriggerType.PointerClick);
        StandInEngine.Step(4);
        Pointer(overlay, "Close", EventTriggerType.PointerClick);

        // The blocked Quit click is missing from the menu, but the overlay still heard it as
        // global, so "global Quit" appears twice; Close reaches only the overlay.
        Assert.Equal(new[] { "pressed play", "released play", "released Quit" }, menu.Heard);
        Assert.Equal(new[] { "global play", "global Quit", "global Quit", "released Close" }, overlay.Heard);
    }

    [Fact]
    public void ALogicFindsItsCanvasObjectsByName()
    {
        CDralaviaMasterManager.Instance.AddManager<CLogicManager>("LogicManager");
        SceneHoldsCanvas("Menu", "Play", "Quit");
        MenuLogic menu = CLogicManager.Instance.AddLogic<MenuLogic>();
        StandInEngine.Step(2);

        Assert.IsType<Image>(menu.FindElement("Play"));
        Assert.Equal("Quit", menu.FindElement<Button>("Quit", true).name);
        Assert.Equal("Canvas", menu.FindTransform("Canvas").name);
        Assert.Equal(new[] { "Play", "Quit" }, menu.FindElements<Button>().Select(b => b.name));
        // A missing name gives null; an error is logged only when the second argument is true.
        Assert.Null(menu.FindElement("Options"));
        Assert.Empty(StandInEngine.Errors);
        Assert.Null(menu.FindTransform("Options", true));
        Assert.Contains(StandInEngine.Errors, e => e.Contains("GameObject 'Options' is missing"));
    }

    [Fact]
    public void ALogicThatKeepsItsSceneCachesItsScreensForTheNextLogicOfThatSceneUntilTheCacheIsDestroyed()
    {
        CDralaviaMasterManager.Instance.AddManager<CLogicManager>("LogicManager");
        SceneHoldsCanvas("Pause", "Resume");
        PauseLogic first = CLogicManager.Instance.AddLogic<PauseLogic>();
        StandInEngine.Step(2);
        CUGuiScreen canvas = first.GuiScreens.Single();
        // Removing the logic deactivates its canvas but keeps the Pause scene loaded.
        CLogicManager.Instance.RemoveLogic(first);
        StandInEngine.Step();
        Assert.False(canvas.gameObject.activeSelf);
        Assert.True(SceneManager.GetSceneByName("Pause").isLoaded);

        PauseLogic second = CLogicManager.Instance.AddLogic<PauseLogic>();
        StandInEngine.Step(2);
        Assert.True(second.m_bStarted);
        // The next logic of the same scene takes that same canvas and turns it on; its events
        // reach only the new logic.
        Assert.Same(canvas, second.GuiScreens.Single());
        Assert.True(canvas.gameObject.activeSelf);
        Pointer(second, "Resume", EventTriggerType.PointerDown);
        Assert.Equal(new[] { "pressed Resume" }, second.Heard);
        Assert.Empty(first.Heard);

        CLogicManager.Instance.RemoveLogic(second);
        StandInEngine.Step();
        // Unloads the cached scenes, so Pause is no longer a valid scene.
        CLogicUGui.DestroyCachedScenes();
        Assert.False(SceneManager.GetSceneByName("Pause").IsValid());

        // With a small screen reported, a freshly loaded canvas takes its small-screen factor of
        // 0.5 as its scale factor.
        CLogicUGui.CheckSmallScreenFunc = () => true;
        Holds("Pause", () => Fields(new GameObject("Canvas", typeof(Canvas)).AddComponent<CUGuiScreen>(), "m_SmallScreenAdjustFactor", 0.5f));
        PauseLogic third = CLogicManager.Instance.AddLogic<PauseLogic>();
        StandInEngine.Step(2);
        Assert.Equal(0.5f, third.GuiScreens.Single().Canvas.scaleFactor);
        CLogicManager.Instance.RemoveLogic(third);
        StandInEngine.Step();
        PauseLogic fourth = CLogicManager.Instance.AddLogic<PauseLogic>();
        StandInEngine.Step(2);
        // The reused cached canvas stays at 0.5 instead of having the factor applied again.
        Assert.Equal(0.5f, fourth.GuiScreens.Single().Canvas.scaleFactor);
    }
}
