// The start: creates the objects the boot scene holds, runs frames at a fixed step, turns each typed line
// into a key press (a KeyCode name), and ends when the game quits or after --frames N.
using System;
using System.Collections.Concurrent;
using System.Threading;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = -1;
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--frames") frames = int.Parse(args[i + 1]);

        var typed = new ConcurrentQueue<string>();
        var reader = new Thread(() => { string line; while ((line = Console.ReadLine()) != null) typed.Enqueue(line.Trim()); });
        reader.IsBackground = true;
        reader.Start();

        StandInEngine.Reset("Boot");
        CreateBootScene();

        KeyCode? held = null;
        for (int frame = 0; frames < 0 || frame < frames; frame++)
        {
            if (held.HasValue) { StandInEngine.ReleaseKey(held.Value); held = null; }
            else if (typed.TryDequeue(out string name) && name.Length > 0)
            {
                if (Enum.TryParse(name, true, out KeyCode key)) { StandInEngine.PressKey(key); held = key; Console.WriteLine("[Host] key " + key); }
                else Console.WriteLine("[Host] not a KeyCode: " + name);
            }
            StandInEngine.Step();
            if (StandInEngine.QuitRequested) { Console.WriteLine("[Host] quit after frame " + Time.frameCount); return 0; }
            if (frames < 0) Thread.Sleep(16);
        }
        Console.WriteLine("[Host] ran " + Time.frameCount + " frames");
        return 0;
    }

    /// <summary>The boot scene: the persistent objects, then the init object set to GameStart.</summary>
    public static void CreateBootScene()
    {
        SceneManager.sceneLoaded += AddGuiCanvas;
        new GameObject("GameManager").AddComponent<CDralaviaGameManager>();
        new GameObject("InputManager").AddComponent<InputManager>();
        CDralaviaAudioMixer mixer = new GameObject("AudioMixer", typeof(CDontDestroyOnLoad)).AddComponent<CDralaviaAudioMixer>();
        mixer.m_audioSnapshots = Array.ConvertAll(new[] { "ingame", "season_active", "patty_whistle", "death", "boss_death" },
            n => new UnityEngine.Audio.AudioMixerSnapshot { name = n });

        var init = new GameObject("GameInit");
        init.SetActive(false);
        init.AddComponent<CDralaviaGameInit>().Type = CDralaviaGameInit.StartType.GameStart;
        init.SetActive(true);
    }

    /// <summary>
    /// Scenes are not written; what a GUI scene holds for its logic is its canvas root, which registers
    /// with the logic of that scene as a loaded scene's canvas does.
    /// </summary>
    static void AddGuiCanvas(Scene scene, LoadSceneMode mode)
    {
        if (!(CLogicManager.Instance.GetLogicBySceneName(scene.name) is CLogicUGui)) return;
        var canvas = new GameObject("Canvas", typeof(Canvas));
        SceneManager.MoveGameObjectToScene(canvas, scene);
        canvas.AddComponent<CUGuiScreen>();
    }
}
