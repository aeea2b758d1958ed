/*
 * Boots the start scene in-process, steps frames, and checks what the boot leaves behind. It
 * checks the order of the AddManager log entries, the frame rate taken from static data, the title
 * logic, and which theme the title plays with and without the melody cheat. Setting a platform
 * before booting changes which managers appear in that order. The last test instead runs the host
 * program as a child process, sends Escape once the title starts, and reads the quit log from its
 * output.
 */
using System;
using System.Diagnostics;
using System.IO;
using DRALAVIA;
using UnityEngine;
using Xunit;

/// <summary>The start boots the managers, reaches the title logic and quits on Escape.</summary>
public class BootTests : GameTest
{
    /// <summary>
    /// The default boot's AddManager names in their required relative order: eleven entries, the
    /// same count the Escape test expects the quit to remove.
    /// </summary>
    static readonly string[] ManagerOrder =
    {
        "SteamManager", "LogicManager", "GuiManager", "LanguageManager", "SaveDataManager", "GameDataManager",
        "AudioManager", "AchievementManager", "SteamAchievementManager", "StaticDataManager", "SettingsManager"
    };

    [Fact]
    public void BootAddsTheManagersInOrderSetsTheFrameRateAndQueuesTheTitle()
    {
        Program.CreateBootScene();
        StandInEngine.Step(3);

        AssertAddedInOrder(ManagerOrder);
        Assert.DoesNotContain("PS4", Log);
        // Both checks together stop a zero or negative rate on both sides from passing as equal.
        Assert.Equal(CStaticDataManager.Instance.GetInt("TargetFrameRate"), Application.targetFrameRate);
        Assert.True(Application.targetFrameRate > 0);
        Assert.NotNull(CLogicManager.Instance.GetLogic<CDralaviaMenuTitleScreen>());
        Assert.NotNull(CDralaviaMenuTitleScreen.Instance);
    }

    [Fact]
    public void BootOnPS4AddsTheStorageProviderAndTheTrophyManagerInTheirPlaces()
    {
        StandInEngine.SetPlatform(RuntimePlatform.PS4);
        Program.CreateBootScene();
        StandInEngine.Step(3);

        AssertAddedInOrder("LanguageManager", "PS4 Storage Provider", "SaveDataManager",
            "SteamAchievementManager", "PS4TrophyManager", "StaticDataManager");
        CDralaviaMasterManager.Instance.OnApplicationQuit();
    }

    void AssertAddedInOrder(params string[] names)
    {
        // Each name's first "AddManager: " entry must lie after the previous name's. Because at
        // starts at -1, a missing name (IndexOf gives -1) fails even when it is first. The space
        // after the colon stops a name from matching the tail of a longer name, as
        // AchievementManager otherwise would. Example: entries found at 10, 40 and 25 fail on the
        // third name.
        int at = -1;
        foreach (string name in names)
        {
            int next = Log.IndexOf("AddManager: " + name, StringComparison.Ordinal);
            Assert.True(next > at, name + " added out of order or not at all");
            at = next;
        }
    }

    [Fact]
    public void TitlePlaysTheTitleMusicOnceTheSplashIsOver()
    {
        Program.CreateBootScene();
        StandInEngine.Step(5);

        Assert.True(CAudioManager.Instance.IsPlaying("lvl_main_theme"));
        Assert.True(CDralaviaAudioMixer.Instance);
        Assert.Equal("Title", CDralaviaAudioMixer.Instance.m_CurrentPlaySound);
        Assert.False(CAudioManager.Instance.IsPlaying("lvl_Boss_Final_theme"));
    }

    [Fact]
    public void TitlePlaysTheFinalBossThemeWithTheMelodyCheat()
    {
        Program.CreateBootScene();
        CDralaviaGameManager.GetInstance().m_melodieCheat = true;
        StandInEngine.Step(5);

        Assert.True(CAudioManager.Instance.IsPlaying("lvl_Boss_Final_theme"));
        Assert.False(CAudioManager.Instance.IsPlaying("lvl_main_theme"));
    }

    [Fact]
    public void EscapeOnTheTitleQuitsTheProgram()
    {
        string host = Path.Combine(AppContext.BaseDirectory, "DralaviaHost.dll");
        var info = new ProcessStartInfo("dotnet", "\"" + host + "\"")
        {
            WorkingDirectory = Root, RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
        };
        using (Process p = Process.Start(info))
        {
            // Collects output until the title's StartLogic line, which is not added to log, then
            // sends "Escape" and returns the text plus everything up to the end of output. If
            // output ends first, line is null and the assert faults the task, and the wait below
            // rethrows that.
            var reading = System.Threading.Tasks.Task.Run(() =>
            {
                string line, log = string.Empty;
                while ((line = p.StandardOutput.ReadLine()) != null && !line.Contains("StartLogic: DRALAVIA.CDralaviaMenuTitleScreen")) log += line + "\n";
                Assert.NotNull(line);
                p.StandardInput.WriteLine("Escape");
                return log + p.StandardOutput.ReadToEnd();
            });
            bool ended;
            // Waits up to 60 s for the reader, then up to 30 s for the exit; the finally kills a
            // child still running after a timeout or a fault.
            try { ended = reading.Wait(60000) && p.WaitForExit(30000); }
            finally { if (!p.HasExited) p.Kill(); }
            Assert.True(ended, "the program did not end");
            string log = reading.Result;
            Assert.Contains("OnApplicationQuit: removing 11 managers", log);
            Assert.DoesNotContain("ran ", log);
        }
    }
}
