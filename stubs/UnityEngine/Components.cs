// Stand-in for the Unity engine (not Unity's code): assets and components that hold state for the
// scripts. Nothing is drawn, no sound is heard, no clip plays; colliders are rectangles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // ---- assets -----------------------------------------------------------------------------------
    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, DXT1 = 10, DXT5 = 12 }

    public partial class Texture2D : Texture
    {
        internal byte[] Data;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        /// <summary>
        /// Pixel reads always give clear and writes are ignored, because no pixel data is kept,
        /// whereas Unity reads and writes real texels.
        /// </summary>
        public Color GetPixel(int x, int y) => Color.clear;
        public void SetPixel(int x, int y, Color c) { }
        public void Apply() { }
        /// <summary>
        /// Returns the bytes given to LoadImage unchanged, which may be JPEG, whereas Unity encodes
        /// the texture's pixels as PNG.
        /// </summary>
        public byte[] EncodeToPNG() => Data ?? new byte[0];
        public static Texture2D whiteTexture => new Texture2D(4, 4);
        public static Texture2D blackTexture => new Texture2D(4, 4);
    }

    public static partial class ImageConversion
    {
        // Reads the picture's size from a PNG or JPEG header; the pixels are not decoded.
        public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                tex.width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                tex.height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            else if (data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    int marker = data[i + 1], len = data[i + 2] << 8 | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3) { tex.height = data[i + 5] << 8 | data[i + 6]; tex.width = data[i + 7] << 8 | data[i + 8]; break; }
                    i += 2 + len;
                }
            }
            else return false;
            tex.Data = data;
            return true;
        }
    }

    public enum SpriteMeshType { FullRect, Tight }
    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit));
        public Vector2[] vertices { get; private set; } = new Vector2[0];
        public ushort[] triangles { get; private set; } = new ushort[0];
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit);
        public void OverrideGeometry(Vector2[] v, ushort[] t) { vertices = v; triangles = t; }
    }

    public partial class Shader : Object
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        public static int PropertyToID(string name) { if (!_ids.TryGetValue(name, out var id)) _ids[name] = id = _ids.Count + 1; return id; }
        /// <summary>
        /// Every name gives a new shader in this stub, whereas Unity returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public partial class Material : Object
    {
        readonly Dictionary<int, object> _props = new Dictionary<int, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; CopyPropertiesFromMaterial(source); name = source.name; }
        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public int renderQueue { get; set; }
        public void CopyPropertiesFromMaterial(Material m) { foreach (var kv in m._props) _props[kv.Key] = kv.Value; }
        T Get<T>(int id, T def) => _props.TryGetValue(id, out var v) && v is T t ? t : def;
        public void SetFloat(string n, float v) => _props[Shader.PropertyToID(n)] = v;
        public void SetFloat(int id, float v) => _props[id] = v;
        public float GetFloat(string n) => Get(Shader.PropertyToID(n), 0f);
        public float GetFloat(int id) => Get(id, 0f);
        public void SetInt(string n, int v) => _props[Shader.PropertyToID(n)] = (float)v;
        public void SetColor(string n, Color v) => _props[Shader.PropertyToID(n)] = v;
        public void SetColor(int id, Color v) => _props[id] = v;
        public Color GetColor(string n) => Get(Shader.PropertyToID(n), Color.white);
        public Color GetColor(int id) => Get(id, Color.white);
        public void SetVector(string n, Vector4 v) => _props[Shader.PropertyToID(n)] = v;
        public Vector4 GetVector(string n) => Get(Shader.PropertyToID(n), Vector4.zero);
        public void SetTexture(string n, Texture v) => _props[Shader.PropertyToID(n)] = v;
        public void SetTexture(int id, Texture v) => _props[id] = v;
        public Texture GetTexture(string n) => Get<Texture>(Shader.PropertyToID(n), null);
        public Texture GetTexture(int id) => Get<Texture>(id, null);
        public void SetTextureOffset(string n, Vector2 v) => _props[Shader.PropertyToID(n + "_ST_offset")] = v;
        public Vector2 GetTextureOffset(string n) => Get(Shader.PropertyToID(n + "_ST_offset"), Vector2.zero);
        public void SetTextureScale(string n, Vector2 v) => _props[Shader.PropertyToID(n + "_ST_scale")] = v;
        /// <summary>
        /// True here only after the property has been set on this material, whereas Unity checks
        /// the properties that the shader declares.
        /// </summary>
        public bool HasProperty(string n) => _props.ContainsKey(Shader.PropertyToID(n));
        public void EnableKeyword(string k) { }
        public void DisableKeyword(string k) { }
    }

    public sealed partial class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> Props = new Dictionary<int, object>();
        public void SetTexture(int id, Texture v) => Props[id] = v;
        public void SetTexture(string n, Texture v) => Props[Shader.PropertyToID(n)] = v;
        public void SetColor(int id, Color v) => Props[id] = v;
        public void SetColor(string n, Color v) => Props[Shader.PropertyToID(n)] = v;
        public void SetFloat(int id, float v) => Props[id] = v;
        public void SetFloat(string n, float v) => Props[Shader.PropertyToID(n)] = v;
        public void SetVector(int id, Vector4 v) => Props[id] = v;
        public Color GetColor(int id) => Props.TryGetValue(id, out var v) && v is Color c ? c : Color.clear;
        public float GetFloat(int id) => Props.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public Texture GetTexture(int id) => Props.TryGetValue(id, out var v) ? v as Texture : null;
        public void Clear() => Props.Clear();
        public bool isEmpty => Props.Count == 0;
    }

    public partial class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; private set; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals() { }
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
    }

    public partial class Font : Object { public int fontSize { get; set; } = 14; }
    public partial class Avatar : Object { public bool isValid => true; public bool isHuman => false; }
    public partial class RuntimeAnimatorController : Object { public AnimationClip[] animationClips { get; set; } = new AnimationClip[0]; }
    public partial class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public void SampleAnimation(GameObject go, float time) { }
    }

    public partial class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0 };
    }

    // ---- components -------------------------------------------------------------------------------
    public partial class Renderer : Component
    {
        Material _material;
        MaterialPropertyBlock _block;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Here this means enabled and active, whereas Unity reports whether any camera currently
        /// renders the object.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Material sharedMaterial { get => _material; set => _material = value; }
        public Material material
        {
            // A copy is made when the current material's name does not end in "(Instance)", so a
            // shared material that already has that name is modified in place. Unity instantiates
            // the material on first access, whatever its name.
            get { if (_material != null && !_material.name.EndsWith("(Instance)")) _material = new Material(_material) { name = _material.name + " (Instance)" }; return _material ??= new Material((Shader)null) { name = "Default (Instance)" }; }
            set => _material = value;
        }
        public Material[] sharedMaterials { get => _material == null ? new Material[0] : new[] { _material }; set => _material = value.FirstOrDefault(); }
        public Material[] materials { get => new[] { material }; set => _material = value.FirstOrDefault(); }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.Props.Clear(); if (_block != null) foreach (var kv in _block.Props) dest.Props[kv.Key] = kv.Value; }
        public void SetPropertyBlock(MaterialPropertyBlock block) { _block = new MaterialPropertyBlock(); if (block != null) foreach (var kv in block.Props) _block.Props[kv.Key] = kv.Value; }
        public bool HasPropertyBlock() => _block != null && !_block.isEmpty;
    }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }
    public partial class SpriteRenderer : Renderer
    {
        Vector2? _size;
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }
        public Vector2 size { get => _size ?? (sprite == null ? Vector2.zero : sprite.rect.size / sprite.pixelsPerUnit); set => _size = value; }
        public new Bounds bounds => sprite == null ? new Bounds(transform.position, Vector3.zero)
            : new Bounds(transform.TransformPoint(sprite.bounds.center), Vector3.Scale(sprite.bounds.size, transform.lossyScale));
    }
    public partial class MeshRenderer : Renderer { }
    public partial class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } }
    public partial class LineRenderer : Renderer
    {
        Vector3[] _points = new Vector3[0];
        public int positionCount { get => _points.Length; set => Array.Resize(ref _points, value); }
        public void SetPosition(int i, Vector3 p) => _points[i] = p;
        public Vector3 GetPosition(int i) => _points[i];
        public void SetPositions(Vector3[] p) { _points = (Vector3[])p.Clone(); }
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public Color startColor { get; set; }
        public Color endColor { get; set; }
    }
    public partial class TrailRenderer : Renderer { public void Clear() { } public float time { get; set; } }
    public partial class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
        public float alphaCutoff { get; set; } = 0.2f;
    }
    public partial class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public partial class Camera : Behaviour
    {
        /// <summary>
        /// If no camera has the MainCamera tag, this falls back to any camera, whereas Unity
        /// returns null in that case.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? Object.FindObjectOfType<Camera>();
        public static Camera current { get; private set; }
        public static void SetupCurrent(Camera cam) => current = cam;
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float aspect => (float)Screen.width / Screen.height;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// Always uses orthographic math and ignores both the orthographic flag and the camera's
        /// rotation, whereas Unity also handles perspective cameras.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2f * orthographicSize / Screen.height;
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float unit = 2f * orthographicSize / Screen.height;
            var c = transform.position;
            return new Vector3((p.x - c.x) / unit + Screen.width / 2f, (p.y - c.y) / unit + Screen.height / 2f, p.z - c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z));
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(p), Vector3.forward);
    }
    public partial class RenderTexture : Texture { public RenderTexture(int w, int h, int d) { width = w; height = h; } }
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
        public Vector3 GetPoint(float d) => origin + direction * d;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public partial class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public RenderMode renderMode { get; set; }
        public bool overrideSorting { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public Canvas rootCanvas => GetComponentsInParent<Canvas>(true).LastOrDefault() ?? this;
        public static void ForceUpdateCanvases() { }
    }
    public partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
    public partial class CanvasRenderer : Component { public void SetAlpha(float a) { } public float GetAlpha() => 1f; }

    // ---- audio --------------------------------------------------------------------------------------
    public partial class AudioSource : Behaviour
    {
        float _startedAt;
        bool _playing;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool isPaused { get; private set; }
        public List<AudioClip> OneShots { get; } = new List<AudioClip>();
        public bool isPlaying
        {
            get
            {
                if (!_playing || isPaused) return false;
                // The end time is measured in unscaled seconds and ignores pitch, whereas Unity
                // plays faster or slower as pitch changes.
                if (!loop && clip != null && clip.length > 0 && Time.unscaledTime - _startedAt >= clip.length) _playing = false;
                return _playing;
            }
        }
        public float time { get => _playing ? Time.unscaledTime - _startedAt : 0; set => _startedAt = Time.unscaledTime - value; }
        public void Play() { _playing = true; isPaused = false; _startedAt = Time.unscaledTime; }
        /// <summary>
        /// The delay is ignored here and playback starts at once.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void Stop() { _playing = false; isPaused = false; }
        public void Pause() { if (_playing) isPaused = true; }
        public void UnPause() { if (_playing && isPaused) { isPaused = false; } }
        public void PlayOneShot(AudioClip c) => OneShots.Add(c);
        public void PlayOneShot(AudioClip c, float volumeScale) => OneShots.Add(c);
        /// <summary>
        /// Does nothing here, whereas Unity creates a temporary object that plays the clip.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }
    public partial class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    // ---- physics (rectangles only) ---------------------------------------------------------------
    public partial class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        protected virtual Rect LocalRect => new Rect(-0.5f, -0.5f, 1f, 1f);
        public Bounds bounds
        {
            get
            {
                var r = LocalRect;
                var a = transform.TransformPoint(new Vector3(r.xMin + offset.x, r.yMin + offset.y));
                var b = transform.TransformPoint(new Vector3(r.xMax + offset.x, r.yMax + offset.y));
                var bd = new Bounds(a, Vector3.zero);
                bd.Encapsulate(b);
                return bd;
            }
        }
        bool Live => enabled && gameObject.activeInHierarchy;
        public bool OverlapPoint(Vector2 point)
        {
            if (!Live) return false;
            var b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
        public bool IsTouching(Collider2D other) => Live && other != null && other.Live && Overlaps(bounds, other.bounds);
        internal static bool Overlaps(Bounds a, Bounds b) => a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
        public int OverlapCollider(ContactFilter2D filter, Collider2D[] results)
        {
            if (!Live) return 0;
            int n = 0;
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                // The filter argument is ignored, and other colliders are checked only for being
                // enabled, not for being active in the hierarchy.
                if (c == this || !c.enabled || n >= results.Length) continue;
                if (Overlaps(bounds, c.bounds)) results[n++] = c;
            }
            return n;
        }
        public int OverlapCollider(ContactFilter2D filter, List<Collider2D> results)
        {
            var arr = new Collider2D[1024];
            int n = OverlapCollider(filter, arr);
            results.Clear(); results.AddRange(arr.Take(n));
            return n;
        }
    }
    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        protected override Rect LocalRect => new Rect(-size.x / 2f, -size.y / 2f, size.x, size.y);
    }
    public partial class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        /// <summary>
        /// A circle is treated as its bounding square here, so points near its corners also count
        /// as hits.
        /// </summary>
        protected override Rect LocalRect => new Rect(-radius, -radius, radius * 2f, radius * 2f);
    }
    public partial class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        protected override Rect LocalRect => new Rect(-size.x / 2f, -size.y / 2f, size.x, size.y);
    }
    public partial class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        public int pathCount => 1;
        public Vector2[] GetPath(int i) => points;
        public void SetPath(int i, Vector2[] p) => points = p;
        protected override Rect LocalRect
        {
            get
            {
                if (points.Length == 0) return new Rect();
                float x0 = points.Min(p => p.x), x1 = points.Max(p => p.x), y0 = points.Min(p => p.y), y1 = points.Max(p => p.y);
                return new Rect(x0, y0, x1 - x0, y1 - y0);
            }
        }
    }
    public partial class EdgeCollider2D : Collider2D { public Vector2[] points { get; set; } = new Vector2[0]; }
    public struct ContactFilter2D
    {
        public bool useTriggers;
        public ContactFilter2D NoFilter() => this;
    }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public partial class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public bool simulated { get; set; } = true;
        /// <summary>
        /// The position changes at once here, whereas Unity moves the body during the next physics
        /// step. No simulation runs, so velocity, gravity and forces never move anything.
        /// </summary>
        public void MovePosition(Vector2 p) => transform.position = p;
        public void AddForce(Vector2 f) { }
    }
    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }
    public partial class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
    }
    public partial class SphereCollider : Collider { public float radius { get; set; } = 0.5f; }
    public partial class MeshCollider : Collider { }
    public partial class Rigidbody : Component { public bool isKinematic { get; set; } public Vector3 velocity { get; set; } }
    public static partial class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point) => Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => c.OverlapPoint(point));
        public static Collider2D[] OverlapPointAll(Vector2 point) => Object.FindObjectsOfType<Collider2D>().Where(c => c.OverlapPoint(point)).ToArray();
    }

    public partial class Light : Behaviour { public Color color { get; set; } = Color.white; public float intensity { get; set; } = 1f; }
}
