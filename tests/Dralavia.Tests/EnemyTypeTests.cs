using System.Linq;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;

/// <summary>Issue 9, job 4: what each enemy type does of its own, and its projectiles.</summary>
public class EnemyTypeTests : GameTest
{
    static CharacterBehavior LevelWithPlayer(float x, int difficulty = 2)
    {
        Level.Start(difficulty);
        Level.Floor(-30f, 30f);
        return Level.Player(x);
    }

    [Fact]
    public void BugWalksAtItsSpeedScaledByTheDifficulty()
    {
        LevelWithPlayer(-20f, difficulty: 1);
        CDralaviaEnemyBug bug = Level.Enemy<CDralaviaEnemyBug>(0f);
        bug.DoSpawn = false;
        bug.gameObject.SetActive(true);

        StandInEngine.Step(61);
        Assert.Equal(1.2f, bug.transform.position.x, 1);
        Level.NoErrors();
    }

    [Fact]
    public void BugBJumpsAtThePlayerInABurstOfSpeedThenWalksOnAtItsOwn()
    {
        LevelWithPlayer(1.8f);
        CDralaviaEnemyBugB bug = Level.Enemy<CDralaviaEnemyBugB>(0f, 0f, Level.Trigger("Attack"));
        bug.Speed = 1f;
        bug.DoSpawn = false;
        bug.AttackDistance = 2f;
        bug.AttackRate = 5f;
        bug.gameObject.SetActive(true);

        StandInEngine.Step(2);
        Assert.Equal(3f, bug.Speed);
        Assert.True(Level.Played("sfx_eny_spider_jump_00"));
        StandInEngine.Step(10);
        Assert.True(bug.transform.position.y > 0.5f);
        StandInEngine.Step(30);
        Assert.Equal(1f, bug.Speed);
        Level.NoErrors();
    }

    [Fact]
    public void BushmanAppearsWithItsParticleWhenThePlayerComesAndHomesInOnIt()
    {
        CharacterBehavior player = LevelWithPlayer(-8f);
        CDralaviaEnemyBushman bushman = Level.Enemy<CDralaviaEnemyBushman>(0f, 0f, Level.Trigger("Attack"), Level.Bool("ActiveWalk"));
        bushman.Speed = 2f;
        bushman.AttackDistance = 1f;
        bushman.HomingDistance = 5f;
        bushman.m_spawnParticle = Level.Prefab("SpawnParticle");
        bushman.gameObject.SetActive(true);
        Level.StartTrigger(bushman, -3.5f, CDralaviaAnimationStart.StartType.Pause);

        StandInEngine.Step(30);
        Assert.Equal(0f, bushman.transform.position.x);
        Assert.Null(GameObject.Find("SpawnParticle(Clone)"));

        player.transform.position = new Vector3(-3.5f, 0f, 0f);
        StandInEngine.Step();
        Assert.NotNull(GameObject.Find("SpawnParticle(Clone)"));
        Assert.True(Level.Played("sfx_eny_spawn_00"));
        Assert.True(Level.Animator(bushman).GetBool("ActiveWalk"));
        StandInEngine.Step(60);
        Assert.True(bushman.transform.position.x < -1f);
        Assert.True(bushman.transform.localScale.x < 0f);
        StandInEngine.Step(40);
        Assert.Null(GameObject.Find("SpawnParticle(Clone)"));
        Level.NoErrors();
    }

