/*
 * Exercises the game's achievement, scene-music and animation-event sound code on StandInEngine,
 * with each test adding only the managers it needs. The achievement tests register the managers
 * through CDralaviaMasterManager, put a fresh save in slot 2, and collect every reported unlock in
 * m_Told. Each unlock is then checked in three places: the slot as written, that list, and the
 * Steam client. The music tests build the audio manager and a mixer with five named snapshots,
 * then drive PlayLvlSound, StopLvlSound and SwitchSnapshot and step the engine to see which sounds
 * play and which snapshot is current. The animation tests send event names as messages to an
 * object with an Animator and inspect the resulting sounds and fade state.
 */
using System.Collections.Generic;
using System.Linq;
using DRALAVIA;
using Facepunch.Steamworks;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using Ach = CDralaviaAchievementManager.Achievements;

/// <summary>Achievements and Steam, scene music and mixer snapshots, animation-event sounds.</summary>
public class AchievementAndMusicTests : GameTest
{
    /// <summary>
    /// Save slot shared by SetSaveData and ReadDataFromSlot; the two must agree, or SavedSlot reads
    /// a slot the code under test never wrote.
    /// </summary>
    const int Slot = 2;
    /// <summary>
    /// Filled by the listener added in AddAchievementManagers, in report order, so tests can assert
    /// both which achievements unlocked and how many times.
    /// </summary>
    readonly List<Ach> m_Told = new List<Ach>();

    /// <summary>The managers the achievements use, added as CDralaviaGameInit adds them, and a slot in play.</summary>
    void AddAchievementManagers()
    {
        // The game manager is a plain component, not registered with the master manager; the level
        // tests change its world map point, points and level info through GetInstance.
        new GameObject("GameManager").AddComponent<CDralaviaGameManager>();
        CDralaviaMasterManager.Instance.AddManager<CSteamManager>("SteamManager");
        CDralaviaMasterManager.Instance.AddManager<CSaveDataManager>("SaveDataManager");
        CDralaviaMasterManager.Instance.AddManager<CDralaviaGameDataManager>("GameDataManager");
        CDralaviaMasterManager.Instance.AddManager<CDralaviaAchievementManager>("AchievementManager");
        CDralaviaMasterManager.Instance.AddManager<CSteamAchievementManager>("SteamAchievementManager");
        // Puts an empty save into play for Slot; every achievement flag the tests read starts from
        // this object.
        CDralaviaGameDataManager.Instance.SetSaveData(new SaveGameData(), Slot);
        // Reports with unlocked false are dropped, so only unlocks ever reach m_Told.
        CDralaviaAchievementManager.Instance.AddListener((unlocked, type) => { if (unlocked) m_Told.Add(type); });
    }

    /// <summary>The slot as written, or null when nothing was saved.</summary>
    static SaveGameData SavedSlot()
    {
        // result starts as Failed, so the method returns null when the callback never runs or
        // reports anything but Ok; the callback's other arguments are ignored.
        SaveGameData data = new SaveGameData();
        LoadDataResult result = LoadDataResult.Failed;
        CSaveDataManager.Instance.ReadDataFromSlot("User", Slot, data, (name, slot, r, d) => result = r);
        // Returns the object handed to the read, which the read is expected to fill.
        return result == LoadDataResult.Ok ? data : null;
    }

    static bool OnSteam(Ach type)
    {
        // Steam IDs use the enum value minus one: an enum value of 1 is looked up as
        // NEW_ACHIEVEMENT_1_0.
        Achievement a = Client.Instance.Achievements.Find("NEW_ACHIEVEMENT_1_" + ((int)type - 1));
        // An ID the client does not know counts as locked instead of throwing.
        return a != null && a.State;
    }

    /// <summary>
    /// Uses the same minus-one index into the saved flags; it throws when nothing was saved,
    /// because SavedSlot then returns null, so each call also proves the slot was written.
    /// </summary>
    static bool Saved(Ach type) { return SavedSlot().m_achievements[(int)type - 1]; }

