// Engine stand-in: state holders for rendering, camera, particles, audio and animation (nothing is drawn or played).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // ------------------------------------------------------------------ rendering
    public class Renderer : Component
    {
        private bool m_enabled = true;
        private Material m_sharedMaterial;
        private bool m_ownMaterial;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        /// <summary>
        /// Visibility here means only enabled and active in the hierarchy. Unity's isVisible is
        /// true only while some camera renders the object, so in this stub an enabled renderer out
        /// of every camera's view still reads true.
        /// </summary>
        public bool isVisible { get { return m_enabled && gameObject.activeInHierarchy; } }

        /// The renderer's own material: on first use a copy of the shared one, as in Unity.
        public Material material
        {
            get
            {
                if (!m_ownMaterial)
                {
                    Material instance = m_sharedMaterial != null ? new Material(m_sharedMaterial) : new Material((Shader)null);
                    instance.name = (m_sharedMaterial != null ? m_sharedMaterial.name : "Default") + " (Instance)";
                    m_sharedMaterial = instance;
                    m_ownMaterial = true;
                }
                return m_sharedMaterial;
            }
            set
            {
                m_sharedMaterial = value;
                m_ownMaterial = true;
            }
        }

        public Material sharedMaterial
        {
            get { return m_sharedMaterial; }
            set
            {
                m_sharedMaterial = value;
                m_ownMaterial = false;
            }
        }
    }
    public class MeshRenderer : Renderer { }
    public sealed class LineRenderer : Renderer
    {
        /// <summary>
        /// Both bodies are empty, so positions and the count are dropped. Unity's LineRenderer
        /// stores them and draws the line through them.
        /// </summary>
        public void SetPosition(int index, Vector3 position) { }
        public void SetVertexCount(int count) { } // deprecated 5.6 (positionCount)
    }
    public sealed class Shader : Object
    {
    }
    public class Material : Object
    {
        private readonly Dictionary<string, Vector2> m_textureOffsets = new Dictionary<string, Vector2>();

        public Material(Shader shader)
        {
            this.shader = shader;
            color = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            m_textureOffsets = new Dictionary<string, Vector2>(source.m_textureOffsets);
        }

        public Shader shader { get; set; }
        public Color color { get; set; }
        public Texture mainTexture { get; set; }

        public void SetFloat(string propertyName, float value) { } // shader inputs: nothing is rendered
        public void SetVector(string propertyName, Vector4 vector) { }
        public void SetTextureOffset(string propertyName, Vector2 offset) { m_textureOffsets[propertyName] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { Vector2 value; m_textureOffsets.TryGetValue(propertyName, out value); return value; }
    }
    public class Texture : Object
    {
    }
    public sealed class RenderTexture : Texture
    {
    }
    public sealed class Graphics
    {
        /// <summary>
        /// The body is empty, so nothing is written into dest, whereas Unity's Blit draws source
        /// through the material into the render texture.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    /// A perspective camera: +z forward, y up, screen origin at the bottom left, in pixels of Screen.
    public sealed class Camera : Behaviour
    {
        private int m_cullingMask = -1;
        private float m_orthographicSize = 5f;
        private Rect m_rect = new Rect(0f, 0f, 1f, 1f);
        /// <summary>
        /// The field of view is fixed at 60 degrees and has no setter, and there is no orthographic
        /// mode, so projection is always perspective. orthographicSize and cullingMask are only
        /// stored here, while Unity's camera exposes fieldOfView and orthographic and renders with
        /// all of them.
        /// </summary>
        private float m_fieldOfView = 60f;

        /// The first enabled camera of an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public int cullingMask { get { return m_cullingMask; } set { m_cullingMask = value; } }
        public float orthographicSize { get { return m_orthographicSize; } set { m_orthographicSize = value; } }
        public Rect rect { get { return m_rect; } set { m_rect = value; } }

        /// Screen pixels (x, y) and the depth along the camera's forward axis (z).
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float height = HalfHeight;
            float width = height * Aspect;
            float x = local.x / (local.z * width);
            float y = local.y / (local.z * height);
            return new Vector3(m_rect.x * Screen.width + (x + 1f) * 0.5f * PixelWidth,
                               m_rect.y * Screen.height + (y + 1f) * 0.5f * PixelHeight,
                               local.z);
        }

        /// The ray from the camera's position through the screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = (position.x - m_rect.x * Screen.width) / PixelWidth * 2f - 1f;
            float y = (position.y - m_rect.y * Screen.height) / PixelHeight * 2f - 1f;
            float height = HalfHeight;
            Vector3 direction = transform.rotation * new Vector3(x * height * Aspect, y * height, 1f);
            return new Ray(transform.position, direction.normalized);
        }

        private float PixelWidth { get { return m_rect.width * Screen.width; } }
        private float PixelHeight { get { return m_rect.height * Screen.height; } }
        private float Aspect { get { return PixelWidth / PixelHeight; } }
        private float HalfHeight { get { return (float)Math.Tan(m_fieldOfView * 0.5f * Mathf.Deg2Rad); } }
    }
    public sealed class Light : Behaviour
    {
    }
    public sealed class Projector : Behaviour
    {
        public float aspectRatio { get; set; }
    }
    public class GUIElement : Behaviour
    {
        /// Legacy GUI: the transform's x, y are viewport coordinates, its scale a share of the screen,
        /// and a GUITexture's pixelInset is added in pixels.
        public Rect GetScreenRect()
        {
            GUITexture texture = this as GUITexture;
            Rect inset = texture != null ? texture.pixelInset : new Rect(0f, 0f, 0f, 0f);
            Vector3 position = transform.position;
            Vector3 scale = transform.localScale;
            float width = scale.x * Screen.width;
            float height = scale.y * Screen.height;
            return new Rect(position.x * Screen.width - width * 0.5f + inset.x,
                            position.y * Screen.height - height * 0.5f + inset.y,
                            width + inset.width, height + inset.height);
        }
    }
    public sealed class GUITexture : GUIElement // legacy GUI component: deprecated 2017.2, later removed
    {
        private Color m_color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

        public Color color { get { return m_color; } set { m_color = value; } }
        public Texture texture { get; set; }
        public Rect pixelInset { get; set; }
    }
    public sealed class TextMesh : Component
    {
        public string text { get; set; }
    }
    public class TextAsset : Object
    {
        private readonly string m_text;

        public TextAsset() : this(string.Empty) { }

        public TextAsset(string text)
        {
            m_text = text;
        }

        public string text { get { return m_text; } }
    }

    // ------------------------------------------------------------------ particles
    /// Plays on first use unless playOnAwake is off; a system that does not loop stops after its
    /// duration, and stays alive for startLifetime after it stops.
    public sealed class ParticleSystem : Component
    {
        private bool m_awake;
        private bool m_playing;
        private bool m_paused;
        private float m_playStart;
        private float m_pauseStart;
        private float m_stopTime = float.NegativeInfinity;
        private bool m_playOnAwake = true;
        private bool m_loop = true;
        private float m_duration = 5f;
        private bool m_enableEmission = true;
        private float m_playbackSpeed = 1f;
        private float m_startLifetime = 5f;
        private float m_startSpeed = 5f;

        public bool playOnAwake { get { return m_playOnAwake; } set { m_playOnAwake = value; } }
        public bool loop { get { return m_loop; } set { m_loop = value; } }
        public float duration { get { return m_duration; } set { m_duration = value; } }
        public bool enableEmission { get { return m_enableEmission; } set { m_enableEmission = value; } } // this and the start*/playbackSpeed props: Unity 4 API, deprecated 5.5
        /// <summary>
        /// playbackSpeed, startSpeed, startRotation and enableEmission are stored only, since no
        /// particles are simulated. The duration timing in Refresh also ignores playbackSpeed,
        /// which in Unity scales the simulation.
        /// </summary>
        public float playbackSpeed { get { return m_playbackSpeed; } set { m_playbackSpeed = value; } }
        public float startLifetime { get { return m_startLifetime; } set { m_startLifetime = value; } }
        public float startSpeed { get { return m_startSpeed; } set { m_startSpeed = value; } }
        public float startRotation { get; set; }

        public bool isPlaying
        {
            get
            {
                Refresh();
                return m_playing && !m_paused;
            }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Family(withChildren))
            {
                system.Refresh();
                if (system.m_paused)
                {
                    system.m_playStart += Time.time - system.m_pauseStart;
                    system.m_paused = false;
                }
                else if (!system.m_playing)
                {
                    system.Begin();
                }
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem system in Family(true))
            {
                system.Refresh();
                if (system.m_playing)
                {
                    system.m_playing = false;
                    system.m_paused = false;
                    system.m_stopTime = Time.time;
                }
            }
        }

        public void Pause()
        {
            foreach (ParticleSystem system in Family(true))
            {
                system.Refresh();
                if (system.m_playing && !system.m_paused)
                {
                    system.m_paused = true;
                    system.m_pauseStart = Time.time;
                }
            }
        }

        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem system in Family(withChildren))
            {
                system.m_stopTime = float.NegativeInfinity;
            }
        }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem system in Family(withChildren))
            {
                system.Refresh();
                // Alive means still playing, or stopped less than startLifetime seconds ago: a
                // system stopped at 10 s with lifetime 5 is alive until 15 s. Unity instead looks
                // at emission and the particles actually alive.
                if (system.m_playing || Time.time - system.m_stopTime < system.m_startLifetime)
                {
                    return true;
                }
            }
            return false;
        }

        private void Begin()
        {
            m_playing = true;
            m_paused = false;
            m_playStart = Time.time;
        }

        /// Wakes the system on first use and ends a finished play that does not loop.
        /// Engine side: the object woke, so a play-on-awake system or source starts now.
        internal void Wake()
        {
            Refresh();
        }

        private void Refresh()
        {
            if (!m_awake)
            {
                m_awake = true;
                if (m_playOnAwake)
                {
                    Begin();
                }
            }
            if (m_playing && !m_paused && !m_loop && Time.time - m_playStart >= m_duration)
            {
                m_playing = false;
                m_stopTime = m_playStart + m_duration;
            }
        }

        /// This system, and with children the systems below it.
        private IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            yield return this;
            if (withChildren)
            {
                foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
                {
                    if (!ReferenceEquals(system, this))
                    {
                        yield return system;
                    }
                }
            }
        }
    }

    // ------------------------------------------------------------------ audio
    /// Plays on first use when playOnAwake is set and a clip is there; a play that does not loop ends
    /// after the clip's length.
    public sealed class AudioSource : Behaviour
    {
        private bool m_awake;
        private bool m_playing;
        private bool m_paused;
        private float m_playStart;
        private float m_pauseStart;
        private float m_pitch = 1f;
        private float m_volume = 1f;
        private bool m_playOnAwake = true;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get { return m_pitch; } set { m_pitch = value; } }
        public float volume { get { return m_volume; } set { m_volume = value; } }
        public bool playOnAwake { get { return m_playOnAwake; } set { m_playOnAwake = value; } }
        public AudioRolloffMode rolloffMode { get; set; }

        public bool isPlaying
        {
            get
            {
                Refresh();
                return m_playing && !m_paused;
            }
        }

        /// Starts the clip, or carries on after a Pause.
        public void Play()
        {
            m_awake = true;
            if (m_paused)
            {
                m_playStart += Time.time - m_pauseStart;
                m_paused = false;
            }
            else
            {
                Begin();
            }
        }

        public void Stop()
        {
            m_awake = true;
            m_playing = false;
            m_paused = false;
        }

        public void Pause()
        {
            Refresh();
            if (m_playing && !m_paused)
            {
                m_paused = true;
                m_pauseStart = Time.time;
            }
        }

        private void Begin()
        {
            m_playing = clip != null;
            m_paused = false;
            m_playStart = Time.time;
        }

        /// Engine side: the object woke, so a play-on-awake system or source starts now.
        internal void Wake()
        {
            Refresh();
        }

        private void Refresh()
        {
            if (!m_awake)
            {
                m_awake = true;
                if (m_playOnAwake)
                {
                    Begin();
                }
            }
            // A play ends after clip.length seconds of game time whatever the pitch is. In Unity a
            // higher pitch plays the clip faster and so ends it sooner.
            if (m_playing && !m_paused && !loop && (clip == null || Time.time - m_playStart >= clip.length))
            {
                m_playing = false;
            }
        }
    }
    public enum AudioRolloffMode { Logarithmic = 0 }
    public sealed class AudioClip : Object
    {
        private float m_length = 1f;

        /// Seconds (settable here: the host makes clips without sound data).
        public float length { get { return m_length; } set { m_length = value; } }
    }
    public sealed class AudioListener : Behaviour
    {
    }

    // ------------------------------------------------------------------ animation
    public sealed class Animation : Behaviour, IEnumerable
    {
        private readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
        private string m_playing;
        private bool m_playAutomatically = true;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get { return m_playAutomatically; } set { m_playAutomatically = value; } }

        /// A state for every name asked for (no clip list is kept).
        public AnimationState this[string name] { get { return State(name); } }

        public bool Play(string animation)
        {
            State(animation);
            m_playing = animation;
            // This always returns true, even for a name that has no clip, whereas Unity's
            // Animation.Play returns false when the animation cannot be played.
            return true;
        }

        public void Stop()
        {
            m_playing = null;
        }

        public void Stop(string name)
        {
            if (m_playing == name)
            {
                m_playing = null;
            }
        }

        /// <summary>
        /// The body is empty, so no pose is sampled, unlike Unity, which applies the current
        /// animation states to the object.
        /// </summary>
        public void Sample() { }

        public bool IsPlaying(string name)
        {
            // A played name stays playing until Stop, because no state time advances here. In
            // Unity a clip that does not loop stops playing at its end.
            return m_playing != null && m_playing == name;
        }

        public IEnumerator GetEnumerator()
        {
            return m_states.Values.GetEnumerator();
        }

        private AnimationState State(string name)
        {
            AnimationState state;
            if (!m_states.TryGetValue(name, out state))
            {
                state = new AnimationState(name);
                m_states.Add(name, state);
            }
            return state;
        }
    }
    public sealed class AnimationState
    {
        internal AnimationState(string name)
        {
            this.name = name;
        }

        public string name { get; private set; }
        public float time { get; set; }
    }
    public sealed class AnimationClip : Object
    {
    }
    public sealed class Animator : Behaviour
    {
        private float m_speed = 1f;

        public float speed { get { return m_speed; } set { m_speed = value; } }
        public void Play(string stateName) { } // Animator.Play: Unity 4.3+
        public void SetBool(string name, bool value) { } // parameters of animations that are not played
        public void SetBool(int id, bool value) { }

        /// A stable hash of the name (FNV-1a over its characters).
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
            {
                hash = (hash ^ c) * 16777619;
            }
            return (int)hash;
        }
    }
}
