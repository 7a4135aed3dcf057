// Engine stand-in: the host's side of the player loop. Unity has no public name for these
// (register a scene, run a frame, feed input), so they live here and the Unity names stay as Unity has them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// Fixed time step of FixedUpdate and the physics step (Unity's default 0.02 s).
        public static float FixedStep = 0.02f;

        static readonly string[] s_builtinLayers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water" };

        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
        static List<Coroutine> s_coroutines = new List<Coroutine>();
        static List<Object> s_destroyQueue = new List<Object>();
        static List<KeyValuePair<Object, double>> s_timedDestroys = new List<KeyValuePair<Object, double>>();
        static List<GameObject> s_deferred = new List<GameObject>();
        static int s_building;
        static List<KeyValuePair<string, Action>> s_scenes = new List<KeyValuePair<string, Action>>();
        static string s_pendingLoad;
        static string s_loadedScene;
        static bool s_quit;
        internal static Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
        internal static int s_screenWidth = 1024, s_screenHeight = 768;

        internal static int s_frame;
        internal static double s_time, s_fixedTime, s_levelLoadTime;
        internal static float s_deltaTime;
        internal static bool s_inFixedStep;

        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_messages = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        /// Drops every object (scene and persistent), registered scene, resource, input state, log callback,
        /// layer name and in-memory pref; time back to 0. Tests call it first.
        public static void Reset()
        {
            // The old world ends as a player's does: OnDisable/OnDestroy release what the scripts subscribed to.
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_destroyed && (object)go.transform.m_parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in s_objects)
            {
                go.m_destroyed = true;
                foreach (Component component in go.m_components)
                {
                    component.m_destroyed = true;
                }
            }
            s_objects = new List<GameObject>();
            s_behaviours = new List<MonoBehaviour>();
            s_startQueue = new List<MonoBehaviour>();
            s_coroutines = new List<Coroutine>();
            s_destroyQueue = new List<Object>();
            s_timedDestroys = new List<KeyValuePair<Object, double>>();
            s_deferred = new List<GameObject>();
            s_building = 0;
            s_scenes = new List<KeyValuePair<string, Action>>();
            s_pendingLoad = null;
            s_loadedScene = null;
            s_quit = false;
            s_resources = new Dictionary<string, Object>();
            LayerMask.Names = (string[])s_builtinLayers.Clone();
            s_screenWidth = 1024;
            s_screenHeight = 768;
            s_frame = 0;
            s_time = s_fixedTime = s_levelLoadTime = 0;
            s_deltaTime = 0f;
            s_inFixedStep = false;
            FixedStep = 0.02f;
            DebugBuild = false;
            Platform = DesktopPlatform();
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Input.Clear();
            Application.s_logCallback = null;
            Event.current = null;
            PlayerPrefs.Clear();
            if (PrefsFile != null)
            {
                PlayerPrefs.Load(PrefsFile);
            }
            Physics.Clear();
        }

        static RuntimePlatform DesktopPlatform()
        {
            if (OperatingSystem.IsWindows())
            {
                return RuntimePlatform.WindowsPlayer;
            }
            return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        }

        /// A scene is a builder that creates its objects; Awake/OnEnable are sent once it returns.
        public static void RegisterScene(string name, Action build)
        {
            int index = SceneIndex(name);
            if (index >= 0)
            {
                s_scenes[index] = new KeyValuePair<string, Action>(name, build);
            }
            else
            {
                s_scenes.Add(new KeyValuePair<string, Action>(name, build));
            }
        }

        public static IEnumerable<string> SceneNames
        {
            get
            {
                List<string> names = new List<string>();
                foreach (KeyValuePair<string, Action> scene in s_scenes)
                {
                    names.Add(scene.Key);
                }
                return names;
            }
        }

        internal static int SceneIndex(string name)
        {
            for (int i = 0; i < s_scenes.Count; ++i)
            {
                if (s_scenes[i].Key == name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// Application.LoadLevel(name) and the end of frame that carries it out, at once.
        public static void LoadScene(string name)
        {
            Application.LoadLevel(name);
            EndOfFrame();
        }

        internal static void RequestLoad(string name)
        {
            if (SceneIndex(name) < 0)
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_pendingLoad = name;
        }

        static void CarryOutLoad(string name)
        {
            int index = SceneIndex(name);
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_destroyed && (object)go.transform.m_parent == null && !go.m_asset && !go.m_keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            s_objects.RemoveAll(go => go.m_destroyed);
            s_loadedScene = name;
            s_levelLoadTime = s_time;
            s_building++;
            try
            {
                s_scenes[index].Value();
            }
            finally
            {
                s_building--;
            }
            List<GameObject> built = s_deferred;
            s_deferred = new List<GameObject>();
            foreach (GameObject go in built)
            {
                WakeObject(go);
            }
            foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
            {
                if (!behaviour.m_destroyed && behaviour.m_awoken && behaviour.m_gameObject.Running)
                {
                    Call(behaviour, "OnLevelWasLoaded", index, true);
                }
            }
            if (SceneLoaded != null)
            {
                SceneLoaded(name);
            }
            ProcessDestroys();
        }

        /// Marks a GameObject (and its children) as an asset (a prefab): out of the scene, no messages,
        /// not found by Find/FindObjectsOfType, never destroyed by a scene load; Instantiate copies it into the scene.
        public static GameObject Asset(GameObject go)
        {
            go.m_asset = true;
            foreach (GameObject member in go.Subtree())
            {
                foreach (Component component in member.m_components)
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if ((object)behaviour != null)
                    {
                        behaviour.m_onEnableSent = false;
                    }
                }
                StopCoroutines(member);
            }
            return go;
        }

        /// Registers an asset for Resources.Load(path).
        public static void AddResource(string path, Object asset)
        {
            s_resources[path] = asset;
        }

        /// One frame of deltaTime seconds: fixed steps, Update, coroutines, LateUpdate, OnGUI, end of frame.
        public static void Frame(float deltaTime)
        {
            s_frame++;
            // The host's step is taken as given for deltaTime and time. Unity clamps
            // Time.deltaTime at Time.maximumDeltaTime.
            s_deltaTime = deltaTime;
            s_time += deltaTime;
            Input.BeginFrame();
            RunStarts();
            s_inFixedStep = true;
            try
            {
                // Fixed steps catch up with the clock, with a 1e-6 s tolerance and no limit on
                // their number. A 0.05 s frame from fixed time 0 runs steps at 0.02 and 0.04 and
                // leaves 0.01 s for the next frame, whereas Unity caps how far one frame may
                // advance fixed time.
                while (s_fixedTime + FixedStep <= s_time + 1e-6)
                {
                    s_fixedTime += FixedStep;
                    RunStarts();
                    Broadcast("FixedUpdate");
                    Physics.Simulate(FixedStep);
                }
            }
            finally
            {
                s_inFixedStep = false;
            }
            RunStarts();
            Broadcast("Update");
            RunCoroutines();
            Broadcast("LateUpdate");
            foreach (Event guiEvent in Input.GuiEvents())
            {
                Event.current = guiEvent;
                Broadcast("OnGUI");
            }
            Event.current = null;
            EndOfFrame();
            Input.EndFrame();
        }

        /// Frames of deltaTime until the given seconds have passed.
        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            double end = s_time + seconds;
            while (s_time < end - 1e-6 && !s_quit)
            {
                Frame((float)Math.Min(deltaTime, end - s_time));
            }
        }

        public static bool DebugBuild { get; set; }
        /// File that PlayerPrefs.Save writes and Reset/LoadPrefs reads (null: memory only).
        public static string PrefsFile { get; set; }

        public static void LoadPrefs()
        {
            PlayerPrefs.Clear();
            if (PrefsFile != null)
            {
                PlayerPrefs.Load(PrefsFile);
            }
        }

        public static bool QuitRequested { get { return s_quit; } }
        public static string LoadedScene { get { return s_loadedScene; } }
        /// Called after every scene load with the scene's name.
        public static event Action<string> SceneLoaded;

        internal static void Quit()
        {
            if (s_quit)
            {
                return;
            }
            // Quitting only sets this flag and sends OnApplicationQuit. Frame keeps running if it
            // is called again, and only Run checks the flag, while a Unity player shuts down.
            s_quit = true;
            SendToAll("OnApplicationQuit", null, false);
        }

        /// The application goes to the background (true) or comes back (false): OnApplicationPause.
        public static void Pause(bool paused)
        {
            SendToAll("OnApplicationPause", paused, true);
        }

        static void SendToAll(string message, object argument, bool hasArgument)
        {
            foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
            {
                if (!behaviour.m_destroyed && behaviour.m_awoken && behaviour.m_gameObject.Running)
                {
                    Call(behaviour, message, argument, hasArgument);
                }
            }
        }

        /// Layer names by index, for LayerMask.NameToLayer.
        public static void SetLayers(params string[] names)
        {
            LayerMask.Names = (string[])names.Clone();
        }

        public static void SetScreen(int width, int height)
        {
            s_screenWidth = width;
            s_screenHeight = height;
        }

        public static RuntimePlatform Platform { get; set; } = DesktopPlatform();
        public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        // ---------------------------------------------------------------- input fed by the host
        public static void SetKey(KeyCode key, bool down)
        {
            Input.FeedKey(key, down);
        }

        /// Pointer as mouse button 0 and one touch: down at a screen position, moved while down, lifted.
        public static void PointerDown(Vector2 position)
        {
            Input.FeedPointerDown(position);
        }

        public static void PointerMove(Vector2 position)
        {
            Input.FeedPointerMove(position);
        }

        public static void PointerUp()
        {
            Input.FeedPointerUp();
        }

        /// A second finger beside the pointer's touch (a pinch): placed or moved at a position, lifted with null.
        public static void SecondFinger(Vector2? position)
        {
            Input.FeedSecondFinger(position);
        }

        public static void SetJoysticks(params string[] names)
        {
            Input.s_joysticks = (string[])names.Clone();
        }

        public static void SetAxis(string axis, float value)
        {
            Input.s_axes[axis] = value;
        }

        public static void SetButton(string button, bool down)
        {
            Input.FeedButton(button, down);
        }

        /// Text that Input.inputString reports in the next frame.
        public static void Type(string text)
        {
            Input.s_pendingText += text;
        }

        /// Engine side: calls the named message (any access level, on the class or its bases) on every
        /// MonoBehaviour of the GameObject, with the argument when the method takes one.
        internal static void Send(GameObject go, string message, object argument)
        {
            if (Object.Alive(go) && go.Running)
            {
                Deliver(go, message, argument, true);
            }
        }

        /// The active root objects of the scene (and the persistent ones), for the host's `show`.
        public static IEnumerable<GameObject> Roots
        {
            get
            {
                List<GameObject> roots = new List<GameObject>();
                foreach (GameObject go in s_objects)
                {
                    if (!go.m_destroyed && (object)go.transform.m_parent == null && go.m_activeSelf && !go.m_asset)
                    {
                        roots.Add(go);
                    }
                }
                return roots;
            }
        }

        // ---------------------------------------------------------------- objects
        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
            if (s_building > 0)
            {
                s_deferred.Add(go);
            }
        }

        internal static List<Object> FindAll(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in s_objects)
            {
                if (!go.Running)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component component in go.m_components)
                {
                    if (type.IsInstanceOfType(component))
                    {
                        found.Add(component);
                    }
                }
            }
            return found;
        }

        internal static GameObject FindByPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            bool rooted = path[0] == '/';
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject go in s_objects)
            {
                if (go.name != parts[parts.Length - 1] || !go.Running)
                {
                    continue;
                }
                Transform current = go.transform;
                bool matches = true;
                for (int i = parts.Length - 2; i >= 0 && matches; --i)
                {
                    current = current.m_parent;
                    matches = (object)current != null && current.name == parts[i];
                }
                if (matches && (!rooted || (object)current.m_parent == null))
                {
                    return go;
                }
            }
            return null;
        }

        /// Runs a change of activity or parenting and sends OnEnable/OnDisable (Awake on first activation)
        /// to the objects whose activity in the hierarchy it changed.
        internal static void ChangeHierarchy(GameObject root, Action change)
        {
            List<GameObject> members = root.Subtree();
            bool[] before = new bool[members.Count];
            for (int i = 0; i < members.Count; ++i)
            {
                before[i] = members[i].Running;
            }
            change();
            for (int i = 0; i < members.Count; ++i)
            {
                if (before[i] && !members[i].Running)
                {
                    Deactivated(members[i]);
                }
            }
            for (int i = 0; i < members.Count; ++i)
            {
                if (!before[i] && members[i].Running)
                {
                    WakeObject(members[i]);
                }
            }
        }

        static void Deactivated(GameObject go)
        {
            foreach (Component component in go.m_components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if ((object)behaviour != null && behaviour.m_onEnableSent)
                {
                    behaviour.m_onEnableSent = false;
                    Call(behaviour, "OnDisable", null, false);
                }
            }
            StopCoroutines(go);
        }

        internal static void WakeTree(GameObject root)
        {
            foreach (GameObject go in root.Subtree())
            {
                WakeObject(go);
            }
        }

        static void WakeObject(GameObject go)
        {
            if (s_building > 0)
            {
                if (!s_deferred.Contains(go))
                {
                    s_deferred.Add(go);
                }
                return;
            }
            foreach (Component component in go.m_components.ToArray())
            {
                if (!go.Running)
                {
                    return;
                }
                MonoBehaviour behaviour = component as MonoBehaviour;
                if ((object)behaviour != null)
                {
                    WakeBehaviour(behaviour);
                }
                else if (component is ParticleSystem)
                {
                    ((ParticleSystem)component).Wake();
                }
                else if (component is AudioSource)
                {
                    ((AudioSource)component).Wake();
                }
            }
        }

        internal static void WakeBehaviour(MonoBehaviour behaviour)
        {
            if (s_building > 0)
            {
                WakeObject(behaviour.m_gameObject);
                return;
            }
            if (behaviour.m_destroyed || !behaviour.m_gameObject.Running)
            {
                return;
            }
            if (!behaviour.m_awoken)
            {
                behaviour.m_awoken = true;
                Call(behaviour, "Awake", null, false);
            }
            EnabledChanged(behaviour);
        }

        internal static void EnabledChanged(MonoBehaviour behaviour)
        {
            if (behaviour.m_destroyed || !behaviour.m_awoken || !behaviour.m_gameObject.Running)
            {
                return;
            }
            if (behaviour.enabled && !behaviour.m_onEnableSent)
            {
                behaviour.m_onEnableSent = true;
                Call(behaviour, "OnEnable", null, false);
                if (!behaviour.m_started && !behaviour.m_startQueued)
                {
                    behaviour.m_startQueued = true;
                    s_startQueue.Add(behaviour);
                }
            }
            else if (!behaviour.enabled && behaviour.m_onEnableSent)
            {
                behaviour.m_onEnableSent = false;
                Call(behaviour, "OnDisable", null, false);
            }
        }

        static void RunStarts()
        {
            List<MonoBehaviour> waiting = new List<MonoBehaviour>();
            while (s_startQueue.Count > 0)
            {
                MonoBehaviour[] queued = s_startQueue.ToArray();
                s_startQueue.Clear();
                foreach (MonoBehaviour behaviour in queued)
                {
                    if (behaviour.m_destroyed || behaviour.m_started)
                    {
                        continue;
                    }
                    if (behaviour.m_onEnableSent)
                    {
                        behaviour.m_started = true;
                        behaviour.m_startQueued = false;
                        Call(behaviour, "Start", null, false);
                    }
                    else
                    {
                        waiting.Add(behaviour);
                    }
                }
            }
            s_startQueue.AddRange(waiting);
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
            {
                if (behaviour.m_started && behaviour.m_onEnableSent && !behaviour.m_destroyed)
                {
                    Call(behaviour, message, null, false);
                }
            }
        }

        // ---------------------------------------------------------------- destroying
        internal static void DestroyLater(Object obj, float delay)
        {
            if ((object)obj == null || obj.m_destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if ((object)go == null && obj is Component)
            {
                go = ((Component)obj).m_gameObject;
            }
            if ((object)go != null && go.IsAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            if (delay > 0f)
            {
                s_timedDestroys.Add(new KeyValuePair<Object, double>(obj, s_time + delay));
            }
            else if (!s_destroyQueue.Contains(obj))
            {
                s_destroyQueue.Add(obj);
            }
        }

        static void ProcessDestroys()
        {
            for (int i = s_timedDestroys.Count - 1; i >= 0; --i)
            {
                if (s_timedDestroys[i].Value <= s_time + 1e-6)
                {
                    s_destroyQueue.Add(s_timedDestroys[i].Key);
                    s_timedDestroys.RemoveAt(i);
                }
            }
            while (s_destroyQueue.Count > 0)
            {
                Object[] queued = s_destroyQueue.ToArray();
                s_destroyQueue.Clear();
                foreach (Object obj in queued)
                {
                    DestroyNow(obj);
                }
            }
            s_objects.RemoveAll(go => go.m_destroyed);
            s_behaviours.RemoveAll(behaviour => behaviour.m_destroyed);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                List<GameObject> members = go.Subtree();
                foreach (GameObject member in members)
                {
                    if (member.Running)
                    {
                        Deactivated(member);
                    }
                }
                foreach (GameObject member in members)
                {
                    foreach (Component component in member.m_components.ToArray())
                    {
                        MonoBehaviour behaviour = component as MonoBehaviour;
                        if ((object)behaviour != null && behaviour.m_awoken && !behaviour.m_destroyed)
                        {
                            Call(behaviour, "OnDestroy", null, false);
                        }
                    }
                }
                Transform parent = go.transform.m_parent;
                if ((object)parent != null)
                {
                    parent.m_children.Remove(go.transform);
                }
                foreach (GameObject member in members)
                {
                    member.m_destroyed = true;
                    foreach (Component component in member.m_components)
                    {
                        component.m_destroyed = true;
                    }
                    StopCoroutines(member);
                }
                return;
            }
            Component single = obj as Component;
            if ((object)single == null)
            {
                obj.m_destroyed = true;
                return;
            }
            if (single is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + single.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            MonoBehaviour alone = single as MonoBehaviour;
            if ((object)alone != null)
            {
                if (alone.m_onEnableSent)
                {
                    alone.m_onEnableSent = false;
                    Call(alone, "OnDisable", null, false);
                }
                if (alone.m_awoken)
                {
                    Call(alone, "OnDestroy", null, false);
                }
            }
            single.m_gameObject.m_components.Remove(single);
            single.m_destroyed = true;
            foreach (Coroutine coroutine in s_coroutines)
            {
                if ((object)coroutine.m_owner == (object)single)
                {
                    coroutine.m_done = true;
                }
            }
        }

        static void EndOfFrame()
        {
            ProcessDestroys();
            if (s_pendingLoad != null)
            {
                string name = s_pendingLoad;
                s_pendingLoad = null;
                CarryOutLoad(name);
            }
        }

        // ---------------------------------------------------------------- messages
        /// The message method on the class or its bases (any access level), the one taking an argument when
        /// withArgument is true and there is one, else the one without.
        internal static MethodInfo FindMessage(Type type, string message, bool withArgument)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_messages.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                s_messages[type] = byName;
            }
            MethodInfo[] found;
            if (!byName.TryGetValue(message, out found))
            {
                found = new MethodInfo[2];
                for (Type declaring = type; declaring != null && declaring != typeof(MonoBehaviour); declaring = declaring.BaseType)
                {
                    foreach (MethodInfo method in declaring.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        int count = method.GetParameters().Length;
                        if (method.Name == message && count < 2 && found[count] == null && !method.IsGenericMethodDefinition)
                        {
                            found[count] = method;
                        }
                    }
                }
                byName[message] = found;
            }
            if (withArgument)
            {
                return found[1] ?? found[0];
            }
            return found[0] ?? found[1];
        }

        static bool Call(MonoBehaviour behaviour, string message, object argument, bool hasArgument)
        {
            MethodInfo method = FindMessage(behaviour.GetType(), message, hasArgument);
            if (method == null)
            {
                return false;
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] arguments = null;
            if (parameters.Length == 1)
            {
                Type parameterType = parameters[0].ParameterType;
                arguments = new object[] { argument ?? (parameterType.IsValueType ? Activator.CreateInstance(parameterType) : null) };
            }
            try
            {
                // Any message method that returns an IEnumerator is started as a coroutine here,
                // Update, LateUpdate and FixedUpdate included. Unity runs Start and event messages
                // this way but does not accept Update, LateUpdate or FixedUpdate as coroutines.
                IEnumerator routine = method.Invoke(behaviour, arguments) as IEnumerator;
                if (routine != null)
                {
                    StartCoroutine(behaviour, routine);
                }
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException ?? exception);
            }
            catch (ArgumentException exception)
            {
                Debug.LogError("Failed to call function " + message + " of class " + behaviour.GetType().Name + ": " + exception.Message);
            }
            return true;
        }

        internal static bool Deliver(GameObject go, string message, object argument, bool hasArgument)
        {
            bool received = false;
            foreach (Component component in go.m_components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if ((object)behaviour != null && !behaviour.m_destroyed && Call(behaviour, message, argument, hasArgument))
                {
                    received = true;
                }
            }
            return received;
        }

        // ---------------------------------------------------------------- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine();
            coroutine.m_owner = owner;
            coroutine.m_routine = routine;
            if (routine == null)
            {
                coroutine.m_done = true;
                return coroutine;
            }
            if (owner.m_destroyed || !owner.m_gameObject.Running)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                coroutine.m_done = true;
                return coroutine;
            }
            Step(coroutine);
            if (!coroutine.m_done)
            {
                s_coroutines.Add(coroutine);
            }
            return coroutine;
        }

        static void Step(Coroutine coroutine)
        {
            try
            {
                if (!coroutine.m_routine.MoveNext())
                {
                    Finish(coroutine);
                    return;
                }
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                Finish(coroutine);
                return;
            }
            object wait = coroutine.m_routine.Current;
            coroutine.m_wait = wait;
            coroutine.m_waitFrame = s_frame;
            WaitForSeconds seconds = wait as WaitForSeconds;
            if (seconds != null)
            {
                coroutine.m_resumeAt = s_time + seconds.m_seconds;
            }
        }

        static void Finish(Coroutine coroutine)
        {
            coroutine.m_done = true;
            foreach (Coroutine waiting in s_coroutines.ToArray())
            {
                if (!waiting.m_done && waiting.m_wait == coroutine && CanRun(waiting))
                {
                    Step(waiting);
                }
            }
        }

        static bool CanRun(Coroutine coroutine)
        {
            return !coroutine.m_owner.m_destroyed && coroutine.m_owner.m_gameObject.Running;
        }

        static bool Ready(Coroutine coroutine)
        {
            object wait = coroutine.m_wait;
            if (wait is Coroutine)
            {
                return ((Coroutine)wait).m_done;
            }
            // An AsyncOperation counts as finished at once, ahead of the frame check below. A
            // routine that yields one therefore resumes at the next coroutine pass, which can be
            // later in the same frame, whereas Unity waits until the operation completes.
            if (wait is AsyncOperation)
            {
                return true;
            }
            if (s_frame <= coroutine.m_waitFrame)
            {
                return false;
            }
            // Every other yield value, WaitForEndOfFrame and WaitForFixedUpdate included, resumes
            // in the coroutine pass after Update of a later frame. Unity resumes those at the end
            // of the frame and after the next fixed step respectively.
            return !(wait is WaitForSeconds) || s_time + 1e-6 >= coroutine.m_resumeAt;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine coroutine in s_coroutines.ToArray())
            {
                if (coroutine.m_done)
                {
                    continue;
                }
                if (!CanRun(coroutine))
                {
                    coroutine.m_done = true;
                    continue;
                }
                if (Ready(coroutine))
                {
                    Step(coroutine);
                }
            }
            s_coroutines.RemoveAll(coroutine => coroutine.m_done);
        }

        static void StopCoroutines(GameObject go)
        {
            foreach (Coroutine coroutine in s_coroutines)
            {
                if ((object)coroutine.m_owner.m_gameObject == (object)go)
                {
                    coroutine.m_done = true;
                }
            }
        }
    }
}
