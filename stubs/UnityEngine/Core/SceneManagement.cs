// Stand-in for the Unity engine's UnityEngine.SceneManagement: scenes built by registered builders, single and additive loads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        static int s_NextHandle;
        public readonly int Handle = ++s_NextHandle;
        public string Name;
        public bool Loaded = true;
    }

    /// <summary>
    /// The engine's Scene also has buildIndex, path, rootCount and IsValid(), which this stub does
    /// not have.
    /// </summary>
    public struct Scene
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        public int handle => m_Data?.Handle ?? 0;
        public string name => m_Data?.Name;
        public bool isLoaded => m_Data != null && m_Data.Loaded;
        public GameObject[] GetRootGameObjects()
        {
            var d = m_Data;
            return Engine.s_GameObjects.Where(g => !g.m_Destroyed && !g.m_Asset && g.transform.m_Parent == null && g.m_Scene == d && d != null).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.m_Data == b.m_Data;
        public static bool operator !=(Scene a, Scene b) => a.m_Data != b.m_Data;
        public override bool Equals(object other) => other is Scene s && s == this;
        public override int GetHashCode() => handle;
    }

    /// <summary>
    /// The engine's SceneManager also has GetSceneAt, GetSceneByBuildIndex,
    /// sceneCountInBuildSettings and UnloadSceneAsync, which this stub lacks.
    /// </summary>
    public static class SceneManager
    {
        static readonly List<string> s_Build = new List<string>();
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<(SceneData scene, LoadSceneMode mode, AsyncOperation op)> s_Pending = new List<(SceneData, LoadSceneMode, AsyncOperation)>();
        static SceneData s_Active, s_Building, s_DontDestroy;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() { Reset(); }

        internal static SceneData CurrentScene => s_Building ?? s_Active;
        internal static SceneData DontDestroyScene => s_DontDestroy ??= new SceneData { Name = "DontDestroyOnLoad" };

        internal static void Register(string name, Action build)
        {
            s_Builders[name] = build;
            if (!s_Build.Contains(name)) s_Build.Add(name);
        }

        internal static void Forget()
        {
            s_Builders.Clear();
            s_Build.Clear();
        }

        internal static void Reset()
        {
            s_Pending.Clear();
            s_Loaded.Clear();
            s_Active = new SceneData { Name = "" };
            s_Loaded.Add(s_Active);
            s_Building = null;
        }

        public static int sceneCount => s_Loaded.Count;
        public static Scene GetActiveScene() => new Scene(s_Active);
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_Data == null || !scene.m_Data.Loaded) return false;
            var old = s_Active;
            s_Active = scene.m_Data;
            if (old != s_Active) Engine.Safe(activeSceneChanged, new Scene(old), scene);
            return true;
        }
        public static Scene GetSceneByName(string name) => new Scene(s_Loaded.LastOrDefault(s => s.Name == name));
        /// <summary>
        /// A child object or a scene with no data is left where it is without any message, while
        /// the engine reports an error when the object is not a root.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.m_Parent == null && scene.m_Data != null) go.m_Scene = scene.m_Data;
        }

        static string NameOf(int index)
        {
            if (index >= 0 && index < s_Build.Count) return s_Build[index];
            Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
            return null;
        }
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Request(sceneName, mode, null);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { var n = NameOf(sceneBuildIndex); if (n != null) LoadScene(n, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Request(sceneName, mode, op);
            return op;
        }

        public static bool UnloadScene(string sceneName) => Unload(s_Loaded.FirstOrDefault(s => s.Name == sceneName));

        static bool Unload(SceneData d)
        {
            if (d == null || !s_Loaded.Contains(d) || (d.Loaded && s_Loaded.Count(s => s.Loaded) == 1)) return false;
            s_Pending.RemoveAll(p => p.scene == d);
            foreach (var go in new Scene(d).GetRootGameObjects()) Engine.DestroyNow(go);
            s_Loaded.Remove(d);
            d.Loaded = false;
            Engine.Safe(sceneUnloaded, new Scene(d));
            if (s_Active == d) SetActiveScene(new Scene(s_Loaded.First(s => s.Loaded)));
            return true;
        }

        /// <summary>
        /// Any name is accepted and queued, and a name with no registered builder later loads as an
        /// empty scene; the engine logs an error and loads nothing for a scene that is not in the
        /// build settings.
        /// </summary>
        static void Request(string name, LoadSceneMode mode, AsyncOperation op)
        {
            var d = new SceneData { Name = name, Loaded = false };
            s_Loaded.Add(d);
            s_Pending.Add((d, mode, op));
        }

        internal static void ProcessPending()
        {
            if (s_Pending.Count == 0) return;
            var list = s_Pending.ToList();
            s_Pending.Clear();
            foreach (var p in list)
            {
                if (p.op != null && !p.op.allowSceneActivation) { p.op.m_Progress = 0.9f; s_Pending.Add(p); continue; }
                if (!s_Loaded.Contains(p.scene)) continue;
                Load(p.scene, p.mode);
                p.op?.Complete();
            }
        }

        static void Load(SceneData d, LoadSceneMode mode)
        {
            var name = d.Name;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in Engine.s_GameObjects.ToArray())
                    if (!go.m_Destroyed && !go.m_Asset && go.transform.m_Parent == null && go.m_Scene != s_DontDestroy) Engine.DestroyNow(go);
                foreach (var s in s_Loaded.ToArray())
                    if (s.Loaded) { s.Loaded = false; s_Loaded.Remove(s); Engine.Safe(sceneUnloaded, new Scene(s)); }
            }
            d.Loaded = true;
            var old = s_Active;
            if (mode == LoadSceneMode.Single) { s_Active = d; Time.s_LevelLoad = Time.s_Time; }
            var prevBuilding = s_Building;
            s_Building = d;
            try
            {
                if (s_Builders.TryGetValue(name, out var build)) build();
                else Debug.Log("Scene '" + name + "' has no builder in this stand-in engine: it loads empty.");
            }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_Building = prevBuilding; }
            if (old != s_Active) Engine.Safe(activeSceneChanged, new Scene(old), new Scene(s_Active));
            Engine.Safe(sceneLoaded, new Scene(d), mode);
        }
    }
}
