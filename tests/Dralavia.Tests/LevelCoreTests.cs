/*
 * Drives the level core end to end: the player's health and mana, hits, deaths and respawns,
 * season switching, melee, bow, potions, zipline, the shooter mode, the input map, the HUD, level
 * start and checkpoint restore. Most tests build a level with LevelFixture.Level, passing an
 * optional callback that sets saved data the level reads when it starts. They then advance frames
 * with StandInEngine.Step, press, release or tap keys, and assert on player state, HUD objects,
 * animator flags and playing sounds. The step counts in the assertions pin down each timing, so a
 * changed duration in the game fails these tests at a precise frame. Static helpers further down
 * build thorns, trigger zones, ziplines, season objects and potion saves that several tests share.
 */
using System.Linq;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The level core, the player, the seasons, the HUD, the level manager and checkpoint state.</summary>
public class LevelCoreTests : GameTest
{
    /// <summary>
    /// Looked up on every access instead of cached, because each test boots a new level and a
    /// reference kept from an earlier test would point at an old instance.
    /// </summary>
    static CDralaviaGUIManager Gui { get { return CDralaviaGUIManager.GetInstance(); } }
    /// <summary>
    /// Saved progress: upgrades, arrow count, potions and per-level infos. Setting it inside the
    /// Level callback is what makes an upgrade show up in the player's starting values.
    /// </summary>
    static CDralaviaGameDataManager Data { get { return CDralaviaGameDataManager.Instance; } }

    // Player start and mana refill

    [Fact]
    public void ThePlayerStartsWithHeartUpgradeHealthFullManaAndTheHudShowsIt()
    {
        // Base health is 100 and each heart upgrade adds 20, so 2 upgrades give 140, which is 7
        // hearts at 20 health each. One mana upgrade lifts the 150 base maximum to 200.
        CDralaviaCharacterBehavior player = LevelFixture.Level(() => { Data.HeartUpgrade = 2; Data.ManaUpgrade = 1; });

        Assert.Equal(140, player.MaxHealthC);
        Assert.Equal(140, player.HealthFox);
        Assert.Equal(200f, player.ManaFox);
        // Only as many heart sprites are active as the maximum health needs: 140 / 20 = 7.
        Assert.Equal(7, Gui.HealthUI.HealthSprites.Count(s => s.gameObject.activeSelf));
        Assert.All(Gui.HealthUI.HealthSprites.Take(7), s => Assert.Equal("full", s.sprite.name));
        // With no extra arrows unlocked, only the first slot of the arrow selector is shown.
        Assert.Equal(new[] { true, false, false, false }, Enumerable.Range(0, 4).Select(i => Gui.ArrowUI.m_arrowSelectVis.GetChild(i).gameObject.activeSelf));
        Assert.Empty(StandInEngine.Errors);
    }

    /// <summary>
    /// Refill runs at two speeds. Below the season switch minimum, 60 steps add 2.5 (10 to 12.5).
    /// Above it, 60 steps add 5 (100 to 105). Refill stops at the maximum.
    /// </summary>
    [Fact]
    public void ManaRefillsOverTimeToTheMaximumAndSlowerUnderTheSeasonSwitchMinimum()
    {
        CDralaviaCharacterBehavior player = LevelFixture.Level();

        player.ManaFox = 10f;
        StandInEngine.Step(60);
        // The third argument is decimal precision, because refill adds a small amount per frame
        // and the total picks up float rounding error.
        Assert.Equal(12.5f, player.ManaFox, 1);
        // The red fill is the low-mana signal. It is on at 10 mana and off at 100, so the switch
        // minimum lies between the two.
        Assert.True(Gui.ManaBarUI.ManaFillRedImage.enabled);

        player.ManaFox = 100f;
        StandInEngine.Step(60);
        Assert.Equal(105f, player.ManaFox, 1);
        Assert.False(Gui.ManaBarUI.ManaFillRedImage.enabled);

        player.ManaFox = 148f;
        StandInEngine.Step(60);
        // 148 plus the 5 that 60 steps would add is 153, but the value is capped at the 150
        // maximum, and this assertion checks that exact cap.
        Assert.Equal(150f, player.ManaFox);
    }

    // Hit, death, respawn

    [Fact]
    public void AHitCostsHealthHurtsAndLeavesTheFoxInvulnerableForTheFlickerTime()
    {
        CDralaviaCharacterBehavior player = LevelFixture.Level();
        Animator animator = player.GetComponent<Animator>();
        var enemy = new GameObject("Enemy");

        // A 30-point hit on 100 health leaves 70. It also starts the hurt sound and animation and
        // blocks walking while hurt.
        player.TakeDamage(30, enemy, DamageType.Normal);
        Assert.Equal(70, player.HealthFox);
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ply_damage_00"));
        Assert.True(animator.GetBool("Hurt"));
        Assert.True(player.BehaviorState.Hurting);
        Assert.False(LevelManager.Instance.EnabledWalkHurt);
        // Forcing the hurt clip lets the test go on as if the animator had reached that state.
        animator.Play("Fox_hurt");
        // 70 health is three full hearts (60) plus 10, and 10 shows as a half heart. The fifth
        // heart is empty.
        Assert.Equal("half", Gui.HealthUI.HealthSprites[3].sprite.name);
        Assert.Equal("empty", Gui.HealthUI.HealthSprites[4].sprite.name);

        Material sprite = player.GetComponent<SpriteRenderer>().material;
        float faintest = 1f;
        // While invulnerable the fox flickers. Over 30 frames its sprite alpha must touch 0 at
        // least once.
        for (int i = 0; i < 30; i++)
        {
            StandInEngine.Step();
            faintest = Mathf.Min(faintest, sprite.color.a);
        }
        Assert.Equal(0f, faintest);
        // A second hit inside the flicker time changes nothing, so health stays at 70.
        player.TakeDamage(30, enemy, DamageType.Normal);
        Assert.Equal(70, player.HealthFox);
        Assert.False(player.IsVulnerable());

        // Invulnerability ends 61 frames after the hit (30 + 31). The flicker's alpha settles back
        // to 1 by frame 67.
        StandInEngine.Step(31);
        Assert.True(player.IsVulnerable());
        StandInEngine.Step(6);
        Assert.Equal(1f, sprite.color.a);
        // The hurt state lasts longer than invulnerability. It is still set after 176 frames and
        // cleared by 186, when walking is allowed again.
        StandInEngine.Step(109);
        Assert.True(player.BehaviorState.Hurting);
        StandInEngine.Step(10);
        Assert.False(player.BehaviorState.Hurting);
        Assert.True(LevelManager.Instance.EnabledWalkHurt);
        // Potion damage is taken like a normal hit (70 - 20 = 50) but uses its own HurtWater
        // animator flag instead of Hurt.
        player.TakeDamage(20, enemy, DamageType.Potion);
        Assert.Equal(50, player.HealthFox);
        Assert.True(animator.GetBool("HurtWater"));
    }

    [Fact]
    public void ALethalHitKillsTheFoxAndItRespawnsAtTheCheckpointInSeasonAWithTheHudRefreshed()
    {
        CDralaviaCharacterBehavior player = LevelFixture.Level();
        // The season is switched directly through the manager instead of the key, and the test
        // waits 100 frames for the switch animation before placing the fox.
        CDralaviaSeasonManager.Instance.SwitchSeason();
        StandInEngine.Step(100);
        // x 8 is still above the level's ground, and the grounded check below confirms the fox
        // stands before it dies.
        player.transform.position = new Vector3(8f, 1f, 0f);
        StandInEngine.Step();
        Assert.True(CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.B));

        Assert.True(player.GetComponent<CorgiController>().State.IsGrounded);
        // Exactly lethal damage: 100 health minus 100 reaches 0 and the fox dies instead of being
        // hurt.
        player.TakeDamage(100, new GameObject("Enemy"), DamageType.Normal);
        Assert.True(player.BehaviorState.IsDead);
        Assert.Equal(0, player.HealthFox);
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ply_death_00"));
        Assert.True(player.GetComponent<Animator>().GetBool("Die"));
        // All five hearts of the 100-health bar go empty at once on death.
        Assert.All(Gui.HealthUI.HealthSprites.Take(5), s => Assert.Equal("empty", s.sprite.name));
        StandInEngine.Step(5);
        // The death audio mixer snapshot is switched to within 5 frames of death.
        Assert.Equal("death", CDralaviaAudioMixer.Instance.m_audioSnapshots[0].audioMixer.m_CurrentSnapshot.name);

