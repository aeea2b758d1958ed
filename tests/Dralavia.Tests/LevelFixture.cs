using System;
using System.Linq;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Builds what a level scene holds, the way the scene holds it: the boot objects and managers, the
/// HUD under "HUD_UI", the player with its controller and abilities, ground, checkpoints, the
/// season manager and the level manager. Each part is plain; a test adds what its job looks up.
/// </summary>
public static class LevelFixture
{
    public const int PlayerLayer = 9, Platforms = 8, PlatformsB = 25, Enemies = 13, PlayerProjectiles = 16;

    /// <summary>The boot scene's persistent objects and the managers in the order CDralaviaGameInit adds them.</summary>
    public static CDralaviaGameManager Boot()
    {
        var game = new GameObject("GameManager").AddComponent<CDralaviaGameManager>();
        new GameObject("InputManager").AddComponent<InputManager>();
        var mixer = new GameObject("AudioMixer", typeof(CDontDestroyOnLoad)).AddComponent<CDralaviaAudioMixer>();
        mixer.m_audioSnapshots = Array.ConvertAll(new[] { "ingame", "season_active", "death" }, n => new AudioMixerSnapshot { name = n });
        CDralaviaMasterManager.Instance.AddManager<CLogicManager>("LogicManager");
        CDralaviaMasterManager.Instance.AddManager<CLanguageManager>("LanguageManager");
        CLanguageManager.Instance.Init();
        CDralaviaMasterManager.Instance.AddManager<CSaveDataManager>("SaveDataManager");
        CDralaviaMasterManager.Instance.AddManager<CDralaviaGameDataManager>("GameDataManager");
        CDralaviaMasterManager.Instance.AddManager<CAudioManager>("AudioManager");
        CDralaviaMasterManager.Instance.AddManager<CDralaviaAchievementManager>("AchievementManager");
        CDralaviaMasterManager.Instance.AddManager<CStaticDataManager>("StaticDataManager");
        StandInEngine.Step();
        return game;
    }

    static Transform s_Scene;

    /// <summary>
    /// A scene load: what build makes goes under one root that wakes once all of it exists, in the
    /// order it was made, so that Awake finds the scene's other objects as the engine's load does.
    /// </summary>
    public static void LoadScene(Action build)
    {
        var root = new GameObject("Level");
        root.SetActive(false);
        s_Scene = root.transform;
        try { build(); }
        finally { s_Scene = null; }
        root.SetActive(true);
    }

    /// <summary>An object built inactive, filled by the caller, then activated (or woken with its scene).</summary>
    public static GameObject Build(string name, Vector3 position, Action<GameObject> fill, Transform parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        parent = parent ?? s_Scene;
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = position;
        fill(go);
        go.SetActive(true);
        return go;
    }

