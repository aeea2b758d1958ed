/*
 * Tests the game's saving with xUnit on the GameTest base. Settings are written to a file and
 * reapplied to audio once the managers are torn down and added again. Numbered slots are written,
 * read and deleted as files. The game manager builds a slot list, the data manager exposes
 * progress, and a level keeps a working copy that reaches its slot only through SaveCurrentValues.
 * Each test first registers the managers it needs with the master manager, then drives the calls
 * and checks files, result codes and the errors collected in StandInEngine.Errors.
 */
using System.IO;
using System.Linq;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Settings, save slots on the desktop, the slot list, the progress facade and a level's working copy.</summary>
public class SaveTests : GameTest
{
    /// <summary>
    /// File names such as "Settings" and "User01" are appended to this path by plain concatenation,
    /// so the tests rely on it ending in a directory separator.
    /// </summary>
    static string GamePath { get { return CSaveDataManager.DesktopGameSavePath; } }
    /// <summary>
    /// Non-null only after AddManagers has registered the GameDataManager.
    /// </summary>
    static CDralaviaGameDataManager Data { get { return CDralaviaGameDataManager.Instance; } }

    /// <summary>The managers the saves use, in the order CDralaviaGameInit adds them.</summary>
    static void AddManagers()
    {
        // LogicManager lets GotoMap register its loading-scene logic, and StaticDataManager
        // supplies the difficulty factors and the mana refund reduction read in the tests below.
        CDralaviaMasterManager.Instance.AddManager<CLogicManager>("LogicManager");
        CDralaviaMasterManager.Instance.AddManager<CSaveDataManager>("SaveDataManager");
        CDralaviaMasterManager.Instance.AddManager<CDralaviaGameDataManager>("GameDataManager");
        CDralaviaMasterManager.Instance.AddManager<CStaticDataManager>("StaticDataManager");
    }

    /// <summary>
    /// The tests expect the settings file to be read and applied to audio as soon as
    /// SettingsManager is added, with the save and audio managers already registered.
    /// </summary>
    static void AddSettingsManagers()
    {
        CDralaviaMasterManager.Instance.AddManager<CSaveDataManager>("SaveDataManager");
        CDralaviaMasterManager.Instance.AddManager<CAudioManager>("AudioManager");
        CDralaviaMasterManager.Instance.AddManager<CSettingsManager>("SettingsManager");
    }

    /// <summary>The persistent game manager object, as the boot scene holds it.</summary>
    static CDralaviaGameManager AddGameManager()
    {
        // The slot list fills after one engine step, or at once through LoadSaveGames.
        return new GameObject("GameManager").AddComponent<CDralaviaGameManager>();
    }

    /// <summary>The HUD parts the level calls reach: points text, potion slot with its markers, auto-save icon.</summary>
    static CDralaviaGUIManager AddHud()
    {
        // SubPoints updates PointsText and UsePotion needs the potion image and its select marker;
        // the level-save tests give the auto-save object the Animator it needs.
        var gui = new GameObject("GUIManager").AddComponent<CDralaviaGUIManager>();
        gui.PointsText = new GameObject("CoinsText").AddComponent<Text>();
        gui.PotionUI = new GameObject("Potion").AddComponent<CDralaviaUIPotion>();
        gui.PotionUI.PotionUI = gui.PotionUI.gameObject.AddComponent<Image>();
        gui.PotionUI.m_potionSelectVis = new GameObject("PotionSelect").transform;
        gui.m_autoSave = new GameObject("AutoSave", typeof(Animator));
        return gui;
    }

    /// <summary>A new game in the slot, filled from the default save as the play menu does.</summary>
    static void StartSlot(int slot)
    {
        // ReadDefaultSaveData overwrites every serialized field, as the default-save test shows.
        // SetSaveData makes the slot current, and without that SaveDataToCurrentSlot writes
        // nothing.
        var save = new SaveGameData();
        CSaveDataManager.Instance.ReadDefaultSaveData("User", save);
        Data.SetSaveData(save, slot);
    }

    static void Write(int slot, SaveGameData save)
    {
        // The callback receives name, slot, result and data and runs before WriteDataToSlot
        // returns, so a failed write fails the test at once.
        CSaveDataManager.Instance.WriteDataToSlot("User", slot, save, (n, s, r, d) => Assert.Equal(SaveDataResult.Ok, r));
    }

