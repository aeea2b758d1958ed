/*
 * Builds small level scenes in code and checks how animals, destructibles, platforms, level items,
 * hazards and path movers react to hits, to the player standing on or touching them, to season
 * changes and to a checkpoint reset. Each test starts a level through EnemyLevel and creates
 * objects inactive, so their components can be configured before they run. It then activates them,
 * advances the engine a number of steps and asserts positions, active states, health, played
 * sounds and spawned clones. Local helpers build the recurring pieces, and every test ends with
 * EnemyLevel.NoErrors.
 */
using System.Linq;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;

/// <summary>Animals, destructibles, platforms, level items, damage dealers and path movement.</summary>
public class LevelObjectTests : GameTest
{
    /// <summary>
    /// Shared setup for tests that only need flat ground and a player. It starts a level, lays
    /// floor across x -30 to 30 and returns the player placed at x.
    /// </summary>
    static CharacterBehavior LevelWithPlayer(float x)
    {
        EnemyLevel.Start();
        EnemyLevel.Floor(-30f, 30f);
        return EnemyLevel.Player(x);
    }

    /// <summary>One melee attack: the hit zone is on for a few frames, as the melee ability holds it, then off.</summary>
    static void Hit(GameObject melee)
    {
        // Turning the melee object on is what lets it overlap targets. Three steps keep it on long
        // enough to register hits. The final step after switching it off lets consecutive calls
        // count as separate swings, which the hive test relies on when it counts four hits.
        melee.SetActive(true);
        StandInEngine.Step(3);
        melee.SetActive(false);
        StandInEngine.Step();
    }

    // Animals

