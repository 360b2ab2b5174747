// The stand-in's driver (not part of Unity): what the host and the tests use to do the engine's
// part - boot, scene builders, frames, input, mouse and trigger messages, serialized fields, reset.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StandIn
{
    public static partial class Driver
    {
        public const float FrameTime = 0.02f;

        public static IReadOnlyList<Exception> Exceptions => Engine.Exceptions;

        /// <summary>Forgets every object, scene, asset, input and time state.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset(); Input.Reset(); Screen.Reset(); Cursor.Reset(); PlayerPrefs.Reset();
            Application.Reset(); Debug.Reset(); Resources.Reset();
            Camera.SetupCurrent(null);
            EventSystem.current = null;
            foreach (var reset in ResetHooks) reset();
        }
        public static readonly List<Action> ResetHooks = new List<Action>();

        /// <summary>The objects of a scene, built when a scene of that name loads.</summary>
        public static void RegisterScene(string name, Action build) => Engine.SceneBuilders[name] = build;
        public static void RegisterAsset(string path, UnityEngine.Object asset) => Resources.Register(path, asset);

        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods around loading the first scene.</summary>
        public static void Boot(string firstScene, params Assembly[] assemblies)
        {
            var methods = assemblies.SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
                .Where(x => x.a != null).ToList();
            Engine.ActiveScene = new UnityEngine.SceneManagement.Scene(firstScene, 0);
            foreach (var (m, _) in methods.Where(x => x.a.loadType == RuntimeInitializeLoadType.BeforeSceneLoad)) m.Invoke(null, null);
            Engine.LoadSceneNow(firstScene);
            foreach (var (m, _) in methods.Where(x => x.a.loadType == RuntimeInitializeLoadType.AfterSceneLoad)) m.Invoke(null, null);
        }

        public static void LoadScene(string name) => Engine.LoadSceneNow(name);
        public static string ActiveScene => Engine.ActiveScene.name;

        public static void Frame(float dt = FrameTime) => Engine.Frame(dt);
        public static void Frames(int count, float dt = FrameTime) { for (int i = 0; i < count; i++) Engine.Frame(dt); }
        public static void Run(float seconds, float dt = FrameTime)
        {
            int n = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < n; i++) Engine.Frame(dt);
        }
        /// <summary>Runs frames until the condition holds; false if it never did within the time.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f, float dt = FrameTime)
        {
            for (float t = 0; t <= maxSeconds; t += dt)
            {
                if (condition()) return true;
                Engine.Frame(dt);
            }
            return condition();
        }

        // ---- input ------------------------------------------------------------------------------
        /// <summary>The key is down (and held) in the next frame, and up in the frame after.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.Down.Add(key); Input.Held.Add(key);
            Engine.Frame(FrameTime);
            Input.Held.Remove(key); Input.Up.Add(key);
            Engine.Frame(FrameTime);
        }
        public static void KeyDown(KeyCode key) { Input.Down.Add(key); Input.Held.Add(key); }
        public static void KeyUp(KeyCode key) { Input.Held.Remove(key); Input.Up.Add(key); }
        public static void MouseButton(int button, bool down)
        {
            if (down) { Input.MouseDown[button] = true; Input.MouseHeld[button] = true; }
            else { Input.MouseHeld[button] = false; Input.MouseUp[button] = true; }
        }
        public static void SetMouse(Vector3 screenPosition) => Input.mousePosition = screenPosition;

        // ---- mouse messages -----------------------------------------------------------------------
        static PointerEventData Pointer(GameObject go, int button) => new PointerEventData(EventSystem.current)
        {
            button = (PointerEventData.InputButton)button, pointerPress = go, pointerEnter = go, position = Input.mousePosition
        };

        static void Each<T>(GameObject go, Action<T> act) where T : class
        {
            foreach (var c in go.GetComponents<Component>().OfType<T>().ToArray())
                if (!(c is Behaviour b) || b.isActiveAndEnabled) act(c);
        }
        static void Message(GameObject go, string name)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>())
                if (mb.isActiveAndEnabled) Engine.SendMessage(mb, name);
        }

        /// <summary>A left (0) or right (1) click on the object: mouse messages, pointer handlers, Button.onClick.</summary>
        public static void Click(GameObject go, int button = 0)
        {
            if (go == null || !go.activeInHierarchy) return;
            MouseButton(button, true);
            var data = Pointer(go, button);
            // The OnMouse messages go to every active, enabled behaviour on the object, with no
            // collider check, and OnMouseUpAsButton is sent on every release. Unity sends OnMouse
            // messages only to objects with a collider, and sends OnMouseUpAsButton only when the
            // button is released over the same collider it was pressed on.
            if (button == 0) Message(go, "OnMouseDown");
            Each<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            Engine.Frame(FrameTime);
            MouseButton(button, false);
            if (go.activeInHierarchy)
            {
                if (button == 0) { Message(go, "OnMouseUp"); Message(go, "OnMouseUpAsButton"); }
                Each<IPointerUpHandler>(go, h => h.OnPointerUp(data));
                Each<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            }
            Engine.Frame(FrameTime);
        }
        public static void Click(Component c, int button = 0) => Click(c.gameObject, button);

        public static void Enter(GameObject go)
        {
            Message(go, "OnMouseEnter");
            var data = Pointer(go, 0);
            Each<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
        }
        public static void Over(GameObject go) => Message(go, "OnMouseOver");
        public static void Exit(GameObject go)
        {
            Message(go, "OnMouseExit");
            var data = Pointer(go, 0);
            Each<IPointerExitHandler>(go, h => h.OnPointerExit(data));
        }
        public static void Drag(GameObject go, Vector2 delta)
        {
            var data = Pointer(go, 0);
            data.delta = delta;
            Each<IBeginDragHandler>(go, h => h.OnBeginDrag(data));
            Each<IDragHandler>(go, h => h.OnDrag(data));
            Each<IEndDragHandler>(go, h => h.OnEndDrag(data));
        }
        public static void Scroll(GameObject go, Vector2 delta)
        {
            var data = Pointer(go, 0);
            data.scrollDelta = delta;
            Each<IScrollHandler>(go, h => h.OnScroll(data));
        }
        /// <summary>
        /// The message goes only to this object's active, enabled behaviours, and nothing checks
        /// for colliders or rigidbodies. Unity sends trigger messages to both objects, and only
        /// when at least one of them has a Rigidbody2D.
        /// </summary>
        public static void Trigger(GameObject go, Collider2D other, string message = "OnTriggerEnter2D")
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>())
                if (mb.isActiveAndEnabled) Engine.SendMessage(mb, message, other);
        }
        public static object Send(UnityEngine.Object target, string message, params object[] args) => Engine.SendMessage(target, message, args);

        // ---- serialized fields ---------------------------------------------------------------------
        public static T Set<T>(T target, string field, object value) where T : class
        {
            var f = SerializedFieldRules.FindField(target.GetType(), field);
            if (f == null) throw new MissingFieldException(target.GetType().Name, field);
            f.SetValue(target, value);
            return target;
        }
        public static object Get(object target, string field)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(target);
                var p = t.GetProperty(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (p != null) return p.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
        public static T Get<T>(object target, string field) => (T)Get(target, field);
        public static object Call(object target, string method, params object[] args)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
                if (m != null)
                {
                    try { return m.Invoke(target, args); }
                    catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                }
            }
            throw new MissingMethodException(target.GetType().Name, method);
        }

        /// <summary>A new, inactive object under the parent: set its fields, then SetActive(true).</summary>
        public static GameObject Object(string name, Transform parent = null, bool ui = false)
        {
            var go = new GameObject(name, ui);
            go._activeSelf = false;
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }
        public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            var c = go.AddComponent<T>();
            foreach (var (f, v) in fields) Set(c, f, v);
            return c;
        }
    }
}
