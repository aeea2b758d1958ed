/*
 * Builds a level's camera rig, season manager, player, fog points, haze and particle spawners from
 * plain GameObjects, then steps frames. The tests check which season camera shows and feeds the
 * post processor, and how the screen shake displaces the post processor and puts it back. They
 * also check how fog alpha follows the player between fog points, how camera and level sprites are
 * snapped to the pixel grid only while rendering, and how pollen and snow spawn and are removed.
 * The helpers mostly build objects inactive, set fields, then activate them, so start-up messages
 * see the fields already set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Season = DRALAVIA.CDralaviaSeasonManager.Season;

/// <summary>Season camera switch, screen shake, distance fog and haze, pixel snap.</summary>
public class CameraAndEffectsTests : GameTest
{
    /// <summary>
    /// Filled by AddCameraRig and read by AssertShowing and the tests; xUnit creates a new instance
    /// for each test, so each test sees only its own rig.
    /// </summary>
    CDralaviaCameraManager m_Cameras;
    Camera m_Start, m_Switch;
    CPixelPostProcessor m_Post;

    /// <summary>
    /// The child is made at the origin and then parented; a child of an inactive object stays
    /// inactive until that parent is activated, which the rig relies on.
    /// </summary>
    internal static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>The persistent game manager with the save manager it reads the slots from at the start.</summary>
    internal static CDralaviaGameManager AddGameManager()
    {
        CDralaviaMasterManager.Instance.AddManager<CSaveDataManager>("SaveDataManager");
        return new GameObject("GameManager").AddComponent<CDralaviaGameManager>();
    }

    /// <summary>
    /// The camera rig a level scene holds: both season cameras rendering to their textures (the start one a pixel
    /// camera, 180 pixels high at 32 a unit), the fog sprite under the start camera, the transition and the post
    /// processor with its shake controller; the level map point is not "1-1". The scene's objects wake together
    /// once their fields are set.
    /// </summary>
    void AddCameraRig(bool withFog = false)
    {
        AddGameManager().m_currentWorldMapPoint = "3-2";
        GameObject scene = new GameObject("Cameras");
        // While the root is inactive none of its components wake; activating it at the end runs
        // them after CameraStart, CameraSwitch and PostProcessor are assigned, so the manager
        // never starts with null cameras.
        scene.SetActive(false);
        m_Start = Child(scene, "CameraStart").AddComponent<Camera>();
        m_Start.transform.position = new Vector3(0f, 0f, -10f);
        m_Start.orthographic = true;
        // 2.8125 = 180 / 2 / 32, half the pixel height in units at 32 pixels a unit; the 640 by
        // 360 textures have twice that resolution.
        m_Start.orthographicSize = 2.8125f;
        m_Start.targetTexture = new RenderTexture(640, 360, 0);
        m_Switch = Child(scene, "CameraSwitch").AddComponent<Camera>();
        m_Switch.targetTexture = new RenderTexture(640, 360, 0);
        // StartAlpha 0.5 is the fog's value before any fog point, which the fog tests expect with
        // the player at x 0.
        if (withFog) Child(m_Start.gameObject, "Fog").AddComponent<SpriteRenderer>().gameObject.AddComponent<CFogBehaviour>().StartAlpha = 0.5f;
        Child(scene, "CameraTransition").AddComponent<CDralaviaCameraTransition>();
        m_Post = Child(scene, "PostProcessor").AddComponent<CPixelPostProcessor>();
        m_Post.gameObject.AddComponent<CCameraShakeController>();
        m_Cameras = Child(scene, "CameraManager").AddComponent<CDralaviaCameraManager>();
        m_Cameras.CameraStart = m_Start;
        m_Cameras.CameraSwitch = m_Switch;
        m_Cameras.PostProcessor = m_Post;
        scene.SetActive(true);
    }

    /// <summary>A prefab asset: an object of no scene that runs no messages until instantiated.</summary>
    internal static GameObject Prefab(string name, params Type[] components)
    {
        GameObject prefab = new GameObject(name, true);
        foreach (Type t in components) prefab.AddComponent(t);
        return prefab;
    }

    /// <summary>The level's season manager (season A first).</summary>
    static CDralaviaSeasonManager AddSeasons()
    {
        return new GameObject("SeasonManager").AddComponent<CDralaviaSeasonManager>();
    }

    /// <summary>The player as the level scene holds it, with the data managers it reads; the level manager hands it to the game manager.</summary>
    internal static CDralaviaCharacterBehavior AddPlayer(float x)
    {
        CDralaviaMasterManager.Instance.AddManager<CStaticDataManager>("StaticDataManager");
        CDralaviaMasterManager.Instance.AddManager<CDralaviaGameDataManager>("GameDataManager");
        GameObject fox = new GameObject("Player");
        fox.transform.position = new Vector3(x, 0f, 0f);
        fox.AddComponent<BoxCollider2D>();
        fox.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        fox.AddComponent<CDralaviaCorgiController>();
        CDralaviaCharacterBehavior player = fox.AddComponent<CDralaviaCharacterBehavior>();
        GameObject shapes = Child(fox, "Colliders");
        shapes.SetActive(false);
        player.JumpCollider = player.DuckCollider = shapes.AddComponent<BoxCollider2D>();
        new GameObject("LevelManager").AddComponent<LevelManager>();
        return player;
    }

    void AssertShowing(Camera active)
    {
        // Requires that exactly the given camera is on, that the post processor reads from it and
        // from its texture, and that no engine error has been logged by any step so far.
        Camera other = active == m_Start ? m_Switch : m_Start;
        Assert.True(active.enabled);
        Assert.False(other.enabled);
        Assert.Same(active, m_Post.ActiveCamera);
        Assert.Same(active.targetTexture, m_Post.Texture);
        Assert.Empty(StandInEngine.Errors);
    }

    // ---- Season camera switch ----

    [Fact]
    public void ASeasonSwitchRunsTheOneSecondTransitionAndTheWayBackIsInstant()
    {
        AddCameraRig();
        CDralaviaSeasonManager seasons = AddSeasons();
        StandInEngine.Step();
        AssertShowing(m_Start);

        seasons.SetSeason(Season.B);
        // At 55 frames after the switch the start camera is still showing; after 6 more (61 in
        // all) the switch camera is.
        StandInEngine.Step(55);
        AssertShowing(m_Start);
        StandInEngine.Step(6);
        AssertShowing(m_Switch);

        seasons.SetSeason(Season.A);
        // Checked without stepping: the way back to A swaps the cameras inside SetSeason.
        AssertShowing(m_Start);
    }

    [Fact]
    public void TheExtendedSwitchAlsoTransitionsBackAndAnInstantSwitchEndsOnTheNextFrame()
    {
        AddCameraRig();
        CDralaviaSeasonManager seasons = AddSeasons();
        seasons.ExtendedSeasonSwitch = true;
        StandInEngine.Step();

        seasons.SetSeason(Season.B);
        StandInEngine.Step(61);
        AssertShowing(m_Switch);
        seasons.SetSeason(Season.A);
        StandInEngine.Step(55);
        AssertShowing(m_Switch);
        StandInEngine.Step(6);
        AssertShowing(m_Start);

        // This direct DoSwitch call shows the switch camera after a single frame, against 61 for
        // the transition above.
        m_Cameras.DoSwitch(Season.B, Season.A, Season.B, true, false);
        StandInEngine.Step();
        AssertShowing(m_Switch);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheLevelStartPreparesTheStartCameraOnlyWithTheOptimizedSeasonCamera(bool optimized)
    {
        CGenerals.OptimizedSeasonCamera = optimized;
        AddCameraRig();
        // The cameras start the opposite way round, so only a preparation that enables the start
        // camera changes them; without the flag they stay as set.
        m_Start.enabled = false;
        m_Switch.enabled = true;

        m_Cameras.PreInitCameraTransition();
        StandInEngine.Step(7);
        Assert.Equal(optimized, m_Start.enabled);
        Assert.Equal(!optimized, m_Switch.enabled);
    }

    // ---- Screen shake ----

    static float Vibration()
    {
        // Reads InputManager's private m_vibration by reflection. A renamed field makes GetField
        // return null and this throw, and the unboxing cast needs the field to be a float.
        return (float)typeof(InputManager).GetField("m_vibration", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(InputManager.Instance);
    }

    [Fact]
    public void AScreenShakeMovesThePostProcessorWithVibrationAndEndsAfterHalfASecond()
    {
        AddCameraRig();
        // A non-zero rest position shows that the shake returns the post processor to its own
        // offset rather than to zero.
        m_Post.transform.localPosition = new Vector3(1f, 2f, -10f);
        StandInEngine.Step();

        m_Cameras.StartScreenShake();
        Assert.Equal(0.5f, Vibration());
        StandInEngine.Step();
        Assert.NotEqual(new Vector3(1f, 2f, -10f), m_Post.transform.localPosition);
        // One frame in, the post processor is off its rest position but by at most 0.15 units.
        Assert.True(Vector3.Distance(new Vector3(1f, 2f, -10f), m_Post.transform.localPosition) <= 0.15f);

        StandInEngine.Step(30);
        // After 31 frames, past the half second, it is back exactly and the vibration is 0.
        Assert.Equal(new Vector3(1f, 2f, -10f), m_Post.transform.localPosition);
        Assert.Equal(0f, Vibration());
    }

    [Fact]
    public void StopScreenShakeEndsItAtOnce()
    {
        AddCameraRig();
        m_Post.transform.localPosition = new Vector3(1f, 2f, -10f);
        StandInEngine.Step();
        m_Cameras.StartScreenShake();
        StandInEngine.Step(3);

        m_Cameras.StopScreenShake();
        // The stop restores position and vibration within the call, and the following frames do
        // not resume the shake.
        Assert.Equal(new Vector3(1f, 2f, -10f), m_Post.transform.localPosition);
        Assert.Equal(0f, Vibration());
        StandInEngine.Step(3);
        Assert.Equal(new Vector3(1f, 2f, -10f), m_Post.transform.localPosition);
    }

    // ---- Distance fog and haze ----

    static CDralaviaFogPoint AddFogPoint(float x, CDralaviaFogPoint.FogFadeType fade, float distance, float intensity)
    {
        // Unlike the rig, the point is active while its fields are set, so only messages after
        // Awake, such as Start on the next step, can rely on them.
        CDralaviaFogPoint point = new GameObject("FogPoint").AddComponent<CDralaviaFogPoint>();
        point.transform.position = new Vector3(x, 0f, 0f);
        point.fadeType = fade;
        point.Distance = distance;
        point.Intensity = intensity;
        return point;
    }

    static CHazeRenderer AddHaze(Material material)
    {
        GameObject haze = new GameObject("Haze");
        // Inactive while HazeMaterial is set, so the renderer already has it when it wakes at
        // SetActive(true).
        haze.SetActive(false);
        haze.AddComponent<CHazeRenderer>().HazeMaterial = material;
        haze.SetActive(true);
        return haze.GetComponent<CHazeRenderer>();
    }

    /// <summary>
    /// Worked values with start alpha 0.5. The FadeIn point at 10 ramps to 1 over 10 units, so x 13
    /// gives 0.5 + 0.3 × 0.5 = 0.65 and x 25 holds 1. The FadeOut point at 30 ramps to 0.2 over 5
    /// units, so x 32 gives 1 − 0.4 × 0.8 = 0.68 and x 40 holds 0.2. At x 0, before both points,
    /// the alpha stays 0.5.
    /// </summary>
    [Theory]
    [InlineData(0f, 0.5f)]
    [InlineData(13f, 0.65f)]
    [InlineData(25f, 1f)]
    [InlineData(32f, 0.68f)]
    [InlineData(40f, 0.2f)]
    public void TheFogFollowsThePlayerBetweenTheFogPointsAndReachesTheVisibleHaze(float playerX, float alpha)
    {
        AddCameraRig(withFog: true);
        CDralaviaCharacterBehavior player = AddPlayer(0f);
        AddFogPoint(30f, CDralaviaFogPoint.FogFadeType.FadeOut, 5f, 0.2f);
        AddFogPoint(10f, CDralaviaFogPoint.FogFadeType.FadeIn, 10f, 1f);
        Material hazeMaterial = new Material(Shader.Find("Sprites/Default"));
        CHazeRenderer seen = AddHaze(hazeMaterial), hidden = AddHaze(hazeMaterial);
        // Only this haze is told it became visible. The hidden one keeps alpha 1, and so does the
        // material both were given, since each haze renders with its own copy.
        seen.SendMessage("OnBecameVisible");
        StandInEngine.Step();

        player.transform.position = new Vector3(playerX, 0f, 0f);
        StandInEngine.Step();
        SpriteRenderer fog = m_Start.GetComponentInChildren<SpriteRenderer>();
        Assert.Equal(alpha, fog.color.a, 4);
        Assert.Equal(alpha, seen.GetComponent<SpriteRenderer>().material.color.a, 4);
        Assert.Equal(1f, hidden.GetComponent<SpriteRenderer>().material.color.a);
        Assert.Equal(1f, hazeMaterial.color.a);
    }

    [Fact]
    public void HazeHasItsOwnMaterialUntilItIsDestroyedAndHiddenHazeCatchesUpWhenSeen()
    {
        AddCameraRig(withFog: true);
        AddPlayer(0f);
        Material hazeMaterial = new Material(Shader.Find("Sprites/Default"));
        CHazeRenderer first = AddHaze(hazeMaterial), second = AddHaze(hazeMaterial);
        // Each haze swaps in its own material, neither the given one nor the other haze's.
        Material own = first.GetComponent<SpriteRenderer>().sharedMaterial;
        Assert.NotSame(hazeMaterial, own);
        Assert.NotSame(own, second.GetComponent<SpriteRenderer>().sharedMaterial);

        second.SendMessage("OnBecameVisible");
        // Destroying the first haze destroys its own material too (the bool check is false for a
        // destroyed object). The second, seen before the two frames, picks up the fog's 0.5 at x
        // 0.
        Object.Destroy(first.gameObject);
        StandInEngine.Step(2);
        Assert.False(own);
        Assert.Equal(0.5f, second.GetComponent<SpriteRenderer>().sharedMaterial.color.a);
        Assert.Empty(StandInEngine.Errors);
    }

    // ---- Pixel snap ----

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void WhileTheCameraRendersItAndTheLevelSpritesSitOnThePixelGrid(bool turnedOn)
    {
        CCameraPixelPerfectPositioning.TurnedOn = turnedOn;
        GameObject camera = new GameObject("CameraStart", typeof(Camera), typeof(CCameraPixelPerfectPositioning), typeof(CCameraEvents));
        camera.transform.position = new Vector3(1.55f, -2.3f, -10f);
        GameObject sprite = new GameObject("Tree", typeof(SpriteRenderer), typeof(CDralaviaLevelSprite));
        sprite.transform.position = new Vector3(0.7f, 0.51f, 0f);

        camera.SendMessage("OnPreRender");
        // Snapping goes to 1/32 steps and drops the fraction toward zero. 1.55 × 32 = 49.6 gives
        // 49 / 32 = 1.53125, and −2.3 × 32 = −73.6 gives −73 / 32 = −2.28125. The sprite's 22.4
        // and 16.32 give 0.6875 and 0.5. ActualCameraPosition keeps the unsnapped value either
        // way.
        Assert.Equal(turnedOn ? new Vector3(1.53125f, -2.28125f, -10f) : new Vector3(1.55f, -2.3f, -10f), camera.transform.position);
        Assert.Equal(new Vector3(1.55f, -2.3f, -10f), camera.GetComponent<CCameraPixelPerfectPositioning>().ActualCameraPosition);
        Assert.Equal(turnedOn ? new Vector3(0.6875f, 0.5f, 0f) : new Vector3(0.7f, 0.51f, 0f), sprite.transform.position);

        camera.SendMessage("OnPostRender");
        Assert.Equal(new Vector3(1.55f, -2.3f, -10f), camera.transform.position);
        Assert.Equal(new Vector3(0.7f, 0.51f, 0f), sprite.transform.position);
    }

    [Fact]
    public void ADisabledLevelSpriteIsNoLongerSnapped()
    {
        CCameraPixelPerfectPositioning.TurnedOn = true;
        // The camera here carries CCameraEvents without the positioning component, and the sprite
        // is disabled before the render message.
        GameObject camera = new GameObject("CameraStart", typeof(Camera), typeof(CCameraEvents));
        GameObject sprite = new GameObject("Tree", typeof(SpriteRenderer), typeof(CDralaviaLevelSprite));
        sprite.transform.position = new Vector3(0.7f, 0.51f, 0f);

        sprite.GetComponent<CDralaviaLevelSprite>().enabled = false;
        camera.SendMessage("OnPreRender");
        Assert.Equal(new Vector3(0.7f, 0.51f, 0f), sprite.transform.position);
    }

    // ---- Ambient pollen and snow ----

    /// <summary>A spawner as a level holds it: its particle prefab (a small sprite) and the two spawn-range markers.</summary>
    static T AddSpawner<T>(string name, Type effect, int cap) where T : MonoBehaviour
    {
        GameObject particle = Prefab(name, typeof(SpriteRenderer), effect);
        // The 8 by 8 pixel sprite at 32 pixels a unit is 0.25 units wide; it is made without a
        // texture.
        particle.GetComponent<SpriteRenderer>().sprite = Sprite.Create(null, new Rect(0f, 0f, 8f, 8f), new Vector2(0.5f, 0.5f), 32f);
        GameObject spawner = new GameObject(name + "Spawner");
        spawner.SetActive(false);
        T component = spawner.AddComponent<T>();
        // The prefab field is picked by name, and both spawner types take the cap through
        // m_maxPollenOnScreen. GetField without binding flags finds public fields only, and a
        // missing field returns null, so SetValue throws.
        typeof(T).GetField(name == "Pollen" ? "m_pollenPrefabs" : "m_snowPrefabs").SetValue(component, new[] { particle });
        typeof(T).GetField("m_maxPollenOnScreen").SetValue(component, cap);
        typeof(T).GetField("m_minSpawn").SetValue(component, Child(spawner, "Min").transform);
        typeof(T).GetField("m_maxSpawn").SetValue(component, Child(spawner, "Max").transform);
        // Activated last, so the spawner wakes with prefabs, cap and both range markers set.
        spawner.SetActive(true);
        return component;
    }

    [Fact]
    public void PollenKeepsItsCapRisesSwayingSpawnsOnTheSideThePlayerWalksToAndGoesAboveTheScreen()
    {
        AddCameraRig();
        AddPlayer(0f);
        CDralaviaPollenSpawner spawner = AddSpawner<CDralaviaPollenSpawner>("Pollen", typeof(CDralaviaPollenEffect), 5);
        StandInEngine.Step(150);
        // After 150 frames the count sits at the cap of 5, not above it.
        Assert.Equal(5, Object.FindObjectsOfType<CDralaviaPollenEffect>().Length);

        CDralaviaPollenEffect pollen = Object.FindObjectsOfType<CDralaviaPollenEffect>().OrderBy(p => Mathf.Abs(p.transform.position.x)).First();
        Vector3 before = pollen.transform.position;
        float t0 = Time.time;
        StandInEngine.Step(30);
        // Expected drift over the 30 frames. Sideways it is the change of the sine between the two
        // times, m_amplitude × (sin(2πf·t) − sin(2πf·t0)); upward it is m_speed × (t − t0). The
        // motion is a steady climb with a sine offset.
        float sway = pollen.m_amplitude * (Mathf.Sin(2f * Mathf.PI * pollen.m_frequency * Time.time) - Mathf.Sin(2f * Mathf.PI * pollen.m_frequency * t0));
        Assert.Equal(before.x + sway, pollen.transform.position.x, 3);
        Assert.Equal(before.y + pollen.m_speed * (Time.time - t0), pollen.transform.position.y, 3);
        Assert.InRange(pollen.m_speed, 0.3f, 1f);

        // With the player walking right and the cap raised from 5 to 15, exactly 10 new pollen
        // appear within 11 frames. They lie between x −0.6 and 20.6, each with m_DestDist 20.
        StandInEngine.PressKey(KeyCode.RightArrow);
        StandInEngine.Step();
        spawner.m_maxPollenOnScreen = 15;
        var seen = new HashSet<CDralaviaPollenEffect>(Object.FindObjectsOfType<CDralaviaPollenEffect>());
        StandInEngine.Step(11);
        CDralaviaPollenEffect[] spawned = Object.FindObjectsOfType<CDralaviaPollenEffect>().Where(p => !seen.Contains(p)).ToArray();
        Assert.Equal(10, spawned.Length);
        Assert.All(spawned, p => Assert.InRange(p.transform.position.x, -0.6f, 20.6f));
        Assert.All(spawned, p => Assert.Equal(20f, p.m_DestDist));

        // With the camera 20 units down, all tracked pollen is above the screen and destroyed, and
        // the pollen present afterwards lies below −17, near the new view.
        m_Start.transform.position = new Vector3(0f, -20f, -10f);
        StandInEngine.Step(2);
        Assert.All(spawned, p => Assert.False(p));
        Assert.All(Object.FindObjectsOfType<CDralaviaPollenEffect>(), p => Assert.True(p.transform.position.y < -17f));
    }

    [Fact]
    public void SnowFillsTheScreenAtOnceFallsAndIsRemovedBelowTheScreenOrFarFromThePlayer()
    {
        AddCameraRig();
        CDralaviaCharacterBehavior player = AddPlayer(0f);
        AddSpawner<CDralaviaSnowSpawner>("Snow", typeof(CDralaviaSnowEffect), 4);
        // Snow reaches its cap of 4 within 20 frames, placed inside x −10 to 10 and y −1.1 to 3
        // around the camera at the origin.
        StandInEngine.Step(20);
        CDralaviaSnowEffect[] flakes = Object.FindObjectsOfType<CDralaviaSnowEffect>();
        Assert.Equal(4, flakes.Length);
        Assert.All(flakes, f => Assert.InRange(f.transform.position.x, -10f, 10f));
        Assert.All(flakes, f => Assert.InRange(f.transform.position.y, -1.1f, 3f));

        float[] heights = flakes.Select(f => f.transform.position.y).ToArray();
        StandInEngine.Step(10);
        // Every flake is lower after 10 more frames.
        Assert.All(flakes.Zip(heights, (f, y) => f.transform.position.y < y), Assert.True);

        // With the camera 20 units up, the old flakes are below the screen and destroyed, and 4
        // new ones appear above y 17.
        m_Start.transform.position = new Vector3(0f, 20f, -10f);
        StandInEngine.Step(5);
        Assert.All(flakes, f => Assert.False(f));
        Assert.Equal(4, Object.FindObjectsOfType<CDralaviaSnowEffect>().Length);
        Assert.All(Object.FindObjectsOfType<CDralaviaSnowEffect>(), f => Assert.True(f.transform.position.y > 17f));

        flakes = Object.FindObjectsOfType<CDralaviaSnowEffect>();
        // Moving the player 40 units away removes these flakes, although the camera has not moved.
        player.transform.position = new Vector3(40f, player.transform.position.y, 0f);
        StandInEngine.Step(2);
        Assert.All(flakes, f => Assert.False(f));
    }
}
