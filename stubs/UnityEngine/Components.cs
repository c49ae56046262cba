// Stand-in for Unity's engine (UnityEngine): the engine's own components (camera, renderers,
// audio, animation, particles, colliders, physics bodies). Nothing is drawn, played or simulated
// (an animator sends the events the host gives its clips); the state the game sets is kept, and the camera does the real projection math.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        // Drawing order: cameras come in it from allCameras. A new scene's Main Camera is at -1, others at 0.
        internal float depth;

        public static Camera[] allCameras
        {
            get { return EngineHost.FindAll(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray(); }
        }

        static Camera mainCam;

        // The camera tagged MainCamera; a scene stand-in without one gets a placeholder camera.
        public static Camera main
        {
            // Unity gives null where no active, enabled camera carries the MainCamera tag.
            get
            {
                if (mainCam != null && mainCam.enabled && mainCam.go.activeInHierarchy && mainCam.go.tag == "MainCamera") return mainCam;
                mainCam = allCameras.FirstOrDefault(x => x.go.tag == "MainCamera");
                if (mainCam != null) return mainCam;
                var g = EngineHost.MakePlaceholder("Main Camera");
                g.tag = "MainCamera";
                mainCam = g.AddComponent<Camera>();
                mainCam.depth = -1f;
                return mainCam;
            }
        }

        public float pixelWidth { get { return Screen.width * rect.width; } }
        public float pixelHeight { get { return Screen.height * rect.height; } }
        public float aspect { get { return pixelHeight == 0f ? 1f : pixelWidth / pixelHeight; } }

        // Half extents of the view at distance z.
        Vector2 Half(float z)
        {
            float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var h = Half(v.z);
            return new Vector3(h.x == 0f ? 0.5f : v.x / h.x * 0.5f + 0.5f, h.y == 0f ? 0.5f : v.y / h.y * 0.5f + 0.5f, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var h = Half(position.z);
            var v = new Vector3((position.x - 0.5f) * 2f * h.x, (position.y - 0.5f) * 2f * h.y, position.z);
            return transform.position + transform.rotation * v;
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3((position.x / Screen.width - rect.x) / rect.width, (position.y / Screen.height - rect.y) / rect.height, position.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Ray ScreenPointToRay(Vector3 position)
        {
            var vp = ScreenToViewportPoint(position);
            var near = ViewportToWorldPoint(new Vector3(vp.x, vp.y, nearClipPlane));
            var origin = orthographic ? near : transform.position;
            return new Ray(origin, orthographic ? transform.forward : (near - origin).normalized);
        }
        public void Render() { }
    }

    public class Light : Behaviour { }

    public class Renderer : Component
    {
        Material[] shared;
        [NonSerialized] List<Material> own = new List<Material>();
        public bool enabled { get; set; } = true;
        // A blank renderer has a few material slots, as arrays of placeholders do.
        Material[] Slots() { return shared ?? (shared = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) }); }
        // As in Unity, .material(s) gives this renderer its own copies of the shared materials.
        public Material material { get { return materials[0]; } set { Slots()[0] = value; } }
        public Material[] materials
        {
            get
            {
                var s = Slots();
                for (int i = 0; i < s.Length; i++)
                    if (s[i] != null && !own.Contains(s[i])) own.Add(s[i] = new Material(s[i]) { name = s[i].name + " (Instance)" });
                return (Material[])s.Clone();
            }
            set { shared = (Material[])value.Clone(); }
        }
        /// <summary>
        /// A box at the object's position sized by lossyScale; Unity takes a renderer's bounds from
        /// its mesh in world space.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }
    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { public float time { get; set; } = 5f; }
    public class ParticleSystemRenderer : Renderer { }

    public class MeshFilter : Component
    {
        Mesh m;
        public Mesh sharedMesh { get { return m ?? (m = new Mesh()); } set { m = value; } }
        /// <summary>
        /// The shared mesh itself; Unity's mesh getter hands back this filter's own copy of it.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { m = value; } }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float startedAt;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        /// <summary>
        /// Stays where set, as nothing plays; Unity moves it along as the clip plays.
        /// </summary>
        public float time { get; set; }
        public bool isPlaying
        {
            get { return playing && (loop || Time.ut - startedAt < (clip != null ? clip.length : 0f)); }
        }
        public void Play() { playing = true; startedAt = Time.ut; }
        public void Pause() { playing = false; }
        public void Stop() { playing = false; time = 0f; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public bool isInitialized { get { return go.activeInHierarchy; } }
        // The controller's clips are art and not here: the host may give, for a parameter's value
        // ("State=1"), the events the clip it starts sends as it plays: each after its delay, a
        // function called with its string argument on the animator's scripts.
        public readonly Dictionary<string, List<KeyValuePair<float, string[]>>> ClipEvents = new Dictionary<string, List<KeyValuePair<float, string[]>>>();
        public void SetInteger(string name, int value)
        {
            parameters[name] = value;
            List<KeyValuePair<float, string[]>> clip;
            var host = go.GetComponent<MonoBehaviour>();
            if (ClipEvents.TryGetValue(name + "=" + value, out clip) && host != null) host.StartCoroutine(Play(clip));
        }
        System.Collections.IEnumerator Play(List<KeyValuePair<float, string[]>> clip)
        {
            foreach (var e in clip)
            {
                yield return new WaitForSeconds(e.Key);
                if (enabled) go.SendMessage(e.Value[0], e.Value[1], SendMessageOptions.DontRequireReceiver);
            }
        }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) ? (int)v : 0; }
    }

    public class ParticleSystem : Component
    {
        bool playing;
        public struct Particle
        {
            public Vector3 velocity { get; set; }
        }
        public int maxParticles { get; set; } = 1000;
        public float startSpeed { get; set; } = 5f;
        public Color startColor { get; set; } = Color.white;
        public bool enableEmission { get; set; } = true;
        public bool isPlaying { get { return playing; } }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { playing = true; if (withChildren) foreach (var p in Kids()) p.playing = true; }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { playing = false; if (withChildren) foreach (var p in Kids()) p.playing = false; }
        IEnumerable<ParticleSystem> Kids() { return go.GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this); }
        /// <summary>
        /// Always 0 and copies nothing; Unity fills the array with the live particles and returns
        /// their count.
        /// </summary>
        public int GetParticles(Particle[] particles) { return 0; }
        public void SetParticles(Particle[] particles, int size) { }
    }

    public class Collider : Component
    {
        // Every collider made, for the physics stand-in.
        internal static readonly List<Collider> all = new List<Collider>();
        public Collider() { all.Add(this); }
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
            }
        }
    }

    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public class Rigidbody2D : Component
    {
        public void AddTorque(float torque) { }
        public void AddForce(Vector2 force) { }
        public void AddForce(Vector2 force, ForceMode2D mode) { }
    }

    public class Canvas : Behaviour { }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4 }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }
}