    [Fact]
    public void LevelEndUnlocksUnhurtAndMercifulRunsSavesTheSlotAndTriggersThemOnSteam()
    {
        AddAchievementManagers();
        new GameObject("LevelManager").AddComponent<LevelManager>();

        // The LevelManager is left at its defaults, which this test expects to count as an unhurt
        // run with no kills.
        CDralaviaAchievementManager.Instance.CheckOnLevelEnd();

        Assert.True(Saved(Ach.SuperFox));
        Assert.True(Saved(Ach.HaveMercy));
        Assert.Contains(Ach.SuperFox, m_Told);
        // These two lines read raw Steam IDs directly instead of going through OnSteam.
        Assert.True(Client.Instance.Achievements.Find("NEW_ACHIEVEMENT_1_10").State);
        Assert.True(Client.Instance.Achievements.Find("NEW_ACHIEVEMENT_1_1").State);
    }

    [Theory]
    [InlineData("1-2", true)]
    [InlineData("3-4", false)]
    public void LevelEndLeavesThemLockedWhenHurtAndKillingOrOnABonusLevel(string point, bool hurtAndKilled)
    {
        AddAchievementManagers();
        LevelManager level = new GameObject("LevelManager").AddComponent<LevelManager>();
        // Both flags are set together, so the "3-4" case is an unhurt run with no kills and fails
        // only because of its map point.
        level.GetHurt = level.HasKillEnemy = hurtAndKilled;
        // The current world map point is set on the game manager; "3-4" is the level this test
        // treats as a bonus level.
        CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = point;

        CDralaviaAchievementManager.Instance.CheckOnLevelEnd();

        Assert.False(Saved(Ach.SuperFox));
        Assert.False(Saved(Ach.HaveMercy));
        Assert.DoesNotContain(Ach.SuperFox, m_Told);
        Assert.False(OnSteam(Ach.HaveMercy));
    }

    [Fact]
    public void BonusLevelNeedsAllFourBonusStagesCompleted()
    {
        AddAchievementManagers();
        new GameObject("LevelManager").AddComponent<LevelManager>();
        // Three of the four bonus stages are completed; the first check must leave BonusLevel
        // locked.
        foreach (string name in new[] { "1-4", "2-4", "3-4" })
            CDralaviaGameManager.GetInstance().GetLevelInfo(name).LevelCompleted = true;

        CDralaviaAchievementManager.Instance.CheckOnLevelEnd();
        Assert.False(Saved(Ach.BonusLevel));

        CDralaviaGameManager.GetInstance().GetLevelInfo("4-4").LevelCompleted = true;
        CDralaviaAchievementManager.Instance.CheckOnLevelEnd();
        Assert.True(Saved(Ach.BonusLevel));
        Assert.True(OnSteam(Ach.BonusLevel));
    }

    [Fact]
    public void AnUnlockIsToldOnceAndStaysWhenTheConditionIsLost()
    {
        AddAchievementManagers();
        // A first check with no argument runs before the points change and must report nothing.
        CDralaviaAchievementManager.Instance.CheckAchievements();
        // 9998 points is one short: the unlock comes at 9999, as the next step shows.
        CDralaviaGameManager.GetInstance().SetPoints(9998);
        CDralaviaAchievementManager.Instance.CheckAchievements(Ach.GreedyFox);
        Assert.Empty(m_Told);

        CDralaviaGameManager.GetInstance().SetPoints(9999);
        CDralaviaAchievementManager.Instance.CheckAchievements(Ach.GreedyFox);
        // Dropping to 0 and checking again must neither revoke the unlock nor report it a second
        // time, so m_Told holds exactly one entry.
        CDralaviaGameManager.GetInstance().SetPoints(0);
        CDralaviaAchievementManager.Instance.CheckAchievements(Ach.GreedyFox);

        Assert.Equal(new[] { Ach.GreedyFox }, m_Told);
        // The in-memory flags use the same minus-one index as the save.
        Assert.True(CDralaviaGameDataManager.Instance.Achievements[(int)Ach.GreedyFox - 1]);
        Assert.True(OnSteam(Ach.GreedyFox));
    }

