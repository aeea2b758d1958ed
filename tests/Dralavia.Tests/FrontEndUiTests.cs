/*
 * Drives the front-end UI through whole-game scenarios and checks what the player would see and
 * hear. Each test boots, loads a screen and feeds key taps and frame or time steps, then asserts
 * on panels, rating children, music volume, the pause flag and InputManager's dialog flag. The
 * constructor registers a builder for the "Reward" scene, so each time that scene loads it gets a
 * CDralaviaReward with two rating zones and a coin label, which the reward tests read through
 * m_Reward. Shared helpers put a save in slot 0 and load the hub, open the pause menu, list
 * visible ratings, and turn U/D/L/R strings into arrow taps.
 */
using System;
using System.Linq;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The reward panel, the pause menu, the prompts, the cheats and watermark, the labels and prompt art.</summary>
public class FrontEndUiTests : FrontEndTest
{
    /// <summary>
    /// Set only when the Reward scene loads and its builder runs, so it stays null until a reward
    /// panel has been opened.
    /// </summary>
    CDralaviaReward m_Reward;

    public FrontEndUiTests()
    {
        // Holds stores the lambda instead of running it now; BuildScene runs it with the Reward
        // scene active, so these objects live in that scene and go away when it unloads.
        Holds("Reward", () => m_Reward = Component<CDralaviaReward>("Reward", null, r =>
        {
            r.m_RewardZone = Rating("Ratings", r.transform);
            r.m_RewardZoneShooter = Rating("RatingsShooter", r.transform);
            r.m_CoinsTxt = Obj("txt_Coins", r.transform, typeof(Text)).GetComponent<Text>();
        }));
    }

    /// <summary>
    /// Builds a zone whose four children are, in order, Best, Good, Fair and None; Shown reads
    /// children 0 to 3, so that order must be kept.
    /// </summary>
    static RectTransform Rating(string name, Transform parent)
    {
        RectTransform zone = Obj(name, parent, typeof(RectTransform)).GetComponent<RectTransform>();
        // The children are made with Hidden, and the expected results show an empty string for a
        // zone the panel never picks, so one child is turned on only when a rating is chosen.
        foreach (string rating in new[] { "Best", "Good", "Fair", "None" }) Hidden(rating, zone);
        return zone;
    }

    /// <summary>A slot in play and the hub as the screen below, with the HUD.</summary>
    static void InTheHub()
    {
        // Shared start for hub tests, with a save at difficulty 2 and story progress 5 in slot 0.
        Boot();
        // The save is put in place before LoadTo, so the hub finds a slot in play when it loads.
        CDralaviaGameDataManager.Instance.SetSaveData(new SaveGameData { Difficulty = 2, StoryProgress = 5 }, 0);
        LoadTo("HUB_Area");
        Assert.NotNull(CDralaviaHUBScreen.Instance);
    }

    /// <summary>
    /// Joins the names of the active children among the first four in order; "Good" means only Good
    /// is on, "" means none is, and two active children would read as "Best,Good".
    /// </summary>
    string Shown(RectTransform zone) { return string.Join(",", Enumerable.Range(0, 4).Select(i => zone.GetChild(i)).Where(c => c.gameObject.activeSelf).Select(c => c.name)); }

