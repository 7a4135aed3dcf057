// Engine stand-in: the host's side of the player loop. Unity has no public name for these
// (register a scene, run a frame, feed input), so they live here and the Unity names stay as Unity has them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Engine
    {
        /// Fixed time step of FixedUpdate and the physics step (Unity's default 0.02 s).
        public static float FixedStep = 0.02f;

        /// Drops every object (scene and persistent), registered scene, resource, input state, log callback,
        /// layer name and in-memory pref; time back to 0. Tests call it first.
        public static void Reset() { throw null; }

        /// A scene is a builder that creates its objects; Awake/OnEnable are sent once it returns.
        public static void RegisterScene(string name, Action build) { throw null; }
        public static IEnumerable<string> SceneNames { get { throw null; } }

        /// Application.LoadLevel(name) and the end of frame that carries it out, at once.
        public static void LoadScene(string name) { throw null; }

        /// Marks a GameObject (and its children) as an asset (a prefab): out of the scene, no messages,
        /// not found by Find/FindObjectsOfType, never destroyed by a scene load; Instantiate copies it into the scene.
        public static GameObject Asset(GameObject go) { throw null; }

        /// Registers an asset for Resources.Load(path), beside the files found under ResourcesFolder.
        public static void AddResource(string path, Object asset) { throw null; }
        public static string ResourcesFolder { get; set; }

        /// One frame of deltaTime seconds: fixed steps, Update, coroutines, LateUpdate, OnGUI, end of frame.
        public static void Frame(float deltaTime) { throw null; }
        /// Frames of deltaTime until the given seconds have passed.
        public static void Run(float seconds, float deltaTime = 1f / 30f) { throw null; }

        public static bool DebugBuild { get; set; }
        /// File that PlayerPrefs.Save writes and Reset/LoadPrefs reads (null: memory only).
        public static string PrefsFile { get; set; }
        public static void LoadPrefs() { throw null; }
        public static bool QuitRequested { get { throw null; } }
        public static string LoadedScene { get { throw null; } }
        /// Called after every scene load with the scene's name.
        public static event Action<string> SceneLoaded;

        /// Layer names by index, for LayerMask.NameToLayer.
        public static void SetLayers(params string[] names) { throw null; }
        public static void SetScreen(int width, int height) { throw null; }
        public static RuntimePlatform Platform { get; set; }
        public static NetworkReachability Reachability { get; set; }

        // ---------------------------------------------------------------- input fed by the host
        public static void SetKey(KeyCode key, bool down) { throw null; }
        /// Pointer as mouse button 0 and one touch: down at a screen position, moved while down, lifted.
        public static void PointerDown(Vector2 position) { throw null; }
        public static void PointerMove(Vector2 position) { throw null; }
        public static void PointerUp() { throw null; }
        public static void SetJoysticks(params string[] names) { throw null; }
        public static void SetAxis(string axis, float value) { throw null; }
        public static void SetButton(string button, bool down) { throw null; }
        /// Text that Input.inputString reports in the next frame.
        public static void Type(string text) { throw null; }

        /// Engine side: calls the named message (any access level, on the class or its bases) on every
        /// MonoBehaviour of the GameObject, with the argument when the method takes one.
        internal static void Send(GameObject go, string message, object argument) { throw null; }

        /// The active root objects of the scene (and the persistent ones), for the host's `show`.
        public static IEnumerable<GameObject> Roots { get { throw null; } }
    }
}
