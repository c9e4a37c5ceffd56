// Stand-in for the Unity player loop and its statics (Time, Input, Cursor, Screen, Application,
// PlayerPrefs, Debug, coroutines, SceneManager). Engine is not Unity's: it is the driver that the
// host and the tests call to load scenes and run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<GameObject> _destroyQueue = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour target, string method, float time)> _invokes =
            new List<(MonoBehaviour, string, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<GameObject, bool> _switched = new Dictionary<GameObject, bool>();
        private static string _pendingScene;
        private static int _hold;

        /// <summary>
        /// Set by Application.Quit; the host stops when it sees it.
        /// </summary>
        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build) => _scenes[name] = build;

        /// <summary>
        /// Destroys every object and puts time, input, tweens and saved values back to the start.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in _objects.ToArray()) DestroyNow(go);
            _destroyQueue.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _switched.Clear();
            _pendingScene = null;
            _hold = 0;
            QuitRequested = false;
            Time.Reset();
            Input.EndFrame();
            Input.mousePosition = Vector3.zero;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            PlayerPrefs.Clear();
            DG.Tweening.DOTween.Clear();
        }

        /// <summary>
        /// Runs one frame: Start, Update, Invokes, coroutines, tweens, then the destroys, what was
        /// switched on or off, and the scene load that are due at the end of the frame.
        /// </summary>
        public static void Step(float seconds)
        {
            Time.Advance(seconds);
            foreach (MonoBehaviour b in _behaviours.ToArray())
            {
                if (b._onEnabled && !b._started)
                {
                    b._started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in _behaviours.ToArray())
            {
                if (b._onEnabled && b._started) Call(b, "Update");
            }
            foreach (var invoke in _invokes.ToArray())
            {
                if (invoke.time > Time.time) continue;
                _invokes.Remove(invoke);
                if (invoke.target != null) Call(invoke.target, invoke.method);
            }
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                // A routine goes on at most once a frame, so null always waits for the next one.
                if (IsRunning(coroutine) && coroutine._frame != Time.frameCount && coroutine.Ready) coroutine.Advance();
            }
            DG.Tweening.DOTween.Tick(Time.deltaTime, Time.unscaledDeltaTime);
            Input.EndFrame();
            while (_destroyQueue.Count > 0)
            {
                GameObject go = _destroyQueue[0];
                _destroyQueue.RemoveAt(0);
                DestroyNow(go);
            }
            // What would appear or disappear, as it stands at the end of the frame.
            foreach (KeyValuePair<GameObject, bool> switched in _switched)
            {
                GameObject go = switched.Key;
                if (go._destroyed || go.activeSelf == switched.Value) continue;
                Transform parent = go.transform.parent;
                Debug.Log($"[{(go.activeSelf ? "shown" : "hidden")}] {(parent != null ? parent.name + "/" : "")}{go.name}");
            }
            _switched.Clear();
            if (_pendingScene != null) LoadPendingScene();
        }

        internal static IEnumerable<GameObject> Live() => _objects.ToArray();

        internal static void Register(GameObject go) => _objects.Add(go);

        internal static void Register(MonoBehaviour behaviour) => _behaviours.Add(behaviour);

        /// <summary>
        /// Keeps the state an object had before its first switch in this frame.
        /// </summary>
        internal static void Switched(GameObject go, bool wasActive) => _switched.TryAdd(go, wasActive);

        internal static void QueueDestroy(GameObject go)
        {
            if (!_destroyQueue.Contains(go)) _destroyQueue.Add(go);
        }

        internal static void LoadScene(string name)
        {
            if (_scenes.ContainsKey(name)) _pendingScene = name;
            else Debug.LogError($"Scene '{name}' couldn't be loaded because it is not registered.");
        }

        private static void LoadPendingScene()
        {
            string name = _pendingScene;
            _pendingScene = null;
            foreach (GameObject go in _objects.ToArray())
            {
                if (go.transform.parent == null) DestroyNow(go);
            }
            Hold();
            _scenes[name]();
            _hold--;
            foreach (GameObject go in _objects.ToArray())
            {
                if (go.transform.parent == null) Refresh(go);
            }
            _switched.Clear();
        }

        private static void DestroyNow(GameObject go)
        {
            if (go._destroyed) return;
            GameObject[] doomed = go.Subtree();
            foreach (GameObject g in doomed)
            {
                foreach (Component c in g._components)
                {
                    if (c is MonoBehaviour b && b._onEnabled)
                    {
                        b._onEnabled = false;
                        Call(b, "OnDisable");
                    }
                }
            }
            foreach (GameObject g in doomed)
            {
                g._destroyed = true;
                foreach (Component c in g._components)
                {
                    c._destroyed = true;
                    if (c is MonoBehaviour b) _behaviours.Remove(b);
                }
                _objects.Remove(g);
            }
            go.transform.SetParent(null, true);
            _coroutines.RemoveAll(c => c.Owner._destroyed);
        }

        /// <summary>
        /// Holds Awake and OnEnable back while a scene or a clone is being put together.
        /// </summary>
        internal static void Hold() => _hold++;

        internal static void Release(GameObject root)
        {
            _hold--;
            Refresh(root);
        }

        /// <summary>
        /// Brings every behaviour under the object in line with its active and enabled state.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            if (_hold > 0 || go._destroyed) return;
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour b) RefreshBehaviour(b);
            }
            foreach (Transform child in go.transform) Refresh(child.gameObject);
        }

        internal static void RefreshBehaviour(MonoBehaviour b)
        {
            if (_hold > 0 || b._destroyed) return;
            if (b.gameObject.activeInHierarchy && !b._awoken)
            {
                b._awoken = true;
                Call(b, "Awake");
            }
            bool active = b.gameObject.activeInHierarchy;
            bool on = active && b.enabled;
            if (on && !b._onEnabled)
            {
                b._onEnabled = true;
                Call(b, "OnEnable");
            }
            else if (!on && b._onEnabled)
            {
                b._onEnabled = false;
                Call(b, "OnDisable");
            }
            if (!active) _coroutines.RemoveAll(c => c.Owner == b);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            _coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        internal static void FinishCoroutine(Coroutine coroutine) => _coroutines.Remove(coroutine);

        internal static bool IsRunning(Coroutine coroutine) => _coroutines.Contains(coroutine);

        internal static void Invoke(MonoBehaviour target, string method, float delay) =>
            _invokes.Add((target, method, Time.time + delay));

        /// <summary>
        /// Calls a message method by name, declared at any level and with any access, as Unity does.
        /// An exception is logged and the frame goes on.
        /// </summary>
        private static void Call(MonoBehaviour target, string name)
        {
            Type type = target.GetType();
            if (!_methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                _methods[(type, name)] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }

        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    /// <summary>
    /// The host sets the mouse for the next frame; presses and axis moves last one frame.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<int> _pressed = new HashSet<int>();
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButtonDown(int button) => _pressed.Contains(button);

        /// <summary>
        /// An axis name never set this frame reads 0 here, unlike Unity, which throws an
        /// ArgumentException for an axis name that is not set up in its input settings.
        /// </summary>
        public static float GetAxisRaw(string axisName) => _axes.TryGetValue(axisName, out float value) ? value : 0f;

        public static void PressMouseButton(int button) => _pressed.Add(button);

        public static void SetAxisRaw(string axisName, float value) => _axes[axisName] = value;

        internal static void EndFrame()
        {
            _pressed.Clear();
            _axes.Clear();
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub, unlike Unity, where Screen.width and Screen.height
        /// report the current size of the game window or screen.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Application
    {
        /// <summary>
        /// Only logs and sets Engine.QuitRequested for the host to poll, unlike Unity, whose Quit
        /// shuts down the running player.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }
    }

    /// <summary>
    /// Saved values, kept for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this in-memory dictionary, and only ints are kept, unlike Unity's
        /// PlayerPrefs, which also store floats and strings and keep them between runs of the
        /// player.
        /// </summary>
        private static readonly Dictionary<string, int> _ints = new Dictionary<string, int>();

        public static void SetInt(string key, int value) => _ints[key] = value;

        public static int GetInt(string key, int defaultValue = 0) => _ints.TryGetValue(key, out int value) ? value : defaultValue;

        /// <summary>
        /// Empty in this stub, unlike Unity, whose Save writes changed preferences to disk.
        /// </summary>
        public static void Save() { }

        internal static void Clear() => _ints.Clear();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);

        public static void LogException(Exception exception) => Console.WriteLine("Error: " + exception);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }
    }

    /// <summary>
    /// A running routine: null waits a frame, WaitForSeconds scaled time, WaitUntil its
    /// condition, and a nested Coroutine its end, after which the waiting routine goes on at once.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        private readonly IEnumerator _routine;
        private object _wait;
        private float _resumeAt;
        private Coroutine _waiter;
        internal int _frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            _routine = routine;
        }

        internal MonoBehaviour Owner { get; }
        internal bool Done { get; private set; }

        internal bool Ready
        {
            get
            {
                switch (_wait)
                {
                    case WaitForSeconds _: return Time.time >= _resumeAt;
                    case WaitUntil until: return until._predicate();
                    case Coroutine nested: return !Engine.IsRunning(nested);
                    default: return true;
                }
            }
        }

        internal void Advance()
        {
            _frame = Time.frameCount;
            while (true)
            {
                bool more;
                try
                {
                    more = _routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (!more)
                {
                    Done = true;
                    Engine.FinishCoroutine(this);
                    if (_waiter != null && Engine.IsRunning(_waiter) && _waiter._wait == this) _waiter.Advance();
                    return;
                }
                _wait = _routine.Current;
                if (_wait is WaitForSeconds seconds) _resumeAt = Time.time + seconds._seconds;
                if (_wait is Coroutine nested) nested._waiter = this;
                if ((_wait is WaitUntil || _wait is Coroutine) && Ready) continue;
                return;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Loads at the end of the frame: every object goes and the registered builder runs.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}
