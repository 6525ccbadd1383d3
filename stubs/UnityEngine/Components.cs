// Stand-in for Unity's assets and rendering/audio/animation components (Sprite, Texture2D, AudioClip, Material,
// Renderer, SpriteRenderer, LineRenderer, Camera, Animator, AudioSource, ParticleSystem, Canvas, CanvasGroup):
// they keep the state that is set on them and draw nothing; only an Animator plays (its controller's clips and
// their AnimationEvents, see Animator below).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; } = 1;
        public int height { get; set; } = 1;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        internal Texture2D() { }
        public void Apply() { }
        public void SetPixel(int x, int y, Color c) { }
        public Color GetPixel(int x, int y) { return Color.clear; }
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
    }
    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        internal RenderTexture() { }
        public bool Create() { return true; }
        public void Release() { }
    }
    public sealed class Sprite : Object
    {
        internal Sprite() { }
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public Bounds bounds { get { return new Bounds(); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" }; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }
    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
        public float length { get; internal set; } = 1f;
        public int samples { get { return (int)(length * frequency); } }
        public int frequency { get { return 44100; } }
        public int channels { get { return 2; } }
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }
    }
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
    public class TextAsset : Object
    {
        private readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        public TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
    }
    public class Font : Object { }
    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name) { return name.GetHashCode(); }
    }
    public class Material : Object
    {
        private readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; props = new Dictionary<string, object>(source.props); }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; }
        public void SetFloat(string n, float v) { props[n] = v; }
        public void SetFloat(int id, float v) { props[id.ToString()] = v; }
        public float GetFloat(string n) { return props.TryGetValue(n, out var v) ? (float)v : 0f; }
        public void SetColor(string n, Color v) { props[n] = v; }
        public void SetColor(int id, Color v) { props[id.ToString()] = v; }
        public Color GetColor(string n) { return props.TryGetValue(n, out var v) ? (Color)v : Color.white; }
        public void SetTexture(string n, Texture t) { props[n] = t; }
        public void SetInt(string n, int v) { props[n] = v; }
        public void SetVector(string n, Vector4 v) { props[n] = v; }
        public bool HasProperty(string n) { return true; }
        public void EnableKeyword(string k) { }
        public void DisableKeyword(string k) { }
    }
    public class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public void SetFloat(string n, float v) { props[n] = v; }
        public void SetColor(string n, Color v) { props[n] = v; }
        public void SetTexture(string n, Texture v) { props[n] = v; }
        public float GetFloat(string n) { return props.TryGetValue(n, out var v) ? (float)v : 0f; }
        public void Clear() { props.Clear(); }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public Material material { get; set; } = new Material((Shader)null);
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] materials { get { return new[] { material }; } set { if (value != null && value.Length > 0) material = value[0]; } }
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        private MaterialPropertyBlock block;
        public void SetPropertyBlock(MaterialPropertyBlock b) { block = b; }
        public void GetPropertyBlock(MaterialPropertyBlock b) { }
        public Bounds bounds { get { return new Bounds { center = transform.position }; } }
    }
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; }
    }
    public sealed class MeshRenderer : Renderer { }
    public sealed class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[0];
        public int positionCount { get { return points.Length; } set { Array.Resize(ref points, value); } }
        public void SetPosition(int index, Vector3 p) { points[index] = p; }
        public Vector3 GetPosition(int index) { return points[index]; }
        public void SetPositions(Vector3[] p) { points = (Vector3[])p.Clone(); }
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public Color startColor { get; set; }
        public Color endColor { get; set; }
        public bool useWorldSpace { get; set; }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public sealed class Camera : Behaviour
    {
        public static Camera main { get { return FindObjectOfType<Camera>(); } }
        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>(); } }
        public static int allCamerasCount { get { return allCameras.Length; } }
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float fieldOfView { get; set; } = 60f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public float depth { get; set; }
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public int cullingMask { get; set; } = -1;
        // Orthographic mapping between screen pixels and world units around the camera's position.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2f * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float unit = 2f * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / unit + Screen.width / 2f, (p.y - c.y) / unit + Screen.height / 2f, p.z - c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }
        public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), Vector3.forward); }
        public void Render() { }
    }
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    // An animator controller, as the host builds it: each clip is a state of the clip's name, the first one the
    // default state. Unity's controller names its transitions; here nextStates[state] names the state that a
    // non-looping state goes on to once its clip has run (none: it holds its last frame), and SetTrigger(name)
    // goes to the state of the trigger's name, if the controller has one. (host/Inspector.Controller builds one.)
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
        public readonly Dictionary<string, string> nextStates = new Dictionary<string, string>();    // the host's, not Unity's
        internal AnimationClip Clip(string state) { return Array.Find(animationClips, c => c.name == state); }
    }
    public class AnimatorOverrideController : RuntimeAnimatorController { }
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public class AnimationClip : Object
    {
        private readonly List<AnimationEvent> eventList = new List<AnimationEvent>();
        public float length { get; set; } = 1f;    // read-only in Unity, where the curves give it
        public WrapMode wrapMode { get; set; }
        public bool isLooping { get { return wrapMode == WrapMode.Loop; } }
        public AnimationEvent[] events { get { return eventList.ToArray(); } set { eventList.Clear(); eventList.AddRange(value); } }
        public void AddEvent(AnimationEvent evt) { eventList.Add(evt); }
    }
    // Calls functionName on the scripts of the Animator's object (as SendMessage, disabled ones too), with the
    // parameter that the method takes.
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName = "";
        public string stringParameter = "";
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
        public SendMessageOptions messageOptions;
        public AnimationEvent() { }

        internal void Send(GameObject target)
        {
            bool received = false;
            foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
            {
                System.Reflection.MethodInfo m = HostPlayer.FindMethod(mb.GetType(), functionName);
                if (m == null) continue;
                received = true;
                var p = m.GetParameters();
                Type t = p.Length == 0 ? null : p[0].ParameterType;
                object arg = t == typeof(string) ? stringParameter : t == typeof(float) ? floatParameter : t == typeof(int) ? (object)intParameter
                    : t == typeof(AnimationEvent) ? this : (object)objectReferenceParameter;
                HostPlayer.InvokeReturn(mb, functionName, arg);
            }
            if (!received && messageOptions == SendMessageOptions.RequireReceiver) Debug.LogError("AnimationEvent '" + functionName + "' has no receiver!");
        }
    }
    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float time;
        internal AnimationClip clip;
        public bool IsTag(string tag) { return IsName(tag); }
        public bool IsName(string name) { return stateName == name || (stateName != null && stateName.EndsWith("." + name)); }
        public float normalizedTime { get { return time / length; } }
        public float length { get { return clip != null ? clip.length : 1f; } }
        public int shortNameHash { get { return Animator.StringToHash(stateName ?? ""); } }
        public int fullPathHash { get { return shortNameHash; } }
        public bool loop { get { return clip != null && clip.isLooping; } }
        public float speed { get { return 1f; } }
    }
    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get { return 1f; } }
    }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    // Keeps its parameters and plays its controller's states as the frames run (HostPlayer calls Advance after the
    // coroutines, as Unity animates between Update and LateUpdate): a state's time runs at speed with the game time
    // (unscaled in UnscaledTime mode), its clip's events are sent as that time passes them (a looping clip's in each
    // cycle), and a non-looping clip goes on to its next state once its length has run. A state with no clip (or no
    // controller) is one second long and never ends. Enabling the Animator, or setting another controller, starts
    // the default state.
    public sealed class Animator : Behaviour, IFramePlayed
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public readonly List<string> triggers = new List<string>();
        public string currentState;
        private float stateTime;
        private int plays;    // counts Play calls, so an event that plays another state ends the old one's turn
        public float speed { get; set; } = 1f;
        [SerializeField] private RuntimeAnimatorController controller;    // kept by Instantiate, as Unity copies an Animator's settings
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set { if (controller == value) return; controller = value; ((IFramePlayed)this).Enable(); }
        }
        [SerializeField] private AnimatorUpdateMode updateModeValue;
        public AnimatorUpdateMode updateMode { get { return updateModeValue; } set { updateModeValue = value; } }
        public bool applyRootMotion { get; set; }
        public bool isInitialized { get { return true; } }
        public int layerCount { get { return 1; } }
        public static int StringToHash(string name) { return name.GetHashCode(); }
        public void SetTrigger(string name)
        {
            triggers.Add(name);
            parameters[name] = true;
            if (Clip(name) != null) Play(name);
        }
        public void SetTrigger(int id) { SetTrigger(id.ToString()); }
        public void ResetTrigger(string name) { triggers.Remove(name); parameters[name] = false; }
        public void SetBool(string name, bool v) { parameters[name] = v; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && (bool)v; }
        public void SetInteger(string name, int v) { parameters[name] = v; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out var v) ? (int)v : 0; }
        public void SetFloat(string name, float v) { parameters[name] = v; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out var v) ? (float)v : 0f; }
        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            currentState = stateName;
            AnimationClip clip = Clip(stateName);
            stateTime = normalizedTime * (clip != null ? clip.length : 1f);
            plays++;
        }
        public void Play(int hash, int layer = -1, float normalizedTime = 0f) { Play(hash.ToString(), layer, normalizedTime); }
        public void CrossFade(string stateName, float t) { Play(stateName); }
        public void CrossFadeInFixedTime(string stateName, float t) { Play(stateName); }
        public void CrossFadeInFixedTime(string stateName, float t, int layer) { Play(stateName); }
        public void CrossFadeInFixedTime(string stateName, float t, int layer, float fixedTime) { Play(stateName, layer, 0f); stateTime = fixedTime; }
        public void Update(float dt) { }
        public void Rebind() { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { stateName = currentState, time = stateTime, clip = Clip(currentState) }; }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) { return new AnimatorStateInfo(); }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layer)
        {
            AnimationClip clip = Clip(currentState);
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip } };
        }
        public bool IsInTransition(int layer) { return false; }

        private AnimationClip Clip(string state) { return controller == null || state == null ? null : controller.Clip(state); }

        void IFramePlayed.Enable()
        {
            if (controller != null && controller.animationClips.Length > 0) Play(controller.animationClips[0].name);
        }

        void IFramePlayed.Advance()
        {
            float from = stateTime, to = from + (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
            stateTime = to;
            AnimationClip clip = Clip(currentState);
            if (clip == null || to <= from) return;
            int play = plays;
            float length = Math.Max(clip.length, 1e-4f);
            bool ends = !clip.isLooping && from < length && to >= length;
            AnimationEvent[] events = clip.events.OrderBy(e => e.time).ToArray();
            for (float cycle = clip.isLooping ? (float)Math.Floor(from / length) * length : 0f; cycle < to; cycle += clip.isLooping ? length : float.PositiveInfinity)
                foreach (AnimationEvent e in events)
                {
                    float at = cycle + e.time;
                    if (at < from || at >= to && !ends) continue;
                    e.Send(gameObject);
                    if (play != plays || !isActiveAndEnabled) return;
                }
            string next;
            if (ends && controller.nextStates.TryGetValue(currentState, out next)) Play(next);
        }
    }
    public sealed class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = true; return true; }
        public bool Play(string name) { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioMixerGroupStub : Object { }
    // Keeps the clip, volume and play state; plays no sound.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        // A clip that is not looped stops once its length has played (in real time, as audio ignores the time scale);
        // taking the clip away stops it.
        private bool playing;
        private float playStart;
        public bool isPlaying { get { return playing && clip != null && (loop || Time.realtimeSinceStartup - playStart < clip.length); } private set { playing = value; } }
        public readonly List<AudioClip> oneShots = new List<AudioClip>();
        public void Play() { isPlaying = clip != null; playStart = Time.realtimeSinceStartup; time = 0; }
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = clip != null; }
        public void PlayOneShot(AudioClip c) { oneShots.Add(c); }
        public void PlayOneShot(AudioClip c, float volumeScale) { oneShots.Add(c); }
    }
    public sealed class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }
        public bool isPaused { get; private set; }
        public float time { get; set; }
        public int particleCount { get { return 0; } }
        public MainModule main { get { return new MainModule(this); } }
        public float duration { get; set; } = 1f;
        public uint randomSeed { get; set; }
        internal bool loopValue;
        public void Play() { isPlaying = true; isPaused = false; }
        public void Play(bool withChildren) { Play(); }
        public void Stop() { isPlaying = false; }
        public void Stop(bool withChildren) { Stop(); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior b) { Stop(); }
        public void Pause() { isPaused = true; }
        public void Pause(bool withChildren) { Pause(); }
        public void Clear() { }
        public void Simulate(float t) { }
        public bool IsAlive() { return isPlaying; }
        public bool IsAlive(bool withChildren) { return isPlaying; }
        public void Emit(int count) { }
        public struct MainModule
        {
            private readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.duration; } }
            public bool loop { get { return ps.loopValue; } set { ps.loopValue = value; } }
            public float simulationSpeed { get; set; }
            public MinMaxGradient startColor { get; set; }
        }
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color c) { color = c; }
            public static implicit operator MinMaxGradient(Color c) { return new MinMaxGradient(c); }
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float planeDistance { get; set; } = 100f;
        public Canvas rootCanvas { get { return this; } }
        public static void ForceUpdateCanvases() { }
    }
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
    public sealed class CanvasRenderer : Component { }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public static class Caching
    {
        public static bool ClearCache() { return true; }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint); }
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
            worldPoint.z = rect.position.z;
            return true;
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 w);
            localPoint = w - rect.position;
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) { return true; }
    }

    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { public Vector2 size { get; set; } public Vector2 offset { get; set; } }
    public class Rigidbody2D : Component { public Vector2 velocity { get; set; } }
}