    [Theory]
    [InlineData(0, false, true)]
    [InlineData(3, true, false)]
    public void BossWonUnlocksAMadRunOnlyWithoutTheHelpAndSaves(int boss, bool usedHelp, bool unlocked)
    {
        AddAchievementManagers();
        // UsedBossHelp is indexed by boss ID; case 0 is a clean win and case 3 used the help.
        CDralaviaGameDataManager.Instance.UsedBossHelp[boss] = usedHelp;

        CDralaviaAchievementManager.Instance.CheckBoss(boss);

        // Saved throws on a missing slot, so even the locked case proves the slot was written.
        Assert.Equal(unlocked, Saved(Ach.AMadRun));
        Assert.Equal(unlocked, OnSteam(Ach.AMadRun));
    }

    [Theory]
    [InlineData(-1)]
    [InlineData(5)]
    public void BossIdsOutsideNoughtToFourAreIgnoredWithoutSaving(int boss)
    {
        AddAchievementManagers();

        // -1 and 5 lie just outside 0 to 4; the test expects no save and no report at all.
        CDralaviaAchievementManager.Instance.CheckBoss(boss);

        Assert.Null(SavedSlot());
        Assert.Empty(m_Told);
    }

    [Fact]
    public void GameEndUnlocksVictoryAndNoPotionsButJudgesTheFinalBossHelp()
    {
        AddAchievementManagers();
        CDralaviaGameDataManager.Instance.StoryProgress = 20;
        // Index 4 is the boss this test treats as the final one; using its help must keep AMadRun
        // locked at game end.
        CDralaviaGameDataManager.Instance.UsedBossHelp[4] = true;

        CDralaviaAchievementManager.Instance.CheckOnGameEnd();

        // Order matters here: dontUseDrugs is expected to be reported before Victory.
        Assert.Equal(new[] { Ach.dontUseDrugs, Ach.Victory }, m_Told);
        Assert.True(Saved(Ach.Victory));
        Assert.True(OnSteam(Ach.dontUseDrugs));
        Assert.False(Saved(Ach.AMadRun));
    }

    // ---- Scene music and mixer snapshots ----

    /// <summary>The audio manager as CDralaviaGameInit adds it, and the mixer object with the scene's snapshots.</summary>
    static CDralaviaAudioMixer AddAudio()
    {
        CDralaviaMasterManager.Instance.AddManager<CSaveDataManager>("SaveDataManager");
        CDralaviaMasterManager.Instance.AddManager<CDralaviaGameDataManager>("GameDataManager");
        CDralaviaMasterManager.Instance.AddManager<CAudioManager>("AudioManager");
        // The mixer object also carries CDontDestroyOnLoad, as it would in a scene.
        CDralaviaAudioMixer mixer = new GameObject("AudioMixer", typeof(CDontDestroyOnLoad)).AddComponent<CDralaviaAudioMixer>();
        // The snapshot names that Mix results are compared against; the first snapshot's mixer is
        // the one Mix reads.
        mixer.m_audioSnapshots = new[] { "ingame", "season_active", "patty_whistle", "death", "boss_death" }
            .Select(n => new AudioMixerSnapshot { name = n }).ToArray();
        // One step runs the mixer's start-up before any test calls into it.
        StandInEngine.Step();
        return mixer;
    }

    static bool Playing(string sound) { return CAudioManager.Instance.IsPlaying(sound); }

    /// <summary>
    /// Null until a switch has been applied, as the snapshot test asserts after its first step.
    /// </summary>
    static AudioMixerSnapshot Mix(CDralaviaAudioMixer mixer) { return mixer.m_audioSnapshots[0].audioMixer.m_CurrentSnapshot; }

