// Stand-in for the Unity engine (not Unity's code): the object registry, messages, coroutines,
// invokes, the frame loop and scene loading that the driver (StandIn.Driver) runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static partial class Engine
    {
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> _destroys = new List<(Object, float)>();
        static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        static readonly List<AsyncOperation> _asyncLoads = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<Action> Tickers = new List<Action>();
        static string _pendingScene;
        static float _fixedTime;
        static int _sceneHandle = 1;
        internal static Scene ActiveScene = new Scene("", 0);
        internal static readonly Scene DontDestroyScene = new Scene("DontDestroyOnLoad", -1);
        internal static Scene ActiveSceneForNew => ActiveScene;
        internal static readonly List<Exception> Exceptions = new List<Exception>();
        internal static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();

        class InvokeEntry { public MonoBehaviour Owner; public string Method; public float At; public float Repeat; }

        internal static void Reset()
        {
            _objects.Clear(); _coroutines.Clear(); _destroys.Clear(); _invokes.Clear(); _asyncLoads.Clear();
            Tickers.Clear(); Exceptions.Clear(); SceneBuilders.Clear();
            _pendingScene = null; ActiveScene = new Scene("", 0); _fixedTime = 0;
            SceneManager.ResetEvents();
        }

        internal static void Register(GameObject go) => _objects.Add(go);
        internal static IEnumerable<GameObject> AllGameObjects() => _objects.Where(g => !g._destroyed).ToArray();

        // ---- messages -------------------------------------------------------------------------
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (_messages.TryGetValue((type, name), out var found)) return found;
            MethodInfo m = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            _messages[(type, name)] = m;
            return m;
        }

        internal static object SendMessage(Object target, string name, params object[] args)
        {
            var m = FindMessage(target.GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            object[] call = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                call[i] = i < args.Length ? args[i] : (ps[i].HasDefaultValue ? ps[i].DefaultValue : null);
            try
            {
                var r = m.Invoke(target, call);
                // Here any message whose method returns an IEnumerator is started as a coroutine,
                // Update included. Unity does this only for some messages, such as Start.
                if (r is IEnumerator e && target is MonoBehaviour mb) return mb.StartCoroutine(e);
                return r;
            }
            catch (TargetInvocationException ex) { Report(ex.InnerException); return null; }
        }

        internal static void Report(Exception ex)
        {
            Exceptions.Add(ex);
            Debug.LogException(ex);
        }

        // ---- lifecycle --------------------------------------------------------------------------
        internal static void Awaken(Component c)
        {
            if (c is MonoBehaviour mb && !mb._awoken && !mb._destroyed)
            {
                mb._awoken = true;
                SendMessage(mb, "Awake");
                if (mb.enabled && !mb._destroyed && mb.gameObject.activeInHierarchy) SendMessage(mb, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            go._everActivated = true;
            foreach (var c in go.Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb._destroyed) continue;
                if (!mb._awoken) Awaken(mb);
                else if (mb.enabled) SendMessage(mb, "OnEnable");
                if (!go.activeInHierarchy) return;
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.Components.ToArray())
            {
                if (c is MonoBehaviour mb && mb._awoken && mb.enabled) SendMessage(mb, "OnDisable");
                if (c is MonoBehaviour m2) StopAllCoroutines(m2);
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float t) => _destroys.Add((obj, t <= 0 ? float.MinValue : Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var c in go.Components.ToArray()) DestroyComponent(c, active);
                go.transform._parent?._children.Remove(go.transform);
                go._destroyed = true;
                _objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.Components.Remove(c);
            }
            else obj._destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c._destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (active && mb._awoken && mb.enabled) SendMessage(mb, "OnDisable");
                if (mb._awoken) SendMessage(mb, "OnDestroy");
                StopAllCoroutines(mb);
                CancelInvoke(mb, null);
            }
            c._destroyed = true;
        }

        // ---- coroutines -------------------------------------------------------------------------
        static readonly object NextFrame = new object();
        static readonly object EndOfFrame = new object();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { Owner = owner, Root = routine };
            c.Stack.Push(routine);
            _coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            c.LastFrame = Time.frameCount;
            while (!c.Finished)
            {
                var top = c.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Report(ex); Finish(c); return; }
                if (!moved)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var cur = top.Current;
                switch (cur)
                {
                    case null: c.Waiting = NextFrame; return;
                    case WaitForSeconds w: c.Waiting = w; c.WaitUntil = Time.time + w.Seconds; return;
                    case WaitForEndOfFrame _: c.Waiting = EndOfFrame; return;
                    case Coroutine other: c.Waiting = other; return;
                    case AsyncOperation op: c.Waiting = op; return;
                    case IEnumerator nested: c.Stack.Push(nested); continue;
                    default: c.Waiting = NextFrame; return;
                }
            }
        }

        static void Finish(Coroutine c) { c.Finished = true; _coroutines.Remove(c); }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var c in _coroutines.ToArray())
            {
                if (c.Finished) continue;
                if (c.Owner == null || !c.Owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                bool ready;
                if (endOfFrame) ready = c.Waiting == EndOfFrame;
                else if (c.Waiting == EndOfFrame) ready = false;
                else if (c.LastFrame >= Time.frameCount) ready = false;
                else ready = c.Waiting switch
                {
                    WaitForSeconds _ => Time.time >= c.WaitUntil,
                    Coroutine other => other.Finished,
                    AsyncOperation op => op.isDone,
                    _ => true,
                };
                if (ready) Advance(c);
            }
        }

        internal static void StopCoroutine(Coroutine c) { if (c != null && !c.Finished) Finish(c); }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in _coroutines.Where(x => x.Owner == (object)owner && x.Root == routine).ToArray()) Finish(c);
        }
        internal static void StopCoroutine(MonoBehaviour owner, string method)
        {
            // A name here stops every coroutine of the owner whose root iterator's type name
            // contains the method name in angle brackets, however it was started. Unity's string
            // overload stops only coroutines that were started by name.
            foreach (var c in _coroutines.Where(x => x.Owner == (object)owner && x.Root.GetType().Name.Contains("<" + method + ">")).ToArray()) Finish(c);
        }
        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in _coroutines.Where(x => ReferenceEquals(x.Owner, owner)).ToArray()) Finish(c);
        }

        // ---- invokes ----------------------------------------------------------------------------
        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
            => _invokes.Add(new InvokeEntry { Owner = owner, Method = method, At = Time.time + time, Repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour owner, string method)
            => _invokes.RemoveAll(i => ReferenceEquals(i.Owner, owner) && (method == null || i.Method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method)
            => _invokes.Any(i => ReferenceEquals(i.Owner, owner) && (method == null || i.Method == method));

        static void RunInvokes()
        {
            foreach (var i in _invokes.ToArray())
            {
                if (i.Owner == null) { _invokes.Remove(i); continue; }
                if (Time.time < i.At || !i.Owner.gameObject.activeInHierarchy) continue;
                if (i.Repeat < 0) _invokes.Remove(i); else i.At += Math.Max(i.Repeat, 0.0001f);
                SendMessage(i.Owner, i.Method);
            }
        }

        // ---- frame loop -------------------------------------------------------------------------
        static IEnumerable<MonoBehaviour> LiveBehaviours()
            => _objects.ToArray().Where(g => !g._destroyed && g.activeInHierarchy)
                .SelectMany(g => g.Components.OfType<MonoBehaviour>().ToArray())
                .Where(b => !b._destroyed && b._awoken && b.enabled);

        internal static void Frame(float dt)
        {
            Time.Advance(dt);
            foreach (var b in LiveBehaviours().Where(b => !b._started).ToArray())
                if (!b._destroyed && b.isActiveAndEnabled && !b._started) { b._started = true; SendMessage(b, "Start"); }
            // FixedUpdate runs once per fixedDeltaTime of scaled time gone by, before Update.
            for (; _fixedTime + Time.fixedDeltaTime <= Time.time; _fixedTime += Time.fixedDeltaTime)
                foreach (var b in LiveBehaviours().Where(b => b._started).ToArray())
                    if (!b._destroyed && b.isActiveAndEnabled) SendMessage(b, "FixedUpdate");
            foreach (var b in LiveBehaviours().Where(b => b._started).ToArray())
                if (!b._destroyed && b.isActiveAndEnabled) SendMessage(b, "Update");
            RunInvokes();
            ResumeCoroutines(false);
            foreach (var t in Tickers.ToArray()) t();
            foreach (var b in LiveBehaviours().Where(b => b._started).ToArray())
                if (!b._destroyed && b.isActiveAndEnabled) SendMessage(b, "LateUpdate");
            ResumeCoroutines(true);
            EndOfFrameWork();
            Input.EndFrame();
        }

        static void EndOfFrameWork()
        {
            foreach (var d in _destroys.ToArray())
                if (d.at <= Time.time) { _destroys.Remove(d); DestroyNow(d.obj); }
            foreach (var op in _asyncLoads.ToArray())
            {
                // Progress here rises by a fixed 0.3 per frame until it reaches 0.9. For example,
                // it goes 0, 0.3, 0.6, 0.9, and the scene loads on the next frame once
                // allowSceneActivation is true. In Unity, progress follows the real loading,
                // though it also holds at 0.9 until activation is allowed.
                if (op.progress < 0.9f) op.progress = Math.Min(0.9f, op.progress + 0.3f);
                else if (op.allowSceneActivation)
                {
                    _asyncLoads.Remove(op);
                    LoadSceneNow(op.SceneName);
                    op.Complete();
                }
            }
            if (_pendingScene != null)
            {
                var name = _pendingScene;
                _pendingScene = null;
                LoadSceneNow(name);
            }
        }

        // ---- scenes -----------------------------------------------------------------------------
        internal static void RequestScene(string name) => _pendingScene = name;
        internal static AsyncOperation RequestSceneAsync(string name)
        {
            var op = new AsyncOperation { SceneName = name };
            _asyncLoads.Add(op);
            return op;
        }

        internal static void LoadSceneNow(string name)
        {
            foreach (var go in _objects.ToArray())
                if (!go._destroyed && go.transform.parent == null && go.scene.handle != DontDestroyScene.handle) DestroyNow(go);
            foreach (var d in _destroys.ToArray()) if (d.obj == null) _destroys.Remove(d);
            ActiveScene = new Scene(name, _sceneHandle++);
            if (SceneBuilders.TryGetValue(name, out var build)) build();
            SceneManager.RaiseLoaded(ActiveScene);
        }
    }
}
