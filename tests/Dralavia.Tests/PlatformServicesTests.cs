/*
 * Runs the PS4 save, load and delete paths through the save data manager and the PS4 storage
 * provider, whose worker thread does the disk work while results reach callbacks only when a frame
 * is stepped. Write and Read start a request, then step frames with short real sleeps until their
 * callback fires, and compare saves as archived bytes. Each test sets the PS4 platform and adds
 * the two managers before any request. Dispose quits the managers so the worker stops between
 * tests. The last test layers the game data, achievement and trophy managers on top and counts
 * unlocked trophies.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using DRALAVIA;
using Sony.PS4.SaveData;
using UnityEngine;
using Xunit;
using Ach = CDralaviaAchievementManager.Achievements;

/// <summary>PS4 save, load and delete through the storage provider's worker, and trophies.</summary>
public class PlatformServicesTests : GameTest, IDisposable
{
    static CDralaviaMasterManager Master { get { return CDralaviaMasterManager.Instance; } }

    /// <summary>The PS4 managers the saves use, in the order CDralaviaGameInit adds them.</summary>
    static void AddPS4SaveManagers()
    {
        StandInEngine.SetPlatform(RuntimePlatform.PS4);
        Master.AddManager<CPS4StorageProvider>("PS4 Storage Provider");
        Master.AddManager<CSaveDataManager>("SaveDataManager");
    }

    /// <summary>The managers end as on quit, so the storage provider's worker thread stops.</summary>
    void IDisposable.Dispose()
    {
        // Quit runs first, then the base class's Dispose does the shared teardown.
        Master.OnApplicationQuit();
        Dispose();
    }

    /// <summary>Runs frames, each a few real milliseconds long, until the worker's result is delivered.</summary>
    static void StepUntil(Func<bool> done)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // The limit is wall-clock time, not a frame count, because the result depends on the
        // worker thread's progress.
        while (!done() && watch.Elapsed.TotalSeconds < 20)
        {
            StandInEngine.Step();
            // The sleep gives the worker real time between frames, since stepping alone does not
            // advance it.
            Thread.Sleep(5);
        }
        // done() is checked once more, so a result that arrives on the last pass still counts.
        Assert.True(done(), "no result within 20 s");
    }

    /// <summary>
    /// The slot is padded to two digits for user 0, so slot 3 maps to "User03".
    /// </summary>
    static string SaveDir(int slot) { return Sony.PS4.SaveData.Main.SaveDir(0, "User" + slot.ToString("00")); }

    static byte[] Archive(IArchivable data)
    {
        // Each call serializes into a fresh archive, so equal byte arrays mean equal saved
        // content.
        DataArchive ar = new DataArchive();
        data.Serialize(ar);
        return ar.GetAllData();
    }

    static SaveGameData PlayedSave()
    {
        SaveGameData save = new SaveGameData { Difficulty = 2 };
        // Indices 0 to 6 of m_LevelInfos are filled, so it must hold at least seven entries.
        string[] names = { "1-1", "1-2", "1-3", "2-1", "2-2", "2-3", "3-1" };
        for (int i = 0; i < names.Length; i++)
        {
            save.m_LevelInfos[i].LevelName = names[i];
            save.m_LevelInfos[i].LevelCompleted = true;
        }
        save.Coins = 1234;
        return save;
    }

    static SaveDataResult Write(int slot, SaveGameData save)
    {
        // A nullable result tells "no callback yet" apart from every enum value; .Value is read
        // only after StepUntil has asserted a result.
        SaveDataResult? result = null;
        CSaveDataManager.Instance.WriteDataToSlot("User", slot, save, (n, s, r, d) => result = r);
        StepUntil(() => result != null);
        return result.Value;
    }

    static LoadDataResult Read(int slot, SaveGameData into)
    {
        LoadDataResult? result = null;
        CSaveDataManager.Instance.ReadDataFromSlot("User", slot, into, (n, s, r, d) =>
        {
            // The callback must report the same slot that was asked for.
            Assert.Equal(slot, s);
            result = r;
        });
        StepUntil(() => result != null);
        return result.Value;
    }

    // PS4 save

    [Fact]
    public void PS4SaveWritesTheSlotWithItsTitlesAndIconUnmountsAndCallsBackOnALaterUpdate()
    {
        AddPS4SaveManagers();
        SaveGameData save = PlayedSave();
        SaveDataResult? result = null;

        CSaveDataManager.Instance.WriteDataToSlot("User", 3, save, (n, s, r, d) => { Assert.Equal(3, s); result = r; });
        string backup = Sony.PS4.SaveData.Main.BackupDir(SaveDir(3));
        // The backup directory appearing on disk shows the worker has written, waiting up to 2000
        // polls of 5 ms.
        for (int i = 0; i < 2000 && !Directory.Exists(backup); i++) Thread.Sleep(5);
        Thread.Sleep(50);
        // The write is finished on disk, but the callback still has not fired because no frame has
        // been stepped.
        Assert.Null(result);
        StepUntil(() => result != null);

        Assert.Equal(SaveDataResult.Success, result);
        Assert.Equal(Archive(save), File.ReadAllBytes(SaveDir(3) + "/Save.dat"));
        Assert.Equal(new[] { "FOX n FORESTS", "Rick 4 Normal 44%", "", "0" }, File.ReadAllLines(Mounting.ParamFile(SaveDir(3))));
        Assert.True(File.Exists(Path.Combine(SaveDir(3), "sce_sys", "icon0.png")));
        // The write mark is gone, so the slot was unmounted after writing.
        Assert.False(File.Exists(Mounting.WriteMark(SaveDir(3))));
        Assert.Equal(Archive(save), File.ReadAllBytes(backup + "/Save.dat"));

        CSaveDataManager.Instance.WriteDataToSlot("User", 1, save, (n, s, r, d) => { });
        CSaveDataManager.Instance.WriteDataToSlot("User", 2, save, (n, s, r, d) => { });
        // No frames are stepped after these two queued writes, so quitting must finish both of
        // them before it returns.
        Master.OnApplicationQuit();
        Assert.True(File.Exists(SaveDir(1) + "/Save.dat"));
        Assert.True(File.Exists(SaveDir(2) + "/Save.dat"));
    }

    // PS4 load

    [Fact]
    public void PS4LoadAnswersTheSlotAsWritten()
    {
        AddPS4SaveManagers();
        SaveGameData save = PlayedSave();
        Assert.Equal(SaveDataResult.Success, Write(1, save));

        SaveGameData loaded = new SaveGameData();
        Assert.Equal(LoadDataResult.Success, Read(1, loaded));

        Assert.Equal(Archive(save), Archive(loaded));
        Assert.Equal(1234, loaded.Coins);
        Assert.Equal("1-2", loaded.m_LevelInfos[1].LevelName);
    }

    [Fact]
    public void PS4LoadOfAMissingSaveIsNoSavedDataAndOfAnEmptyFileInvalidData()
    {
        AddPS4SaveManagers();
        // Slot 0 was never written, which gives NoSavedData rather than a failure.
        Assert.Equal(LoadDataResult.NoSavedData, Read(0, new SaveGameData()));

        Directory.CreateDirectory(SaveDir(2));
        File.WriteAllBytes(SaveDir(2) + "/Save.dat", new byte[0]);
        Assert.Equal(LoadDataResult.InvalidData, Read(2, new SaveGameData()));
        // Even a load that fails leaves the slot without a write mark.
        Assert.False(File.Exists(Mounting.WriteMark(SaveDir(2))));
    }

    /// <summary>A save left mounted for writing, as after an interrupted write, with a damaged file.</summary>
    static void Break(int slot)
    {
        // An empty write mark plus a three-byte Save.dat looks like a write cut short.
        File.WriteAllText(Mounting.WriteMark(SaveDir(slot)), string.Empty);
        File.WriteAllBytes(SaveDir(slot) + "/Save.dat", new byte[] { 1, 2, 3 });
    }

    [Fact]
    public void PS4LoadOfABrokenSaveRestoresItsBackupOrDeletesItWithoutOne()
    {
        AddPS4SaveManagers();
        SaveGameData save = PlayedSave();
        Write(1, save);
        Break(1);

        SaveGameData loaded = new SaveGameData();
        // The load succeeds from the backup, and the restored data is written back into the slot's
        // own Save.dat.
        Assert.Equal(LoadDataResult.Success, Read(1, loaded));
        Assert.Equal(Archive(save), Archive(loaded));
        Assert.Equal(Archive(save), File.ReadAllBytes(SaveDir(1) + "/Save.dat"));

        // With the backup removed, the same damage ends in Fail and the whole slot directory is
        // deleted.
        Directory.Delete(Sony.PS4.SaveData.Main.BackupDir(SaveDir(1)), true);
        Break(1);
        Assert.Equal(LoadDataResult.Fail, Read(1, new SaveGameData()));
        Assert.False(Directory.Exists(SaveDir(1)));
    }

    [Fact]
    public void PS4LoadOfABrokenSaveWhoseRestoreIsDeclinedFailsAndKeepsIt()
    {
        AddPS4SaveManagers();
        Write(1, PlayedSave());
        Break(1);
        Dialogs.StandInAnswer = Dialogs.DialogCallResults.UserCanceled;

        Assert.Equal(LoadDataResult.Fail, Read(1, new SaveGameData()));
        Assert.True(File.Exists(Mounting.WriteMark(SaveDir(1))));
    }

    [Fact]
    public void PS4SaveOverABrokenSaveRepairsItAndOverALongerSaveReplacesItWhole()
    {
        AddPS4SaveManagers();
        Write(1, PlayedSave());
        Break(1);
        SaveGameData fresh = new SaveGameData();
        // The fresh archive is shorter, so the slot 2 case shows the file is replaced whole, with
        // no trailing bytes left from the older, longer save.
        Assert.True(Archive(fresh).Length < Archive(PlayedSave()).Length);

        Assert.Equal(SaveDataResult.Success, Write(1, fresh));
        Assert.Equal(Archive(fresh), File.ReadAllBytes(SaveDir(1) + "/Save.dat"));

        Write(2, PlayedSave());
        Assert.Equal(SaveDataResult.Success, Write(2, fresh));
        Assert.Equal(Archive(fresh), File.ReadAllBytes(SaveDir(2) + "/Save.dat"));

        // A file write that throws is not reported as saved.
        Directory.CreateDirectory(SaveDir(3) + "/Save.dat");
        // A directory sitting at Save.dat's path makes the file write throw.
        Assert.Equal(SaveDataResult.Failed, Write(3, fresh));
    }

    // PS4 delete

    [Fact]
    public void PS4DeleteRemovesTheSaveAndCallsBack()
    {
        AddPS4SaveManagers();
        Write(4, PlayedSave());
        DeleteDataResult? result = null;

        CSaveDataManager.Instance.DeleteSlot("User", 4, (n, s, r) => { Assert.Equal(4, s); result = r; });
        StepUntil(() => result != null);

        Assert.Equal(DeleteDataResult.NoError, result);
        Assert.False(Directory.Exists(SaveDir(4)));
        // A deleted slot then reads the same as one never written.
        Assert.Equal(LoadDataResult.NoSavedData, Read(4, new SaveGameData()));
    }

    // PS4 trophies

    [Fact]
    public void PS4TrophyManagerRegistersThePackAndUnlocksTheTrophyOfAnUnlockedAchievement()
    {
        AddPS4SaveManagers();
        new GameObject("GameManager").AddComponent<CDralaviaGameManager>();
        Master.AddManager<CDralaviaGameDataManager>("GameDataManager");
        Master.AddManager<CDralaviaAchievementManager>("AchievementManager");
        Master.AddManager<CPS4TrophyManager>("PS4TrophyManager");
        // The save is set for slot 0 before any achievement is checked.
        CDralaviaGameDataManager.Instance.SetSaveData(new SaveGameData { m_stompKills = 3 }, 0);

        CDralaviaAchievementManager.Instance.CheckAchievements(Ach.DeathFromAbove);
        CDralaviaAchievementManager.Instance.CheckAchievements(Ach.FlyingHigh);
        CDralaviaAchievementManager.Instance.CheckAchievements(Ach.TreasureHunter);

        // Only two of the three checks unlock a trophy, and the unlocks are recorded in this
        // order.
        Assert.Equal(new[] { 0, 14 }, Sony.NP.Trophies.StandInUnlocked);
        Assert.Contains("[CPS4TrophyManager] [Info] Registered Trophy Pack", Log);
        // Splitting on the message yields one more piece than it has occurrences, so 3 pieces
        // means 2 unlock logs.
        Assert.Equal(2, Log.Split("[CPS4TrophyManager] [Info] Trophy Unlocked").Length - 1);
    }
}
