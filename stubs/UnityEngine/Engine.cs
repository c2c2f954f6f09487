// Stands in for the engine's player loop: the host steps frames; scripts get their callbacks by name, coroutines and invokes run.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale = 1f;
        public static int frameCount { get; internal set; }
    }

    /// <summary>The host's side of the engine: reset, frames, pause, quit.</summary>
    public static class Engine
    {
        internal struct PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
        }

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Func<bool>> tickers = new List<Func<bool>>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Exceptions thrown by scripts; the engine logs them and goes on, as the real one does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Raised by Reset so stand-ins with static state can clear it.</summary>
        public static event Action Resetting;

        public static int Frame { get { return Time.frameCount; } }

        /// <summary>Ends the running game (its objects get OnDisable and OnDestroy) and starts afresh on a data folder.</summary>
        public static void Reset(string dataPath)
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            gameObjects.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            tickers.Clear();
            while (posted.TryDequeue(out _)) { }
            Exceptions.Clear();
            Time.time = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Application.Reset(dataPath);
            if (dataPath != null) Directory.CreateDirectory(dataPath);
            if (Resetting != null) Resetting();
        }

        /// <summary>Quits as the engine does: PlayerPrefs are written.</summary>
        public static void Quit() { PlayerPrefs.Save(); }

        /// <summary>Makes a prefab: an asset object whose hierarchy gets no callbacks; Instantiate makes live clones.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            go.isAsset = true;
            return go;
        }

        public static void Post(Action action) { posted.Enqueue(action); }

        public static void EveryFrame(Func<bool> tick) { tickers.Add(tick); }

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            float end = Time.time + seconds - dt * 0.5f;
            while (Time.time < end) Step(dt);
        }

        public static void Step(float dt = 1f / 60f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            while (posted.TryDequeue(out Action a)) Guard(a);
            Physics.Step();

            List<Behaviour> live = LiveBehaviours();
            foreach (Behaviour b in live)
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    object result = Call(b, "Start");
                    if (result is IEnumerator routine) StartCoroutine(b, routine, "Start");
                }
            foreach (Behaviour b in live)
                if (b.started && b.isActiveAndEnabled) Call(b, "Update");

            foreach (Func<bool> tick in tickers.ToArray())
            {
                bool more = false;
                Guard(() => more = tick());
                if (!more) tickers.Remove(tick);
            }

            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.endOfFrame) continue;
                if (c.waitingFor is Coroutine inner) { if (inner.done) Advance(c); }
                else if (c.waitingFor is AsyncOperation op) { if (op.isDone) Advance(c); }
                else if (c.waitingFor is WaitForSeconds) { if (Time.time >= c.resumeAt - 1e-5f) Advance(c); }
                else if (Time.frameCount >= c.resumeFrame) Advance(c);
            }

            foreach (PendingInvoke inv in invokes.ToArray())
                if (Time.time >= inv.at - 1e-5f)
                {
                    invokes.Remove(inv);
                    if (inv.owner) Call(inv.owner, inv.method);
                }

            foreach (Behaviour b in live)
                if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate");

            GUI.BeginFrame();
            // OnGUI runs once per frame here, unlike Unity, which calls it once per GUI event,
            // with at least a layout pass and a repaint.
            foreach (Behaviour b in live)
                if (b.started && b.isActiveAndEnabled) Call(b, "OnGUI");

            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.endOfFrame)
                {
                    c.endOfFrame = false;
                    Advance(c);
                }

            foreach (Object o in pendingDestroy.ToArray()) DestroyNow(o);
            pendingDestroy.Clear();
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>OnApplicationPause to every script on an active object.</summary>
        public static void Pause(bool paused)
        {
            foreach (Behaviour b in LiveBehaviours())
                if (b.gameObject.activeInHierarchy) Call(b, "OnApplicationPause", paused);
        }

        /// <summary>Calls a message (such as OnTriggerEnter) on the scripts of an active object, as the engine does.</summary>
        public static void SendMessageTo(GameObject go, string method, object arg)
        {
            if (!go || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && !b.destroyed) Call(b, method, arg);
        }

        static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.destroyed)
                    foreach (Component c in go.components)
                        if (c is Behaviour b) list.Add(b);
            return list;
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Behaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == args) { found = m; break; }
                if (found != null) break;
            }
            methods[(type, name, args)] = found;
            return found;
        }

        /// <summary>Calls a script's message by name if it has one; a thrown exception is logged and kept.</summary>
        internal static object Call(Behaviour b, string name, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), name, args.Length);
            if (m == null) return null;
            object result = null;
            Guard(() => result = m.Invoke(b, args));
            return result;
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Exceptions.Add(inner);
                Console.Error.WriteLine("Exception: " + inner);
            }
        }

        internal static void Activate(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        /// <summary>Sends Awake/OnEnable or OnDisable through a hierarchy whose active state may have changed.</summary>
        internal static void ActivityChanged(GameObject go, bool wasActive)
        {
            if (go.destroyed) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            Walk(go, g =>
            {
                foreach (Component c in g.components.ToArray())
                    if (c is Behaviour b && !b.destroyed)
                    {
                        if (now) { if (g.activeInHierarchy) Activate(b); }
                        else
                        {
                            if (b.enabled && b.awoken) Call(b, "OnDisable");
                            coroutines.RemoveAll(co => co.owner == (object)b);
                        }
                    }
            });
        }

        static void Walk(GameObject go, Action<GameObject> visit)
        {
            visit(go);
            foreach (Transform child in go.transform.children.ToArray())
                if (!child.destroyed) Walk(child.gameObject, visit);
        }

        internal static void DestroyLater(Object obj)
        {
            if (obj && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                bool active = go.activeInHierarchy;
                Walk(go, g =>
                {
                    foreach (Component c in g.components.ToArray()) DestroyComponent(c, active && g.activeInHierarchy);
                });
                Walk(go, g => g.destroyed = true);
                go.transform.SetParentRaw(null);
                gameObjects.RemoveAll(g => g.destroyed);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                if (active && b.enabled && b.awoken) Call(b, "OnDisable");
                if (b.awoken) Call(b, "OnDestroy");
                coroutines.RemoveAll(co => co.owner == (object)b);
                invokes.RemoveAll(i => i.owner == (object)b);
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(Behaviour owner, IEnumerator routine, string name)
        {
            Coroutine c = new Coroutine { owner = owner, root = routine, methodName = name };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(Behaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)owner && match(c)) c.done = true;
        }

        /// <summary>Runs a coroutine until its next yield and records what it waits for.</summary>
        static void Advance(Coroutine c)
        {
            c.waitingFor = null;
            while (!c.done)
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
                IEnumerator top = c.stack.Peek();
                bool moved = false;
                Guard(() => moved = top.MoveNext());
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is Coroutine)) { c.stack.Push(nested); continue; }
                c.waitingFor = y;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                else if (y is WaitForEndOfFrame) c.endOfFrame = true;
                else c.resumeFrame = Time.frameCount + 1;
                return;
            }
        }
    }
}
