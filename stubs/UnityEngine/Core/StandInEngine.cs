// The stand-in's own API, which the engine itself does not have: run frames, reset the world between tests
// (as entering play mode with a domain reload does), press keys and buttons, set the platform and language.
// The host and the tests use it; game code never does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandInEngine
    {
        static readonly List<(AsyncOperation op, Action action)> s_Later = new List<(AsyncOperation, Action)>();
        static Dictionary<FieldInfo, object> s_StaticSnapshot;
        static bool s_QuitSent;

        static StandInEngine() { Reset(); }

        /// <summary>True once Application.Quit was called; the frame that called it has sent OnApplicationQuit.</summary>
        public static bool QuitRequested { get { return Application.s_QuitRequested; } }

        /// <summary>Every error, exception and failed assert logged since the last Reset.</summary>
        public static IReadOnlyList<string> Errors { get { return Debug.s_Errors; } }

        public static void SetPlatform(RuntimePlatform platform) { Application.s_Platform = platform; }
        public static void SetSystemLanguage(SystemLanguage language) { Application.s_Language = language; }
        public static void SetPersistentDataPath(string path) { Application.s_PersistentDataPath = path; }
        /// <summary>The game's data folder (the project's Assets unless set), until the next Reset.</summary>
        public static void SetDataPath(string path) { Application.s_DataPath = path; }

        /// <summary>The length of one frame in seconds (before Time.timeScale); one fixed step a frame by default.</summary>
        public static void SetFrameStep(float seconds) { Time.s_FrameStep = seconds; Time.fixedDeltaTime = seconds; }

        public static void PressKey(KeyCode key) { Input.s_Held.Add(key); }
        public static void ReleaseKey(KeyCode key) { Input.s_Held.Remove(key); }
        public static void PressButton(string name) { Input.s_Buttons.Add(name); }
        public static void ReleaseButton(string name) { Input.s_Buttons.Remove(name); }
        public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
        /// <summary>Turns the mouse wheel by that much (the "Mouse ScrollWheel" axis) in the next frame.</summary>
        public static void ScrollMouse(float delta) { Input.s_Scroll += delta; }
        /// <summary>Types the text in the next frame (Input.inputString; "\b" is a backspace).</summary>
        public static void TypeText(string text) { Input.s_Typed += text; }

        /// <summary>Presses the key for one frame and releases it for the next: GetKeyDown, then GetKeyUp.</summary>
        public static void TapKey(KeyCode key)
        {
            PressKey(key); Step();
            ReleaseKey(key); Step();
        }

        internal static AsyncOperation Later(Action action) { return Later(new AsyncOperation(), action); }

        internal static AsyncOperation Later(AsyncOperation op, Action action)
        {
            op.m_DoneFrame = Time.frameCount + 1;
            s_Later.Add((op, action));
            return op;
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames && !Application.s_QuitRequested; i++) Step();
        }

        /// <summary>One frame: input, due loads, Start, FixedUpdate and physics, Update, coroutines, LateUpdate, end of frame.</summary>
        public static void Step()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = Time.s_FrameStep;
            Time.unscaledTime += Time.s_FrameStep;
            Time.deltaTime = Time.s_FrameStep * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.BeginFrame();

            foreach (var later in s_Later.Where(l => l.op.m_DoneFrame <= Time.frameCount).ToList())
            {
                s_Later.Remove(later);
                later.action();
                later.op.Finish();
            }

            float frameDelta = Time.deltaTime;
            while (Time.fixedDeltaTime > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                Broadcast("FixedUpdate");
                Physics2DStep(Time.fixedDeltaTime);
                Coroutines.Resume("fixed");
            }
            Time.deltaTime = frameDelta;

            RunStarts();
            Broadcast("Update");
            Invokes.Run();
            Coroutines.Resume("update");
            Broadcast("LateUpdate");
            Camera.RenderFrame();
            Coroutines.Resume("end");
            World.ProcessDestroys(true);

            if (Application.s_QuitRequested && !s_QuitSent)
            {
                s_QuitSent = true;
                foreach (GameObject go in World.LiveObjects().ToList()) go.SendMessageInternal("OnApplicationQuit", null);
            }
        }

        static void RunStarts()
        {
            foreach (Behaviour b in ActiveBehaviours().Where(b => !b.m_Started).ToList())
            {
                if (!b.isActiveAndEnabled || b.m_Started) continue;
                b.m_Started = true;
                Messages.Call(b, "Start", null);
            }
        }

        static IEnumerable<Behaviour> ActiveBehaviours()
        {
            return World.s_Objects.Where(g => g.IsAlive && g.activeInHierarchy).ToList()
                .SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).Where(b => b.IsAlive && b.m_Awoken);
        }

        static void Broadcast(string message)
        {
            foreach (Behaviour b in ActiveBehaviours().Where(b => b.m_Enabled && b.m_Started).ToList())
                if (b.isActiveAndEnabled) Messages.Call(b, message, null);
        }

        static void Physics2DStep(float dt)
        {
            MethodInfo step = typeof(StandInEngine).Assembly.GetType("UnityEngine.Physics2D")?.GetMethod("StepInternal", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            step?.Invoke(null, new object[] { dt });
        }

        /// <summary>
        /// A fresh world: no objects, scenes "DontDestroyOnLoad" and the given first scene, time 0, no keys,
        /// empty PlayerPrefs and persistent data, desktop platform, English; static fields of the game
        /// assembly (Assembly-CSharp) back to their first values, as a domain reload leaves them.
        /// </summary>
        public static void Reset(string firstScene = "Boot")
        {
            foreach (GameObject go in World.s_Objects.ToList()) go.m_Destroyed = true;
            World.s_Objects.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            s_Later.Clear();
            s_QuitSent = false;
            Application.s_QuitRequested = false;
            Application.s_Platform = RuntimePlatform.LinuxPlayer;
            Application.s_Language = SystemLanguage.English;
            Application.targetFrameRate = -1;
            Application.s_DataPath = null;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Debug.s_Errors.Clear();
            Resources.ClearCache();
            if (Directory.Exists(Application.s_PersistentDataPath)) Directory.Delete(Application.s_PersistentDataPath, true);
            SceneManager.Reset(firstScene);
            Assembly game = ResetGameStatics();
            foreach (Assembly a in new[] { typeof(StandInEngine).Assembly, game })
                foreach (Type t in a == null ? new Type[0] : SafeTypes(a))
                    if (!t.ContainsGenericParameters)
                        t.GetMethod("ResetInternal", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null)?.Invoke(null, null);
        }

        /// <summary>The stand-in's own statics and the plug-ins' reset through a static ResetInternal().</summary>
        static Assembly ResetGameStatics()
        {
            Assembly game;
            try { game = Assembly.Load("Assembly-CSharp"); }
            catch (IOException) { return null; }
            if (s_StaticSnapshot == null)
            {
                s_StaticSnapshot = new Dictionary<FieldInfo, object>();
                foreach (Type t in SafeTypes(game))
                {
                    if (t.ContainsGenericParameters) continue;
                    try { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle); } catch (Exception) { }
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && !f.IsInitOnly) s_StaticSnapshot[f] = Snapshot(f.GetValue(null));
                }
                return game;
            }
            foreach (var pair in s_StaticSnapshot)
            {
                object first = pair.Value;
                if (first is ListSnapshot ls) { ls.List.Clear(); foreach (object o in ls.Items) ls.List.Add(o); first = ls.List; }
                else if (first is DictSnapshot ds) { ds.Dict.Clear(); foreach (DictionaryEntry e in ds.Items) ds.Dict[e.Key] = e.Value; first = ds.Dict; }
                pair.Key.SetValue(null, first);
            }
            return game;
        }

        sealed class ListSnapshot { public IList List; public object[] Items; }
        sealed class DictSnapshot { public IDictionary Dict; public DictionaryEntry[] Items; }

        static object Snapshot(object value)
        {
            if (value is IList list && !(value is Array)) return new ListSnapshot { List = list, Items = list.Cast<object>().ToArray() };
            if (value is IDictionary dict) return new DictSnapshot { Dict = dict, Items = dict.Cast<DictionaryEntry>().ToArray() };
            return value;
        }

        static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }
}
