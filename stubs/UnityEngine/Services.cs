// Engine stand-in: time, input, screen, application, logging, prefs, resources, events and attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get { throw null; } }
        public Vector2 deltaPosition { get { throw null; } }
        public TouchPhase phase { get { throw null; } }
    }
    public enum TouchPhase { Moved = 1, Ended = 3 }

    // ------------------------------------------------------------------ static services
    public sealed class Time
    {
        public static float time { get { throw null; } }
        public static float deltaTime { get { throw null; } }
        public static float timeSinceLevelLoad { get { throw null; } }
    }
    public sealed class Debug
    {
        public static void Log(object message) { }
        public static void LogWarning(object message) { }
        public static void LogError(object message) { }
        public static bool isDebugBuild { get { throw null; } }
    }
    public sealed class Gizmos
    {
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }
    public sealed class Input
    {
        public static Vector3 mousePosition { get { throw null; } }
        public static int touchCount { get { throw null; } }
        public static Touch[] touches { get { throw null; } }
        public static string inputString { get { throw null; } }
        public static Touch GetTouch(int index) { throw null; }
        public static float GetAxis(string axisName) { throw null; }
        public static bool GetButton(string buttonName) { throw null; }
        public static bool GetButtonDown(string buttonName) { throw null; }
        public static bool GetKey(KeyCode key) { throw null; }
        public static bool GetKeyDown(KeyCode key) { throw null; }
        public static bool GetKeyUp(KeyCode key) { throw null; }
        public static bool GetMouseButton(int button) { throw null; }
        public static bool GetMouseButtonDown(int button) { throw null; }
        public static bool GetMouseButtonUp(int button) { throw null; }
        public static string[] GetJoystickNames() { throw null; }
    }
    public enum KeyCode // values as in Unity (serialized as ints, e.g. UIButtonKeyBinding.keyCode)
    {
        None = 0, Pause = 19, Escape = 27, Space = 32,
        C = 99, D = 100, F = 102, I = 105, K = 107, L = 108, M = 109, N = 110, P = 112, Q = 113, R = 114, S = 115, Y = 121,
        KeypadMinus = 269, KeypadPlus = 270,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        LeftShift = 304, Mouse3 = 326, Mouse4 = 327,
    }
    public sealed class Screen
    {
        public static int width { get { throw null; } }
        public static int height { get { throw null; } }
    }
    public sealed class Application
    {
        public static RuntimePlatform platform { get { throw null; } }
        public static string loadedLevelName { get { throw null; } } // Unity 4-only
        public static NetworkReachability internetReachability { get { throw null; } }
        public static void LoadLevel(string name) { } // Unity 4-only
        public static bool CanStreamedLevelBeLoaded(string levelName) { throw null; }
        public static float GetStreamProgressForLevel(string levelName) { throw null; } // web-player streaming, legacy
        public static void OpenURL(string url) { }
        public static void Quit() { }
        public static void RegisterLogCallback(LogCallback handler) { } // Unity 4-only
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
    }
    public enum LogType { } // only needed for the LogCallback / NTDebug.HandleLog signature
    public enum RuntimePlatform // only WindowsEditor is named in code, but values are serialized and ToString() is matched against JSON keys
    {
        WindowsEditor = 7,
    }
    public enum NetworkReachability { NotReachable = 0 }
    public sealed class PlayerPrefs
    {
        public static int GetInt(string key, int defaultValue) { throw null; }
        public static float GetFloat(string key, float defaultValue) { throw null; }
        public static void SetInt(string key, int value) { }
        public static void SetFloat(string key, float value) { }
        public static void Save() { }
    }
    public sealed class Resources
    {
        public static Object Load(string path) { throw null; }
        public static AsyncOperation UnloadUnusedAssets() { throw null; }
    }
    public class AsyncOperation : YieldInstruction
    {
        public float progress { get { throw null; } }
    }
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { public WaitForSeconds(float seconds) { } }
    public sealed class Event
    {
        public static Event current { get { throw null; } set { } }
        public EventType type { get { throw null; } set { } }
        public Vector2 delta { get { throw null; } set { } }
    }
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3 }
    public enum SendMessageOptions { DontRequireReceiver = 1 }
    public enum Space { Self = 1 }

    // ------------------------------------------------------------------ attributes
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } public RequireComponent(Type requiredComponent, Type requiredComponent2) { } public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { } }
    public sealed class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine
{
    public static class Social
    {
        public static UnityEngine.SocialPlatforms.ILocalUser localUser { get { throw null; } }
        public static void ShowLeaderboardUI() { }
        public static void LoadScores(string leaderboardID, Action<UnityEngine.SocialPlatforms.IScore[]> callback) { }
        public static void ReportScore(long score, string board, Action<bool> callback) { }
    }
}
namespace UnityEngine.SocialPlatforms
{
    public interface IScore { }
    public interface IUserProfile { }
    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
    }
}
