using System.Linq;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;

/// <summary>Issue 9, jobs 5 to 10: animals, destructibles, platforms, level items, damage dealers and path movement.</summary>
public class LevelObjectTests : GameTest
{
    static CharacterBehavior LevelWithPlayer(float x)
    {
        Level.Start();
        Level.Floor(-30f, 30f);
        return Level.Player(x);
    }

    /// <summary>One melee attack: the hit zone is on for a few frames, as the melee ability holds it, then off.</summary>
    static void Hit(GameObject melee)
    {
        melee.SetActive(true);
        StandInEngine.Step(3);
        melee.SetActive(false);
        StandInEngine.Step();
    }

    // Job 5: animals

    [Fact]
    public void MeleeHitsOnTheBeehiveReleaseUpToThreeSwarmsThatGoWhenTheyReachThePlayerAndOnARespawn()
    {
        CharacterBehavior player = LevelWithPlayer(0f);
        GameObject melee = Level.Melee(player, CDralaviaMeleeWeapon.MeleeType.Normal);
        CDralaviaAnimalBees bees = Level.EnemyPrefab<CDralaviaAnimalBees>(Level.Trigger("Attack"));
        bees.GetComponent<BoxCollider2D>().isTrigger = true;
        bees.GetComponent<CDralaviaCorgiController>().DefaultParameters.Gravity = 0f;
        bees.HomingDistance = 2f;
        bees.ShootDistance = 2f;
        bees.DoSpawn = false;
        GameObject tree = new GameObject("Tree");
        GameObject hive = new GameObject("Beehive");
        hive.transform.SetParent(tree.transform);
        hive.transform.position = new Vector3(1.2f, 0.7f, 0f);
        hive.AddComponent<BoxCollider2D>().isTrigger = true;
        CDralaviaAnimalBeehive beehive = hive.AddComponent<CDralaviaAnimalBeehive>();
        beehive.BeesPrefab = bees;
        beehive.BeesOffset = new Vector2(0f, 6f);
        Level.ShootCheckpoint(0f);

        for (int i = 0; i < 4; i++) Hit(melee);
        CDralaviaAnimalBees[] swarms = tree.GetComponentsInChildren<CDralaviaAnimalBees>();
        Assert.Equal(3, swarms.Length);
        Assert.All(swarms, s => Assert.InRange(s.transform.position.y, 6.6f, 6.8f));

        CDralaviaAnimalBees swarm = swarms[0];
        swarm.transform.position = new Vector3(1.2f, 1.2f, 0f);
        Assert.True(Level.StepUntil(() => Level.Played("sfx_animal_wasp_fly_00"), 10));
        Assert.True(Level.StepUntil(() => !swarm.gameObject.activeSelf, 60));
        Hit(melee);
        Assert.True(swarm.gameObject.activeSelf);
        Assert.Equal(3, tree.GetComponentsInChildren<CDralaviaAnimalBees>(true).Length);

        Level.KillPlayerAndRespawn();
        Assert.Empty(tree.GetComponentsInChildren<CDralaviaAnimalBees>(true));
        Level.NoErrors();
    }