    static LoadDataResult Read(int slot, SaveGameData into)
    {
        // Obsolete is a starting value no test expects, so a callback that never runs fails the
        // caller's assertion.
        LoadDataResult result = LoadDataResult.Obsolete;
        // The callback runs synchronously; besides capturing the result it checks that it reports
        // the same user and slot it was asked for.
        CSaveDataManager.Instance.ReadDataFromSlot("User", slot, into, (n, s, r, d) =>
        {
            Assert.Equal("User", n);
            Assert.Equal(slot, s);
            result = r;
        });
        return result;
    }

    // Settings

    [Fact]
    public void SettingsSetAreWrittenAndAppliedToTheAudioAgainAfterARestart()
    {
        AddSettingsManagers();
        // Before any settings file exists, volumes default to full.
        Assert.Equal(1f, CSettingsManager.Instance.MusicVolume);

        // SetSaveData writes the file straight away, not on quit.
        CSettingsManager.Instance.SetSaveData(new CSettingsSaveData { MusicVolume = 0.3f, EffectsVolume = 0.7f });
        Assert.True(File.Exists(GamePath + "Settings"));

        // OnApplicationQuit clears the manager singletons, which simulates a restart; registering
        // them again reads the file back and pushes its volumes into the audio categories.
        CDralaviaMasterManager.Instance.OnApplicationQuit();
        Assert.Null(CSettingsManager.Instance);
        AddSettingsManagers();

        Assert.Equal(0.3f, CSettingsManager.Instance.MusicVolume);
        Assert.Equal(0.7f, CSettingsManager.Instance.EffectsVolume);
        Assert.Equal(0.3f, CAudioManager.Instance.GetCategoryVolume(AudioCategory.Music));
        Assert.Equal(0.7f, CAudioManager.Instance.GetCategoryVolume(AudioCategory.Fx));
        Assert.Empty(StandInEngine.Errors);
    }

    [Fact]
    public void ABrokenSettingsFileIsReportedAndNothingOfItIsApplied()
    {
        Directory.CreateDirectory(GamePath);
        // A four-byte float followed by two stray bytes does not load as settings. An error is
        // logged and the defaults stay, so not even the leading 0.25 is applied.
        File.WriteAllBytes(GamePath + "Settings", System.BitConverter.GetBytes(0.25f).Concat(new byte[] { 0, 0 }).ToArray());
        AddSettingsManagers();

        Assert.Contains(StandInEngine.Errors, e => e.Contains("CAN'T LOAD SETTINGS"));
        Assert.Equal(1f, CSettingsManager.Instance.MusicVolume);
        Assert.Equal(1f, CAudioManager.Instance.GetCategoryVolume(AudioCategory.Music));
    }

    [Fact]
    public void SettingsThatCannotBeWrittenAreReported()
    {
        // A directory holding the settings file's name makes the write fail. The error is logged
        // but the new volume still takes effect in memory.
        Directory.CreateDirectory(GamePath + "Settings");
        AddSettingsManagers();

        CSettingsManager.Instance.SetSaveData(new CSettingsSaveData { MusicVolume = 0.5f });
        Assert.Contains(StandInEngine.Errors, e => e.Contains("CAN'T SAVE SETTINGS"));
        Assert.Equal(0.5f, CSettingsManager.Instance.MusicVolume);
    }

    // Save slots on the desktop

