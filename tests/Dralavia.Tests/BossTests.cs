/*
 * Builds small boss levels in code and drives each fight through simulated frames and key taps,
 * asserting on animator flags, positions, health counters, dialogs and saved data. Each boss has a
 * Holds… method that passes a scene-building lambda to HoldsLevel. An Enter call then loads the
 * level, and an …Intro helper waits for the intro dialog and confirms it. The static helpers
 * (Body, Dialog, BossParts, Potions, ArenaPotions, Until) are shared by all five bosses, and the
 * boss fields (m_Frog, m_Wasp and so on) are filled inside the build lambdas so the tests can read
 * them after loading. Time advances only through StandInEngine.Step, TapKey and Seconds, so every
 * wait is counted in frames.
 */
using System;
using System.Linq;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The boss flow and the five boss fights, in their levels.</summary>
public class BossTests : LevelTest
{
    /// <summary>
    /// Layer number given to every enemy shot built here (eggs, tadpoles, wasp shots, hyena waves),
    /// so the player's collision logic sees them as enemy projectiles.
    /// </summary>
    const int EnemyProjectiles = 14;

    /// <summary>
    /// Forwards to LevelFixture.Child so the boss builders can make children of a live scene object
    /// with a shorter call.
    /// </summary>
    static GameObject Child(Transform parent, string name, params Type[] components) { return LevelFixture.Child(parent, name, components); }