    [Fact]
    public void MeleeHitsOnTheBeehiveReleaseUpToThreeSwarmsThatGoWhenTheyReachThePlayerAndOnARespawn()
    {
        CharacterBehavior player = LevelWithPlayer(0f);
        GameObject melee = EnemyLevel.Melee(player, CDralaviaMeleeWeapon.MeleeType.Normal);
        CDralaviaAnimalBees bees = EnemyLevel.EnemyPrefab<CDralaviaAnimalBees>(EnemyLevel.Trigger("Attack"));
        // As a trigger, the swarm passes through the player instead of colliding with it.
        bees.GetComponent<BoxCollider2D>().isTrigger = true;
        // Zero gravity keeps spawned swarms hovering at their spawn height, so the height check
        // below holds.
        bees.GetComponent<CDralaviaCorgiController>().DefaultParameters.Gravity = 0f;
        // With both distances at 2, a swarm only reacts once the player is within 2 units.
        bees.HomingDistance = 2f;
        bees.ShootDistance = 2f;
        bees.DoSpawn = false;
        // The hive is parented to a tree because spawned swarms are looked up below as children of
        // the tree, inactive ones included.
        GameObject tree = new GameObject("Tree");
        GameObject hive = new GameObject("Beehive");
        hive.transform.SetParent(tree.transform);
        // At x 1.2, y 0.7 the hive sits inside the melee reach of a player standing at x 0.
        hive.transform.position = new Vector3(1.2f, 0.7f, 0f);
        hive.AddComponent<BoxCollider2D>().isTrigger = true;
        CDralaviaAnimalBeehive beehive = hive.AddComponent<CDralaviaAnimalBeehive>();
        beehive.BeesPrefab = bees;
        // Swarms appear 6 above the hive: 0.7 + 6 = 6.7, inside the 6.6 to 6.8 range asserted
        // after the hits.
        beehive.BeesOffset = new Vector2(0f, 6f);
        // A checkpoint at x 0 gives KillPlayerAndRespawn a place to respawn, so the reset at the
        // end goes through it.
        EnemyLevel.ShootCheckpoint(0f);

        // Four hits but three swarms expected: the hive stops adding swarms once it has three.
        for (int i = 0; i < 4; i++) Hit(melee);
        CDralaviaAnimalBees[] swarms = tree.GetComponentsInChildren<CDralaviaAnimalBees>();
        Assert.Equal(3, swarms.Length);
        Assert.All(swarms, s => Assert.InRange(s.transform.position.y, 6.6f, 6.8f));

        CDralaviaAnimalBees swarm = swarms[0];
        // At (1.2, 1.2) the swarm is about 1.7 from the player at the origin, within the distance
        // of 2 set above, so it starts flying at them.
        swarm.transform.position = new Vector3(1.2f, 1.2f, 0f);
        Assert.True(EnemyLevel.StepUntil(() => EnemyLevel.Played("sfx_animal_wasp_fly_00"), 10));
        Assert.True(EnemyLevel.StepUntil(() => !swarm.gameObject.activeSelf, 60));
        // Once the swarm has reached the player and gone inactive, another hit reactivates that
        // swarm. The total stays at three, inactive ones counted, so no fourth swarm is made.
        Hit(melee);
        Assert.True(swarm.gameObject.activeSelf);
        Assert.Equal(3, tree.GetComponentsInChildren<CDralaviaAnimalBees>(true).Length);

        // The respawn removes every swarm, active or not, since the lookup passes true to include
        // inactive children.
        EnemyLevel.KillPlayerAndRespawn();
        Assert.Empty(tree.GetComponentsInChildren<CDralaviaAnimalBees>(true));
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void TheSnowmanTellsItsAnimatorOfEachSeasonChange()
    {
        // The player stands at x -10, well away from the snowman at x 3, so only the season change
        // reaches it.
        LevelWithPlayer(-10f);
        CDralaviaAnimalSnowman snowman = EnemyLevel.Enemy<CDralaviaAnimalSnowman>(3f, 0f, EnemyLevel.Bool("SeasonChange"));
        snowman.DoSpawn = false;
        snowman.gameObject.SetActive(true);
        StandInEngine.Step();

        // The animator's SeasonChange bool is expected to follow the season: true in B and false
        // again on the return to A.
        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.B);
        Assert.True(EnemyLevel.Animator(snowman).GetBool("SeasonChange"));
        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.A);
        Assert.False(EnemyLevel.Animator(snowman).GetBool("SeasonChange"));
        EnemyLevel.NoErrors();
    }

    // Destructibles

    /// <summary>The level's drop prefabs: small and big mana and hearts.</summary>
    static void DropPrefabs()
    {
        // Fills the level manager's four drop slots. Destructibles spawn clones of these prefabs,
        // and a clone's name tells its kind through Dropped.
        LevelManager level = LevelManager.Instance;
        level.m_mana_small = Pickup<CDralaviaPickupMana>("ManaSmall");
        level.m_mana_big = Pickup<CDralaviaPickupMana>("ManaBig");
        level.m_health_small = Pickup<CDralaviaPickupHealth>("HeartSmall");
        level.m_health_big = Pickup<CDralaviaPickupHealth>("HeartBig");
    }

    static GameObject Pickup<T>(string name) where T : CDralaviaPickup
    {
        // A trigger collider lets the pickup be collected by overlap rather than blocking
        // movement.
        GameObject pickup = EnemyLevel.Prefab(name, typeof(BoxCollider2D), typeof(Animator), typeof(SpriteRenderer), typeof(T));
        pickup.GetComponent<BoxCollider2D>().isTrigger = true;
        return pickup;
    }

    /// <summary>
    /// The object is built inactive so DestroyEffect is already set when the component is enabled
    /// by SetActive.
    /// </summary>
    static T Breakable<T>(string name, float x, float y = 0f) where T : CDralaviaDestroyItem
    {
        GameObject item = EnemyLevel.Inactive(name);
        item.transform.position = new Vector3(x, y, 0f);
        // An offset of 0.5 puts the box's center half a unit above the object's position.
        item.AddComponent<BoxCollider2D>().offset = new Vector2(0f, 0.5f);
        item.GetComponent<BoxCollider2D>().isTrigger = true;
        T breakable = item.AddComponent<T>();
        breakable.DestroyEffect = EnemyLevel.Prefab(name + "Effect");
        item.SetActive(true);
        return breakable;
    }

    /// <summary>
    /// Instantiate names clones after their prefab plus "(Clone)". Stripping it turns
    /// "ManaSmall(Clone)" into "ManaSmall".
    /// </summary>
    static string Dropped(GameObject drop)
    {
        return drop.name.Replace("(Clone)", string.Empty);
    }

    [Fact]
    public void UrnsBreakOnMeleeWithTheirSoundDropPickupsAtFloorHeightAndComeBackOnACheckpointReset()
    {
        CharacterBehavior player = LevelWithPlayer(0f);
        GameObject melee = EnemyLevel.Melee(player, CDralaviaMeleeWeapon.MeleeType.Normal);
        // A mask of 1 has only bit 0 set, so the swing only hits colliders on layer 0.
        melee.GetComponent<CDralaviaMeleeWeapon>().CollisionMask = 1;
        DropPrefabs();
        // Four urns stacked at the same spot, so one swing must break all of them.
        CDralaviaDestructibleUrn[] urns = Enumerable.Range(0, 4).Select(i => Breakable<CDralaviaDestructibleUrn>("Urn", 1.2f, 0.3f)).ToArray();
        StandInEngine.Step();
        EnemyLevel.ShootCheckpoint(0f);

        Hit(melee);
        Assert.All(urns, u => Assert.False(u.gameObject.activeSelf));
        Assert.True(EnemyLevel.Played("sfx_dst_urn_00"));
        // One destroy effect is expected per urn, so four clones.
        Assert.Equal(4, GameObject.FindObjectsOfType<Transform>().Count(t => t.name == "UrnEffect(Clone)"));
        CDralaviaPickup[] drops = EnemyLevel.All<CDralaviaPickup>();
        Assert.NotEmpty(drops);
        foreach (CDralaviaPickup drop in drops)
        {
            Assert.True(drop.IsDynamicallySpawned);
            // Every drop is expected at y 0.6 to three decimals, not at the urn's own y of 0.3.
            Assert.Equal(0.6f, drop.transform.position.y, 3);
            string kind = Dropped(drop.gameObject);
            // The cast picks ManaToAdd or HealToAdd by pickup type. The expected amounts are 20
            // for small mana, 50 for big mana, 20 for a small heart and 40 for a big one.
            float amount = drop is CDralaviaPickupMana ? ((CDralaviaPickupMana)drop).ManaToAdd : ((CDralaviaPickupHealth)drop).HealToAdd;
            Assert.Equal(kind == "ManaSmall" ? 20 : kind == "ManaBig" ? 50 : kind == "HeartSmall" ? 20 : 40, amount);
        }

        // The checkpoint reset brings every urn back and removes all dynamically spawned pickups.
        EnemyLevel.KillPlayerAndRespawn();
        Assert.All(urns, u => Assert.True(u.gameObject.activeSelf));
        Assert.Empty(EnemyLevel.All<CDralaviaPickup>());
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void ADestructibleDropsSmallAndBigManaAndHeartsByTheirWeightsAndNothingOtherwise()
    {
        LevelWithPlayer(-20f);
        DropPrefabs();
        // The weapon object is only passed as the damage source to TakeDamage; no swing is made.
        GameObject weapon = EnemyLevel.Melee(CDralaviaGameManager.GetInstance().Player, CDralaviaMeleeWeapon.MeleeType.Normal);
        // 400 breakables give a sample large enough for the weighted drop ranges below.
        const int count = 400;
        for (int i = 0; i < count; i++)
            Breakable<CDralaviaDestructible>("Rock", i % 20, 3f).TakeDamage(10, weapon, DamageType.Normal);

        var kinds = EnemyLevel.All<CDralaviaPickup>().GroupBy(p => Dropped(p.gameObject)).ToDictionary(g => g.Key, g => g.Count());
        // The ranges center on 120, 80, 40 and 20 drops and 140 empty breaks out of 400. That is
        // 30, 20, 10 and 5 percent of drops, plus 35 percent with nothing.
        Assert.InRange(kinds["ManaSmall"], 95, 145);
        Assert.InRange(kinds["HeartSmall"], 60, 100);
        Assert.InRange(kinds["ManaBig"], 25, 55);
        Assert.InRange(kinds["HeartBig"], 10, 30);
        // Rocks without a drop are counted as the total minus all pickups. This only holds if a
        // rock drops at most one pickup.
        Assert.InRange(count - kinds.Values.Sum(), 115, 165);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void TheFrogDestructibleBreaksOnlyByItsOwnHandAndStaysToBeSeen()
    {
        LevelWithPlayer(-20f);
        DropPrefabs();
        GameObject weapon = EnemyLevel.Melee(CDralaviaGameManager.GetInstance().Player, CDralaviaMeleeWeapon.MeleeType.Normal);
        CDralaviaDestructibleFrog frog = Breakable<CDralaviaDestructibleFrog>("Frog", 2f);

        // Damage from the player's weapon leaves the frog whole. Only damage whose source is the
        // frog's own object breaks it.
        frog.TakeDamage(10, weapon, DamageType.Normal);
        Assert.Null(GameObject.Find("FrogEffect(Clone)"));
        frog.TakeDamage(10, frog.gameObject, DamageType.Normal);
        Assert.NotNull(GameObject.Find("FrogEffect(Clone)"));
        // After breaking, the frog's object stays active for display while the component itself is
        // disabled.
        Assert.True(frog.gameObject.activeSelf);
        Assert.False(frog.enabled);
        // A further call is expected to make no second effect, so exactly one FrogEffect clone
        // remains.
        frog.TakeDamage(10, frog.gameObject, DamageType.Normal);
        Assert.Single(GameObject.FindObjectsOfType<Transform>(), t => t.name == "FrogEffect(Clone)");
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void AnArrowItemBreaksOnlyByAnArrowThroughItsDamageRelayAndComesBackOnACheckpointReset()
    {
        CharacterBehavior player = LevelWithPlayer(0f);
        CDralaviaDestroyItem item = Breakable<CDralaviaDestroyItem>("Rope", 5f, 2f);
        // With HitType Arrow the item ignores the melee damage applied just below.
        item.m_HitType = CDralaviaDestroyItem.HitType.Arrow;
        // The knot sits on the enemy layer and relays damage to the rope. An arrow flying at the
        // knot's height breaks the rope at (5, 2) without touching it.
        GameObject knot = new GameObject("Knot") { layer = EnemyLevel.EnemyLayer };
        knot.transform.position = new Vector3(3f, 0.7f, 0f);
        knot.AddComponent<BoxCollider2D>().isTrigger = true;
        knot.AddComponent<CDralaviaTakeDamage>().LinkedDamageObject = item;
        EnemyLevel.ShootCheckpoint(0f);

        item.TakeDamage(10, EnemyLevel.Melee(player, CDralaviaMeleeWeapon.MeleeType.Normal), DamageType.Normal);
        Assert.True(item.gameObject.activeSelf);
        // The arrow starts at x 1, y 0.7 and flies right toward the knot at x 3, y 0.7.
        SimpleProjectile arrow = Object.Instantiate(EnemyLevel.Projectile<SimpleProjectile>(10, 10f), new Vector3(1f, 0.7f, 0f), Quaternion.identity);
        arrow.CollisionMask = 1 << EnemyLevel.EnemyLayer;
        arrow.Initialize(player.gameObject, Vector2.right, Vector2.zero);
        StandInEngine.Step(20);
        Assert.False(item.gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("RopeEffect(Clone)"));
        // Unity objects convert to false once destroyed, so this checks the arrow was removed on
        // impact.
        Assert.False(arrow);

        EnemyLevel.KillPlayerAndRespawn();
        Assert.True(item.gameObject.activeSelf);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void AWindowShattersOnAMeleeHitWithItsGlassSoundAndIsWholeAgainAfterACheckpointReset()
    {
        CharacterBehavior player = LevelWithPlayer(0f);
        GameObject melee = EnemyLevel.Melee(player, CDralaviaMeleeWeapon.MeleeType.Normal);
        melee.GetComponent<CDralaviaMeleeWeapon>().CollisionMask = 1;
        // Created inactive so the window's fields are set before the component is enabled.
        GameObject house = EnemyLevel.Inactive("Window");
        house.transform.position = new Vector3(1.2f, 0.2f, 0f);
        house.AddComponent<BoxCollider2D>().isTrigger = true;
        GameObject whole = new GameObject("Whole"), broken = new GameObject("Broken");
        whole.transform.SetParent(house.transform);
        broken.transform.SetParent(house.transform);
        CDralaviaItemWindowGlass window = house.AddComponent<CDralaviaItemWindowGlass>();
        window.WindowNormal = whole;
        window.WindowDestroyed = broken;
        window.DestroyEffect = EnemyLevel.Prefab("Shards");
        house.SetActive(true);
        // Enabling the window hides its broken variant, even though that child was created active.
        Assert.False(broken.activeSelf);
        StandInEngine.Step();
        EnemyLevel.ShootCheckpoint(0f);

        Hit(melee);
        Assert.False(whole.activeSelf);
        Assert.True(broken.activeSelf);
        // Unlike the urn, the window keeps its object active and only swaps the whole and broken
        // children.
        Assert.True(house.activeSelf);
        Assert.True(EnemyLevel.Played("sfx_dst_glass_00"));
        Assert.NotNull(GameObject.Find("Shards(Clone)"));

        EnemyLevel.KillPlayerAndRespawn();
        Assert.True(whole.activeSelf);
        Assert.False(broken.activeSelf);
        EnemyLevel.NoErrors();
    }

    /// <summary>
    /// Spawns an arrow one unit ahead of the player at height y. It only hits the enemy layer and
    /// carries the given arrow type.
    /// </summary>
    static SimpleProjectile Shoot(CharacterBehavior player, CDralaviaBow.ArrowType type, float y)
    {
        SimpleProjectile arrow = Object.Instantiate(EnemyLevel.Projectile<SimpleProjectile>(10, 10f), new Vector3(player.transform.position.x + 1f, y, 0f), Quaternion.identity);
        arrow.CollisionMask = 1 << EnemyLevel.EnemyLayer;
        arrow.m_type = type;
        arrow.Initialize(player.gameObject, Vector2.right, Vector2.zero);
        return arrow;
    }

    [Fact]
    public void ATargetHitByItsArrowTypeShowsItsPlatformsAndUnlocksAndHidesItsBlockersAndOnlyInCameraScope()
    {
        EnemyLevel.Start();
        EnemyLevel.Floor(-30f, 30f);
        CDralaviaCharacterBehavior player = EnemyLevel.FoxPlayer(0f);
        GameObject board = EnemyLevel.Inactive("Target");
        board.layer = EnemyLevel.EnemyLayer;
        board.transform.position = new Vector3(4f, 1f, 0f);
        board.AddComponent<BoxCollider2D>().isTrigger = true;
        CDralaviaItemTarget target = board.AddComponent<CDralaviaItemTarget>();
        target.m_HitType = CDralaviaDestroyItem.HitType.Arrow;
        target.ArrowType = CDralaviaBow.ArrowType.Fire;
        target.ActivateEffect = EnemyLevel.Prefab("Unlocked");
        CDralaviaPlatformWood wood = new GameObject("Wood").AddComponent<CDralaviaPlatformWood>();
        wood.ActivateEffect = EnemyLevel.Prefab("Planks");
        CDralaviaPlatform bridge = new GameObject("Bridge").AddComponent<CDralaviaPlatform>();
        CDralaviaPlatform vines = new GameObject("Vines").AddComponent<CDralaviaPlatform>();
        vines.gameObject.SetActive(false);
        target.Platforms = new CDralaviaPlatform[] { wood };
        target.OtherUnlockObjects = new MonoBehaviour[] { bridge };
        target.OtherHideObjects = new MonoBehaviour[] { vines };
        board.SetActive(true);
        // Until the target is hit, its platforms and unlock objects are hidden and its hide
        // objects are shown.
        Assert.False(wood.gameObject.activeSelf);
        Assert.False(bridge.gameObject.activeSelf);
        Assert.True(vines.gameObject.activeSelf);

        // With the camera at x -10 the target at x 4 is out of camera scope, so a fire arrow
        // leaves it standing.
        Camera.main.transform.position = new Vector3(-10f, 2f, -10f);
        StandInEngine.Step(2);
        Shoot(player, CDralaviaBow.ArrowType.Fire, 1.5f);
        StandInEngine.Step(30);
        Assert.True(board.activeSelf);
        // Moving the camera to x 0 brings the target into scope for the shots below.
        Camera.main.transform.position = new Vector3(0f, 2f, -10f);
        StandInEngine.Step(2);

        // A standard arrow is the wrong type and changes nothing.
        Shoot(player, CDralaviaBow.ArrowType.Standard, 1.5f);
        StandInEngine.Step(30);
        Assert.True(board.activeSelf);
        Assert.False(wood.gameObject.activeSelf);
        Shoot(player, CDralaviaBow.ArrowType.Fire, 1.5f);
        StandInEngine.Step(30);
        Assert.False(board.activeSelf);
        Assert.True(wood.gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("Planks(Clone)"));
        Assert.True(bridge.gameObject.activeSelf);
        Assert.False(vines.gameObject.activeSelf);
        // The unlock effect is expected at the world origin, not at the target's position of (4,
        // 1).
        Assert.Equal(new Vector3(0f, 0f, 0f), GameObject.Find("Unlocked(Clone)").transform.position);
        EnemyLevel.NoErrors();
    }

    // Platforms

    /// <summary>A platform whose ground (layer 8, 2 wide) has its top at y = 0, with its trigger box over it.</summary>
    static T Platform<T>(string name, float x) where T : MonoBehaviour
    {
        // Positioned at y -0.5, the 1-tall ground box has its top at -0.5 + 0.5 = 0. The trigger,
        // 0.8 tall and centered 0.6 up at y 0.1, spans y -0.3 to 0.5 over that top.
        GameObject platform = EnemyLevel.Inactive(name);
        platform.transform.position = new Vector3(x, -0.5f, 0f);
        BoxCollider2D zone = platform.AddComponent<BoxCollider2D>();
        zone.isTrigger = true;
        zone.size = new Vector2(2f, 0.8f);
        zone.offset = new Vector2(0f, 0.6f);
        GameObject ground = new GameObject("Ground") { layer = EnemyLevel.Ground };
        ground.transform.SetParent(platform.transform, false);
        ground.AddComponent<BoxCollider2D>().size = new Vector2(2f, 1f);
        // The falling platform test checks this renderer's sorting order once the platform falls.
        ground.AddComponent<SpriteRenderer>();
        return platform.AddComponent<T>();
    }

    [Fact]
    public void AFallingPlatformShakesAfterThePlayerStoodOnItThenFallsAndIsBackAtItsPlaceAfterASeasonChange()
    {
        EnemyLevel.Start();
        // Floor only covers x 4 to 10, so the platform at x 0 is all that holds the player up.
        EnemyLevel.Floor(4f, 10f);
        // A y of 0.01 puts the player just above the platform top at 0.
        CharacterBehavior player = EnemyLevel.Player(0f, 0.01f);
        CDralaviaFallingPlatform platform = Platform<CDralaviaFallingPlatform>("Fruit", 0f);
        Transform shake = platform.transform.Find("Ground");
        platform.ShakeObject = shake.gameObject;
        platform.FallSpeed = 10f;
        platform.gameObject.SetActive(true);

        // The player stands on the platform, steps off onto the floor at x 5 and comes back. The
        // shake is then expected to start only after a delay: no offset after 90 steps, and the
        // shake sound within 40 more.
        StandInEngine.Step(90);
        player.transform.position = new Vector3(5f, 0f, 0f);
        StandInEngine.Step(10);
        player.transform.position = new Vector3(0f, 0.01f, 0f);
        StandInEngine.Step(90);
        Assert.Equal(0f, shake.localPosition.x);
        Assert.True(EnemyLevel.StepUntil(() => CAudioManager.Instance.IsPlaying("sfx_obj_fruit_shake_00"), 40));
        StandInEngine.Step(3);
        // While shaking, the shake child is offset sideways by exactly ShakeIntensity and the
        // platform itself has not moved from y -0.5.
        Assert.Equal(platform.ShakeIntensity, Mathf.Abs(shake.localPosition.x), 4);
        Assert.Equal(-0.5f, platform.transform.position.y);

        Assert.True(EnemyLevel.StepUntil(() => EnemyLevel.Played("sfx_obj_fruit_fall_00"), 130));
        // When it falls, the ground sprite is expected at sorting order 4.
        Assert.Equal(4, shake.GetComponent<SpriteRenderer>().sortingOrder);
        StandInEngine.Step(30);
        Assert.True(platform.transform.position.y < -4f);
        Assert.True(player.transform.position.y < -1f);
        // After falling, the platform switches itself off and is already back at its start height
        // of -0.5.
        Assert.True(EnemyLevel.StepUntil(() => !platform.gameObject.activeSelf, 150));
        Assert.Equal(-0.5f, platform.transform.position.y);

        // A season change is expected to reactivate the platform with its shake offset cleared.
        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.B);
        Assert.True(platform.gameObject.activeSelf);
        Assert.Equal(0f, shake.localPosition.x);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void AStompFromAboveBreaksTheFloorWithItsRockSoundStopsTheFallAndACheckpointResetPutsItBack()
    {
        EnemyLevel.Start();
        CDralaviaCharacterBehavior player = EnemyLevel.FoxPlayer(0f, 0.01f);
        CDralaviaItemBreakablePlatform floor = Platform<CDralaviaItemBreakablePlatform>("Floor", 0f);
        floor.GroundCollider = floor.transform.Find("Ground").GetComponent<BoxCollider2D>();
        floor.DestroyEffect = EnemyLevel.Prefab("Rubble");
        floor.StompAirHitEffect = EnemyLevel.Prefab("Smoke");
        floor.ActivateEffect = EnemyLevel.Prefab("Rebuilt");
        floor.gameObject.SetActive(true);
        EnemyLevel.ShootCheckpoint(0f);
        GameObject slash = EnemyLevel.Melee(player, CDralaviaMeleeWeapon.MeleeType.Normal);
        GameObject stomp = EnemyLevel.Melee(player, CDralaviaMeleeWeapon.MeleeType.StompAttack);
        // Both hit zones sit 0.1 above the player's feet, inside the floor trigger that spans y
        // -0.3 to 0.5.
        slash.transform.localPosition = stomp.transform.localPosition = new Vector3(0f, 0.1f, 0f);
        StandInEngine.Step(10);

        // A normal slash does not break the floor; only the stomp below does.
        Hit(slash);
        Assert.True(floor.gameObject.activeSelf);
        // The stomp is left on for a single step, which is expected to be enough to break the
        // floor.
        stomp.SetActive(true);
        StandInEngine.Step();
        Assert.False(floor.gameObject.activeSelf);
        Assert.False(floor.GroundCollider.gameObject.activeSelf);
        Assert.True(EnemyLevel.Played("sfx_dst_floor_rock_00"));
        Assert.NotNull(GameObject.Find("Rubble(Clone)"));
        Assert.NotNull(GameObject.Find("Smoke(Clone)"));
        StandInEngine.Step(40);
        // The smoke clone is expected to be gone within 40 steps.
        Assert.Null(GameObject.Find("Smoke(Clone)"));
        // With the ground collider off, the player falls below the former floor top.
        Assert.True(player.transform.position.y < -0.5f);

        EnemyLevel.KillPlayerAndRespawn();
        Assert.True(floor.gameObject.activeSelf);
        Assert.True(floor.GroundCollider.gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("Rebuilt(Clone)"));
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void AStompedWellLosesItsFloorOnceWithTheRockSoundAndGetsItBackOnACheckpointReset()
    {
        EnemyLevel.Start();
        CDralaviaCharacterBehavior player = EnemyLevel.FoxPlayer(0f, 0.01f);
        CDralaviaItemWell well = Platform<CDralaviaItemWell>("Well", 0f);
        well.GroundCollider = well.transform.Find("Ground").GetComponent<BoxCollider2D>();
        well.gameObject.SetActive(true);
        EnemyLevel.ShootCheckpoint(0f);
        GameObject stomp = EnemyLevel.Melee(player, CDralaviaMeleeWeapon.MeleeType.StompAttack);
        stomp.transform.localPosition = new Vector3(0f, 0.1f, 0f);
        StandInEngine.Step(10);

        stomp.SetActive(true);
        StandInEngine.Step();
        // Unlike the breakable platform, the well keeps its own object active and only turns its
        // ground collider off.
        Assert.True(well.gameObject.activeSelf);
        Assert.False(well.GroundCollider.gameObject.activeSelf);
        Assert.True(EnemyLevel.Played("sfx_dst_floor_rock_00"));

        EnemyLevel.KillPlayerAndRespawn();
        Assert.True(well.GroundCollider.gameObject.activeSelf);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void AnElevatorRunsItsPathInSeasonAAndStandsStillInSeasonB()
    {
        LevelWithPlayer(-10f);
        GameObject lift = EnemyLevel.Inactive("Elevator");
        // A path at speed 2 running from the elevator's start up to 4 above it.
        EnemyLevel.Path(lift, 2f, Vector3.zero, new Vector3(0f, 4f, 0f));
        lift.AddComponent<CDralaviaItemElevator>();
        lift.SetActive(true);

        StandInEngine.Step(30);
        // The elevator is at about y 1 after 30 steps. It holds y 1 through season B and reaches y
        // 2 after 30 more steps in A, so B pauses the run rather than resetting it.
        Assert.Equal(1f, lift.transform.position.y, 1);
        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.B);
        StandInEngine.Step(30);
        Assert.Equal(1f, lift.transform.position.y, 1);
        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.A);
        StandInEngine.Step(30);
        Assert.Equal(2f, lift.transform.position.y, 1);
        EnemyLevel.NoErrors();
    }

    // Level items

    [Fact]
    public void LeavesFillTheirColumnToTheFloorOnlyCarryThePlayerInAutumnAndRiseWhenItLands()
    {
        EnemyLevel.Start();
        EnemyLevel.Floor(-12f, -6f);
        CharacterBehavior player = EnemyLevel.Player(-8f);
        // Season B is set to Autumn, so SetSeason(Autumn) below puts the level in its B season.
        CDralaviaSeasonManager.Instance.SeasonB = CDralaviaSeasonManager.Season.Autumn;
        GameObject column = EnemyLevel.Inactive("Leaves");
        column.transform.position = new Vector3(0f, -1f, 0f);
        GameObject template = new GameObject("Leaf") { layer = 20 };
        template.transform.SetParent(column.transform, false);
        template.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 0.2f);
        template.AddComponent<Animator>();
        CDralaviaItemLeaf leaf = template.AddComponent<CDralaviaItemLeaf>();
        leaf.XMovement = 0f;
        leaf.YSpeedLandingBoost = 1f;
        leaf.YSpeedDecay = 0.5f;
        CDralaviaItemLeavesContainer container = column.AddComponent<CDralaviaItemLeavesContainer>();
        container.LeavesSequence = new[] { template };
        // On activation the column is expected to fill with copies of the template 2 apart, at y
        // -1, -3, -5 and -7.
        container.EndPoint = new Vector3(0f, -8f, 0f);
        container.TimeBetweenSequence = 4f;
        column.SetActive(true);

        StandInEngine.Step();
        CDralaviaItemLeaf[] leaves = column.GetComponentsInChildren<CDralaviaItemLeaf>();
        Assert.Equal(new[] { -7f, -5f, -3f, -1f }, leaves.Select(l => Mathf.Round(l.transform.position.y)).OrderBy(y => y));
        // The leaves' colliders stay off until autumn.
        Assert.All(leaves, l => Assert.False(l.GetComponent<Collider2D>().enabled));

        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.Autumn);
        StandInEngine.Step();
        Assert.All(leaves, l => Assert.True(l.GetComponent<Collider2D>().enabled));
        // The third leaf from the bottom is the one the player is dropped onto, 0.15 above it.
        CDralaviaItemLeaf ridden = leaves.OrderBy(l => l.transform.position.y).ElementAt(2);
        player.transform.position = new Vector3(0f, ridden.transform.position.y + 0.15f, 0f);
        StandInEngine.Step(6);
        float landed = ridden.transform.position.y;
        Assert.Equal(ridden.gameObject, player.GetComponent<CDralaviaCorgiController>().StandingOn);
        StandInEngine.Step(30);
        // After landing the leaf rises by more than 0.1, and the player rides on it about 0.1
        // above it.
        Assert.True(ridden.transform.position.y > landed + 0.1f);
        Assert.Equal(ridden.transform.position.y + 0.1f, player.transform.position.y, 1);

        // The leaf is eventually destroyed, and the player is expected to end with y between -9.5
        // and -7.
        Assert.True(EnemyLevel.StepUntil(() => !ridden, 900));
        Assert.InRange(player.transform.position.y, -9.5f, -7f);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void ARotationBladeHurtsByTheEnvironmentDamageAndSeasonBFreezesItsTurnWhereSeasonATakesItUp()
    {
        CharacterBehavior player = LevelWithPlayer(-10f);
        StandInEngine.Step();
        int health = player.Health;
        GameObject pole = EnemyLevel.Inactive("Pole");
        pole.transform.position = new Vector3(3f, 0f, 0f);
        GameObject bladeA = new GameObject("BladeA", typeof(Animator)), bladeB = new GameObject("BladeB", typeof(Animator));
        bladeA.transform.SetParent(pole.transform, false);
        bladeB.transform.SetParent(pole.transform, false);
        bladeA.AddComponent<BoxCollider2D>().isTrigger = true;
        bladeA.AddComponent<CDralaviaGiveDamageToPlayer>();
        CDralaviaItemRotationBlade blade = pole.AddComponent<CDralaviaItemRotationBlade>();
        blade.BladeSeasonA = bladeA;
        blade.BladeSeasonB = bladeB;
        pole.SetActive(true);
        Animator a = bladeA.GetComponent<Animator>(), b = bladeB.GetComponent<Animator>();

        // Season B is expected to freeze both blade animators at the same point. After the return
        // to A they advance again.
        StandInEngine.Step(77);
        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.B);
        StandInEngine.Step(30);
        Assert.Equal(0.3f, a.GetCurrentAnimatorStateInfo(0).normalizedTime, 1);
        Assert.Equal(0.3f, b.GetCurrentAnimatorStateInfo(0).normalizedTime, 1);
        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.A);
        StandInEngine.Step(30);
        Assert.Equal(0.8f, a.GetCurrentAnimatorStateInfo(0).normalizedTime, 1);

        player.transform.position = new Vector3(3f, 0f, 0f);
        StandInEngine.Step();
        // No DamageToGive is set on the blade, so the 20 lost is the component's own amount.
        Assert.Equal(health - 20, player.Health);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void ASpikeTrapGoesOffOnceWhenThePlayerStepsOnItAndOpensItsDamagingSpikesAfterItsPause()
    {
        CharacterBehavior player = LevelWithPlayer(-5f);
        StandInEngine.Step();
        int health = player.Health;
        GameObject trap = EnemyLevel.Inactive("SpikeTrap");
        trap.transform.position = new Vector3(0f, 0f, 0f);
        BoxCollider2D trigger = trap.AddComponent<BoxCollider2D>();
        trigger.isTrigger = true;
        CDralaviaItemSpikeTrap spikes = trap.AddComponent<CDralaviaItemSpikeTrap>();
        spikes.TrapTriggerCollider = trigger;
        spikes.TrapDamageColliderTime = 0.5f;
        spikes.TrapFall = Spikes(trap, "Fall");
        spikes.TrapWinter = Spikes(trap, "Winter");
        // Only the fall spikes stay active; the winter spikes are off for this test.
        spikes.TrapWinter.gameObject.SetActive(false);
        trap.SetActive(true);
        // Enabling the trap is expected to add a damage dealer to the fall spikes and start with
        // their collider off.
        Assert.NotNull(spikes.TrapFall.GetComponent<CDralaviaGiveDamage>());
        Assert.False(spikes.TrapFall.GetComponent<PolygonCollider2D>().enabled);

        player.transform.position = Vector3.zero;
        StandInEngine.Step();
        // Stepping on the trap starts both spike animators and turns the trigger off, so it only
        // goes off once.
        Assert.True(spikes.TrapFall.enabled && spikes.TrapWinter.enabled);
        Assert.False(trigger.enabled);
        StandInEngine.Step(10);
        // Ten steps later the fall animator is paused and the player is still unhurt.
        Assert.False(spikes.TrapFall.enabled);
        Assert.Equal(health, player.Health);
        StandInEngine.Step(30);
        // After the pause the spikes open, their collider is on and the player loses 10.
        Assert.True(spikes.TrapFall.enabled && spikes.TrapWinter.enabled);
        Assert.True(spikes.TrapFall.GetComponent<PolygonCollider2D>().enabled);
        Assert.Equal(health - 10, player.Health);

        // The collider stays on for 120 more steps while the player stands on it, with no further
        // health loss.
        StandInEngine.Step(120);
        Assert.True(spikes.TrapFall.GetComponent<PolygonCollider2D>().enabled);
        Assert.Equal(health - 10, player.Health);
        EnemyLevel.NoErrors();
    }

    /// <summary>
    /// Builds a spike child with a triangle collider 1 wide and 1 tall and a
    /// RuntimeAnimatedColliderSwitch. It returns the animator the trap toggles.
    /// </summary>
    static Animator Spikes(GameObject trap, string name)
    {
        GameObject spikes = new GameObject(name, typeof(Animator));
        spikes.transform.SetParent(trap.transform, false);
        spikes.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f), new Vector2(0f, 1f) };
        spikes.GetComponent<PolygonCollider2D>().isTrigger = true;
        spikes.AddComponent<RuntimeAnimatedColliderSwitch>();
        return spikes.GetComponent<Animator>();
    }

    [Fact]
    public void ATreadmillPushesThePlayerItsWayInSeasonAAndNotInSeasonB()
    {
        CharacterBehavior player = LevelWithPlayer(0f);
        GameObject mill = EnemyLevel.Inactive("Treadmill");
        GameObject belt = new GameObject("Belt");
        belt.transform.SetParent(mill.transform, false);
        BoxCollider2D zone = belt.AddComponent<BoxCollider2D>();
        zone.size = new Vector2(40f, 1f);
        zone.offset = new Vector2(0f, 0.5f);
        // The force is set to +1 here. Enabling the treadmill with DirectionRight false is
        // expected to make the belt a trigger and flip the force to -1.
        belt.AddComponent<SurfaceModifier>().AddedForce = new Vector2(1f, 0f);
        mill.AddComponent<CDralaviaItemTreadmill>().DirectionRight = false;
        mill.SetActive(true);
        Assert.True(zone.isTrigger);
        Assert.Equal(-1f, belt.GetComponent<SurfaceModifier>().AddedForce.x);

        StandInEngine.Step(30);
        // In season A the belt pushes the player left past x -0.5 within 30 steps.
        Assert.True(player.transform.position.x < -0.5f);
        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.B);
        // Ten steps in season B let the push die down before x is recorded; the player must then
        // hold still.
        StandInEngine.Step(10);
        float x = player.transform.position.x;
        StandInEngine.Step(30);
        Assert.Equal(x, player.transform.position.x, 2);
        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.A);
        StandInEngine.Step(30);
        Assert.True(player.transform.position.x < x - 0.5f);

        // Turning the treadmill off and on again must not break the season B stop that follows.
        mill.SetActive(false);
        mill.SetActive(true);
        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.B);
        StandInEngine.Step(10);
        x = player.transform.position.x;
        StandInEngine.Step(30);
        Assert.Equal(x, player.transform.position.x, 2);
        EnemyLevel.NoErrors();
    }

    // Damage dealers and hazards

    /// <summary>A hazard: a trigger box 1 wide at x holding the damage dealer.</summary>
    static T Hazard<T>(string name, float x, bool colliderOn = true) where T : GiveDamageToPlayer
    {
        // colliderOn false lets a test check that the hazard turns its own collider on.
        GameObject hazard = EnemyLevel.Inactive(name);
        hazard.transform.position = new Vector3(x, 0f, 0f);
        BoxCollider2D box = hazard.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.offset = new Vector2(0f, 0.5f);
        box.enabled = colliderOn;
        T dealer = hazard.AddComponent<T>();
        hazard.SetActive(true);
        return dealer;
    }

    [Fact]
    public void TouchDamageHurtsThePlayerAndKnocksItAwayAndUp()
    {
        CharacterBehavior player = LevelWithPlayer(-3f);
        StandInEngine.Step();
        int health = player.Health;
        CDralaviaGiveDamageToPlayer thorns = Hazard<CDralaviaGiveDamageToPlayer>("Thorns", 0.5f);
        thorns.DamageToGive = 20;

        player.transform.position = Vector3.zero;
        StandInEngine.Step();
        Assert.Equal(health - 20, player.Health);
        Vector2 speed = player.GetComponent<CDralaviaCorgiController>().Speed;
        // The player came from the left of the hazard at x 0.5, so the knockback is expected to
        // push left and up.
        Assert.True(speed.x < -5f);
        Assert.True(speed.y > 4f);
        StandInEngine.Step(10);
        Assert.True(player.transform.position.x < -0.5f);
        Assert.True(player.transform.position.y > 0.3f);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void AGiveDamageHazardHurtsEnemiesToo()
    {
        LevelWithPlayer(-10f);
        CDralaviaAIWalk enemy = EnemyLevel.Enemy<CDralaviaAIWalk>(3f);
        enemy.DoSpawn = false;
        enemy.gameObject.SetActive(true);
        Hazard<CDralaviaGiveDamage>("Spikes", 0f).DamageToGive = 20;

        enemy.transform.position = Vector3.zero;
        StandInEngine.Step();
        // The hazard's 20 damage is expected to leave the enemy at 10 health.
        Assert.Equal(10, EnemyLevel.Health(enemy).CurrentHealth);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void ABarrierPushesThePlayerBackWithDoubleForceAsLongAsItIsInIt()
    {
        CharacterBehavior player = LevelWithPlayer(0f);
        StandInEngine.Step();
        int health = player.Health;
        CDralaviaGiveDamageBarrier barrier = Hazard<CDralaviaGiveDamageBarrier>("Barrier", 0.3f);
        barrier.DamageToGive = 0;
        // At 4 tall and 1 wide around x 0.3, the barrier box covers x -0.2 to 0.8 and overlaps the
        // player standing at x 0.
        barrier.GetComponent<BoxCollider2D>().size = new Vector2(1f, 4f);

        StandInEngine.Step(2);
        // A speed below -15 is the doubled push back. It keeps up until the player is past x -1,
        // with no health lost at zero damage.
        Assert.True(player.GetComponent<CDralaviaCorgiController>().Speed.x < -15f);
        Assert.True(EnemyLevel.StepUntil(() => player.transform.position.x < -1f, 20));
        Assert.Equal(health, player.Health);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void AFireColumnHurtsThePlayerAndBurnsArrowsButIsOutInSeasonB()
    {
        CharacterBehavior player = LevelWithPlayer(-3f);
        StandInEngine.Step();
        int health = player.Health;
        Hazard<CDralaviaFireCollumn>("FireColumn", 0f).DamageToGive = 20;

        // The arrow starts at x -2 and flies right into the column at x 0, where it is expected to
        // burn.
        SimpleProjectile arrow = Object.Instantiate(EnemyLevel.Projectile<SimpleProjectile>(10, 10f), new Vector3(-2f, 0.5f, 0f), Quaternion.identity);
        arrow.Initialize(player.gameObject, Vector2.right, Vector2.zero);
        StandInEngine.Step(10);
        Assert.False(arrow);
        player.transform.position = Vector3.zero;
        StandInEngine.Step();
        Assert.Equal(health - 20, player.Health);

        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.B);
        // The player leaves for five steps and comes back, so a fresh entry into the column
        // happens in season B.
        player.transform.position = new Vector3(-3f, 0f, 0f);
        StandInEngine.Step(5);
        player.transform.position = Vector3.zero;
        arrow = Object.Instantiate(EnemyLevel.Projectile<SimpleProjectile>(10, 10f), new Vector3(-2f, 0.5f, 0f), Quaternion.identity);
        arrow.Initialize(player.gameObject, Vector2.right, Vector2.zero);
        StandInEngine.Step(10);
        // In season B the fire is out: the arrow survives and the player loses nothing more.
        Assert.True(arrow);
        Assert.Equal(health - 20, player.Health);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void AThundercloudStrikesWithTheLowEnemyDamageOnlyInSeasonB()
    {
        CharacterBehavior player = LevelWithPlayer(-3f);
        StandInEngine.Step();
        int health = player.Health;
        CDralaviaThundercloud cloud = Hazard<CDralaviaThundercloud>("Thundercloud", 0f, colliderOn: false);
        // The cloud's own default damage is 10. It starts with its collider off, so it does
        // nothing in season A.
        Assert.Equal(10, cloud.DamageToGive);

        player.transform.position = Vector3.zero;
        StandInEngine.Step(5);
        Assert.Equal(health, player.Health);
        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.B);
        StandInEngine.Step();
        Assert.Equal(health - 10, player.Health);
        EnemyLevel.NoErrors();
    }

    // Path movement

    [Fact]
    public void APathFollowerGoesBackAndForthAlongItsPathTurningToFaceItsWay()
    {
        LevelWithPlayer(-10f);
        GameObject mover = EnemyLevel.Inactive("Platform");
        mover.transform.position = new Vector3(2f, 3f, 0f);
        // Path points are relative to the start of (2, 3), so the platform moves between world x 1
        // and x 4 at speed 3.
        CDralaviaPathMovement path = EnemyLevel.Path(mover, 3f, new Vector3(-1f, 0f, 0f), new Vector3(2f, 0f, 0f));
        path.CheckOrientation = true;
        mover.SetActive(true);

        StandInEngine.Step();
        // Without DontInitPosition the first step puts the platform on the first path point, x 1.
        Assert.Equal(1f, mover.transform.position.x, 1);
        StandInEngine.Step(30);
        // 30 steps move it 1.5, to x 2.5, at 0.05 per step, facing right with a negative x scale.
        // 40 more steps cover 2.0: 1.5 to reach x 4 and 0.5 back, to about 3.5, now facing left.
        Assert.Equal(2.5f, mover.transform.position.x, 1);
        Assert.True(mover.transform.localScale.x < 0f);
        StandInEngine.Step(40);
        Assert.InRange(mover.transform.position.x, 3.3f, 3.7f);
        Assert.True(mover.transform.localScale.x > 0f);
        Assert.Equal(3f, mover.transform.position.y);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void APathFollowerThatKeepsItsScenePositionStartsFromThereAndHeadsForItsFirstPoint()
    {
        LevelWithPlayer(-10f);
        GameObject mover = EnemyLevel.Inactive("Platform");
        mover.transform.position = new Vector3(2f, 3f, 0f);
        CDralaviaPathMovement path = EnemyLevel.Path(mover, 3f, new Vector3(-1f, 0f, 0f), new Vector3(2f, 0f, 0f));
        // DontInitPosition keeps the scene position of x 2, so the first step only moves 0.05
        // toward the first point, x 1.
        path.DontInitPosition = true;
        mover.SetActive(true);

        StandInEngine.Step();
        Assert.Equal(1.95f, mover.transform.position.x, 2);
        float nearest = 2f;
        for (int i = 0; i < 40; i++)
        {
            StandInEngine.Step();
            nearest = Mathf.Min(nearest, mover.transform.position.x);
        }
        // Moving 0.05 per step, it needs 20 steps to reach x 1 and 20 more to get back to about 2.
        // The lowest x is therefore about 1 and the end is above 1.5.
        Assert.InRange(nearest, 1f, 1.1f);
        Assert.True(mover.transform.position.x > 1.5f);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void AFlierOnAPathIsBackAtItsStartAfterACheckpointResetAndFliesTheFirstLegAgain()
    {
        LevelWithPlayer(-10f);
        CDralaviaAIFlight flier = EnemyLevel.Enemy<CDralaviaAIFlight>(0f, 3f);
        flier.GetComponent<CDralaviaCorgiController>().DefaultParameters.Gravity = 0f;
        flier.DoSpawn = false;
        EnemyLevel.Path(flier.gameObject, 3f, Vector3.zero, new Vector3(3f, 0f, 0f));
        flier.gameObject.SetActive(true);
        StandInEngine.Step(2);
        // The checkpoint is placed at x -10, away from the flier's path.
        EnemyLevel.ShootCheckpoint(-10f);
        StandInEngine.Step(40);
        // After 40 steps the flier is expected between x 1.5 and 2.5 on its leg from 0 to 3.
        Assert.InRange(flier.transform.position.x, 1.5f, 2.5f);

        EnemyLevel.KillPlayerAndRespawn();
        // The reset puts the flier back at its start, x 0. It then flies the first leg again,
        // about 1.5 after 30 steps.
        Assert.Equal(0f, flier.transform.position.x, 1);
        StandInEngine.Step(30);
        Assert.InRange(flier.transform.position.x, 1.3f, 1.6f);
        EnemyLevel.NoErrors();
    }
}