    [Fact]
    public void ASlotIsWrittenReadAndDeletedAsAFileUnderThePersistentDataPath()
    {
        AddManagers();
        var save = new SaveGameData { Coins = 120, Difficulty = 3 };
        // The level info entries already exist in a fresh SaveGameData, so an index can be filled
        // directly.
        save.m_LevelInfos[4].LevelName = "2-1";
        save.m_LevelInfos[4].CollectedSeeds[2] = true;
        Write(3, save);
        // A slot file is named after the user plus a two-digit slot number, here "User03", in the
        // game folder under the persistent data path.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "game", "User03")));

        var read = new SaveGameData();
        Assert.Equal(LoadDataResult.Ok, Read(3, read));
        Assert.Equal(120, read.Coins);
        Assert.Equal(3, read.Difficulty);
        Assert.Equal("2-1", read.m_LevelInfos[4].LevelName);
        Assert.True(read.m_LevelInfos[4].CollectedSeeds[2]);

        // AccessError is a starting value that fails the check if the delete callback never runs.
        DeleteDataResult deleted = DeleteDataResult.AccessError;
        CSaveDataManager.Instance.DeleteSlot("User", 3, (n, s, r) => deleted = r);
        Assert.Equal(DeleteDataResult.NoError, deleted);
        // Once deleted, the slot reads as NotFound, the same as a slot never written.
        Assert.Equal(LoadDataResult.NotFound, Read(3, new SaveGameData()));
    }

    /// <summary>
    /// With no file the read answers NotFound; a two-byte file answers Failed. Neither case logs an
    /// error.
    /// </summary>
    [Theory]
    [InlineData(null, LoadDataResult.NotFound)]
    [InlineData(new byte[] { 20, 0 }, LoadDataResult.Failed)]
    public void AMissingSlotAnswersNotFoundAndABrokenOneFailed(byte[] stored, LoadDataResult expected)
    {
        AddManagers();
        if (stored != null)
        {
            Directory.CreateDirectory(GamePath);
            File.WriteAllBytes(GamePath + "User01", stored);
        }
        Assert.Equal(expected, Read(1, new SaveGameData()));
        Assert.Empty(StandInEngine.Errors);
    }

    [Fact]
    public void ANewSlotIsFilledFromTheShippedDefaultSave()
    {
        AddManagers();
        // Coins and StoryProgress are set first to show they get overwritten: the reserialized
        // object must equal the slot-0 default file byte for byte.
        var save = new SaveGameData { Coins = 7, StoryProgress = 2 };
        CSaveDataManager.Instance.ReadDefaultSaveData("User", save);

        var archive = new DataArchive();
        save.Serialize(archive);
        Assert.Equal(File.ReadAllBytes(CSaveDataManager.GetDefaultDataPath("User", 0)), archive.GetAllData());
    }

    // Slot list

    [Fact]
    public void TheSlotListHoldsTheSavedSlotsAndAFreshSaveForEachEmptyOne()
    {
        AddManagers();
        // Slots 1 and 3 are saved while 0 and 2 stay empty, so the expected coin list is 0, 11, 0,
        // 33.
        Write(1, new SaveGameData { Coins = 11 });
        Write(3, new SaveGameData { Coins = 33 });
        CDralaviaGameManager game = AddGameManager();
        // One step lets the game manager load the slots. Empty slots become fresh saves with zero
        // coins rather than null.
        StandInEngine.Step();

        Assert.True(game.m_SlotsLoaded);
        Assert.Equal(new[] { 0, 11, 0, 33 }, game.GetSaveGames().Select(s => s.Coins));
        Assert.Empty(StandInEngine.Errors);
    }

    [Fact]
    public void ReloadAfterADeleteShowsTheSlotEmptyAndLeavesABrokenSlotUnset()
    {
        AddManagers();
        Write(0, new SaveGameData { Coins = 5 });
        Write(2, new SaveGameData { Coins = 9 });
        // A one-byte file makes slot 3 unreadable.
        File.WriteAllBytes(GamePath + "User03", new byte[] { 1 });
        CDralaviaGameManager game = AddGameManager();
        game.LoadSaveGames();
        Assert.Equal(9, game.SaveGames[2].Coins);

        CSaveDataManager.Instance.DeleteSlot("User", 2, (n, s, r) => { });
        // After the reload the deleted slot 2 is a fresh save again, while the broken slot 3 is
        // left null.
        game.ReloadSaveGames();

        Assert.True(game.m_SlotsLoaded);
        Assert.Equal(5, game.SaveGames[0].Coins);
        Assert.Equal(0, game.SaveGames[2].Coins);
        Assert.Null(game.SaveGames[3]);
    }

    // Progress facade

