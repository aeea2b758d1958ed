/*
 * Base class for the game tests, giving each test a fresh world. The constructor changes to the
 * repository root, sends saves to a temp folder for this process, captures Console output into
 * Log, resets the engine and hooks scene loading. Scenes registered with Holds are filled when
 * they load, and Dispose puts the console back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh stand-in world, run from the repository root, with its log captured.</summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Found once per process, when the type is first used.
    /// </summary>
    protected static readonly string Root = FindRoot();
    readonly StringWriter m_Log = new StringWriter();
    readonly TextWriter m_Console = Console.Out;
    readonly Dictionary<string, Action> m_Scenes = new Dictionary<string, Action>();

    protected GameTest()
    {
        Directory.SetCurrentDirectory(Root);
        // The process id keeps save files of separate test processes apart.
        StandInEngine.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "DralaviaTests", Environment.ProcessId.ToString()));
        Console.SetOut(m_Log);
        StandInEngine.Reset();
        SceneManager.sceneLoaded += BuildScene;
    }

    protected string Log { get { return m_Log.ToString(); } }

    /// <summary>What the scene holds (scenes are not written), built into it when it loads.</summary>
    protected void Holds(string scene, Action build) { m_Scenes[scene] = build; }

    /// <summary>
    /// Switches the active scene to the one just loaded, so the objects the builder creates go into
    /// it, then restores the previous active scene. Scenes with no builder are ignored.
    /// </summary>
    void BuildScene(Scene scene, LoadSceneMode mode)
    {
        Action build;
        if (!m_Scenes.TryGetValue(scene.name, out build)) return;
        Scene active = SceneManager.GetActiveScene();
        SceneManager.SetActiveScene(scene);
        build();
        SceneManager.SetActiveScene(active);
    }

    public void Dispose() { Console.SetOut(m_Console); }

    /// <summary>
    /// CallerFilePath gives this source file's path at compile time; the loop walks up from its
    /// folder, for example tests/Dralavia.Tests, then tests, to the first folder holding
    /// Dralavia.csproj, and throws if none does.
    /// </summary>
    static string FindRoot([CallerFilePath] string source = "")
    {
        for (DirectoryInfo d = new DirectoryInfo(Path.GetDirectoryName(source)); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "Dralavia.csproj"))) return d.FullName;
        throw new InvalidOperationException("repository root not found");
    }
}
