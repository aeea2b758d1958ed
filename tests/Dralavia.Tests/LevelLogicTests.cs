using System;
using System.Collections.Generic;
using System.Linq;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The level scenes: a level is entered as the game enters it, through the loading screen's router,
/// which adds the HUD logic and the level's logic; each scene's objects (not written) are built into
/// it when it loads, as the scene holds them.
/// </summary>
public abstract class LevelTest : GameTest
{
    protected LevelTest()
    {
        Holds("LoadingScreen", () => new GameObject("LevelLogic").AddComponent<CDralaviaLevelLogic>());
        Holds("HUD", () =>
        {
            CDralaviaGUIManager gui = LevelFixture.Hud();
            // the HUD parts the scene's GUI manager holds in its inspector
            gui.m_HUD_UI = GameObject.Find("HUD_UI");
            gui.HealthUI = gui.m_HUD_UI.GetComponentInChildren<CDralaviaUIHealth>();
            gui.ManaBarUI = gui.m_HUD_UI.GetComponentInChildren<CDralaviaUIMana>();
            gui.ArrowUI = gui.m_HUD_UI.GetComponentInChildren<CDralaviaUIArrows>();
            gui.PotionUI = gui.m_HUD_UI.GetComponentInChildren<CDralaviaUIPotion>();
            new GameObject("LoadingScreen", typeof(Image));
            new GameObject("Canvas", typeof(Canvas)).AddComponent<CUGuiScreen>();
        });
    }

    protected static CDralaviaGameManager Game { get { return CDralaviaGameManager.GetInstance(); } }
    protected static CDralaviaGUIManager Gui { get { return CDralaviaGUIManager.GetInstance(); } }
    protected static CLogicManager Logics { get { return CLogicManager.Instance; } }
    protected static CAudioManager Audio { get { return CAudioManager.Instance; } }

    protected static void Seconds(float seconds) { StandInEngine.Step((int)Math.Ceiling(seconds * 60f)); }

    /// <summary>The player of the level scene last built.</summary>
    protected CDralaviaCharacterBehavior BuiltPlayer;

    /// <summary>The season cameras of the level scene last built.</summary>
    protected CDralaviaCameraManager BuiltCameras;

    /// <summary>
    /// A level scene as the fixture's level holds it (level manager, ground of both seasons, the
    /// player, a start checkpoint, the season manager), with the season cameras (the start camera
    /// showing x -2.7 to 18.7 and y -3 to 9); more is added by fill.
    /// </summary>
    protected void HoldsLevel(string scene, Action fill = null, float startX = 0f, float startY = 1f)
    {
        Holds(scene, () => LevelFixture.LoadScene(() =>
        {
            LevelFixture.LevelManager();
            LevelFixture.Ground(new Vector3(0f, -0.5f, 0f), new Vector2(40f, 1f));
            LevelFixture.Ground(new Vector3(0f, -0.5f, 0f), new Vector2(40f, 1f), LevelFixture.PlatformsB);
            BuiltPlayer = LevelFixture.Player(new Vector3(startX, startY, 0f));
            LevelFixture.CheckPoint<CDralaviaCheckPoint>("Start", new Vector3(startX, startY, 0f), 0);
            LevelFixture.Seasons();
            BuiltCameras = LevelFixture.Cameras();
            Camera view = BuiltCameras.CameraStart;
            view.orthographic = true;
            view.orthographicSize = 6f;
            view.transform.position = new Vector3(8f, 3f, -10f);
            if (fill != null) fill();
        }));
    }

    /// <summary>
    /// Boot, then the point set and the loading screen added, until the router has added and started
    /// the destination. Coming from the map, the HUD's logic runs already (the map had it added);
    /// otherwise the router adds it with the level.
    /// </summary>
    protected static void Enter(string point, Action beforeLoad = null, bool fromMap = true)
    {
        LevelFixture.Boot();
        CDralaviaAudioMixer mixer = CDralaviaAudioMixer.Instance;
        mixer.m_audioSnapshots = mixer.m_audioSnapshots.Concat(new[] { new UnityEngine.Audio.AudioMixerSnapshot { name = "boss_death" } }).ToArray();
        if (beforeLoad != null) beforeLoad();
        if (fromMap)
        {
            Logics.AddLogic<CDralaviaHUDLoader>(new HUDLogicParams());
            StandInEngine.Step(2);
        }
        Game.m_currentWorldMapPoint = point;
        Logics.AddLogic<CDralaviaLoadingScene>();
        Seconds(1.2f);
    }
}