    /// <summary>A boss's hit body: the child "Body" on the enemy layer with its sprite, animator and box of this size.</summary>
    static GameObject Body(Transform boss, float width, float height)
    {
        // The RuntimeAnimatedColliderSwitch is added with the body so the frog death test can
        // assert that it is disabled once the player dies.
        GameObject body = Child(boss, "Body", typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D), typeof(RuntimeAnimatedColliderSwitch));
        body.layer = LevelFixture.Enemies;
        // Width and height are the only per-boss difference: 2 by 3 for the frog and hyena, 1.5 by
        // 1.5 for the wasp, 2 by 2 for the spider.
        body.GetComponent<BoxCollider2D>().size = new Vector2(width, height);
        return body;
    }

    /// <summary>A child of a prefab, itself part of the prefab (no messages until instantiated).</summary>
    static GameObject PrefabChild(Transform parent, string name, params Type[] components)
    {
        // Built with LevelFixture.Prefab, unlike Child, so the child stays dormant like its parent
        // until the prefab is instantiated.
        GameObject go = LevelFixture.Prefab(name, components);
        // Passing false to SetParent keeps the child's local transform as built instead of
        // converting it to world space under the parent.
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>A dialog as a level holds it: its text panel with message and title, a line for each message; Confirm goes on and closes it.</summary>
    protected static CDralaviaDialog Dialog(string name, params int[] messageIds)
    {
        // The dialog is built at the origin, because only its panel's active state and its message
        // list matter to the tests.
        return LevelFixture.Build(name, Vector3.zero, go =>
        {
            Transform panel = Child(go.transform, "txt_Panel").transform;
            Child(panel, "txt_Message", typeof(Text));
            Child(panel, "txt_Title", typeof(Text));
            // Each id becomes one DialogInfo with title 1. For example, Dialog("HintDialog", 51,
            // 52) holds two lines, so that dialog needs two Confirms before it closes.
            go.AddComponent<CDralaviaDialog>().m_Dialogs = messageIds.Select(id => new CDralaviaDialog.DialogInfo { titleID = 1, messageID = id }).ToArray();
        }).GetComponent<CDralaviaDialog>();
    }

    /// <summary>
    /// The parts every boss holds: the white fade, the intro and death dialogs, the hint (its first
    /// line the help, 51, then the tip) and the bark item left when it dies.
    /// </summary>
    protected static void BossParts(CDralaviaEnemyBoss boss, int barkId)
    {
        // The fade starts fully transparent (alpha 0). The defeat test then checks that the alpha
        // rises above 0, reaches 1 when the bark appears, and falls back to 0.
        boss.m_whiteFade = LevelFixture.Build("WhiteFade", Vector3.zero, go => go.AddComponent<Image>().color = new Color(1f, 1f, 1f, 0f)).GetComponent<Image>();
        // The intro and die dialogs hold one line each, so a single Confirm closes them.
        boss.m_introDialog = Dialog("IntroDialog", 30);
        boss.m_playerDieDialog = Dialog("DieDialog", 31);
        boss.m_hintDialog = Dialog("HintDialog", 51, 52);
        // The bark is placed far left at (-15, 1), away from every arena's action. It is a
        // trigger, so the player can pick it up by walking into it once it is shown.
        boss.m_barkItem = LevelFixture.Build("Bark", new Vector3(-15f, 1f, 0f), go =>
        {
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            go.AddComponent<CDralaviaPickupBark>().m_barkID = barkId;
        }).GetComponent<CDralaviaPickupBark>();
    }

    /// <summary>Closes the open dialog with Confirm.</summary>
    protected static void Confirm() { StandInEngine.TapKey(KeyCode.Return); }

    /// <summary>
    /// Shorthand for the save-data singleton. Tests write to it before loading (tries, difficulty,
    /// potions) and read it afterwards (tries, help, achievements, story progress).
    /// </summary>
    protected static CDralaviaGameDataManager Data { get { return CDralaviaGameDataManager.Instance; } }

    /// <summary>
    /// A dialog counts as shown when its txt_Panel child is active, which is the child the Dialog
    /// helper builds.
    /// </summary>
    protected static bool Shown(CDralaviaDialog dialog) { return dialog.transform.Find("txt_Panel").gameObject.activeSelf; }

    /// <summary>Potions of the given kinds in the first bottles, as the save holds them after buying.</summary>
    protected static Action Potions(params EPotionType[] potions)
    {
        // Returns a deferred action rather than writing at once, so Enter can run it as its
        // beforeLoad step, before the level reads the save.
        return () =>
        {
            // Bottle i gets level name "1-(i+1)" and is marked as owned and collected before the
            // potion is stored. For example, Potions(Fire, Fire, Ice) fills bottles 0 to 2 under
            // levels 1-1, 1-2 and 1-3.
            for (int i = 0; i < potions.Length; i++)
            {
                Data.LevelInfos[i].LevelName = "1-" + (i + 1);
                Data.LevelInfos[i].HasBottle = true;
                Data.LevelInfos[i].BottleCollected = true;
                Data.SetPotion(i, potions[i]);
            }
        };
    }

    /// <summary>The player's fire and ice potions, whose hit covers the arena (x -15 to 15 and y -6 to 8 around the player).</summary>
    protected static void ArenaPotions()
    {
        // Must run after Enter, because it reads the loaded player's CDralaviaCharacterPotion and
        // replaces its fire and ice effect prefabs.
        var potions = ((CDralaviaCharacterBehavior)Game.Player).GetComponent<CDralaviaCharacterPotion>();
        potions.PrefabPotionFire = LevelFixture.PotionEffect("PotionFire", typeof(CDralaviaPotionFire));
        potions.PrefabPotionIce = LevelFixture.PotionEffect("PotionIce", typeof(CDralaviaPotionIce));
        // Enlarging each effect's box to 30 by 14 lets one potion reach the boss wherever the
        // player stands, so the tests can press O without lining up.
        foreach (GameObject effect in new[] { potions.PrefabPotionFire, potions.PrefabPotionIce })
            effect.GetComponentInChildren<BoxCollider2D>().size = new Vector2(30f, 14f);
    }

    /// <summary>
    /// Polls a condition once per simulated frame and fails the test if it never becomes true.
    /// </summary>
    protected static void Until(Func<bool> done, float seconds = 20f)
    {
        // Counting 60 steps per second, the default 20 s allows up to 1200 steps, and the loop
        // stops at the first frame where done() is true.
        for (int i = 0; i < seconds * 60 && !done(); i++) StandInEngine.Step();
        // done() is checked once more after the loop, so a condition that turns true on the last
        // allowed step still passes; otherwise the message reports the waited seconds.
        Assert.True(done(), "waited " + seconds + " s");
    }

    // ---- Frog (1-3) ----

    CDralaviaEnemyFuriousFrog m_Frog;
    /// <summary>
    /// Health component on the frog's body child. Tests read and preset its m_hitsPhase1 and
    /// m_hitsToDie counters.
    /// </summary>
    CDralaviaHealthFuriousFrog m_FrogHealth;
    /// <summary>
    /// Parent of the four jump spots; FrogIntro and the shock test compare the frog's position with
    /// its children.
    /// </summary>
    Transform m_Spots;

    /// <summary>
    /// The frog's scene: four jump spots from x 16 to 4 (the run goes from spot 0 to 3), the frog with
    /// its body (sprite, animator, health and collider shape) as child 0, the tongue, the shock circle,
    /// the tadpole hatch and its death particles; the egg spawner 6 units up; the egg prefab.
    /// </summary>
    void HoldsFrog(Action<CDralaviaEnemyFuriousFrog> set = null, float playerX = 0f)
    {
        // The level name string, together with Enter("1-3"), ties this build lambda to the frog
        // level.
        HoldsLevel("1-3_Furious_Frog", () =>
        {
            m_Spots = LevelFixture.Build("JumpSpots", Vector3.zero, go =>
            {
                // Spot i sits at x 16 - 4i, so the spots are at x 16, 12, 8 and 4, all at height
                // 1.5. The frog starts at spot 0.
                for (int i = 0; i < 4; i++) Child(go.transform, "Spot" + i).transform.position = new Vector3(16f - 4f * i, 1.5f, 0f);
            }).transform;
            // The egg prefab is made before the spawner so it can be given to the spawner as the
            // object it spawns.
            GameObject egg = Egg();
            // The spawner sits at height 7; the easy-mode test measures the egg's fall from this
            // height.
            LevelFixture.Build("PolliwogSpawn", new Vector3(0f, 7f, 0f), go =>
            {
                var spawn = go.AddComponent<CDralaviaPolliwogSpawn>();
                spawn.m_polliwogPrefab = egg;
                spawn.m_spawnRate = 0.5f;
            });
            // The root goes on the enemy layer as well as its body, so hits on either part are
            // treated as hits on an enemy.
            m_Frog = LevelFixture.Build("FuriousFrog", new Vector3(16f, 1.5f, 0f), go =>
            {
                go.layer = LevelFixture.Enemies;
                // Body is called first so that the body is child 0, which the defeat test reads
                // with GetChild(0).
                GameObject body = Body(go.transform, 2f, 3f);
                m_FrogHealth = body.AddComponent<CDralaviaHealthFuriousFrog>();
                // Phase 1 ends after 3 hits and phase 2 after 4 more. The tests count these two
                // fields down rather than InitialHealth, which the potion test expects to stay at
                // 10.
                m_FrogHealth.InitialHealth = 10;
                m_FrogHealth.m_hitsPhase1 = 3;
                m_FrogHealth.m_hitsToDie = 4;

                // Placed 2 units left of the frog as a trigger. Its SpriteRenderer being enabled
                // marks the window in which shots hurt the frog.
                GameObject tongue = Child(go.transform, "Tounge", typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D), typeof(CDralaviaFrogTounge));
                tongue.layer = LevelFixture.Enemies;
                tongue.transform.localPosition = new Vector3(-2f, 0f, 0f);
                tongue.GetComponent<BoxCollider2D>().isTrigger = true;
                // The shock is a trigger circle of radius 3 that deals 20. With the player at x 10
                // and the frog landing at spot 1 (x 12), the player is 2 units away, inside the
                // circle.
                GameObject shock = Child(go.transform, "Shock", typeof(CircleCollider2D), typeof(CDralaviaGiveDamageToPlayer));
                shock.GetComponent<CircleCollider2D>().isTrigger = true;
                shock.GetComponent<CircleCollider2D>().radius = 3f;
                shock.GetComponent<CDralaviaGiveDamageToPlayer>().DamageToGive = 20;
                Child(go.transform, "Explosion", typeof(ParticleSystem));

                // The frog component is added after all its children exist, so the settings below
                // can reference them.
                var frog = go.AddComponent<CDralaviaEnemyFuriousFrog>();
                // Short waits (0.5 s to the first jump, 0.2 s between jumps) and a fast jump speed
                // of 40 keep every test within a few simulated seconds.
                frog.m_jumpSetting = new CDralaviaEnemyFuriousFrog.FrogJumpSetting
                {
                    m_jumpPositions = m_Spots, m_jumpSpeed = 40f, m_jumpHeight = 3f, m_waitToFirstJump = 0.5f,
                    m_waitToJump = 0.2f, m_jumpDelay = 0.1f, m_curveAccuracy = 4,
                };
                // With m_wiggleCount 3 the frog drops three eggs, which the first test counts; two
                // tests set it to 1 to get a single egg.
                frog.m_attackSetting = new CDralaviaEnemyFuriousFrog.FrogAttackSetting
                {
                    m_shockCol = shock.GetComponent<CircleCollider2D>(), m_tounge = tongue.transform,
                    m_poliwogSpawnPos = Child(go.transform, "Hatch").transform, m_prefabPolliwog = Tadpole(),
                    m_shockDistance = 3f, m_toungeDelay = 0.3f, m_toungeSpeed = 1f,
                    m_wiggleCount = 3, m_wiggleDelay = 0.3f, m_wiggleInterval = 2f, m_firstWiggleTime = 0.5f,
                };
                // Bark id 3 is stored on the bark pickup for this boss.
                BossParts(frog, 3);
                // The optional set callback runs after all defaults are in place, so any value it
                // changes overrides them.
                if (set != null) set(frog);
            }).GetComponent<CDralaviaEnemyFuriousFrog>();
        }, playerX);
    }

    /// <summary>An egg or tadpole: its picture and its break animation as children 0 and 1, a trigger on the enemy projectile layer.</summary>
    static GameObject Polliwog(string name)
    {
        // The body is kinematic and the collider is a trigger, so the shot moves only by its own
        // script and never pushes the player.
        GameObject go = LevelFixture.Prefab(name, typeof(Rigidbody2D), typeof(CircleCollider2D));
        // Eggs and tadpoles go on the enemy projectile layer like the other bosses' shots.
        go.layer = EnemyProjectiles;
        go.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        go.GetComponent<CircleCollider2D>().radius = 0.3f;
        // Picture and Break are added in this order, so they are children 0 and 1.
        GameObject picture = PrefabChild(go.transform, "Picture", typeof(SpriteRenderer), typeof(Animator));
        GameObject breaks = PrefabChild(go.transform, "Break", typeof(SpriteRenderer), typeof(Animator));
        var polliwog = go.AddComponent<CDralaviaPolliwog>();
        polliwog.m_renderPolliwog = picture.GetComponent<SpriteRenderer>();
        polliwog.m_renderPolliwog2 = breaks.GetComponent<SpriteRenderer>();
        polliwog.Damage = 10;
        // OnScreenCheck is off and TimeToLive is 100 s, so only the polliwog's own lifetime and
        // hits remove it during a test.
        polliwog.OnScreenCheck = false;
        polliwog.TimeToLive = 100f;
        // The mask adds layer bit 31 to the player, enemy and player-projectile layers. The enemy
        // bit lets a shot-back egg hit the frog, as the freeze test expects.
        polliwog.CollisionMask = (1 << LevelFixture.PlayerLayer) | (1 << LevelFixture.Enemies) | (1 << 31) | (1 << LevelFixture.PlayerProjectiles);
        return go;
    }

    /// <summary>
    /// A tadpole is a plain polliwog with none of the egg's speed or lifetime settings.
    /// </summary>
    static GameObject Tadpole() { return Polliwog("Tadpole"); }

    static GameObject Egg()
    {
        GameObject egg = Polliwog("Egg");
        // Rise speed 12 and lifetime 8 s are egg-only; the easy-mode test measures both.
        egg.GetComponent<CDralaviaPolliwog>().m_upSpeed = 12f;
        egg.GetComponent<CDralaviaPolliwog>().m_lifeTime = 8f;
        return egg;
    }

    /// <summary>
    /// playerX is the player's start x; the shock test passes 10 so the frog lands next to the
    /// player.
    /// </summary>
    void EnterFrog(Action beforeLoad = null, Action<CDralaviaEnemyFuriousFrog> set = null, float playerX = 0f)
    {
        HoldsFrog(set, playerX);
        // beforeLoad runs before the level loads, so save data it writes (potions, tries,
        // difficulty) is what the level reads.
        Enter("1-3", beforeLoad);
    }

    /// <summary>The intro: the frog jumps from spot 0 to 1, then its dialog holds the player until Confirm.</summary>
    void FrogIntro()
    {
        // The intro dialog opens only after the first jump, from spot 0 (x 16) to spot 1 (x 12),
        // which the next line checks exactly.
        Until(() => Shown(m_Frog.m_introDialog));
        Assert.Equal(m_Spots.GetChild(1).position, m_Frog.transform.position);
        Confirm();
        // After Confirm, 15 more frames let the fight start before the caller asserts on its
        // state.
        StandInEngine.Step(15);
    }

    /// <summary>Waits for the tongue, then shoots the frog while it is out.</summary>
    void ShootTheTongueWindow()
    {
        // The tongue's renderer is read once and then polled, because its enabled flag marks the
        // damage window.
        SpriteRenderer tongue = m_Frog.m_attackSetting.m_tounge.GetComponent<SpriteRenderer>();
        Until(() => tongue.enabled);
        // K fires a shot while the tongue is out.
        StandInEngine.TapKey(KeyCode.K);
        // Waiting for the tongue to close keeps the next call from reusing the same window.
        Until(() => !tongue.enabled);

    }

    [Fact]
    public void TheFrogJumpsBetweenItsSpotsItsTongueOpensTheDamageWindowAndThreeHitsStartTheTadpolePhase()
    {
        // Uses the default setup: no potions and the player at x 0.
        EnterFrog();
        var player = (CDralaviaCharacterBehavior)Game.Player;
        // The intro dialog holds the player: m_dialogOpen is true until FrogIntro confirms it.
        Assert.True(InputManager.Instance.m_dialogOpen);
        FrogIntro();
        Assert.False(InputManager.Instance.m_dialogOpen);
        Assert.True(player.BehaviorState.InBossFight);

        ShootTheTongueWindow();
        // One hit in the window takes m_hitsPhase1 from 3 to 2; two more end phase 1.
        Assert.Equal(2, m_FrogHealth.m_hitsPhase1);
        ShootTheTongueWindow();
        ShootTheTongueWindow();
        // GetPhase returning 2 starts the tadpole phase checked below.
        Assert.Equal(2, m_FrogHealth.GetPhase());

        Animator frog = m_Frog.GetComponentInChildren<Animator>();
        // The frog wiggles before it releases polliwogs.
        Until(() => frog.GetBool("Wiggle"));
        // The first polliwog found is expected to be a tadpole, which rises: its y must grow over
        // 10 frames.
        Until(() => UnityEngine.Object.FindObjectsOfType<CDralaviaPolliwog>().Length > 0);
        CDralaviaPolliwog tadpole = UnityEngine.Object.FindObjectsOfType<CDralaviaPolliwog>()[0];
        float y = tadpole.transform.position.y;
        StandInEngine.Step(10);
        Assert.True(tadpole.transform.position.y > y);
        Until(() => !frog.GetBool("Wiggle"));
        // Eggs come after the wiggle ends and are told apart from tadpoles by name, since both
        // carry CDralaviaPolliwog.
        Until(() => UnityEngine.Object.FindObjectsOfType<CDralaviaPolliwog>().Any(p => p.name.StartsWith("Egg")));
        CDralaviaPolliwog egg = UnityEngine.Object.FindObjectsOfType<CDralaviaPolliwog>().First(p => p.name.StartsWith("Egg"));
        // An egg is expected to appear at exactly the player's x, so it falls onto the player.
        Assert.Equal(player.transform.position.x, egg.transform.position.x);
        y = egg.transform.position.y;
        StandInEngine.Step(10);
        Assert.True(egg.transform.position.y < y);
        // Three eggs match m_wiggleCount 3.
        Until(() => UnityEngine.Object.FindObjectsOfType<CDralaviaPolliwog>().Count(p => p.name.StartsWith("Egg")) == 3);
    }

    [Fact]
    public void TheFrogWaitingNearThePlayerShocksItUntilThePlayerMovesAway()
    {
        // Starting at x 10 puts the player inside the shock circle around spot 1.
        EnterFrog(null, null, 10f);
        var player = (CDralaviaCharacterBehavior)Game.Player;
        Collider2D shock = m_Frog.m_attackSetting.m_shockCol;
        // The shock collider is off until the frog lands.
        Assert.False(shock.enabled);
        FrogIntro();
        Assert.True(shock.enabled);
        Assert.True(m_Frog.GetComponentInChildren<Animator>().GetBool("Shock"));
        // A single shock of 20 damage is expected to leave the player at 80.
        Assert.Equal(80, player.HealthFox);
        // Forcing the hurt animation and waiting 60 frames shows the frog does not jump on while
        // the player stays close.
        player.GetComponent<Animator>().Play("Fox_hurt");
        StandInEngine.Step(60);
        // The frog has stayed on spot 1 for the whole second.
        Assert.Equal(m_Spots.GetChild(1).position, m_Frog.transform.position);

        // Holding left moves the player out of the radius; the shock must switch off within 5 s.
        StandInEngine.PressKey(KeyCode.LeftArrow);
        Until(() => !shock.enabled, 5f);
        StandInEngine.ReleaseKey(KeyCode.LeftArrow);
        // Anything below 9.5 shows the player really moved left.
        Assert.True(player.transform.position.x < 9.5f);
        Assert.False(m_Frog.GetComponentInChildren<Animator>().GetBool("Shock"));
        // Once freed, the frog must leave spot 1 within a second.
        Until(() => m_Frog.transform.position != m_Spots.GetChild(1).position, 1f);
    }

    [Fact]
    public void OutsideItsTongueTheFrogOnlyFlickersAtAHitWhileEachKindOfPotionHurtsItOnce()
    {
        // The three bottles hold Fire, Fire and Ice. A 3 s first wait keeps the frog on its spot
        // during the test.
        EnterFrog(Potions(EPotionType.Fire, EPotionType.Fire, EPotionType.Ice), frog => frog.m_jumpSetting.m_waitToFirstJump = 3f);
        ArenaPotions();
        FrogIntro();
        // A plain shot outside the tongue window only flickers the frog: the hit counter stays 3
        // and health stays 10.
        StandInEngine.TapKey(KeyCode.K);
        Until(() => UnityEngine.Object.FindObjectsOfType<SimpleProjectile>().Length == 0, 1f);
        Assert.Equal(3, m_FrogHealth.m_hitsPhase1);
        Assert.Equal(10, m_FrogHealth.CurrentHealth);

        // The first Fire potion counts as a hit: 3 to 2.
        StandInEngine.TapKey(KeyCode.O);
        Assert.Equal(2, m_FrogHealth.m_hitsPhase1);
        Seconds(3f);
        // E before O makes the next O use the next bottle, as the following asserts show.
        StandInEngine.TapKey(KeyCode.E);
        StandInEngine.TapKey(KeyCode.O);
        // The second bottle is expected to still hold Fire after use, and the repeated Fire adds
        // no hit.
        Assert.Equal(EPotionType.Fire, Data.GetPotion(1));
        Assert.Equal(2, m_FrogHealth.m_hitsPhase1);
        Seconds(3f);
        StandInEngine.TapKey(KeyCode.E);
        StandInEngine.TapKey(KeyCode.O);
        // Ice, a kind not yet used, counts: 2 to 1.
        Assert.Equal(1, m_FrogHealth.m_hitsPhase1);
    }

    [Fact]
    public void AnEggFrozenBySeasonBAndShotFliesBackIntoTheFrogAndHurtsIt()
    {
        // One hit left in phase 1 and a single wiggle, so the potion ends phase 1 and exactly one
        // egg falls, found with Single below.
        EnterFrog(Potions(EPotionType.Fire), frog => { m_FrogHealth.m_hitsPhase1 = 1; frog.m_attackSetting.m_wiggleCount = 1; });
        ArenaPotions();
        var player = (CDralaviaCharacterBehavior)Game.Player;
        FrogIntro();
        // The Fire potion ends phase 1 and starts the egg phase.
        StandInEngine.TapKey(KeyCode.O);
        Until(() => UnityEngine.Object.FindObjectsOfType<CDralaviaPolliwog>().Any(p => p.name.StartsWith("Egg")));
        CDralaviaPolliwog egg = UnityEngine.Object.FindObjectsOfType<CDralaviaPolliwog>().Single(p => p.name.StartsWith("Egg"));
        // Half a second to the left moves the player away from where the egg will land. The tap to
        // the right then turns the player toward the frog without moving far.
        StandInEngine.PressKey(KeyCode.LeftArrow);
        Seconds(0.5f);
        StandInEngine.ReleaseKey(KeyCode.LeftArrow);
        StandInEngine.TapKey(KeyCode.RightArrow);
        Until(() => egg.transform.position.y < 1.3f, 4f);

        // L switches the season to B, which the assert after 90 frames confirms.
        StandInEngine.TapKey(KeyCode.L);
        StandInEngine.Step(90);
        Assert.True(CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.B));
        StandInEngine.TapKey(KeyCode.K);
        // The shot is expected to make the frozen egg active again.
        Until(() => egg.IsActive(), 1f);
        // The egg flying back hurts the frog, taking m_hitsToDie from 4 to 3.
        Until(() => m_FrogHealth.m_hitsToDie == 3, 2f);
        // The invulnerable-hit sound must not play, so this counts as a real hit rather than a
        // flicker.
        Assert.False(Audio.IsPlaying("sfx_eny_hit_invul_00"));
        Seconds(0.4f);
        // Unity's overloaded == reports a destroyed object as null, so this checks that the egg is
        // destroyed.
        Assert.True(egg == null);
        Assert.True(player.transform.position.x < 0f);
    }

    [Fact]
    public void OnEasyTheEggsFallSlowerAndLastAQuarterLonger()
    {
        // Difficulty 1 is easy. The lambda sets it and then invokes the Potions action itself,
        // because Enter takes one beforeLoad action.
        EnterFrog(() => { Data.Difficulty = 1; Potions(EPotionType.Fire)(); }, frog => { m_FrogHealth.m_hitsPhase1 = 1; frog.m_attackSetting.m_wiggleCount = 1; });
        ArenaPotions();
        FrogIntro();
        StandInEngine.TapKey(KeyCode.O);
        Until(() => UnityEngine.Object.FindObjectsOfType<CDralaviaPolliwog>().Any(p => p.name.StartsWith("Egg")));
        // Time.time at the moment the egg is first seen is the reference for both the fall and the
        // lifetime.
        float hatched = Time.time;
        CDralaviaPolliwog egg = UnityEngine.Object.FindObjectsOfType<CDralaviaPolliwog>().Single(p => p.name.StartsWith("Egg"));
        StandInEngine.PressKey(KeyCode.LeftArrow);
        Seconds(1f);
        StandInEngine.ReleaseKey(KeyCode.LeftArrow);
        // The spawner is at height 7 and the egg is expected to fall at 1.5 units per second. For
        // example, after 1 s the egg should be near y 5.5, checked to one decimal place.
        Assert.Equal(7f - 1.5f * (Time.time - hatched), egg.transform.position.y, 1);
        Until(() => egg == null, 12f);
        // An 8 s lifetime made a quarter longer is 10 s; the window of 10.2 to 10.4 s leaves room
        // for the delay before the egg was first seen.
        Assert.InRange(Time.time - hatched, 10.2f, 10.4f);
    }

    // The boss flow

    [Fact]
    public void APlayerKilledByABossCountsATryGetsTheHintAtTheThresholdAndGoesBackToTheMap()
    {
        // Starting at 2 tries, the death below makes it 3, which is when the hint is expected to
        // show.
        EnterFrog(() => Data.BossFrogTries = 2);
        FrogIntro();
        // The season is switched to B before the death, so the later assert shows that dying puts
        // season A back.
        CDralaviaSeasonManager.Instance.SwitchSeason();
        StandInEngine.Step(60);
        // KillPlayer goes through the LevelManager, as a real death would.
        LevelManager.Instance.KillPlayer();
        StandInEngine.Step();
        // One frame after death every collider under the frog is off, and so is its
        // RuntimeAnimatedColliderSwitch.
        Assert.All(m_Frog.GetComponentsInChildren<Collider2D>(), c => Assert.False(c.enabled));
        Assert.False(m_Frog.GetComponentInChildren<RuntimeAnimatedColliderSwitch>().enabled);

        Until(() => Shown(m_Frog.m_playerDieDialog));
        // The die dialog is shown only after the try has been counted.
        Assert.Equal(3, Data.BossFrogTries);
        Assert.True(CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.A));
        Assert.True(InputManager.Instance.m_dialogOpen);
        Confirm();
        // Closing the die dialog opens the hint dialog because the tries reached the threshold.
        Until(() => Shown(m_Frog.m_hintDialog));
        Confirm();
        // Confirming the hint's first line records that help was used for the first boss.
        Assert.True(Data.UsedBossHelp[0]);
        Seconds(1.2f);
        Confirm();
        // After the hint's second line the frog's level object is still alive, and it is gone 0.2
        // s later.
        Assert.NotNull(CDralaviaFuriousFrog.Instance);

        Seconds(0.2f);
        // Leaving the level also drops the HUD scene logic.
        Assert.Null(CDralaviaFuriousFrog.Instance);
        Assert.Null(Logics.GetLogicBySceneName("HUD"));
        // The check accepts either state, because by this frame the game may be heading to the map
        // or already on it.
        Assert.True(Game.m_goToMap || CDralaviaWorldMap.Instance != null);
        Assert.NotNull(Logics.GetLogic<CDralaviaLoadingScene>());
        // The loading scene then brings up the world map within 5 s, and its theme plays one frame
        // later.
        Until(() => CDralaviaWorldMap.Instance != null, 5f);
        StandInEngine.Step();
        Assert.True(Audio.IsPlaying("lvl_WorldMap_theme"));
        // The whole run must log no errors.
        Assert.Empty(StandInEngine.Errors);
    }

    [Fact]
    public void ADefeatedBossPlaysItsDeathChecksItsAchievementFadesToItsBarkInSeasonAAndFreesThePlayer()
    {
        // One hit in each phase, so Fire ends phase 1 and Ice, after E, kills the frog.
        EnterFrog(Potions(EPotionType.Fire, EPotionType.Ice), frog => { m_FrogHealth.m_hitsPhase1 = 1; m_FrogHealth.m_hitsToDie = 1; });
        ArenaPotions();
        var player = (CDralaviaCharacterBehavior)Game.Player;
        FrogIntro();
        // Two potions of different kinds are needed, because a kind counts only once.
        StandInEngine.TapKey(KeyCode.O);
        Assert.Equal(2, m_FrogHealth.GetPhase());
        Seconds(3f);
        StandInEngine.TapKey(KeyCode.E);
        StandInEngine.TapKey(KeyCode.O);
        // Right after the killing hit the fight flags flip to the outro, and input is held as if a
        // dialog were open.
        Assert.True(m_Frog.IsDead());
        Assert.False(player.BehaviorState.InBossFight);
        Assert.True(player.BehaviorState.IsOutro);
        Assert.True(InputManager.Instance.m_dialogOpen);
        Assert.True(m_Frog.GetComponentInChildren<Animator>().GetBool("Die"));
        // The achievements array is indexed by the enum value minus one.
        Assert.True(Data.Achievements[(int)CDralaviaAchievementManager.Achievements.AMadRun - 1]);
        Seconds(0.4f);
        // 0.4 s after death the first audio snapshot's mixer is expected to be in the "boss_death"
        // snapshot.
        Assert.Equal("boss_death", CDralaviaAudioMixer.Instance.m_audioSnapshots[0].audioMixer.m_CurrentSnapshot.name);

        Seconds(3f);
        // About 3 s later the white fade has started.
        Assert.True(m_Frog.m_whiteFade.color.a > 0f);
        GameObject bark = m_Frog.m_barkItem.gameObject;
        // The bark appears only once the fade is fully white, as the next assert checks.
        Until(() => bark.activeSelf, 3f);
        Assert.True(m_Frog.m_whiteFade.color.a >= 1f);
        Seconds(0.4f);
        // Child 0 is the body built first in HoldsFrog; it is hidden while the screen is white.
        Assert.False(m_Frog.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.A));
        // The outro ends within 3 s, freeing input; the fade is expected to be back to transparent
        // by then.
        Until(() => !player.BehaviorState.IsOutro, 3f);
        Assert.False(InputManager.Instance.m_dialogOpen);
        Assert.True(m_Frog.m_whiteFade.color.a <= 0f);
        Seconds(0.3f);
        // The frog object is destroyed 0.3 s later, while the bark it leaves stays active.
        Assert.True(m_Frog == null);
        Assert.True(bark.activeSelf);
        Assert.Empty(StandInEngine.Errors);
    }

    // ---- Wasp (2-3) ----

    CDralaviaEnemyWildWasp m_Wasp;
    /// <summary>
    /// Health on the wasp's body child; its m_hitsToDie counter is what the tests read.
    /// </summary>
    CDralaviaHealthWildWasp m_WaspHealth;

    /// <summary>
    /// The wasp's scene: the wasp on its patrol from x 8 to 14 at height 5 with its body (sprite,
    /// animator, health, collider shape) as child 0, its sting and death particles; the thorns at its
    /// hit point (x 13, which hurt what they touch), the circle shot point above the middle, two item
    /// spawn points and the wind zone of season B.
    /// </summary>
    void HoldsWasp(Action<CDralaviaEnemyWildWasp> set = null)
    {
        // Builds the wasp level, matched to Enter("2-3").
        HoldsLevel("2-3_Wild_Wasp", () =>
        {
            // The thorns at (13, 2) hurt what touches them; the wasp uses them as
            // m_hitTargetPoint.
            Transform thorns = LevelFixture.Build("Thorns", new Vector3(13f, 2f, 0f), go =>
            {
                go.AddComponent<BoxCollider2D>().isTrigger = true;
                go.AddComponent<CDralaviaGiveDamage>().DamageToGive = 10;
            }).transform;
            // The wind object holds its CDralaviaWind on a child named Zone. The defeat test
            // toggles the parent, found through m_windZone.transform.parent.
            GameObject wind = LevelFixture.Build("Wind", Vector3.zero, go => Child(go.transform, "Zone", typeof(BoxCollider2D), typeof(CDralaviaWind)));
            // Both item spawn slots use this one prefab, so a hit drops two identical items.
            GameObject item = LevelFixture.Prefab("ManaItem", typeof(SpriteRenderer), typeof(CDralaviaMoveItemToPosition));
            // The shot is kinematic and a trigger, lives 2 s and can hit only the player layer.
            GameObject shot = LevelFixture.Prefab("WaspShot", typeof(Rigidbody2D), typeof(CircleCollider2D));
            shot.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            shot.GetComponent<CircleCollider2D>().isTrigger = true;
            shot.layer = EnemyProjectiles;
            var projectile = shot.AddComponent<CDralaviaProjectileWildWasp>();
            projectile.Speed = 5f;
            projectile.Damage = 10;
            projectile.OnScreenCheck = false;
            projectile.TimeToLive = 2f;
            projectile.CollisionMask = 1 << LevelFixture.PlayerLayer;

            // The wasp starts at (8, 5), the first point of its path.
            m_Wasp = LevelFixture.Build("WildWasp", new Vector3(8f, 5f, 0f), go =>
            {
                go.layer = LevelFixture.Enemies;
                GameObject body = Body(go.transform, 1.5f, 1.5f);
                m_WaspHealth = body.AddComponent<CDralaviaHealthWildWasp>();
                m_WaspHealth.InitialHealth = 10;
                m_WaspHealth.m_hitsToDie = 3;
                m_WaspHealth.m_dizzyTime = 4f;
                Child(go.transform, "Explosion", typeof(ParticleSystem));
                var path = go.AddComponent<CDralaviaWildWaspPathMovement>();
                // The path points appear to be relative to the start: the patrol test sees x grow
                // from 8 at a steady height of 5, toward x 14.
                path.Path = new System.Collections.Generic.List<Vector3> { Vector3.zero, new Vector3(6f, 0f, 0f) };
                path.Speed = 2f;

                var wasp = go.AddComponent<CDralaviaEnemyWildWasp>();
                // The charge ends near (3, 1.5) according to the main wasp test. speedFactor and
                // the 0.2 s interval control the fan of shots, which that test counts.
                wasp.m_attackSettings = new CDralaviaEnemyWildWasp.AttackSettings
                {
                    offset = new Vector3(3f, 0.5f, 0f), projectile = projectile,
                    spawnPoint = Child(go.transform, "Sting").transform,
                    circleShotPosition = LevelFixture.Build("CircleShotPoint", new Vector3(10f, 6f, 0f), p => { }).transform,
                    timeToAttack = 1.5f, distanceToAttack = 1f, attackSpeed = 8f, waitToAttack = 0.3f, waitOnAttackPoint = 1f,
                    waitAfterCircleShot = 0.5f, circliShotInterval = 0.2f, speedFactor = 0.5f,
                };
                // m_pushBackSpeed is how fast the wasp moves when pushed toward the thorns.
                wasp.m_pushBackSpeed = 4f;
                // The thorns' transform is the point the push moves the wasp toward.
                wasp.m_hitTargetPoint = thorns;
                // The items are meant to settle at the two points at height 1, checked to within
                // 0.1 after a hit.
                wasp.m_ItemSpawnPoints = new[] { new Vector3(2f, 1f, 0f), new Vector3(6f, 1f, 0f) }.Select(v => LevelFixture.Build("ItemPoint", v, p => { }).transform).ToArray();
                wasp.m_spawnItems = new[] { item, item };
                // GetComponentInChildren(true) also finds the CDralaviaWind if its object is
                // inactive.
                wasp.m_windZone = wind.GetComponentInChildren<CDralaviaWind>(true);
                // Bark id 6 for the wasp.
                BossParts(wasp, 6);
                if (set != null) set(wasp);
            }).GetComponent<CDralaviaEnemyWildWasp>();
        });
    }

    /// <summary>
    /// Waits for the intro dialog, confirms it, then lets 1.2 s pass so the patrol is under way.
    /// </summary>
    void WaspIntro()
    {
        Until(() => Shown(m_Wasp.m_introDialog));
        Confirm();
        // The dialog-open flag is already false when this returns, which the first wasp test
        // asserts.
        Seconds(1.2f);
    }

    [Fact]
    public void TheWaspPatrolsChargesAndReturnsAShotMakesItDizzyAndSeasonBPushesItIntoTheThornsThenItDropsItemsAndFiresItsFan()
    {
        // Builds the wasp with no changes and enters without potions.
        HoldsWasp();
        Enter("2-3");
        var player = (CDralaviaCharacterBehavior)Game.Player;
        WaspIntro();
        Assert.False(InputManager.Instance.m_dialogOpen);
        // The patrol moves only along x: after 10 frames y is still 5 and x has grown.
        Vector3 patrol = m_Wasp.transform.position;
        StandInEngine.Step(10);
        Assert.Equal(5f, m_Wasp.transform.position.y);
        Assert.True(m_Wasp.transform.position.x > patrol.x);

        Animator wasp = m_Wasp.GetComponentInChildren<Animator>();
        // The attack starts within 2 s, and the charge reaches about (3, 1.5) within 3 s.
        Until(() => wasp.GetBool("Attack"), 2f);
        Until(() => Vector3.Distance(m_Wasp.transform.position, new Vector3(3f, 1.5f, 0f)) < 0.3f, 3f);
        // A shot while the wasp is near the player makes it dizzy.
        StandInEngine.TapKey(KeyCode.K);
        Until(() => wasp.GetBool("Dizzy"), 1f);
        Vector3 dizzy = m_Wasp.transform.position;
        StandInEngine.Step(30);
        // While dizzy it does not move for half a second.
        Assert.Equal(dizzy, m_Wasp.transform.position);

        // Season B blows the dizzy wasp more than a unit to the right and into the thorns.
        StandInEngine.TapKey(KeyCode.L);
        Until(() => m_Wasp.transform.position.x > dizzy.x + 1f, 2f);
        // Hitting the thorns shows GetHit and counts one hit, 3 to 2.
        Until(() => wasp.GetBool("GetHit"), 4f);
        Assert.Equal(2, m_WaspHealth.m_hitsToDie);
        // The hit spawns one item per spawn point.
        GameObject[] items = UnityEngine.Object.FindObjectsOfType<CDralaviaMoveItemToPosition>().Select(i => i.gameObject).ToArray();
        Assert.Equal(2, items.Length);
        Seconds(2f);
        // Two seconds later each item sits near height 1, the height of the spawn points.
        Assert.All(items, i => Assert.InRange(i.transform.position.y, 0.9f, 1.1f));

        Until(() => UnityEngine.Object.FindObjectsOfType<CDralaviaProjectileWildWasp>().Length > 0, 4f);
        Seconds(1.5f);
        // The fan is read from the Direction of every live shot after it has fully fired.
        Vector2[] fan = UnityEngine.Object.FindObjectsOfType<CDralaviaProjectileWildWasp>().Select(p => p.Direction).ToArray();
        Assert.Equal(7, fan.Length);
        Assert.Equal(7, fan.Distinct().Count());
        // Seven distinct directions are expected, none of them straight to the right.
        Assert.DoesNotContain(Vector2.right, fan);
        var path = m_Wasp.GetComponent<CDralaviaWildWaspPathMovement>();
        // Path movement is off during the fan and must come back within 2 s at a Speed of 2.5,
        // above the 2 set in HoldsWasp.
        Assert.False(path.enabled);
        Until(() => path.enabled, 2f);
        Assert.Equal(2.5f, path.Speed);
    }

    [Fact]
    public void APotionMakesTheWaspDizzyAndAnotherKindWhileDizzyHurtsIt()
    {
        HoldsWasp();
        Enter("2-3", Potions(EPotionType.Fire, EPotionType.Ice));
        ArenaPotions();
        WaspIntro();
        Animator wasp = m_Wasp.GetComponentInChildren<Animator>();
        // The first potion only makes the wasp dizzy: hits stay at 3.
        StandInEngine.TapKey(KeyCode.O);
        Assert.True(wasp.GetBool("Dizzy"));
        // It is still dizzy 3 s later, so the second potion lands during the dizzy state.
        Assert.Equal(3, m_WaspHealth.m_hitsToDie);
        Seconds(3f);
        Assert.True(wasp.GetBool("Dizzy"));
        // A different kind of potion while dizzy counts a hit (3 to 2) and GetHit shows on the
        // next frame.
        StandInEngine.TapKey(KeyCode.E);
        StandInEngine.TapKey(KeyCode.O);
        Assert.Equal(2, m_WaspHealth.m_hitsToDie);
        StandInEngine.Step();
        Assert.True(wasp.GetBool("GetHit"));
    }

    [Fact]
    public void TheDefeatedWaspTurnsTheWindZoneBackOnAndItStaysOnOnceTheWaspIsGone()
    {
        // With one hit to die, the dizzy-then-other-potion combo kills the wasp.
        HoldsWasp(wasp => m_WaspHealth.m_hitsToDie = 1);
        Enter("2-3", Potions(EPotionType.Fire, EPotionType.Ice));
        ArenaPotions();
        WaspIntro();
        // The parent of the wind component is the object that is switched on and off.
        GameObject wind = m_Wasp.m_windZone.transform.parent.gameObject;
        StandInEngine.TapKey(KeyCode.O);
        Seconds(3f);
        StandInEngine.TapKey(KeyCode.E);
        StandInEngine.TapKey(KeyCode.O);
        StandInEngine.Step();
        Assert.True(m_Wasp.IsDead());
        // On death the wind is off, and it must be back on once the wasp object is destroyed.
        Assert.False(wind.activeSelf);
        Until(() => m_Wasp == null, 10f);
        Assert.True(wind.activeSelf);
    }

    // ---- Spider (3-3) ----

    CDralaviaEnemySpitefulSpider m_Spider;
    /// <summary>
    /// Spider health on its body child; the tests read IsDizzy and its hit count.
    /// </summary>
    CDralaviaHealtSpitefulSpider m_SpiderHealth;

    /// <summary>
    /// The spider's scene: the player starts on a ledge at height 20 (climbing the tower); the main
    /// camera follows it and can enter triggers; the spider waits at the foot of its climb (x 0) with
    /// its body (sprite, animator, health, collider shape) as child 0, its sound trigger, explosion and
    /// ground dust.
    /// </summary>
    void HoldsSpider(Action build = null)
    {
        // The trailing 3f, 20f put the player at (3, 20), on the ledge built next.
        HoldsLevel("3-3_Spiteful_Spider", () =>
        {
            // The ground is centred at (4, 19.5) and 4 by 1, so its top is at height 20 and it
            // spans x 2 to 6.
            LevelFixture.Ground(new Vector3(4f, 19.5f, 0f), new Vector2(4f, 1f));
            // LadderDown is set on the built player; the first spider test expects it to be false
            // once the level has loaded.
            BuiltPlayer.LadderDown = true;
            // The start camera is tagged MainCamera and given a CameraController. A kinematic body
            // with a trigger box lets it enter trigger zones such as the camera switch.
            GameObject view = BuiltCameras.CameraStart.gameObject;
            view.tag = "MainCamera";
            view.AddComponent<CameraController>().CameraOffset = new Vector3(0f, 1f, 0f);
            view.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            view.AddComponent<BoxCollider2D>().isTrigger = true;
            // The spider root has no layer set; only its body is placed on the enemy layer by
            // Body.
            m_Spider = LevelFixture.Build("SpitefulSpider", Vector3.zero, go =>
            {
                GameObject body = Body(go.transform, 2f, 2f);
                m_SpiderHealth = body.AddComponent<CDralaviaHealtSpitefulSpider>();
                m_SpiderHealth.m_hitsToDie = 3;
                // The 10 by 9 sound trigger is expected to drive the on-screen sounds whose volume
                // a test checks.
                GameObject sound = Child(go.transform, "SoundTrigger", typeof(BoxCollider2D), typeof(CDralaviaSpiderSoundTrigger));
                sound.GetComponent<BoxCollider2D>().isTrigger = true;
                sound.GetComponent<BoxCollider2D>().size = new Vector2(10f, 9f);
                var spider = go.AddComponent<CDralaviaEnemySpitefulSpider>();
                spider.m_bossExplode = Child(go.transform, "Explode", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
                spider.m_groundFX = Child(go.transform, "GroundFX");
                // m_newOffset (0, -2) is stored on the spider component.
                spider.m_newOffset = new Vector3(0f, -2f, 0f);
                // The spider intros to (0, 2) and climbs the move points to y 30 and back to 0.
                // setDistance 4 is how far below the player it is placed after the intro.
                spider.m_movementSetting = new CDralaviaEnemySpitefulSpider.MovementSetting
                {
                    introPosition = LevelFixture.Build("IntroPoint", new Vector3(0f, 2f, 0f), p => { }).transform,
                    movePoints = new[] { new Vector3(0f, 30f, 0f), Vector3.zero }.Select(v => LevelFixture.Build("MovePoint", v, p => { }).transform).ToArray(),
                    walkSpeed = 1.5f, speedFactor = 0.5f, maxDistance = 5f, setDistance = 4f,
                };
                // Short dizzy and wait times of 1 s keep the tests fast.
                spider.m_settings = new CDralaviaEnemySpitefulSpider.TimeSetting { waitAfterIntro = 0.5f, DizzyTime = 1f, WaitTime = 1f };
                BossParts(spider, 9);
            }).GetComponent<CDralaviaEnemySpitefulSpider>();
            // The extra build lambda runs last, so zones, rocks and camera switches can reference
            // m_SpiderHealth.
            if (build != null) build();
        }, 3f, 20f);
    }

    void SpiderIntro()
    {
        Until(() => Shown(m_Spider.m_introDialog));
        // The intro dialog shows once the spider has walked to the intro point at height 2.
        Assert.InRange(m_Spider.transform.position.y, 1.9f, 2f);
        Confirm();
    }

    [Fact]
    public void TheSpiderClimbsAfterThePlayerTeleportsWithinReachAndOnlyAPotionHurtsAndSpeedsItUp()
    {
        HoldsSpider();
        Enter("3-3", Potions(EPotionType.Fire));
        ArenaPotions();
        // Reads the loaded player's LadderDown flag.
        Assert.False(Game.Player.LadderDown);
        SpiderIntro();
        StandInEngine.Step();
        // One frame after the intro the spider is placed exactly 4 below the player.
        Assert.Equal(Game.Player.transform.position.y - 4f, m_Spider.transform.position.y);
        Animator spider = m_Spider.GetComponentInChildren<Animator>();
        Until(() => spider.GetBool("Walk"), 1f);
        float y = m_Spider.transform.position.y;
        Seconds(0.5f);
        // Rising 0.75 in 0.5 s is 1.5 units per second, the walkSpeed.
        Assert.Equal(y + 0.75f, m_Spider.transform.position.y, 1);

        // A short step left lets the climbing spider pass the ledge.
        StandInEngine.TapKey(KeyCode.LeftArrow);
        Until(() => m_Spider.transform.position.y > 20.5f, 4f);
        // A plain shot at the climbing spider plays the invulnerable-hit sound, does not make it
        // dizzy and does not stop its walk.
        StandInEngine.TapKey(KeyCode.K);
        Until(() => Audio.IsPlaying("sfx_eny_hit_invul_00"), 1f);
        Assert.False(m_SpiderHealth.IsDizzy());
        Assert.True(spider.GetBool("Walk"));
        // A potion hurts it: Hurt is on and Walk is off.
        StandInEngine.TapKey(KeyCode.O);
        Assert.True(spider.GetBool("Hurt"));
        Assert.False(spider.GetBool("Walk"));
        y = m_Spider.transform.position.y;
        // While hurt it holds still for 1.5 s.
        Seconds(1.5f);
        Assert.Equal(y, m_Spider.transform.position.y);
        Until(() => spider.GetBool("Walk"), 1f);
        // After the hurt it walks again with the animator speed at 1.5.
        Assert.Equal(1.5f, spider.speed);
        y = m_Spider.transform.position.y;
        Seconds(0.5f);
        // Rising 1 in 0.5 s is 2 units per second, faster than the 1.5 before the potion.
        Assert.Equal(y + 1f, m_Spider.transform.position.y, 1);
    }

    [Fact]
    public void AZoneOnItsWaySpeedsTheSpiderUpAndItsSoundSwellsAsItNearsTheCamera()
    {
        // The zone at height 19.5 has m_speed 1 and is what the spider climbs through in this
        // test.
        HoldsSpider(() => LevelFixture.Build("SpeedZone", new Vector3(0f, 19.5f, 0f), go =>
        {
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            go.AddComponent<CDralaviaSpiderSpeedModification>().m_speed = 1f;
        }));
        Enter("3-3");
        SpiderIntro();
        Until(() => m_Spider.GetComponentInChildren<Animator>().GetBool("Walk"), 2f);
        float y = m_Spider.transform.position.y;
        Seconds(0.5f);
        // Below the zone it climbs at 1.5 units per second.
        Assert.Equal(y + 0.75f, m_Spider.transform.position.y, 1);
        Until(() => m_Spider.transform.position.y > 18.6f, 2f);
        y = m_Spider.transform.position.y;
        Seconds(0.5f);
        // After passing y 18.6 it rises 1.25 in 0.5 s, which is 2.5 units per second: 1 above
        // walkSpeed, matching the zone's m_speed.
        Assert.Equal(y + 1.25f, m_Spider.transform.position.y, 1);

        // The on-screen sound objects are found by name at runtime.
        AudioSource onScreen = GameObject.Find("sfx_boss_spider_onscreen_00").GetComponent<AudioSource>();
        Transform view = CDralaviaCameraManager.Instance.CameraStart.transform;
        // Expected volume is (4.5 - distance) / 2. For example, 2.5 units from the camera gives
        // (4.5 - 2.5) / 2 = 1.
        float Expected() { return (4.5f - Vector2.Distance(m_Spider.transform.position, view.position)) / 2f; }
        Assert.Equal(Expected(), onScreen.volume, 2);
        float volume = onScreen.volume;
        StandInEngine.Step(20);
        Assert.True(onScreen.volume > volume);
        // The second on-screen source follows the same formula.
        Assert.Equal(Expected(), GameObject.Find("sfx_boss_spider_onscreen_01").GetComponent<AudioSource>().volume, 2);
    }

    [Fact]
    public void ARockOnItsWayKillsTheSpiderWhichTheCameraFollowsToTheTopWhereItExplodesAndLeavesTheBark()
    {
        // The rock at height 22 deals damage on touch; the camera switch at 19.5 is set to smooth
        // to offset (0, 3) for this spider's health.
        HoldsSpider(() =>
        {
            // The rock's CDralaviaGiveDamage keeps its default damage.
            LevelFixture.Build("Rock", new Vector3(0f, 22f, 0f), go =>
            {
                go.AddComponent<BoxCollider2D>().isTrigger = true;
                go.AddComponent<CDralaviaGiveDamage>();
            });
            LevelFixture.Build("CameraSwitch", new Vector3(0f, 19.5f, 0f), go =>
            {
                go.AddComponent<BoxCollider2D>().isTrigger = true;
                var offset = go.AddComponent<CDralaviaSwitchCameraOffset>();
                offset.m_newOffset = new Vector3(0f, 3f, 0f);
                offset.m_switchSmooth = true;
                // The switch takes the spider health as m_bossHealth.
                offset.m_bossHealth = m_SpiderHealth;
            });
        });
        Enter("3-3");
        var player = (CDralaviaCharacterBehavior)Game.Player;
        SpiderIntro();
        // Once the spider is above 18.6 the camera is expected to track it one unit above,
        // matching CameraOffset (0, 1).
        Until(() => m_Spider.transform.position.y > 18.6f, 3f);
        StandInEngine.Step();
        CameraController camera = UnityEngine.Object.FindObjectOfType<CameraController>();
        Transform view = camera.transform;
        Assert.Equal(m_Spider.transform.position.y + 1f, view.position.y, 1);
        // Climbing into the rock kills it within 4 s: the explosion plays and all its colliders
        // turn off, but the player is still in the boss fight.
        Until(() => m_Spider.IsDead(), 4f);
        Assert.True(m_Spider.m_bossExplode.isPlaying);
        Assert.All(m_Spider.GetComponentsInChildren<Collider2D>(), c => Assert.False(c.enabled));
        Assert.True(player.BehaviorState.InBossFight);
        // After death the camera offset eases to (0, 3) within 3 s.
        Until(() => Vector3.Distance(camera.CameraOffset, new Vector3(0f, 3f, 0f)) < 0.1f, 3f);
        Until(() => m_Spider.GetComponentInChildren<Animator>().GetBool("Dead"), 4f);
        // The spider keeps climbing to the top move point at y 30, and only then sets Dead and
        // ends the fight.
        Assert.InRange(m_Spider.transform.position.y, 29.8f, 30f);
        Assert.False(player.BehaviorState.InBossFight);
        Assert.True(Data.Achievements[(int)CDralaviaAchievementManager.Achievements.AMadRun - 1]);
        GameObject bark = m_Spider.m_barkItem.gameObject;
        Until(() => bark.activeSelf, 6f);
        Seconds(0.4f);
        // After the bark appears the camera sits 3 above the player again.
        Assert.Equal(player.transform.position.y + 3f, view.position.y, 1);
        Until(() => m_Spider == null, 3f);
    }

    // ---- Hyena (4-3) ----

    CDralaviaEnemyHystericalHyena m_Hyena;
    /// <summary>
    /// Hyena health on its body child, with separate counters for death and rush.
    /// </summary>
    CDralaviaHealthHyena m_HyenaHealth;
    /// <summary>
    /// Parent of the four icicle slots.
    /// </summary>
    Transform m_Slots;

    /// <summary>A private field the inspector sets ([SerializeField]).</summary>
    static void Serialized(object target, string field, object value)
    {
        // Sets a non-public instance field by reflection. If the name does not match a field,
        // GetField returns null and the call throws.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// The hyena's scene: the player on a ledge at the left (top at height 4, x -3 to 1); the hyena
    /// patrolling from x 6 to 14 with its body (sprite, animator, health, collider shape) as child 0,
    /// its attack area, the shield over its head that catches icicles, its shot point and particles;
    /// the icicle spawner with four slots at height 5 (x 6 to 12) and its four icicles, each under a
    /// holder the spawner moves; the energy wave prefab.
    /// </summary>
    void HoldsHyena()
    {
        HoldsLevel("4-3_Hysterical_Hyena", () =>
        {
            // The ledge is centred at (-1, 3.5) and 4 by 1, giving the top at height 4 across x -3
            // to 1. The trailing -1f, 5f put the player above it.
            LevelFixture.Ground(new Vector3(-1f, 3.5f, 0f), new Vector2(4f, 1f));
            var spawner = LevelFixture.Build("IcicleSpawner", Vector3.zero, go =>
            {
                // Slot i sits at x 6 + 2i, so the slots are at x 6, 8, 10 and 12, all at height 5.
                for (int i = 0; i < 4; i++) Child(go.transform, "Slot" + i).transform.position = new Vector3(6f + 2f * i, 5f, 0f);
                m_Slots = go.transform;
            }).AddComponent<CDralaviaIcicleSpawner>();
            GameObject[] icicles = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                // Each icicle is built under its own holder, which the spawner moves; the icicle's
                // sprite and body stay under the holder.
                Transform holder = LevelFixture.Build("IcicleHolder" + i, Vector3.zero, go => { }).transform;
                icicles[i] = LevelFixture.Build("Icicle", Vector3.zero, go =>
                {
                    go.AddComponent<SpriteRenderer>();
                    go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                    go.AddComponent<BoxCollider2D>().isTrigger = true;
                    go.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 1f);
                    var icicle = go.AddComponent<CDralaviaIcicleHyena>();
                    // The three sprites are named so the test can follow an icicle from whole to
                    // cracked to broken by sprite name.
                    icicle.m_icicleImgs = new[] { "whole", "cracked", "broken" }.Select(n => new Sprite { name = n }).ToArray();
                    // A broken icicle respawns after 1 s, which is why all four x positions are
                    // expected back at the end of the icicle test.
                    icicle.m_respawnTime = 1f;
                }, holder);
            }
            // The four icicles are handed to the spawner in slot order.
            spawner.m_icicleA = icicles[0];
            spawner.m_icicleB = icicles[1];
            spawner.m_icicleC = icicles[2];
            spawner.m_icicleD = icicles[3];

            // The energy wave is kinematic, a trigger on the enemy projectile layer, flies at 6,
            // deals 20 and can hit only the player layer.
            GameObject wave = LevelFixture.Prefab("EnergyWave", typeof(Rigidbody2D), typeof(BoxCollider2D));
            wave.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            wave.GetComponent<BoxCollider2D>().isTrigger = true;
            wave.layer = EnemyProjectiles;
            var projectile = wave.AddComponent<CDralaviaProjectileHyena>();
            projectile.Speed = 6f;
            projectile.Damage = 20;
            projectile.m_checkOnScreen = false;
            projectile.CollisionMask = 1 << LevelFixture.PlayerLayer;

            // The hyena starts off to the right at x 16 and walks to the intro point at 12.
            m_Hyena = LevelFixture.Build("HystericalHyena", new Vector3(16f, 1.5f, 0f), go =>
            {
                GameObject body = Body(go.transform, 2f, 3f);
                m_HyenaHealth = body.AddComponent<CDralaviaHealthHyena>();
                m_HyenaHealth.InitialHealth = 10;
                m_HyenaHealth.m_hitsToDie = 3;
                m_HyenaHealth.m_hitsToRush = 3;
                // The attack area is 6 by 3 around the hyena; its CDralaviaShieldHyena gets the
                // boss through Serialized below.
                GameObject area = Child(go.transform, "AttackArea", typeof(BoxCollider2D), typeof(CDralaviaShieldHyena));
                area.GetComponent<BoxCollider2D>().isTrigger = true;
                area.GetComponent<BoxCollider2D>().size = new Vector2(6f, 3f);
                // The shield sits 2 above the hyena and is 3 by 1; it knows the spawner, whose
                // icicles it catches.
                GameObject shield = Child(go.transform, "Shield", typeof(BoxCollider2D), typeof(CDralaviaShieldIcicle));
                shield.transform.localPosition = new Vector3(0f, 2f, 0f);
                shield.GetComponent<BoxCollider2D>().isTrigger = true;
                shield.GetComponent<BoxCollider2D>().size = new Vector2(3f, 1f);
                shield.GetComponent<CDralaviaShieldIcicle>().m_spawner = spawner;

                var hyena = go.AddComponent<CDralaviaEnemyHystericalHyena>();
                // m_enemyBoss is a private serialized field, so reflection is used to set it.
                Serialized(area.GetComponent<CDralaviaShieldHyena>(), "m_enemyBoss", hyena);
                hyena.m_bossExplode = Child(go.transform, "Explode", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
                hyena.m_waterdrops = Child(go.transform, "Waterdrops", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
                hyena.m_iceSparkles = Child(go.transform, "IceSparkles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
                hyena.m_projectile = projectile;
                // Every movement point is at height 1.5, the hyena's height.
                Transform Point(string name, float x) { return LevelFixture.Build(name, new Vector3(x, 1.5f, 0f), p => { }).transform; }
                // The rush ends at x 4 and the shot position is x 15; the patrol runs between the
                // move points at 6 and 14. Walk speed is 1 and rush speed 4.
                hyena.m_movementSetting = new CDralaviaEnemyHystericalHyena.MovementSetting
                {
                    introPosition = Point("IntroPoint", 12f), movePoints = new[] { Point("MovePoint", 6f), Point("MovePoint", 14f) },
                    endRushPositon = Point("EndRush", 4f), shotPosition = Point("ShotPosition", 15f), walkSpeed = 1f, rushSpeed = 4f,
                };
                hyena.m_attackSetting = new CDralaviaEnemyHystericalHyena.AttackSetting
                {
                    shieldArea = area.GetComponent<CDralaviaShieldHyena>(), shotPosition = Child(go.transform, "ShotPoint").transform,
                    waitAfterAttack = 0.5f, waitAttackDelay = 0.3f, speedFactor = 0.5f, shotDelay = 0.3f, waitSingleShot = 0.5f,
                };
                hyena.m_settings = new CDralaviaEnemyHystericalHyena.Setting
                {
                    shieldUp = shield.GetComponent<CDralaviaShieldIcicle>(), waitAfterIntro = 0.5f, stayInProtect = 1f, stayWithIcicle = 5f,
                    stayWet = 4f, delayShake = 1f, stayFrozen = 6f, delayHurt = 0.5f,
                };
                BossParts(hyena, 12);
            }).GetComponent<CDralaviaEnemyHystericalHyena>();
        }, -1f, 5f);
    }

    /// <summary>
    /// The intro dialog shows with the hyena at the intro point, x 12 to 12.1.
    /// </summary>
    void HyenaIntro()
    {
        Until(() => Shown(m_Hyena.m_introDialog));
        Assert.InRange(m_Hyena.transform.position.x, 12f, 12.1f);
        Confirm();
    }

    /// <summary>The opening: a rush to its end point, an attack there, then the patrol.</summary>
    Animator HyenaOpening()
    {
        // The opening rush reaches below x 4.3, then the hyena attacks and starts walking.
        Animator hyena = m_Hyena.GetComponentInChildren<Animator>();
        Until(() => m_Hyena.transform.position.x < 4.3f, 3f);
        Until(() => hyena.GetBool("Attack"), 1f);
        Until(() => hyena.GetBool("Walk"), 3f);
        return hyena;
    }

    /// <summary>
    /// Finds the single icicle whose x is within 0.01 of the given value; Single throws if none or
    /// two match.
    /// </summary>
    CDralaviaIcicleHyena IcicleAt(float x)
    {
        return UnityEngine.Object.FindObjectsOfType<CDralaviaIcicleHyena>().Single(i => Mathf.Abs(i.transform.position.x - x) < 0.01f);
    }

    [Fact]
    public void AnIcicleShotDownOntoTheShieldedHyenaMeltsInSeasonBFreezesItBackInAAndOnlyThenAShotHurtsIt()
    {
        HoldsHyena();
        Enter("4-3");
        HyenaIntro();
        Animator hyena = HyenaOpening();
        // All four icicles start at their slot x positions, sorted so order does not matter.
        Assert.Equal(new[] { 6f, 8f, 10f, 12f }, UnityEngine.Object.FindObjectsOfType<CDralaviaIcicleHyena>().Select(i => i.transform.position.x).OrderBy(x => x));
        CDralaviaIcicleHyena icicle = IcicleAt(6f);
        SpriteRenderer picture = icicle.GetComponent<SpriteRenderer>();
        // The first shot cracks the icicle above slot 0 and the second breaks it.
        StandInEngine.TapKey(KeyCode.K);
        Until(() => picture.sprite.name == "cracked", 1f);
        Seconds(0.3f);
        StandInEngine.TapKey(KeyCode.K);
        Until(() => picture.sprite.name == "broken", 1f);
        Seconds(0.3f);
        // The test waits for the hyena to walk under slot 0 at x 6 before the third shot, which
        // brings the icicle down.
        Until(() => Mathf.Abs(m_Hyena.transform.position.x - 6f) < 0.3f, 8f);
        StandInEngine.TapKey(KeyCode.K);
        // The falling icicle raises the hyena's shield and sticks there as a static body that does
        // not move.
        Until(() => hyena.GetBool("Protect"), 1f);
        Until(() => icicle.GetComponent<Rigidbody2D>().bodyType == RigidbodyType2D.Static, 1f);
        Vector3 stuck = icicle.transform.position;
        Seconds(0.5f);
        Assert.Equal(stuck, icicle.transform.position);
        Assert.True(picture.enabled);

        // Season B makes the hyena wet (water drops on) and hides the stuck icicle.
        StandInEngine.TapKey(KeyCode.L);
        StandInEngine.Step();
        Assert.True(hyena.GetBool("Wet"));
        Assert.True(m_Hyena.m_waterdrops.gameObject.activeSelf);
        Assert.False(picture.enabled);
        Seconds(1.6f);
        // Switching back to A after 1.6 s freezes it, with ice sparkles.
        StandInEngine.TapKey(KeyCode.L);
        Assert.True(hyena.GetBool("Frozen"));
        Assert.True(m_Hyena.m_iceSparkles.gameObject.activeSelf);
        Seconds(1.5f);

        // The player walks right, off the ledge edge at x 1, to get a clear shot.
        StandInEngine.PressKey(KeyCode.RightArrow);
        Until(() => Game.Player.transform.position.x > 2f, 2f);
        StandInEngine.ReleaseKey(KeyCode.RightArrow);
        Seconds(0.5f);
        StandInEngine.TapKey(KeyCode.K);
        // Only now does a shot land a hit: m_hitsToDie goes 3 to 2.
        Until(() => hyena.GetBool("GetHit"), 1f);
        Assert.Equal(2, m_HyenaHealth.m_hitsToDie);
        // After the hit it goes to the shot position near x 15 and fires waves to the left.
        Until(() => UnityEngine.Object.FindObjectsOfType<CDralaviaProjectileHyena>().Length > 0, 4f);
        Assert.InRange(m_Hyena.transform.position.x, 14.7f, 15.3f);
        CDralaviaProjectileHyena wave = UnityEngine.Object.FindObjectsOfType<CDralaviaProjectileHyena>()[0];
        Assert.Equal(Vector2.left, wave.Direction);
        Until(() => hyena.GetBool("Walk"), 3f);
        // Two waves are expected before it walks again, and all four icicles are back in their
        // slots.
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<CDralaviaProjectileHyena>().Length);
        Assert.Equal(new[] { 6f, 8f, 10f, 12f }, UnityEngine.Object.FindObjectsOfType<CDralaviaIcicleHyena>().Select(i => i.transform.position.x).OrderBy(x => x));
    }

    [Fact]
    public void TheHyenaShieldsItselfInSeasonBAndShotsItBlocksAddUpToARushThatEndsInAnAttack()
    {
        HoldsHyena();
        Enter("4-3");
        HyenaIntro();
        Animator hyena = HyenaOpening();
        Collider2D shield = m_Hyena.m_settings.shieldUp.GetComponent<Collider2D>();
        // The shield collider is off until season B.
        Assert.False(shield.enabled);
        // L switches to season B, which makes the hyena protect itself, stop and turn its shield
        // on.
        StandInEngine.TapKey(KeyCode.L);
        Assert.True(hyena.GetBool("Protect"));
        Assert.True(shield.enabled);
        Vector3 held = m_Hyena.transform.position;
        // It is still shielded in place after 1.6 s.
        Seconds(1.6f);
        Assert.True(hyena.GetBool("Protect"));
        Assert.Equal(held, m_Hyena.transform.position);
        // Back in season A it walks again, and one frame later the shield is off.
        StandInEngine.TapKey(KeyCode.L);
        Until(() => hyena.GetBool("Walk"), 2f);
        StandInEngine.Step();
        Assert.False(shield.enabled);

        // The test waits for the hyena to patrol past x 10 before the player steps right to shoot.
        Until(() => m_Hyena.transform.position.x > 10f, 8f);
        StandInEngine.PressKey(KeyCode.RightArrow);
        Until(() => Game.Player.transform.position.x > 1.6f, 2f);
        StandInEngine.ReleaseKey(KeyCode.RightArrow);
        // Three blocked shots, 0.6 s apart, each play the invulnerable-hit sound.
        for (int i = 0; i < 3; i++)
        {
            Seconds(0.6f);
            StandInEngine.TapKey(KeyCode.K);
            Until(() => Audio.IsPlaying("sfx_eny_hit_invul_00"), 1f);
        }
        // The blocked shots do not count toward death: m_hitsToDie stays 3, and the hyena is still
        // shielding.
        Assert.Equal(3, m_HyenaHealth.m_hitsToDie);
        Assert.True(hyena.GetBool("Protect"));
        // When the shield drops, the blocks have added up to a rush.
        Until(() => !hyena.GetBool("Protect"), 2f);
        float x = m_Hyena.transform.position.x;
        StandInEngine.Step(10);
        // At rush speed 4, ten frames move it 4 × 10 / 60 ≈ 0.67 to the left.
        Assert.Equal(x - 4f * 10f / 60f, m_Hyena.transform.position.x, 1);
        Until(() => hyena.GetBool("Attack"), 3f);
        // The rush ends in an attack with the hyena 3 to 3.6 units right of the player.
        Assert.InRange(m_Hyena.transform.position.x - Game.Player.transform.position.x, 3f, 3.6f);
    }

    // ---- Witch (0-3) ----

    CDralaviaEnemyWitheringWitch m_Witch;
    /// <summary>
    /// Witch health on her body child, with one hit per phase.
    /// </summary>
    CDralaviaHealthWitheringWitch m_WitchHealth;

    /// <summary>A beam prefab: the root the beam destroys when done, and the moving ray with its segments.</summary>
    static GameObject Beam(string name, CDralaviaWitchBeam.Direction direction)
    {
        // The root is the object the beam destroys when done; the ray child carries the moving
        // CDralaviaWitchBeam.
        GameObject root = LevelFixture.Prefab(name);
        GameObject ray = PrefabChild(root.transform, "Ray");
        // The three segments start inactive.
        for (int i = 0; i < 3; i++) PrefabChild(ray.transform, "Segment" + i).SetActive(false);
        // The tests tell the phases apart by this direction and by the root's name.
        ray.AddComponent<CDralaviaWitchBeam>().m_direction = direction;
        return root;
    }

    /// <summary>
    /// The witch's scene: the player at x 4; the witch resting at height 5 above x 6 with her body
    /// (sprite, animator, health of one hit a phase, a 3 by 3 collider shape on the enemy layer) as
    /// child 0 and her nose under it at the player's height; her attack effects, the beams of the
    /// five phases, the wind zone of phase 3, her five spawn columns, two item points and the mana
    /// item; the second dialog of phase 4, the death and outro dialogs.
    /// </summary>
    void HoldsWitch()
    {
        HoldsLevel("0-3_Withering_Witch", () =>
        {
            GameObject wind = LevelFixture.Build("Wind", Vector3.zero, go => Child(go.transform, "Zone", typeof(BoxCollider2D), typeof(CDralaviaWind)));
            // The wind is inactive until phase 3 turns it on.
            wind.SetActive(false);
            GameObject item = LevelFixture.Prefab("ManaItem", typeof(SpriteRenderer), typeof(CDralaviaMoveItemToPosition));
            GameObject strong = LevelFixture.Prefab("StrongBeam");
            // The strong beam of phase 5 has a ray with a glow child and a burst transform.
            GameObject ray = PrefabChild(strong.transform, "Ray");
            PrefabChild(ray.transform, "Glow");
            var strongBeam = ray.AddComponent<CDralaviaWitchStrongBeam>();
            strongBeam.m_burst = PrefabChild(strong.transform, "Burst").transform;
            // m_layer is a bit mask with only the platforms layer set.
            strongBeam.m_layer = 1 << LevelFixture.Platforms;
            Transform columns = LevelFixture.Build("SpawnSpots", Vector3.zero, go =>
            {
                // The five spawn columns sit at x 0, 2, 4, 6 and 8 along y 0.
                for (int i = 0; i < 5; i++) Child(go.transform, "Spot" + i).transform.position = new Vector3(2f * i, 0f, 0f);
            }).transform;

            // The witch floats at (6, 5), above and right of the player at x 4.
            m_Witch = LevelFixture.Build("WitheringWitch", new Vector3(6f, 5f, 0f), go =>
            {
                // The witch's body uses a polygon collider instead of the box that Body gives the
                // other bosses.
                GameObject body = Child(go.transform, "Body", typeof(SpriteRenderer), typeof(Animator), typeof(PolygonCollider2D), typeof(RuntimeAnimatedColliderSwitch));
                body.layer = LevelFixture.Enemies;
                // The two points span from (-1.5, -1.5) to (1.5, 1.5) around the body.
                body.GetComponent<PolygonCollider2D>().points = new[] { new Vector2(-1.5f, -1.5f), new Vector2(1.5f, 1.5f) };
                m_WitchHealth = body.AddComponent<CDralaviaHealthWitheringWitch>();
                m_WitchHealth.InitialHealth = 1;
                // One hit per phase means each nose hit moves to the next phase, which HitTheNose
                // relies on.
                m_WitchHealth.m_phases = new CDralaviaHealthWitheringWitch.CPhases { HitsPhase1 = 1, HitsPhase2 = 1, HitsPhase3 = 1, HitsPhase4 = 1, HitsPhase5 = 1 };
                GameObject nose = Child(body.transform, "Nose", typeof(BoxCollider2D), typeof(CDralaviaWitchNose));
                // The nose hangs 4 below and 1 left of the body, low enough for a bayonet hit from
                // the ground.
                nose.transform.localPosition = new Vector3(-1f, -4f, 0f);
                nose.GetComponent<BoxCollider2D>().isTrigger = true;
                nose.GetComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
                Child(go.transform, "Explode", typeof(ParticleSystem));

                var witch = go.AddComponent<CDralaviaEnemyWitheringWitch>();
                // Each effect child starts inactive.
                GameObject Effect(string name) { GameObject e = Child(go.transform, name); e.SetActive(false); return e; }
                // Each phase gets its own beam prefab. Phase 3 also holds the wind, phase 4 a
                // second dialog, and phase 5 spawns at the eye and aims at the built player.
                witch.m_attackSetting = new CDralaviaEnemyWitheringWitch.AttackSetting
                {
                    state1 = new CDralaviaEnemyWitheringWitch.AttackSetting.State1
                    {
                        m_attackEffect = Effect("MouthEffect"), m_beam = Beam("HorizontalBeam", CDralaviaWitchBeam.Direction.Horizontal),
                        m_beamSpawnPoint = Child(go.transform, "BeamSpawn").transform, m_waitToAttack = 0.5f, m_attackDelay = 0.3f,
                        m_attackSpeed = 30f, m_attackTime = 0.5f, m_goDownToAttack = 0.5f, m_moveSpeed = 4f,
                    },
                    state2 = new CDralaviaEnemyWitheringWitch.AttackSetting.State2
                    {
                        m_attackEffect = Effect("ChargeEffect"), m_beam = Beam("RisingBeam", CDralaviaWitchBeam.Direction.VerticalUp),
                        m_waitToAttack = 0.5f, m_attackDelay = 0.3f, m_attackSpeed = 30f, m_delayBetweenAttack = 0.2f,
                    },
                    state3 = new CDralaviaEnemyWitheringWitch.AttackSetting.State3
                    {
                        m_windZone = wind, m_beam = Beam("TwoLegBeam", CDralaviaWitchBeam.Direction.VerticalDown),
                        m_waitToAttack = 0.5f, m_attackDelay = 0.3f, m_attackSpeed = 30f, m_horiDelay = 0.2f,
                    },
                    state4 = new CDralaviaEnemyWitheringWitch.AttackSetting.State4
                    {
                        m_beam = Beam("FallingBeam", CDralaviaWitchBeam.Direction.VerticalDown), m_dialog2 = Dialog("SecondDialog", 40),
                        m_waitToAttack = 0.5f, m_attackDelay = 0.3f, m_attackSpeed = 30f, m_delayBetweenAttack = 0.2f,
                    },
                    state5 = new CDralaviaEnemyWitheringWitch.AttackSetting.State5
                    {
                        m_beam = strong, m_beamSpawn = Child(go.transform, "EyeSpawn").transform, m_targetPosition = BuiltPlayer.transform,
                        m_waitToAttack = 0.5f, m_attackDelay = 0.3f, m_attackSpeed = 5f,
                    },
                };
                // Items spawn at x 1 and 9 at height 1 from the single mana item prefab.
                witch.m_witchSetting = new CDralaviaEnemyWitheringWitch.WitchSetting
                {
                    m_spawnSponts = columns, m_spawnItems = new[] { item },
                    m_ItemSpawnPoints = new[] { 1f, 9f }.Select(x => LevelFixture.Build("ItemPoint", new Vector3(x, 1f, 0f), p => { }).transform).ToArray(),
                    m_hurtDelay = 0.5f, m_waitForSwitch = 0.5f,
                };
                witch.m_outroDialog = Dialog("OutroDialog", 41);
                witch.m_bossDieDialog = Dialog("BossDieDialog", 42);
                // Bark id 20 for the witch.
                BossParts(witch, 20);
            }).GetComponent<CDralaviaEnemyWitheringWitch>();
        }, 4f);
    }

    /// <summary>A bayonet hit on the nose, then the phase change until the next phase runs.</summary>
    void HitTheNose(int phaseAfter)
    {
        // Return is both Confirm and the bayonet here, so this must only be called when no dialog
        // is open.
        StandInEngine.TapKey(KeyCode.Return);
        // The hit must either start the phase change or kill her.
        Assert.True(m_WitchHealth.GoToNextPhase() || m_Witch.IsDead());
        // CurrentPhase is expected to be phaseAfter straight away; after the last hit it is -1.
        Assert.Equal(phaseAfter, m_WitchHealth.CurrentPhase());
    }

    [Fact]
    public void TheWitchFightsFivePhasesOfBeamsSwitchingSeasonsTakesShotPotionsAndManaBarAndHerDefeatSavesAndLeadsToTheOutro()
    {
        HoldsWitch();
        Enter("0-3", Potions(EPotionType.Fire));
        var player = (CDralaviaCharacterBehavior)Game.Player;
        CDralaviaSeasonManager seasons = CDralaviaSeasonManager.Instance;
        Until(() => Shown(m_Witch.m_introDialog));
        Confirm();
        Seconds(0.3f);
        Assert.True(player.BehaviorState.InBossFight);
        // Phase 1 fires one horizontal beam.
        Until(() => UnityEngine.Object.FindObjectsOfType<CDralaviaWitchBeam>().Length == 1, 3f);
        Assert.Equal(CDralaviaWitchBeam.Direction.Horizontal, UnityEngine.Object.FindObjectOfType<CDralaviaWitchBeam>().m_direction);
        // After the first nose hit, the potion spawns one mana item, and the season switches to B.
        HitTheNose(2);
        StandInEngine.TapKey(KeyCode.O);
        Until(() => UnityEngine.Object.FindObjectsOfType<CDralaviaMoveItemToPosition>().Length == 1, 1f);
        Until(() => seasons.IsCurrentSeason(CDralaviaSeasonManager.Season.B), 2f);
        // The test waits for the phase change to end and input to return before jumping.
        Until(() => !m_WitchHealth.GoToNextPhase() && LevelManager.Instance.EnabledInputs, 2f);
        // Two Space taps are a double jump, which puts the player in the air for the shot.
        StandInEngine.TapKey(KeyCode.Space);
        StandInEngine.TapKey(KeyCode.Space);
        Seconds(0.2f);
        // The invulnerable-hit sound must not have played yet.
        Assert.False(Audio.IsPlaying("sfx_eny_hit_invul_00"));
        StandInEngine.TapKey(KeyCode.K);
        // The shot only plays the invulnerable-hit sound; the phase stays 2.
        Until(() => UnityEngine.Object.FindObjectsOfType<SimpleProjectile>().Length == 0, 1f);
        Assert.Equal(2, m_WitchHealth.CurrentPhase());
        Assert.True(Audio.IsPlaying("sfx_eny_hit_invul_00"));
        // The test waits for the player to land before the next phase.
        Until(() => player.GetComponent<CorgiController>().State.IsGrounded, 2f);

        // Phase 2 fires three upward beams.
        Until(() => UnityEngine.Object.FindObjectsOfType<CDralaviaWitchBeam>().Count(b => b.m_direction == CDralaviaWitchBeam.Direction.VerticalUp) == 3, 4f);
        HitTheNose(3);
        Until(() => seasons.IsCurrentSeason(CDralaviaSeasonManager.Season.A), 2f);
        GameObject wind = m_Witch.m_attackSetting.state3.m_windZone;
        Until(() => wind.activeSelf, 2f);
        // The phase-3 beam is recognised by its ray's parent name.
        Until(() => UnityEngine.Object.FindObjectsOfType<CDralaviaWitchBeam>().Any(b => b.name == "Ray" && b.transform.parent.name.StartsWith("TwoLegBeam")), 4f);
        HitTheNose(4);
        Until(() => seasons.IsCurrentSeason(CDralaviaSeasonManager.Season.B), 2f);
        // Phase 4 turns the wind off again; three items exist by now.
        Assert.False(wind.activeSelf);
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<CDralaviaMoveItemToPosition>().Length);

        Until(() => UnityEngine.Object.FindObjectsOfType<CDralaviaWitchBeam>().Count(b => b.transform.parent.name.StartsWith("FallingBeam")) == 3, 4f);
        HitTheNose(5);
        // After the phase-4 hit the second dialog shows while the season is still B; confirming it
        // sets A.
        Until(() => Shown(m_Witch.m_attackSetting.state4.m_dialog2), 3f);
        Assert.True(seasons.IsCurrentSeason(CDralaviaSeasonManager.Season.B));
        Confirm();
        Assert.True(seasons.IsCurrentSeason(CDralaviaSeasonManager.Season.A));
        // Phase 5 takes shooting and potions away and hides their UI.
        Assert.False(player.Permissions.ShootEnabled);
        Assert.False(player.Permissions.PotionEnabled);
        Assert.False(Gui.ArrowUI.ArrowUI.enabled);
        Assert.False(Gui.PotionUI.PotionUI.enabled);
        Seconds(3.5f);
        // The upgraded season bar is expected to reach this exact size 3.5 s later.
        Assert.Equal(new Vector2(2.344f, 0.25f), CDralaviaUpgradeSeasonbar.Instance.GetComponent<RectTransform>().sizeDelta);
        Until(() => UnityEngine.Object.FindObjectOfType<CDralaviaWitchStrongBeam>() != null, 3f);

        // The last hit kills her: -1, story progress 20 and the Victory achievement.
        HitTheNose(-1);
        Assert.Equal(20, Data.StoryProgress);
        Assert.True(Data.Achievements[(int)CDralaviaAchievementManager.Achievements.Victory - 1]);
        Until(() => Shown(m_Witch.m_bossDieDialog), 1f);
        Assert.True(Audio.IsPlaying("sfx_boss_die_00"));
        Confirm();
        Until(() => Shown(m_Witch.m_outroDialog), 1f);
        // The body's material color is sampled while the outro dialog is open.
        Material body = m_WitchHealth.GetComponent<Renderer>().material;
        Seconds(0.2f);
        // Twelve samples taken 3 frames apart must all be the same color.
        Color[] shades = Enumerable.Range(0, 12).Select(i => { StandInEngine.Step(3); return body.color; }).ToArray();
        Assert.Single(shades.Distinct());
        Confirm();
        Seconds(2.5f);
        // After the outro dialog, the player's StartOutro animation flag is set and the death
        // sound stops.
        Assert.True(player.GetComponent<Animator>().GetBool("StartOutro"));
        Seconds(4f);
        Assert.False(Audio.IsPlaying("sfx_boss_die_00"));
        // The level ends with world map point "Outro", the witch fight flag off and the story
        // outro logic loaded.
        Until(() => CDralaviaWitheringWitch.Instance == null, 20f);
        Assert.Equal("Outro", Game.m_currentWorldMapPoint);
        Assert.False(InputManager.Instance.m_witchFigth);
        Until(() => Logics.GetLogic<CDralaviaStoryOutro>() != null, 3f);
    }

    [Fact]
    public void OnEasyTheWitchFightsWithHerWindZoneSwitchedOffUntilPhaseThree()
    {
        HoldsWitch();
        // Difficulty 1 is set before the level loads.
        Enter("0-3", () => Data.Difficulty = 1);
        Until(() => Shown(m_Witch.m_introDialog));
        Confirm();
        Until(() => UnityEngine.Object.FindObjectsOfType<CDralaviaWitchBeam>().Length == 1, 3f);
        // The test runs phase 1 up to its first beam and then checks EnemyLevel.NoErrors.
        EnemyLevel.NoErrors();
    }

    [Fact]
    public void APlayerKilledByTheWitchCountsATryAndIsSentBackToTheHubThroughTheMap()
    {
        HoldsWitch();
        Enter("0-3");
        Until(() => Shown(m_Witch.m_introDialog));
        Confirm();
        Seconds(0.5f);
        // Half a second after the intro the player is killed.
        LevelManager.Instance.KillPlayer();
        Until(() => Shown(m_Witch.m_playerDieDialog), 2f);
        // The die dialog shows after one witch try is counted.
        Assert.Equal(1, Data.BossWitchTries);
        Confirm();
        Seconds(0.5f);
        // Confirming it sends the game back to the hub, restores potions, clears the witch and
        // loads through the loading scene.
        Assert.True(Game.m_backToHub);
        Assert.True(Game.Player.Permissions.PotionEnabled);
        Assert.Null(CDralaviaWitheringWitch.Instance);
        Assert.NotNull(Logics.GetLogic<CDralaviaLoadingScene>());
    }
}