    [Fact]
    public void TheSnowmanTellsItsAnimatorOfEachSeasonChange()
    {
        LevelWithPlayer(-10f);
        CDralaviaAnimalSnowman snowman = Level.Enemy<CDralaviaAnimalSnowman>(3f, 0f, Level.Bool("SeasonChange"));
        snowman.DoSpawn = false;
        snowman.gameObject.SetActive(true);
        StandInEngine.Step();

        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.B);
        Assert.True(Level.Animator(snowman).GetBool("SeasonChange"));
        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.A);
        Assert.False(Level.Animator(snowman).GetBool("SeasonChange"));
        Level.NoErrors();
    }

    // Job 6: destructibles

    /// <summary>The level's drop prefabs: small and big mana and hearts.</summary>
    static void DropPrefabs()
    {
        LevelManager level = LevelManager.Instance;
        level.m_mana_small = Pickup<CDralaviaPickupMana>("ManaSmall");
        level.m_mana_big = Pickup<CDralaviaPickupMana>("ManaBig");
        level.m_health_small = Pickup<CDralaviaPickupHealth>("HeartSmall");
        level.m_health_big = Pickup<CDralaviaPickupHealth>("HeartBig");
    }

    static GameObject Pickup<T>(string name) where T : CDralaviaPickup
    {
        GameObject pickup = Level.Prefab(name, typeof(BoxCollider2D), typeof(Animator), typeof(SpriteRenderer), typeof(T));
        pickup.GetComponent<BoxCollider2D>().isTrigger = true;
        return pickup;
    }

    static T Breakable<T>(string name, float x, float y = 0f) where T : CDralaviaDestroyItem
    {
        GameObject item = Level.Inactive(name);
        item.transform.position = new Vector3(x, y, 0f);
        item.AddComponent<BoxCollider2D>().offset = new Vector2(0f, 0.5f);
        item.GetComponent<BoxCollider2D>().isTrigger = true;
        T breakable = item.AddComponent<T>();
        breakable.DestroyEffect = Level.Prefab(name + "Effect");
        item.SetActive(true);
        return breakable;
    }

    static string Dropped(GameObject drop)
    {
        return drop.name.Replace("(Clone)", string.Empty);
    }

    [Fact]
    public void UrnsBreakOnMeleeWithTheirSoundDropPickupsAtFloorHeightAndComeBackOnACheckpointReset()
    {
        CharacterBehavior player = LevelWithPlayer(0f);
        GameObject melee = Level.Melee(player, CDralaviaMeleeWeapon.MeleeType.Normal);
        melee.GetComponent<CDralaviaMeleeWeapon>().CollisionMask = 1;
        DropPrefabs();
        CDralaviaDestructibleUrn[] urns = Enumerable.Range(0, 4).Select(i => Breakable<CDralaviaDestructibleUrn>("Urn", 1.2f, 0.3f)).ToArray();
        Level.ShootCheckpoint(0f);

        Hit(melee);
        Assert.All(urns, u => Assert.False(u.gameObject.activeSelf));
        Assert.True(Level.Played("sfx_dst_urn_00"));
        Assert.Equal(4, GameObject.FindObjectsOfType<Transform>().Count(t => t.name == "UrnEffect(Clone)"));
        CDralaviaPickup[] drops = Level.All<CDralaviaPickup>();
        Assert.NotEmpty(drops);
        foreach (CDralaviaPickup drop in drops)
        {
            Assert.True(drop.IsDynamicallySpawned);
            Assert.Equal(0.6f, drop.transform.position.y, 3);
            string kind = Dropped(drop.gameObject);
            float amount = drop is CDralaviaPickupMana ? ((CDralaviaPickupMana)drop).ManaToAdd : ((CDralaviaPickupHealth)drop).HealToAdd;
            Assert.Equal(kind == "ManaSmall" ? 20 : kind == "ManaBig" ? 50 : kind == "HeartSmall" ? 20 : 40, amount);
        }

        Level.KillPlayerAndRespawn();
        Assert.All(urns, u => Assert.True(u.gameObject.activeSelf));
        Assert.Empty(Level.All<CDralaviaPickup>());
        Level.NoErrors();
    }

    [Fact]
    public void ADestructibleDropsSmallAndBigManaAndHeartsByTheirWeightsAndNothingOtherwise()
    {
        LevelWithPlayer(-20f);
        DropPrefabs();
        GameObject weapon = Level.Melee(CDralaviaGameManager.GetInstance().Player, CDralaviaMeleeWeapon.MeleeType.Normal);
        const int count = 400;
        for (int i = 0; i < count; i++)
            Breakable<CDralaviaDestructible>("Rock", i % 20, 3f).TakeDamage(10, weapon, DamageType.Normal);

        var kinds = Level.All<CDralaviaPickup>().GroupBy(p => Dropped(p.gameObject)).ToDictionary(g => g.Key, g => g.Count());
        Assert.InRange(kinds["ManaSmall"], 95, 145);
        Assert.InRange(kinds["HeartSmall"], 60, 100);
        Assert.InRange(kinds["ManaBig"], 25, 55);
        Assert.InRange(kinds["HeartBig"], 10, 30);
        Assert.InRange(count - kinds.Values.Sum(), 115, 165);
        Level.NoErrors();
    }

    [Fact]
    public void TheFrogDestructibleBreaksOnlyByItsOwnHandAndStaysToBeSeen()
    {
        LevelWithPlayer(-20f);
        DropPrefabs();
        GameObject weapon = Level.Melee(CDralaviaGameManager.GetInstance().Player, CDralaviaMeleeWeapon.MeleeType.Normal);
        CDralaviaDestructibleFrog frog = Breakable<CDralaviaDestructibleFrog>("Frog", 2f);

        frog.TakeDamage(10, weapon, DamageType.Normal);
        Assert.Null(GameObject.Find("FrogEffect(Clone)"));
        frog.TakeDamage(10, frog.gameObject, DamageType.Normal);
        Assert.NotNull(GameObject.Find("FrogEffect(Clone)"));
        Assert.True(frog.gameObject.activeSelf);
        Assert.False(frog.enabled);
        frog.TakeDamage(10, frog.gameObject, DamageType.Normal);
        Assert.Single(GameObject.FindObjectsOfType<Transform>().Where(t => t.name == "FrogEffect(Clone)"));
        Level.NoErrors();
    }

    [Fact]
    public void AnArrowItemBreaksOnlyByAnArrowThroughItsDamageRelayAndComesBackOnACheckpointReset()
    {
        CharacterBehavior player = LevelWithPlayer(0f);
        CDralaviaDestroyItem item = Breakable<CDralaviaDestroyItem>("Rope", 5f, 2f);
        item.m_HitType = CDralaviaDestroyItem.HitType.Arrow;
        GameObject knot = new GameObject("Knot") { layer = Level.EnemyLayer };
        knot.transform.position = new Vector3(3f, 0.7f, 0f);
        knot.AddComponent<BoxCollider2D>().isTrigger = true;
        knot.AddComponent<CDralaviaTakeDamage>().LinkedDamageObject = item;
        Level.ShootCheckpoint(0f);

        item.TakeDamage(10, Level.Melee(player, CDralaviaMeleeWeapon.MeleeType.Normal), DamageType.Normal);
        Assert.True(item.gameObject.activeSelf);
        SimpleProjectile arrow = Object.Instantiate(Level.Projectile<SimpleProjectile>(10, 10f), new Vector3(1f, 0.7f, 0f), Quaternion.identity);
        arrow.CollisionMask = 1 << Level.EnemyLayer;
        arrow.Initialize(player.gameObject, Vector2.right, Vector2.zero);
        StandInEngine.Step(20);
        Assert.False(item.gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("RopeEffect(Clone)"));
        Assert.False(arrow);

        Level.KillPlayerAndRespawn();
        Assert.True(item.gameObject.activeSelf);
        Level.NoErrors();
    }

    [Fact]
    public void AWindowShattersOnAMeleeHitWithItsGlassSoundAndIsWholeAgainAfterACheckpointReset()
    {
        CharacterBehavior player = LevelWithPlayer(0f);
        GameObject melee = Level.Melee(player, CDralaviaMeleeWeapon.MeleeType.Normal);
        melee.GetComponent<CDralaviaMeleeWeapon>().CollisionMask = 1;
        GameObject house = Level.Inactive("Window");
        house.transform.position = new Vector3(1.2f, 0.2f, 0f);
        house.AddComponent<BoxCollider2D>().isTrigger = true;
        GameObject whole = new GameObject("Whole"), broken = new GameObject("Broken");
        whole.transform.SetParent(house.transform);
        broken.transform.SetParent(house.transform);
        CDralaviaItemWindowGlass window = house.AddComponent<CDralaviaItemWindowGlass>();
        window.WindowNormal = whole;
        window.WindowDestroyed = broken;
        window.DestroyEffect = Level.Prefab("Shards");
        house.SetActive(true);
        Assert.False(broken.activeSelf);
        Level.ShootCheckpoint(0f);

        Hit(melee);
        Assert.False(whole.activeSelf);
        Assert.True(broken.activeSelf);
        Assert.True(house.activeSelf);
        Assert.True(Level.Played("sfx_dst_glass_00"));
        Assert.NotNull(GameObject.Find("Shards(Clone)"));

        Level.KillPlayerAndRespawn();
        Assert.True(whole.activeSelf);
        Assert.False(broken.activeSelf);
        Level.NoErrors();
    }

    static SimpleProjectile Shoot(CharacterBehavior player, CDralaviaBow.ArrowType type, float y)
    {
        SimpleProjectile arrow = Object.Instantiate(Level.Projectile<SimpleProjectile>(10, 10f), new Vector3(player.transform.position.x + 1f, y, 0f), Quaternion.identity);
        arrow.CollisionMask = 1 << Level.EnemyLayer;
        arrow.m_type = type;
        arrow.Initialize(player.gameObject, Vector2.right, Vector2.zero);
        return arrow;
    }

    [Fact]
    public void ATargetHitByItsArrowTypeShowsItsPlatformsAndUnlocksAndHidesItsBlockersAndOnlyInCameraScope()
    {
        Level.Start();
        Level.Floor(-30f, 30f);
        CDralaviaCharacterBehavior player = Level.FoxPlayer(0f);
        GameObject board = Level.Inactive("Target");
        board.layer = Level.EnemyLayer;
        board.transform.position = new Vector3(4f, 1f, 0f);
        board.AddComponent<BoxCollider2D>().isTrigger = true;
        CDralaviaItemTarget target = board.AddComponent<CDralaviaItemTarget>();
        target.m_HitType = CDralaviaDestroyItem.HitType.Arrow;
        target.ArrowType = CDralaviaBow.ArrowType.Fire;
        target.ActivateEffect = Level.Prefab("Unlocked");
        CDralaviaPlatformWood wood = new GameObject("Wood").AddComponent<CDralaviaPlatformWood>();
        wood.ActivateEffect = Level.Prefab("Planks");
        CDralaviaPlatform bridge = new GameObject("Bridge").AddComponent<CDralaviaPlatform>();
        CDralaviaPlatform vines = new GameObject("Vines").AddComponent<CDralaviaPlatform>();
        vines.gameObject.SetActive(false);
        target.Platforms = new CDralaviaPlatform[] { wood };
        target.OtherUnlockObjects = new MonoBehaviour[] { bridge };
        target.OtherHideObjects = new MonoBehaviour[] { vines };
        board.SetActive(true);
        Assert.False(wood.gameObject.activeSelf);
        Assert.False(bridge.gameObject.activeSelf);
        Assert.True(vines.gameObject.activeSelf);

        Camera.main.transform.position = new Vector3(-10f, 2f, -10f);
        StandInEngine.Step(2);
        Shoot(player, CDralaviaBow.ArrowType.Fire, 1.5f);
        StandInEngine.Step(30);
        Assert.True(board.activeSelf);
        Camera.main.transform.position = new Vector3(0f, 2f, -10f);
        StandInEngine.Step(2);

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
        Assert.Equal(new Vector3(0f, 0f, 0f), GameObject.Find("Unlocked(Clone)").transform.position);
        Level.NoErrors();
    }
}
