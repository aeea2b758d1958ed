/*
 * Builds a level piece by piece for the enemy tests, then steps frames and checks the results.
 * EnemyLevel adds the managers, the game manager with a save slot of a chosen difficulty, the
 * cameras and the season manager. It then adds the player, floors, walls, coins, projectiles,
 * melee hit zones, start triggers and enemies laid out as their prefabs are. EnemyTests checks
 * balancing values, patrol and flight, attacks, hit flicker, death with coins and sound, timed
 * respawn, and checkpoint restoring. Start must run first, since it creates the inactive root that
 * Prefab, Coin, Projectile and EnemyPrefab parent their templates under.
 */
using System;
using System.Linq;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;

/// <summary>
/// The parts of a level scene the enemies and level objects look up: the managers as CDralaviaGameInit adds
/// them, the game manager, the player, the level manager, the season manager, the camera and the ground;
/// and enemies built as their prefabs hold them.
/// </summary>
static class EnemyLevel
{
    /// <summary>
    /// Layer indices the helpers assign and build masks from as 1 &lt;&lt; layer: Ground gives 256,
    /// PlayerLayer 512 and EnemyLayer 8192. Other layers appear only as literals (12, 16, 18, 20,
    /// 31).
    /// </summary>
    public const int Ground = 8, PlayerLayer = 9, EnemyLayer = 13;
    /// <summary>
    /// Null until Start runs, and replaced by each Start call.
    /// </summary>
    static GameObject s_Prefabs;

    /// <summary>Managers, game manager with a slot in play, camera on the start position, season manager.</summary>
    public static void Start(int difficulty = 2)
    {
        CDralaviaMasterManager.Instance.AddManager<CSaveDataManager>("SaveDataManager");
        CDralaviaMasterManager.Instance.AddManager<CDralaviaGameDataManager>("GameDataManager");
        CDralaviaMasterManager.Instance.AddManager<CAudioManager>("AudioManager");
        CDralaviaMasterManager.Instance.AddManager<CStaticDataManager>("StaticDataManager");
        new GameObject("GameManager").AddComponent<CDralaviaGameManager>();
        new GameObject("InputManager").AddComponent<InputManager>();
        // The mixer gets two snapshots, named "ingame" and "death", built from their names alone.
        new GameObject("AudioMixer").AddComponent<CDralaviaAudioMixer>().m_audioSnapshots = Array.ConvertAll(new[] { "ingame", "death" },
            n => new UnityEngine.Audio.AudioMixerSnapshot { name = n });
        // Slot 0 holds a save whose only field set is the chosen difficulty.
        CDralaviaGameDataManager.Instance.SetSaveData(new SaveGameData { Difficulty = difficulty }, 0);
        s_Prefabs = new GameObject("Prefabs");
        s_Prefabs.SetActive(false);

        // The cameras sit under an inactive root while the manager is given both, so it wakes with
        // them set. The start camera is tagged MainCamera, the tag Camera.main looks up.
        GameObject cameras = Inactive("Cameras");
        Camera start = new GameObject("CameraStart").AddComponent<Camera>();
        start.orthographic = true;
        start.transform.position = new Vector3(0f, 2f, -10f);
        start.tag = "MainCamera";
        start.transform.SetParent(cameras.transform);
        Camera seasonB = new GameObject("CameraSwitch").AddComponent<Camera>();
        seasonB.transform.SetParent(cameras.transform);
        CDralaviaCameraManager manager = cameras.AddComponent<CDralaviaCameraManager>();
        manager.CameraStart = start;
        manager.CameraSwitch = seasonB;
        cameras.SetActive(true);
        new GameObject("SeasonManager").AddComponent<CDralaviaSeasonManager>();
    }

    /// <summary>The player (tag and layer Player) with its controller, and the level manager that finds it.</summary>
    public static CharacterBehavior Player(float x, float y = 0f) { return Player<CharacterBehavior>(x, y); }

    /// <summary>The player with the game's own character behaviour, where level objects look for that.</summary>
    public static CDralaviaCharacterBehavior FoxPlayer(float x, float y = 0f) { return Player<CDralaviaCharacterBehavior>(x, y); }

