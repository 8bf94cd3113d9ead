// Stand-in for the Unity player itself: the host API (scenes, frame loop, input, taps, pause, describe, reset),
// message dispatch by reflection, destroy queue, and waiting for registered background work.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Behaviour> live = new List<Behaviour>();
        static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        internal static readonly Dictionary<string, SceneRoot[]> scenes = new Dictionary<string, SceneRoot[]>();
        internal static string pendingScene; internal static AsyncOperation pendingSceneOp;
        static int inFlight;
        static bool backPending;
        internal static bool backThisFrame;
        static readonly List<string> guiPending = new List<string>();
        internal static readonly List<string> guiThisFrame = new List<string>();
        internal static readonly List<string> guiDrawn = new List<string>();   // what the last OnGUI pass drew, for Describe

        public static readonly ConcurrentQueue<string> LogLines = new ConcurrentQueue<string>();
        public static event Action<string> Log;
        // Called every frame after Update with the frame's delta time (DOTween, UniRx dispatchers, ...).
        public static event Action<float> OnFrame;
        // Called by Reset, so other stand-ins can forget their static state.
        public static event Action OnReset;
        public static bool QuitRequested { get; internal set; }
        public static int FrameCount { get; private set; }
        internal static bool inFrame;
        public static TimeSpan AsyncTimeout = TimeSpan.FromSeconds(15);

        public static void RegisterScene(string sceneName, params SceneRoot[] roots) => scenes[sceneName] = roots;
        public static void OpenFirstScene(string sceneName) => SceneManagement.SceneManager.Build(sceneName);

        // Async work: frames wait (in real time, bounded) until none is in flight. Post before EndAsync.
        public static void BeginAsync() => Interlocked.Increment(ref inFlight);
        public static void EndAsync() => Interlocked.Decrement(ref inFlight);
        public static void Track(Task task) { BeginAsync(); task.ContinueWith(_ => EndAsync(), TaskContinuationOptions.ExecuteSynchronously); }
        public static void Post(Action action) => posted.Enqueue(action);
        public static void WaitIdle()
        {
            var until = DateTime.UtcNow + AsyncTimeout;
            while (Volatile.Read(ref inFlight) > 0 && DateTime.UtcNow < until) Thread.Sleep(1);
        }

        public static void Back() => backPending = true;
        public static void Gui(string label) => guiPending.Add(label);

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (float t = 0; t < seconds - 1e-5f; t += dt) Frame(dt);
        }

        public static void Frame(float dt = 1f / 60f)
        {
            WaitIdle();
            FrameCount++;
            Time.deltaTime = dt; Time.time += dt;
            backThisFrame = backPending; backPending = false;
            guiThisFrame.Clear(); guiThisFrame.AddRange(guiPending); guiPending.Clear();
            inFrame = true;
            try
            {
                if (pendingScene != null) SceneManagement.SceneManager.Build(pendingScene);
                for (int n = posted.Count; n > 0 && posted.TryDequeue(out var a); n--) Guard(a);
                Coroutine.RunPhase(false, true);   // finished Resources loads are taken in early in the frame, as Unity's EarlyUpdate does
                foreach (var b in live.ToList()) if (b.enabledState && !b.started && !b.destroyed && !Dying(b)) { b.started = true; Send(b, "Start"); }
                // Coroutines waiting on null, WaitForSeconds and the other ordinary waits resume
                // here, before any Update. Unity resumes them after all Update calls and before
                // LateUpdate, so code that depends on that order can behave differently.
                Coroutine.RunPhase(false);
                // No FixedUpdate message is sent anywhere in this frame loop. Unity calls
                // FixedUpdate on a fixed time step before Update.
                Each("Update");
                Guard(() => OnFrame?.Invoke(dt));
                Each("LateUpdate");
                guiDrawn.Clear();
                // OnGUI is sent once per frame here. Unity calls OnGUI several times per frame,
                // once for layout and again for each event, including repaint.
                Each("OnGUI");
                Coroutine.RunPhase(true);
                foreach (var d in destroys.ToList()) if (d.due <= Time.time) { destroys.Remove(d); DestroyNow(d.obj); }
            }
            finally { inFrame = false; backThisFrame = false; guiThisFrame.Clear(); }
        }

        // A behaviour destroyed before its first Start never starts (the destroy lands at the frame's end).
        static bool Dying(Behaviour b)
        {
            var due = destroys.Where(d => d.due <= Time.time).Select(d => d.obj).ToList();
            for (Transform t = b.transform; t != null; t = t.parent) if (due.Contains(t.gameObject)) return true;
            return due.Contains(b);
        }

        static void Each(string message)
        {
            foreach (var b in live.ToList()) if (b.enabledState && b.started && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, message);
        }

        static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static void Send(Behaviour b, string message, params object[] args)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length && !x.IsGenericMethodDefinition);
                methods[(type, message)] = m;
            }
            if (m == null) return;
            try
            {
                object r = m.Invoke(b, args);
                // Here any message method that returns IEnumerator is started as a coroutine,
                // Awake and Update included. Unity runs only some messages as coroutines, such as
                // Start; it rejects Awake as a coroutine and does not run Update as one.
                if (r is System.Collections.IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        // Brings every behaviour under g in line with its active/enabled state (Awake, OnEnable, OnDisable).
        internal static void Refresh(GameObject g)
        {
            if (g.destroyed) return;
            foreach (var c in g.components.ToList()) Refresh(c);
            foreach (var t in g.transform.children.ToList()) Refresh(t.gameObject);
        }
        internal static void Refresh(Component c)
        {
            if (!(c is Behaviour b) || b.destroyed || b.gameObject.destroyed) return;
            if (b.gameObject.activeInHierarchy && !b.awoken) { b.awoken = true; live.Add(b); Send(b, "Awake"); }
            if (b.destroyed) return;
            bool want = b.gameObject.activeInHierarchy && b.enabled;
            if (want && !b.enabledState) { b.enabledState = true; Send(b, "OnEnable"); }
            else if (!want && b.enabledState) { b.enabledState = false; Send(b, "OnDisable"); }
            if (!b.gameObject.activeInHierarchy) Coroutine.StopAll(b);
        }

        internal static void SetInWorld(GameObject g, bool world)
        {
            g.inWorld = world;
            foreach (var t in g.transform.children) SetInWorld(t.gameObject, world);
        }
        internal static void GoLive(GameObject root)
        {
            SetInWorld(root, true);
            if (root.transform.parent == null && !roots.Contains(root)) roots.Add(root);
            Refresh(root);
        }

        internal static IEnumerable<GameObject> AllLiveObjects()
        {
            var stack = new Stack<Transform>(roots.ToList().Select(r => r.transform).Reverse());
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (t.go.destroyed) continue;
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }
        internal static IEnumerable<Object> LiveObjects(Type type) =>
            type == typeof(GameObject) ? AllLiveObjects().Where(g => g.activeInHierarchy)
            : AllLiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToList()).Where(c => !c.destroyed && type.IsInstanceOfType(c));

        internal static void ScheduleDestroy(Object obj, float t)
        {
            // Only GameObjects and Components are queued, so destroying any other Object, such as
            // an asset, does nothing in this stub. Unity's Destroy accepts any Object.
            if (obj is GameObject || obj is Component) destroys.Add((obj, Time.time + t));
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj is Component c && !(obj is Transform))
            {
                if (c.destroyed) return;
                if (c is Behaviour b) DestroyBehaviour(b);
                c.go?.components.Remove(c); c.destroyed = true;
                return;
            }
            GameObject g = obj as GameObject ?? (obj as Transform)?.go;
            if (g == null || g.destroyed) return;
            var all = new List<GameObject>();
            void Collect(GameObject x) { all.Add(x); foreach (var t in x.transform.children.ToList()) Collect(t.gameObject); }
            Collect(g);
            foreach (var x in all) foreach (var b in x.components.OfType<Behaviour>().ToList())
                    if (b.enabledState) { b.enabledState = false; Send(b, "OnDisable"); }
            foreach (var x in all) foreach (var b in x.components.OfType<Behaviour>().ToList()) DestroyBehaviour(b);
            if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform);
            roots.Remove(g);
            foreach (var x in all) { x.destroyed = true; foreach (var cc in x.components) cc.destroyed = true; }
        }
        static void DestroyBehaviour(Behaviour b)
        {
            if (b.enabledState) { b.enabledState = false; Send(b, "OnDisable"); }
            Coroutine.StopAll(b);
            if (b.awoken && live.Remove(b)) Send(b, "OnDestroy");
            b.destroyed = true;
        }

        // Clicks the active object with that name: pointer down, up and click go to the first object
        // (it or a parent) that handles each (Button, Toggle, EventTrigger, IPointer*Handler components).
        // "Name#2" taps the second active object of that name (copies of one prefab share their name).
        public static bool Tap(string objectName)
        {
            int hash = objectName.LastIndexOf('#');
            GameObject go = hash > 0 && int.TryParse(objectName.Substring(hash + 1), out int n)
                ? AllLiveObjects().Where(g => g.activeInHierarchy && g.name == objectName.Substring(0, hash)).ElementAtOrDefault(n - 1)
                : GameObject.Find(objectName);
            return go != null && Tap(go);
        }

        // Clicks that object as Tap(name) does.
        public static bool Tap(GameObject go)
        {
            var data = new PointerEventData(EventSystem.current) { pointerPress = go };
            bool handled = false;
            handled |= Dispatch<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            handled |= Dispatch<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            handled |= Dispatch<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            return handled;
        }
        static bool Dispatch<T>(GameObject go, Action<T> call)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var hs = t.gameObject.components.Where(c => c is T && !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToList();
                if (hs.Count == 0) continue;
                foreach (var h in hs) Guard(() => call(h));
                return true;
            }
            return false;
        }

        public static void Pause(bool paused)
        {
            foreach (var b in live.ToList()) if (b.isActiveAndEnabled && !b.destroyed) Send(b, "OnApplicationPause", paused);
            foreach (var b in live.ToList()) if (b.isActiveAndEnabled && !b.destroyed) Send(b, "OnApplicationFocus", !paused);
        }

        public static string Describe()
        {
            var sb = new StringBuilder();
            void Walk(Transform t, int depth)
            {
                var g = t.gameObject;
                if (!g.activeSelf || g.destroyed) return;
                sb.Append(' ', depth * 2).Append(g.name);
                var names = g.components.Where(c => !c.destroyed && (c.GetType().Assembly != typeof(Engine).Assembly || c is Button || c is Toggle)).Select(c => c.GetType().Name).ToList();
                if (names.Count > 0) sb.Append(" [").Append(string.Join(", ", names)).Append(']');
                foreach (var c in g.components)
                {
                    if (c is Text tx && !c.destroyed) sb.Append(" \"").Append(tx.text).Append('"');
                    else if (c is TMPro.TMP_Text tm && !c.destroyed) sb.Append(" \"").Append(tm.text).Append('"');
                    else if (c is Toggle tg && !c.destroyed) sb.Append(tg.isOn ? " (on)" : " (off)");
                }
                sb.Append('\n');
                foreach (var ch in t.children.ToList()) Walk(ch, depth + 1);
            }
            foreach (var r in roots.ToList()) Walk(r.transform, 0);
            foreach (string s in guiDrawn) sb.Append("(IMGUI) ").Append(s).Append('\n');
            return sb.ToString();
        }

        public static void Reset()
        {
            WaitIdle();
            foreach (var r in roots.ToList()) DestroyNow(r);
            Resources.cache.Clear();
            roots.Clear(); live.Clear(); destroys.Clear(); posted.Clear(); Coroutine.all.Clear();
            pendingScene = null; pendingSceneOp = null; SceneManagement.SceneManager.current = null;
            backPending = backThisFrame = false; guiPending.Clear(); guiThisFrame.Clear(); guiDrawn.Clear();
            Time.time = 0; Time.deltaTime = 0; FrameCount = 0; QuitRequested = false;
            PlayerPrefs.Forget(); Application.dataPath = null; EventSystem.current = null;
            while (LogLines.TryDequeue(out _)) { }
            OnReset?.Invoke();
        }

        internal static void WriteLog(string line)
        {
            LogLines.Enqueue(line);
            lock (LogLines) { Console.Out.WriteLine(line); Console.Out.Flush(); }
            Log?.Invoke(line);
        }
    }
}
