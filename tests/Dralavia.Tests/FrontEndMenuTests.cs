/*
 * Drives the front end's main menu, save-slot menu and settings menu through simulated key taps,
 * and checks the game state each path leaves behind. The constructor registers builders for the
 * PlayMenu and MainMenu scene objects, and the two navigation components are kept in fields for
 * assertions. Each test either boots to the main menu or uses ToSlots. ToSlots writes slots
 * through the save manager and reloads them into the game manager before the slot list is shown.
 * Save and Saved go straight to CSaveDataManager under the "User" name, so tests can check what
 * was really stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;


/// <summary>The main menu, the save-slot menu and the settings.</summary>
public class FrontEndMenuTests : FrontEndTest
{
    /// <summary>
    /// Set when the MainMenu scene builder runs. It stays null in tests that never reach the main
    /// menu.
    /// </summary>
    CDralaviaMainMenuNav m_Main;

    /// <summary>
    /// Set when the PlayMenu scene builder runs. SlotText reads the same objects by name instead.
    /// </summary>
    CDralaviaPlayMenuNav m_Slots;

    public FrontEndMenuTests()
    {
        // Component fills the fields while the object is still inactive, so everything below is in
        // place before the component is activated.
        Holds("PlayMenu", () => m_Slots = Component<CDralaviaPlayMenuNav>("SlotsNav", null, n =>
        {
            n.m_btnTextIdConfirm = 22;
            n.m_btnTextIdAbort = 20;
            n.m_root = Obj("Slots", n.transform);
            // Four slot rows named Slot0 to Slot3, shown from the start. SlotText looks them up by
            // these names.
            n.m_menuSlots = SlotGroup(n.m_root.transform, "SlotList", true, "Slot0", "Slot1", "Slot2", "Slot3");
            foreach (GameObject slot in n.m_menuSlots.m_buttons)
            {
                // Each slot row gets the progress label that SlotText reads, and a background
                // image.
                Obj("txt_Progress", slot.transform, typeof(Text));
                Obj("img_BG", slot.transform, typeof(Image));
            }
            // The new-game choices are ordered Play, Easy, Normal, Hard. The first test relies on
            // this: the preselected entry is index 2, and one Down reaches index 3.
            n.m_menuNewGame = SlotGroup(n.transform, "NewGame", false, "btn_Play", "btn_Easy", "btn_Normal", "btn_Hard");
            n.m_menuNewGame.m_frame = Hidden("Frame", n.m_menuNewGame.m_rootObject.transform);
            n.m_menuContinue = SlotGroup(n.transform, "Continue", false, "btn_Continue", "btn_Delete");
            n.m_newGame = new Sprite { name = "slot_new" };
            n.m_usedSlot = new Sprite { name = "slot_used" };
            n.m_autoSave = Hidden("AutoSaveInfo", n.transform);
        }));
        Holds("MainMenu", () => m_Main = Component<CDralaviaMainMenuNav>("MenuNav", null, n =>
        {
            n.m_btnTextIdConfirm = 22;
            n.m_menuMain = Group(n.transform, "Main", true, "btn_Play", "btn_Settings", "btn_Extras");
            n.m_menuBonus = Group(n.transform, "Extras", false, "btn_Wedding", "btn_Credits");
            Obj("txt_Name", n.m_menuBonus.m_buttons[0].transform, typeof(Text));
            n.m_availableFont = new Font();
            n.m_notAvailableFont = new Font();
            n.m_hideObject = Obj("Logo", n.transform);
        }));
    }

    /// <summary>
    /// Builds the entries with the shared Group helper, then copies the root and buttons into the
    /// play menu's own GroupObject type. Its m_frame stays unset, so NewGame gets its frame
    /// assigned separately.
    /// </summary>
    static CDralaviaPlayMenuNav.GroupObject SlotGroup(Transform parent, string name, bool shown, params string[] entries)
    {
        CDralaviaMenuNav.GroupObject group = Group(parent, name, shown, entries);
        return new CDralaviaPlayMenuNav.GroupObject { m_rootObject = group.m_rootObject, m_buttons = group.m_buttons };
    }

    static string SlotText(int slot) { return GameObject.Find("Slot" + slot).transform.Find("txt_Progress").GetComponent<Text>().text; }

    /// <summary>
    /// Only the first completed.Length level infos are marked completed and named, so m_LevelInfos
    /// must already hold at least that many entries. The write callback asserts an Ok result.
    /// </summary>
    static void Save(int slot, int difficulty, int story, params string[] completed)
    {
        var save = new SaveGameData { Difficulty = difficulty, StoryProgress = story };
        for (int i = 0; i < completed.Length; i++) { save.m_LevelInfos[i].LevelName = completed[i]; save.m_LevelInfos[i].LevelCompleted = true; }
        CSaveDataManager.Instance.WriteDataToSlot("User", slot, save, (n, s, r, d) => Assert.Equal(SaveDataResult.Ok, r));
    }

    /// <summary>
    /// Returns null unless the read callback has reported Ok. If the callback does not run before
    /// the return, result stays Failed and null comes back too, which the delete test's Assert.Null
    /// depends on.
    /// </summary>
    static SaveGameData Saved(int slot)
    {
        var save = new SaveGameData();
        LoadDataResult result = LoadDataResult.Failed;
        CSaveDataManager.Instance.ReadDataFromSlot("User", slot, save, (n, s, r, d) => result = r);
        return result == LoadDataResult.Ok ? save : null;
    }

    /// <summary>The main menu, then Play, with the slots saved before the game manager reads them.</summary>
    void ToSlots(Action saves)
    {
        Holds("TitleScene", () => new GameObject("TitleNav").AddComponent<CDralaviaTitleNav>());
        Program.CreateBootScene();
        // One step lets the boot scene create the managers before the saves are written.
        StandInEngine.Step();
        saves();
        // The game manager reads the slots only after they are written, so the slot list shows
        // them.
        Game.ReloadSaveGames();
        StandInEngine.Step(2);
        // The first Return leaves the title. After two seconds, the second Return hits Play, which
        // the main menu preselects.
        Tap(KeyCode.Return);
        Seconds(2f);
        Tap(KeyCode.Return);
        Seconds(2f);
        Assert.NotNull(CDralaviaPlayMenu.Instance);
    }

    [Fact]
    public void AnEmptySlotStartsANewGameFromTheDefaultSaveWithTheChosenDifficulty()
    {
        // Slot 0 holds difficulty 2, story progress 5 and four completed levels. Slot 1 stays
        // unused.
        ToSlots(() => Save(0, 2, 5, "1-1", "1-2", "1-3", "1-4"));
        Assert.Equal("Normal 25%", SlotText(0));
        Assert.Equal("New game", SlotText(1));

        // Down moves the cursor from slot 0 to the empty slot 1. Return there opens the new-game
        // choices rather than Continue.
        Tap(KeyCode.DownArrow, KeyCode.Return);
        Assert.True(m_Slots.m_menuNewGame.m_rootObject.activeSelf);
        Assert.True(Selected(m_Slots.m_menuNewGame.m_buttons[2]));
        // Down moves from Normal (index 2) to Hard (index 3). Confirming a difficulty shows the
        // Play entry.
        Tap(KeyCode.DownArrow, KeyCode.Return);
        Assert.True(m_Slots.m_menuNewGame.m_buttons[0].activeSelf);
        Tap(KeyCode.Return);
        Assert.True(Gui.m_requester.m_root.activeSelf);
        Assert.Equal("The game saves automatically. Do not switch off while the save icon is shown.", Gui.m_requester.m_root.transform.Find("msg").GetComponent<Text>().text);

        Tap(KeyCode.Return);
        Seconds(2f);
        Assert.Equal("Intro", Game.m_currentWorldMapPoint);
        Assert.NotNull(CDralaviaStoryIntro.Instance);
        // Difficulty 3 is the Hard row picked above, not slot 0's difficulty 2.
        Assert.Equal(3, CDralaviaGameDataManager.Instance.Difficulty);
        Assert.False(CDralaviaGameDataManager.Instance.UnlockPotion);
        // The fresh game must match the default save data, not anything carried over from slot 0.
        var fromDefault = new SaveGameData();
        CSaveDataManager.Instance.ReadDefaultSaveData("User", fromDefault);
        Assert.Equal(fromDefault.CurArrowCount, CDralaviaGameDataManager.Instance.CurArrowCount);
        Assert.Equal(fromDefault.m_LevelInfos.Select(l => l.LevelName), CDralaviaGameDataManager.Instance.LevelInfos.Select(l => l.LevelName));
        // The new game has been written to slot 1 with the chosen difficulty.
        Assert.Equal(3, Game.SaveGames[1].Difficulty);
        NoErrors();
    }

    [Fact]
    public void AUsedSlotContinuesOnTheWorldMapAtTheHub()
    {
        ToSlots(() => Save(2, 1, 11, "1-1"));
        Assert.Equal("Easy 6%", SlotText(2));
        // Two Downs move from slot 0 to the used slot 2, which opens Continue with its first entry
        // selected.
        Tap(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Assert.True(m_Slots.m_menuContinue.m_rootObject.activeSelf);
        Assert.True(Selected(m_Slots.m_menuContinue.m_buttons[0]));

        Tap(KeyCode.Return, KeyCode.Return);
        Seconds(2f);
        Assert.Equal("HUB_Area", Game.m_currentWorldMapPoint);
        Assert.NotNull(CDralaviaWorldMap.Instance);
        // Story progress 11 comes from the slot written in ToSlots.
        Assert.Equal(11, CDralaviaGameDataManager.Instance.StoryProgress);
        NoErrors();
    }

    [Fact]
    public void DeleteOnAUsedSlotAsksThenDeletesItAndShowsTheListAgain()
    {
        ToSlots(() => Save(3, 3, 5));
        // Up from slot 0 reaches slot 3, so the slot list wraps. Return opens Continue, and Right
        // moves to Delete.
        Tap(KeyCode.UpArrow, KeyCode.Return, KeyCode.RightArrow);
        Assert.True(Selected(m_Slots.m_menuContinue.m_buttons[1]));
        Tap(KeyCode.Return);
        Assert.Equal("Delete this save game?", Gui.m_requester.m_root.transform.Find("msg").GetComponent<Text>().text);
        // The question opens with No selected, so a plain Return would keep the save.
        Assert.False(Gui.m_requester.m_yesSelection.activeSelf);

        // Left moves the requester's selection to Yes.
        Tap(KeyCode.LeftArrow);
        Assert.True(Gui.m_requester.m_yesSelection.activeSelf);
        Tap(KeyCode.Return);
        Seconds(2f);
        // The slot is really gone from storage, and the list now shows slot 3 as new.
        Assert.Null(Saved(3));
        Assert.NotNull(CDralaviaPlayMenu.Instance);
        Assert.Equal("New game", SlotText(3));
        NoErrors();
    }

    [Fact]
    public void NoToTheDeleteQuestionKeepsTheSlotAndAbortOnTheListGoesBackToTheMainMenu()
    {
        ToSlots(() => Save(0, 3, 5));
        // Return on used slot 0, Right to Delete and Return to ask. The final Return answers the
        // preselected No.
        Tap(KeyCode.Return, KeyCode.RightArrow, KeyCode.Return, KeyCode.Return);
        Seconds(1f);
        Assert.NotNull(Saved(0));
        Assert.True(m_Slots.m_root.activeSelf);

        // Two aborts on the way back go from the slot menu to the main menu, which must restart
        // its theme.
        Tap(KeyCode.Backspace, KeyCode.Backspace);
        Seconds(2f);
        Assert.Equal("MainMenu", Game.m_currentWorldMapPoint);
        Assert.NotNull(CDralaviaMainMenu.Instance);
        Assert.Null(CDralaviaPlayMenu.Instance);
        Assert.True(CAudioManager.Instance.IsPlaying("lvl_main_theme"));
        NoErrors();
    }

    [Fact]
    public void PlayOnTheMainMenuLeadsToTheSaveSlotMenu()
    {
        ToMainMenu();
        Tap(KeyCode.Return);
        Seconds(2f);
        Assert.Equal("PlayMenu", Game.m_currentWorldMapPoint);
        Assert.NotNull(CDralaviaPlayMenu.Instance);
        Assert.Null(CDralaviaMainMenu.Instance);
        Assert.NotNull(Gui);
        NoErrors();
    }

    [Fact]
    public void SettingsOpenOverTheMainMenuWhichWaitsAndTakesTheCursorBackToSettings()
    {
        ToMainMenu();
        // Down moves from Play to Settings. The two steps let the settings scene load and start.
        Tap(KeyCode.DownArrow, KeyCode.Return);
        StandInEngine.Step(2);
        Assert.NotNull(CDralaviaSettingsMenu.Instance);
        // The settings menu is given the main menu's logo object to hide, not a copy.
        Assert.Same(m_Main.m_hideObject, CDralaviaSettingsMenu.Instance.m_hideObject);
        Assert.False(m_Main.m_menuMain.m_rootObject.activeSelf);
        // The open-dialog flag keeps the main menu from reacting to keys while settings are shown.
        Assert.True(InputManager.Instance.m_dialogOpen);

        Tap(KeyCode.Backspace);
        StandInEngine.Step(2);
        Assert.Null(CDralaviaSettingsMenu.Instance);
        Assert.False(SceneManager.GetSceneByName("SettingsMenu").isLoaded);
        Assert.True(m_Main.m_menuMain.m_rootObject.activeSelf);
        // On return the cursor is back on Settings (index 1), not on Play.
        Assert.True(Selected(m_Main.m_menuMain.m_buttons[1]));
        Assert.False(Selected(m_Main.m_menuMain.m_buttons[0]));
        Assert.False(InputManager.Instance.m_dialogOpen);

        // Up goes back to Play, proving the main menu takes input again.
        Tap(KeyCode.UpArrow, KeyCode.Return);
        Seconds(2f);
        Assert.NotNull(CDralaviaPlayMenu.Instance);
        NoErrors();
    }

    [Theory]
    [InlineData(20, "Wedding")]
    [InlineData(19, "MainMenu")]
    public void TheWeddingInTheExtrasOpensOnlyWhenASaveHasFinishedTheStory(int progress, string point)
    {
        ToMainMenu();
        // Only slot 2's in-memory progress is changed. The test checks 20, which opens the
        // wedding, and 19, which stays on the main menu.
        Game.SaveGames[2].StoryProgress = progress;
        // Up from Play wraps to Extras, whose first entry is the wedding.
        Tap(KeyCode.UpArrow, KeyCode.Return);
        Assert.True(m_Main.m_menuBonus.m_rootObject.activeSelf);
        Assert.True(Selected(m_Main.m_menuBonus.m_buttons[0]));

        Tap(KeyCode.Return);
        Seconds(2f);
        Assert.Equal(point, Game.m_currentWorldMapPoint);
        Assert.Equal(point == "Wedding", CDralaviaMarryMe.Instance != null);
        NoErrors();
    }

    [Fact]
    public void CreditsInTheExtrasAreShownAsFromTheMenuAndAbortLeavesTheExtras()
    {
        ToMainMenu();
        // Extras is opened and aborted at once. The cursor must stay on Extras (index 2).
        Tap(KeyCode.UpArrow, KeyCode.Return, KeyCode.Backspace);
        Assert.False(m_Main.m_menuBonus.m_rootObject.activeSelf);
        Assert.True(Selected(m_Main.m_menuMain.m_buttons[2]));

        // Extras again, Down to Credits, Return. m_isMenu marks the credits as started from the
        // menu.
        Tap(KeyCode.Return, KeyCode.DownArrow, KeyCode.Return);
        Seconds(2f);
        Assert.True(Game.m_isMenu);
        Assert.Equal("CreditsOutro", Game.m_currentWorldMapPoint);
        Assert.NotNull(CDralaviaCredits.Instance);
        NoErrors();
    }

    [Fact]
    public void TheSoundSlidersSetTheVolumesLiveAndAreSavedOnLeaving()
    {
        ToMainMenu();
        Tap(KeyCode.DownArrow, KeyCode.Return);
        StandInEngine.Step(2);
        // Settings opens on Controls. Down and Return open the sound page, which hides the logo as
        // well.
        Tap(KeyCode.DownArrow, KeyCode.Return);
        Assert.True(Settings.m_menuSound.m_rootObject.activeSelf);
        Assert.False(m_Main.m_hideObject.activeSelf);

        // Three Lefts on the Effects row bring the effects volume to 0.7.
        Tap(KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow);
        Assert.Equal(0.7f, CAudioManager.Instance.GetCategoryVolume(AudioCategory.SFX), 3);
        Assert.True(CAudioManager.Instance.GetCategoryMute(AudioCategory.MUSIC));
        Tap(KeyCode.DownArrow);
        // Twelve Lefts, then two Rights, leave the music volume at 0.2.
        for (int i = 0; i < 12; i++) Tap(KeyCode.LeftArrow);
        Tap(KeyCode.RightArrow, KeyCode.RightArrow);
        Assert.Equal(0.2f, CAudioManager.Instance.GetCategoryVolume(AudioCategory.Music), 3);
        Transform indicator = Settings.m_menuSound.m_buttons[1].GetComponentInChildren<CDralaviaSliderIndicator>().transform;
        // The expected x is 1.11 + 0.49 × 2 − 3.55 = −1.46, with the factor 2 matching the two
        // steps right.
        Assert.Equal(1.11f + 0.49f * 2 - 3.55f, indicator.localPosition.x, 3);

        // Leaving the sound page brings the logo back and shows the auto-save icon.
        Tap(KeyCode.Backspace);
        Assert.True(Settings.m_menuSettings.m_rootObject.activeSelf);
        Assert.True(m_Main.m_hideObject.activeSelf);
        Assert.True(Gui.m_autoSave.activeSelf);
        // Quitting first, then re-adding the two managers, makes the settings come back from
        // storage. The values read here prove they were saved, not just held in memory.
        CDralaviaMasterManager.Instance.OnApplicationQuit();
        CDralaviaMasterManager.Instance.AddManager<CSaveDataManager>("SaveDataManager");
        CDralaviaMasterManager.Instance.AddManager<CSettingsManager>("SettingsManager");
        Assert.Equal(0.2f, CSettingsManager.Instance.MusicVolume, 3);
        Assert.Equal(0.7f, CSettingsManager.Instance.EffectsVolume, 3);
    }

    [Fact]
    public void TheControlsViewsOpenAndCloseAndAbortOnTheTopListClosesTheSettings()
    {
        ToMainMenu();
        Tap(KeyCode.DownArrow, KeyCode.Return);
        StandInEngine.Step(2);
        // Return on Controls opens the controls list. Return on Controller replaces that list with
        // the controller layout.
        Tap(KeyCode.Return);
        Assert.True(Settings.m_menuControls.m_rootObject.activeSelf);
        Tap(KeyCode.Return);
        Assert.True(Settings.m_controller.activeSelf);
        Assert.False(Settings.m_menuControls.m_rootObject.activeSelf);
        // Backspace closes the layout and returns to the list, with the cursor on Controller.
        Tap(KeyCode.DownArrow, KeyCode.Backspace);
        Assert.False(Settings.m_controller.activeSelf);
        Assert.True(Selected(Settings.m_menuControls.m_buttons[0]));

        Tap(KeyCode.DownArrow, KeyCode.Return);
        Assert.True(Settings.m_keyboard.activeSelf);
        // The first Backspace closes the keyboard layout. The second leaves the controls list for
        // the top settings list.
        Tap(KeyCode.Backspace, KeyCode.Backspace);
        Assert.False(Settings.m_keyboard.activeSelf);
        Assert.True(Settings.m_menuSettings.m_rootObject.activeSelf);

        // Backspace on the top list closes the settings and unloads their scene.
        Tap(KeyCode.Backspace);
        StandInEngine.Step(2);
        Assert.Null(CDralaviaSettingsMenu.Instance);
        Assert.False(SceneManager.GetSceneByName("SettingsMenu").isLoaded);
        NoErrors();
    }
}