    public static GameObject Child(Transform parent, string name, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent, false);
        return go;
    }

    static T Child<T>(Transform parent, string name) where T : Component
    {
        return Child(parent, name, typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// HUD_UI: child 0 holds "HUD" (its child 0 the panel with "InfoBox" and "WhiteFlash", then coins,
    /// hearts, mana with its upgrade bar, arrows and potion) and "PauseSplash"; the last four children are the prompt buttons
    /// Info, Confirm, Abort, Skip. The GUI manager finds it all by name in InitHUD.
    /// </summary>
    public static CDralaviaGUIManager Hud()
    {
        var root = new GameObject("HUD_UI").transform;
        Transform canvas = Child(root, "Canvas").transform;
        Transform hud = Child(canvas, "HUD").transform;
        Child(canvas, "PauseSplash").SetActive(false);

        Transform panel = Child(hud, "Panel").transform;
        Transform info = Child(panel, "InfoBox").transform;
        foreach (string entry in new[] { "SeedIcon", "ManaOre", "Grindstone" }) Child<Text>(Child(info, entry).transform, "Count");
        info.gameObject.SetActive(false);
        Child(panel, "WhiteFlash", typeof(Image)).SetActive(false);
        Child<Text>(Child(hud, "Coins").transform, "CoinsText");

        Build("Health", Vector3.zero, go =>
        {
            var health = go.AddComponent<CDralaviaUIHealth>();
            health.SpriteHealthFull = new Sprite { name = "full" };
            health.SpriteHealthHalf = new Sprite { name = "half" };
            health.SpriteHealthEmpty = new Sprite { name = "empty" };
            health.HealthSprites = new SpriteRenderer[10];
            for (int i = 0; i < 10; i++) health.HealthSprites[i] = Child<SpriteRenderer>(go.transform, "Heart" + i);
        }, hud);
        Build("Mana", Vector3.zero, go =>
        {
            var mana = go.AddComponent<CDralaviaUIMana>();
            mana.ManaFillImage = Child(go.transform, "Fill", typeof(Image), typeof(Animator)).GetComponent<Image>();
            mana.ManaFillRedImage = Child<Image>(go.transform, "FillRed");
            mana.m_emptyEffect = Child<Animator>(go.transform, "Empty");
            var upgrade = Child(go.transform, "UpgradeBar", typeof(RectTransform), typeof(Image)).AddComponent<CDralaviaUpgradeSeasonbar>();
            upgrade.m_upgdateStates = new[] { 1f, 1.4f, 1.8f }.Select((w, i) => new CDralaviaUpgradeSeasonbar.CUpgrageState { m_stateID = i, m_width = w, m_xPos = w / 2f }).ToArray();
        }, hud);
        Build("Arrows", Vector3.zero, go =>
        {
            var arrows = go.AddComponent<CDralaviaUIArrows>();
            arrows.ArrowUI = Child<Image>(go.transform, "Arrow");
            arrows.UIAnimator = go.AddComponent<Animator>();
            arrows.m_arrowSelectVis = Slots(go.transform, "ArrowSelect", 4);
            arrows.ArrowStandard = new Sprite { name = "standard" };
            arrows.ArrowGreen = new Sprite { name = "green" };
            arrows.ArrowRed = new Sprite { name = "red" };
            arrows.ArrowBlue = new Sprite { name = "blue" };
        }, hud);
        Build("Potion", Vector3.zero, go =>
        {
            var potion = go.AddComponent<CDralaviaUIPotion>();
            potion.PotionUI = Child<Image>(go.transform, "Bottle");
            potion.UIAnimator = go.AddComponent<Animator>();
            potion.m_potionSelectVis = Slots(go.transform, "PotionSelect", 4);
            potion.m_potionFrame = Child(go.transform, "Frame").transform;
            potion.EmptyPotion = new Sprite { name = "empty" };
            potion.Potions = new Sprite[10];
            for (int i = 0; i < potion.Potions.Length; i++) potion.Potions[i] = new Sprite { name = ((EPotionType)i).ToString() };
        }, hud);

        foreach (string button in new[] { "Info", "Confirm", "Abort", "Skip" })
        {
            Child<Text>(Child(root, button).transform, "Label");
            root.Find(button).gameObject.SetActive(false);
        }

        CDralaviaGUIManager gui = null;
        Build("GUIManager", Vector3.zero, go =>
        {
            gui = go.AddComponent<CDralaviaGUIManager>();
            gui.m_autoSave = Child(go.transform, "AutoSave", typeof(Animator));
            gui.m_autoSave.SetActive(false);
        });
        return gui;
    }

    /// <summary>count slots, each with its highlight as child 0.</summary>
    static Transform Slots(Transform parent, string name, int count)
    {
        Transform slots = Child(parent, name).transform;
        for (int i = 0; i < count; i++) Child(Child(slots, "Slot" + i).transform, "Highlight");
        return slots;
    }

    /// <summary>A static collider on a layer: ground (8), season-B ground (25) and the like.</summary>
    public static BoxCollider2D Ground(Vector3 center, Vector2 size, int layer = Platforms)
    {
        BoxCollider2D box = null;
        Build("Ground", center, go => { go.layer = layer; box = go.AddComponent<BoxCollider2D>(); box.size = size; });
        return box;
    }

    /// <summary>
    /// The player as the level scene holds it: tagged and on the Player layer, a kinematic body, box
    /// collider, CDralaviaCorgiController on platforms 8 and one-way 11 and 20 (moving), the behaviour, animator and
    /// renderer, melee with its hit zone child, the bow with its four arrow kinds, the potions and the
    /// zipline hand (a trigger just below the centre).
    /// </summary>
    public static CDralaviaCharacterBehavior Player(Vector3 position)
    {
        CDralaviaCharacterBehavior player = null;
        Build("Player", position, go =>
        {
            go.tag = "Player";
            go.layer = PlayerLayer;
            go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
            var controller = go.AddComponent<CDralaviaCorgiController>();
            controller.PlatformMask = 1 << Platforms;
            controller.OneWayPlatformMask = (1 << 11) | (1 << 20);
            go.AddComponent<Animator>();
            go.AddComponent<SpriteRenderer>();
            player = go.AddComponent<CDralaviaCharacterBehavior>();
            player.DuckCollider = Child<BoxCollider2D>(go.transform, "DuckCollider");
            player.DuckCollider.size = new Vector2(1f, 1f);
            player.DuckCollider.offset = new Vector2(0f, -0.5f);
            player.DuckCollider.enabled = false;
            player.JumpCollider = Child<BoxCollider2D>(go.transform, "JumpCollider");
            player.JumpCollider.size = new Vector2(1f, 1.5f);
            player.JumpCollider.offset = new Vector2(0f, -0.25f);
            player.JumpCollider.enabled = false;
            player.CenterObject = Child(go.transform, "Center");
            player.SeasonChangeEffect = Prefab("SeasonChangeEffect", typeof(CAutoDestruct));
            player.HurtEffect = Prefab("HurtEffect", typeof(ParticleSystem)).GetComponent<ParticleSystem>();

            var melee = go.AddComponent<CDralaviaCharacterMelee>();
            melee.MeleeCollider = Child(go.transform, "MeleeCollider", typeof(BoxCollider2D), typeof(CDralaviaMeleeWeapon));
            melee.MeleeCollider.transform.localPosition = new Vector3(1f, 0f, 0f);
            melee.MeleeCollider.GetComponent<BoxCollider2D>().isTrigger = true;
            melee.MeleeCollider.GetComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
            melee.MeleeCollider.layer = 31;
            var weapon = melee.MeleeCollider.GetComponent<CDralaviaMeleeWeapon>();
            weapon.CollisionMask = 1 << Enemies;
            weapon.Owner = go;
            melee.StompAttackEffect = Prefab("StompEffect", typeof(CAutoDestruct));

            var bow = Child<CDralaviaBow>(go.transform, "Bow");
            bow.ProjectileFireLocation = Child(bow.transform, "FireLocation").transform;
            bow.ProjectileFireLocation.localPosition = new Vector3(1f, 0f, 0f);
            bow.Projectile = Arrow("Arrow", CDralaviaBow.ArrowType.Standard);
            bow.ProjectileGreen = Arrow("ArrowGreen", CDralaviaBow.ArrowType.Spread);
            bow.ProjectileRed = Arrow("ArrowRed", CDralaviaBow.ArrowType.Fire);
            bow.ProjectileBlue = Boomerang();
            bow.FireRatesGreen = new[] { 0.3f, 0.3f };
            bow.FireRatesRed = new[] { 0.2f, 0.2f, 0.2f };
            bow.FireRatesBlue = new[] { 0.3f };
            bow.FireRateResetGreen = bow.FireRateResetRed = bow.FireRateResetBlue = 1f;
            bow.MaxProjectilesBlue = 3;
            go.AddComponent<CDralaviaCharacterShoot>();

            go.AddComponent<CDralaviaCharacterPotion>().PrefabPotionFire = PotionEffect("PotionFire", typeof(CDralaviaPotionFire));

            GameObject hand = Child(go.transform, "Zipline", typeof(CapsuleCollider2D));
            hand.GetComponent<CapsuleCollider2D>().isTrigger = true;
            hand.GetComponent<CapsuleCollider2D>().size = new Vector2(0.6f, 0.6f);
            hand.GetComponent<CapsuleCollider2D>().offset = new Vector2(0f, -0.2f);
            hand.AddComponent<CDralaviaCharacterZipline>().Root = go;
        });
        return player;
    }

    /// <summary>
    /// A potion's effect prefab: it deactivates itself after two seconds (and counts again when
    /// reused); its child is the potion's hit zone, dealing 30 to what it touches on the enemy layer.
    /// </summary>
    public static GameObject PotionEffect(string name, Type potionType)
    {
        GameObject effect = Prefab(name, typeof(CAutoDestruct));
        effect.GetComponent<CAutoDestruct>().DestructType = CAutoDestruct.EDestructType.Deactivate;
        effect.GetComponent<CAutoDestruct>().LifeTime = 2f;
        effect.GetComponent<CAutoDestruct>().Reinit = true;
        var hit = new GameObject("Hit", true);
        hit.transform.SetParent(effect.transform, false);
        hit.layer = PlayerProjectiles;
        hit.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        var box = hit.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(4f, 2f);
        var potion = (CDralaviaPotion)hit.AddComponent(potionType);
        potion.Damage = 30;
        potion.CollisionMask = 1 << Enemies;
        return effect;
    }

    /// <summary>
    /// The flying player of the shooter levels, as its scene holds it: tagged and on the Player
    /// layer with a kinematic body, the controller's box collider, its hit circle (a trigger), the
    /// "Body" sprite child, and level bounds of x -6..6 and y -3..3 around the camera.
    /// </summary>
    public static CDralaviaCharacterControllerShooter Shooter(Vector3 position)
    {
        CDralaviaCharacterControllerShooter shooter = null;
        Build("Player", position, go =>
        {
            go.tag = "Player";
            go.layer = PlayerLayer;
            go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
            var hit = go.AddComponent<CircleCollider2D>();
            hit.isTrigger = true;
            hit.radius = 0.4f;
            go.AddComponent<CDralaviaCorgiController>().PlatformMask = 1 << Platforms;
            go.AddComponent<Animator>();
            Child(go.transform, "Body", typeof(SpriteRenderer));
            shooter = go.AddComponent<CDralaviaCharacterControllerShooter>();
            shooter.m_levelBounds.m_minSize = new Vector2(-6f, -3f);
            shooter.m_levelBounds.m_maxSize = new Vector2(6f, 3f);
            shooter.CenterObject = Child(go.transform, "Center");
        });
        return shooter;
    }

    /// <summary>The shooter level's main camera, scrolling right at 2 units a second.</summary>
    public static CDralaviaCameraMover ScrollingCamera(Vector3 position)
    {
        CDralaviaCameraMover mover = null;
        Build("Main Camera", position, go =>
        {
            go.tag = "MainCamera";
            go.AddComponent<Camera>();
            mover = go.AddComponent<CDralaviaCameraMover>();
            mover.CameraMinimalYPos = position.y;
        });
        return mover;
    }

    /// <summary>A prefab: a template in no scene that runs no messages until instantiated.</summary>
    public static GameObject Prefab(string name, params Type[] components)
    {
        var go = new GameObject(name, true);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>An arrow prefab: a trigger on the player projectile layer that flies and hits enemies and ground.</summary>
    public static SimpleProjectile Arrow(string name, CDralaviaBow.ArrowType type)
    {
        GameObject go = Prefab(name, typeof(Rigidbody2D), typeof(BoxCollider2D));
        go.layer = PlayerProjectiles;
        go.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        go.GetComponent<BoxCollider2D>().isTrigger = true;
        go.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.2f);
        var arrow = go.AddComponent<SimpleProjectile>();
        arrow.Speed = 20f;
        arrow.Damage = 10;
        arrow.OnScreenCheck = false;
        arrow.CollisionMask = (1 << Enemies) | (1 << Platforms);
        arrow.m_type = type;
        return arrow;
    }

    /// <summary>The boomerang arrow: out 4 units, back on its arc, and caught again by the player.</summary>
    public static CDralaviaProjectileBoomerang Boomerang()
    {
        GameObject go = Prefab("ArrowBlue", typeof(Rigidbody2D), typeof(BoxCollider2D));
        go.layer = PlayerProjectiles;
        go.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        go.GetComponent<BoxCollider2D>().isTrigger = true;
        go.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        var arrow = go.AddComponent<CDralaviaProjectileBoomerang>();
        arrow.Speed = 10f;
        arrow.Damage = 10;
        arrow.forwardDistance = 4f;
        arrow.returnDistance = 3f;
        arrow.CollisionMask = (1 << Enemies) | (1 << PlayerLayer);
        arrow.m_type = CDralaviaBow.ArrowType.Boomerang;
        return arrow;
    }

    /// <summary>Something on the enemy layer with health, as an enemy's hit box holds it.</summary>
    public static Health Target(Vector3 position, int health = 100)
    {
        Health target = null;
        Build("Target", position, go =>
        {
            go.layer = Enemies;
            go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
            target = go.AddComponent<Health>();
            target.InitialHealth = health;
        });
        return target;
    }

    /// <summary>
    /// The season cameras under the camera manager, the camera transition and the post processor
    /// whose object carries the screen shake.
    /// </summary>
    public static CDralaviaCameraManager Cameras()
    {
        new GameObject("CameraTransition").AddComponent<CameraTransitions.CameraTransition>();
        CDralaviaCameraManager cameras = null;
        Build("Cameras", Vector3.zero, go =>
        {
            cameras = go.AddComponent<CDralaviaCameraManager>();
            cameras.CameraStart = Child<Camera>(go.transform, "CameraA");
            cameras.CameraSwitch = Child<Camera>(go.transform, "CameraB");
            cameras.PostProcessor = Child(go.transform, "PostProcessor", typeof(CPixelPostProcessor), typeof(CCameraShakeController)).GetComponent<CPixelPostProcessor>();
        });
        return cameras;
    }

    public static T CheckPoint<T>(string name, Vector3 position, int order) where T : CheckPoint
    {
        T checkpoint = null;
        Build(name, position, go => { checkpoint = go.AddComponent<T>(); checkpoint.OrderId = order; });
        return checkpoint;
    }

    /// <summary>The season manager with season A and B, as a level holds it.</summary>
    public static CDralaviaSeasonManager Seasons(CDralaviaSeasonManager.Season a = CDralaviaSeasonManager.Season.A,
        CDralaviaSeasonManager.Season b = CDralaviaSeasonManager.Season.B)
    {
        CDralaviaSeasonManager seasons = null;
        Build("SeasonManager", Vector3.zero, go =>
        {
            seasons = go.AddComponent<CDralaviaSeasonManager>();
            seasons.SeasonA = a;
            seasons.SeasonB = b;
        });
        return seasons;
    }

    public static CDralaviaLevelManager LevelManager()
    {
        CDralaviaLevelManager level = null;
        Build("LevelManager", Vector3.zero, go => level = go.AddComponent<CDralaviaLevelManager>());
        return level;
    }

    /// <summary>
    /// A whole level: boot, the HUD started (the loading router adds the HUD before a level), then the
    /// level scene with its level manager (which wakes first), ground of both seasons (layers 8 and 25)
    /// from x -20 to 20 at y 0, the player, a checkpoint at x 0 and the season manager; one frame runs
    /// the Starts. beforeLoad runs after the boot, where the game sets up the save data.
    /// </summary>
    public static CDralaviaCharacterBehavior Level(Action beforeLoad = null)
    {
        Boot();
        if (beforeLoad != null) beforeLoad();
        Hud();
        StandInEngine.Step();
        CDralaviaCharacterBehavior player = null;
        LoadScene(() =>
        {
            LevelManager();
            Ground(new Vector3(0f, -0.5f, 0f), new Vector2(40f, 1f));
            Ground(new Vector3(0f, -0.5f, 0f), new Vector2(40f, 1f), PlatformsB);
            player = Player(new Vector3(0f, 1f, 0f));
            CheckPoint<CDralaviaCheckPoint>("Start", new Vector3(0f, 1f, 0f), 0);
            Seasons();
        });
        StandInEngine.Step();
        return player;
    }
}