    [Fact]
    public void TheRewardCountsTheCoinsUpShowsTheRatingAddsThemAndConfirmClosesIt()
    {
        InTheHub();
        // Starting at 10 points makes the added reward visible as a sum: 10 + 75 = 85.
        Game.SetPoints(10);
        // Nullable, so "callback not yet called" (null) stays distinct from a false answer.
        bool? closed = null;
        Logics.AddLogic<CDralaviaRewardPanel>(new CDralaviaRewardPanelParams(2, 75, false, r => closed = r));
        // The label follows the frames one coin each: after 30 steps it reads 30, and by 90 steps
        // it has stopped at the 75 awarded.
        StandInEngine.Step(30);
        Assert.Equal("30 Coins", m_Reward.m_CoinsTxt.text);
        Assert.True(CAudioManager.Instance.IsPlaying("sfx_ui_score_countup_00"));
        Assert.True(Gui.m_autoSave.activeSelf);
        // While the count runs, the count-up sound plays, the auto-save marker shows and the hub
        // theme is not playing.
        Assert.False(CAudioManager.Instance.IsPlaying("lvl_HA_theme"));

        StandInEngine.Step(60);
        Assert.Equal("75 Coins", m_Reward.m_CoinsTxt.text);
        Assert.Equal("Good", Shown(m_Reward.m_RewardZone));
        Assert.Equal(85, Game.Points);
        Assert.True(Gui.m_btnConfirm.activeSelf);
        // At this point the confirm button is up, but the callback waits for input.
        Assert.Null(closed);

        // The flag is set by hand so the next asserts can show that closing the panel clears it.
        InputManager.Instance.m_dialogOpen = true;
        Tap(KeyCode.Return);
        // Confirming passes true, hides the rating, removes the panel logic and unloads the Reward
        // scene.
        Assert.True(closed);
        Assert.Equal("", Shown(m_Reward.m_RewardZone));
        Assert.False(InputManager.Instance.m_dialogOpen);
        Assert.Null(Logics.GetLogic<CDralaviaRewardPanel>());
        Assert.False(SceneManager.GetSceneByName("Reward").isLoaded);
        NoErrors();
    }