    /// <summary>
    /// Builds the player inactive and activates it only once collider, body, controller and
    /// behaviour are in place; the level manager is created after that, with the player already
    /// active. The 0.8 by 1.4 box with offset 0.7 spans y to y + 1.4, so the player stands on a
    /// floor whose top is at y.
    /// </summary>
    static T Player<T>(float x, float y) where T : CharacterBehavior
    {
        GameObject player = Inactive("Player");
        player.tag = "Player";
        player.layer = PlayerLayer;
        player.transform.position = new Vector3(x, y, 0f);
        player.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1.4f);
        player.GetComponent<BoxCollider2D>().offset = new Vector2(0f, 0.7f);
        player.AddComponent<Rigidbody2D>().isKinematic = true;
        player.AddComponent<Animator>();
        CDralaviaCorgiController controller = player.AddComponent<CDralaviaCorgiController>();
        // Layers 8 and 18 as one mask, (1 << 8) | (1 << 18) = 262400; one-way platforms are on
        // layer 20.
        controller.PlatformMask = (1 << Ground) | (1 << 18);
        controller.OneWayPlatformMask = 1 << 20;
        T behavior = player.AddComponent<T>();
        // Only the game's own behaviour gets the duck and jump templates; with a plain
        // CharacterBehavior, fox is null and they are skipped.
        CDralaviaCharacterBehavior fox = behavior as CDralaviaCharacterBehavior;
        if (fox != null)
        {
            fox.DuckCollider = SizeTemplate(player, "DuckCollider", new Vector2(0.8f, 0.8f), new Vector2(0f, 0.4f));
            fox.JumpCollider = SizeTemplate(player, "JumpCollider", new Vector2(0.8f, 1f), new Vector2(0f, 0.7f));
        }
        player.SetActive(true);
        LevelManager level = new GameObject("LevelManager").AddComponent<LevelManager>();
        // Bounds centred on the origin, 100 by 40: x from −50 to 50 and y from −20 to 20.
        level.LevelBounds = new Bounds(Vector3.zero, new Vector3(100f, 40f, 0f));
        level.m_coinPrefabsGold = Coin("CoinGold");
        level.m_coinPrefabsSilver = Coin("CoinSilver");
        level.m_coinPrefabsCopper = Coin("CoinCopper");
        return behavior;
    }

    /// <summary>A disabled box on a child, whose size and offset the player's collider takes on.</summary>
    static BoxCollider2D SizeTemplate(GameObject player, string name, Vector2 size, Vector2 offset)
    {
        GameObject child = new GameObject(name);
        // SetParent with false keeps the zero local position, so the box is centred on the player;
        // disabled, it never collides itself.
        child.transform.SetParent(player.transform, false);
        BoxCollider2D box = child.AddComponent<BoxCollider2D>();
        box.size = size;
        box.offset = offset;
        box.enabled = false;
        return box;
    }

    /// <summary>A floor of layer 8 whose top is at y, from x0 to x1.</summary>
    public static GameObject Floor(float x0, float x1, float y = 0f, int layer = Ground)
    {
        GameObject floor = new GameObject("Floor") { layer = layer };
        // Example: Floor(−6, 4) is centred at x −1, 10 wide and 1 high, centred at y −0.5, so its
        // top is at 0.
        floor.transform.position = new Vector3((x0 + x1) / 2f, y - 0.5f, 0f);
        floor.AddComponent<BoxCollider2D>().size = new Vector2(x1 - x0, 1f);
        return floor;
    }

    static GameObject Coin(string name)
    {
        GameObject coin = Prefab(name, typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(CDralaviaCoin));
        coin.GetComponent<CircleCollider2D>().isTrigger = true;
        return coin;
    }

    /// <summary>A checkpoint the player shoots; the arrow's hit captures the level state.</summary>
    public static void ShootCheckpoint(float x)
    {
        CDralaviaCheckPointShooter checkpoint = new GameObject("Checkpoint").AddComponent<CDralaviaCheckPointShooter>();
        checkpoint.transform.position = new Vector3(x, 0f, 0f);
        // The arrow passed as the damage source is a bare object on layer 16.
        checkpoint.TakeDamage(10, new GameObject("Arrow") { layer = 16 }, DamageType.Normal);
    }

    /// <summary>The player dies; the level respawns it 2 s later and tells the respawn listeners.</summary>
    public static void KillPlayerAndRespawn()
    {
        bool respawned = false;
        // The handler is subscribed before KillPlayer and stays subscribed. Up to 200 frames are
        // stepped, and a failure lists every engine error.
        LevelManager.Instance.OnPlayerRespawnedAtCheckpoint += () => respawned = true;
        LevelManager.Instance.KillPlayer();
        Assert.True(StepUntil(() => respawned, 200), "no respawn: " + string.Join("\n", StandInEngine.Errors));
    }

    /// <summary>Runs frames until the condition holds; false if it never did.</summary>
    public static bool StepUntil(Func<bool> condition, int maxFrames)
    {
        // The condition is checked before each frame and once more after the loop. A condition
        // already true steps no frame, and maxFrames 0 only checks.
        for (int i = 0; i < maxFrames && !condition(); i++) StandInEngine.Step();
        return condition();
    }

    /// <summary>A projectile prefab that hits the player layer: trigger collider, kinematic body, damage and speed.</summary>
    public static T Projectile<T>(int damage, float speed) where T : SimpleProjectile
    {
        GameObject prefab = Prefab(typeof(T).Name, typeof(CircleCollider2D), typeof(Rigidbody2D));
        prefab.layer = 12;
        prefab.GetComponent<CircleCollider2D>().isTrigger = true;
        prefab.GetComponent<CircleCollider2D>().radius = 0.2f;
        prefab.GetComponent<Rigidbody2D>().isKinematic = true;
        T projectile = prefab.AddComponent<T>();
        projectile.Damage = damage;
        projectile.Speed = speed;
        // 1 << 9 = 512, so the projectile collides with the player layer only.
        projectile.CollisionMask = 1 << PlayerLayer;
        return projectile;
    }

    /// <summary>The player's melee hit zone, off until an attack switches it on, hitting the enemy layer.</summary>
    public static GameObject Melee(CharacterBehavior player, CDralaviaMeleeWeapon.MeleeType type)
    {
        GameObject melee = new GameObject("MeleeCollider") { layer = 31 };
        // Starts inactive; each SetActive(true) is one swing, placed 0.8 to the right of the
        // player and 0.7 up.
        melee.SetActive(false);
        melee.transform.SetParent(player.transform, false);
        melee.transform.localPosition = new Vector3(0.8f, 0.7f, 0f);
        melee.AddComponent<BoxCollider2D>().isTrigger = true;
        CDralaviaMeleeWeapon weapon = melee.AddComponent<CDralaviaMeleeWeapon>();
        weapon.Type = type;
        weapon.Owner = player.gameObject;
        weapon.CollisionMask = 1 << EnemyLayer;
        return melee;
    }

    public static CDralaviaCoin[] Coins() { return UnityEngine.Object.FindObjectsOfType<CDralaviaCoin>(); }

    /// <summary>A wall of layer 8 whose right side is at x.</summary>
    public static GameObject Wall(float x)
    {
        GameObject wall = new GameObject("Wall") { layer = Ground };
        // Example: Wall(−3) spans x −4 to −3 and y 0 to 4, so an enemy coming from the right meets
        // it at −3.
        wall.transform.position = new Vector3(x - 0.5f, 2f, 0f);
        wall.AddComponent<BoxCollider2D>().size = new Vector2(1f, 4f);
        return wall;
    }

    /// <summary>A path movement on the object through the points (relative to its start) at the speed.</summary>
    public static CDralaviaPathMovement Path(GameObject mover, float speed, params Vector3[] points)
    {
        CDralaviaPathMovement path = mover.AddComponent<CDralaviaPathMovement>();
        path.Path.AddRange(points);
        path.Speed = speed;
        return path;
    }

    public static GameObject Inactive(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>A template under the inactive prefab root: instances of it are active, it never runs.</summary>
    public static GameObject Prefab(string name, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(s_Prefabs.transform);
        return go;
    }

    /// <summary>
    /// An enemy as its prefab holds it, not yet active: the root with its box collider, controller on the ground
    /// layers and AI; the child "Visual" with the hit box (enemy layer), animator with the given parameters,
    /// sprite, health and touch damage.
    /// </summary>
    public static T Enemy<T>(float x, float y = 0f, params AnimatorControllerParameter[] parameters) where T : CDralaviaAI
    {
        // The root stays inactive until the test activates it, so the AI (added last) and every
        // child wake only after the test has set its fields. The 1 by 1 root box with offset 0.5
        // spans y to y + 1, so the enemy stands on a floor whose top is at y.
        GameObject enemy = Inactive(typeof(T).Name);
        enemy.transform.position = new Vector3(x, y, 0f);
        enemy.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
        enemy.GetComponent<BoxCollider2D>().offset = new Vector2(0f, 0.5f);
        enemy.AddComponent<CDralaviaCorgiController>().PlatformMask = 1 << Ground;
        GameObject visual = new GameObject("Visual") { layer = EnemyLayer };
        visual.transform.SetParent(enemy.transform, false);
        BoxCollider2D hitBox = visual.AddComponent<BoxCollider2D>();
        hitBox.isTrigger = true;
        hitBox.offset = new Vector2(0f, 0.5f);
        SetParameters(visual.AddComponent<Animator>(), parameters);
        visual.AddComponent<SpriteRenderer>();
        visual.AddComponent<CDralaviaHealthEnemy>().RootGameobject = enemy;
        visual.AddComponent<CDralaviaGiveDamageToPlayer>();
        visual.AddComponent<CDralaviaAnimationEvents>().RootGameobject = enemy;
        return enemy.AddComponent<T>();
    }

    /// <summary>An enemy prefab: built as Enemy builds it, under the inactive prefab root.</summary>
    public static T EnemyPrefab<T>(params AnimatorControllerParameter[] parameters) where T : CDralaviaAI
    {
        T enemy = Enemy<T>(0f, 0f, parameters);
        // Parented under the inactive root before being activated, so its own active flag is on
        // but it still does not run, and instances of it start active.
        enemy.transform.SetParent(s_Prefabs.transform);
        enemy.gameObject.SetActive(true);
        return enemy;
    }

    /// <summary>
    /// Passing true finds the child even when its object is inactive, as a killed enemy's Visual is
    /// in the respawn test.
    /// </summary>
    public static Animator Animator(Component enemy) { return enemy.GetComponentInChildren<Animator>(true); }
    public static CDralaviaHealthEnemy Health(Component enemy) { return enemy.GetComponentInChildren<CDralaviaHealthEnemy>(true); }

    /// <summary>An animation event of the enemy's animation: a message to its animated object.</summary>
    public static void AnimationEvent(Component enemy, string name, object value = null)
    {
        // Sent to the animator's object, the Visual child; with SendMessage's default options, a
        // message no component handles is an error.
        Animator(enemy).gameObject.SendMessage(name, value);
    }

    /// <summary>The trigger that starts (or un-pauses) the enemy when the player walks into it, 4 high at x.</summary>
    public static CDralaviaAnimationStart StartTrigger(Component enemy, float x, CDralaviaAnimationStart.StartType type)
    {
        GameObject trigger = Inactive("AnimationStart");
        trigger.transform.position = new Vector3(x, 0f, 0f);
        BoxCollider2D box = trigger.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        // A 1 by 4 box centred on (x, 0): x ± 0.5 and y from −2 to 2.
        box.size = new Vector2(1f, 4f);
        CDralaviaAnimationStart start = trigger.AddComponent<CDralaviaAnimationStart>();
        start.WaitForEvent = true;
        start.Type = type;
        start.RootGameobject = enemy.gameObject;
        start.ItemAnimator = Animator(enemy);
        trigger.SetActive(true);
        return start;
    }

    public static T[] All<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>(); }

    public static void SetParameters(Animator animator, params AnimatorControllerParameter[] parameters)
    {
        // Writes the parameters into the Animator's private m_Parameters by reflection; a renamed
        // field makes GetField return null and the call throw.
        typeof(Animator).GetField("m_Parameters", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(animator, parameters);
    }

    public static AnimatorControllerParameter Bool(string name) { return new AnimatorControllerParameter { name = name, type = AnimatorControllerParameterType.Bool }; }
    public static AnimatorControllerParameter Trigger(string name) { return new AnimatorControllerParameter { name = name, type = AnimatorControllerParameterType.Trigger }; }
    public static AnimatorControllerParameter Int(string name) { return new AnimatorControllerParameter { name = name, type = AnimatorControllerParameterType.Int }; }

    public static void NoErrors() { Assert.True(StandInEngine.Errors.Count == 0, string.Join("\n", StandInEngine.Errors)); }

    /// <summary>True once the audio manager has started the sound (its object stays after it ends).</summary>
    public static bool Played(string sound) { return GameObject.Find(sound) != null; }
}

