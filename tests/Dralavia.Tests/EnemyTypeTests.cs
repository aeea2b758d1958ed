using System.Linq;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;

/// <summary>What each enemy type does of its own, and its projectiles.</summary>
public class EnemyTypeTests : GameTest
{
    /// <summary>
    /// Builds the common level: the difficulty is set first so that enemies created afterwards read
    /// it, then a floor from -30 to 30 is laid and the player is placed at x; the player's
    /// CharacterBehavior is returned for moving it or reading its health.
    /// </summary>
    static CharacterBehavior LevelWithPlayer(float x, int difficulty = 2)
    {
        EnemyLevel.Start(difficulty);
        EnemyLevel.Floor(-30f, 30f);
        return EnemyLevel.Player(x);
    }

    [Fact]
    public void BugWalksAtItsSpeedScaledByTheDifficulty()
    {
        // The player starts far to the left at -20 so that nothing in this test reacts to it; only
        // the walk itself is measured.
        LevelWithPlayer(-20f, difficulty: 1);
        CDralaviaEnemyBug bug = EnemyLevel.Enemy<CDralaviaEnemyBug>(0f);
        // DoSpawn is turned off here and in most tests so that the enemy starts moving at once
        // instead of waiting on a spawn sequence.
        bug.DoSpawn = false;
        bug.gameObject.SetActive(true);

        // After 61 steps at difficulty 1 the bug is expected near x 1.2, to one decimal. The
        // treeman test reaches the same 1.2 from Speed 5 at difficulty 3, so the distance depends
        // on each type's own speed and on the difficulty, not on the Speed field alone.
        StandInEngine.Step(61);
        Assert.Equal(1.2f, bug.transform.position.x, 1);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void BugBJumpsAtThePlayerInABurstOfSpeedThenWalksOnAtItsOwn()
    {
        // The player is at 1.8 and the bug at 0, inside the AttackDistance of 2, so the jump
        // starts within the first steps.
        LevelWithPlayer(1.8f);
        CDralaviaEnemyBugB bug = EnemyLevel.Enemy<CDralaviaEnemyBugB>(0f, 0f, EnemyLevel.Trigger("Attack"));
        bug.Speed = 1f;
        bug.DoSpawn = false;
        bug.AttackDistance = 2f;
        bug.AttackRate = 5f;
        bug.gameObject.SetActive(true);

        // The burst is asserted as Speed going from 1 to 3, together with the jump sound. Twelve
        // steps in, the bug is above y 0.5. After about forty steps Speed is 1 again, so the burst
        // is temporary and gives the set speed back.
        StandInEngine.Step(2);
        Assert.Equal(3f, bug.Speed);
        Assert.True(EnemyLevel.Played("sfx_eny_spider_jump_00"));
        StandInEngine.Step(10);
        Assert.True(bug.transform.position.y > 0.5f);
        StandInEngine.Step(30);
        Assert.Equal(1f, bug.Speed);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void BushmanAppearsWithItsParticleWhenThePlayerComesAndHomesInOnIt()
    {
        // The player at -8 is kept behind the start trigger at -3.5 until the test moves it there,
        // so the bushman first has to show that it waits.
        CharacterBehavior player = LevelWithPlayer(-8f);
        CDralaviaEnemyBushman bushman = EnemyLevel.Enemy<CDralaviaEnemyBushman>(0f, 0f, EnemyLevel.Trigger("Attack"), EnemyLevel.Bool("ActiveWalk"));
        bushman.Speed = 2f;
        bushman.AttackDistance = 1f;
        bushman.HomingDistance = 5f;
        bushman.m_spawnParticle = EnemyLevel.Prefab("SpawnParticle");
        bushman.gameObject.SetActive(true);
        // The Pause start type keeps the bushman still: after 30 steps it is still at x 0 and no
        // spawn particle has been created.
        EnemyLevel.StartTrigger(bushman, -3.5f, CDralaviaAnimationStart.StartType.Pause);

        StandInEngine.Step(30);
        Assert.Equal(0f, bushman.transform.position.x);
        Assert.Null(GameObject.Find("SpawnParticle(Clone)"));

        // Moving the player onto the trigger's x of -3.5 releases the bushman within one step. The
        // particle clone, the spawn sound and the ActiveWalk bool all appear at once.
        player.transform.position = new Vector3(-3.5f, 0f, 0f);
        StandInEngine.Step();
        Assert.NotNull(GameObject.Find("SpawnParticle(Clone)"));
        Assert.True(EnemyLevel.Played("sfx_eny_spawn_00"));
        Assert.True(EnemyLevel.Animator(bushman).GetBool("ActiveWalk"));
        StandInEngine.Step(60);
        // Sixty steps later the bushman has homed to the left of -1, towards the player at -3.5,
        // and its x scale is negative. Forty steps after that the particle clone no longer exists,
        // so the particle removes itself.
        Assert.True(bushman.transform.position.x < -1f);
        Assert.True(bushman.transform.localScale.x < 0f);
        StandInEngine.Step(40);
        Assert.Null(GameObject.Find("SpawnParticle(Clone)"));
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void CaterpillarStaysInPlaceAttacksThePlayerInRangeAndItsAnimationFiresAProjectileAtIt()
    {
        // The player at -3 is 6 away from the caterpillar at 3, beyond its AttackDistance of 4.
        // The Attack trigger therefore stays 0 until the player is moved to 0, which is 3 away.
        CharacterBehavior player = LevelWithPlayer(-3f);
        CDralaviaEnemyCaterpillar caterpillar = EnemyLevel.Enemy<CDralaviaEnemyCaterpillar>(3f, 0f, EnemyLevel.Trigger("Attack"));
        caterpillar.Speed = 2f;
        caterpillar.DoSpawn = false;
        caterpillar.AttackDistance = 4f;
        caterpillar.Projectile = EnemyLevel.Projectile<CDralaviaProjectileCaterpillar>(10, 5f);
        caterpillar.ProjectileOffset = new Vector2(-0.5f, 0.5f);
        caterpillar.gameObject.SetActive(true);

        // Health is read one step in, after the player has been set up, so that the 10 lost later
        // comes only from the projectile.
        StandInEngine.Step();
        int health = player.Health;
        StandInEngine.Step(29);
        Assert.Equal(3f, caterpillar.transform.position.x);
        Assert.Equal(0f, EnemyLevel.Animator(caterpillar).GetFloat("Attack"));

        player.transform.position = new Vector3(0f, 0f, 0f);
        StandInEngine.Step(2);
        Assert.Equal(1f, EnemyLevel.Animator(caterpillar).GetFloat("Attack"));
        // The projectile is created only by the CaterpillarFireProjectile animation event, never
        // by the attack trigger itself. That is why exactly one projectile exists after the event
        // is raised.
        EnemyLevel.AnimationEvent(caterpillar, "CaterpillarFireProjectile");
        Assert.True(EnemyLevel.Played("sfx_eny_worm_fire_00"));
        Assert.Single(EnemyLevel.All<CDralaviaProjectileCaterpillar>());
        StandInEngine.Step(80);
        // The projectile template was built with 10 as its first argument, and the player ends 10
        // lower. Meanwhile the caterpillar stays at x 3 despite its Speed of 2.
        Assert.Equal(health - 10, player.Health);
        Assert.Equal(3f, caterpillar.transform.position.x);
        EnemyLevel.NoErrors();
    }

    /// <summary>A flying enemy: no collision rays, no gravity.</summary>
    static T Flier<T>(float x, float y, params AnimatorControllerParameter[] parameters) where T : CDralaviaAI
    {
        T flier = EnemyLevel.Enemy<T>(x, y, parameters);
        // Zero gravity on the controller keeps a flying enemy at the height it was placed unless
        // its own code moves it.
        flier.GetComponent<CDralaviaCorgiController>().DefaultParameters.Gravity = 0f;
        return flier;
    }

    /// <summary>A crow's bomb: a falling projectile with a solid collider and a body that carries it while kinematic.</summary>
    static T Bomb<T>(string name) where T : CDralaviaProjectileFalling
    {
        // The template gets 0 as its first argument, which is replaced on instances. The nut test
        // and the crow tests depend on this collider being solid (isTrigger false) so that the
        // bomb can rest on the ground.
        T bomb = EnemyLevel.Projectile<T>(10, 0f);
        bomb.name = name;
        bomb.GetComponent<CircleCollider2D>().isTrigger = false;
        // OnScreenCheck is switched off so that a bomb placed away from the camera is not handled
        // by any on-screen test.
        bomb.OnScreenCheck = false;
        return bomb;
    }

    [Fact]
    public void CrowWaitsForThePlayerCrossesTheScreenDropsItsBombPastThePlayerAndIsRemovedOffTheLeft()
    {
        // While the player is at -6 the crow hovers at 8 with its bomb already attached. Moving
        // the player to -3 starts its flight and the blue crow sound.
        CharacterBehavior player = LevelWithPlayer(-6f);
        CDralaviaEnemyCrow crow = Flier<CDralaviaEnemyCrow>(8f, 5f);
        crow.GoesRightInitially = false;
        crow.DoSpawn = false;
        // FireRate -1 here and in the other crow tests keeps timed firing out of the test, so only
        // the drop logic releases the bomb.
        crow.FireRate = -1f;
        crow.Projectile = Bomb<CDralaviaProjectileCrowA>("Nut");
        crow.ProjectileOffset = new Vector3(0f, -0.5f, 0f);
        crow.gameObject.SetActive(true);

        StandInEngine.Step(30);
        // The bomb is looked up as a child of the crow, because it stays parented until it is
        // dropped.
        CDralaviaProjectileCrowA bomb = crow.GetComponentInChildren<CDralaviaProjectileCrowA>();
        Assert.NotNull(bomb);
        Assert.Equal(8f, crow.transform.position.x);

        player.transform.position = new Vector3(-3f, 0f, 0f);
        StandInEngine.Step(30);
        Assert.True(EnemyLevel.Played("sfx_eny_crow_blue_00"));
        Assert.InRange(crow.transform.position.x, 5.5f, 6.5f);
        Assert.Same(crow.transform, bomb.transform.parent);

        // The drop is detected as the bomb losing its parent. By then the crow is between -3.2 and
        // -3, at or just past the player's x of -3.
        Assert.True(EnemyLevel.StepUntil(() => bomb.transform.parent == null, 200));
        Assert.InRange(crow.transform.position.x, -3.2f, -3f);
        float y = bomb.transform.position.y;
        StandInEngine.Step(20);
        // Within 20 steps the released bomb has fallen more than 0.3, so once detached it falls
        // under its own body rather than following the crow.
        Assert.True(bomb.transform.position.y < y - 0.3f);
        Assert.True(EnemyLevel.StepUntil(() => !crow.gameObject.activeSelf, 200));
        // The crow keeps flying left and is deactivated near x -10, 10 units past where it
        // released the bomb.
        Assert.InRange(crow.transform.position.x, -10.5f, -9.5f);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void KamikazeCrowWaitsForAutumnThenDivesAtThePlayerAndClimbsAway()
    {
        LevelWithPlayer(0f);
        // SeasonB names the season the crow waits for. Setting it here is not enough: the crow
        // stays at (6, 6) for 30 steps until SetSeason makes Autumn the current season.
        CDralaviaSeasonManager.Instance.SeasonB = CDralaviaSeasonManager.Season.Autumn;
        CDralaviaEnemyCrow crow = Flier<CDralaviaEnemyCrow>(6f, 6f, EnemyLevel.Bool("Kamikaze"));
        crow.Type = CDralaviaEnemyCrow.CrowType.Kamikaze;
        crow.GoesRightInitially = false;
        crow.DoSpawn = false;
        crow.FireRate = -1f;
        crow.gameObject.SetActive(true);

        StandInEngine.Step(30);
        Assert.Equal(new Vector3(6f, 6f, 0f), crow.transform.position);

        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.Autumn);
        // The dive is timed by its crow sound. When the sound plays, the crow is at its lowest,
        // between 0.8 and 1.1 above the player's y of 0, and has moved left of 6. Eighty steps
        // later it has climbed more than 2 above that point.
        Assert.True(EnemyLevel.StepUntil(() => EnemyLevel.Played("sfx_eny_crow_00"), 180));
        float lowest = crow.transform.position.y;
        Assert.InRange(lowest, 0.8f, 1.1f);
        Assert.True(crow.transform.position.x < 6f);
        StandInEngine.Step(80);
        Assert.True(crow.transform.position.y > lowest + 2f);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void CrowAWithANutWaitsIdleForAutumnAndThePlayerThenGetsItsBombFromItsAnimationAndDropsIt()
    {
        // This crow needs two conditions, Autumn and the player nearby, and each is checked alone.
        // After SetSeason it is still idle while the player is at -8, and it leaves IdleMode only
        // when the player moves to 0.
        CharacterBehavior player = LevelWithPlayer(-8f);
        CDralaviaSeasonManager.Instance.SeasonB = CDralaviaSeasonManager.Season.Autumn;
        CDralaviaEnemyCrowA crow = Flier<CDralaviaEnemyCrowA>(6f, 5f, EnemyLevel.Bool("Idle"));
        crow.BombType = CDralaviaEnemyCrow.CrowBombType.Nut;
        crow.GoesRightInitially = false;
        crow.FireRate = -1f;
        crow.SpawnAnimationName = "Spawn";
        crow.Projectile = Bomb<CDralaviaProjectileCrowA>("Nut");
        crow.gameObject.SetActive(true);
        Animator animator = EnemyLevel.Animator(crow);

        StandInEngine.Step(20);
        Assert.True(crow.IdleMode);
        // No bomb child exists while the crow idles, because the bomb is created only by the
        // CrowAInitBomb animation event raised further down.
        Assert.Null(crow.GetComponentInChildren<CDralaviaProjectileCrowA>());
        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.Autumn);
        StandInEngine.Step(20);
        Assert.True(crow.IdleMode);

        player.transform.position = Vector3.zero;
        StandInEngine.Step();
        Assert.False(crow.IdleMode);
        Assert.False(animator.GetBool("Idle"));
        // The animator is put into the Spawn state by hand, and x stays at 6 for ten steps while
        // the spawn animation named in SpawnAnimationName plays. Switching to Fly lets the crow
        // move.
        animator.Play("Spawn");
        EnemyLevel.AnimationEvent(crow, "CrowAInitBomb");
        StandInEngine.Step(10);
        Assert.Equal(6f, crow.transform.position.x);
        animator.Play("Fly");
        CDralaviaProjectileCrowA bomb = crow.GetComponentInChildren<CDralaviaProjectileCrowA>();
        Assert.True(EnemyLevel.StepUntil(() => bomb.transform.parent == null, 150));
        // The bomb drops with the crow between -0.2 and 0, just reaching the player's x of 0.
        Assert.InRange(crow.transform.position.x, -0.2f, 0f);
        EnemyLevel.NoErrors();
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
        // The bone gets an Animator of its own because its Fly and Break floats are read from
        // ProjectileAnimator.
        bone.ProjectileAnimator = bone.gameObject.AddComponent<Animator>();
        crow.Projectile = bone;
        crow.ProjectileOffset = new Vector3(0f, -0.5f, 0f);
        crow.gameObject.SetActive(true);

        StandInEngine.Step();
        // The crow creates its bone as a child on its first step, so the local variable is rebound
        // from the template to that instance.
        bone = crow.GetComponentInChildren<CDralaviaProjectileCrowB>();
        Assert.True(EnemyLevel.StepUntil(() => bone.transform.parent == null, 100));
        // The player moves away to x 5 after the drop so that the bone hits the ground rather than
        // the player. The Break float, the ground-level height between -0.3 and 0.3, and the crash
        // sound are then checked.
        player.transform.position = new Vector3(5f, 0f, 0f);
        Assert.Equal(1f, bone.ProjectileAnimator.GetFloat("Fly"));
        Assert.Equal(0f, bone.ProjectileAnimator.GetFloat("Break"));
        Assert.True(EnemyLevel.StepUntil(() => bone.ProjectileAnimator.GetFloat("Break") == 1f, 100));
        Assert.InRange(bone.transform.position.y, -0.3f, 0.3f);
        Assert.True(EnemyLevel.Played("sfx_eny_crow_bone_crash_00"));
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void CrowNestPutsAWaitingNutCrowAmongTheEnemiesAndRebuildsItOnACheckpointReset()
    {
        LevelWithPlayer(-8f);
        // Spawned enemies are expected as children of a root object named Enemies; the nest,
        // shaman and gearspider tests all find them there.
        GameObject enemies = new GameObject("Enemies");
        // The template crow sits at the origin and is never activated by the test. The nest
        // positions and configures its own copy.
        CDralaviaEnemyCrowA template = Flier<CDralaviaEnemyCrowA>(0f, 0f);
        template.SpawnAnimationName = "Spawn";
        template.FireRate = -1f;
        GameObject nest = EnemyLevel.Inactive("Nest");
        nest.transform.position = new Vector3(4f, 3f, 0f);
        CDralaviaEnemyCrowNest crowNest = nest.AddComponent<CDralaviaEnemyCrowNest>();
        crowNest.Crow = template.gameObject;
        crowNest.CrowPositionOffset = new Vector2(0f, 0.5f);
        crowNest.KamikazeDistance = 6f;
        // Activating the nest builds the crow at once. Its position (4, 3.5) is the nest's (4, 3)
        // plus the CrowPositionOffset (0, 0.5). It takes the nut bomb, the nest's KamikazeDistance
        // of 6, idle mode and spawning, and the template is left inactive.
        nest.SetActive(true);

        CDralaviaEnemyCrowA crow = enemies.GetComponentInChildren<CDralaviaEnemyCrowA>();
        Assert.Equal(new Vector3(4f, 3.5f, 0f), crow.transform.position);
        Assert.Equal(CDralaviaEnemyCrow.CrowBombType.Nut, crow.BombType);
        Assert.Equal(6f, crow.KamikazeDistance);
        Assert.True(crow.IdleMode && crow.DoSpawn);
        Assert.False(template.gameObject.activeSelf);

        StandInEngine.Step(5);
        EnemyLevel.ShootCheckpoint(-8f);
        // The crow is moved away to -20 before the reset so that the rebuilt crow's return to (4,
        // 3.5) shows it was rebuilt from the nest.
        crow.transform.position = new Vector3(-20f, 3.5f, 0f);
        EnemyLevel.KillPlayerAndRespawn();
        // Unity objects compare as false once destroyed, so this asserts that the reset destroyed
        // the old crow. The next lines check that exactly one new crow replaced it.
        Assert.False(crow);
        CDralaviaEnemyCrowA rebuilt = enemies.GetComponentInChildren<CDralaviaEnemyCrowA>();
        Assert.Equal(new Vector3(4f, 3.5f, 0f), rebuilt.transform.position);
        Assert.Single(enemies.GetComponentsInChildren<CDralaviaEnemyCrowA>());
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void CrowShooterWaitsUntilItsStartIsOnScreenThenFliesAcrossAndIsRemovedOffTheLeft()
    {
        LevelWithPlayer(0f);
        // At x 11 the crow's start is off the camera's view at first, and it stays there for 30
        // steps. Moving the camera to (3, 2) brings the start into view.
        CDralaviaEnemyCrowShooter crow = Flier<CDralaviaEnemyCrowShooter>(11f, 4f);
        crow.GoesRightInitially = false;
        crow.Speed = 6f;
        crow.gameObject.SetActive(true);

        StandInEngine.Step(30);
        Assert.Equal(11f, crow.transform.position.x);
        Camera.main.transform.position = new Vector3(3f, 2f, -10f);
        StandInEngine.Step(30);
        // Thirty steps after the camera move, at Speed 6, the crow is between 8 and 8.5. It keeps
        // flying left until it deactivates between -7 and -6.5.
        Assert.InRange(crow.transform.position.x, 8f, 8.5f);
        Assert.True(EnemyLevel.StepUntil(() => !crow.gameObject.activeSelf, 200));
        Assert.InRange(crow.transform.position.x, -7f, -6.5f);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void CrowShooterBIsBackAtItsStartAfterACheckpointResetWaitingAgain()
    {
        LevelWithPlayer(0f);
        // Here the camera already shows the start, so the crow leaves at once and is deactivated
        // well before the checkpoint is used.
        Camera.main.transform.position = new Vector3(3f, 2f, -10f);
        CDralaviaEnemyCrowShooterB crow = Flier<CDralaviaEnemyCrowShooterB>(11f, 4f);
        crow.GoesRightInitially = false;
        crow.Speed = 6f;
        crow.gameObject.SetActive(true);
        StandInEngine.Step(5);
        EnemyLevel.ShootCheckpoint(-8f);
        Assert.True(EnemyLevel.StepUntil(() => !crow.gameObject.activeSelf, 200));

        // With the camera moved to -5, the start at 11 is out of view when the player respawns.
        // The crow is active again and back at 11, and it stays there for 30 steps.
        Camera.main.transform.position = new Vector3(-5f, 2f, -10f);
        EnemyLevel.KillPlayerAndRespawn();
        Assert.True(crow.gameObject.activeSelf);
        StandInEngine.Step(30);
        Assert.Equal(11f, crow.transform.position.x);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void DeerHunterHomesOnThePlayerStopsAtAHoleAndItsAnimationShootsAnArrowOfItsProjectileDamage()
    {
        EnemyLevel.Start(difficulty: 3);
        // Two floors leave a hole between x 2 and 3. The hunter at -2 homes right towards the
        // player at 6, 8 away and within HomingDistance 9, and has to stop at the edge.
        EnemyLevel.Floor(-10f, 2f);
        EnemyLevel.Floor(3f, 20f);
        EnemyLevel.Player(6f);
        CDralaviaEnemyDeerHunter hunter = EnemyLevel.Enemy<CDralaviaEnemyDeerHunter>(-2f, 0f, EnemyLevel.Trigger("Attack"));
        hunter.GoesRightInitially = false;
        hunter.DoSpawn = false;
        hunter.Speed = 2f;
        hunter.HomingDistance = 9f;
        hunter.AttackDistance = 1f;
        hunter.Projectile = EnemyLevel.Projectile<CDralaviaProjectileDeerHunter>(0, 8f);
        hunter.ProjectileOffset = new Vector2(-0.5f, 0.8f);
        hunter.gameObject.SetActive(true);

        // After 120 steps it is homing to the right and has stopped between 1 and 2. Its x does
        // not change in the next 30 steps, so it stays at the hole edge rather than walking into
        // it.
        StandInEngine.Step(120);
        Assert.True(hunter.Homing);
        Assert.Equal(Vector2.right, hunter.GetDirection());
        Assert.InRange(hunter.transform.position.x, 1f, 2f);
        float x = hunter.transform.position.x;
        StandInEngine.Step(30);
        Assert.Equal(x, hunter.transform.position.x);

        // The arrow is created by the DeerHunterFireProjectile event. Its x is the hunter's x plus
        // 0.5: the ProjectileOffset x of -0.5 is mirrored because the hunter faces right.
        EnemyLevel.AnimationEvent(hunter, "DeerHunterFireProjectile");
        CDralaviaProjectileDeerHunter arrow = EnemyLevel.All<CDralaviaProjectileDeerHunter>().Single();
        // The template was given 0, so the damage of 20 at difficulty 3 is set by the hunter when
        // it fires. PlayerDamageAllowed is false on the arrow.
        Assert.Equal(20, arrow.Damage);
        Assert.False(arrow.PlayerDamageAllowed);
        Assert.Equal(x + 0.5f, arrow.transform.position.x, 3);
        Assert.True(arrow.Direction.x > 0.9f);
        Assert.True(EnemyLevel.Played("sfx_eny_deerHunter_shoot_00"));
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void LittleDeerHunterCallerBlowsItsHornOnSeeingThePlayerAndItsHiddenScoutsComeHoming()
    {
        CharacterBehavior player = LevelWithPlayer(-10f);
        // The scout is idle at x 8 and is passed to the caller through CalledEnemies. It is
        // checked to be inactive while the caller waits.
        CDralaviaAIWalk scout = EnemyLevel.Enemy<CDralaviaAIWalk>(8f);
        scout.DoSpawn = false;
        scout.IdleMode = true;
        scout.gameObject.SetActive(true);
        CDralaviaEnemyLittleDeerHunter caller = EnemyLevel.Enemy<CDralaviaEnemyLittleDeerHunter>(2f, 0f, EnemyLevel.Trigger("Horn"), EnemyLevel.Bool("Idle"));
        caller.GoesRightInitially = false;
        caller.DoSpawn = false;
        caller.IdleMode = true;
        caller.CallerMode = true;
        // SightDistance 5 with the ray origin raised by 0.5. The player at -10 is 12 away from the
        // caller at 2 and unseen; at -1 it is 3 away and seen within one step.
        caller.SightDistance = 5f;
        caller.RaycastOriginOffset = new Vector2(0f, 0.5f);
        caller.CalledEnemies = new CDralaviaAIWalk[] { scout };
        caller.gameObject.SetActive(true);

        StandInEngine.Step(30);
        Assert.False(scout.gameObject.activeSelf);
        Assert.Equal(0f, EnemyLevel.Animator(caller).GetFloat("Horn"));

        player.transform.position = new Vector3(-1f, 0f, 0f);
        StandInEngine.Step();
        Assert.Equal(1f, EnemyLevel.Animator(caller).GetFloat("Horn"));
        Assert.True(EnemyLevel.Played("sfx_eny_horn_play_00"));
        // The horn activates the scout and takes it out of IdleMode, while the caller stays at x
        // 2.
        Assert.True(scout.gameObject.activeSelf);
        Assert.False(scout.IdleMode);
        Assert.Equal(2f, caller.transform.position.x);

        EnemyLevel.ShootCheckpoint(-10f);
        EnemyLevel.KillPlayerAndRespawn();
        // After the checkpoint reset the scout is inactive again, so the call is undone for the
        // next attempt.
        Assert.False(scout.gameObject.activeSelf);
        EnemyLevel.NoErrors();
    }

    /// <summary>The animator runs the spawn animation through and leaves it, as its Spawn parameter makes it.</summary>
    static void PlaySpawnAnimation(Component enemy)
    {
        EnemyLevel.Animator(enemy).Play("Spawn");
        StandInEngine.Step();
        EnemyLevel.Animator(enemy).Play("Fly");
        StandInEngine.Step();
    }

    [Fact]
    public void DragonflyKilledOnItsPathComesBackAtItsStartWithItsSpawnAnimationAndFliesThePathAgain()
    {
        CharacterBehavior player = LevelWithPlayer(-10f);
        CDralaviaEnemyDragonfly dragonfly = Flier<CDralaviaEnemyDragonfly>(0f, 3f, EnemyLevel.Bool("Spawn"));
        // The path runs from the dragonfly's start to 4 units right of it at speed 2. Even so, the
        // dragonfly stays at x 0 for 10 steps before its spawn animation is played through.
        CDralaviaPathMovement path = EnemyLevel.Path(dragonfly.gameObject, 2f, Vector3.zero, new Vector3(4f, 0f, 0f));
        dragonfly.SpawnAnimationName = "Spawn";
        dragonfly.ReSpawnTime = 1f;
        dragonfly.gameObject.SetActive(true);
        StandInEngine.Step(10);
        Assert.Equal(0f, dragonfly.transform.position.x);
        PlaySpawnAnimation(dragonfly);
        StandInEngine.Step(58);
        // Once the spawn animation is done, 58 steps carry it to about x 2 along the path.
        Assert.Equal(2f, dragonfly.transform.position.x, 1);

        // Damage of 100 kills it. Within two steps its health object is inactive and the path
        // movement is disabled, so the path does not run on while it is dead.
        EnemyLevel.Health(dragonfly).TakeDamage(100, player.gameObject, DamageType.Normal);
        StandInEngine.Step(2);
        Assert.False(EnemyLevel.Health(dragonfly).gameObject.activeSelf);
        Assert.False(path.enabled);
        // ReSpawnTime is 1; within 70 steps it comes back with the path enabled again, at its
        // start (0, 3), with the Spawn bool set. It waits at x 0 for its spawn animation, as on
        // the first start.
        Assert.True(EnemyLevel.StepUntil(() => EnemyLevel.Health(dragonfly).gameObject.activeSelf, 70));
        Assert.True(path.enabled);
        Assert.Equal(new Vector3(0f, 3f, 0f), dragonfly.transform.position);
        Assert.True(EnemyLevel.Animator(dragonfly).GetBool("Spawn"));
        StandInEngine.Step(30);
        Assert.Equal(0f, dragonfly.transform.position.x);
        PlaySpawnAnimation(dragonfly);
        StandInEngine.Step(58);
        Assert.Equal(2f, dragonfly.transform.position.x, 1);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void ElectriceelJumpsEveryJumpRateHoversAndFallsBackButInWinterOnlyTheEnvironmentHurtsItWhileUp()
    {
        EnemyLevel.Start();
        EnemyLevel.Floor(-10f, 0f);
        EnemyLevel.Player(-3f);
        // SeasonB is Winter but the current season is not set to Winter until later, so the first
        // contact with the ice shows the non-winter case.
        CDralaviaSeasonManager.Instance.SeasonB = CDralaviaSeasonManager.Season.Winter;
        CDralaviaEnemyElectriceel eel = Flier<CDralaviaEnemyElectriceel>(2f, 0f, EnemyLevel.Bool("Attack"));
        eel.DoSpawn = false;
        eel.JumpRate = 1f;
        eel.JumpHeight = 3f;
        CDralaviaGetDamage environment = EnemyLevel.Health(eel).gameObject.AddComponent<CDralaviaGetDamage>();
        // IsOnScreen is false on the environment-damage component added to the eel's health
        // object.
        environment.IsOnScreen = false;
        eel.gameObject.SetActive(true);
        Animator animator = EnemyLevel.Animator(eel);

        // JumpRate 1: after 55 steps the eel is still at y 0, and the Attack bool comes on within
        // the next 40 steps, with the eel at about JumpHeight 3 and the eel sound played.
        StandInEngine.Step(55);
        Assert.Equal(0f, eel.transform.position.y);
        Assert.True(EnemyLevel.StepUntil(() => animator.GetBool("Attack"), 40));
        Assert.InRange(eel.transform.position.y, 2.8f, 3.2f);
        Assert.True(EnemyLevel.Played("sfx_eny_eel_00"));
        StandInEngine.Step(100);
        // The eel hovers near 3 for a further 100 steps, then falls back to exactly y 0 within 60
        // steps, clearing Attack.
        Assert.InRange(eel.transform.position.y, 2.8f, 3.2f);
        Assert.True(EnemyLevel.StepUntil(() => eel.transform.position.y == 0f, 60));
        Assert.False(animator.GetBool("Attack"));

        // The ice box is created inactive at (2, 3), at the top of the eel's jump. It is enabled
        // only once the eel is up, so the contact happens during the hover.
        GameObject ice = new GameObject("Ice") { layer = 25 };
        ice.SetActive(false);
        ice.transform.position = new Vector3(2f, 3f, 0f);
        ice.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
        Assert.True(EnemyLevel.StepUntil(() => animator.GetBool("Attack"), 120));
        ice.SetActive(true);
        StandInEngine.Step(2);
        // Outside winter the contact leaves the eel at 30 health. After SetSeason(Winter) the same
        // contact brings its health to 0 or below.
        Assert.Equal(30, EnemyLevel.Health(eel).CurrentHealth);
        ice.SetActive(false);
        StandInEngine.Step();
        CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Season.Winter);
        ice.SetActive(true);
        StandInEngine.Step(2);
        Assert.True(EnemyLevel.Health(eel).CurrentHealth <= 0);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void GearspiderDropsAFallingGearAmongTheEnemiesWhenItIsKilledAndTheGearHurtsThePlayerThenGoes()
    {
        CharacterBehavior player = LevelWithPlayer(2f);
        GameObject enemies = new GameObject("Enemies");
        CDralaviaEnemyGearspider spider = Flier<CDralaviaEnemyGearspider>(2f, 5f);
        spider.DoSpawn = false;
        // A bare path movement component is added to the spider.
        spider.gameObject.AddComponent<CDralaviaPathMovement>();
        CDralaviaProjectileGear gear = EnemyLevel.Projectile<CDralaviaProjectileGear>(0, 0f);
        // The gear template is made non-kinematic so that the dropped gear falls under physics
        // onto the player below.
        gear.GetComponent<Rigidbody2D>().isKinematic = false;
        spider.GearProjectile = gear;
        spider.ProjectileOffset = new Vector2(0f, -0.5f);
        spider.gameObject.SetActive(true);
        StandInEngine.Step();
        int health = player.Health;
        StandInEngine.Step(9);
        // Nothing is dropped while the spider lives. Killing it creates exactly one gear under
        // Enemies, with damage 10 set by the spider although the template had 0.
        Assert.Empty(EnemyLevel.All<CDralaviaProjectileGear>());

        EnemyLevel.Health(spider).TakeDamage(100, player.gameObject, DamageType.Normal);
        gear = EnemyLevel.All<CDralaviaProjectileGear>().Single();
        Assert.Same(enemies.transform, gear.transform.parent);
        Assert.Equal(10, gear.Damage);
        // The gear's y of 4.5 is the spider's y of 5 plus the ProjectileOffset y of -0.5.
        Assert.Equal(4.5f, gear.transform.position.y);
        Assert.True(EnemyLevel.StepUntil(() => player.Health < health, 80));
        Assert.Equal(health - 10, player.Health);
        // The gear hits the player at x 2 for 10 and then disappears within 150 steps. Health is
        // still only 10 lower, so it hits once.
        StandInEngine.Step(150);
        Assert.Empty(EnemyLevel.All<CDralaviaProjectileGear>());
        Assert.Equal(health - 10, player.Health);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void GhostHomesOnThePlayerSinkingTowardsItAndShootsWithItsCry()
    {
        LevelWithPlayer(-1f);
        CDralaviaEnemyGhost ghost = Flier<CDralaviaEnemyGhost>(3f, 4f, EnemyLevel.Trigger("Attack"));
        ghost.DoSpawn = false;
        // The player at -1 is 4 from the ghost at 3, within HomingDistance 6, so homing to the
        // left starts within two steps.
        ghost.HomingDistance = 6f;
        ghost.ShootDistance = 3f;
        ghost.FireRate = 2f;
        ghost.Projectile = EnemyLevel.Projectile<CDralaviaProjectileCaterpillar>(10, 4f);
        ghost.gameObject.SetActive(true);

        StandInEngine.Step(2);
        Assert.True(ghost.Homing);
        Assert.Equal(Vector2.left, ghost.GetDirection());
        StandInEngine.Step(60);
        Assert.InRange(ghost.transform.position.x, 0.5f, 1.5f);
        // Sixty steps on, it is between 0.5 and 1.5 in x and has sunk from 4 to between 3 and 3.8
        // in y. Within 60 more steps it cries, and the sound comes with exactly one shot.
        Assert.InRange(ghost.transform.position.y, 3f, 3.8f);
        Assert.True(EnemyLevel.StepUntil(() => EnemyLevel.Played("sfx_eny_ghost_00"), 60));
        Assert.Single(EnemyLevel.All<CDralaviaProjectileCaterpillar>());
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void HornyantAttacksWithItsSoundAndItsAnimationShootsAtThePlayersMiddleWithItsProjectileDamage()
    {
        CharacterBehavior player = LevelWithPlayer(-2f);
        CDralaviaEnemyHornyant ant = EnemyLevel.Enemy<CDralaviaEnemyHornyant>(1f, 0f, EnemyLevel.Trigger("Attack"));
        ant.GoesRightInitially = false;
        // The ant at 1 is 3 from the player at -2, inside AttackDistance 4, so the Attack trigger
        // and attack sound come on the second step.
        ant.DoSpawn = false;
        ant.AttackDistance = 4f;
        ant.AttackRate = 5f;
        ant.Projectile = EnemyLevel.Projectile<CDralaviaProjectileCaterpillar>(0, 1f);
        ant.gameObject.SetActive(true);

        StandInEngine.Step();
        int health = player.Health;
        StandInEngine.Step();
        Assert.Equal(1f, EnemyLevel.Animator(ant).GetFloat("Attack"));
        Assert.True(EnemyLevel.Played("sfx_eny_ant_attack_00"));
        EnemyLevel.AnimationEvent(ant, "HornyantFireProjectile");
        CDralaviaProjectileCaterpillar shot = EnemyLevel.All<CDralaviaProjectileCaterpillar>().Single();
        // The shot starts at (1.43, -0.43), compared to three decimals. Its damage of 10 is set by
        // the ant, since the template was given 0. It then reaches the player and takes exactly
        // 10.
        Assert.Equal(1.43f, shot.transform.position.x, 3);
        Assert.Equal(-0.43f, shot.transform.position.y, 3);
        Assert.Equal(10, shot.Damage);
        Assert.True(EnemyLevel.StepUntil(() => player.Health < health, 60));
        Assert.Equal(health - 10, player.Health);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void IsopodRollsAtThePlayerWithItsSoundAndKeepsItsScaledSpeedAcrossACheckpointReset()
    {
        CharacterBehavior player = LevelWithPlayer(-10f, difficulty: 3);
        CDralaviaEnemyIsopod isopod = EnemyLevel.Enemy<CDralaviaEnemyIsopod>(2f, 0f, EnemyLevel.Trigger("Attack"));
        isopod.Speed = 2f;
        isopod.GoesRightInitially = false;
        isopod.DoSpawn = false;
        isopod.AttackDistance = 3f;
        isopod.gameObject.SetActive(true);
        StandInEngine.Step(2);
        // At difficulty 3 the Speed of 2 becomes 2.4, a factor of 1.2. It is still 2.4 after the
        // checkpoint reset, so the scaling is applied once rather than again on each reset.
        Assert.Equal(2.4f, isopod.Speed, 3);
        EnemyLevel.ShootCheckpoint(-10f);
        EnemyLevel.KillPlayerAndRespawn();
        Assert.Equal(2.4f, isopod.Speed, 3);

        // Both are placed by hand after the respawn, 3 apart and within AttackDistance 3. The roll
        // attack and its sound then follow within two steps.
        player.transform.position = new Vector3(-1f, 0f, 0f);
        isopod.transform.position = new Vector3(2f, 0f, 0f);
        StandInEngine.Step(2);
        Assert.Equal(1f, EnemyLevel.Animator(isopod).GetFloat("Attack"));
        Assert.True(EnemyLevel.Played("sfx_eny_isopod_roll_00"));
        EnemyLevel.NoErrors();
    }

    /// <summary>A bat hanging at (0, 3) on a path to the right, shooting leaves at the player within 6.</summary>
    static T Bat<T>() where T : CDralaviaEnemyLeavesbat
    {
        T bat = Flier<T>(0f, 3f, EnemyLevel.Trigger("Attack"));
        // The path runs from (0, 3) to 3 units right at speed 2. FireRate 1 and ShootDistance 6
        // let the bat shoot at a player nearby; the leaf template's damage of 0 is replaced when
        // fired.
        EnemyLevel.Path(bat.gameObject, 2f, Vector3.zero, new Vector3(3f, 0f, 0f));
        bat.DoSpawn = false;
        bat.ShootDistance = 6f;
        bat.FireRate = 1f;
        bat.ProjectileOffset = new Vector2(0f, -0.5f);
        bat.Projectile = EnemyLevel.Projectile<CDralaviaProjectileCaterpillar>(0, 3f);
        return bat;
    }

    [Fact]
    public void LeavesbatHangsIdleUntilAHitWakesItThenFliesItsPathShootingLeavesOfItsProjectileDamage()
    {
        CharacterBehavior player = LevelWithPlayer(-2f);
        CDralaviaEnemyLeavesbat bat = Bat<CDralaviaEnemyLeavesbat>();
        bat.IdleMode = true;
        bat.gameObject.SetActive(true);

        // Idle, the bat neither moves nor shoots for 60 steps, although the player at -2 is within
        // ShootDistance.
        StandInEngine.Step(60);
        Assert.Equal(new Vector3(0f, 3f, 0f), bat.transform.position);
        Assert.Empty(EnemyLevel.All<CDralaviaProjectileCaterpillar>());

        // A hit of 10 wakes it. Within two steps it leaves IdleMode and fires one leaf of damage
        // 10 at y 2.5, which is the bat's 3 plus the offset -0.5. Thirty steps later it is between
        // 0.8 and 1.3 along its path.
        EnemyLevel.Health(bat).TakeDamage(10, player.gameObject, DamageType.Normal);
        StandInEngine.Step(2);
        Assert.False(bat.IdleMode);
        CDralaviaProjectileCaterpillar leaf = EnemyLevel.All<CDralaviaProjectileCaterpillar>().Single();
        Assert.Equal(10, leaf.Damage);
        Assert.Equal(2.5f, leaf.transform.position.y, 1);
        Assert.Equal(1f, EnemyLevel.Animator(bat).GetFloat("Attack"));
        StandInEngine.Step(30);
        Assert.InRange(bat.transform.position.x, 0.8f, 1.3f);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void LeavesbatBWaitsHiddenBehindItsStartTriggerAndAppearsToAttackWhenThePlayerComes()
    {
        CharacterBehavior player = LevelWithPlayer(-8f);
        CDralaviaEnemyLeavesbatB bat = Bat<CDralaviaEnemyLeavesbatB>();
        bat.gameObject.SetActive(true);
        // The Activate start trigger at -4 holds the bat back. HideSprite with ItemSpriteRenderer
        // hides its sprite, and the bat component stays disabled while the player is at -8.
        CDralaviaAnimationStart start = EnemyLevel.StartTrigger(bat, -4f, CDralaviaAnimationStart.StartType.Activate);
        start.HideSprite = true;
        SpriteRenderer sprite = EnemyLevel.Health(bat).GetComponent<SpriteRenderer>();
        start.ItemSpriteRenderer = sprite;

        StandInEngine.Step(60);
        Assert.False(sprite.enabled);
        Assert.False(bat.enabled);
        Assert.Equal(new Vector3(0f, 3f, 0f), bat.transform.position);
        Assert.Empty(EnemyLevel.All<CDralaviaProjectileCaterpillar>());

        player.transform.position = new Vector3(-4f, 0f, 0f);
        StandInEngine.Step(2);
        // When the player reaches -4, the sprite and the bat are enabled and the start object
        // deactivates itself. The bat fires one leaf at once, and 30 steps later it is near x 1 on
        // its path.
        Assert.True(sprite.enabled);
        Assert.True(bat.enabled);
        Assert.False(start.gameObject.activeSelf);
        Assert.Single(EnemyLevel.All<CDralaviaProjectileCaterpillar>());
        StandInEngine.Step(30);
        Assert.Equal(1f, bat.transform.position.x, 1);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void LizardFacesThePlayerAttacksWithADelayedSoundAndIsHurtOnlyWhileItsAnimationMakesItVulnerable()
    {
        // The player at 1.5 is inside AttackDistance 2 of the lizard at 0, so within two steps it
        // turns right, screams and sets a random AttackType.
        CharacterBehavior player = LevelWithPlayer(1.5f);
        CDralaviaEnemyLizard lizard = EnemyLevel.Enemy<CDralaviaEnemyLizard>(0f, 0f, EnemyLevel.Trigger("Attack"), EnemyLevel.Int("AttackType"));
        lizard.GoesRightInitially = false;
        lizard.DoSpawn = false;
        lizard.AttackDistance = 2f;
        lizard.AttackRate = 5f;
        lizard.AttackAnimationNameA = "AttackA";
        lizard.AttackAnimationNameB = "AttackB";
        lizard.gameObject.SetActive(true);
        CDralaviaHealthEnemy health = EnemyLevel.Health(lizard);

        StandInEngine.Step(2);
        Assert.Equal(Vector2.right, lizard.GetDirection());
        Assert.True(lizard.transform.localScale.x < 0f);
        Assert.True(EnemyLevel.Played("sfx_eny_lizard_scream_00"));
        int type = EnemyLevel.Animator(lizard).GetInteger("AttackType");
        // AttackType 0 selects the shield sound, any other value the sword sound. The chosen sound
        // has not played after 25 steps but has after 45.
        string sound = type == 0 ? "sfx_eny_lizard_shield_00" : "sfx_eny_lizard_sword_00";
        StandInEngine.Step(25);
        Assert.False(EnemyLevel.Played(sound));
        StandInEngine.Step(20);
        Assert.True(EnemyLevel.Played(sound));

        // This normal hit leaves health at 30. The potion hit then takes 5 (30 to 25) although the
        // lizard is not vulnerable.
        health.TakeDamage(10, player.gameObject, DamageType.Normal);
        Assert.Equal(30, health.CurrentHealth);
        health.TakeDamage(5, player.gameObject, DamageType.Potion);
        Assert.Equal(25, health.CurrentHealth);
        // LizardSetVulnerable with 1 lets the next normal hit take 10 (25 to 15). With 0 the
        // following hit is ignored, leaving 15.
        EnemyLevel.AnimationEvent(lizard, "LizardSetVulnerable", 1);
        health.TakeDamage(10, player.gameObject, DamageType.Normal);
        Assert.Equal(15, health.CurrentHealth);
        EnemyLevel.AnimationEvent(lizard, "LizardSetVulnerable", 0);
        health.TakeDamage(10, player.gameObject, DamageType.Normal);
        Assert.Equal(15, health.CurrentHealth);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void MillerAttacksThePlayerInLineWithItsSoundsAndItsAnimationThrowsAHarmlessFeather()
    {
        CharacterBehavior player = LevelWithPlayer(-10f);
        CDralaviaEnemyMiller miller = EnemyLevel.Enemy<CDralaviaEnemyMiller>(2f, 0f, EnemyLevel.Trigger("Attack"));
        miller.GoesRightInitially = false;
        miller.DoSpawn = false;
        miller.Speed = 1f;
        miller.AttackDistance = 1f;
        miller.AttackRate = 5f;
        miller.ProjectileOffset = new Vector2(-0.5f, 1f);
        miller.Projectile = EnemyLevel.Projectile<CDralaviaProjectileMiller>(0, 4f);
        miller.gameObject.SetActive(true);

        StandInEngine.Step(30);
        Assert.True(miller.transform.position.x < 1.8f);
        Assert.Equal(0f, EnemyLevel.Animator(miller).GetFloat("Attack"));
        // The player is put 0.5 left of the miller and 3 above it, after 30 steps of walking have
        // carried the miller left of 1.8. The Attack trigger and the start sound follow within a
        // step.
        player.transform.position = new Vector3(miller.transform.position.x - 0.5f, 3f, 0f);
        StandInEngine.Step();
        Assert.Equal(1f, EnemyLevel.Animator(miller).GetFloat("Attack"));
        Assert.True(EnemyLevel.Played("sfx_eny_miller_start_00"));
        // The grab sound has not played after 80 steps but has after 92.
        StandInEngine.Step(80);
        Assert.False(EnemyLevel.Played("sfx_eny_miller_grab_00"));
        StandInEngine.Step(12);
        Assert.True(EnemyLevel.Played("sfx_eny_miller_grab_00"));

        EnemyLevel.AnimationEvent(miller, "MillerFireProjectile");
        CDralaviaProjectileMiller feather = EnemyLevel.All<CDralaviaProjectileMiller>().Single();
        // The feather gets damage 10 from the miller, though the template had 0.
        // PlayerDamageAllowed is false and it flies left, with the throw sound.
        Assert.Equal(10, feather.Damage);
        Assert.False(feather.PlayerDamageAllowed);
        Assert.True(feather.Direction.x < -0.9f);
        Assert.True(EnemyLevel.Played("sfx_eny_miller_throw_00"));
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void PlantfrogSitsIdleForTwoSecondsThenItsAnimationJumpsItForwardAndSitsItDownAgain()
    {
        LevelWithPlayer(-10f);
        CDralaviaEnemyPlantfrog frog = EnemyLevel.Enemy<CDralaviaEnemyPlantfrog>(0f, 0f, EnemyLevel.Bool("Idle"));
        frog.DoSpawn = false;
        frog.IdleMode = true;
        frog.Speed = 2f;
        frog.JumpHeight = 2f;
        frog.AttackDistance = 0.5f;
        frog.gameObject.SetActive(true);
        Animator animator = EnemyLevel.Animator(frog);

        // In IdleMode the Idle bool is still true after 100 steps and the frog has not moved. It
        // is false by 125 steps.
        StandInEngine.Step(100);
        Assert.True(animator.GetBool("Idle"));
        Assert.Equal(0f, frog.transform.position.x);
        StandInEngine.Step(25);
        Assert.False(animator.GetBool("Idle"));

        // PlantfrogJump starts the jump. After 24 steps the frog is near its JumpHeight of 2 and
        // between 0.7 and 1 in x.
        EnemyLevel.AnimationEvent(frog, "PlantfrogJump");
        StandInEngine.Step(24);
        Assert.InRange(frog.transform.position.y, 1.8f, 2.1f);
        Assert.InRange(frog.transform.position.x, 0.7f, 1f);
        // PlantfrogJumpMoveStop stops the forward motion. X stays put to three decimals while the
        // frog falls back to y 0 over 30 steps.
        EnemyLevel.AnimationEvent(frog, "PlantfrogJumpMoveStop");
        float x = frog.transform.position.x;
        StandInEngine.Step(30);
        Assert.Equal(x, frog.transform.position.x, 3);
        Assert.Equal(0f, frog.transform.position.y, 2);
        // PlantfrogJumpEnd sets Idle again, and the next idle lasts about as long: still true
        // after 110 steps, false by 125.
        EnemyLevel.AnimationEvent(frog, "PlantfrogJumpEnd");
        Assert.True(animator.GetBool("Idle"));
        StandInEngine.Step(110);
        Assert.True(animator.GetBool("Idle"));
        StandInEngine.Step(15);
        Assert.False(animator.GetBool("Idle"));
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void ShamanSummonsTwoHelpersOnTheGroundWithinItsPathUpToItsLimit()
    {
        LevelWithPlayer(-2f);
        GameObject enemies = new GameObject("Enemies");
        // The helper placed at 0 acts as the summon template. It is left inactive once the shaman
        // copies it.
        CDralaviaAIWalk helper = EnemyLevel.Enemy<CDralaviaAIWalk>(0f);
        helper.DoSpawn = false;
        CDralaviaEnemyShaman shaman = Flier<CDralaviaEnemyShaman>(0f, 2f);
        shaman.DoSpawn = false;
        shaman.ShootDistance = 6f;
        shaman.FireRate = 1f;
        shaman.PathLeftEnd = new Vector3(-3f, 0f, 0f);
        shaman.PathRightEnd = new Vector3(3f, 0f, 0f);
        shaman.SummonEnemy = helper;
        shaman.MaxEnemySpawnCount = 2;
        shaman.gameObject.SetActive(true);

        // Within two steps the shaman plays its sound and places MaxEnemySpawnCount (2) helpers
        // under Enemies, one at each path end (-3 and 3), at y about 0.2 on the ground rather than
        // at the shaman's height of 2.
        StandInEngine.Step(2);
        Assert.True(EnemyLevel.Played("sfx_eny_shaman_00"));
        CDralaviaAIWalk[] helpers = enemies.GetComponentsInChildren<CDralaviaAIWalk>();
        Assert.Equal(2, helpers.Length);
        Assert.Equal(new[] { -3f, 3f }, helpers.Select(h => h.transform.position.x).OrderBy(x => x));
        Assert.All(helpers, h => Assert.Equal(0.2f, h.transform.position.y, 1));
        Assert.Equal(1, EnemyLevel.Health(helpers[0]).VC);
        Assert.False(helper.gameObject.activeSelf);

        // Over the next 65 steps no third helper appears, because of the limit of 2.
        StandInEngine.Step(65);
        Assert.Equal(2, enemies.GetComponentsInChildren<CDralaviaAIWalk>().Length);
        // After one helper is deactivated, another is summoned. That gives 3 helpers in total when
        // inactive ones are counted but 2 active ones, so only active helpers count towards the
        // limit.
        helpers[0].gameObject.SetActive(false);
        StandInEngine.Step(65);
        Assert.Equal(3, enemies.GetComponentsInChildren<CDralaviaAIWalk>(true).Length);
        Assert.Equal(2, enemies.GetComponentsInChildren<CDralaviaAIWalk>().Length);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void TreemanWalksAtItsOwnSpeedScaledByTheDifficultyWithItsBalancing()
    {
        LevelWithPlayer(-20f, difficulty: 3);
        CDralaviaEnemyTreeman treeman = EnemyLevel.Enemy<CDralaviaEnemyTreeman>(0f);
        treeman.Speed = 5f;
        treeman.DoSpawn = false;
        treeman.gameObject.SetActive(true);

        // At difficulty 3 with Speed 5 the treeman is about 1.2 along after 61 steps. Its
        // damage-giving child deals 30 and its InitialHealth is 37 at this difficulty.
        StandInEngine.Step(61);
        Assert.Equal(1.2f, treeman.transform.position.x, 1);
        Assert.Equal(30, treeman.GetComponentInChildren<CDralaviaGiveDamageToPlayer>().DamageToGive);
        Assert.Equal(37, EnemyLevel.Health(treeman).InitialHealth);
        EnemyLevel.NoErrors();
    }

    /// <summary>A tree stump at x facing left, shooting 5 far.</summary>
    static T Stump<T>(float x) where T : CDralaviaEnemyTreestump
    {
        // The stump is placed facing left with its ray origin raised by 0.5. The projectile
        // template's damage of 0 is set on firing.
        T stump = EnemyLevel.Enemy<T>(x, 0f, EnemyLevel.Trigger("Attack"), EnemyLevel.Bool("AttackMode"));
        stump.ShootDistance = 5f;
        stump.FireRate = 1f;
        stump.RaycastOriginOffset = new Vector2(0f, 0.5f);
        stump.Projectile = EnemyLevel.Projectile<CDralaviaProjectileCaterpillar>(0, 4f);
        return stump;
    }

    [Fact]
    public void TreestumpComesUpWhenItsRaySeesThePlayerShootsAlongItsFacingAndCanBeHurtOnlyUntilItSinks()
    {
        CharacterBehavior player = LevelWithPlayer(-10f);
        CDralaviaEnemyTreestump stump = Stump<CDralaviaEnemyTreestump>(3f);
        stump.gameObject.SetActive(true);
        CDralaviaHealthEnemy health = EnemyLevel.Health(stump);
        Animator animator = EnemyLevel.Animator(stump);

        // While the stump is down (AttackMode false) a hit of 10 leaves health at 30.
        StandInEngine.Step(10);
        health.TakeDamage(10, player.gameObject, DamageType.Normal);
        Assert.Equal(30, health.CurrentHealth);
        Assert.False(animator.GetBool("AttackMode"));

        // The player at 0 is 3 from the stump at 3, within ShootDistance 5. In one step AttackMode
        // is set, Attack fires and the appear sound plays.
        player.transform.position = new Vector3(0f, 0f, 0f);
        StandInEngine.Step();
        Assert.True(animator.GetBool("AttackMode"));
        Assert.Equal(1f, animator.GetFloat("Attack"));
        Assert.True(EnemyLevel.Played("sfx_eny_treestump_appear_00"));
        EnemyLevel.AnimationEvent(stump, "TreestumpFireProjectile");
        CDralaviaProjectileCaterpillar shot = EnemyLevel.All<CDralaviaProjectileCaterpillar>().Single();
        Assert.Equal(Vector2.left, shot.Direction);
        Assert.Equal(10, shot.Damage);
        // Only the x of the shot's start is compared, 2.57, to three decimals. The shot flies
        // straight left with damage 10.
        Assert.Equal(new Vector3(2.57f, 0.07f, 0f).x, shot.transform.position.x, 3);
        Assert.True(EnemyLevel.Played("sfx_eny_treestump_shoot_00"));
        // While up, the stump takes the full 10 (30 to 20). After TreestumpSink clears AttackMode,
        // a further hit leaves 20.
        health.TakeDamage(10, player.gameObject, DamageType.Normal);
        Assert.Equal(20, health.CurrentHealth);

        EnemyLevel.AnimationEvent(stump, "TreestumpSink");
        Assert.False(animator.GetBool("AttackMode"));
        health.TakeDamage(10, player.gameObject, DamageType.Normal);
        Assert.Equal(20, health.CurrentHealth);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void TreestumpBIsDownAndInvulnerableAgainAfterACheckpointResetWithItsBalancing()
    {
        CharacterBehavior player = LevelWithPlayer(0f, difficulty: 1);
        CDralaviaEnemyTreestumpB stump = Stump<CDralaviaEnemyTreestumpB>(3f);
        stump.gameObject.SetActive(true);
        CDralaviaHealthEnemy health = EnemyLevel.Health(stump);
        StandInEngine.Step(2);
        // With the player at 0 in range, the B stump is up within two steps. Its InitialHealth is
        // 22 at difficulty 1.
        Assert.True(EnemyLevel.Animator(stump).GetBool("AttackMode"));
        Assert.Equal(22, health.InitialHealth);
        EnemyLevel.ShootCheckpoint(0f);

        // After the reset the stump is down again, and a hit leaves health at its initial 22.
        EnemyLevel.KillPlayerAndRespawn();
        Assert.False(EnemyLevel.Animator(stump).GetBool("AttackMode"));
        health.TakeDamage(10, player.gameObject, DamageType.Normal);
        Assert.Equal(22, health.CurrentHealth);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void TreestumpBShootsWithItsOwnProjectileDamageUnscaledByTheDifficulty()
    {
        LevelWithPlayer(0f, difficulty: 3);
        CDralaviaEnemyTreestumpB stump = Stump<CDralaviaEnemyTreestumpB>(3f);
        stump.gameObject.SetActive(true);
        StandInEngine.Step(2);

        EnemyLevel.AnimationEvent(stump, "TreestumpFireProjectile");
        // At difficulty 3 the shot's damage is still 10, which is the same as at difficulty 2 in
        // the plain treestump test.
        Assert.Equal(10, EnemyLevel.All<CDralaviaProjectileCaterpillar>().Single().Damage);
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void VinemanRedRisesWithItsCallWhenStartedWalksAtItsSpeedAndItsAttackSoundFollowsTheAnimation()
    {
        CharacterBehavior player = LevelWithPlayer(-8f);
        CDralaviaEnemyVinemanRed vineman = EnemyLevel.Enemy<CDralaviaEnemyVinemanRed>(0f, 0f, EnemyLevel.Trigger("Attack"));
        vineman.GoesRightInitially = false;
        vineman.DoSpawn = false;
        vineman.AttackAnimationName = "Attack";
        vineman.gameObject.SetActive(true);
        // The Activate start trigger at -4 holds the vineman at x 0 while the player is at -8.
        EnemyLevel.StartTrigger(vineman, -4f, CDralaviaAnimationStart.StartType.Activate);
        StandInEngine.Step(30);
        Assert.Equal(0f, vineman.transform.position.x);

        player.transform.position = new Vector3(-4f, 0f, 0f);
        StandInEngine.Step();
        // The call sound plays one step after the player reaches -4. Sixty steps later Speed reads
        // 1.4 and the vineman is between -1.5 and -1.
        Assert.True(EnemyLevel.Played("sfx_eny_vineman_00"));
        StandInEngine.Step(60);
        Assert.Equal(1.4f, vineman.Speed, 3);
        Assert.InRange(vineman.transform.position.x, -1.5f, -1f);
        // Attack fires once it is 1.1 to 1.7 right of the player. After the Attack state is
        // played, the attack sound has not played at 10 steps but has at 15.
        Assert.True(EnemyLevel.StepUntil(() => EnemyLevel.Animator(vineman).GetFloat("Attack") == 1f, 120));
        Assert.InRange(vineman.transform.position.x - player.transform.position.x, 1.1f, 1.7f);
        EnemyLevel.Animator(vineman).Play("Attack");
        StandInEngine.Step(10);
        Assert.False(EnemyLevel.Played("sfx_eny_vineman_attack_00"));
        StandInEngine.Step(5);
        Assert.True(EnemyLevel.Played("sfx_eny_vineman_attack_00"));
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void WildhogChargesThePlayerFromIdleButOnceWokenOnlyHomesOnIt()
    {
        CharacterBehavior player = LevelWithPlayer(-2f);
        CDralaviaEnemyWildhog hog = EnemyLevel.Enemy<CDralaviaEnemyWildhog>(0f, 0f, EnemyLevel.Trigger("Attack"));
        hog.DoSpawn = false;
        hog.IdleMode = true;
        hog.Speed = 2f;
        hog.AttackDistance = 3f;
        hog.AttackRate = 0.5f;
        hog.HomingDistance = 5f;
        hog.gameObject.SetActive(true);
        Animator animator = EnemyLevel.Animator(hog);

        // In IdleMode the hog, 2 from the player and within AttackDistance 3, sets Attack on the
        // first step and stays idle.
        StandInEngine.Step();
        Assert.Equal(1f, animator.GetFloat("Attack"));
        Assert.True(hog.IdleMode);
        // The trigger is reset by hand so that the later check of 0 cannot be met by this earlier
        // attack.
        animator.ResetTrigger("Attack");

        player.transform.position = new Vector3(3f, 0f, 0f);
        // The hit wakes the hog with the player moved to 3. After 60 steps it homes right past x 1
        // but never attacks, although the player is within AttackDistance.
        EnemyLevel.Health(hog).TakeDamage(10, player.gameObject, DamageType.Normal);
        Assert.False(hog.IdleMode);
        StandInEngine.Step(60);
        Assert.Equal(Vector2.right, hog.GetDirection());
        Assert.True(hog.transform.position.x > 1f);
        Assert.Equal(0f, animator.GetFloat("Attack"));
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void ANutBombHurtsThePlayerItFallsOnButOnTheGroundItLiesItsLifetimeAndFlickersOut()
    {
        CharacterBehavior player = LevelWithPlayer(0f);
        StandInEngine.Step();
        int health = player.Health;
        CDralaviaProjectileCrowA nut = Bomb<CDralaviaProjectileCrowA>("Nut");
        // The nut lies for LifeTime 1 and flickers for FlickerTime 0.5. Its sprite renderer's
        // material alpha is what the flicker changes.
        nut.LifeTime = 1f;
        nut.FlickerTime = 0.5f;
        nut.GetComponent<Rigidbody2D>().isKinematic = false;
        nut.gameObject.AddComponent<SpriteRenderer>();
        // The solid circle from Bomb rests on the ground, while this trigger child of radius 0.3
        // is what touches the player.
        GameObject hitBox = new GameObject("HitBox", typeof(CircleCollider2D));
        hitBox.transform.SetParent(nut.transform, false);
        hitBox.GetComponent<CircleCollider2D>().isTrigger = true;
        hitBox.GetComponent<CircleCollider2D>().radius = 0.3f;

        // Two copies are made: one drops from (0, 3) onto the player at 0, the other from (5, 1)
        // onto bare ground.
        CDralaviaProjectileCrowA onPlayer = Object.Instantiate(nut, new Vector3(0f, 3f, 0f), Quaternion.identity);
        CDralaviaProjectileCrowA onGround = Object.Instantiate(nut, new Vector3(5f, 1f, 0f), Quaternion.identity);
        // The copy that lands on the player is destroyed within 60 steps after taking exactly 10
        // health.
        Assert.True(EnemyLevel.StepUntil(() => !onPlayer, 60));
        Assert.Equal(health - 10, player.Health);

        // The ground copy still exists at that point. Its alpha reaches 0 within 60 steps, and it
        // is destroyed within 40 steps after that.
        Assert.True(onGround);
        Material material = onGround.GetComponent<SpriteRenderer>().material;
        Assert.True(EnemyLevel.StepUntil(() => material.color.a == 0f, 60));
        Assert.True(EnemyLevel.StepUntil(() => !onGround, 40));
        EnemyLevel.NoErrors();
    }
}