    /// <summary>
    /// Thresholds as traced: 0 rates None, 50 Fair, 100 Good and 101 Best. In shooter mode outside
    /// a bonus level only the shooter zone shows a rating; in a bonus level the main zone is used
    /// even in shooter mode.
    /// </summary>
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
        // One frame per coin, plus five frames of margin, so the count always finishes before the
        // ratings are read.
        StandInEngine.Step(coins + 5);
        Assert.Equal(rating, Shown(m_Reward.m_RewardZone));
        Assert.Equal(shooterRating, Shown(m_Reward.m_RewardZoneShooter));
    }

    /// <summary>
    /// Read from the pause screen on every access rather than cached, because each test builds a
    /// new scene.
    /// </summary>
    static CDralaviaUIPauseNav Pause { get { return Gui.PauseScreen.GetComponent<CDralaviaUIPauseNav>(); } }

    /// <summary>
    /// An entry counts as highlighted when its "Selection" child is active.
    /// </summary>
    static bool Highlighted(int entry) { return Pause.m_buttonsPauseMenu[entry].transform.Find("Selection").gameObject.activeSelf; }

    static Text Message { get { return Gui.m_requester.m_root.transform.Find("msg").GetComponent<Text>(); } }

    /// <summary>The pause button clicked: the game pauses and its splash shows the menu.</summary>
    static void PressPause()
    {
        // The search includes inactive children because the pause screen is hidden until the
        // button is pressed; the one step lets the pause take effect.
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
        // With m_goToMap set, loading "1-1" ends on the world map, which the test later sees
        // replaced by the title screen.
        Game.m_goToMap = true;
        LoadTo("1-1");
        CAudioManager.Instance.SetCategoryVolume(AudioCategory.Music, 0.8f);
        PressPause();
        // Opening the menu takes the music from 0.8 to 0.2; the precision argument compares to
        // three decimal places.
        Assert.Equal(0.2f, CAudioManager.Instance.GetCategoryVolume(AudioCategory.Music), 3);
        Assert.True(Pause.m_switchButtons[0].gameObject.activeSelf);
        Assert.False(Pause.m_switchButtons[1].gameObject.activeSelf);
        Assert.True(Highlighted(0));

        // Down moves the highlight from entry 0 to 1. From there two Up taps land on entry 2, so
        // moving up from the first entry wraps around.
        Tap(KeyCode.DownArrow);
        Assert.True(Highlighted(1) && !Highlighted(0));
        Tap(KeyCode.UpArrow, KeyCode.UpArrow);
        Assert.True(Highlighted(2));
        // On the map, entry 2 hides the pause menu and asks the title question, marking a dialog
        // as open.
        Tap(KeyCode.Return);
        Assert.False(Gui.PauseScreen.activeSelf);
        Assert.True(Gui.m_requester.m_root.activeSelf);
        Assert.Equal("Return to the title screen?", Message.text);
        Assert.True(InputManager.Instance.m_dialogOpen);

        // The question starts on No; one arrow tap moves to Yes before Return confirms. Right does
        // the same in the world-map question below.
        Tap(KeyCode.LeftArrow, KeyCode.Return);
        Assert.False(Gui.m_requester.m_root.activeSelf);
        // Two seconds leave room for the scene change to finish before the title screen is
        // checked.
        Seconds(2f);
        Assert.Null(CDralaviaWorldMap.Instance);
        Assert.NotNull(CDralaviaMenuTitleScreen.Instance);
        // Leaving through the dialog puts the music back at the 0.8 set before pausing and clears
        // the pause.
        Assert.Equal(0.8f, CAudioManager.Instance.GetCategoryVolume(AudioCategory.Music), 3);
        Assert.False(Game.Paused);
        NoErrors();
    }

    [Fact]
    public void BackToTheMapIsRefusedInTheHubAndTheMenuStaysOpenUntilResumed()
    {
        InTheHub();
        PressPause();
        // In the hub the second switch button shows and the back-to-map label uses the disabled
        // font.
        Assert.True(Pause.m_switchButtons[1].gameObject.activeSelf);
        Assert.Same(Pause.m_fontDisable, Pause.m_txtBackToWorldMap.font);
        // Choosing entry 2 here asks nothing: no requester opens, the menu stays up and the hub
        // stays loaded.
        Tap(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Assert.False(Gui.m_requester.m_root.activeSelf);
        Assert.True(Gui.PauseScreen.activeSelf);
        Assert.NotNull(CDralaviaHUBScreen.Instance);

        Tap(KeyCode.DownArrow, KeyCode.Return);
        Assert.False(Game.Paused);
        Assert.False(Gui.PauseScreen.activeSelf);
        // Resuming ends the pause, hides the menu and leaves the music at full volume.
        Assert.Equal(1f, CAudioManager.Instance.GetCategoryVolume(AudioCategory.Music));
    }

    [Fact]
    public void BackToTheMapFromAnotherScreenAsksAndOnYesGoesToTheMapWithTheMusicRestored()
    {
        Boot();
        // Wedding is neither map nor hub, so the back-to-map entry is enabled with the normal
        // font.
        LoadTo("Wedding");
        PressPause();
        Assert.Same(Pause.m_fontNormal, Pause.m_txtBackToWorldMap.font);
        Tap(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Assert.Equal("Return to the world map?", Message.text);
        // The volume before ducking is kept on LevelSelector so it can be restored after the scene
        // change.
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
        // Up from entry 0 wraps to entry 2, which asks the title question on the map.
        Tap(KeyCode.UpArrow, KeyCode.Return);
        Assert.True(Gui.m_requester.m_root.activeSelf);
        // Return without an arrow answers the default No.
        Tap(KeyCode.Return);
        Assert.False(Gui.m_requester.m_root.activeSelf);
        // The music is restored at once, but the dialog flag holds input for a short while and
        // clears within half a second; the map stays loaded.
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
        // Entry 1 opens the settings menu; two steps let it appear while the pause screen hides.
        Tap(KeyCode.DownArrow, KeyCode.Return);
        StandInEngine.Step(2);
        Assert.NotNull(CDralaviaSettingsMenu.Instance);
        Assert.NotNull(Settings);
        Assert.False(Gui.PauseScreen.activeSelf);

        // Backspace closes the settings and brings the pause screen back.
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
        // Restarting from the pause menu also unpauses.
        Gui.m_HUD_UI.GetComponent<LevelSelector>().RestartLevel();
        StandInEngine.Step();
        Assert.False(Game.Paused);
        Assert.Equal("Hub_Area", SceneManager.GetActiveScene().name);
        // Exactly two scenes are open after the reload.
        Assert.Equal(1, SceneManager.sceneCount - 1);

        // A FinishLevel on a bare GameObject is enough to load the level named in LevelName; the
        // two seconds cover the transition.
        FinishLevel finish = new GameObject("Finish").AddComponent<FinishLevel>();
        finish.LevelName = "1-1_Revolving_River_Lorin";
        finish.TriggerButtonAction();
        Seconds(2f);
        Assert.Equal("1-1_Revolving_River_Lorin", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheSystemInfoShowsItsMessageHidesTheObjectsAndCallsBackWithTheChoice()
    {
        InTheHub();
        CDralaviaSystemInfo info = Gui.m_systemInfoPanel;
        GameObject sign = new GameObject("TreelingSign");
        var answers = new System.Collections.Generic.List<bool>();
        // The value 3 fills the message's placeholder, and each object passed in is hidden while
        // the panel is open.
        info.ShowSystemInfo(CDralaviaSystemInfo.InfoType.TreelingPlant, answers.Add, 3, new[] { sign });
        Assert.True(info.m_root.activeSelf);
        Assert.Equal("Easy 3%", info.m_msgText.text);
        // Confirm and abort show, skip does not, and the abort label reads "No".
        Assert.True(Gui.m_btnConfirm.activeSelf && Gui.m_btnAbort.activeSelf && !Gui.m_btnSkip.activeSelf);
        Assert.Equal("No", Gui.m_btnAbort.GetComponent<Text>().text);
        Assert.False(sign.activeSelf);
        Assert.True(InputManager.Instance.m_dialogOpen);

        // Other keys, such as I, leave the panel open.
        Tap(KeyCode.I);
        Assert.True(info.m_root.activeSelf);
        // Backspace answers false, shows the hidden objects again and takes the confirm button
        // down.
        Tap(KeyCode.Backspace);
        Assert.Equal(new[] { false }, answers);
        Assert.True(sign.activeSelf);
        Assert.False(Gui.m_btnConfirm.activeSelf);

        // A value of -1 leaves "{0}" unfilled, and a null object list is accepted.
        info.ShowSystemInfo(CDralaviaSystemInfo.InfoType.TreelingPlant, answers.Add, -1, null);
        Assert.Equal("Easy {0}%", info.m_msgText.text);
        Tap(KeyCode.Return);
        Assert.Equal(new[] { false, true }, answers);
        Assert.False(info.m_root.activeSelf);
    }

    [Fact]
    public void TheAutoSaveNoticeOffersNoChoiceAndAnswersNoOnConfirm()
    {
        InTheHub();
        CDralaviaUIRequester requester = Gui.m_requester;
        var answers = new System.Collections.Generic.List<string>();
        // 22 and 20 are passed through as given; the callback gets both the answer and the request
        // type.
        requester.ShowRequest(CDralaviaUIRequester.RequestType.AutoSave, 22, 20, (yes, type) => answers.Add(yes + " " + type));
        Assert.True(Game.Paused);
        // An auto-save request pauses the game and uses frame 1 instead of frame 0, with the Yes
        // choice hidden.
        Assert.True(requester.m_frames[1].activeSelf && !requester.m_frames[0].activeSelf);
        Assert.False(requester.m_yesSelection.transform.parent.gameObject.activeSelf);

        // Left cannot select the hidden Yes, so Return answers false.
        Tap(KeyCode.LeftArrow);
        Assert.False(requester.m_yesSelection.activeSelf);
        Tap(KeyCode.Return);
        Assert.Equal(new[] { "False AutoSave" }, answers);
        Assert.False(Game.Paused);
        // The dialog flag clears within 0.2 seconds of closing.
        Seconds(0.2f);
        Assert.False(InputManager.Instance.m_dialogOpen);
    }

    [Fact]
    public void ARequestWithoutPlayerActionsClosesAsNo()
    {
        InTheHub();
        var answers = new System.Collections.Generic.List<bool>();
        Gui.m_requester.ShowRequest(CDralaviaUIRequester.RequestType.DeleteSlot, 22, 20, (yes, type) => answers.Add(yes));
        // With player actions removed while the request is open, the next frame closes it and
        // answers false.
        InputManager.Instance.m_playerActions = null;
        StandInEngine.Step();
        Assert.Equal(new[] { false }, answers);
        Assert.False(Gui.m_requester.m_root.activeSelf);
    }

    static void Type(string code)
    {
        // U, D and L map to their arrows; any other character, R included, becomes Right.
        foreach (char c in code)
            Tap(c == 'U' ? KeyCode.UpArrow : c == 'D' ? KeyCode.DownArrow : c == 'L' ? KeyCode.LeftArrow : KeyCode.RightArrow);
    }

    [Fact]
    public void CheatCodesTypedOnTheTitleSetTheirFlagsAndTheMapAppliesThemOnce()
    {
        // The cheat listener is added to TitleScene each time it loads.
        Holds("TitleScene", () => new GameObject("Cheats").AddComponent<CDralaviaGameCheats>());
        Program.CreateBootScene();
        Game.m_unlockAllLvl = true;
        // Booting clears m_unlockAllLvl within three frames, so its later true value comes only
        // from the cheats.
        StandInEngine.Step(3);
        Assert.False(Game.m_unlockAllLvl);
        // The cheats are applied to slot 1, which is read back at the end.
        CDralaviaGameDataManager.Instance.SetSaveData(new SaveGameData { Difficulty = 1, StoryProgress = 5 }, 1);

        // The first sequence sets the gold flag; together, the three that follow set hearts, map
        // and potions, but not the melody flag.
        Type("UUUURLUDRRLLUDUDUUDD");
        Assert.True(Game.m_goldCheat);
        Type("LRLRDUDULLRRDDUU");
        Type("LLLRDDDURRRLUUUD");
        Type("UDLRUDLRUDLRUDLR");
        Assert.True(Game.m_allHearts && Game.m_mapUnlocked && Game.m_potionsUnlocked);
        Assert.False(Game.m_melodieCheat);

        Game.m_goToMap = true;
        // Loading through the map applies each set flag once: 99999 points, five hearts and the
        // potion unlock, all levels unlocked, and every flag cleared again.
        LoadTo("2-1");
        Assert.Equal(99999, Game.Points);
        Assert.Equal(5, CDralaviaGameDataManager.Instance.HeartUpgrade);
        Assert.True(CDralaviaGameDataManager.Instance.UnlockPotion);
        Assert.True(Game.m_unlockAllLvl);
        Assert.False(Game.m_goldCheat || Game.m_allHearts || Game.m_mapUnlocked || Game.m_potionsUnlocked);
        var saved = new SaveGameData();
        // The assert runs inside the read callback, checking that the slot loads cleanly.
        CSaveDataManager.Instance.ReadDataFromSlot("User", 1, saved, (n, sl, r, d) => Assert.Equal(LoadDataResult.Ok, r));
        Assert.Equal(5, saved.HeartUpgrade);

        // With the flags cleared, a second CheckCheats leaves the points alone.
        Game.SetPoints(7);
        Game.CheckCheats();
        Assert.Equal(7, Game.Points);
    }

    [Fact]
    public void TheMelodyCodeSwapsTheTitleMusicForTheFinalBossTheme()
    {
        Holds("TitleScene", () => new GameObject("Cheats").AddComponent<CDralaviaGameCheats>());
        Boot();
        // After 0.2 seconds the title theme is playing and no final-boss theme object exists.
        Seconds(0.2f);
        Assert.True(CAudioManager.Instance.IsPlaying("lvl_main_theme"));
        Assert.Null(GameObject.Find("lvl_Boss_Final_theme"));
        // Typing the melody code stops the title theme and creates a GameObject named after the
        // final-boss theme.
        Type("LRDULLRRDDUULRDU");
        Assert.True(Game.m_melodieCheat);
        Assert.False(CAudioManager.Instance.IsPlaying("lvl_main_theme"));
        Assert.NotNull(GameObject.Find("lvl_Boss_Final_theme"));
    }

    [Fact]
    public void TheWatermarkCarriesTheLanguageAndTheDemoMarksAlignByDestination()
    {
        Boot();
        Text usk = Hidden("USK", null, typeof(Text)).GetComponent<Text>();
        // On creation the watermark writes its text, a space and the two-letter language code into
        // the USK label, then hides it, even though the setup had turned it on.
        Component<CDralaviaCheats>("Watermark", null, c => { c.m_uskText = usk; c.m_waterMarkText = "PREVIEW"; usk.gameObject.SetActive(true); });
        Assert.Equal("PREVIEW en", usk.text);
        Assert.False(usk.gameObject.activeSelf);

        Text demo = Obj("Demo", null, typeof(Text)).GetComponent<Text>();
        DemoWaterMark mark = Component<DemoWaterMark>("DemoMark", null, d => { d.m_Demo = demo; d.m_USK = usk; });
        // The new DemoWaterMark registers itself as the instance.
        Assert.Same(mark, DemoWaterMark.Instance);
        Game.m_goToMap = true;
        // RefreshMark aligns by m_goToMap: when it is true the demo mark goes lower-center and the
        // USK label upper-left; when it is false the demo mark goes lower-left.
        mark.RefreshMark();
        Assert.Equal(TextAnchor.LowerCenter, demo.alignment);
        Assert.Equal(TextAnchor.UpperLeft, usk.alignment);
        Game.m_goToMap = false;
        mark.RefreshMark();
        Assert.Equal(TextAnchor.LowerLeft, demo.alignment);
    }

    [Fact]
    public void LabelsReadTheirTextAndThePromptArtIsTheKeyboardsWithoutAPad()
    {
        Boot();
        Text label = Component<CDralaviaSetXmlText>("txt_Delete", null, t => { t.m_textID = 19; t.gameObject.AddComponent<Text>(); }).GetComponent<Text>();
        CDralaviaOISwitchObject prompt = Component<CDralaviaOISwitchObject>("PromptArt", null, o =>
        {
            o.m_psObj = Obj("PS4", o.transform);
            o.m_nintendoObj = Obj("Switch", o.transform);
            o.m_xBoxObj = Hidden("Xbox", o.transform);
        });
        var pc = new Sprite { name = "key_enter" };
        CDralaviaSwitchImage image = Component<CDralaviaSwitchImage>("ConfirmArt", null, i =>
        {
            i.m_pcImage = pc;
            i.m_xBoxImage = new Sprite { name = "pad_a" };
            i.m_findImageInChild = true;
            Obj("Icon", i.transform, typeof(Image));
        });
        // Two frames let the label, the prompt art and the image set themselves up.
        StandInEngine.Step(2);

        // Text ID 19 fills the label from the loaded texts.
        Assert.Equal("Delete this save game?", label.text);
        // With no pad in use, the prompt object shown is the one set as m_xBoxObj, and the PS4 and
        // Switch objects are hidden.
        Assert.True(prompt.m_xBoxObj.activeSelf);
        Assert.False(prompt.m_psObj.activeSelf || prompt.m_nintendoObj.activeSelf);
        // The keyboard sprite is chosen, and because m_findImageInChild is set, m_image is the
        // child Image.
        Assert.Same(pc, image.GetComponentInChildren<Image>().sprite);
        Assert.Same(image.GetComponentInChildren<Image>(), image.m_image);
    }
}