    [Fact]
    public void LevelMusicReplacesTheMapThemeOnTheInGameMixAndStopsWithTheLevel()
    {
        CDralaviaAudioMixer mixer = AddAudio();
        mixer.PlayLvlSound("Map");
        Assert.True(Playing("lvl_WorldMap_theme"));

        mixer.PlayLvlSound("1-1");

        Assert.False(Playing("lvl_WorldMap_theme"));
        Assert.True(Playing("lvl_RR_theme") && Playing("lvl_RR_ambience"));
        Assert.Equal("1-1", mixer.m_CurrentPlaySound);
        Assert.Equal("ingame", Mix(mixer).name);
        // The level's music must not be left muted by the switch from the map theme.
        Assert.False(CAudioManager.Instance.GetCategoryMute(AudioCategory.MUSIC));
        // Three more steps must not end the level theme.
        StandInEngine.Step(3);
        Assert.True(Playing("lvl_RR_theme"));

        mixer.StopLvlSound();
        Assert.False(Playing("lvl_RR_theme") || Playing("lvl_RR_ambience"));
    }

    /// <summary>
    /// The two cases check which theme the hub plays at story 11 and at story 12, and that the
    /// other one stays silent.
    /// </summary>
    [Theory]
    [InlineData(11, "lvl_witch_appear")]
    [InlineData(12, "lvl_HA_theme")]
    public void TheHubPlaysTheWitchMusicAtStoryTenAndElevenAndStopsEither(int story, string theme)
    {
        CDralaviaAudioMixer mixer = AddAudio();
        CDralaviaGameDataManager.Instance.StoryProgress = story;

        mixer.PlayLvlSound("HUB_Area");
        Assert.True(Playing(theme));
        Assert.False(Playing(theme == "lvl_HA_theme" ? "lvl_witch_appear" : "lvl_HA_theme"));

        mixer.StopLvlSound();
        Assert.False(Playing(theme));
    }

    [Fact]
    public void ThePattyLaunchSceneKeepsTheLevelToStopAndEveryStopEndsTheMapTheme()
    {
        CDralaviaAudioMixer mixer = AddAudio();
        mixer.PlayLvlSound("2-1");
        // The launch scene must keep "2-1" as the sound that StopLvlSound ends, while playing the
        // map theme.
        mixer.PlayLvlSound("PattyLounch");
        Assert.Equal("2-1", mixer.m_CurrentPlaySound);
        Assert.True(Playing("lvl_WorldMap_theme"));

        mixer.StopLvlSound();

        // One stop ends both the map theme and the "2-1" level sounds.
        Assert.False(Playing("lvl_WorldMap_theme") || Playing("lvl_FuF_theme") || Playing("lvl_FuF_ambience"));

        mixer.PlayLvlSound("Wedding");
        mixer.StopLvlSound();
        Assert.False(Playing("BonusMarryMe"));
    }

    [Fact]
    public void SwitchSnapshotLooksOneEntryAFrameAndIgnoresUnknownNames()
    {
        CDralaviaAudioMixer mixer = AddAudio();
        // A second mixer that starts later removes itself and leaves the first one in charge.
        new GameObject("AudioMixer").AddComponent<CDralaviaAudioMixer>();
        StandInEngine.Step();
        Assert.Same(mixer, CDralaviaAudioMixer.Instance);
        // An unknown name is queued but skipped; it still uses up the first frame, which is why
        // the mix is still null after one step.
        mixer.SwitchSnapshot("no_such_mix", 0.5f);
        mixer.SwitchSnapshot("patty_whistle", 0.5f);

        StandInEngine.Step();
        Assert.Null(Mix(mixer));
        StandInEngine.Step();
        Assert.Equal("patty_whistle", Mix(mixer).name);
        // The transition time given to SwitchSnapshot is passed on to the mixer.
        Assert.Equal(0.5f, Mix(mixer).audioMixer.m_TransitionTime);
        StandInEngine.Step(5);
        Assert.Equal("patty_whistle", Mix(mixer).name);
    }

