// Stand-in for the Unity engine's player loop: one call runs one frame; messages by reflection, activation, destruction, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Runs one frame per RunFrame call: pending scene loads, Start calls, as many fixed steps as
    /// fit before the current time, then Update, due Invokes, resumed coroutines, LateUpdate,
    /// end-of-frame coroutines, quit messages and due destroys. Message methods are looked up once
    /// per type by reflection and called through Call, which logs exceptions instead of letting
    /// them escape. Wake, UpdateLive, Activate and Deactivate keep a component's awoken, live and
    /// started flags in step with its GameObject, and s_Version is bumped on changes so FindObjects
    /// can reuse cached results until something changes.
    /// </summary>
    public static class Engine
    {
        internal sealed class Msgs
        {
            public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit;
            public bool Frame => FixedUpdate != null || Update != null || LateUpdate != null;
        }
        internal sealed class InvokeEntry { public MonoBehaviour Owner; public string Name; public double At; public bool Cancelled; }

        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<(Object obj, double at)> s_PendingDestroy = new List<(Object, double)>();
        static readonly List<Component> s_Receivers = new List<Component>();
        static readonly List<Component> s_PendingStart = new List<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly Dictionary<Type, Msgs> s_Msgs = new Dictionary<Type, Msgs>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();
        static string s_PersistentDataPath;
        internal static bool s_QuitSent;
        internal const double Eps = 1e-5;

        internal static event Action<float> PhysicsStep;
        internal static event Action FrameUpdate;
        internal static event Action FrameEnd;

        public static bool QuitRequested { get; set; }
        public static int FrameCount { get; private set; }

        public static string PersistentDataPath
        {
            get
            {
                // The path comes from a set value, then the GAME_PERSISTENT_DATA_PATH variable,
                // then a PersistentData folder under the working directory, and the folder is
                // created on every read; Unity instead gives a fixed per-user folder chosen by the
                // platform.
                var p = s_PersistentDataPath ?? Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                Directory.CreateDirectory(p);
                return p;
            }
            set => s_PersistentDataPath = value;
        }

        public static GameObject CreatePrefab(string name) => new GameObject(name, typeof(Transform), true);
        public static void RegisterScene(string name, Action build) => SceneManager.Register(name, build);

        public static void RunFrame(float deltaTime)
        {
            FrameCount++;
            Time.Advance(deltaTime);
            SceneManager.ProcessPending();
            RunStarts();
            while (Time.timeScale > 0 && Time.fixedDeltaTime > 0 && Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-7)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixed = true;
                try
                {
                    RunStarts();
                    CallAll(m => m.FixedUpdate);
                    Safe(PhysicsStep, Time.fixedDeltaTime);
                    RunCoroutines(Coroutine.Wait.Fixed);
                }
                finally { Time.s_InFixed = false; }
            }
            RunStarts();
            CallAll(m => m.Update);
            RunInvokes();
            RunCoroutines(Coroutine.Wait.Frame);
            Safe(FrameUpdate);
            CallAll(m => m.LateUpdate);
            RunCoroutines(Coroutine.Wait.EndOfFrame);
            Safe(FrameEnd);
            if (QuitRequested && !s_QuitSent)
            {
                s_QuitSent = true;
                foreach (var go in LiveGameObjects().ToArray())
                    foreach (var c in go.m_Components.ToArray()) if (c.m_Msgs.OnApplicationQuit != null) Call(c, c.m_Msgs.OnApplicationQuit);
            }
            ProcessDestroys();
            s_GameObjects.RemoveAll(g => g.m_Destroyed);
            s_Receivers.RemoveAll(c => c.m_Destroyed);
        }

        public static void Reset()
        {
            for (int pass = 0; pass < 5 && s_GameObjects.Any(g => !g.m_Destroyed && !g.IsAsset); pass++)
                foreach (var go in s_GameObjects.ToArray())
                    if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_Asset) DestroyNow(go);
            s_Coroutines.Clear(); s_Invokes.Clear(); s_PendingDestroy.Clear();
            s_GameObjects.RemoveAll(g => g.m_Destroyed);
            s_Receivers.RemoveAll(c => c.m_Destroyed);
            s_PendingStart.RemoveAll(c => c.m_Destroyed);
            Time.Reset();
            SceneManager.Reset();
            SceneManager.Forget();
            Random.InitState(Random.DefaultSeed);
            QuitRequested = false; s_QuitSent = false; FrameCount = 0;
            PlayerPrefs.s_Values = null;
        }

        internal static void Safe(Delegate d, params object[] args)
        {
            if (d == null) return;
            foreach (var h in d.GetInvocationList())
            {
                try { h.DynamicInvoke(args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // ---- messages ----
        static MethodInfo Find0(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }
        internal static Msgs GetMsgs(Type t)
        {
            lock (s_Msgs)
            {
                if (s_Msgs.TryGetValue(t, out var m)) return m;
                return s_Msgs[t] = new Msgs
                {
                    Awake = Find0(t, "Awake"), OnEnable = Find0(t, "OnEnable"), Start = Find0(t, "Start"), FixedUpdate = Find0(t, "FixedUpdate"),
                    Update = Find0(t, "Update"), LateUpdate = Find0(t, "LateUpdate"), OnDisable = Find0(t, "OnDisable"), OnDestroy = Find0(t, "OnDestroy"),
                    OnApplicationQuit = Find0(t, "OnApplicationQuit"),
                };
            }
        }

        internal static void Call(Component c, MethodInfo m, object[] args = null)
        {
            try
            {
                var r = m.Invoke(c, args);
                // Any message method here that returns an IEnumerator is run as a coroutine,
                // Update included, while Unity does this for Start but reports an error for an
                // Update written as a coroutine.
                if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Track(Component c)
        {
            c.m_Msgs = GetMsgs(c.GetType());
            if (c.m_Msgs.Frame) s_Receivers.Add(c);
        }

        static void CallAll(Func<Msgs, MethodInfo> pick)
        {
            int n = s_Receivers.Count;
            for (int i = 0; i < n; i++)
            {
                var c = s_Receivers[i];
                var m = pick(c.m_Msgs);
                if (m != null && c.m_Started && c.m_Live && !c.m_Destroyed) Call(c, m);
            }
        }

        static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                var ready = new List<Component>();
                var keep = new List<Component>();
                foreach (var c in s_PendingStart) if (c.m_Destroyed) { } else if (c.m_Live) ready.Add(c); else keep.Add(c);
                s_PendingStart.Clear();
                s_PendingStart.AddRange(keep);
                if (ready.Count == 0) break;
                foreach (var c in ready)
                {
                    if (c.m_Destroyed) continue;
                    if (!c.m_Live) { s_PendingStart.Add(c); continue; }
                    c.m_Started = true;
                    if (c.m_Msgs.Start != null) Call(c, c.m_Msgs.Start);
                }
            }
        }

        // ---- activation ----
        internal static void Wake(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c.m_Msgs.Start != null || c.m_Msgs.Frame) s_PendingStart.Add(c); else c.m_Started = true;
                if (c.m_Msgs.Awake != null) Call(c, c.m_Msgs.Awake);
            }
            UpdateLive(c);
        }

        internal static void UpdateLive(Component c)
        {
            bool want = c.m_Awoken && !c.m_Destroyed && c.m_GameObject.IsLive && (!(c is Behaviour b) || b.m_Enabled);
            if (want == c.m_Live) return;
            c.m_Live = want;
            var m = want ? c.m_Msgs.OnEnable : c.m_Msgs.OnDisable;
            if (m != null) Call(c, m);
        }

        internal static void Activate(GameObject go)
        {
            if (!go.IsLive) return;
            foreach (var c in go.m_Components.ToArray()) if (go.IsLive) Wake(c);
            foreach (var ch in go.transform.m_Children.ToArray()) Activate(ch.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            bool live = go.IsLive;
            foreach (var c in go.m_Components.ToArray())
            {
                UpdateLive(c);
                if (!live && c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            foreach (var ch in go.transform.m_Children.ToArray()) Deactivate(ch.gameObject);
        }

        // ---- destruction ----
        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            s_Version++;
            if (o is GameObject go)
            {
                var all = new List<GameObject>();
                void Collect(Transform t) { all.Add(t.gameObject); foreach (var ch in t.m_Children) Collect(ch); }
                Collect(go.transform);
                foreach (var g in all) g.m_Dying = true;
                Deactivate(go);
                foreach (var g in all) foreach (var c in g.m_Components.ToArray()) DestroyComponent(c);
                foreach (var g in all) g.m_Destroyed = true;
                if (go.transform.m_Parent != null) { go.m_Scene = go.SceneData; go.transform.SetParentRaw(null); }
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c) { DestroyComponent(c); c.m_GameObject.m_Components.Remove(c); }
            else o.m_Destroyed = true;
            s_Version++;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c.m_Live) { c.m_Live = false; if (c.m_Msgs.OnDisable != null) Call(c, c.m_Msgs.OnDisable); }
            if (c.m_Awoken && c.m_Msgs.OnDestroy != null) Call(c, c.m_Msgs.OnDestroy);
            if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
            c.m_Destroyed = true;
        }

        static void ProcessDestroys()
        {
            var now = Time.s_Time + Eps;
            while (true)
            {
                var due = s_PendingDestroy.Where(p => p.at <= now).ToList();
                if (due.Count == 0) return;
                s_PendingDestroy.RemoveAll(p => p.at <= now);
                foreach (var p in due) DestroyNow(p.obj);
            }
        }

        // ---- look-ups ----
        internal static IEnumerable<GameObject> LiveGameObjects() => s_GameObjects.ToArray().Where(g => g.IsLive);

        internal static int s_Version;
        static int s_FindVersion;
        static readonly Dictionary<(Type, bool), Object[]> s_FindCache = new Dictionary<(Type, bool), Object[]>();

        internal static Object[] FindObjects(Type type, bool includeInactive)
        {
            if (s_FindVersion != s_Version) { s_FindCache.Clear(); s_FindVersion = s_Version; }
            if (s_FindCache.TryGetValue((type, includeInactive), out var r)) return r;
            var l = new List<Object>();
            foreach (var go in s_GameObjects)
            {
                if (go.m_Destroyed || go.m_Dying || go.IsAsset || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) l.Add(go);
                foreach (var c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) l.Add(c);
            }
            return s_FindCache[(type, includeInactive)] = l.ToArray();
        }

        internal static MethodInfo FindMethod(Type type, string name, object arg)
        {
            MethodInfo[] cands;
            lock (s_Methods)
            {
                if (!s_Methods.TryGetValue((type, name), out cands))
                {
                    var l = new List<MethodInfo>();
                    for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                        foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters
                                && !l.Any(x => x.GetParameters().Length == m.GetParameters().Length && (x.GetParameters().Length == 0 || x.GetParameters()[0].ParameterType == m.GetParameters()[0].ParameterType)))
                                l.Add(m);
                    s_Methods[(type, name)] = cands = l.ToArray();
                }
            }
            if (arg != null)
                foreach (var m in cands) if (m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) return m;
            foreach (var m in cands) if (m.GetParameters().Length == 0) return m;
            if (arg == null) foreach (var m in cands) return m;
            return null;
        }

        internal static bool Send(GameObject go, string name, object arg)
        {
            if (go == null || !go.IsLive) return false;
            bool any = false;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                var m = FindMethod(c.GetType(), name, arg);
                if (m == null) continue;
                any = true;
                object[] args = null;
                if (m.GetParameters().Length == 1)
                {
                    var pt = m.GetParameters()[0].ParameterType;
                    args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
                }
                Call(c, m, args);
            }
            return any;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_Destroyed || !owner.gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            owner.m_Coroutines.Add(co);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (true)
            {
                if (co.IsDone) return;
                if (co.m_Owner.m_Destroyed) { co.Stop(); return; }
                object cur;
                try
                {
                    if (!co.m_Routine.MoveNext()) { Finish(co); return; }
                    cur = co.m_Routine.Current;
                }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.IsDone) return;
                co.m_Frame = FrameCount;
                switch (cur)
                {
                    case WaitForSeconds w: co.m_Wait = Coroutine.Wait.Seconds; co.m_Until = Time.s_Time + w.m_Seconds; return;
                    case WaitForFixedUpdate _: co.m_Wait = Coroutine.Wait.Fixed; return;
                    case WaitForEndOfFrame _: co.m_Wait = Coroutine.Wait.EndOfFrame; return;
                    case AsyncOperation a: co.m_Wait = Coroutine.Wait.Async; co.m_Async = a; return;
                    case Coroutine c:
                        if (c.IsDone) continue;
                        co.m_Wait = Coroutine.Wait.Child; co.m_Child = c; co.m_OwnsChild = false; c.m_Waiters.Add(co);
                        return;
                    case IEnumerator e:
                        var child = new Coroutine(co.m_Owner, e);
                        co.m_Wait = Coroutine.Wait.Child; co.m_Child = child; co.m_OwnsChild = true; child.m_Waiters.Add(co);
                        co.m_Owner.m_Coroutines.Add(child);
                        s_Coroutines.Add(child);
                        Step(child);
                        return;
                    default: co.m_Wait = Coroutine.Wait.Frame; return;
                }
            }
        }

        internal static void Finish(Coroutine co)
        {
            if (co.IsDone) return;
            co.m_Wait = Coroutine.Wait.Done;
            co.m_Owner.m_Coroutines.Remove(co);
            if (co.m_OwnsChild) co.m_Child?.Stop();
            foreach (var w in co.m_Waiters.ToArray())
                if (w.m_Wait == Coroutine.Wait.Child && w.m_Child == co && !w.m_Owner.m_Destroyed && w.m_Owner.gameObject.IsLive) { w.m_Child = null; w.m_Wait = Coroutine.Wait.None; Step(w); }
            co.m_Waiters.Clear();
        }

        static void RunCoroutines(Coroutine.Wait phase)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                var w = co.m_Wait;
                if (phase == Coroutine.Wait.Frame)
                {
                    if (co.m_Frame == FrameCount) continue;
                    if (w == Coroutine.Wait.Seconds ? Time.s_Time + Eps < co.m_Until : w == Coroutine.Wait.Async ? !co.m_Async.isDone : w != Coroutine.Wait.Frame) continue;
                }
                else if (w != phase) continue;
                co.m_Wait = Coroutine.Wait.None;
                Step(co);
            }
            s_Coroutines.RemoveAll(c => c.IsDone);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string name, float time)
        {
            var e = new InvokeEntry { Owner = owner, Name = name, At = Time.s_Time + time };
            owner.m_Invokes.Add(e);
            s_Invokes.Add(e);
        }

        static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray().OrderBy(e => e.At))
            {
                if (e.Cancelled || e.At > Time.s_Time + Eps) continue;
                if (e.Owner.m_Destroyed) { e.Cancelled = true; continue; }
                e.Cancelled = true; e.Owner.m_Invokes.Remove(e);
                var m = FindMethod(e.Owner.GetType(), e.Name, null);
                if (m != null && m.GetParameters().Length == 0) Call(e.Owner, m);
                else Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Name + " couldn't be called.");
            }
            s_Invokes.RemoveAll(e => e.Cancelled);
        }
    }
}
