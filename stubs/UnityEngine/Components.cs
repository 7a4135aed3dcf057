// Engine stand-in: state holders for rendering, camera, particles, audio and animation (nothing is drawn or played).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // ------------------------------------------------------------------ rendering
    public class Renderer : Component
    {
        public bool enabled { get { throw null; } set { } }
        public bool isVisible { get { throw null; } }
        public Material material { get { throw null; } set { } }
        public Material sharedMaterial { get { throw null; } set { } }
    }
    public class MeshRenderer : Renderer { }
    public sealed class LineRenderer : Renderer
    {
        public void SetPosition(int index, Vector3 position) { }
        public void SetVertexCount(int count) { } // deprecated 5.6 (positionCount)
    }
    public sealed class Shader : Object
    {
    }
    public class Material : Object
    {
        public Material(Shader shader) { }
        public Color color { get { throw null; } set { } }
        public Texture mainTexture { get { throw null; } set { } }
        public void SetFloat(string propertyName, float value) { }
        public void SetVector(string propertyName, Vector4 vector) { }
        public void SetTextureOffset(string propertyName, Vector2 offset) { }
    }
    public class Texture : Object
    {
    }
    public sealed class RenderTexture : Texture
    {
    }
    public sealed class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
    public sealed class Camera : Behaviour
    {
        public static Camera main { get { throw null; } }
        public int cullingMask { get { throw null; } set { } }
        public float orthographicSize { get { throw null; } set { } }
        public Rect rect { get { throw null; } set { } }
        public Vector3 WorldToScreenPoint(Vector3 position) { throw null; }
        public Ray ScreenPointToRay(Vector3 position) { throw null; }
    }
    public sealed class Light : Behaviour
    {
    }
    public sealed class Projector : Behaviour
    {
        public float aspectRatio { get { throw null; } set { } }
    }
    public class GUIElement : Behaviour
    {
        public Rect GetScreenRect() { throw null; }
    }
    public sealed class GUITexture : GUIElement // legacy GUI component: deprecated 2017.2, later removed
    {
        public Color color { get { throw null; } set { } }
        public Texture texture { get { throw null; } set { } }
        public Rect pixelInset { get { throw null; } set { } }
    }
    public sealed class TextMesh : Component
    {
        public string text { get { throw null; } set { } }
    }
    public class TextAsset : Object
    {
        public string text { get { throw null; } }
    }

    // ------------------------------------------------------------------ particles
    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get { throw null; } }
        public bool enableEmission { get { throw null; } set { } } // this and the start*/playbackSpeed props: Unity 4 API, deprecated 5.5
        public float playbackSpeed { get { throw null; } set { } }
        public float startLifetime { get { throw null; } set { } }
        public float startSpeed { get { throw null; } set { } }
        public float startRotation { get { throw null; } set { } }
        public void Play() { }
        public void Play(bool withChildren) { }
        public void Stop() { }
        public void Pause() { }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public bool IsAlive(bool withChildren) { throw null; }
    }

    // ------------------------------------------------------------------ audio
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get { throw null; } set { } }
        public bool isPlaying { get { throw null; } }
        public bool loop { get { throw null; } set { } }
        public float pitch { get { throw null; } set { } }
        public float volume { get { throw null; } set { } }
        public bool playOnAwake { get { throw null; } set { } }
        public AudioRolloffMode rolloffMode { get { throw null; } set { } }
        public void Play() { }
        public void Stop() { }
        public void Pause() { }
    }
    public enum AudioRolloffMode { Logarithmic = 0 }
    public sealed class AudioClip : Object
    {
    }
    public sealed class AudioListener : Behaviour
    {
    }

    // ------------------------------------------------------------------ animation
    public sealed class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip { get { throw null; } set { } }
        public bool playAutomatically { get { throw null; } set { } }
        public AnimationState this[string name] { get { throw null; } }
        public bool Play(string animation) { throw null; }
        public void Stop() { }
        public void Stop(string name) { }
        public void Sample() { }
        public bool IsPlaying(string name) { throw null; }
        public IEnumerator GetEnumerator() { throw null; }
    }
    public sealed class AnimationState
    {
        public float time { get { throw null; } set { } }
    }
    public sealed class AnimationClip : Object
    {
    }
    public sealed class Animator : Behaviour
    {
        public float speed { get { throw null; } set { } }
        public void Play(string stateName) { } // Animator.Play: Unity 4.3+
        public void SetBool(string name, bool value) { }
        public void SetBool(int id, bool value) { }
        public static int StringToHash(string name) { throw null; }
    }
}
