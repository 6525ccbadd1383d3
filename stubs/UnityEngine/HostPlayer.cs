// The host's side of the engine stand-in (not a Unity API): it plays Unity's player loop. It keeps the live
// objects, calls the life-cycle messages in Unity's order (Awake and OnEnable when created active, Start before
// the first Update, Update, coroutines, LateUpdate, OnGUI, end of frame, OnDisable/OnDestroy), runs coroutines
// and Invoke, and lets the host step frames, run until a condition, set input, press a Button, click an IMGUI
// label, set isDebugBuild and send the application's pause (OnApplicationPause). Animators and PlayableDirectors
// (IFramePlayed) start when enabled and play their timed data each frame after the coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>An engine component that plays timed data as the frames run: Animator, PlayableDirector.</summary>
    internal interface IFramePlayed
    {
        void Enable();
        void Advance();
    }

    public static class HostPlayer
    {
        public const float FrameTime = 1f / 60f;

        // Frames here take no real time, while the scripts' worker tasks (Task.Run) and the web requests run on
        // the thread pool in real time: enough pool threads keep a task from waiting on the pool's slow growth.
        static HostPlayer() { System.Threading.ThreadPool.SetMinThreads(32, 32); }

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly HashSet<Component> awoken = new HashSet<Component>();
        private static readonly HashSet<Component> started = new HashSet<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float due)> pendingDestroy = new List<(Object, float)>();
        private static readonly List<(MonoBehaviour mb, string name, float due, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<Action> frameActions = new List<Action>();

        /// <summary>Runs the action once, at the start of the next frame.</summary>
        internal static void Later(Action a)
        {
            Action once = null;
            once = () => { frameActions.Remove(once); a(); };
            frameActions.Add(once);
        }

        /// <summary>Exceptions that scripts threw during the frame loop (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>URLs passed to Application.OpenURL.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>IMGUI labels the host clicked; a Button or Toggle with that label answers true once.</summary>
        internal static readonly List<string> pendingClicks = new List<string>();
        internal static readonly List<string> shownLabels = new List<string>();
        /// <summary>Labels of the IMGUI buttons, toggles and labels drawn in the last frame.</summary>
        public static IReadOnlyList<string> LastGuiLabels { get; private set; } = new List<string>();

        public static bool IsDebugBuild { get { return Debug.isDebugBuildValue; } set { Debug.isDebugBuildValue = value; } }
        public static string PersistentDataPath { get { return Application.persistentDataPathValue; } set { Application.persistentDataPathValue = value; PlayerPrefs.Reload(); } }

        /// <summary>The application goes to the background (true) or comes back (false): OnApplicationPause to every live script.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (Object.IsAlive(mb) && FindMethod(mb.GetType(), "OnApplicationPause") != null) Guard(() => InvokeReturn(mb, "OnApplicationPause", paused));
        }

        /// <summary>Clicks the IMGUI button or toggle with this label during the next OnGUI.</summary>
        public static void Click(string label) { pendingClicks.Add(label); }

        /// <summary>
        /// The player's tap on the Button (or Toggle) of this name that is shown and interactable, the newest if several:
        /// its onClick runs (a Toggle flips). False if no such control is shown.
        /// </summary>
        public static bool Press(string name)
        {
            var control = AllGameObjects().Where(o => o.name == name && o.activeInHierarchy)
                .Select(o => o.GetComponent<UI.Selectable>()).LastOrDefault(c => c != null && c.IsInteractable());
            if (control is UI.Button button) Guard(() => button.onClick.Invoke());
            else if (control is UI.Toggle toggle) Guard(() => toggle.isOn = !toggle.isOn);
            else return false;
            return true;
        }

        /// <summary>Steps the player loop by the given number of frames.</summary>
        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Frame(); }

        /// <summary>Steps frames until the condition holds; false if it did not within maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 36000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        /// <summary>Destroys every object and scene and resets time, input, settings and Random (one fixed state, so a run repeats): a new start of the player.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) if (go.transform.parent == null && Object.IsAlive(go)) DestroyNow(go);
            objects.Clear(); awoken.Clear(); started.Clear(); coroutines.Clear(); pendingDestroy.Clear(); invokes.Clear();
            frameActions.Clear(); Exceptions.Clear(); OpenedUrls.Clear(); pendingClicks.Clear();
            SceneManager.ResetAll();
            Time.ResetAll();
            Input.ResetAll();
            Resources.ResetAll();
            AssetBundle.ResetAll();
            Random.InitState(0);
            Debug.isDebugBuildValue = false;
            PlayerPrefs.Reload();
        }

        // ---------------- objects ----------------
        internal static void Register(GameObject go) { objects.Add(go); }
        internal static IEnumerable<GameObject> AllGameObjects() { return objects.Where(o => Object.IsAlive(o) && !o.transform.root.gameObject.isAsset).ToList(); }

        /// <summary>A prefab: a GameObject asset that is in no scene and never wakes; Instantiate makes live copies of it.</summary>
        public static GameObject CreatePrefab(string name) { return new GameObject(name) { isAsset = true }; }
        internal static bool IsAwake(Component c) { return awoken.Contains(c); }

        internal static void Awaken(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList()) AwakeComponent(c);
            foreach (Transform t in go.transform.children.ToList()) Awaken(t.gameObject);
        }

        internal static void AwakeComponent(Component c)
        {
            if (c is IFramePlayed played && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy) Guard(played.Enable);
            if (!(c is MonoBehaviour) || !Object.IsAlive(c) || !c.gameObject.activeInHierarchy) return;
            if (awoken.Add(c)) Guard(() => Invoke(c, "Awake"));
            if (((Behaviour)c).enabled && Object.IsAlive(c) && c.gameObject.activeInHierarchy) Guard(() => Invoke(c, "OnEnable"));
        }

        internal static void ActiveChanged(GameObject go, bool now)
        {
            if (now) { Awaken(go); return; }
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (mb.enabled && awoken.Contains(mb)) Guard(() => Invoke(mb, "OnDisable"));
                StopAllCoroutines(mb);
            }
        }

        internal static void ScheduleDestroy(Object obj, float t) { pendingDestroy.Add((obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            if (obj is GameObject go)
            {
                // As Unity: the whole hierarchy's scripts are told (OnDisable, then OnDestroy, parent first) while it still exists.
                var tree = go.GetComponentsInChildren<Transform>(true).Select(t => (t.gameObject, t.gameObject.activeInHierarchy)).ToList();
                foreach (var (g, active) in tree) foreach (Component c in g.components.ToList()) Disable(c, active);
                foreach (var (g, _) in tree) foreach (Component c in g.components.ToList()) DestroyComponent(c);
                foreach (var (g, _) in tree) { g.destroyed = true; objects.Remove(g); }
                if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                Disable(c, c.gameObject.activeInHierarchy);
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void Disable(Component c, bool active)
        {
            if (active && c is MonoBehaviour mb && mb.enabled && awoken.Contains(c)) Guard(() => Invoke(c, "OnDisable"));
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && awoken.Contains(c))
            {
                Guard(() => Invoke(c, "OnDestroy"));
                StopAllCoroutines(mb);
            }
            c.destroyed = true;
            awoken.Remove(c); started.Remove(c);
        }

        // ---------------- messages ----------------
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod)
                     .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methods[(type, name)] = m;
            return m;
        }

        internal static void Invoke(object target, string name) { InvokeReturn(target, name, null); }

        internal static object InvokeReturn(object target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            object ret;
            try { ret = m.Invoke(target, args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            if (ret is IEnumerator e2 && target is MonoBehaviour mb && name != "StartCoroutine" && m.Name != "GetEnumerator" && (name == "Start" || name == "OnEnable" || name == "Awake"))
                StartCoroutine(mb, e2);
            return ret;
        }

        private static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Exceptions.Add(e); Debug.LogException(e); }
        }

        // ---------------- coroutines ----------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine c) { if (c != null) c.done = true; }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator e) { foreach (var c in coroutines.Where(x => x.owner == owner && x.root == e)) c.done = true; }
        internal static void StopCoroutine(MonoBehaviour owner, string methodName) { foreach (var c in coroutines.Where(x => ReferenceEquals(x.owner, owner) && x.methodName == methodName)) c.done = true; }
        internal static void StopAllCoroutines(MonoBehaviour owner) { foreach (var c in coroutines.Where(x => ReferenceEquals(x.owner, owner))) c.done = true; }

        private static void Advance(Coroutine c)
        {
            c.waitingOn = null; c.waitUntil = 0; c.realtime = false;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { c.done = true; Exceptions.Add(e); Debug.LogException(e); return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; return; }
                    continue;
                }
                object cur = top.Current;
                switch (cur)
                {
                    case null: c.waitingOn = FrameWait; return;
                    case WaitForSeconds ws: c.waitingOn = ws; c.waitUntil = Time.time + ws.seconds; return;
                    case WaitForEndOfFrame _: c.waitingOn = cur; return;
                    case Coroutine other: c.waitingOn = other; return;
                    case AsyncOperation op: c.waitingOn = op; return;
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    default: c.waitingOn = FrameWait; return;
                }
            }
        }

        private static readonly object FrameWait = new object();

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.waitingOn;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= c.waitUntil - 1e-5f;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done) continue;
                if (!Object.IsAlive(c.owner) || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (Ready(c, endOfFrame)) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---------------- invoke ----------------
        internal static void ScheduleInvoke(MonoBehaviour mb, string name, float time, float repeat) { invokes.Add((mb, name, Time.time + time, repeat)); }
        internal static void CancelInvoke(MonoBehaviour mb, string name) { invokes.RemoveAll(i => ReferenceEquals(i.mb, mb) && (name == null || i.name == name)); }
        internal static bool IsInvoking(MonoBehaviour mb, string name) { return invokes.Any(i => ReferenceEquals(i.mb, mb) && i.name == name); }

        private static void RunInvokes()
        {
            foreach (var i in invokes.ToList())
            {
                if (!invokes.Contains(i) || Time.time < i.due - 1e-5f) continue;
                invokes.Remove(i);
                if (!Object.IsAlive(i.mb)) continue;
                if (i.repeat > 0) invokes.Add((i.mb, i.name, i.due + i.repeat, i.repeat));
                Guard(() => Invoke(i.mb, i.name));
            }
        }

        // ---------------- the frame ----------------
        private static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToList())
                if (Object.IsAlive(go) && go.activeInHierarchy)
                    foreach (Component c in go.components.ToList())
                        if (c is MonoBehaviour mb && mb.enabled && Object.IsAlive(mb)) list.Add(mb);
            return list;
        }

        private static void Message(string name)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (mb.isActiveAndEnabled && Object.IsAlive(mb) && FindMethod(mb.GetType(), name) != null) Guard(() => Invoke(mb, name));
        }

        private static void Frame()
        {
            Time.Advance(FrameTime);
            SceneManager.Tick();
            foreach (Action a in frameActions.ToList()) Guard(a);

            foreach (MonoBehaviour mb in LiveBehaviours())
                if (awoken.Contains(mb) && mb.isActiveAndEnabled && started.Add(mb)) Guard(() => Invoke(mb, "Start"));
            RunInvokes();
            Message("Update");
            RunCoroutines(false);
            foreach (GameObject go in objects.ToList())
                if (Object.IsAlive(go) && go.activeInHierarchy)
                    foreach (Component c in go.components.ToList())
                        if (c is IFramePlayed played && ((Behaviour)c).isActiveAndEnabled && Object.IsAlive(c)) Guard(played.Advance);
            Message("LateUpdate");

            shownLabels.Clear();
            GUI.BeginFrame();
            Message("OnGUI");
            pendingClicks.Clear();
            LastGuiLabels = shownLabels.ToList();

            RunCoroutines(true);
            Input.EndFrame();
            foreach (var d in pendingDestroy.ToList())
            {
                if (Time.time < d.due - 1e-5f) continue;
                pendingDestroy.Remove(d);
                DestroyNow(d.obj);
            }
        }

        // ---------------- input ----------------
        public static void SetMouse(Vector3 position, bool buttonDown) { Input.SetMouse(position, buttonDown); }
        public static void SetTouches(params Touch[] touches) { Input.SetTouches(touches); }
        public static void SetScreen(int width, int height, float dpi = 160f) { Screen.width = width; Screen.height = height; Screen.dpi = dpi; }
    }
}