    [Fact]
    public void CaterpillarStaysInPlaceAttacksThePlayerInRangeAndItsAnimationFiresAProjectileAtIt()
    {
        CharacterBehavior player = LevelWithPlayer(-3f);
        StandInEngine.Step();
        int health = player.Health;
        CDralaviaEnemyCaterpillar caterpillar = Level.Enemy<CDralaviaEnemyCaterpillar>(3f, 0f, Level.Trigger("Attack"));
        caterpillar.Speed = 2f;
        caterpillar.DoSpawn = false;
        caterpillar.AttackDistance = 4f;
        caterpillar.Projectile = Level.Projectile<CDralaviaProjectileCaterpillar>(10, 5f);
        caterpillar.ProjectileOffset = new Vector2(-0.5f, 0.5f);
        caterpillar.gameObject.SetActive(true);

        StandInEngine.Step(30);
        Assert.Equal(3f, caterpillar.transform.position.x);
        Assert.Equal(0f, Level.Animator(caterpillar).GetFloat("Attack"));

        player.transform.position = new Vector3(0f, 0f, 0f);
        StandInEngine.Step(2);
        Assert.Equal(1f, Level.Animator(caterpillar).GetFloat("Attack"));
        Level.AnimationEvent(caterpillar, "CaterpillarFireProjectile");
        Assert.True(Level.Played("sfx_eny_worm_fire_00"));
        Assert.Single(Level.All<CDralaviaProjectileCaterpillar>());
        StandInEngine.Step(80);
        Assert.Equal(health - 10, player.Health);
        Assert.Equal(3f, caterpillar.transform.position.x);
        Level.NoErrors();
    }

    /// <summary>A flying enemy: no collision rays, no gravity.</summary>
    static T Flier<T>(float x, float y, params AnimatorControllerParameter[] parameters) where T : CDralaviaAI
    {
        T flier = Level.Enemy<T>(x, y, parameters);
        flier.GetComponent<CDralaviaCorgiController>().DefaultParameters.Gravity = 0f;
        return flier;
    }

    /// <summary>A crow's bomb: a falling projectile with a solid collider and a body that carries it while kinematic.</summary>
    static T Bomb<T>(string name) where T : CDralaviaProjectileFalling
    {
        T bomb = Level.Projectile<T>(10, 0f);
        bomb.name = name;
        bomb.GetComponent<CircleCollider2D>().isTrigger = false;
        bomb.OnScreenCheck = false;
        return bomb;
    }

    [Fact]
    public void CrowWaitsForThePlayerCrossesTheScreenDropsItsBombPastThePlayerAndIsRemovedOffTheLeft()
    {
        CharacterBehavior player = LevelWithPlayer(-6f);
        CDralaviaEnemyCrow crow = Flier<CDralaviaEnemyCrow>(8f, 5f);
        crow.GoesRightInitially = false;
        crow.DoSpawn = false;
        crow.FireRate = -1f;
        crow.Projectile = Bomb<CDralaviaProjectileCrowA>("Nut");
        crow.ProjectileOffset = new Vector3(0f, -0.5f, 0f);
        crow.gameObject.SetActive(true);

        StandInEngine.Step(30);
        CDralaviaProjectileCrowA bomb = crow.GetComponentInChildren<CDralaviaProjectileCrowA>();
        Assert.NotNull(bomb);
        Assert.Equal(8f, crow.transform.position.x);

        player.transform.position = new Vector3(-3f, 0f, 0f);
        StandInEngine.Step(30);
        Assert.True(Level.Played("sfx_eny_crow_blue_00"));
        Assert.InRange(crow.transform.position.x, 5.5f, 6.5f);
        Assert.Same(crow.transform, bomb.transform.parent);

        Assert.True(Level.StepUntil(() => bomb.transform.parent == null, 200));
        Assert.InRange(crow.transform.position.x, -3.2f, -3f);
        float y = bomb.transform.position.y;
        StandInEngine.Step(20);
        Assert.True(bomb.transform.position.y < y - 0.3f);
        Assert.True(Level.StepUntil(() => !crow.gameObject.activeSelf, 200));
        Assert.InRange(crow.transform.position.x, -10.5f, -9.5f);
        Level.NoErrors();
    }