    [Fact]
    public void ProgressSetThroughTheFacadeIsReadBackFromTheChosenSlot()
    {
        AddManagers();
        CDralaviaGameManager game = AddGameManager();
        // SetPoints writes the coins through the data manager, which is why Data.Coins reads 250
        // after reloading.
        StartSlot(2);
        game.SetPoints(250);
        Data.ManaUpgrade = 2;
        Data.HeartUpgrade = 1;
        Data.BayonetUpgrade = 3;
        Data.SetPotion(1, EPotionType.Fire);
        Data.BossWitchTries = 4;
        Data.StoryProgress = 5;
        Data.Difficulty = 3;
        Data.UnlockPotion = true;
        Data.CollectedBarks[2] = true;
        Data.Achievements[0] = true;
        Data.LevelInfos[0].CollectedSeeds[1] = true;
        // Everything set above is written to slot 2. Setting the read object as current proves
        // each value came back from the file. CollectedBarksCount counts true entries and
        // CollectedSeeds totals seeds over all levels, so each is 1.
        Data.SaveDataToCurrentSlot();

        var read = new SaveGameData();
        Assert.Equal(LoadDataResult.Ok, Read(2, read));
        Data.SetSaveData(read, 2);
        Assert.Equal(250, Data.Coins);
        Assert.Equal(2, Data.ManaUpgrade);
        Assert.Equal(1, Data.HeartUpgrade);
        Assert.Equal(3, Data.BayonetUpgrade);
        Assert.Equal(EPotionType.Fire, Data.GetPotion(1));
        Assert.Equal(4, Data.BossWitchTries);
        Assert.Equal(5, Data.StoryProgress);
        Assert.Equal(3, Data.Difficulty);
        Assert.True(Data.UnlockPotion);
        Assert.Equal(1, Data.CollectedBarksCount);
        Assert.True(Data.Achievements[0]);
        Assert.Equal(1, Data.CollectedSeeds);
        Assert.Empty(StandInEngine.Errors);
    }

    [Fact]
    public void WithoutAChosenSlotNothingIsWritten()
    {
        AddManagers();
        Data.Coins = 10;
        Data.SaveDataToCurrentSlot();
        // Passes when the save directory is missing or empty.
        Assert.False(Directory.Exists(GamePath) && Directory.EnumerateFileSystemEntries(GamePath).Any());
    }

    [Fact]
    public void TotalsCountTheRunningLevelFromItsWorkingCopyInsteadOfItsSavedEntry()
    {
        AddManagers();
        CDralaviaGameManager game = AddGameManager();
        StartSlot(0);
        CDralaviaLevelInfo level = game.GetLevelInfo("1-1"), other = game.GetLevelInfo("2-1");
        // The saved entries give 1-1 two seeds, a grind stone and its mana source, and give 2-1
        // one seed, a grind stone and a collected bottle.
        level.CollectedSeeds[0] = level.CollectedSeeds[1] = level.GrindStones[0] = level.ManaSource = true;
        other.CollectedSeeds[4] = other.GrindStones[1] = other.HasBottle = other.BottleCollected = true;

        game.m_currentWorldMapPoint = "1-1";
        // SetCurrentValue copies 1-1's entry into a working copy. CollectSeed is one-based, so
        // seed 3 sets index 2, and grind stone 1 sets index 1. Totals then count the copy in place
        // of the saved 1-1 entry: seeds 3+1=4, stones 2+1=3, mana 1, bottle 1 from 2-1.
        game.SetCurrentValue();
        game.CollectSeed(3);
        game.CollectGrindStone(1);
        Assert.Equal(4, Data.CollectedSeeds);
        Assert.Equal(3, Data.CollectedGrindStones);
        Assert.Equal(1, Data.CollectedManaOre);
        Assert.Equal(1, Data.CurBottleCount);

        // Leaving for the map drops the unsaved copy, so the totals fall back to the saved
        // entries: seeds 2+1=3, stones 1+1=2.
        game.GotoMap();
        Assert.Equal(3, Data.CollectedSeeds);
        Assert.Equal(2, Data.CollectedGrindStones);
    }