/// <summary>Enemy set-up and checkpoint state, the walking AIs, enemy damage and death.</summary>
public class EnemyTests : GameTest
{
    // Enemy set-up

    [Fact]
    public void InitAppliesTheBalancingDataAndACheckpointResetBringsADeadEnemyBack()
    {
        EnemyLevel.Start(difficulty: 3);
        EnemyLevel.Floor(-20f, 20f);
        EnemyLevel.Player(-10f);
        CDralaviaEnemyBug bug = EnemyLevel.Enemy<CDralaviaEnemyBug>(5f);
        bug.DoSpawn = false;
        bug.gameObject.SetActive(true);
        StandInEngine.Step(2);

        // Difficulty 3, passed to Start, is the only input changed here; the damage, health, VC
        // and speed below are what the set-up reads for it.
        CDralaviaHealthEnemy health = EnemyLevel.Health(bug);
        Assert.Equal(30, bug.GetComponentInChildren<CDralaviaGiveDamageToPlayer>().DamageToGive);
        Assert.Equal(37, health.InitialHealth);
        Assert.Equal(2, health.VC);
        Assert.Equal(1.8f, bug.Speed, 3);

        // The checkpoint is captured while the bug is alive, 30 frames before it is killed, so the
        // respawn restores that state: active, alive, full health at x 5, and its two coins gone.
        EnemyLevel.ShootCheckpoint(-10f);
        StandInEngine.Step(30);
        health.TakeDamage(100, CDralaviaGameManager.GetInstance().Player.gameObject, DamageType.Normal);
        StandInEngine.Step(2);
        Assert.False(bug.gameObject.activeSelf);
        Assert.True(bug.Died);
        Assert.Equal(2, EnemyLevel.Coins().Length);

        EnemyLevel.KillPlayerAndRespawn();
        Assert.True(bug.gameObject.activeSelf);
        Assert.False(bug.Died);
        Assert.Equal(37, health.CurrentHealth);
        Assert.Equal(5f, bug.transform.position.x);
        Assert.Empty(EnemyLevel.Coins());
        EnemyLevel.NoErrors();
    }