        // The knees sound starts on the 88th frame after death (5 + 82 + 1), not earlier, and the
        // checks on either side pin that exact frame.
        StandInEngine.Step(82);
        Assert.False(CAudioManager.Instance.IsPlaying("sfx_ply_death_knees_00"));
        StandInEngine.Step();
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ply_death_knees_00"));
        // By frame 128 the fox has respawned at the level start checkpoint (0, 1) with full
        // health. The death also reset the season from B to A.
        StandInEngine.Step(40);
        Assert.False(player.BehaviorState.IsDead);
        Assert.Equal(new Vector3(0f, 1f, 0f), player.transform.position);
        Assert.Equal(100, player.HealthFox);
        Assert.All(Gui.HealthUI.HealthSprites.Take(5), s => Assert.Equal("full", s.sprite.name));
        Assert.True(CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.A));
        StandInEngine.Step(5);
        // The in-game snapshot is back 5 frames after the respawn.
        Assert.Equal("ingame", CDralaviaAudioMixer.Instance.m_audioSnapshots[0].audioMixer.m_CurrentSnapshot.name);
    }

    // Season switch

    static CDralaviaSeasonObject SeasonObject(Vector3 position)
    {
        // Builds a bush with a spring child and a winter child and hides the winter one, so the
        // scene matches season A, where every level starts.
        CDralaviaSeasonObject seasonObject = null;
        LevelFixture.Build("Bush", position, go =>
        {
            seasonObject = go.AddComponent<CDralaviaSeasonObject>();
            seasonObject.ElementsSeasonA = LevelFixture.Child(go.transform, "Spring");
            seasonObject.ElementsSeasonB = LevelFixture.Child(go.transform, "Winter");
            seasonObject.ElementsSeasonB.SetActive(false);
        });
        return seasonObject;
    }

    [Fact]
    public void TheSwitchKeySwitchesToSeasonBForManaAndBackSwappingObjectsSpritesAndPlatforms()
    {
        CDralaviaCharacterBehavior player = LevelFixture.Level();
        CDralaviaCameraManager cameras = LevelFixture.Cameras();
        CDralaviaSeasonManager seasons = CDralaviaSeasonManager.Instance;
        // Two containers, one per season. The manager activates the container of the current
        // season and deactivates the other.
        seasons.SeasonContainers = new[]
        {
            new CDralaviaSeasonContainer { Season = CDralaviaSeasonManager.Season.A, SeasonObjects = new GameObject("SpringThings") },
            new CDralaviaSeasonContainer { Season = CDralaviaSeasonManager.Season.B, SeasonObjects = new GameObject("WinterThings") },
        };
        CDralaviaSeasonObject bush = SeasonObject(new Vector3(3f, 0f, 0f));
        // The tree's sprite is swapped between a start sprite and a switch sprite instead of
        // toggling children like the bush.
        var tree = new GameObject("Tree", typeof(SpriteRenderer)).AddComponent<CDralaviaSeasonSprite>();
        tree.SpriteSeasonStart = new Sprite { name = "green" };
        tree.SpriteSeasonSwitch = new Sprite { name = "snowy" };
        var told = new System.Collections.Generic.List<bool>();
        // The listener gets true when entering season B and false when returning to A, and the
        // told list records that order.
        CDralaviaSeasonManager.Instance.AddListener(told.Add);
        var controller = player.GetComponent<CorgiController>();
        // A thorn of each season's enemy layer (A 28, B 29); in season A the B thorn does no harm.
        Thorn(28, -10f);
        Thorn(29, 10f);
        // In season A only the season A thorn (layer 28) deals damage, so touching the layer 29
        // thorn at x 10 leaves health at 100.
        Touch(player, 10f);
        Assert.Equal(100, player.HealthFox);

        // The test starts at the 150 maximum mana, well above the switch minimum, so the tap
        // switches at once.
        StandInEngine.TapKey(KeyCode.L);
        Assert.True(CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.B));
        Assert.Equal(new[] { true }, told);
        Assert.False(bush.ElementsSeasonA.activeSelf);
        Assert.True(bush.ElementsSeasonB.activeSelf);
        Assert.Equal("snowy", tree.SpriteRenderer.sprite.name);
        // Masks out two layers: season A platforms on layer 8 and season B platforms on layer 25.
        // In season B only bit 25 may remain set, so the fox stands on winter platforms only.
        Assert.Equal(1 << 25, controller.PlatformMask.value & ((1 << 8) | (1 << 25)));
        Assert.True(player.BehaviorState.SeasonChange);
        Assert.True(player.GetComponent<Animator>().GetBool("SeasonChangeStart"));
        // The switch animation locks all inputs. The grounded check shows the platform mask change
        // did not drop the fox through the floor.
        Assert.False(LevelManager.Instance.EnabledInputs);
        Assert.True(player.GetComponent<CorgiController>().State.IsGrounded);
        Assert.True(seasons.SeasonContainers[1].SeasonObjects.activeSelf);
        Assert.False(seasons.SeasonContainers[0].SeasonObjects.activeSelf);

        // Inputs come back within 90 frames. Mana then lies between 115 and 122 out of 150,
        // because switching costs mana and season B keeps draining it.
        StandInEngine.Step(90);
        Assert.True(LevelManager.Instance.EnabledInputs);
        Assert.InRange(player.ManaFox, 115f, 122f);
        // Season B renders through its own camera, and the post-processor follows whichever camera
        // is active.
        Assert.True(cameras.CameraSwitch.gameObject.activeSelf);
        Assert.False(cameras.CameraStart.gameObject.activeSelf);
        Assert.Same(cameras.CameraSwitch, cameras.PostProcessor.ActiveCamera);

        // Switching back to A needs no mana minimum and restores every swap made above: objects,
        // sprite, platform bit 8, camera and container.
        StandInEngine.TapKey(KeyCode.L);
        Assert.True(CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.A));
        Assert.Equal(new[] { true, false }, told);
        Assert.True(bush.ElementsSeasonA.activeSelf);
        Assert.False(bush.ElementsSeasonB.activeSelf);
        Assert.Equal("green", tree.SpriteRenderer.sprite.name);
        Assert.Equal(1 << 8, controller.PlatformMask.value & ((1 << 8) | (1 << 25)));
        Assert.False(player.BehaviorState.SeasonChange);
        Assert.True(cameras.CameraStart.gameObject.activeSelf);
        Assert.Same(cameras.CameraStart, cameras.PostProcessor.ActiveCamera);
        Assert.True(seasons.SeasonContainers[0].SeasonObjects.activeSelf);
        Assert.Empty(StandInEngine.Errors);

        // A switch made while the fox flickers from a hit: once the flicker ends, the new season's
        // thorn hurts and the other season's does not.
        player.TakeDamage(10, new GameObject("Enemy"), DamageType.Normal);
        // The fox switches to season B while still flickering from the 10-point hit (90 health).
        // The 90 frames waited here outlast the 61-frame invulnerability.
        StandInEngine.TapKey(KeyCode.L);
        StandInEngine.Step(90);
        // The season A thorn at x -10 no longer hurts in season B, so health stays at 90. The
        // season B thorn at x 10 then costs 10.
        Touch(player, -10f);
        Assert.Equal(90, player.HealthFox);
        Touch(player, 10f);
        Assert.Equal(80, player.HealthFox);
        // After switching back, the roles swap: the B thorn at x 10 is harmless and the A thorn at
        // x -10 takes health from 80 to 70.
        StandInEngine.TapKey(KeyCode.L);
        StandInEngine.Step(90);
        Touch(player, 10f);
        Assert.Equal(80, player.HealthFox);
        Touch(player, -10f);
        Assert.Equal(70, player.HealthFox);
    }

    /// <summary>
    /// Places a one-unit trigger thorn at height 1 on the given layer, dealing 10 damage on
    /// contact. The layer decides in which season it harms the fox.
    /// </summary>
    static void Thorn(int layer, float x)
    {
        BoxCollider2D thorn = Zone("Thorn", new Vector3(x, 1f, 0f), new Vector2(1f, 1f));
        thorn.gameObject.layer = layer;
        thorn.gameObject.AddComponent<CDralaviaGiveDamageToPlayer>().DamageToGive = 10;
    }

    /// <summary>Puts the fox on the thorn at x for a frame, then back at the start.</summary>
    static void Touch(CDralaviaCharacterBehavior player, float x)
    {
        // The step after the move is the one in which the trigger contact is registered. Moving
        // back to x 0 keeps the fox from standing on the thorn on later frames.
        player.transform.position = new Vector3(x, 1f, 0f);
        StandInEngine.Step();
        player.transform.position = new Vector3(0f, 1f, 0f);
        StandInEngine.Step();
    }

    [Fact]
    public void WithoutTheMinimumManaTheSwitchStaysInSeasonAAndTheManaBarSignalsEmpty()
    {
        CDralaviaCharacterBehavior player = LevelFixture.Level();
        // 20 mana is below the switch minimum (the 40 used later is above it), so the switch
        // attempt fails.
        player.ManaFox = 20f;

        // Held for one frame instead of tapped, so the test checks the empty-mana feedback on the
        // frame the press is handled.
        StandInEngine.PressKey(KeyCode.L);
        StandInEngine.Step();
        Assert.True(CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.A));
        // A failed switch plays the mana bar's empty animation and the no-mana sound, and the
        // season stays A.
        Assert.True(Gui.ManaBarUI.m_emptyEffect.GetBool("play"));
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_season_no_mana_00"));
    }

    [Fact]
    public void SeasonBEndsWhenItsManaRunsOut()
    {
        CDralaviaCharacterBehavior player = LevelFixture.Level();
        // 40 mana is just enough to enter season B but drains away within 120 frames. The season
        // then falls back to A on its own and the platform mask returns to the season A bit.
        player.ManaFox = 40f;
        StandInEngine.TapKey(KeyCode.L);
        Assert.True(CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.B));

        StandInEngine.Step(120);
        Assert.True(CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.A));
        Assert.Equal(1 << 8, player.GetComponent<CorgiController>().PlatformMask.value & ((1 << 8) | (1 << 25)));
    }

    // Melee

    [Fact]
    public void TheMeleeKeyTurnsTheHitZoneOnBrieflyAndItHitsOnceWithTheBayonetDamage()
    {
        // Bayonet upgrade 2 makes the melee hit deal 20, taking the 100-health target to 80.
        CDralaviaCharacterBehavior player = LevelFixture.Level(() => Data.BayonetUpgrade = 2);
        Health target = LevelFixture.Target(new Vector3(1.5f, 1f, 0f));
        GameObject hitZone = player.GetComponent<CharacterMelee>().MeleeCollider;
        // The melee hit zone is an object that stays inactive outside the attack.
        Assert.False(hitZone.activeSelf);

        // The hit zone turns on during the frame the key is handled. The attack also blocks
        // walking.
        StandInEngine.PressKey(KeyCode.Return);
        StandInEngine.Step();
        Assert.True(hitZone.activeSelf);
        Assert.True(player.BehaviorState.MeleeAttacking);
        Assert.False(LevelManager.Instance.EnabledWalkAttack);
        StandInEngine.ReleaseKey(KeyCode.Return);
        StandInEngine.Step();
        // On the next frame the hit has landed and the zone is off again, so it exists for a
        // single frame.
        Assert.Equal(80, target.CurrentHealth);
        Assert.False(hitZone.activeSelf);

        // 30 more frames with no further damage show the target was hit only once. By then the
        // attack state has ended and walking is allowed again.
        StandInEngine.Step(30);
        Assert.Equal(80, target.CurrentHealth);
        Assert.False(player.BehaviorState.MeleeAttacking);
        Assert.True(LevelManager.Instance.EnabledWalkAttack);
    }

    [Fact]
    public void ASpecialAttackThatLeavesAnEnemyAliveKnocksTheFoxBack()
    {
        CDralaviaCharacterBehavior player = LevelFixture.Level();
        // Sets the weapon to the spin attack type, one of the special attacks that knock the fox
        // back when the enemy survives.
        player.GetComponent<CharacterMelee>().MeleeCollider.GetComponent<CDralaviaMeleeWeapon>().Type = CDralaviaMeleeWeapon.MeleeType.SpinAttack;
        CDralaviaHealthEnemy enemy = null;
        LevelFixture.Build("Enemy", new Vector3(1.5f, 1f, 0f), go =>
        {
            go.layer = LevelFixture.Enemies;
            go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
            enemy = go.AddComponent<CDralaviaHealthEnemy>();
            // 50 health survives the 10-point spin hit (50 - 10 = 40), which is what triggers the
            // knockback.
            enemy.InitialHealth = 50;
        });

        StandInEngine.TapKey(KeyCode.Return);
        Assert.Equal(40, enemy.CurrentHealth);
        // The knockback sets a negative x speed, pushing the fox away from the enemy on its right.
        // After 10 frames it has moved past x -0.3.
        Assert.True(player.GetComponent<CorgiController>().Speed.x < 0f);
        StandInEngine.Step(10);
        Assert.True(player.transform.position.x < -0.3f);
    }

    [Fact]
    public void TheEndOfAStompOnTheGroundShakesTheCameraWithItsSoundAndEffect()
    {
        CDralaviaCharacterBehavior player = LevelFixture.Level();
        CDralaviaCameraManager cameras = LevelFixture.Cameras();
        // The extra frame lets the camera manager settle before the shaken transform is read, so
        // its starting local position is known to be zero.
        StandInEngine.Step();
        Transform shaken = cameras.PostProcessor.transform;
        Animator animator = player.GetComponent<Animator>();

        StandInEngine.TapKey(KeyCode.Return);
        // Playing the stomp clip and then idle stands in for the animation reaching its end. The
        // stomp impact is handled on that change back to idle.
        animator.Play("Fox_stomp");
        StandInEngine.Step();
        Assert.True(player.GetComponent<CDralaviaCharacterMelee>().IsStompAttack());
        animator.Play("Fox_idle");
        StandInEngine.Step();

        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ply_melee_stomp_hit_00"));
        Assert.NotNull(player.transform.Find("StompEffect(Clone)"));
        StandInEngine.Step();
        // The shake offsets the post-processor's local position for a while and returns it exactly
        // to zero within 32 frames.
        Assert.NotEqual(Vector3.zero, shaken.localPosition);
        StandInEngine.Step(31);
        Assert.Equal(Vector3.zero, shaken.localPosition);
    }

    [Fact]
    public void AMeleeAttackHoldingDownInADoubleJumpFallsAtDoubleGravityUntilTheLanding()
    {
        // Stomp attack unlocked through saved data, which is the condition for the faster fall.
        CDralaviaCharacterBehavior player = LevelFixture.Level(() => Data.StompAttack = 1);
        CorgiController controller = player.GetComponent<CorgiController>();
        // Two taps give a jump and then a double jump in the air.
        StandInEngine.TapKey(KeyCode.Space);
        StandInEngine.TapKey(KeyCode.Space);
        Assert.True(player.BehaviorState.DoubleJumping);

        StandInEngine.PressKey(KeyCode.DownArrow);
        StandInEngine.Step();
        StandInEngine.TapKey(KeyCode.Return);
        // A melee with down held during a double jump doubles gravity from -25 to -50.
        Assert.Equal(-50f, controller.Parameters.Gravity);
        // Capped at 120 frames so a fox that never lands fails the assertion instead of looping
        // forever. The extra frame after landing lets gravity be restored.
        for (int i = 0; i < 120 && !controller.State.IsGrounded; i++) StandInEngine.Step();
        StandInEngine.Step();
        Assert.Equal(-25f, controller.Parameters.Gravity);

        // Without the stomp unlock the same input still performs the melee, but gravity stays at
        // -25.
        Data.StompAttack = 0;
        StandInEngine.ReleaseKey(KeyCode.DownArrow);
        StandInEngine.TapKey(KeyCode.Space);
        StandInEngine.TapKey(KeyCode.Space);
        StandInEngine.PressKey(KeyCode.DownArrow);
        StandInEngine.Step();
        StandInEngine.TapKey(KeyCode.Return);
        Assert.True(player.BehaviorState.DoubleJumping && player.BehaviorState.MeleeAttackDone);
        Assert.Equal(-25f, controller.Parameters.Gravity);
    }

    // Bow

    static int Arrows { get { return Object.FindObjectsOfType<SimpleProjectile>().Length; } }

    [Fact]
    public void TheShootKeyFiresArrowsThatHitAndSwitchShotCyclesTheUnlockedArrowsForTheirMana()
    {
        // One unlocked arrow beyond the standard one, so switch shot cycles between standard and
        // spread.
        CDralaviaCharacterBehavior player = LevelFixture.Level(() => Data.CurArrowCount = 1);
        Health target = LevelFixture.Target(new Vector3(6f, 1f, 0f));

        StandInEngine.TapKey(KeyCode.K);
        Assert.Equal(1, Arrows);
        // Shooting blocks walking, like melee.
        Assert.False(LevelManager.Instance.EnabledWalkAttack);
        StandInEngine.Step(20);
        // The standard arrow hits the target at x 6 for 10 within 20 frames, and mana stays at
        // 150, so it costs none.
        Assert.Equal(90, target.CurrentHealth);
        Assert.Equal(0, Arrows);
        Assert.Equal(150f, player.ManaFox);

        // Switch shot moves to the spread arrow. The HUD shows its green sprite and moves the
        // highlight to slot 1.
        StandInEngine.TapKey(KeyCode.Q);
        Assert.Equal("green", Gui.ArrowUI.ArrowUI.sprite.name);
        Assert.True(Gui.ArrowUI.m_arrowSelectVis.GetChild(1).GetChild(0).gameObject.activeSelf);
        Assert.False(Gui.ArrowUI.m_arrowSelectVis.GetChild(0).GetChild(0).gameObject.activeSelf);
        // The 30-frame wait clears the shot cooldown left by the first shot, so the next tap
        // fires.
        StandInEngine.Step(30);
        StandInEngine.TapKey(KeyCode.K);
        // A spread shot fires three arrows at once for about 10 mana. Only one of them reaches the
        // target, which takes it from 90 to 80.
        Assert.Equal(3, Arrows);
        Assert.InRange(player.ManaFox, 140f, 140.5f);
        StandInEngine.Step(20);
        Assert.Equal(80, target.CurrentHealth);

        StandInEngine.TapKey(KeyCode.Q);
        Assert.Equal("standard", Gui.ArrowUI.ArrowUI.sprite.name);
        Assert.True(Gui.ArrowUI.m_arrowSelectVis.GetChild(0).GetChild(0).gameObject.activeSelf);
        Assert.Empty(StandInEngine.Errors);
    }

    /// <summary>
    /// The bow is the weapon held by the shoot ability. Several tests switch its arrow type
    /// directly instead of pressing the switch key.
    /// </summary>
    static CDralaviaBow Bow(CDralaviaCharacterBehavior player) { return player.GetComponent<CDralaviaCharacterShoot>().Weapon; }

    [Fact]
    public void FireArrowsComeAsThreeShotsOneFireRateApart()
    {
        CDralaviaCharacterBehavior player = LevelFixture.Level(() => Data.CurArrowCount = 2);
        // Two switches from standard pass through spread and land on fire. This needs
        // CurArrowCount 2.
        Bow(player).SwitchArrowType();
        Bow(player).SwitchArrowType();
        Assert.Equal(CDralaviaBow.ArrowType.Fire, Bow(player).CurrentType);

        StandInEngine.TapKey(KeyCode.K);
        Assert.Equal(1, Arrows);
        // The fire arrow costs about 15 mana (150 to 135) and fires one arrow at once.
        Assert.InRange(player.ManaFox, 135f, 135.5f);
        // The second fire arrow follows 11 frames later and the third 12 frames after that, one
        // fire rate apart.
        StandInEngine.Step(11);
        Assert.Equal(2, Arrows);
        StandInEngine.Step(12);
        Assert.Equal(3, Arrows);
    }

    [Fact]
    public void ABoomerangFliesOutComesBackAndCatchingItRefundsHalfItsMana()
    {
        CDralaviaCharacterBehavior player = LevelFixture.Level(() => Data.CurArrowCount = 3);
        // Three switches with three unlocked arrows go standard, spread, fire, boomerang.
        for (int i = 0; i < 3; i++) Bow(player).SwitchArrowType();
        Assert.Equal(CDralaviaBow.ArrowType.Boomerang, Bow(player).CurrentType);

        StandInEngine.TapKey(KeyCode.K);
        var boomerang = Object.FindObjectOfType<CDralaviaProjectileBoomerang>();
        // The boomerang costs about 20 mana, and the bow counts it as live until it is caught.
        Assert.InRange(player.ManaFox, 130f, 130.5f);
        Assert.Equal(1, Bow(player).GetCurrentBoomerangCount());
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ply_shoot_boomerang_loop_00"));
        float furthest = 0f;
        // Capped at 300 frames. The boomerang's furthest x shows it flew out before turning back.
        for (int i = 0; i < 300 && boomerang != null; i++)
        {
            StandInEngine.Step();
            if (boomerang != null) furthest = Mathf.Max(furthest, boomerang.transform.position.x);
        }
        Assert.True(boomerang == null);
        // It turns somewhere between x 5 and 9, then returns to the fox and is caught, which
        // destroys it.
        Assert.InRange(furthest, 5f, 9f);
        // Catching refunds half its cost, about 10. Together with passive refill, mana ends
        // between 140 and 150.
        Assert.InRange(player.ManaFox, 140f, 150f);
        Assert.Equal(0, Bow(player).GetCurrentBoomerangCount());
        StandInEngine.Step(10);
        // The flight loop sound stops within 10 frames after the catch.
        Assert.False(CAudioManager.Instance.IsPlaying("sfx_ply_shoot_boomerang_loop_00"));
    }

    [Fact]
    public void WithoutTheManaForItsArrowTheBowOnlyPlaysTheEmptySound()
    {
        CDralaviaCharacterBehavior player = LevelFixture.Level(() => Data.CurArrowCount = 1);
        Bow(player).SwitchArrowType();
        // 5 mana is less than the spread arrow's cost, so the shot fails and only the no-mana
        // sound plays.
        player.ManaFox = 5f;

        StandInEngine.PressKey(KeyCode.K);
        StandInEngine.Step();
        Assert.Equal(0, Arrows);
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ply_shoot_no_mana_00"));
    }

    [Fact]
    public void SwitchShotSkipsBackToTheStandardArrowPastTheUnlockedCount()
    {
        // CurArrowCount 0 unlocks nothing beyond standard, so switching returns standard straight
        // away.
        CDralaviaCharacterBehavior player = LevelFixture.Level(() => Data.CurArrowCount = 0);
        Assert.Equal(CDralaviaBow.ArrowType.Standard, Bow(player).SwitchArrowType());
        // Raising the count during play takes effect on the next switch. With count 2, the type
        // after fire wraps back to standard and boomerang is skipped.
        Data.CurArrowCount = 2;
        Assert.Equal(CDralaviaBow.ArrowType.Spread, Bow(player).SwitchArrowType());
        Assert.Equal(CDralaviaBow.ArrowType.Fire, Bow(player).SwitchArrowType());
        Assert.Equal(CDralaviaBow.ArrowType.Standard, Bow(player).SwitchArrowType());
    }

    // Potions

    static void TwoFirePotions()
    {
        // Marks the first two levels as having a collected bottle and stores a fire potion in each
        // potion slot, so the potion selector holds two fire potions.
        for (int i = 0; i < 2; i++)
        {
            Data.LevelInfos[i].LevelName = "1-" + (i + 1);
            Data.LevelInfos[i].HasBottle = true;
            Data.LevelInfos[i].BottleCollected = true;
            Data.SetPotion(i, EPotionType.Fire);
        }
    }

    [Fact]
    public void UsingThePotionSpawnsItsEffectOnceWhoseHitDealsPotionDamageAndEmptiesTheBottle()
    {
        CDralaviaCharacterBehavior player = LevelFixture.Level(TwoFirePotions);
        Health target = LevelFixture.Target(new Vector3(1.5f, 1f, 0f));
        // The HUD's current potion is the working copy built from saved data at level start.
        Assert.Equal(EPotionType.Fire, Gui.PotionUI.GetCurrentPotion());

        // The potion sound plays on press, but the effect spawns on release.
        StandInEngine.PressKey(KeyCode.O);
        StandInEngine.Step();
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_potion_fire_00"));
        StandInEngine.ReleaseKey(KeyCode.O);
        StandInEngine.Step();
        GameObject effect = GameObject.Find("PotionFire(Clone)");
        Assert.NotNull(effect);
        Assert.True(player.BehaviorState.Potion);
        // While the potion effect runs, the fox is invulnerable and inputs are locked.
        Assert.False(player.IsVulnerable());
        Assert.False(LevelManager.Instance.EnabledInputs);
        // Using the potion empties the HUD slot and sets the used flag. Saved data still holds
        // fire in slot 0 because only the working copy changed.
        Assert.True(Data.UsedPotion);
        Assert.Equal(EPotionType.None, Gui.PotionUI.GetCurrentPotion());
        Assert.Equal(EPotionType.Fire, Data.GetPotion(0));
        // The fire effect hits the target at x 1.5 for 30 (100 to 70).
        Assert.Equal(70, target.CurrentHealth);

        // After 120 frames the effect is deactivated rather than destroyed and inputs return.
        // Invulnerability lasts about 61 frames longer.
        StandInEngine.Step(120);
        Assert.False(effect.activeSelf);
        Assert.False(player.BehaviorState.Potion);
        Assert.True(LevelManager.Instance.EnabledInputs);
        StandInEngine.Step(61);
        Assert.True(player.IsVulnerable());

        // E selects the second potion slot, which still holds fire.
        StandInEngine.TapKey(KeyCode.E);
        Assert.Equal(1, Gui.PotionUI.m_currentPotionID);
        StandInEngine.TapKey(KeyCode.O);
        // The second use reactivates the same effect object, so the scene holds a single fire
        // potion component. Its hit takes the target from 70 to 40.
        Assert.True(effect.activeSelf);
        Assert.Equal(40, target.CurrentHealth);
        Assert.Single(Object.FindObjectsOfType<CDralaviaPotionFire>());
    }

    // Zipline

    /// <summary>A zipline wire at height 3 from x -1 to 9 riding right, with its end at x 6.</summary>
    static void Zipline()
    {
        // Layer 19 is the layer the zipline components are placed on here. The direction makes the
        // ride go right whatever the player presses.
        LevelFixture.Build("Wire", new Vector3(4f, 3f, 0f), go =>
        {
            go.layer = 19;
            go.AddComponent<BoxCollider2D>().size = new Vector2(10f, 0.05f);
            go.AddComponent<CDralaviaZipline>().Direction = Vector2.right;
        });
        // The end trigger is a tall thin box around x 6.5, so the fox crosses it at riding height
        // and drops off there.
        LevelFixture.Build("WireEnd", new Vector3(6.5f, 2.5f, 0f), go =>
        {
            go.layer = 19;
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(0.5f, 4f);
            box.isTrigger = true;
            go.AddComponent<CDralaviaZiplineEnd>();
        });
    }

    [Fact]
    public void JumpingIntoAZiplineRidesItWithMovementBlockedAndItsLoopUntilTheEnd()
    {
        CDralaviaCharacterBehavior player = LevelFixture.Level();
        Zipline();

        // Starting under the wire, a plain jump reaches it. The loop gives the fox up to 60 frames
        // to latch on.
        StandInEngine.TapKey(KeyCode.Space);
        bool rode = false;
        for (int i = 0; i < 60 && !rode; i++)
        {
            StandInEngine.Step();
            rode = player.BehaviorState.Zipline;
        }
        Assert.True(rode);
        // Riding blocks movement input, so the left arrow pressed next must not slow or reverse
        // the ride.
        Assert.True(InputManager.Instance.m_blockMovementInputs);
        Assert.True(player.GetComponent<Animator>().GetBool("ZiplineStart"));
        float startX = player.transform.position.x;
        float height = player.transform.position.y;
        Assert.InRange(height, 2.5f, 3.5f);

        StandInEngine.PressKey(KeyCode.LeftArrow);
        StandInEngine.Step(20);
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ply_zipline_loop_00"));
        // Even with left held, the fox moves 1.4 to 1.8 units right in 20 frames at constant
        // height.
        Assert.InRange(player.transform.position.x - startX, 1.4f, 1.8f);
        Assert.Equal(height, player.transform.position.y, 2);
        StandInEngine.ReleaseKey(KeyCode.LeftArrow);

        // Capped at 120 frames. The ride ends at the end trigger, between x 5 and 6.5, which
        // releases movement input and stops the loop sound.
        for (int i = 0; i < 120 && player.BehaviorState.Zipline; i++) StandInEngine.Step();
        Assert.False(player.BehaviorState.Zipline);
        Assert.False(InputManager.Instance.m_blockMovementInputs);
        Assert.False(CAudioManager.Instance.IsPlaying("sfx_ply_zipline_loop_00"));
        Assert.InRange(player.transform.position.x, 5f, 6.5f);
        // After leaving the wire the fox falls and lands within 60 frames.
        StandInEngine.Step(60);
        Assert.True(player.GetComponent<CorgiController>().State.IsGrounded);
    }

    // Shooter levels

    static BoxCollider2D Zone(string name, Vector3 center, Vector2 size)
    {
        // Reuses the ground builder on layer 0 and makes the box a trigger, so it detects overlap
        // without blocking movement.
        BoxCollider2D box = LevelFixture.Ground(center, size, 0);
        box.name = name;
        box.isTrigger = true;
        return box;
    }

    [Fact]
    public void TheShooterFliesWithinItsBoundsOnTheScrollingCameraDiesOnAHazardAndRespawnsWithTheCameraReset()
    {
        LevelFixture.Boot();
        LevelFixture.Hud();
        StandInEngine.Step();
        // The shooter flag is set before the scene loads because the input actions read it to
        // choose shooter controls.
        InputManager.Instance.m_playerActions.m_isShooter = true;
        CDralaviaCameraMover camera = null;
        CDralaviaCharacterControllerShooter shooter = null;
        LevelFixture.LoadScene(() =>
        {
            LevelFixture.LevelManager();
            camera = LevelFixture.ScrollingCamera(new Vector3(0f, 0f, -10f));
            shooter = LevelFixture.Shooter(Vector3.zero);
            LevelFixture.CheckPoint<CDralaviaCheckPointShooter>("Start", new Vector3(0f, 1f, 0f), 0);
            LevelFixture.Seasons();
        });
        StandInEngine.Step();
        // The shooter is parented to the scrolling camera, so its local position is its offset
        // within the view.
        Assert.Same(camera.transform, shooter.transform.parent);
        // The shooter has one heart.
        Assert.Single(Gui.HealthUI.HealthSprites, h => h.gameObject.activeSelf);

        StandInEngine.PressKey(KeyCode.RightArrow);
        StandInEngine.Step(40);
        // Holding right moves the x offset to 3 in 40 frames, then it stops at the bound 6 after
        // 100 frames.
        Assert.Equal(3f, shooter.m_curXoffset, 1);
        StandInEngine.Step(60);
        Assert.Equal(6f, shooter.m_curXoffset, 3);
        StandInEngine.ReleaseKey(KeyCode.RightArrow);
        Assert.Equal(6f, shooter.transform.localPosition.x, 3);
        // The camera keeps scrolling on its own and is between x 7.2 and 7.5 after these 100
        // frames.
        Assert.InRange(camera.transform.position.x, 7.2f, 7.5f);

        // A wide wind zone lifts the shooter by 0.02 per frame, 0.4 in 20 frames, until the y
        // offset reaches its bound of 3.
        Zone("Wind", new Vector3(20f, 0f, 0f), new Vector2(20f, 20f)).gameObject.AddComponent<CDralaviaWindShooter>();
        float y = shooter.m_curYoffset;
        StandInEngine.Step(20);
        Assert.Equal(y + 0.4f, shooter.m_curYoffset, 2);
        StandInEngine.Step(200);
        Assert.Equal(3f, shooter.m_curYoffset, 3);

        // A hazard box at height 3 along the scroll path. The loop waits up to 600 frames for the
        // shooter to reach it and die.
        Zone("Thorns", new Vector3(24f, 3f, 0f), new Vector2(1f, 1f));
        for (int i = 0; i < 600 && !shooter.BehaviorState.IsDead; i++) StandInEngine.Step();
        Assert.True(shooter.BehaviorState.IsDead);
        // Death stops the camera and hides the shooter's body.
        Assert.True(camera.m_stopMove);
        Assert.False(shooter.transform.Find("Body").gameObject.activeSelf);

        // The shooter is still dead 115 frames after death and alive again within 10 more.
        StandInEngine.Step(115);
        Assert.True(shooter.BehaviorState.IsDead);
        for (int i = 0; i < 10 && shooter.BehaviorState.IsDead; i++) StandInEngine.Step();
        Assert.False(shooter.BehaviorState.IsDead);
        Assert.False(camera.m_stopMove);
        // The camera is reset to x 4 and y 0. With the camera at (4, 0, -10), the checkpoint at
        // world (0, 1, 0) gives the local position (-4, 1, 10).
        Assert.Equal(4f, camera.transform.position.x, 1);
        Assert.Equal(0f, camera.transform.position.y);
        Assert.True(shooter.transform.Find("Body").gameObject.activeSelf);
        Assert.Equal(new Vector3(-4f, 1f, 10f), shooter.transform.localPosition);
    }

    // Input map

    [Fact]
    public void TheDefaultBindingsPressEachActionFromItsKeysOncePerPress()
    {
        // Built directly from the default bindings without a level, so only the key state fed
        // through the engine drives the actions.
        PlayerActions actions = PlayerActions.CreateWithDefaultBindings();
        var keys = new (System.Func<PlayerActions, InControl.PlayerAction> action, KeyCode[] keys)[]
        {
            (a => a.Jump, new[] { KeyCode.Space, KeyCode.J }), (a => a.Melee, new[] { KeyCode.Return }),
            (a => a.Shoot, new[] { KeyCode.K }), (a => a.UsePotion, new[] { KeyCode.Backspace, KeyCode.O }),
            (a => a.SwitchShot, new[] { KeyCode.Q, KeyCode.U }), (a => a.SetPotion, new[] { KeyCode.I, KeyCode.E }),
            (a => a.SwitchSeason, new[] { KeyCode.LeftShift, KeyCode.RightShift, KeyCode.L }), (a => a.Pause, new[] { KeyCode.Escape }),
            (a => a.Confirm, new[] { KeyCode.Return }), (a => a.Abort, new[] { KeyCode.Backspace }),
            (a => a.Info, new[] { KeyCode.L }), (a => a.Skip, new[] { KeyCode.I }),
            (a => a.Left, new[] { KeyCode.LeftArrow, KeyCode.A }), (a => a.Right, new[] { KeyCode.RightArrow, KeyCode.D }),
            (a => a.Up, new[] { KeyCode.UpArrow, KeyCode.W }), (a => a.Down, new[] { KeyCode.DownArrow, KeyCode.S }),
        };
        foreach (var entry in keys)
        {
            foreach (KeyCode key in entry.keys)
            {
                InControl.PlayerAction action = entry.action(actions);
                StandInEngine.PressKey(key);
                StandInEngine.Step();
                // WasPressed holds only on the first frame of a press, IsPressed on every frame
                // until release.
                Assert.True(action.IsPressed && action.WasPressed, action.Name + " by " + key);
                StandInEngine.Step();
                Assert.True(action.IsPressed && !action.WasPressed, action.Name + " held by " + key);
                StandInEngine.ReleaseKey(key);
                StandInEngine.Step();
                Assert.False(action.IsPressed, action.Name + " released " + key);
            }
        }
        Assert.False(actions.Jump.IsPressed || actions.Shoot.IsPressed);

        // A and W give a diagonal of (-1, 1). Adding the right arrow cancels the horizontal axis
        // to 0.
        StandInEngine.PressKey(KeyCode.A);
        StandInEngine.PressKey(KeyCode.W);
        StandInEngine.Step();
        Assert.Equal(-1f, actions.Move.X);
        Assert.Equal(1f, actions.Move.Y);
        StandInEngine.PressKey(KeyCode.RightArrow);
        StandInEngine.Step();
        Assert.Equal(0f, actions.Move.X);

        // During rebinding, Escape is refused for jump and K is accepted. Each action takes at
        // most 4 bindings.
        Assert.False(actions.ListenOptions.OnBindingFound(actions.Jump, new InControl.KeyBindingSource(InControl.Key.Escape)));
        Assert.True(actions.ListenOptions.OnBindingFound(actions.Jump, new InControl.KeyBindingSource(InControl.Key.K)));
        Assert.Equal(4u, actions.ListenOptions.MaxAllowedBindings);
    }

    // HUD

    [Fact]
    public void TheHudShowsHeartsPer20HealthAndTheManaBarWithItsAlarmBelowTheSwitchMinimum()
    {
        // One heart upgrade gives 120 health, so 6 hearts.
        CDralaviaCharacterBehavior player = LevelFixture.Level(() => Data.HeartUpgrade = 1);
        Assert.Equal(6, Gui.HealthUI.HealthSprites.Count(h => h.gameObject.activeSelf));

        player.HealthFox = 50;
        // Each heart is 20 health. 50 is two full hearts plus 10, and a remainder of 10 shows as
        // half.
        Assert.Equal(new[] { "full", "full", "half", "empty", "empty", "empty" }, Gui.HealthUI.HealthSprites.Take(6).Select(h => h.sprite.name));
        player.HealthFox = 45;
        // 45 is two full hearts plus 5, and a remainder of 5 shows as empty, not half.
        Assert.Equal(new[] { "full", "full", "empty" }, Gui.HealthUI.HealthSprites.Take(3).Select(h => h.sprite.name));

        player.ManaFox = 20f;
        Assert.True(Gui.ManaBarUI.ManaFillRedImage.enabled);
        // Both fills are expected at mana divided by 300, so 20 mana fills 20/300 of each bar.
        Assert.Equal(20f / 300f, Gui.ManaBarUI.ManaFillImage.fillAmount, 3);
        Assert.Equal(20f / 300f, Gui.ManaBarUI.ManaFillRedImage.fillAmount, 3);
        Assert.True(Gui.ManaBarUI.ManaFillImage.GetComponent<Animator>().GetBool("StartUIAni"));
        StandInEngine.Step();
        // The low-mana alarm sound starts on the next frame, not at the moment mana is set.
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_season_alarm_00"));

        player.ManaFox = 100f;
        // Above the minimum, the red fill and the alarm are both off within 2 frames.
        StandInEngine.Step(2);
        Assert.False(Gui.ManaBarUI.ManaFillRedImage.enabled);
        Assert.False(CAudioManager.Instance.IsPlaying("sfx_season_alarm_00"));
    }

    [Fact]
    public void TheManaAlarmStaysQuietWhileThePauseLasts()
    {
        CDralaviaCharacterBehavior player = LevelFixture.Level();
        player.ManaFox = 20f;
        StandInEngine.Step();
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_season_alarm_00"));

        // Escape toggles pause. While paused the alarm is silent on every frame, and it plays
        // again as soon as pause ends.
        StandInEngine.TapKey(KeyCode.Escape);
        Assert.True(GameManager.Instance.Paused);
        for (int i = 0; i < 4; i++)
        {
            StandInEngine.Step();
            Assert.False(CAudioManager.Instance.IsPlaying("sfx_season_alarm_00"));
        }
        StandInEngine.TapKey(KeyCode.Escape);
        Assert.False(GameManager.Instance.Paused);
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_season_alarm_00"));
    }

    /// <summary>
    /// A slot is highlighted when its first child, the highlight object, is active.
    /// </summary>
    static bool Highlighted(Transform slots, int i) { return slots.GetChild(i).GetChild(0).gameObject.activeSelf; }

    [Fact]
    public void TheArrowSelectorShowsANewArrowAndThePotionSelectorBuysSwitchesAndUsesOnTheWorkingCopy()
    {
        LevelFixture.Level(TwoFirePotions);
        Transform arrows = Gui.ArrowUI.m_arrowSelectVis;
        Data.CurArrowCount = 2;
        // With two unlocked arrows, adding the next one shows the red fire sprite, pops the
        // selector, reveals slots 0 to 2 and highlights the new slot 2.
        Gui.ArrowUI.AddNextArrow();
        Assert.Equal("red", Gui.ArrowUI.ArrowUI.sprite.name);
        Assert.True(Gui.ArrowUI.UIAnimator.GetBool("Pop"));
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ui_switch_shot_00"));
        Assert.Equal(new[] { true, true, true, false }, Enumerable.Range(0, 4).Select(i => arrows.GetChild(i).gameObject.activeSelf));
        Assert.Equal(new[] { false, false, true }, Enumerable.Range(0, 3).Select(i => Highlighted(arrows, i)));
        // Switching on from the last unlocked arrow wraps the highlight to slot 0.
        Gui.ArrowUI.SwitchArrow();
        Assert.Equal(new[] { true, false, false }, Enumerable.Range(0, 3).Select(i => Highlighted(arrows, i)));

        CDralaviaUIPotion potions = Gui.PotionUI;
        Assert.Equal(new[] { true, true, false, false }, Enumerable.Range(0, 4).Select(i => potions.m_potionSelectVis.GetChild(i).gameObject.activeSelf));
        // Buying an ice potion fails while both slots hold fire.
        Assert.False(potions.BoughtPotion(EPotionType.Ice));
        // UsePotion empties only the HUD's working copy. Saved slot 0 keeps fire and the purchase
        // is still refused.
        potions.UsePotion();
        Assert.Equal("empty", potions.PotionUI.sprite.name);
        Assert.Equal(EPotionType.Fire, Data.GetPotion(0));
        Assert.False(potions.BoughtPotion(EPotionType.Ice));
        // Saving used potions writes the empty slot back to saved data, so the next purchase fills
        // slot 0 with ice and the HUD shows it.
        potions.SaveUsedPotions();
        Assert.Equal(EPotionType.None, Data.GetPotion(0));
        Assert.True(potions.BoughtPotion(EPotionType.Ice));
        Assert.Equal(EPotionType.Ice, Data.GetPotion(0));
        Assert.Equal("Ice", potions.PotionUI.sprite.name);

        // E moves to slot 1 and shows its fire potion. A second E wraps back to slot 0.
        StandInEngine.TapKey(KeyCode.E);
        Assert.Equal(1, potions.m_currentPotionID);
        Assert.Equal("Fire", potions.PotionUI.sprite.name);
        Assert.True(Highlighted(potions.m_potionSelectVis, 1) && !Highlighted(potions.m_potionSelectVis, 0));
        Assert.True(potions.UIAnimator.GetBool("Pop"));
        StandInEngine.TapKey(KeyCode.E);
        Assert.Equal(0, potions.m_currentPotionID);
    }

    [Fact]
    public void APickupShowsTheInfoBoxWithTheCountTickingUpThenHidesIt()
    {
        // The info box shows only for a level that has ShowInfoBox. HasGrindStone shows its
        // grindstone entry, while HasManaSource is left false so the mana ore entry stays hidden.
        LevelFixture.Level(() => { Data.LevelInfos[0].LevelName = "1-1"; Data.LevelInfos[0].ShowInfoBox = true; Data.LevelInfos[0].HasGrindStone = true; });
        Transform box = Gui.m_infoBox;
        System.Func<string, string> count = entry => box.Find(entry).GetComponentInChildren<Text>().text;

        // Two seeds are added, but the counter starts at 0/5 and counts up. It has reached 1/5 by
        // frame 46.
        CDralaviaGameManager.GetInstance().AddMagicSeed(2);
        Assert.True(box.gameObject.activeSelf);
        Assert.Equal("0/5", count("SeedIcon"));
        Assert.False(box.Find("ManaOre").gameObject.activeSelf);
        Assert.True(box.Find("Grindstone").gameObject.activeSelf);
        StandInEngine.Step(46);
        Assert.Equal("1/5", count("SeedIcon"));
        // The box is still shown at frame 103 and hidden by frame 108.
        StandInEngine.Step(57);
        Assert.True(box.gameObject.activeSelf);
        StandInEngine.Step(5);
        Assert.False(box.gameObject.activeSelf);
    }

    [Fact]
    public void TheWhiteFlashBlinksItsCountTheFadeTurnsBlackAndTheAutoSaveIconShowsForItsTime()
    {
        LevelFixture.Level();
        GameObject flash = Gui.m_whiteFlash;
        // Two blinks are requested. None appears in the first 28 frames, and the loop counts
        // off-to-on changes to check exactly two.
        Gui.ShowWhiteFlash(2);
        int shown = 0;
        bool was = false;
        for (int i = 0; i < 60; i++)
        {
            StandInEngine.Step();
            if (flash.activeSelf && !was) shown++;
            if (i < 28) Assert.False(flash.activeSelf);
            was = flash.activeSelf;
        }
        Assert.Equal(2, shown);
        Assert.False(flash.activeSelf);

        // The fade reuses the white flash object with a black color, reaches full alpha within
        // about 122 frames and stays shown.
        Gui.FadeToBlack(0f);
        StandInEngine.Step(2);
        Assert.True(flash.activeSelf);
        Assert.Equal(Color.black.r, flash.GetComponent<Image>().color.r);
        StandInEngine.Step(120);
        Assert.Equal(1f, flash.GetComponent<Image>().color.a, 1);
        Assert.True(flash.activeSelf);

        // The auto-save icon loops its animation and hides after the one second asked for, checked
        // at 61 frames.
        Gui.ShowAutoSave(1f);
        Assert.True(Gui.m_autoSave.activeSelf);
        Assert.True(Gui.m_autoSave.GetComponent<Animator>().GetBool("loop"));
        StandInEngine.Step(61);
        Assert.False(Gui.m_autoSave.activeSelf);
    }

    [Fact]
    public void ThePromptButtonsShowTheirTextAndHide()
    {
        LevelFixture.Level();
        // The number selects the prompt text: 19 shows the delete-save question and 3 the
        // world-map question.
        Gui.ShowBtnConfirm(true, 19);
        Gui.ShowBtnInfo(true, 3);
        Assert.True(Gui.m_btnConfirm.activeSelf);
        Assert.Equal("Confirm", Gui.m_btnConfirm.name);
        Assert.Equal("Delete this save game?", Gui.m_btnConfirm.GetComponentInChildren<Text>().text);
        Assert.Equal("Info", Gui.m_btnInfo.name);
        Assert.Equal("Return to the world map?", Gui.m_btnInfo.GetComponentInChildren<Text>().text);
        Gui.ShowBtnSkip(true);
        Gui.ShowBtnAbort(true);
        Assert.Equal(new[] { "Abort", "Skip" }, new[] { Gui.m_btnAbort.name, Gui.m_btnSkip.name });

        // This call hides the confirm button and leaves the info button shown, while
        // DisableButtons hides all the rest.
        Gui.DisableButton(false, true);
        Assert.False(Gui.m_btnConfirm.activeSelf);
        Assert.True(Gui.m_btnInfo.activeSelf);
        Gui.DisableButtons();
        Assert.False(Gui.m_btnInfo.activeSelf || Gui.m_btnAbort.activeSelf || Gui.m_btnSkip.activeSelf);
    }

    // Level start

    static CDralaviaLevelManager LevelWithCheckpoints(out CDralaviaCharacterBehavior player, out CheckPoint[] checkpoints, bool withHubSpawn = false)
    {
        // The hub flag is set before the scene loads because the level manager reads it at start
        // to pick the alternative spawn.
        LevelFixture.Boot();
        CDralaviaGameManager.GetInstance().m_backToHub = withHubSpawn;
        LevelFixture.Hud();
        StandInEngine.Step();
        CDralaviaLevelManager level = null;
        CDralaviaCharacterBehavior fox = null;
        CheckPoint[] points = null;
        LevelFixture.LoadScene(() =>
        {
            level = LevelFixture.LevelManager();
            if (withHubSpawn) level.m_alternativSpawn = LevelFixture.CheckPoint<CheckPoint>("FromWorldMap", new Vector3(30f, 1f, 0f), 9);
            LevelFixture.Ground(new Vector3(20f, -0.5f, 0f), new Vector2(80f, 1f));
            fox = LevelFixture.Player(new Vector3(-10f, 1f, 0f));
            // Created out of index order (1, 2, 0) so the test can check that the level sorts
            // checkpoints by index, not by creation order.
            points = new CheckPoint[]
            {
                LevelFixture.CheckPoint<CDralaviaCheckPoint>("Middle", new Vector3(12f, 1f, 0f), 1),
                LevelFixture.CheckPoint<CDralaviaCheckPoint>("Last", new Vector3(20f, 1f, 0f), 2),
                LevelFixture.CheckPoint<CDralaviaCheckPoint>("First", new Vector3(5f, 1f, 0f), 0),
            };
            LevelFixture.Seasons();
        });
        player = fox;
        checkpoints = points;
        return level;
    }

    [Fact]
    public void TheLevelStartSortsTheCheckpointsAndSpawnsThePlayerAtTheFirst()
    {
        CDralaviaCharacterBehavior player;
        CheckPoint[] checkpoints;
        CDralaviaLevelManager level = LevelWithCheckpoints(out player, out checkpoints);
        StandInEngine.Step();

        // The fox starts at x -10, but the level moves it to the checkpoint with index 0 at x 5.
        Assert.Equal(new Vector3(5f, 1f, 0f), player.transform.position);
        Assert.Equal(0, level.GetCheckPointIdx(checkpoints[2]));
        Assert.Equal(1, level.GetCheckPointIdx(checkpoints[0]));
        Assert.Equal(2, level.GetCheckPointIdx(checkpoints[1]));
        Assert.Same(player, GameManager.Instance.Player);
        Assert.Equal(100, player.HealthFox);
    }

    [Fact]
    public void BackInTheHubThePlayerSpawnsFacingLeftAtTheAlternativeSpawnWithTheCamera()
    {
        CDralaviaCharacterBehavior player;
        CheckPoint[] checkpoints;
        LevelWithCheckpoints(out player, out checkpoints, true);
        // A camera that does not follow the player, so the spawn must place it explicitly.
        var camera = new GameObject("Camera", typeof(CameraController));
        camera.transform.position = new Vector3(0f, 4f, -10f);
        camera.GetComponent<CameraController>().FollowsPlayer = false;
        StandInEngine.Step();

        // Coming back from the hub spawns at the alternative point facing left. The camera gets
        // the spawn's x and keeps its own y and z. The hub flag is then cleared.
        Assert.Equal(new Vector3(30f, 1f, 0f), player.transform.position);
        Assert.Equal(-1f, player.transform.localScale.x);
        Assert.Equal(new Vector3(30f, 4f, -10f), camera.transform.position);
        Assert.False(CDralaviaGameManager.GetInstance().m_backToHub);
    }

    // Checkpoint state

    [Fact]
    public void ARespawnRestoresWhatTheCheckpointCapturedGameManagerValuesFirst()
    {
        LevelFixture.Boot();
        TwoFirePotions();
        Data.LevelInfos[0].HasManaSource = true;
        // Names the current world map point, matching level 1-1 whose info has a mana source.
        CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = "1-1";
        LevelFixture.Hud();
        StandInEngine.Step();
        CDralaviaManasource source = null;
        CDralaviaCharacterBehavior player = null;
        CDralaviaCheckPointShooter checkpoint = null;
        LevelFixture.LoadScene(() =>
        {
            LevelFixture.LevelManager();
            LevelFixture.Ground(new Vector3(0f, -0.5f, 0f), new Vector2(40f, 1f));
            LevelFixture.Build("ManaSource", new Vector3(8f, 1f, 0f), go =>
            {
                go.AddComponent<BoxCollider2D>().isTrigger = true;
                source = go.AddComponent<CDralaviaManasource>();
            });
            player = LevelFixture.Player(new Vector3(0f, 1f, 0f));
            LevelFixture.CheckPoint<CDralaviaCheckPoint>("Start", new Vector3(0f, 1f, 0f), 0);
            checkpoint = LevelFixture.CheckPoint<CDralaviaCheckPointShooter>("Bubble", new Vector3(4f, 1f, 0f), 1);
            // The checkpoint sits on the enemy layer with a collider, so an arrow hit activates
            // it.
            checkpoint.gameObject.layer = LevelFixture.Enemies;
            checkpoint.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
            LevelFixture.Seasons();
        });
        StandInEngine.Step(2);
        CDralaviaGameManager game = CDralaviaGameManager.GetInstance();

        // 50 points before activation are captured. The 20 points, the potion and the mana source
        // gained afterwards are all undone by the respawn.
        game.AddPoints(50);
        StandInEngine.TapKey(KeyCode.K);
        StandInEngine.Step(10);
        Assert.True(checkpoint.Activated);

        StandInEngine.TapKey(KeyCode.O);
        StandInEngine.Step(200);
        Assert.Equal(EPotionType.None, Gui.PotionUI.PlayerPotions[0]);
        game.AddPoints(20);
        StandInEngine.PressKey(KeyCode.RightArrow);
        for (int i = 0; i < 200 && source.gameObject.activeSelf; i++) StandInEngine.Step();
        StandInEngine.ReleaseKey(KeyCode.RightArrow);
        Assert.False(source.gameObject.activeSelf);
        Assert.True(game.IsManaSourceCollected());

        // Lethal hit, then 125 frames for the death and respawn.
        player.TakeDamage(100, new GameObject("Enemy"), DamageType.Normal);
        StandInEngine.Step(125);
        // The respawn puts the fox at the activated checkpoint at x 4, restores 50 points,
        // reactivates the mana source and returns both fire potions.
        Assert.Equal(new Vector3(4f, 1f, 0f), player.transform.position);
        Assert.Equal(50, game.Points);
        Assert.False(game.IsManaSourceCollected());
        Assert.True(source.gameObject.activeSelf);
        Assert.Equal(new[] { EPotionType.Fire, EPotionType.Fire }, Gui.PotionUI.PlayerPotions.Take(2));
        Assert.Empty(StandInEngine.Errors);
    }

    [Fact]
    public void BeforeAnyCheckpointARespawnReturnsToTheLevelStart()
    {
        // Points added in the setup callback, before the level runs, are kept. The 40 added later
        // are dropped along with the mana source, since no checkpoint captured them.
        CDralaviaCharacterBehavior player = LevelFixture.Level(() => CDralaviaGameManager.GetInstance().AddPoints(5));
        CDralaviaGameManager game = CDralaviaGameManager.GetInstance();
        game.AddPoints(40);
        game.CollectManaSource();
        Assert.True(game.IsManaSourceCollected());

        player.TakeDamage(100, new GameObject("Enemy"), DamageType.Normal);
        StandInEngine.Step(125);
        Assert.Equal(5, game.Points);
        Assert.False(game.IsManaSourceCollected());
    }

    [Fact]
    public void AnObjectRegisteringItsStateOnceTheLevelRunsIsReported()
    {
        LevelFixture.Level();
        StandInEngine.Step();
        Assert.Empty(StandInEngine.Errors);

        // A mana source created after the level is running registers for checkpoint state too
        // late, and this is reported as an error naming the object.
        LevelFixture.Build("LateManaSource", Vector3.zero, go => go.AddComponent<CDralaviaManasource>());
        Assert.Contains(StandInEngine.Errors, e => e.Contains("'LateManaSource' tried to register as serializer, but the level is already running!"));
    }
}