    [Theory]
    [InlineData(1, "Easy")]
    [InlineData(3, "Hard")]
    [InlineData(2, null)]
    public void DifficultyFactorsComeFromStaticDataForEasyAndHardAndAreOneOtherwise(int difficulty, string suffix)
    {
        AddManagers();
        Data.Difficulty = difficulty;
        // The expected factor is 1 for normal difficulty, else the static float named by the key
        // plus "Easy" or "Hard".
        System.Func<string, float> factor = key => suffix == null ? 1f : CStaticDataManager.Instance.GetFloat(key + suffix);
        // Without this check, a factor of 1 in the static data could not tell Easy or Hard apart
        // from normal.
        if (suffix != null) Assert.NotEqual(1f, factor("Speed"));

        Assert.Equal(factor("Speed"), Data.DifficultySpeed());
        Assert.Equal(factor("HP"), Data.DifficultyHP());
        Assert.Equal(factor("AP"), Data.DifficultyAP());
        Assert.Equal(factor("APProjectile"), Data.DifficultyAPProjectile());
        // DifficultyProjectile reads the same APProjectile key as DifficultyAPProjectile.
        Assert.Equal(factor("APProjectile"), Data.DifficultyProjectile());
        Assert.Equal(factor("Boss"), Data.DifficultyBoss());
    }

    // A level's working copy

    [Fact]
    public void ALevelsPickupsReachTheSlotOnlyWhenTheLevelIsSaved()
    {
        AddManagers();
        CDralaviaGameManager game = AddGameManager();
        CDralaviaGUIManager gui = AddHud();
        StartSlot(1);
        // The potion in slot 0 shows how a potion use waits for the level save.
        Data.SetPotion(0, EPotionType.Ice);
        game.m_currentWorldMapPoint = "2-1";
        game.SetCurrentValue();

        game.CollectSeed(1);
        game.CollectSeed(5);
        game.CollectGrindStone(0);
        game.CollectManaSource();
        game.CollectBottle();
        gui.PotionUI.UsePotion();
        Assert.True(game.IsSeedCollected(5) && game.IsGrindStoneCollected(0) && game.IsManaSourceCollected() && game.IsBottleCollected());
        // Pickups so far live only in the working copy; the saved entry and the data manager's
        // potion are unchanged.
        Assert.Equal(0, game.GetLevelInfo().Seeds);
        Assert.Equal(EPotionType.Ice, Data.GetPotion(0));

        // Saving copies the working state into 2-1's entry, marks it completed, writes slot 1 and
        // queues the unlock animation for 2-2.
        game.SaveCurrentValues();
        var read = new SaveGameData();
        Assert.Equal(LoadDataResult.Ok, Read(1, read));
        CDralaviaLevelInfo saved = read.m_LevelInfos.Single(l => l.LevelName == "2-1");
        Assert.True(saved.LevelCompleted);
        // Seeds 1 and 5 are one-based, landing at indices 0 and 4; grind stones are zero-based.
        Assert.Equal(new[] { true, false, false, false, true }, saved.CollectedSeeds);
        Assert.Equal(new[] { true, false }, saved.GrindStones);
        Assert.True(saved.ManaSource && saved.BottleCollected);
        Assert.Equal(EPotionType.None, (EPotionType)read.m_Potions[0]);
        Assert.True(game.OpenAnimCurrentLvl("2-2"));
        Assert.Empty(StandInEngine.Errors);
    }

    /// <summary>
    /// First completing 1-3 queues "1-4". A repeat completion queues nothing, and so does saving
    /// 1-4.
    /// </summary>
    [Theory]
    [InlineData("1-3", false, "1-4")]
    [InlineData("1-3", true, "")]
    [InlineData("1-4", false, "")]
    public void SavingALevelQueuesTheNextLevelsUnlockOnlyOnItsFirstCompletion(string level, bool completedBefore, string opened)
    {
        AddManagers();
        CDralaviaGameManager game = AddGameManager();
        AddHud();
        StartSlot(0);
        game.m_currentWorldMapPoint = level;
        // The flag is set before SetCurrentValue so that the working copy carries the earlier
        // completion.
        game.GetLevelInfo().LevelCompleted = completedBefore;
        game.SetCurrentValue();
        game.SaveCurrentValues();

        Assert.Equal(opened, game.m_openNewLvl);
        Assert.True(game.GetLevelInfo(level).LevelCompleted);
    }