/// <summary>The level logics.</summary>
public class LevelLogicTests : LevelTest
{
    [Fact]
    public void ANormalLevelStartsAsTheCurrentLogicWithPlatformInputTheHudAndItsMusicAndEndsWithItsScene()
    {
        HoldsLevel("1-1_Revolving_River_Lorin");
        Enter("1-1", () => InputManager.Instance.m_playerActions.m_isShooter = true);

        CDralaviaRevolvingRiver level = CDralaviaRevolvingRiver.Instance;
        Assert.NotNull(level);
        Assert.Same(level, Game.m_CurrentLogic);
        Assert.False(InputManager.Instance.m_playerActions.m_isShooter);
        Assert.True(Gui.m_HUD_UI.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(Audio.IsPlaying("lvl_RR_theme"));
        Assert.True(Audio.IsPlaying("lvl_RR_ambience"));

        Logics.RemoveLogic(level);
        StandInEngine.Step();
        Assert.Null(CDralaviaRevolvingRiver.Instance);
        Assert.False(Audio.IsPlaying("lvl_RR_theme"));
        Assert.False(SceneManager.GetSceneByName("1-1_Revolving_River_Lorin").isLoaded);
        Assert.Empty(StandInEngine.Errors);
    }

    [Fact]
    public void WindyWindmillsKillsThePlayerWhoLeavesTheBandOnceAndLeakyLakeClearsTheLadderState()
    {
        HoldsLevel("3-1_Windy_Windmills_Level_Davor", null, 3f);
        HoldsLevel("4-2_Leaky_Lake_Rupert");
        Enter("3-1");
        var player = (CDralaviaCharacterBehavior)Game.Player;
        player.transform.position = new Vector3(5f, 1f, 0f);
        StandInEngine.Step(2);
        Assert.False(player.BehaviorState.IsDead);

        player.transform.position = new Vector3(11.5f, 1f, 0f);
        StandInEngine.Step();
        Assert.True(player.BehaviorState.IsDead);
        Assert.Equal(0, player.Health);

        Logics.RemoveLogic(CDralaviaWindyWindmills.Instance);
        player.LadderDown = true;
        Game.m_currentWorldMapPoint = "4-2";
        Logics.AddLogic<CDralaviaLoadingScene>();
        Seconds(1.2f);
        Assert.NotNull(CDralaviaLeakyLake.Instance);
        Assert.False(Game.Player.LadderDown);
    }

    [Fact]
    public void AShooterLevelTurnsShooterInputOnAndTrickyTreetopsHidesTheLoadingScreenASecondAfterItsStart()
    {
        HoldsLevel("2-2_Tricky_Treetops_Pell");
        Enter("2-2", null, false);

        Assert.Same(CDralaviaTrickyTreetops.Instance, Game.m_CurrentLogic);
        Assert.True(InputManager.Instance.m_playerActions.m_isShooter);
        Assert.True(Audio.IsPlaying("lvl_TT_theme"));
        GameObject loading = CDralaviaHUDLoader.Instance.m_loadingScreen;
        Assert.True(loading.activeSelf);
        Seconds(0.7f);
        Assert.True(loading.activeSelf);
        Seconds(0.4f);
        Assert.False(loading.activeSelf);
        Assert.False(loading.GetComponent<Image>().enabled);
    }

    [Fact]
    public void ABonusLevelIsFlaggedWithoutManaBarArrowAndPotionUiUntilItEnds()
    {
        HoldsLevel("1-4_Bonus_Level_Spring");
        Enter("1-4");

        Assert.Same(CDralaviaBonusLevelSpring.Instance, Game.m_CurrentLogic);
        Assert.True(Game.m_isBolusLvl);
        Assert.True(Audio.IsPlaying("lvl_Bonus_theme"));
        RectTransform bar = CDralaviaUpgradeSeasonbar.Instance.GetComponent<RectTransform>();
        Assert.Equal(new Vector2(2.344f, 0.25f), bar.sizeDelta);
        new GameObject("SecondUpgradeBar").AddComponent<CDralaviaUpgradeSeasonbar>();
        Assert.Same(bar, CDralaviaUpgradeSeasonbar.Instance.GetComponent<RectTransform>());
        Assert.False(Gui.ArrowUI.ArrowUI.enabled);
        Assert.False(Gui.PotionUI.PotionUI.enabled);

        Logics.RemoveLogic(CDralaviaBonusLevelSpring.Instance);
        StandInEngine.Step();
        Assert.False(Game.m_isBolusLvl);
        Assert.False(Audio.IsPlaying("lvl_Bonus_theme"));
    }

    [Fact]
    public void ABossLevelHoldsThePlayerForItsIntroAndTheWitchLevelFlagsTheWitchFightWhileItRuns()
    {
        HoldsLevel("0-3_Withering_Witch");
        Enter("0-3");

        Assert.Same(CDralaviaWitheringWitch.Instance, Game.m_CurrentLogic);
        Assert.True(InputManager.Instance.m_dialogOpen);
        Assert.True(InputManager.Instance.m_witchFigth);
        Assert.False(InputManager.Instance.m_playerActions.m_isShooter);

        Logics.RemoveLogic(CDralaviaWitheringWitch.Instance);
        StandInEngine.Step();
        Assert.False(InputManager.Instance.m_witchFigth);
        Assert.False(SceneManager.GetSceneByName("0-3_Withering_Witch").isLoaded);
    }
}
