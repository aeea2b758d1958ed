/*
 * Exercises season-dependent visuals and assorted game helpers by building small GameObject
 * hierarchies in code. Each test then calls the component under test directly or through
 * SendMessage and asserts on the resulting state. Shared builders at the top create the groups,
 * tilesets, cameras and prefabs each test needs. Several tests keep a parent inactive while adding
 * components and assigning fields, then activate it, so Unity runs the components' Awake only once
 * the fields are in place. Frame-driven behaviour is advanced with StandInEngine.Step, and logged
 * messages are read through the inherited Log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CreativeSpore.SuperTilemapEditor;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Season = DRALAVIA.CDralaviaSeasonManager.Season;

/// <summary>Season tilemaps and sprites, ambient pollen and snow, animation helpers, level segments.</summary>
public class SeasonVisualsAndHelpersTests : GameTest
{

    /// <summary>
    /// Delegates to the CameraAndEffectsTests helper so both test classes build child objects the
    /// same way; Prefab below does the same for prefabs.
    /// </summary>
    static GameObject Child(GameObject parent, string name) { return CameraAndEffectsTests.Child(parent, name); }

    static GameObject Prefab(string name, params Type[] components) { return CameraAndEffectsTests.Prefab(name, components); }

    /// <summary>A tilemap group with one tilemap per tileset, each named after it.</summary>
    static TilemapGroup AddGroup(GameObject parent, string name, params Tileset[] tilesets)
    {
        TilemapGroup group = Child(parent, name).AddComponent<TilemapGroup>();
        // Children are named after their tilesets and added in argument order, so meadow and rocks
        // give children "Meadow" then "Rocks"; passing no tilesets yields an empty group, as the
        // switch camera test uses.
        foreach (Tileset tileset in tilesets) Child(group.gameObject, tileset.name).AddComponent<Tilemap>().Tileset = tileset;
        return group;
    }

    static Tileset NewTileset(string name, int tiles)
    {
        Tileset tileset = new Tileset { name = name };
        // The tile count is the size that the collider copy and paste test varies, two against
        // three tiles.
        for (int i = 0; i < tiles; i++) tileset.Tiles.Add(new Tile());
        return tileset;
    }

    /// <summary>The camera manager of a level scene (not yet awake) with its two season cameras, the start one an 18x10 unit view at the origin.</summary>
    static CDralaviaCameraManager AddCameraManager(GameObject scene)
    {
        // The game manager is created before the camera manager; callers keep the scene inactive
        // so the camera manager wakes only after both cameras are assigned.
        CameraAndEffectsTests.AddGameManager();
        CDralaviaCameraManager cameras = Child(scene, "CameraManager").AddComponent<CDralaviaCameraManager>();
        cameras.CameraStart = Child(scene, "CameraStart").AddComponent<Camera>();
        cameras.CameraStart.transform.position = new Vector3(0f, 0f, -10f);
        // An orthographic size of 5 is half the view height, giving the 10 units of the start
        // view; the 18 unit width comes from the camera's aspect.
        cameras.CameraStart.orthographic = true;
        cameras.CameraStart.orthographicSize = 5f;
        cameras.CameraSwitch = Child(scene, "CameraSwitch").AddComponent<Camera>();
        return cameras;
    }

    // ---- Season tilemaps and sprites ----

    [Fact]
    public void SeasonTilemapsListTheirGroupsAndTilesetsOnceAndPairSeasonAWithB()
    {
        // Only SeasonB is set, so the names checked at the end are "Winter" for season B and
        // "Season A" for the unset season A.
        new GameObject("SeasonManager").AddComponent<CDralaviaSeasonManager>().SeasonB = Season.Winter;
        Tileset meadow = NewTileset("Meadow", 4), snow = NewTileset("Snow", 4), rocks = NewTileset("Rocks", 2);
        GameObject level = new GameObject("Level");
        CDralaviaSeasonTilemaps seasonTilemaps = level.AddComponent<CDralaviaSeasonTilemaps>();
        AddGroup(level, "Ground", meadow, rocks);
        TilemapGroup back = AddGroup(level, "Back", meadow);

        // The first search registers both groups and the tilesets meadow and rocks. Meadow is
        // paired with snow between the two searches, then Back is destroyed, so the second search
        // must drop the vanished group, keep the pairing, and still list meadow once although both
        // groups used it.
        seasonTilemaps.SearchForNewData();
        seasonTilemaps.SeasonTilesets.Single(t => t.Tileset_SeasonA == meadow).Tileset_SeasonB = snow;
        Object.DestroyImmediate(back.gameObject);
        seasonTilemaps.SearchForNewData();

        // Assert.Single fails unless exactly one group remains, which proves the destroyed Back
        // group was removed.
        TilemapGroupSeasonObject ground = Assert.Single(seasonTilemaps.SeasonTilemapGroups);
        Assert.Equal("Ground", ground.Group_SeasonA.name);
        Assert.True(ground.Create);
        Assert.Equal(new[] { meadow, rocks }, seasonTilemaps.SeasonTilesets.Select(t => t.Tileset_SeasonA));
        // Lookup goes by the season A tileset: rocks was never paired and snow is only a season B
        // value, so both give null.
        Assert.Same(snow, seasonTilemaps.GetTilesetSeasonB(meadow));
        Assert.Null(seasonTilemaps.GetTilesetSeasonB(rocks));
        Assert.Null(seasonTilemaps.GetTilesetSeasonB(snow));
        Assert.Equal("Season A", seasonTilemaps.GetSeasonNameA());
        Assert.Equal("Winter", seasonTilemaps.GetSeasonNameB());
    }

    [Fact]
    public void ASeasonSpriteShowsItsSwitchSpriteInSeasonBAndItsStartSpriteAgainInSeasonA()
    {
        CDralaviaSeasonManager seasons = new GameObject("SeasonManager").AddComponent<CDralaviaSeasonManager>();
        Sprite summer = new Sprite { name = "tree_summer" }, winter = new Sprite { name = "tree_winter" };
        GameObject tree = new GameObject("Tree");
        // The tree stays inactive while the renderer and season sprite are added, so both sprites
        // are in place on activation; the assertion after it shows the start sprite was taken from
        // the renderer.
        tree.SetActive(false);
        tree.AddComponent<SpriteRenderer>().sprite = summer;
        tree.AddComponent<CDralaviaSeasonSprite>().SpriteSeasonSwitch = winter;
        tree.SetActive(true);
        Assert.Same(summer, tree.GetComponent<CDralaviaSeasonSprite>().SpriteSeasonStart);

        // Switching to B and then back checks both directions, so a sprite that swapped only once
        // would fail the second assertion.
        seasons.SetSeason(Season.B);
        Assert.Same(winter, tree.GetComponent<SpriteRenderer>().sprite);
        seasons.SetSeason(Season.A);
        Assert.Same(summer, tree.GetComponent<SpriteRenderer>().sprite);
    }

    [Fact]
    public void TilesetCollidersPasteAsCopiesOnlyIntoATilesetOfTheSameSize()
    {
        Tileset source = NewTileset("Meadow", 2), same = NewTileset("Snow", 2), other = NewTileset("Rocks", 3);
        source.Tiles[1].collData.vertices = new[] { Vector2.zero, Vector2.one };

        // CGenerals holds the copied colliders between the copy and paste calls. Editing source
        // after the copy while same still receives the original values shows the saved data has
        // its own vertex array. The paste into the three-tile set is refused, leaves its vertices
        // null and logs the message checked below.
        CGenerals.CopyTilesetCollider(source);
        source.Tiles[1].collData.vertices[1] = Vector2.left;
        CGenerals.PasteSavedTilesetCollider(same);
        CGenerals.PasteSavedTilesetCollider(other);

        Assert.Equal(new[] { Vector2.zero, Vector2.one }, same.Tiles[1].collData.vertices);
        Assert.Null(other.Tiles[1].collData.vertices);
        Assert.Contains("Tileset Größe stimmt nicht mit kopierten Daten überein!", Log);
    }

    /// <summary>
    /// Target cell (0,0) holds uint.MaxValue and cell (1,0) holds 7. Cell (0,0) is treated as free
    /// and gets 4 in both cases. Cell (1,0) keeps 7 without override and takes the source's 5 with
    /// it.
    /// </summary>
    [Theory]
    [InlineData(false, 7u)]
    [InlineData(true, 5u)]
    public void ATilemapPastesOverItsOwnTilesOnlyWithOverride(bool overrideTiles, uint kept)
    {
        Tilemap source = new GameObject("Main").AddComponent<Tilemap>(), target = new GameObject("Main B").AddComponent<Tilemap>();
        source.SetTileData(0, 0, 4u);
        source.SetTileData(1, 0, 5u);
        target.SetTileData(0, 0, uint.MaxValue);
        target.SetTileData(1, 0, 7u);

        CGenerals.CopyTilemapMap(source);
        CGenerals.PasteSavedTilemapMap(target, overrideTiles);

        Assert.Equal(4u, target.GetTileData(0, 0));
        Assert.Equal(kept, target.GetTileData(1, 0));
    }

    [Fact]
    public void TileAndLayerHelpersReadTheTileTypeAndSetTheDirectChildrensLayer()
    {
        Tile plain = new Tile(), custom = new Tile();
        // A tile counts as custom here only after gaining a TileType parameter with int value 1;
        // the plain tile has no parameters.
        custom.paramContainer.parameterList.Add(new Parameter { name = "TileType", intValue = 1 });
        Assert.False(CGenerals.IsCustomTile(plain));
        Assert.True(CGenerals.IsCustomTile(custom));

        GameObject enemy = new GameObject("Enemy");
        GameObject body = Child(enemy, "Body"), eye = Child(body, "Eye");
        // Only the direct child changes with the root: enemy and body take the constant's value
        // 29, while the grandchild eye keeps the default layer 0.
        CGenerals.SetLayerWithChilds(enemy, CGenerals.LAYER_ENEMIES_B);
        Assert.Equal(new[] { 29, 29, 0 }, new[] { enemy.layer, body.layer, eye.layer });
    }

    [Fact]
    public void TheSwitchCameraStandsForTheSeasonBTilemaps()
    {
        GameObject scene = new GameObject("Level");
        // The scene stays inactive until both season containers are assigned, so the managers wake
        // with them already in place.
        scene.SetActive(false);
        CDralaviaCameraManager cameras = AddCameraManager(scene);
        CDralaviaSeasonManager seasons = Child(scene, "SeasonManager").AddComponent<CDralaviaSeasonManager>();
        TilemapGroup groupA = AddGroup(scene, "Tilemaps A"), groupB = AddGroup(scene, "Tilemaps B");
        seasons.SeasonContainers = new[]
        {
            new CDralaviaSeasonContainer { Season = Season.A, TilemapLevelSegment = groupA },
            new CDralaviaSeasonContainer { Season = Season.B, TilemapLevelSegment = groupB }
        };
        scene.SetActive(true);

        // False is passed in both calls. With the switch camera, season B's group is turned off
        // and A's stays active; with the start camera, season A's group is turned off.
        CGenerals.SetTilemapObjectsActive(cameras.CameraSwitch, false);
        Assert.True(groupA.gameObject.activeSelf);
        Assert.False(groupB.gameObject.activeSelf);
        CGenerals.SetTilemapObjectsActive(cameras.CameraStart, false);
        Assert.False(groupA.gameObject.activeSelf);
    }

    // ---- Flicker and animation helpers ----

    /// <summary>The material's flicker amount, or whether it shows the flicker colour, frame by frame.</summary>
    static List<float> Record(Material material, bool flickerShader, int frames)
    {
        // Each frame records _FlickerAmount, or else 1 when the colour is white at alpha 150 and 0
        // otherwise. The result is a 0/1 trace in which each rise from 0 to 1 counts as one blink.
        var values = new List<float>();
        for (int i = 0; i < frames; i++)
        {
            StandInEngine.Step();
            values.Add(flickerShader ? material.GetFloat("_FlickerAmount") : material.color == new Color32(255, 255, 255, 150) ? 1f : 0f);
        }
        return values;
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void FlickerBlinksTheShadersFlickerAmountOrElseTheColourAndEndsUnlit(bool flickerShader)
    {
        Shader shader = Shader.Find("Sprites/Default");
        // Listing _FlickerAmount among the shader's properties selects the flicker-amount path;
        // without it the test expects the colour path.
        if (flickerShader) shader.m_Properties = new[] { "_Color", "_FlickerAmount" };
        GameObject frog = new GameObject("Frog");
        frog.SetActive(false);
        frog.AddComponent<SpriteRenderer>().sharedMaterial = new Material(shader) { color = Color.green };
        CDralaviaFlicker flicker = frog.AddComponent<CDralaviaFlicker>();
        frog.SetActive(true);
        StandInEngine.Step();
        Material material = frog.GetComponent<SpriteRenderer>().material;

        flicker.Flicker(3);
        List<float> blinks = Record(material, flickerShader, 40);
        // Each value is zipped with the next and the 0-to-1 rises are counted, so Flicker(3) must
        // give exactly three lit phases within 40 frames. The last value and the restored green
        // colour check that it ends unlit with the original tint.
        Assert.Equal(3, blinks.Zip(blinks.Skip(1), (a, b) => a == 0f && b == 1f).Count(up => up));
        Assert.Equal(0f, blinks.Last());
        Assert.Equal(Color.green, material.color);
    }

    static AnimatorControllerParameter Param(string name, AnimatorControllerParameterType type)
    {
        return new AnimatorControllerParameter { name = name, type = type };
    }

    [Fact]
    public void AnimatorEventsSetOnlyTheParametersTheAnimatorsHave()
    {
        GameObject chest = new GameObject("Chest");
        Animator own = chest.AddComponent<Animator>();
        // own declares the triggers Open and StartUIAni; lid declares the trigger Open and the
        // bool Glow, so each message can only set names its receiving animator declares.
        own.m_Parameters = new[] { Param("Open", AnimatorControllerParameterType.Trigger), Param("StartUIAni", AnimatorControllerParameterType.Trigger) };
        Animator lid = Child(chest, "Lid").AddComponent<Animator>();
        lid.m_Parameters = new[] { Param("Open", AnimatorControllerParameterType.Trigger), Param("Glow", AnimatorControllerParameterType.Bool) };
        chest.AddComponent<CDralaviaAnimatorController>();

        // No animator has Shake, and the parameter counts at the end show no parameter was added
        // for it; SetBool on the root sets own's Open and leaves lid's untouched.
        chest.SendMessage("SetTrigger", "Shake");
        chest.SendMessage("SetBool", "Open");
        chest.SendMessage("SetChildrenBool", "Glow");
        Assert.True(own.GetBool("Open"));
        Assert.False(lid.GetBool("Open"));
        Assert.True(lid.GetBool("Glow"));
        // A second SetChildrenBool with the same name turns Glow back off, so the call toggles
        // rather than always setting true.
        chest.SendMessage("SetChildrenBool", "Glow");
        chest.SendMessage("SetChildrenTrigger", "Open");
        Assert.False(lid.GetBool("Glow"));
        Assert.True(lid.GetBool("Open"));
        Assert.Equal(new[] { "Open", "StartUIAni" }, own.parameters.Select(p => p.name));
        Assert.Equal(2, lid.parameters.Length);

        // Setting by StartUIAniHash and reading back by the name "StartUIAni" requires the hash to
        // match that parameter; the count stays at two, so no new parameter appears.
        own.SetTrigger(CDralaviaAnimationStrings.StartUIAniHash);
        Assert.True(own.GetBool("StartUIAni"));
        Assert.Equal(2, own.parameters.Length);
    }

    [Fact]
    public void TheLoveSignStartsHalfwayThroughItsAnimation()
    {
        // The Animator and the offset component come from the constructor's type list, and one
        // step runs before the state is read.
        GameObject sign = new GameObject("LoveSign", typeof(Animator), typeof(CDralaviaAnimationOffset));
        StandInEngine.Step();
        AnimatorStateInfo state = sign.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
        Assert.True(state.IsName("Retro_MarryMe_LoveSign"));
        // A normalized time of 0.5, to three decimals, means half of one cycle has already passed.
        Assert.Equal(0.5f, state.normalizedTime, 3);
    }

    [Fact]
    public void AnimationSoundsPlayOnceUntilResetOnlyOnScreenAndNeverAfterStop()
    {
        const string Jump = "sfx_eny_spider_jump_00";
        GameObject scene = new GameObject("Level");
        scene.SetActive(false);
        // The start view is 18x10 units centred at the origin, covering x from -9 to 9 and y from
        // -5 to 5, so x 12 is off screen and (3, 1) is on it for PlaySound.
        AddCameraManager(scene);
        scene.SetActive(true);
        CAudioManager audio = CDralaviaMasterManager.Instance.AddManager<CAudioManager>("AudioManager");
        GameObject spider = new GameObject("Spider");
        spider.AddComponent<CiasPlaySoundWithAnimation>().m_sfxName = Jump;

        // PlayAttackSound plays once, then stays silent even after the sound is stopped, until
        // ResetAttackSound re-arms it.
        spider.SendMessage("PlayAttackSound");
        Assert.True(audio.IsPlaying(Jump));
        audio.Stop(Jump);
        spider.SendMessage("PlayAttackSound");
        Assert.False(audio.IsPlaying(Jump));
        spider.SendMessage("ResetAttackSound");
        spider.SendMessage("PlayAttackSound");
        Assert.True(audio.IsPlaying(Jump));
        audio.Stop(Jump);

        spider.transform.position = new Vector3(12f, 0f, 0f);
        spider.SendMessage("PlaySound");
        Assert.False(audio.IsPlaying(Jump));
        spider.transform.position = new Vector3(3f, 1f, 0f);
        spider.SendMessage("PlaySound");
        Assert.True(audio.IsPlaying(Jump));

        // Once StopSound is sent, neither a re-armed attack sound nor an on-screen PlaySound
        // starts the sound again.
        spider.SendMessage("StopSound");
        Assert.False(audio.IsPlaying(Jump));
        spider.SendMessage("ResetAttackSound");
        spider.SendMessage("PlayAttackSound");
        spider.SendMessage("PlaySound");
        Assert.False(audio.IsPlaying(Jump));
    }

    [Fact]
    public void ThePathAnimationBlocksMapInputUntilItShowsTheWaypoint()
    {
        GameObject path = new GameObject("Path");
        GameObject waypoint = Child(path, "Waypoint");
        waypoint.SetActive(false);
        path.AddComponent<CDralaviaPathGraphAnim>().m_waypointGraphic = waypoint;

        // AnimStart raises the input manager's dialog flag, which is what blocks map input here;
        // AnimComp clears it and shows the waypoint graphic that was inactive before.
        path.SendMessage("AnimStart");
        Assert.True(InputManager.Instance.m_dialogOpen);
        path.SendMessage("AnimComp");
        Assert.False(InputManager.Instance.m_dialogOpen);
        Assert.True(waypoint.activeSelf);
    }

    [Fact]
    public void AnItemFliesAnArcFourUnitsHighToItsTargetAndStops()
    {
        GameObject coin = new GameObject("Coin");
        coin.transform.position = new Vector3(1f, 1f, 0f);
        CDralaviaMoveItemToPosition mover = coin.AddComponent<CDralaviaMoveItemToPosition>();
        // Start (1,1) and target (5,1) share a height, so the expected peak between 2.95 and 3.0
        // lies about two units above both.
        mover.GoToPosition(new Vector3(5f, 1f, 0f));

        float top = 0f;
        // The highest y seen over 60 steps is taken as the peak of the arc; by the end the coin
        // must sit within 0.1 of the target.
        for (int i = 0; i < 60; i++)
        {
            StandInEngine.Step();
            top = Mathf.Max(top, coin.transform.position.y);
        }
        Assert.InRange(Vector3.Distance(new Vector3(5f, 1f, 0f), coin.transform.position), 0f, 0.1f);
        Assert.InRange(top, 2.95f, 3.0f);

        Vector3 landed = coin.transform.position;
        // One more step must leave the coin where it landed, showing the mover has stopped.
        StandInEngine.Step();
        Assert.Equal(landed, coin.transform.position);
    }

    [Fact]
    public void TheBossZoneTurnsTheCameraToTheSpiderAndMovesTheOffsetOnceItIsDead()
    {
        CameraController view = new GameObject("Camera").AddComponent<CameraController>();
        view.CameraOffset = new Vector3(0f, 1f, 0f);
        GameObject spider = new GameObject("Spider");
        spider.transform.position = new Vector3(10f, 0f, 0f);
        spider.AddComponent<BoxCollider2D>();
        CDralaviaHealtSpitefulSpider health = spider.AddComponent<CDralaviaHealtSpitefulSpider>();
        GameObject zone = new GameObject("BossZone");
        zone.SetActive(false);
        // The zone is a trigger collider at the origin, and its component is set up while the zone
        // is inactive.
        zone.AddComponent<BoxCollider2D>().isTrigger = true;
        CDralaviaSwitchCameraOffset offset = zone.AddComponent<CDralaviaSwitchCameraOffset>();
        offset.m_bossHealth = health;
        offset.m_switchSmooth = true;
        offset.m_newOffset = new Vector3(0f, 4f, 0f);
        zone.SetActive(true);
        StandInEngine.Step();

        // The spider moves into the zone at the origin. After 30 steps the camera is centred on it
        // plus the unchanged offset (0,1) while the spider still lives.
        spider.transform.position = Vector3.zero;
        StandInEngine.Step(30);
        Assert.Equal(new Vector3(0f, 1f, 0f), view.CameraOffset);
        Assert.Equal(new Vector2(0f, 1f), (Vector2)view.transform.position);

        // The test expects one point of damage to reach the dead state. After 150 steps the
        // smoothed offset is within 0.05 to 0.1 of (0,4), and 10 more steps leave it unchanged, so
        // the smoothing settles short of the target.
        health.TakeDamage(1, new GameObject("Stone", typeof(CDralaviaGiveDamage)), DamageType.Normal);
        StandInEngine.Step(150);
        Assert.InRange(Vector3.Distance(view.CameraOffset, offset.m_newOffset), 0.05f, 0.1f);
        Vector3 settled = view.CameraOffset;
        StandInEngine.Step(10);
        Assert.Equal(settled, view.CameraOffset);
    }

    /// <summary>The HUD canvas of the GUI manager, whose camera the level's canvases and HUD camera switch use.</summary>
    static Camera AddGuiManagerWithHudCamera()
    {
        GameObject hud = new GameObject("HUD_UI");
        Camera camera = hud.AddComponent<Camera>();
        // A solid-colour clear and a 320x180 render target are set up front so the canvas test can
        // see both being reset.
        camera.clearFlags = CameraClearFlags.SolidColor;
        camera.targetTexture = new RenderTexture(320, 180, 0);
        GameObject gui = new GameObject("GUIManager");
        // The GUI manager stays inactive until m_HUD_UI is assigned, so it wakes with the HUD
        // object already set.
        gui.SetActive(false);
        gui.AddComponent<CDralaviaGUIManager>().m_HUD_UI = hud;
        gui.SetActive(true);
        return camera;
    }

    [Fact]
    public void LevelCanvasesDrawWithTheHudCameraWhichDrawsStraightOnTheScreen()
    {
        Camera hud = AddGuiManagerWithHudCamera();
        GameObject canvas = new GameObject("Canvas", typeof(Canvas), typeof(CDralaviaSetUICamera), typeof(CDralaviaSwitchHUDCamera));
        // One step lets both canvas components find the GUI manager's HUD camera. The switch
        // component then sets it to clear nothing, and with no target texture it renders straight
        // to the screen.
        StandInEngine.Step();

        Assert.Same(hud, canvas.GetComponent<Canvas>().worldCamera);
        Assert.Same(hud, canvas.GetComponent<CDralaviaSwitchHUDCamera>().camera);
        Assert.Equal(CameraClearFlags.Nothing, hud.clearFlags);
        Assert.Null(hud.targetTexture);
    }

    [Fact]
    public void TheBetterOutlineDrawsEightShiftedCopiesUnderTheOriginal()
    {
        CBetterOutline outline = new GameObject("Label", typeof(Text), typeof(CBetterOutline)).GetComponent<CBetterOutline>();
        outline.effectDistance = new Vector2(2f, -2f);
        outline.effectColor = new Color(0f, 0f, 0f, 1f);
        var quad = new List<UIVertex>();
        // Six vertices form two triangles of a 10x10 quad, each at alpha 128.
        foreach (Vector2 corner in new[] { Vector2.zero, Vector2.up, Vector2.one, Vector2.one, Vector2.right, Vector2.zero })
            quad.Add(new UIVertex { position = corner * 10f, color = new Color32(255, 255, 255, 128) });
        var mesh = new VertexHelper();
        mesh.AddUIVertexTriangleStream(quad);

        outline.ModifyMesh(mesh);
        var output = new List<UIVertex>();
        mesh.GetUIVertexStream(output);
        // Eight shifted copies plus the original give 9 * 6 vertices. The original's six come
        // last, from index 48, so they draw over the copies.
        Assert.Equal(9 * 6, output.Count);
        Assert.Equal(quad.Select(v => v.position), output.Skip(48).Select(v => v.position));
        var shifts = new HashSet<Vector3>();
        for (int copy = 0; copy < 8; copy++)
            for (int i = 0; i < 6; i++)
            {
                UIVertex v = output[copy * 6 + i];
                // Every copy keeps the source alpha of 128 although effectColor is opaque black.
                Assert.Equal(128, v.color.a);
                shifts.Add(v.position - quad[i].position);
            }
        Assert.Equal(8, shifts.Count);
        // The eight offsets must be distinct and non-zero, with each component within 2 of the
        // original and x either 0 or ±2, for effectDistance (2,-2).
        Assert.All(shifts, d => Assert.True(Mathf.Abs(d.x) <= 2f && Mathf.Abs(d.y) <= 2f && d != Vector3.zero && (d.x == 0f || Mathf.Abs(d.x) == 2f)));
    }

    // ---- Level segment tool ----

    /// <summary>A segment prefab: a tilemap group whose "Main" tilemap (on the given sorting layer) is 40 x 10 cells of one unit.</summary>
    static GameObject SegmentPrefab(string name, string sortingLayer = "Level_Middle")
    {
        GameObject prefab = Prefab(name, typeof(TilemapGroup));
        GameObject main = new GameObject("Main", true);
        main.transform.parent = prefab.transform;
        Tilemap tilemap = main.AddComponent<Tilemap>();
        tilemap.SortingLayerName = sortingLayer;
        // Writing cell (39,9) extends the Main tilemap to 40 columns and 10 rows; the segment tool
        // uses these as the segment's width and height.
        tilemap.SetTileData(39, 9, 0u);
        return prefab;
    }

    static CDralaviaLevelSegment AddSegmentTool(ELevelBuilding building, GameObject second = null)
    {
        // The tool reads m_BuildingTyp from this LevelManager, so each test picks horizontal or
        // vertical building here.
        new GameObject("LevelManager").AddComponent<LevelManager>().m_BuildingTyp = building;
        CDralaviaLevelSegment tool = new GameObject("LevelSegments").AddComponent<CDralaviaLevelSegment>();
        tool.m_LevelSegmentPrefab = SegmentPrefab("Meadow");
        tool.m_LevelSegmentSecPrefab = second;
        return tool;
    }

    [Fact]
    public void SegmentsAreAddedEndToEndDeletedAndRefreshedAndTheLevelBoundsCoverThem()
    {
        CDralaviaLevelSegment tool = AddSegmentTool(ELevelBuilding.HORZ_Building);
        // Each segment is 40 cells of one unit, so three adds place segments at x 0, 40 and 80,
        // named with their index.
        for (int i = 0; i < 3; i++) tool.AddLevelSegmentHorizontal();

        Assert.Equal(new[] { "Meadow_LevelSegment_0", "Meadow_LevelSegment_1", "Meadow_LevelSegment_2" }, tool.m_LevelSegments.Select(s => s.name));
        Assert.Equal(new[] { 0f, 40f, 80f }, tool.m_LevelSegments.Select(s => s.transform.position.x));
        Assert.Same(tool.transform, tool.m_LevelSegments[2].transform.parent);
        // Three segments span x 0 to 120 and y 0 to 10. The bounds are centred at (60,5) with size
        // 120 by 11, one unit taller than the 10 rows, and depth 5.
        Assert.Equal(new Bounds(new Vector3(60f, 5f, 0f), new Vector3(120f, 11f, 5f)), LevelManager.Instance.LevelBounds);

        GameObject middle = tool.m_LevelSegments[1];
        tool.DeleteSegment(middle);
        // A destroyed Unity object compares as false, so this checks that DeleteSegment destroyed
        // the middle segment.
        Assert.False(middle);
        // Refresh closes the gap, moving the two remaining segments to x 0 and 40, and the bounds
        // shrink to 80 wide.
        tool.Refresh();
        Assert.Equal(new[] { 0f, 40f }, tool.m_LevelSegments.Select(s => s.transform.position.x));
        Assert.Equal(new Bounds(new Vector3(40f, 5f, 0f), new Vector3(80f, 11f, 5f)), LevelManager.Instance.LevelBounds);
    }

    [Fact]
    public void VerticalSegmentsStackByTheMainTilemapsHeight()
    {
        CDralaviaLevelSegment tool = AddSegmentTool(ELevelBuilding.VERT_Building);
        tool.AddLevelSegmentVertical();
        tool.AddLevelSegmentVertical();

        // Vertical segments stack 10 units apart, the Main tilemap's 10 rows of one unit each.
        Assert.Equal(new[] { 0f, 10f }, tool.m_LevelSegments.Select(s => s.transform.position.y));
        Assert.Equal(new Bounds(new Vector3(20f, 10f, 0f), new Vector3(40f, 21f, 5f)), LevelManager.Instance.LevelBounds);

        // A refresh re-places single segments one by one, also an odd count, and bounds follow half-unit cells.
        tool.AddLevelSegmentVertical();
        // With 0.5 unit cells, Refresh restacks by 5 units. Width becomes 40 × 0.5 = 20, and the
        // stack tops at 15, so the bounds are 16 high centred at y 7.5.
        tool.m_LevelSegmentPrefab.transform.Find("Main").GetComponent<Tilemap>().CellSize = new Vector2(0.5f, 0.5f);
        tool.Refresh();
        Assert.Equal(new[] { 0f, 5f, 10f }, tool.m_LevelSegments.Select(s => s.transform.position.y));
        Assert.Equal(new Bounds(new Vector3(10f, 7.5f, 0f), new Vector3(20f, 16f, 5f)), LevelManager.Instance.LevelBounds);
    }

    [Fact]
    public void WithAForegroundPrefabEachSegmentGetsItsForegroundAtTheSamePlace()
    {
        // The foreground prefab uses the Default sorting layer instead of Level_Middle.
        CDralaviaLevelSegment tool = AddSegmentTool(ELevelBuilding.HORZ_Building, SegmentPrefab("MeadowFront", "Default"));
        tool.AddLevelSegmentHorizontal();
        tool.AddLevelSegmentHorizontal();

        // Each add places a main segment and its foreground at the same x. The names carry the
        // main segment's list position when added, 0 and then 2. The bounds cover two segments, 80
        // wide, not four.
        Assert.Equal(new[] { "Meadow_LevelSegment_0", "MeadowFront_SecondLevelSegment_0", "Meadow_LevelSegment_2", "MeadowFront_SecondLevelSegment_2" },
                     tool.m_LevelSegments.Select(s => s.name));
        Assert.Equal(new[] { 0f, 0f, 40f, 40f }, tool.m_LevelSegments.Select(s => s.transform.position.x));
        Assert.Equal(new Bounds(new Vector3(40f, 5f, 0f), new Vector3(80f, 11f, 5f)), LevelManager.Instance.LevelBounds);

        // Refresh keeps each foreground at its segment's x rather than laying all four entries end
        // to end.
        tool.Refresh();
        Assert.Equal(new[] { 0f, 0f, 40f, 40f }, tool.m_LevelSegments.Select(s => s.transform.position.x));
    }
}
