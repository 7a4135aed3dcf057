// Engine stand-in: time, input, screen, application, logging, prefs, resources, events and attributes; Social
// answers as a platform that is not there (sign-in refused, no score reported, none loaded).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public struct Touch
    {
        internal Vector2 m_position, m_deltaPosition;
        internal TouchPhase m_phase;

        public Vector2 position { get { return m_position; } }
        public Vector2 deltaPosition { get { return m_deltaPosition; } }
        public TouchPhase phase { get { return m_phase; } }
    }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    // ------------------------------------------------------------------ static services
    public sealed class Time
    {
        public static float time { get { return (float)(Engine.s_inFixedStep ? Engine.s_fixedTime : Engine.s_time); } }
        public static float deltaTime { get { return Engine.s_inFixedStep ? Engine.FixedStep : Engine.s_deltaTime; } }
        public static float timeSinceLevelLoad { get { return Math.Max(0f, time - (float)Engine.s_levelLoadTime); } }
    }
    public sealed class Debug
    {
        public static void Log(object message)
        {
            Write(message, LogType.Log, null);
        }

        public static void LogWarning(object message)
        {
            Write(message, LogType.Warning, null);
        }

        public static void LogError(object message)
        {
            Write(message, LogType.Error, null);
        }

        public static void LogException(Exception exception)
        {
            List<string> frames = new List<string>();
            foreach (string frame in (exception.StackTrace ?? "").Split('\n'))
            {
                if (frame.Contains(" System.Reflection.") || frame.Contains(" InvokeStub_"))
                {
                    break;
                }
                frames.Add(frame.TrimEnd('\r'));
            }
            Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, string.Join(Environment.NewLine, frames));
        }

        public static bool isDebugBuild { get { return Engine.DebugBuild; } }

        static void Write(object message, LogType type, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            switch (type)
            {
                case LogType.Warning:
                    Console.WriteLine("Warning: " + text);
                    break;
                case LogType.Error:
                    Console.WriteLine("Error: " + text);
                    break;
                case LogType.Exception:
                    Console.WriteLine(text + Environment.NewLine + stackTrace);
                    break;
                default:
                    Console.WriteLine(text);
                    break;
            }
            Application.LogCallback callback = Application.s_logCallback;
            if (callback != null)
            {
                callback(text, stackTrace ?? new System.Diagnostics.StackTrace(2, false).ToString(), type);
            }
        }
    }
    public sealed class Gizmos
    {
        /// <summary>
        /// Draws nothing, unlike Unity, which draws the named icon among the Scene view gizmos.
        /// </summary>
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }
    public sealed class Input
    {
        internal static HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_keysDown = new HashSet<KeyCode>(), s_keysUp = new HashSet<KeyCode>();
        static List<KeyValuePair<KeyCode, bool>> s_pendingKeys = new List<KeyValuePair<KeyCode, bool>>();
        internal static HashSet<string> s_buttons = new HashSet<string>(), s_buttonsDown = new HashSet<string>();
        static List<KeyValuePair<string, bool>> s_pendingButtons = new List<KeyValuePair<string, bool>>();
        internal static Dictionary<string, float> s_axes = new Dictionary<string, float>();
        internal static string[] s_joysticks = new string[0];
        internal static string s_pendingText = "";
        static string s_text = "";

        // The pointer: mouse button 0 and one touch.
        enum PointerStep { Down, Move, Up }
        static List<KeyValuePair<PointerStep, Vector2>> s_pendingPointer = new List<KeyValuePair<PointerStep, Vector2>>();
        static bool s_pointerHeld, s_pointerDownEdge, s_pointerUpEdge, s_touching;
        static Vector2 s_pointer;
        static Touch s_touch;
        // A second finger, for pinches: placed, moved or lifted by the host, taken in at the next frame and
        // seen as touch 1 while the pointer is down.
        static Vector2? s_secondFinger, s_pendingSecondFinger;
        static bool s_secondFingerFed;
        static Touch s_secondTouch;
        static List<Event> s_events = new List<Event>();

        internal static void Clear()
        {
            s_keys.Clear();
            s_keysDown.Clear();
            s_keysUp.Clear();
            s_pendingKeys.Clear();
            s_buttons.Clear();
            s_buttonsDown.Clear();
            s_pendingButtons.Clear();
            s_axes.Clear();
            s_joysticks = new string[0];
            s_pendingText = "";
            s_text = "";
            s_pendingPointer.Clear();
            s_pointerHeld = s_pointerDownEdge = s_pointerUpEdge = s_touching = false;
            s_pointer = Vector2.zero;
            s_secondFinger = s_pendingSecondFinger = null;
            s_secondFingerFed = false;
            s_events.Clear();
        }

        internal static void FeedSecondFinger(Vector2? position)
        {
            s_pendingSecondFinger = position;
            s_secondFingerFed = true;
        }

        internal static void FeedKey(KeyCode key, bool down)
        {
            s_pendingKeys.Add(new KeyValuePair<KeyCode, bool>(key, down));
        }

        internal static void FeedButton(string button, bool down)
        {
            s_pendingButtons.Add(new KeyValuePair<string, bool>(button, down));
        }

        internal static void FeedPointerDown(Vector2 position)
        {
            s_pendingPointer.Add(new KeyValuePair<PointerStep, Vector2>(PointerStep.Down, position));
        }

        internal static void FeedPointerMove(Vector2 position)
        {
            s_pendingPointer.Add(new KeyValuePair<PointerStep, Vector2>(PointerStep.Move, position));
        }

        internal static void FeedPointerUp()
        {
            s_pendingPointer.Add(new KeyValuePair<PointerStep, Vector2>(PointerStep.Up, Vector2.zero));
        }

        /// Takes the fed input into this frame. A press and its release fed before the same frame are
        /// seen in two frames, so the press is held for one frame.
        internal static void BeginFrame()
        {
            TakeChanges(s_pendingKeys, s_keys, s_keysDown, s_keysUp);
            TakeChanges(s_pendingButtons, s_buttons, s_buttonsDown, null);

            s_text = s_pendingText;
            s_pendingText = "";

            s_touching = s_pointerHeld;
            s_touch.m_phase = TouchPhase.Stationary;
            s_touch.m_deltaPosition = Vector2.zero;
            while (s_pendingPointer.Count > 0)
            {
                KeyValuePair<PointerStep, Vector2> step = s_pendingPointer[0];
                if (step.Key == PointerStep.Move)
                {
                    Vector2 delta = new Vector2(step.Value.x - s_pointer.x, step.Value.y - s_pointer.y);
                    s_pointer = step.Value;
                    s_pendingPointer.RemoveAt(0);
                    if (s_pointerHeld)
                    {
                        s_touch.m_phase = TouchPhase.Moved;
                        s_touch.m_deltaPosition = delta;
                        s_events.Add(new Event(EventType.MouseDrag, new Vector2(delta.x, -delta.y)));
                        break;
                    }
                    continue;
                }
                s_pendingPointer.RemoveAt(0);
                if (step.Key == PointerStep.Down && !s_pointerHeld)
                {
                    s_pointer = step.Value;
                    s_pointerHeld = s_touching = s_pointerDownEdge = true;
                    s_touch.m_phase = TouchPhase.Began;
                    s_events.Add(new Event(EventType.MouseDown, Vector2.zero));
                    break;
                }
                if (step.Key == PointerStep.Up && s_pointerHeld)
                {
                    s_pointerHeld = false;
                    s_pointerUpEdge = s_touching = true;
                    s_touch.m_phase = TouchPhase.Ended;
                    s_events.Add(new Event(EventType.MouseUp, Vector2.zero));
                    break;
                }
            }
            s_touch.m_position = s_pointer;

            s_secondTouch.m_phase = TouchPhase.Stationary;
            s_secondTouch.m_deltaPosition = Vector2.zero;
            if (s_secondFingerFed)
            {
                if (s_pendingSecondFinger.HasValue)
                {
                    s_secondTouch.m_phase = s_secondFinger.HasValue ? TouchPhase.Moved : TouchPhase.Began;
                    s_secondTouch.m_deltaPosition = s_secondFinger.HasValue ? s_pendingSecondFinger.Value - s_secondFinger.Value : Vector2.zero;
                    s_secondTouch.m_position = s_pendingSecondFinger.Value;
                }
                s_secondFinger = s_pendingSecondFinger;
                s_secondFingerFed = false;
            }
        }

        static void TakeChanges<T>(List<KeyValuePair<T, bool>> pending, HashSet<T> held, HashSet<T> down, HashSet<T> up)
        {
            List<T> pressed = new List<T>();
            int used = 0;
            foreach (KeyValuePair<T, bool> change in pending)
            {
                if (!change.Value && pressed.Contains(change.Key))
                {
                    break;
                }
                used++;
                if (change.Value)
                {
                    if (held.Add(change.Key))
                    {
                        down.Add(change.Key);
                    }
                    pressed.Add(change.Key);
                }
                else if (held.Remove(change.Key) && up != null)
                {
                    up.Add(change.Key);
                }
            }
            pending.RemoveRange(0, used);
        }

        /// OnGUI events of this frame: the pointer's, then a repaint.
        internal static List<Event> GuiEvents()
        {
            List<Event> events = new List<Event>(s_events);
            events.Add(new Event(EventType.Repaint, Vector2.zero));
            return events;
        }

        internal static void EndFrame()
        {
            s_keysDown.Clear();
            s_keysUp.Clear();
            s_buttonsDown.Clear();
            s_text = "";
            s_pointerDownEdge = s_pointerUpEdge = false;
            s_events.Clear();
        }

        public static Vector3 mousePosition { get { return new Vector3(s_pointer.x, s_pointer.y, 0f); } }
        /// <summary>
        /// The one pointer is mouse button 0 and touch 0 at once, so a held mouse gives a touch. In
        /// Unity a mouse gives no touches.
        /// </summary>
        public static int touchCount { get { return s_touching ? (s_secondFinger.HasValue ? 2 : 1) : 0; } }
        public static Touch[] touches
        {
            get { return s_touching ? (s_secondFinger.HasValue ? new Touch[] { s_touch, s_secondTouch } : new Touch[] { s_touch }) : new Touch[0]; }
        }
        public static string inputString { get { return s_text; } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchCount)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return index == 0 ? s_touch : s_secondTouch;
        }

        public static float GetAxis(string axisName)
        {
            float value;
            // An axis the host never set reads 0, unlike Unity, which throws an ArgumentException
            // for an axis name not set up in the input settings.
            return s_axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        /// <summary>
        /// Names are not checked: an unknown button reads false, where Unity throws an
        /// ArgumentException for a button not set up in the input settings.
        /// </summary>
        public static bool GetButton(string buttonName) { return s_buttons.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return s_buttonsDown.Contains(buttonName); }
        public static bool GetKey(KeyCode key) { return s_keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_keysUp.Contains(key); }
        /// <summary>
        /// Only button 0 exists here: buttons 1 and 2 always read false, unlike Unity, which
        /// reports the right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_pointerHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_pointerDownEdge; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_pointerUpEdge; }
        public static string[] GetJoystickNames() { return (string[])s_joysticks.Clone(); }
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
        public static int width { get { return Engine.s_screenWidth; } }
        public static int height { get { return Engine.s_screenHeight; } }
    }
    public sealed class Application
    {
        internal static LogCallback s_logCallback;

        public static RuntimePlatform platform { get { return Engine.Platform; } }
        public static string loadedLevelName { get { return Engine.LoadedScene ?? ""; } } // Unity 4-only
        public static NetworkReachability internetReachability { get { return Engine.Reachability; } }
        public static void LoadLevel(string name) { Engine.RequestLoad(name); } // Unity 4-only
        public static bool CanStreamedLevelBeLoaded(string levelName) { return Engine.SceneIndex(levelName) >= 0; }
        /// <summary>
        /// Any known scene reads as fully streamed (1) at once and an unknown one as 0. No
        /// streaming takes place.
        /// </summary>
        public static float GetStreamProgressForLevel(string levelName) { return Engine.SceneIndex(levelName) >= 0 ? 1f : 0f; } // web-player streaming, legacy
        /// <summary>
        /// Only logs the URL. Unity opens it in the browser or the app registered for it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void Quit() { Engine.Quit(); }
        public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; } // Unity 4-only: one handler, replaced by the next
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
    }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum RuntimePlatform // values are serialized and ToString() is matched against JSON keys: Unity's names and values
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public sealed class PlayerPrefs
    {
        static Dictionary<string, object> s_values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return s_values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object value;
            return s_values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return s_values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static void SetInt(string key, int value) { s_values[key] = value; }
        public static void SetFloat(string key, float value) { s_values[key] = value; }
        public static void SetString(string key, string value) { s_values[key] = value; }

        /// Writes Engine.PrefsFile (one "kind key value" line a pref, key and value escaped) when it is set.
        public static void Save()
        {
            // With no prefs file set nothing is kept, unlike Unity, which writes the prefs to the
            // platform's store.
            if (Engine.PrefsFile == null)
            {
                return;
            }
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in s_values)
            {
                string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string text = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                lines.Add(kind + "\t" + Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(text));
            }
            File.WriteAllLines(Engine.PrefsFile, lines);
        }

        internal static void Clear()
        {
            s_values.Clear();
        }

        internal static void Load(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Uri.UnescapeDataString(parts[1]), text = Uri.UnescapeDataString(parts[2]);
                if (parts[0] == "i")
                {
                    s_values[key] = int.Parse(text, CultureInfo.InvariantCulture);
                }
                else if (parts[0] == "f")
                {
                    s_values[key] = float.Parse(text, CultureInfo.InvariantCulture);
                }
                else
                {
                    s_values[key] = text;
                }
            }
        }
    }
    public sealed class Resources
    {
        /// The asset given by Engine.AddResource for the path; null when there is none.
        public static Object Load(string path)
        {
            Object asset;
            Engine.s_resources.TryGetValue(path, out asset);
            return asset;
        }

        /// <summary>
        /// Unloads nothing and hands back an operation already finished, whose progress is fixed at
        /// 1. Unity frees the assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
    public class AsyncOperation : YieldInstruction
    {
        public float progress { get { return 1f; } }
    }
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal bool m_done;
        internal object m_wait;
        internal int m_waitFrame;
        internal double m_resumeAt;
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }
    public sealed class Event
    {
        EventType m_type;
        Vector2 m_delta;

        internal Event(EventType type, Vector2 delta)
        {
            m_type = type;
            m_delta = delta;
        }

        public static Event current { get; set; }
        public EventType type { get { return m_type; } set { m_type = value; } }
        /// Pointer movement in GUI coordinates (y down).
        public Vector2 delta { get { return m_delta; } set { m_delta = value; } }
    }
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, Repaint = 7 }
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum Space { World = 0, Self = 1 }

    // ------------------------------------------------------------------ attributes
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] m_types;
        public RequireComponent(Type requiredComponent) { m_types = new Type[] { requiredComponent }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_types = new Type[] { requiredComponent, requiredComponent2 }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_types = new Type[] { requiredComponent, requiredComponent2, requiredComponent3 }; }
    }
    public sealed class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine
{
    /// No social platform here (sign-in is not rebuilt): Authenticate answers false, no score is reported
    /// and LoadScores finds none.
    public static class Social
    {
        sealed class LocalUser : UnityEngine.SocialPlatforms.ILocalUser
        {
            public void Authenticate(Action<bool> callback)
            {
                if (callback != null)
                {
                    callback(false);
                }
            }
        }

        static readonly UnityEngine.SocialPlatforms.ILocalUser s_localUser = new LocalUser();

        public static UnityEngine.SocialPlatforms.ILocalUser localUser { get { return s_localUser; } }
        /// <summary>
        /// Shows nothing, unlike Unity, which opens the active social platform's leaderboard view.
        /// </summary>
        public static void ShowLeaderboardUI() { }

        public static void LoadScores(string leaderboardID, Action<UnityEngine.SocialPlatforms.IScore[]> callback)
        {
            if (callback != null)
            {
                callback(new UnityEngine.SocialPlatforms.IScore[0]);
            }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }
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
