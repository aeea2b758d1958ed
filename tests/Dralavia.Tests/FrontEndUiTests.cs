using System;
using System.Linq;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 12 to 16: the reward panel, the pause menu, the prompts, the cheats and watermark, the labels and prompt art.</summary>
public class FrontEndUiTests : FrontEndTest
{
    CDralaviaReward m_Reward;

    public FrontEndUiTests()
    {
        Holds("Reward", () => m_Reward = Component<CDralaviaReward>("Reward", null, r =>
        {
            r.m_RewardZone = Rating("Ratings", r.transform);
            r.m_RewardZoneShooter = Rating("RatingsShooter", r.transform);
            r.m_CoinsTxt = Obj("txt_Coins", r.transform, typeof(Text)).GetComponent<Text>();
        }));
    }

    static RectTransform Rating(string name, Transform parent)
    {
        RectTransform zone = Obj(name, parent, typeof(RectTransform)).GetComponent<RectTransform>();
        foreach (string rating in new[] { "Best", "Good", "Fair", "None" }) Hidden(rating, zone);
        return zone;
    }

    /// <summary>A slot in play and the hub as the screen below, with the HUD.</summary>
    static void InTheHub()
    {
        Boot();
        CDralaviaGameDataManager.Instance.SetSaveData(new SaveGameData { Difficulty = 2, StoryProgress = 5 }, 0);
        LoadTo("HUB_Area");
        Assert.NotNull(CDralaviaHUBScreen.Instance);
    }

    string Shown(RectTransform zone) { return string.Join(",", Enumerable.Range(0, 4).Select(i => zone.GetChild(i)).Where(c => c.gameObject.activeSelf).Select(c => c.name)); }

    // Job 12

    [Fact]
    public void TheRewardCountsTheCoinsUpShowsTheRatingAddsThemAndConfirmClosesIt()
    {
        InTheHub();
        Game.SetPoints(10);
        bool? closed = null;
        Logics.AddLogic<CDralaviaRewardPanel>(new CDralaviaRewardPanelParams(2, 75, false, r => closed = r));
        StandInEngine.Step(30);
        Assert.Equal("30 Coins", m_Reward.m_CoinsTxt.text);
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ui_score_countup_00"));
        Assert.True(Gui.m_autoSave.activeSelf);
        Assert.False(CAudioManager.Instance.IsPlaying("lvl_HA_theme"));

        StandInEngine.Step(60);
        Assert.Equal("75 Coins", m_Reward.m_CoinsTxt.text);
        Assert.Equal("Good", Shown(m_Reward.m_RewardZone));
        Assert.Equal(85, Game.Points);
        Assert.True(Gui.m_btnConfirm.activeSelf);
        Assert.Null(closed);

        InputManager.Instance.m_dialogOpen = true;
        Tap(KeyCode.Return);
        Assert.True(closed);
        Assert.Equal("", Shown(m_Reward.m_RewardZone));
        Assert.False(InputManager.Instance.m_dialogOpen);
        Assert.Null(Logics.GetLogic<CDralaviaRewardPanel>());
        Assert.False(SceneManager.GetSceneByName("Reward").isLoaded);
        NoErrors();
    }

    [Theory]
    [InlineData(0, false, false, "None", "")]
    [InlineData(50, false, false, "Fair", "")]
    [InlineData(101, false, false, "Best", "")]
    [InlineData(100, true, false, "", "Good")]
    [InlineData(100, true, true, "Good", "")]
    public void TheRatingFollowsTheCoinsOnTheShooterPanelOutsideBonusLevels(int coins, bool shooter, bool bonus, string rating, string shooterRating)
    {
        InTheHub();
        InputManager.Instance.m_playerActions.m_isShooter = shooter;
        Logics.AddLogic<CDralaviaRewardPanel>(new CDralaviaRewardPanelParams(1, coins, bonus, r => { }));
        StandInEngine.Step(coins + 5);
        Assert.Equal(rating, Shown(m_Reward.m_RewardZone));
        Assert.Equal(shooterRating, Shown(m_Reward.m_RewardZoneShooter));
    }

    // Job 13

    static CDralaviaUIPauseNav Pause { get { return Gui.PauseScreen.GetComponent<CDralaviaUIPauseNav>(); } }

    static bool Highlighted(int entry) { return Pause.m_buttonsPauseMenu[entry].transform.Find("Selection").gameObject.activeSelf; }

    static Text Message { get { return Gui.m_requester.m_root.transform.Find("msg").GetComponent<Text>(); } }

    /// <summary>The pause button clicked: the game pauses and its splash shows the menu.</summary>
    static void PressPause()
    {
        Gui.PauseScreen.GetComponentInChildren<PauseButton>(true).PauseButtonAction();
        StandInEngine.Step();
        Assert.True(Game.Paused);
        Assert.True(Gui.PauseScreen.activeSelf);
    }