    // Walking AI

    [Fact]
    public void AWalkerPatrolsTurningAtTheHoleAheadAndAtAWall()
    {
        EnemyLevel.Start();
        EnemyLevel.Floor(-6f, 4f);
        EnemyLevel.Wall(-3f);
        EnemyLevel.Player(-20f, 10f);
        CDralaviaAIWalk walker = EnemyLevel.Enemy<CDralaviaAIWalk>(0f);
        walker.Speed = 3f;
        walker.DoSpawn = false;
        walker.gameObject.SetActive(true);
        EnemyLevel.Floor(8f, 48f);
        // A second walker on its own floor, 8 to 48, with DoSpawn left as it is.
        CDralaviaAIWalk spawned = EnemyLevel.Enemy<CDralaviaAIWalk>(28f);
        spawned.Speed = 3f;
        spawned.gameObject.SetActive(true);

        float min = 0f, max = 0f;
        for (int i = 0; i < 240; i++)
        {
            StandInEngine.Step();
            min = Mathf.Min(min, walker.transform.position.x);
            max = Mathf.Max(max, walker.transform.position.x);
        }

        // The walker's 1-wide box meets the wall face at −3 when its centre is at −2.5, and turns
        // up to −1.9 are accepted. On the right the floor ends at 4, and the walker turns between
        // 2.5 and 4. It stays at y 0, so it never drops into the hole.
        Assert.InRange(max, 2.5f, 4f);
        Assert.InRange(min, -2.5f, -1.9f);
        Assert.Equal(0f, walker.transform.position.y, 2);
        // This one ends 10 to 13 units from its start within the 240 frames.
        Assert.InRange(Mathf.Abs(spawned.transform.position.x - 28f), 10f, 13f);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void AnIdleFlierHoldsItsPathUntilItsSightRayMeetsThePlayerThenFliesIt()
    {
        EnemyLevel.Start();
        EnemyLevel.Floor(-20f, 20f);
        CharacterBehavior player = EnemyLevel.Player(9f);
        // The flier hangs at (0, 2), and its path runs down 1.5 to y 0.5 and back. With no gravity
        // and no controller raycasts, only the path moves it.
        CDralaviaAIFlight flier = EnemyLevel.Enemy<CDralaviaAIFlight>(0f, 2f, EnemyLevel.Bool("Idle"));
        EnemyLevel.Path(flier.gameObject, 2f, Vector3.zero, new Vector3(0f, -1.5f, 0f));
        flier.GetComponent<CDralaviaCorgiController>().ActiceRaycast = false;
        flier.GetComponent<CDralaviaCorgiController>().DefaultParameters.Gravity = 0f;
        flier.DoSpawn = false;
        flier.IdleMode = flier.SightPlayerCheck = true;
        // The sight ray starts 1.5 below the flier, at y 0.5, and reaches 4 units. The player is 9
        // away at first and 3 away after the move.
        flier.SightDistance = 4f;
        flier.RaycastOriginOffset = new Vector2(0f, -1.5f);
        flier.gameObject.SetActive(true);

        StandInEngine.Step(60);
        Assert.Equal(2f, flier.transform.position.y, 3);
        Assert.True(EnemyLevel.Animator(flier).GetBool("Idle"));

        player.transform.position = new Vector3(3f, 0f, 0f);
        StandInEngine.Step(30);
        Assert.False(flier.IdleMode);
        Assert.False(EnemyLevel.Animator(flier).GetBool("Idle"));
        // Thirty frames after the sighting the flier is on the way down, between 0.5 and 1.5; 60
        // frames later it is between 1 and 2.
        Assert.InRange(flier.transform.position.y, 0.5f, 1.5f);
        StandInEngine.Step(60);
        Assert.InRange(flier.transform.position.y, 1f, 2f);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void AnAttackWalkerStopsAndStrikesThePlayerInFrontThenWalksOnWhenTheAttackEnds()
    {
        EnemyLevel.Start();
        EnemyLevel.Floor(-20f, 20f);
        CharacterBehavior player = EnemyLevel.Player(1.6f);
        CDralaviaAIAttackWalk walker = EnemyLevel.Enemy<CDralaviaAIAttackWalk>(0f, 0f, EnemyLevel.Trigger("Attack"), EnemyLevel.Bool("Attacking"));
        // The player at x 1.6 is within AttackDistance 2 of the walker at 0.
        walker.Speed = 1f;
        walker.DoSpawn = false;
        walker.AttackDistance = 2f;
        walker.AttackRate = 5f;
        walker.AttackAnimationName = "Attack";
        GameObject melee = new GameObject("Melee") { layer = EnemyLevel.EnemyLayer };
        melee.transform.SetParent(walker.transform, false);
        melee.transform.localPosition = new Vector3(1f, 0.5f, 0f);
        melee.AddComponent<BoxCollider2D>().isTrigger = true;
        melee.AddComponent<CDralaviaGiveDamageToPlayer>().DamageToGive = 20;
        walker.MeleeCollider = melee;
        walker.gameObject.SetActive(true);
        // The melee zone is switched off as soon as the walker wakes.
        Assert.False(melee.activeSelf);

        StandInEngine.Step();
        int health = player.Health;
        StandInEngine.Step(2);
        Animator animator = EnemyLevel.Animator(walker);
        Assert.True(animator.GetBool("Attacking"));
        // The set trigger reads as 1 through GetFloat.
        Assert.Equal(1f, animator.GetFloat("Attack"));
        // While attacking, Speed is 0, and the player loses exactly 20 within these frames.
        Assert.Equal(0f, walker.Speed);
        Assert.Equal(health - 20, player.Health);

        // Playing the attack state switches the melee zone on. Moving the player away and playing
        // Walk ends the attack: the zone goes off and Speed returns to 1.
        animator.Play("Attack");
        StandInEngine.Step(10);
        Assert.True(melee.activeSelf);
        player.transform.position = new Vector3(-10f, 0f, 0f);
        animator.Play("Walk");
        StandInEngine.Step(2);
        Assert.False(animator.GetBool("Attacking"));
        Assert.False(melee.activeSelf);
        Assert.Equal(1f, walker.Speed);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void ARangedFlierShootsAtThePlayerInRangeEveryFireRate()
    {
        EnemyLevel.Start();
        EnemyLevel.Floor(-20f, 20f);
        CharacterBehavior player = EnemyLevel.Player(-3f);
        // Flier at (2, 3) and player at (−3, 0) are 5 apart in x and about 5.8 in a straight line,
        // both under ShootDistance 6. With the player at x −8 they are 10 and about 10.4 apart, so
        // no shot follows.
        CDralaviaAIAttackFlight flier = EnemyLevel.Enemy<CDralaviaAIAttackFlight>(2f, 3f, EnemyLevel.Trigger("Attack"));
        flier.GetComponent<CDralaviaCorgiController>().ActiceRaycast = false;
        flier.GetComponent<CDralaviaCorgiController>().DefaultParameters.Gravity = 0f;
        flier.DoSpawn = false;
        flier.ShootDistance = 6f;
        flier.FireRate = 1.5f;
        flier.Projectile = EnemyLevel.Projectile<CDralaviaProjectileCaterpillar>(10, 6f);
        flier.gameObject.SetActive(true);

        // Two frames in, one projectile is out. Sixty frames later it has hit for its 10 and is
        // gone, and 40 frames after that the next one is out, with FireRate 1.5.
        StandInEngine.Step();
        int health = player.Health;
        StandInEngine.Step();
        Assert.Single(UnityEngine.Object.FindObjectsOfType<CDralaviaProjectileCaterpillar>());
        StandInEngine.Step(60);
        Assert.Equal(health - 10, player.Health);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<CDralaviaProjectileCaterpillar>());
        StandInEngine.Step(40);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<CDralaviaProjectileCaterpillar>());

        player.transform.position = new Vector3(-8f, 0f, 0f);
        StandInEngine.Step(120);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<CDralaviaProjectileCaterpillar>());
        EnemyLevel.NoErrors();
    }