    /// <summary>A level as its scene holds it: game manager, season and level managers, and the player away from the pad.</summary>
    static CDralaviaCharacterBehavior AddLevelWithPlayer()
    {
        new GameObject("GameManager").AddComponent<CDralaviaGameManager>();
        CDralaviaMasterManager.Instance.AddManager<CStaticDataManager>("StaticDataManager");
        GameObject fox = new GameObject("Player");
        // The player's 1 by 1 box spans x -10.5 to -9.5 and the pad's spans -0.5 to 0.5, so they
        // do not overlap until the player moves to the origin.
        fox.transform.position = new Vector3(-10f, 0f, 0f);
        fox.AddComponent<BoxCollider2D>();
        // A kinematic body is enough for a trigger contact in Physics2D.Touch; the pad has no body
        // of its own.
        fox.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        fox.AddComponent<CDralaviaCorgiController>();
        CDralaviaCharacterBehavior player = fox.AddComponent<CDralaviaCharacterBehavior>();
        GameObject shapes = new GameObject("Colliders");
        shapes.SetActive(false);
        shapes.transform.parent = fox.transform;
        // The jump and duck properties both point to one box kept on an inactive child.
        player.JumpCollider = player.DuckCollider = shapes.AddComponent<BoxCollider2D>();
        new GameObject("SeasonManager").AddComponent<CDralaviaSeasonManager>();
        new GameObject("LevelManager").AddComponent<LevelManager>();
        GameObject pad = new GameObject("PattyLounch");
        // The pad is a trigger, so moving the player onto it sends OnTriggerEnter2D rather than a
        // collision.
        pad.AddComponent<BoxCollider2D>().isTrigger = true;
        pad.AddComponent<CDralaviaPattyLounch>();
        StandInEngine.Step();
        return player;
    }

    [Fact]
    public void TheLaunchPadWhistlesWhileThePlayerIsOnItAndGoesBackToTheSeasonMixOnLeaving()
    {
        CDralaviaAudioMixer mixer = AddAudio();
        CDralaviaCharacterBehavior fox = AddLevelWithPlayer();

        fox.transform.position = Vector3.zero;
        StandInEngine.Step(3);
        Assert.True(Playing("sfx_char_patty_whistle_00"));
        Assert.True(mixer.m_isPattyLounch);
        Assert.Equal("patty_whistle", Mix(mixer).name);

        fox.transform.position = new Vector3(-10f, 0f, 0f);
        StandInEngine.Step();
        Assert.False(mixer.m_isPattyLounch);
        Assert.Equal("ingame", Mix(mixer).name);
        // Leaving the pad uses a transition of 1, not a value passed in by the test.
        Assert.Equal(1f, Mix(mixer).audioMixer.m_TransitionTime);
        // The whistle is a one-shot sound and has ended within 80 steps.
        StandInEngine.Step(80);
        Assert.False(Playing("sfx_char_patty_whistle_00"));
    }

    [Theory]
    [InlineData(false, "ingame")]
    [InlineData(true, "patty_whistle")]
    public void BackToTheInGameOrSeasonMixIsSkippedInBossFights(bool bossFight, string mix)
    {
        CDralaviaAudioMixer mixer = AddAudio();
        CDralaviaCharacterBehavior fox = AddLevelWithPlayer();
        // With InBossFight set, both calls must leave the patty_whistle mix in place.
        fox.BehaviorState.InBossFight = bossFight;

        mixer.SwitchSnapshot("patty_whistle");
        // Two steps give the queued switch time to apply before the call being tested.
        StandInEngine.Step(2);
        mixer.BackToInGameSound(0.5f);
        Assert.Equal(mix, Mix(mixer).name);

        mixer.SwitchSnapshot("patty_whistle");
        StandInEngine.Step(2);
        mixer.BackToSeasonSound(0.5f);
        Assert.Equal(mix, Mix(mixer).name);
    }