    [Fact]
    public void KamikazeCrowWaitsForAutumnThenDivesAtThePlayerAndClimbsAway()
    {
        LevelWithPlayer(0f);
        CDralaviaSeasonManager.Instance.SeasonB = CDralaviaSeasonManager.Season.Autumn;
        CDralaviaEnemyCrow crow = Flier<CDralaviaEnemyCrow>(6f, 6f, Level.Bool("Kamikaze"));
        crow.Type = CDralaviaEnemyCrow.CrowType.Kamikaze;
        crow.GoesRightInitially = false;
        crow.DoSpawn = false;
        crow.FireRate = -1f;
        crow.gameObject.SetActive(true);

        StandInEngine.Step(30);
        Assert.Equal(new Vector3(6f, 6f, 0f), crow.transform.position);

        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.Autumn);
        Assert.True(Level.StepUntil(() => Level.Played("sfx_eny_crow_00"), 180));
        float lowest = crow.transform.position.y;
        Assert.InRange(lowest, 0.8f, 1.1f);
        Assert.True(crow.transform.position.x < 6f);
        StandInEngine.Step(80);
        Assert.True(crow.transform.position.y > lowest + 2f);
        Level.NoErrors();
    }

    [Fact]
    public void CrowAWithANutWaitsIdleForAutumnAndThePlayerThenGetsItsBombFromItsAnimationAndDropsIt()
    {
        CharacterBehavior player = LevelWithPlayer(-8f);
        CDralaviaSeasonManager.Instance.SeasonB = CDralaviaSeasonManager.Season.Autumn;
        CDralaviaEnemyCrowA crow = Flier<CDralaviaEnemyCrowA>(6f, 5f, Level.Bool("Idle"));
        crow.BombType = CDralaviaEnemyCrow.CrowBombType.Nut;
        crow.GoesRightInitially = false;
        crow.FireRate = -1f;
        crow.SpawnAnimationName = "Spawn";
        crow.Projectile = Bomb<CDralaviaProjectileCrowA>("Nut");
        crow.gameObject.SetActive(true);
        Animator animator = Level.Animator(crow);

        StandInEngine.Step(20);
        Assert.True(crow.IdleMode);
        Assert.Null(crow.GetComponentInChildren<CDralaviaProjectileCrowA>());
        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.Autumn);
        StandInEngine.Step(20);
        Assert.True(crow.IdleMode);

        player.transform.position = Vector3.zero;
        StandInEngine.Step();
        Assert.False(crow.IdleMode);
        Assert.False(animator.GetBool("Idle"));
        animator.Play("Spawn");
        Level.AnimationEvent(crow, "CrowAInitBomb");
        StandInEngine.Step(10);
        Assert.Equal(6f, crow.transform.position.x);
        animator.Play("Fly");
        CDralaviaProjectileCrowA bomb = crow.GetComponentInChildren<CDralaviaProjectileCrowA>();
        Assert.True(Level.StepUntil(() => bomb.transform.parent == null, 150));
        Assert.InRange(crow.transform.position.x, -0.2f, 0f);
        Level.NoErrors();
    }

    [Fact]
    public void CrowBReleasesItsBoneFlyingAndTheBoneBreaksWithASoundOnTheGround()
    {
        CharacterBehavior player = LevelWithPlayer(0f);
        CDralaviaEnemyCrowB crow = Flier<CDralaviaEnemyCrowB>(4f, 3f);
        crow.GoesRightInitially = false;
        crow.DoSpawn = false;
        crow.FireRate = -1f;
        CDralaviaProjectileCrowB bone = Bomb<CDralaviaProjectileCrowB>("Bone");
        bone.ProjectileAnimator = bone.gameObject.AddComponent<Animator>();
        crow.Projectile = bone;
        crow.ProjectileOffset = new Vector3(0f, -0.5f, 0f);
        crow.gameObject.SetActive(true);

        StandInEngine.Step();
        bone = crow.GetComponentInChildren<CDralaviaProjectileCrowB>();
        Assert.True(Level.StepUntil(() => bone.transform.parent == null, 100));
        player.transform.position = new Vector3(5f, 0f, 0f);
        Assert.Equal(1f, bone.ProjectileAnimator.GetFloat("Fly"));
        Assert.Equal(0f, bone.ProjectileAnimator.GetFloat("Break"));
        Assert.True(Level.StepUntil(() => bone.ProjectileAnimator.GetFloat("Break") == 1f, 100));
        Assert.InRange(bone.transform.position.y, -0.3f, 0.3f);
        Assert.True(Level.Played("sfx_eny_crow_bone_crash_00"));
        Level.NoErrors();
    }

    [Fact]
    public void CrowNestPutsAWaitingNutCrowAmongTheEnemiesAndRebuildsItOnACheckpointReset()
    {
        LevelWithPlayer(-8f);
        GameObject enemies = new GameObject("Enemies");
        CDralaviaEnemyCrowA template = Flier<CDralaviaEnemyCrowA>(0f, 0f);
        template.SpawnAnimationName = "Spawn";
        template.FireRate = -1f;
        GameObject nest = Level.Inactive("Nest");
        nest.transform.position = new Vector3(4f, 3f, 0f);
        CDralaviaEnemyCrowNest crowNest = nest.AddComponent<CDralaviaEnemyCrowNest>();
        crowNest.Crow = template.gameObject;
        crowNest.CrowPositionOffset = new Vector2(0f, 0.5f);
        crowNest.KamikazeDistance = 6f;
        nest.SetActive(true);

        CDralaviaEnemyCrowA crow = enemies.GetComponentInChildren<CDralaviaEnemyCrowA>();
        Assert.Equal(new Vector3(4f, 3.5f, 0f), crow.transform.position);
        Assert.Equal(CDralaviaEnemyCrow.CrowBombType.Nut, crow.BombType);
        Assert.Equal(6f, crow.KamikazeDistance);
        Assert.True(crow.IdleMode && crow.DoSpawn);
        Assert.False(template.gameObject.activeSelf);

        StandInEngine.Step(5);
        Level.ShootCheckpoint(-8f);
        crow.transform.position = new Vector3(-20f, 3.5f, 0f);
        Level.KillPlayerAndRespawn();
        Assert.False(crow);
        CDralaviaEnemyCrowA rebuilt = enemies.GetComponentInChildren<CDralaviaEnemyCrowA>();
        Assert.Equal(new Vector3(4f, 3.5f, 0f), rebuilt.transform.position);
        Assert.Single(enemies.GetComponentsInChildren<CDralaviaEnemyCrowA>());
        Level.NoErrors();
    }

    [Fact]
    public void CrowShooterWaitsUntilItsStartIsOnScreenThenFliesAcrossAndIsRemovedOffTheLeft()
    {
        LevelWithPlayer(0f);
        CDralaviaEnemyCrowShooter crow = Flier<CDralaviaEnemyCrowShooter>(11f, 4f);
        crow.GoesRightInitially = false;
        crow.Speed = 6f;
        crow.gameObject.SetActive(true);

        StandInEngine.Step(30);
        Assert.Equal(11f, crow.transform.position.x);
        Camera.main.transform.position = new Vector3(3f, 2f, -10f);
        StandInEngine.Step(30);
        Assert.InRange(crow.transform.position.x, 8f, 8.5f);
        Assert.True(Level.StepUntil(() => !crow.gameObject.activeSelf, 200));
        Assert.InRange(crow.transform.position.x, -7f, -6.5f);
        Level.NoErrors();
    }

    [Fact]
    public void CrowShooterBIsBackAtItsStartAfterACheckpointResetWaitingAgain()
    {
        LevelWithPlayer(0f);
        Camera.main.transform.position = new Vector3(3f, 2f, -10f);
        CDralaviaEnemyCrowShooterB crow = Flier<CDralaviaEnemyCrowShooterB>(11f, 4f);
        crow.GoesRightInitially = false;
        crow.Speed = 6f;
        crow.gameObject.SetActive(true);
        StandInEngine.Step(5);
        Level.ShootCheckpoint(-8f);
        Assert.True(Level.StepUntil(() => !crow.gameObject.activeSelf, 200));

        Camera.main.transform.position = new Vector3(-5f, 2f, -10f);
        Level.KillPlayerAndRespawn();
        Assert.True(crow.gameObject.activeSelf);
        StandInEngine.Step(30);
        Assert.Equal(11f, crow.transform.position.x);
        Level.NoErrors();
    }
}