    [Fact]
    public void CollectCallsOutOfRangeOrAfterLeavingForTheMapChangeNothing()
    {
        AddManagers();
        CDralaviaGameManager game = AddGameManager();
        StartSlot(0);
        game.m_currentWorldMapPoint = "1-1";
        game.SetCurrentValue();
        // Seeds outside 1 to 5 and grind stones outside 0 to 1 are ignored, so none of these four
        // calls changes the copy.
        game.CollectSeed(0);
        game.CollectSeed(6);
        game.CollectGrindStone(-1);
        game.CollectGrindStone(2);
        Assert.Equal(0, game.GetCurrentLevelInfo.Seeds);
        Assert.Equal(0, game.GetCurrentLevelInfo.InfoGrindStones);

        game.CollectSeed(2);
        // GotoMap sets m_goToMap, registers the loading scene and drops the working copy. Later
        // collects are ignored, and seed 2 never reaches the saved entry.
        game.GotoMap();
        Assert.True(game.m_goToMap);
        Assert.NotNull(CLogicManager.Instance.GetLogic<CDralaviaLoadingScene>());
        game.CollectSeed(3);
        game.CollectManaSource();
        Assert.Null(game.GetCurrentLevelInfo);
        Assert.False(game.IsSeedCollected(2));
        Assert.Equal(0, game.GetLevelInfo("1-1").Seeds);
    }

    [Theory]
    [InlineData(false, 40)]
    [InlineData(true, 75)]
    public void ResetValuesRollsCoinsBackToTheLevelStartButNotOnTheHub(bool hub, int expected)
    {
        AddManagers();
        CDralaviaGameManager game = AddGameManager();
        StartSlot(0);
        game.SetPoints(40);
        // SetCurrentValue records the coins at level start (40); adding 35 gives 75.
        game.SetCurrentValue();
        game.AddPoints(35);
        if (hub) game.m_CurrentLogic = new CDralaviaHUBScreen();

        // Away from the hub the coins roll back to 40. With a hub screen as current logic they
        // stay at 75.
        game.ResetValues();
        Assert.Equal(expected, game.Points);
    }

    [Theory]
    [InlineData(30, true, 10)]
    [InlineData(41, false, 40)]
    public void SubPointsTakesTheWholePriceOrNothing(int price, bool paid, int left)
    {
        AddManagers();
        CDralaviaGameManager game = AddGameManager();
        CDralaviaGUIManager gui = AddHud();
        game.SetPoints(40);

        // A price of 30 out of 40 is paid, leaving 10. A price of 41 is refused whole, leaving 40.
        // The HUD text shows the balance either way.
        Assert.Equal(paid, game.SubPoints(price));
        Assert.Equal(left, game.Points);
        Assert.Equal(left.ToString(), gui.PointsText.text);
    }

    [Fact]
    public void ManaIsSpentAddedUpToTheMaximumAndRefundedOnlyForTheBoomerang()
    {
        AddManagers();
        CDralaviaGameManager game = AddGameManager();
        StartSlot(0);
        // Mana calls act on the player's ManaFox, so the test adds a player and a level manager.
        var player = new GameObject("Player").AddComponent<CDralaviaCharacterBehavior>();
        new GameObject("LevelManager").AddComponent<LevelManager>();
        float start = player.ManaFox;

        game.SubMana(60f);
        Assert.Equal(start - 60f, player.ManaFox);
        // Fire arrows get nothing back. The boomerang refunds its mana cost times
        // ManaArrowBlueReduction, which the test requires to be positive.
        game.RefundMana(CDralaviaBow.ArrowType.Fire);
        Assert.Equal(start - 60f, player.ManaFox);
        game.RefundMana(CDralaviaBow.ArrowType.Boomerang);
        float refund = CDralaviaBow.GetManaCosts(CDralaviaBow.ArrowType.Boomerang) * CStaticDataManager.Instance.GetFloat("ManaArrowBlueReduction");
        Assert.True(refund > 0f);
        Assert.Equal(start - 60f + refund, player.ManaFox);

        // Adding more than is missing clamps the mana at CurMaxMana.
        game.AddMana(1000f);
        Assert.Equal(game.CurMaxMana, player.ManaFox);
    }
}
