// Stand-in for the Unity engine (not Unity's code): Animator keeps its parameters and the state last
// played (clips do not play, animation events do not fire); ParticleSystem keeps its settings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int _hash;
        internal float _normalizedTime;
        public int shortNameHash => _hash;
        public int fullPathHash => _hash;
        public int nameHash => _hash;
        public float normalizedTime => _normalizedTime;
        /// <summary>
        /// Length, speed and loop are fixed values in this stub, whereas Unity reports the length,
        /// speed and looping of the state that is actually playing.
        /// </summary>
        public float length => 1f;
        public float speed => 1f;
        public float speedMultiplier => 1f;
        public bool loop => false;
        public bool IsName(string name) => Animator.StringToHash(name) == _hash || Animator.StringToHash(name.Substring(name.LastIndexOf('.') + 1)) == _hash;
        /// <summary>
        /// This stub never matches a tag, unlike Unity, which compares the tag set on the current
        /// state.
        /// </summary>
        public bool IsTag(string tag) => false;
    }
    public struct AnimatorClipInfo { public AnimationClip clip => null; public float weight => 1f; }
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public partial class Animator : Behaviour
    {
        static readonly Dictionary<string, int> _hashes = new Dictionary<string, int>();
        static readonly Dictionary<int, string> _names = new Dictionary<int, string>();
        readonly Dictionary<int, object> _params = new Dictionary<int, object>();
        readonly Dictionary<int, AnimatorStateInfo> _states = new Dictionary<int, AnimatorStateInfo>();

        public static int StringToHash(string name)
        {
            if (_hashes.TryGetValue(name, out var h)) return h;
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                h = (int)hash;
            }
            _hashes[name] = h; _names[h] = name;
            return h;
        }
        public static string NameOf(int hash) => _names.TryGetValue(hash, out var n) ? n : hash.ToString();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool isInitialized => true;
        /// <summary>
        /// Always 3 here, whatever the controller; Unity reports the controller's real layer count.
        /// </summary>
        public int layerCount => 3;
        public bool keepAnimatorControllerStateOnDisable { get; set; }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        /// <summary>
        /// A trigger stays true here until ResetTrigger or Rebind, because no transition runs; in
        /// Unity a transition that uses the trigger consumes it.
        /// </summary>
        public void SetTrigger(int id) => _params[id] = true;
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => _params[id] = false;
        public bool IsTriggerSet(string name) => GetBool(name);
        public void SetBool(string name, bool v) => _params[StringToHash(name)] = v;
        public void SetBool(int id, bool v) => _params[id] = v;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => _params.TryGetValue(id, out var v) && v is bool b && b;
        public void SetFloat(string name, float v) => _params[StringToHash(name)] = v;
        public void SetFloat(int id, float v) => _params[id] = v;
        /// <summary>
        /// The damping arguments are ignored and the value is set at once, unlike Unity, which
        /// moves the parameter toward the target over dampTime.
        /// </summary>
        public void SetFloat(string name, float v, float dampTime, float deltaTime) => SetFloat(name, v);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => _params.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int v) => _params[StringToHash(name)] = v;
        public void SetInteger(int id, int v) => _params[id] = v;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => _params.TryGetValue(id, out var v) && v is int i ? i : 0;

        public void Play(string stateName) => Play(StringToHash(stateName), 0, 0f);
        public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash) => Play(stateNameHash, 0, 0f);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, 0f);
        /// <summary>
        /// The state is recorded at once and GetCurrentAnimatorStateInfo reports it immediately,
        /// whereas Unity only switches on its next update. A negative layer is treated as layer 0.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
            => _states[Math.Max(layer, 0)] = new AnimatorStateInfo { _hash = stateNameHash, _normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime };
        /// <summary>
        /// CrossFade plays the target state at once here, with no blend and no transition, and the
        /// duration is ignored.
        /// </summary>
        public void CrossFade(string stateName, float duration) => Play(stateName);
        public void CrossFade(string stateName, float duration, int layer) => Play(stateName, layer);
        public void CrossFade(int hash, float duration) => Play(hash);
        public void CrossFadeInFixedTime(string stateName, float duration) => Play(stateName);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _states.TryGetValue(layerIndex, out var s) ? s : DefaultState(layerIndex);
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
        public bool IsInTransition(int layerIndex) => false;
        /// <summary>
        /// Always true here, whereas Unity checks that the layer contains the state.
        /// </summary>
        public bool HasState(int layerIndex, int stateID) => true;
        public void SetLayerWeight(int layerIndex, float weight) { }
        public float GetLayerWeight(int layerIndex) => 1f;
        public void Update(float deltaTime) { }
        public void Rebind() { _params.Clear(); _states.Clear(); }
        public T GetBehaviour<T>() where T : StateMachineBehaviour => null;
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour => new T[0];
    }

    public partial class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Always returns true in this stub, even without a clip, while Unity returns false when
        /// there is nothing to play.
        /// </summary>
        public bool Play() { isPlaying = true; return true; }
        public bool Play(string name) { isPlaying = true; return true; }
        public void Stop() => isPlaying = false;
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }

    public partial class ParticleSystem : Component
    {
        internal float _startLifetime = 5f, _startSpeed = 5f, _startSize = 1f, _duration = 5f, _simulationSpeed = 1f, _rate = 10f;
        internal MinMaxGradient _startColor = new MinMaxGradient(Color.white);
        internal bool _loop = true, _emission = true, _playOnAwake = true;
        internal int _maxParticles = 1000;
        bool _playing;

        public bool isPlaying => _playing;
        public bool isStopped => !_playing;
        public bool isPaused { get; private set; }
        public bool isEmitting => _playing && _emission;
        public int particleCount => _playing ? 1 : 0;
        public float time { get; set; }
        public bool playOnAwake { get => _playOnAwake; set => _playOnAwake = value; }
        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            _playing = true; isPaused = false;
            if (withChildren) foreach (var ps in GetComponentsInChildren<ParticleSystem>()) if (ps != this) ps.Play(false);
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            _playing = false;
            if (withChildren) foreach (var ps in GetComponentsInChildren<ParticleSystem>()) if (ps != this) ps.Stop(false, stopBehavior);
        }
        public void Pause() => isPaused = true;
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Simulate(float t) { }
        public bool IsAlive() => _playing;
        public bool IsAlive(bool withChildren) => _playing;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public struct MainModule
        {
            readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public MinMaxGradient startColor { get => _ps._startColor; set => _ps._startColor = value; }
            /// <summary>
            /// Only the constant is kept, so the curve mode and min/max are lost, unlike Unity.
            /// Each Multiplier setter below writes the same field as its curve rather than scaling
            /// it.
            /// </summary>
            public MinMaxCurve startLifetime { get => _ps._startLifetime; set => _ps._startLifetime = value.constant; }
            public float startLifetimeMultiplier { get => _ps._startLifetime; set => _ps._startLifetime = value; }
            public MinMaxCurve startSpeed { get => _ps._startSpeed; set => _ps._startSpeed = value.constant; }
            public float startSpeedMultiplier { get => _ps._startSpeed; set => _ps._startSpeed = value; }
            public MinMaxCurve startSize { get => _ps._startSize; set => _ps._startSize = value.constant; }
            public float startSizeMultiplier { get => _ps._startSize; set => _ps._startSize = value; }
            public float duration { get => _ps._duration; set => _ps._duration = value; }
            public bool loop { get => _ps._loop; set => _ps._loop = value; }
            public bool playOnAwake { get => _ps._playOnAwake; set => _ps._playOnAwake = value; }
            public float simulationSpeed { get => _ps._simulationSpeed; set => _ps._simulationSpeed = value; }
            public int maxParticles { get => _ps._maxParticles; set => _ps._maxParticles = value; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem _ps;
            internal EmissionModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get => _ps._emission; set => _ps._emission = value; }
            public MinMaxCurve rateOverTime { get => _ps._rate; set => _ps._rate = value.constant; }
            public float rateOverTimeMultiplier { get => _ps._rate; set => _ps._rate = value; }
        }
        [Serializable]
        public struct MinMaxCurve
        {
            public float constant, constantMin, constantMax;
            public ParticleSystemCurveMode mode;
            public MinMaxCurve(float constant) { this.constant = constant; constantMin = constantMax = constant; mode = ParticleSystemCurveMode.Constant; }
            public MinMaxCurve(float min, float max) { constant = max; constantMin = min; constantMax = max; mode = ParticleSystemCurveMode.TwoConstants; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        [Serializable]
        public struct MinMaxGradient
        {
            public Color color, colorMin, colorMax;
            public ParticleSystemGradientMode mode;
            public MinMaxGradient(Color color) { this.color = colorMin = colorMax = color; mode = ParticleSystemGradientMode.Color; }
            public MinMaxGradient(Color min, Color max) { color = max; colorMin = min; colorMax = max; mode = ParticleSystemGradientMode.TwoColors; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
    public partial class ParticleSystemRenderer : Renderer { }
}