    [Fact]
    public void ThePauseMenuOnTheMapDucksTheMusicMovesItsHighlightAndGoesBackToTheTitleWhenConfirmed()
    {
        Boot();
        CDralaviaGameDataManager.Instance.SetSaveData(new SaveGameData { Difficulty = 2, StoryProgress = 5 }, 0);
        Game.m_goToMap = true;
        LoadTo("1-1");
        CAudioManager.Instance.SetCategoryVolume(AudioCategory.Music, 0.8f);
        PressPause();
        Assert.Equal(0.2f, CAudioManager.Instance.GetCategoryVolume(AudioCategory.Music), 3);
        Assert.True(Pause.m_switchButtons[0].gameObject.activeSelf);
        Assert.False(Pause.m_switchButtons[1].gameObject.activeSelf);
        Assert.True(Highlighted(0));

        Tap(KeyCode.DownArrow);
        Assert.True(Highlighted(1) && !Highlighted(0));
        Tap(KeyCode.UpArrow, KeyCode.UpArrow);
        Assert.True(Highlighted(2));
        Tap(KeyCode.Return);
        Assert.False(Gui.PauseScreen.activeSelf);
        Assert.True(Gui.m_requester.m_root.activeSelf);
        Assert.Equal("Return to the title screen?", Message.text);
        Assert.True(InputManager.Instance.m_dialogOpen);

        Tap(KeyCode.LeftArrow, KeyCode.Return);
        Assert.False(Gui.m_requester.m_root.activeSelf);
        Seconds(2f);
        Assert.Null(CDralaviaWorldMap.Instance);
        Assert.NotNull(CDralaviaMenuTitleScreen.Instance);
        Assert.Equal(0.8f, CAudioManager.Instance.GetCategoryVolume(AudioCategory.Music), 3);
        Assert.False(Game.Paused);
        NoErrors();
    }

    [Fact]
    public void BackToTheMapIsRefusedInTheHubAndTheMenuStaysOpen()
    {
        InTheHub();
        PressPause();
        Assert.True(Pause.m_switchButtons[1].gameObject.activeSelf);
        Assert.Same(Pause.m_fontDisable, Pause.m_txtBackToWorldMap.font);
        Tap(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Assert.False(Gui.m_requester.m_root.activeSelf);
        Assert.True(Gui.PauseScreen.activeSelf);
        Assert.NotNull(CDralaviaHUBScreen.Instance);

        Tap(KeyCode.Backspace);
        Assert.False(Game.Paused);
        Assert.False(Gui.PauseScreen.activeSelf);
    }

    [Fact]
    public void BackToTheMapFromAnotherScreenAsksAndOnYesGoesToTheMapWithTheMusicRestored()
    {
        Boot();
        LoadTo("Wedding");
        PressPause();
        Assert.Same(Pause.m_fontNormal, Pause.m_txtBackToWorldMap.font);
        Tap(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Assert.Equal("Return to the world map?", Message.text);
        Assert.Equal(1f, Gui.m_HUD_UI.GetComponent<LevelSelector>().m_originalMusicVolume);

        Tap(KeyCode.RightArrow, KeyCode.Return);
        Seconds(2f);
        Assert.Null(CDralaviaMarryMe.Instance);
        Assert.NotNull(CDralaviaWorldMap.Instance);
        Assert.Equal(1f, CAudioManager.Instance.GetCategoryVolume(AudioCategory.Music));
        NoErrors();
    }

    [Fact]
    public void NoToTheTitleQuestionRestoresTheMusicAndFreesTheInputAfterAMoment()
    {
        Boot();
        Game.m_goToMap = true;
        LoadTo("1-1");
        CAudioManager.Instance.SetCategoryVolume(AudioCategory.Music, 0.6f);
        PressPause();
        Tap(KeyCode.UpArrow, KeyCode.Return);
        Assert.True(Gui.m_requester.m_root.activeSelf);
        Tap(KeyCode.Return);
        Assert.False(Gui.m_requester.m_root.activeSelf);
        Assert.Equal(0.6f, CAudioManager.Instance.GetCategoryVolume(AudioCategory.Music), 3);
        Assert.True(InputManager.Instance.m_dialogOpen);
        Seconds(0.5f);
        Assert.False(InputManager.Instance.m_dialogOpen);
        Assert.NotNull(CDralaviaWorldMap.Instance);
    }

    [Fact]
    public void ControlsInThePauseMenuOpenTheSettingsOverTheGame()
    {
        InTheHub();
        PressPause();
        Tap(KeyCode.DownArrow, KeyCode.Return);
        StandInEngine.Step(2);
        Assert.NotNull(CDralaviaSettingsMenu.Instance);
        Assert.NotNull(Settings);
        Assert.False(Gui.PauseScreen.activeSelf);

        Tap(KeyCode.Backspace);
        StandInEngine.Step(2);
        Assert.Null(CDralaviaSettingsMenu.Instance);
        Assert.True(Gui.PauseScreen.activeSelf);
    }

    [Fact]
    public void RestartReloadsTheScreenAndAFinishSwitchLoadsItsLevel()
    {
        InTheHub();
        PressPause();
        Gui.m_HUD_UI.GetComponent<LevelSelector>().RestartLevel();
        Assert.False(Game.Paused);
        Assert.Equal("Hub_Area", SceneManager.GetActiveScene().name);
        Assert.Equal(1, SceneManager.sceneCount - 1);

        FinishLevel finish = new GameObject("Finish").AddComponent<FinishLevel>();
        finish.LevelName = "1-1_Revolving_River_Lorin";
        finish.TriggerButtonAction();
        Seconds(2f);
        Assert.Equal("1-1_Revolving_River_Lorin", SceneManager.GetActiveScene().name);
    }
}