    // Enemy damage and death

    [Fact]
    public void MeleeHitsFlickerTheEnemyAndTheLastOneKillsItWithItsAnimationSoundAndCoins()
    {
        EnemyLevel.Start();
        EnemyLevel.Floor(-20f, 20f);
        CharacterBehavior player = EnemyLevel.Player(0f);
        GameObject melee = EnemyLevel.Melee(player, CDralaviaMeleeWeapon.MeleeType.Normal);
        // At x 1.2 the enemy overlaps the melee zone at world x 0.8, and it starts facing left.
        CDralaviaAIWalk enemy = EnemyLevel.Enemy<CDralaviaAIWalk>(1.2f, 0f, EnemyLevel.Trigger("Die"));
        enemy.GoesRightInitially = false;
        enemy.DoSpawn = false;
        CDralaviaHealthEnemy health = EnemyLevel.Health(enemy);
        health.DieAnimationName = "Die";
        enemy.gameObject.SetActive(true);
        StandInEngine.Step();
        Material material = health.GetComponent<SpriteRenderer>().material;

        // One activation is one hit: the zone switches itself off after hitting, leaving the enemy
        // at 20.
        melee.SetActive(true);
        StandInEngine.Step();
        Assert.False(melee.activeSelf);
        Assert.Equal(20, health.CurrentHealth);
        Assert.True(EnemyLevel.Played("sfx_eny_hit"));
        StandInEngine.Step(6);
        // The flicker lowers alpha to 150/255 six frames after the hit frame and restores 1 six
        // frames later.
        Assert.Equal(150 / 255f, material.color.a, 2);
        StandInEngine.Step(6);
        Assert.Equal(1f, material.color.a);

        // Two more hits, each with its own activation, kill it. The Die trigger is set, the death
        // sound plays, the level records a kill, the AI is disabled, and two coins worth 1 each
        // drop.
        for (int i = 0; i < 2; i++)
        {
            melee.SetActive(true);
            StandInEngine.Step(2);
        }
        Animator animator = EnemyLevel.Animator(enemy);
        Assert.Equal(1f, animator.GetFloat("Die"));
        Assert.True(EnemyLevel.Played("sfx_eny_die_00"));
        Assert.True(LevelManager.Instance.HasKillEnemy);
        Assert.False(enemy.enabled);
        Assert.Equal(2, EnemyLevel.Coins().Length);
        Assert.True(EnemyLevel.Coins().All(c => c.PointsToAdd == 1));

        animator.Play("Die");
        StandInEngine.Step(30);
        // The object is deactivated between 30 and 65 frames after the Die state starts playing.
        Assert.True(enemy.gameObject.activeSelf);
        StandInEngine.Step(35);
        Assert.False(enemy.gameObject.activeSelf);
        Assert.True(enemy.Died);

        // A bare object on the enemy layer, with a health component but no AI or animator, is also
        // deactivated by a swing.
        GameObject bare = new GameObject("Enemy", typeof(BoxCollider2D)) { layer = EnemyLevel.EnemyLayer };
        bare.transform.position = new Vector3(1.2f, 0.5f, 0f);
        bare.AddComponent<CDralaviaHealthEnemy>();
        melee.SetActive(true);
        StandInEngine.Step(3);
        Assert.False(bare.activeSelf);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void AKilledSpawningEnemyComesBackAtItsSpawnPointAfterItsDelayWorthTheRespawnCoins()
    {
        EnemyLevel.Start();
        EnemyLevel.Floor(-20f, 20f);
        CharacterBehavior player = EnemyLevel.Player(-10f);
        CDralaviaEnemyBushman bushman = EnemyLevel.Enemy<CDralaviaEnemyBushman>(4f);
        bushman.Speed = 2f;
        // ReSpawnTime 1 sets the delay checked below: still down 56 frames after the kill, back
        // within 10 more.
        bushman.ReSpawnTime = 1f;
        bushman.gameObject.SetActive(true);
        CDralaviaHealthEnemy health = EnemyLevel.Health(bushman);
        StandInEngine.Step(30);
        // Within 30 frames the bushman has added its respawn component.
        Assert.NotNull(bushman.GetComponent<CDralaviaEnemyRespawn>());
        // Moved off its spawn point at 4, so the respawn's return to 4 can be seen.
        bushman.transform.position = new Vector3(6f, 0f, 0f);

        health.TakeDamage(100, player.gameObject, DamageType.Normal);
        StandInEngine.Step();
        // Death deactivates only the Visual child; the root stays active.
        Assert.False(health.gameObject.activeSelf);
        Assert.True(bushman.gameObject.activeSelf);
        Assert.Equal(2, EnemyLevel.Coins().Length);

        StandInEngine.Step(55);
        Assert.False(health.gameObject.activeSelf);
        Assert.True(EnemyLevel.StepUntil(() => health.gameObject.activeSelf, 10));
        Assert.True(bushman.enabled);
        Assert.Equal(4f, bushman.transform.position.x, 1);
        Assert.Equal(30, health.CurrentHealth);
        Assert.Equal(1, health.VC);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void AnEnemyPausedBehindItsStartTriggerCanBeHitThroughItsAnimatedColliderOnceStarted()
    {
        EnemyLevel.Start();
        EnemyLevel.Floor(-20f, 20f);
        CharacterBehavior player = EnemyLevel.Player(-8f);
        CDralaviaAIWalk enemy = EnemyLevel.Enemy<CDralaviaAIWalk>(0f);
        enemy.DoSpawn = false;
        GameObject visual = EnemyLevel.Health(enemy).gameObject;
        // The box hit box is disabled, leaving a polygon trigger from (−0.5, 0) to (0.5, 1) as the
        // only target, switched by RuntimeAnimatedColliderSwitch.
        visual.GetComponent<BoxCollider2D>().enabled = false;
        visual.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-0.5f, 0f), new Vector2(0.5f, 1f) };
        visual.GetComponent<PolygonCollider2D>().isTrigger = true;
        visual.AddComponent<RuntimeAnimatedColliderSwitch>();
        enemy.gameObject.SetActive(true);
        // The trigger at x −1 spans −1.5 to −0.5, so the player at −8 is outside it. With
        // PauseAnimator set, one frame leaves the animator and the polygon disabled.
        CDralaviaAnimationStart start = EnemyLevel.StartTrigger(enemy, -1f, CDralaviaAnimationStart.StartType.Pause);
        start.PauseAnimator = true;
        StandInEngine.Step();
        Assert.False(visual.GetComponent<PolygonCollider2D>().enabled);
        Assert.False(EnemyLevel.Animator(enemy).enabled);

        // At −1 the player's box, −1.4 to −0.6, overlaps the trigger, which enables the animator
        // and, with it, the polygon.
        player.transform.position = new Vector3(-1f, 0f, 0f);
        StandInEngine.Step();
        Assert.True(EnemyLevel.Animator(enemy).enabled);
        Assert.True(visual.GetComponent<PolygonCollider2D>().enabled);
        GameObject melee = EnemyLevel.Melee(player, CDralaviaMeleeWeapon.MeleeType.Normal);
        // The melee zone at x −0.2 lies over the polygon, so one hit lands.
        melee.SetActive(true);
        StandInEngine.Step();
        Assert.Equal(20, EnemyLevel.Health(enemy).CurrentHealth);
        EnemyLevel.NoErrors();
    }
}