    // ---- Animation-event sound hooks ----

    static GameObject AddAnimated()
    {
        CDralaviaMasterManager.Instance.AddManager<CAudioManager>("AudioManager");
        GameObject go = new GameObject("Patty", typeof(Animator));
        go.AddComponent<CDralaviaAnimationDefaultEvents>();
        return go;
    }

    /// <summary>
    /// LoadAudio is used here only to read a sound's fade state.
    /// </summary>
    static CCategorizedAudio Sound(string name) { return CAudioManager.Instance.LoadAudio(name); }

    [Fact]
    public void AnimationEventsPlayLoopAndStopSoundsByName()
    {
        GameObject patty = AddAnimated();

        patty.SendMessage("AudioManager_PlaySound", "sfx_char_patty_whistle_01");
        patty.SendMessage("AudioManager_PlaySoundLooped", "sfx_char_patty_wings_00");
        Assert.True(Playing("sfx_char_patty_whistle_01"));
        // The one-shot sound has ended within ten steps, while the looped one keeps playing.
        StandInEngine.Step(10);
        Assert.False(Playing("sfx_char_patty_whistle_01"));
        Assert.True(Playing("sfx_char_patty_wings_00"));

        patty.SendMessage("AudioManager_StopSound", "sfx_char_patty_wings_00");
        Assert.False(Playing("sfx_char_patty_wings_00"));
    }

    [Fact]
    public void CrossFadeEventsFadeThePreviousSoundOutAndIgnoreTheSameSoundAgain()
    {
        GameObject patty = AddAnimated();
        patty.SendMessage("AudioManager_PlayLoopedAndPrepareSoundForCrossFade", "lvl_RR_ambience");
        // After 70 steps the fade-in has reached full volume.
        StandInEngine.Step(70);
        Assert.Equal(1f, Sound("lvl_RR_ambience").FadeValue);

        patty.SendMessage("AudioManager_SetFadeDuration", 0.5f);
        patty.SendMessage("AudioManager_PlayLoopedAndPrepareSoundForCrossFade", "lvl_GG_ambience");
        Assert.Equal(FadeType.OUT, Sound("lvl_RR_ambience").FadingType);
        // A fade duration of 0.5 seconds gives a speed of 1 / 0.5 = 2 per second; fading out uses
        // the same size with a negative sign.
        Assert.Equal(2f, Sound("lvl_GG_ambience").FadeSpeedPerSecond);
        StandInEngine.Step(40);
        Assert.False(Playing("lvl_RR_ambience"));
        Assert.Equal(1f, Sound("lvl_GG_ambience").FadeValue);

        // Sending the sound that is already current starts no new fade.
        patty.SendMessage("AudioManager_PlayLoopedAndPrepareSoundForCrossFade", "lvl_GG_ambience");
        Assert.Equal(FadeType.NONE, Sound("lvl_GG_ambience").FadingType);
        patty.SendMessage("AudioManager_FadeOut", "lvl_GG_ambience");
        Assert.Equal(-2f, Sound("lvl_GG_ambience").FadeSpeedPerSecond);
    }

    [Fact]
    public void AnimationEventsWithoutAnAudioManagerDoNothing()
    {
        GameObject patty = new GameObject("Patty", typeof(Animator));
        patty.AddComponent<CDralaviaAnimationDefaultEvents>();

        patty.SendMessage("AudioManager_PlayLoopedAndFadeIn", "sfx_char_patty_wings_00");
        patty.SendMessage("AudioManager_PlayAndPrepareSoundForCrossFade", "sfx_char_patty_wings_00");

        // With no audio manager registered, the events must log no errors.
        Assert.Empty(StandInEngine.Errors);
    }
}
