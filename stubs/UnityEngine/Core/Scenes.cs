// Stand-in for Unity's SceneManagement: a scene is a name and its objects; loading one adds an empty scene.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public partial struct Scene
    {
        internal int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }

        public int handle { get { return m_Handle; } }
        public string name { get { return IsValid() ? SceneManager.s_Names[m_Handle] : null; } }
        /// <summary>
        /// Gives the name alone, while Unity gives the scene's asset path.
        /// </summary>
        public string path { get { return name; } }
        /// <summary>
        /// Always -1, unlike Unity, which gives the scene's index in the build settings.
        /// </summary>
        public int buildIndex { get { return -1; } }
        public bool isLoaded { get { return IsValid() && SceneManager.s_Loaded.Contains(m_Handle); } }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public bool IsValid() { return SceneManager.s_Names.ContainsKey(m_Handle); }
        public GameObject[] GetRootGameObjects() { var h = m_Handle; return World.LiveObjects().Where(g => g.m_Scene.m_Handle == h && g.transform.parent == null).ToArray(); }
        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public override bool Equals(object o) { return o is Scene s && s.m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }

    public static partial class SceneManager
    {
        internal static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        internal static readonly List<int> s_Loaded = new List<int>();
        static int s_NextHandle;
        static int s_Active;
        internal static Scene DontDestroyOnLoadScene;

        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// Counts the DontDestroyOnLoad scene, which Reset puts in the loaded list, whereas Unity
        /// leaves it out of sceneCount and GetSceneAt.
        /// </summary>
        public static int sceneCount { get { return s_Loaded.Count; } }
        public static void MoveGameObjectToScene(GameObject go, Scene scene) { World.MoveToScene(go, scene); }
        public static Scene GetActiveScene() { return new Scene(s_Active); }
        public static Scene GetSceneAt(int index) { return new Scene(s_Loaded[index]); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            s_Active = scene.m_Handle;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (int h in s_Loaded) if (s_Names[h] == name) return new Scene(h);
            return new Scene(0);
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        // As in the engine, a scene that LoadScene asks for loads in the next frame.
        public static void LoadScene(string sceneName, LoadSceneMode mode) { StandInEngine.Later(() => Load(sceneName, mode)); }
        /// <summary>
        /// Makes an empty scene named Scene plus the number, while Unity loads the scene at that
        /// build index.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadScene("Scene" + sceneBuildIndex, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return StandInEngine.Later(() => Load(sceneName, mode));
        }

        public static bool UnloadScene(string sceneName) { return Unload(GetSceneByName(sceneName)); }
        public static bool UnloadScene(Scene scene) { return Unload(scene); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded) return null;
            return StandInEngine.Later(() => Unload(scene));
        }

        internal static Scene Create(string name)
        {
            int h = ++s_NextHandle;
            s_Names[h] = name;
            s_Loaded.Add(h);
            return new Scene(h);
        }

        static void Load(string name, LoadSceneMode mode)
        {
            Debug.Log("[Scene] load " + name + " (" + mode + ")");
            if (mode == LoadSceneMode.Single)
            {
                foreach (int h in s_Loaded.ToArray())
                    if (h != DontDestroyOnLoadScene.m_Handle) Unload(new Scene(h));
            }
            Scene scene = Create(name);
            if (mode == LoadSceneMode.Single || s_Active == 0) s_Active = scene.m_Handle;
            Time.s_LevelLoadTime = Time.time;
            sceneLoaded?.Invoke(scene, mode);
        }

        static bool Unload(Scene scene)
        {
            // Even the only loaded scene can go here, whereas Unity refuses to unload the last
            // loaded scene.
            if (!scene.isLoaded || scene == DontDestroyOnLoadScene) return false;
            foreach (GameObject root in scene.GetRootGameObjects()) World.DestroyNow(root);
            s_Loaded.Remove(scene.m_Handle);
            if (s_Active == scene.m_Handle) s_Active = s_Loaded.FirstOrDefault(h => h != DontDestroyOnLoadScene.m_Handle);
            return true;
        }

        internal static void Reset(string firstScene)
        {
            s_Names.Clear();
            s_Loaded.Clear();
            s_NextHandle = 0;
            sceneLoaded = null;
            DontDestroyOnLoadScene = Create("DontDestroyOnLoad");
            s_Active = Create(firstScene).m_Handle;
        }
    }
}
