// Stand-in for the Unity engine's drawn, heard and animated components (not the real engine): Camera, Renderer, MeshRenderer, Light, RenderSettings, AudioSource, Animator, ParticleSystem keep what is set on them and do nothing more; an Animator's state whose clip has events calls them as the clip would.
using System.Collections.Generic;

namespace UnityEngine
{
    // An orthographic camera: orthographicSize world units from the centre to the top of the screen.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        private float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * u, c.y + (position.y - Screen.height / 2f) * u, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3((position.x - c.x) / u + Screen.width / 2f, (position.y - c.y) / u + Screen.height / 2f, position.z - c.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public Material sharedMaterial;
        [System.NonSerialized] private Material ownMaterial;

        // Like the engine: reading material gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (ownMaterial == null || !ReferenceEquals(ownMaterial, sharedMaterial))
                {
                    ownMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null) { name = "Default-Material" };
                    sharedMaterial = ownMaterial;
                }
                return ownMaterial;
            }
            set { ownMaterial = value; sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float range = 10f;
    }

    public static class RenderSettings
    {
        public static float ambientIntensity = 1f;
        public static Color ambientSkyColor = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float dopplerLevel = 1f;
        public float maxDistance = 500f;
        public bool playOnAwake = true;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        public float spatialBlend;
        private bool playing;

        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }

    // A clip's event: time seconds into the clip, the function of that name is called on the animator's object.
    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        public void AddEvent(AnimationEvent evt) { events.Add(evt); }
    }

    // Stands for the controller asset made in the editor: each state plays the clip of its name.
    public class RuntimeAnimatorController : Object
    {
        private readonly AnimationClip[] clips;
        public RuntimeAnimatorController(params AnimationClip[] clips) { this.clips = clips; }
        public AnimationClip[] animationClips { get { return clips; } }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) { return state == name; }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;
        internal string state;
        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        // The state's clip events are due from now (in unscaled time); playing another state drops them.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { state = stateName; Host.PlayClip(this); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { state = state }; }
        public void Stop() { state = null; }
        public void SetInteger(string name, int value) { ints[name] = value; }
    }

    public class ParticleSystem : Component
    {
        private bool emitting = true;
        private float rate = 10f;
        private float shapeLength = 5f;
        private bool playing = true;

        // Module views: a copy still changes the system, as in the engine.
        public struct EmissionModule
        {
            private readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.emitting; } set { ps.emitting = value; } }
            public float rate { get { return ps.rate; } set { ps.rate = value; } }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public float length { get { return ps.shapeLength; } set { ps.shapeLength = value; } }
        }

        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public float emissionRate { get { return rate; } set { rate = value; } }
        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }
}
