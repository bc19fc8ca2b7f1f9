// Stand-in for the Unity engine's built-in components: cameras, renderers, particles, audio,
// animators, colliders and raycasts. Nothing is drawn or heard; each keeps what is set on it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => UnityPlayer.FindLive(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.CompareTag("MainCamera"));
        public static Camera[] allCameras => UnityPlayer.FindLive(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).ToArray();
        public float depth { get; set; }
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        float m_Aspect;
        public float aspect { get { return m_Aspect > 0f ? m_Aspect : (float)Screen.width / Screen.height; } set { m_Aspect = value; } }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        /// <summary>
        /// Draws nothing in this stub; Unity renders the camera once into its target.
        /// </summary>
        public void Render() { }

        // Orthographic camera looking along its forward axis; the screen centre is its position.
        float UnitsPerPixel => (orthographic ? orthographicSize : 5f) * 2f / Screen.height;
        /// <summary>
        /// Projects every camera orthographically in this stub: a perspective camera gets a fixed
        /// half-height of 5 units and fieldOfView is ignored, where Unity uses the camera's real
        /// projection.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(local.x / UnitsPerPixel + Screen.width / 2f, local.y / UnitsPerPixel + Screen.height / 2f, local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var local = new Vector3((s.x - Screen.width / 2f) * UnitsPerPixel, (s.y - Screen.height / 2f) * UnitsPerPixel, s.z);
            return transform.position + transform.rotation * local;
        }
        /// <summary>
        /// Here the ray starts on the camera's own plane and always points along its forward axis;
        /// in Unity a perspective camera's rays spread out through the screen point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 s) { return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0)), transform.forward); }
    }

    public class Renderer : Component
    {
        [SerializeField] Material m_Material;
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material material { get { return m_Material ?? (m_Material = new Material()); } set { m_Material = value; } }
        /// <summary>
        /// Returns the same object as material in this stub, whereas in Unity reading material
        /// gives the renderer its own copy.
        /// </summary>
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] materials { get { return new[] { material }; } set { material = value.FirstOrDefault(); } }
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool isVisible => m_Enabled && gameObject.activeInHierarchy;
        /// <summary>
        /// In this stub, a box at the transform's position sized by lossyScale, not the world
        /// bounds of a mesh as in Unity.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class LineRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }
    public class MeshFilter : Component { public Mesh mesh { get; set; } public Mesh sharedMesh { get; set; } }
    public class TextMesh : Component { public string text { get; set; } = ""; public Color color { get; set; } = Color.white; }

    /// <summary>Plays for its duration, then stops (unless looping).</summary>
    public class ParticleSystem : Component
    {
        float m_StartedAt = -1f;
        bool m_Paused;
        public float duration { get; set; } = 1f;
        public bool loop { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public float startLifetime { get; set; } = 1f;
        public float playbackSpeed { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying => m_StartedAt >= 0f && !m_Paused && (loop || Time.time - m_StartedAt < duration);
        public bool isStopped => !isPlaying && !m_Paused;
        public bool isPaused => m_Paused;
        public bool IsAlive() { return isPlaying; }
        public bool IsAlive(bool withChildren) { return isPlaying; }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { m_StartedAt = Time.time; m_Paused = false; if (withChildren) foreach (var p in Children()) p.Play(false); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { m_StartedAt = -1f; m_Paused = false; if (withChildren) foreach (var p in Children()) p.Stop(false); }
        public void Pause() { m_Paused = true; }
        /// <summary>
        /// Clear, Simulate and Emit do nothing in this stub; in Unity they remove, advance or spawn
        /// particles.
        /// </summary>
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Simulate(float t) { }
        public void Simulate(float t, bool withChildren, bool restart) { }
        public bool emitting { get; set; } = true;
        public EmissionModule emission => new EmissionModule { m_Owner = this };
        public struct EmissionModule { internal ParticleSystem m_Owner; public bool enabled { get { return m_Owner.emitting; } set { m_Owner.emitting = value; } } }
        public void Emit(int count) { }
        IEnumerable<ParticleSystem> Children() { return gameObject.GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this); }
    }

    public class AudioListener : Behaviour { public static float volume { get; set; } = 1f; }

    /// <summary>Plays its clip for the clip's length (no sound is made).</summary>
    public class AudioSource : Behaviour
    {
        float m_StartedAt = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public bool isPlaying => m_StartedAt >= 0f && (loop || clip == null || Time.time - m_StartedAt < Math.Max(clip.length, UnityPlayer.FrameTime));
        public void Play() { m_StartedAt = Time.time; }
        /// <summary>
        /// Ignores the delay and starts at once, unlike Unity, which waits the given number of
        /// samples.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        public void PlayOneShot(AudioClip c, float volumeScale) { /* one-shots do not change the source's state */ }
        public void Stop() { m_StartedAt = -1f; }
        /// <summary>
        /// Pause forgets the start time here, so isPlaying turns false and UnPause restarts from
        /// the beginning instead of resuming as in Unity.
        /// </summary>
        public void Pause() { m_StartedAt = -1f; }
        public void UnPause() { Play(); }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        public float speed { get; set; } = 1f;
        public void SetTrigger(string n) { m_Params[n] = true; }
        public void ResetTrigger(string n) { m_Params.Remove(n); }
        public void SetBool(string n, bool v) { m_Params[n] = v; }
        public bool GetBool(string n) { return m_Params.TryGetValue(n, out var v) && (bool)v; }
        public void SetInteger(string n, int v) { m_Params[n] = v; }
        public int GetInteger(string n) { return m_Params.TryGetValue(n, out var v) ? (int)v : 0; }
        public void SetFloat(string n, float v) { m_Params[n] = v; }
        public float GetFloat(string n) { return m_Params.TryGetValue(n, out var v) ? (float)v : 0f; }
        /// <summary>
        /// Records the state name as the parameter under the key "state" in this stub, so it shares
        /// storage with a parameter of that name; Unity switches the playing state instead.
        /// </summary>
        public void Play(string state) { m_Params["state"] = state; }
        public void Play(string state, int layer, float normalizedTime) { Play(state); }
        public void Rebind() { m_Params.Clear(); }
    }
    public class Animation : Behaviour { public bool Play() { return true; } public bool Play(string n) { return true; } public void Stop() { } public bool isPlaying => false; }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds { get { var b = Vector3.Scale(transform.lossyScale, size); return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(b.x), Math.Abs(b.y), Math.Abs(b.z))); } }
    }
    /// <summary>
    /// Has no bounds of its own here, so raycasts treat it as the transform's scaled box and radius
    /// is ignored; Unity tests a sphere.
    /// </summary>
    public class SphereCollider : Collider { public float radius { get; set; } = 0.5f; }
    public class Rigidbody : Component { public bool isKinematic { get; set; } public bool useGravity { get; set; } = true; public Vector3 velocity { get; set; } }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float d) { return origin + direction * d; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>Every enabled, active box collider the ray passes through, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity); }
        /// <summary>
        /// Tests each enabled live collider as its bounds box; a ray starting inside one hits it at
        /// distance 0, while Unity misses colliders the ray begins inside.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in UnityPlayer.FindLive(typeof(Collider), false))
            {
                if (!c.enabled) continue;
                Bounds b = c.bounds;
                if (Slab(ray, b, out float d) && d <= maxDistance) hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            var all = RaycastAll(ray);
            hit = all.FirstOrDefault();
            return all.Length > 0;
        }
        static bool Slab(Ray r, Bounds b, out float dist)
        {
            float tmin = 0f, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = r.origin[i], d = r.direction[i], lo = b.min[i], hi = b.max[i];
                if (Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) { dist = 0; return false; } continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            dist = tmin;
            return tmin <= tmax;
        }
    }

    public class Projector : Behaviour
    {
        public Material material { get; set; } = new Material();
        public float orthographicSize { get; set; } = 10f;
        public float aspectRatio { get; set; } = 1f;
        public bool orthographic { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public float farClipPlane { get; set; } = 100f;
        public float nearClipPlane { get; set; } = 0.1f;
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public float planeDistance { get; set; } = 100f;
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool isPowerOfTwo { get; set; }
        public bool IsCreated() { return m_Created; }
        bool m_Created;
        public bool Create() { m_Created = true; return true; }
        public void Release() { m_Created = false; }
        public void DiscardContents() { }
        public static RenderTexture active { get; set; }
        public static RenderTexture GetTemporary(int w, int h, int d = 0) { return new RenderTexture(w, h, d); }
        public static void ReleaseTemporary(RenderTexture t) { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Blit copies nothing in this stub; Unity draws source into dest, through the material if
        /// one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    /// <summary>Hermite curve through its keys, as Unity evaluates it.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public int length => keys.Length;
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) { float s = (v1 - v0) / (t1 - t0); return new AnimationCurve(new Keyframe(t0, v0, 0, s), new Keyframe(t1, v1, s, 0)); }
        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) { return new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1)); }
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0f;
            if (t <= keys[0].time) return keys[0].value;
            if (t >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
            for (int i = 0; i < keys.Length - 1; i++)
            {
                Keyframe a = keys[i], b = keys[i + 1];
                if (t > b.time) continue;
                float dt = b.time - a.time, u = (t - a.time) / dt;
                float h00 = 2 * u * u * u - 3 * u * u + 1, h10 = u * u * u - 2 * u * u + u, h01 = -2 * u * u * u + 3 * u * u, h11 = u * u * u - u * u;
                return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }
}
