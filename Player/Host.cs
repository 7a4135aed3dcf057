// The player's host: loads the first scene, runs frames and turns typed commands into the engine's input.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Drives the engine from text: Start registers and loads a scene, Run or RunLive feed lines to
/// Execute, and each command becomes engine input followed by one or more frames, with results
/// written to the output writer.
/// </summary>
public class Host
{
    /// <summary>
    /// 30 frames per simulated second; RunLive also waits this long, about 33 ms, for a line before
    /// running an idle frame.
    /// </summary>
    public const float FrameTime = 1f / 30f;
    /// Seconds run when the input ends before any command was read.
    public const float IdleTime = 10f;
    /// The pad name GamePad.CheckController recognises as an Xbox 360 controller.
    public const string PadName = "Controller (XBOX360 GAMEPAD)";

    /// <summary>
    /// Pad button names, matched without regard to case, map to the names passed to
    /// Engine.SetButton, e.g. pad a presses joy0.
    /// </summary>
    private static readonly Dictionary<string, string> ms_padButtons = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        { "A", "joy0" }, { "B", "joy1" }, { "X", "joy2" }, { "Y", "joy3" },
        { "LeftShoulder", "joy4" }, { "RightShoulder", "joy5" }, { "Back", "joy6" }, { "Start", "joy7" },
        { "LeftAnalog", "joy8" }, { "RightAnalog", "joy9" },
    };

    /// D-pad and triggers are axes for GamePad: the axis and the value that counts as pressed.
    private static readonly Dictionary<string, KeyValuePair<string, float>> ms_padAxisButtons = new Dictionary<string, KeyValuePair<string, float>>(StringComparer.OrdinalIgnoreCase)
    {
        { "DPadUp", new KeyValuePair<string, float>("axis7", -1f) },
        { "DPadDown", new KeyValuePair<string, float>("axis7", 1f) },
        { "DPadLeft", new KeyValuePair<string, float>("axis6", 1f) },
        { "DPadRight", new KeyValuePair<string, float>("axis6", -1f) },
        { "RightTrigger", new KeyValuePair<string, float>("axis3", 1f) },
        { "LeftTrigger", new KeyValuePair<string, float>("axis3", -1f) },
    };

    private readonly TextWriter m_output;
    /// <summary>
    /// Set by the first pad command and never cleared, so the joystick is registered once per Host.
    /// </summary>
    private bool m_padConnected;

    public Host(TextWriter output)
    {
        m_output = output;
    }

    /// Registers the scenes and loads the first one; false when no scene has that name.
    public bool Start(string scene)
    {
        Engine.SetScreen(1280, 720);
        // Scenes must be registered before the name check, which reads Engine.SceneNames.
        Scenes.RegisterAll();
        if (!new List<string>(Engine.SceneNames).Contains(scene))
        {
            m_output.WriteLine("No scene " + scene + "; scenes: " + String.Join(", ", Engine.SceneNames));
            return false;
        }
        // Subscribing before LoadScene lets the first scene's load be reported too.
        Engine.SceneLoaded += SceneLoadedEvent;
        Engine.LoadScene(scene);
        return true;
    }

    public void Stop()
    {
        Engine.SceneLoaded -= SceneLoadedEvent;
    }

    /// Runs the commands read from the input until it ends or the game quits; when it held no command, runs IdleTime seconds.
    public void Run(TextReader input)
    {
        bool commandRead = false;
        string line;
        // QuitRequested is checked before each read, so lines after the game quits are not
        // consumed.
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            if (IsCommand(line))
            {
                commandRead = true;
                // A quit command returns here without running ReportQuit.
                if (!Execute(line))
                {
                    return;
                }
            }
        }
        // An input holding only blank or # lines still runs the game for IdleTime seconds, 300
        // frames.
        if (!commandRead)
        {
            RunFrames(IdleTime);
        }
        ReportQuit();
    }

    /// Typing at a terminal: frames run in real time while no command is waiting.
    public void RunLive(TextReader input)
    {
        BlockingCollection<string> lines = new BlockingCollection<string>();
        // Lines are read on a separate thread so that frames keep running while ReadLine blocks;
        // CompleteAdding marks the end of input.
        Thread reader = new Thread(() =>
        {
            string read;
            while ((read = input.ReadLine()) != null)
            {
                lines.Add(read);
            }
            lines.CompleteAdding();
        });
        // A background thread does not keep the process alive once the main loop returns.
        reader.IsBackground = true;
        reader.Start();

        string line;
        // IsCompleted turns true only once input has ended and every queued line has been taken.
        while (!Engine.QuitRequested && !lines.IsCompleted)
        {
            // Waits at most 33 ms; a line that arrives is run at once, and that pass runs no idle
            // frame.
            if (lines.TryTake(out line, (int)(FrameTime * 1000)))
            {
                if (IsCommand(line) && !Execute(line))
                {
                    return;
                }
            }
            else
            {
                Engine.Frame(FrameTime);
            }
        }
        ReportQuit();
    }

    /// One command; false when it ends the program.
    public bool Execute(string line)
    {
        // The line must hold at least one word, as IsCommand ensures for both run loops; splitting
        // on null splits on any whitespace.
        string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        string command = words[0].ToLowerInvariant();
        // Everything after the first word with inner spaces kept, e.g. type hello world gives
        // hello world and click UI Root gives UI Root.
        string argument = line.Trim().Substring(words[0].Length).Trim();
        float x, y;
        switch (command)
        {
            case "wait":
                // wait takes exactly one number of seconds, parsed with the invariant culture, so
                // 0.5 means half a second on every system.
                if (words.Length == 2 && TryNumber(words[1], out x))
                {
                    RunFrames(x);
                    return true;
                }
                break;
            case "click":
                if (argument.Length > 0)
                {
                    Click(argument);
                    return true;
                }
                break;
            case "key":
            // key presses and releases with a frame after each, hold only presses and release only
            // releases, so hold Space followed later by release Space keeps the key down in
            // between.
            case "hold":
            case "release":
                KeyCode key;
                if (words.Length == 2 && TryKey(words[1], out key))
                {
                    if (command != "release")
                    {
                        Engine.SetKey(key, true);
                        InputFrame();
                    }
                    if (command != "hold")
                    {
                        Engine.SetKey(key, false);
                        InputFrame();
                    }
                    return true;
                }
                break;
            case "touch":
            case "drag":
                // touch puts the pointer down at x, y and drag moves it; both need exactly two
                // numbers, and lift raises the pointer.
                if (words.Length == 3 && TryNumber(words[1], out x) && TryNumber(words[2], out y))
                {
                    if (command == "touch")
                    {
                        Engine.PointerDown(new Vector2(x, y));
                    }
                    else
                    {
                        Engine.PointerMove(new Vector2(x, y));
                    }
                    InputFrame();
                    return true;
                }
                break;
            case "lift":
                Engine.PointerUp();
                InputFrame();
                return true;
            case "pad":
                if (Pad(words))
                {
                    return true;
                }
                break;
            case "type":
                Engine.Type(argument);
                InputFrame();
                return true;
            case "show":
                if (argument.Length == 0)
                {
                    // With no argument, every root is listed with its active descendants.
                    foreach (GameObject root in Engine.Roots)
                    {
                        ShowTree(root, 0);
                    }
                }
                else
                {
                    ShowObject(argument);
                }
                return true;
            case "quit":
                return false;
            default:
                m_output.WriteLine("Unknown command: " + command + " (wait, click, key, hold, release, touch, drag, lift, pad, type, show, quit)");
                return true;
        }
        // Reached when a known command has bad arguments; the program keeps going.
        m_output.WriteLine("Cannot read: " + line.Trim());
        return true;
    }

    private void SceneLoadedEvent(string scene)
    {
        m_output.WriteLine("Scene: " + scene);
    }

    private void ReportQuit()
    {
        if (Engine.QuitRequested)
        {
            m_output.WriteLine("Quit");
        }
    }

    private static bool IsCommand(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with # are skipped as comments.
        return line.Length > 0 && !line.StartsWith("#");
    }

    private static void RunFrames(float seconds)
    {
        // Seconds round up to whole frames: wait 0.5 gives 15, wait 0.01 gives 1 and wait 0 gives
        // none; the small subtraction stops a float quotient just over a whole number, such as
        // 15.00001, from adding a frame.
        int frames = (int)Math.Ceiling(seconds / FrameTime - 0.001f);
        for (int i = 0; i < frames && !Engine.QuitRequested; ++i)
        {
            Engine.Frame(FrameTime);
        }
    }

    /// A frame that carries an input change lasts one fixed step, so that scripts reading input edges in
    /// FixedUpdate (GamePad) see each edge once, as Update does.
    private static void InputFrame()
    {
        Engine.Frame(Engine.FixedStep);
    }

    /// A tap as NGUI's camera reports it: OnPress(true), a frame, OnPress(false) and OnClick, a frame.
    private void Click(string name)
    {
        // GameObject.Find only returns active objects, so hidden buttons are reported as missing.
        GameObject target = GameObject.Find(name);
        if (!target)
        {
            m_output.WriteLine("No active object: " + name);
            return;
        }
        Collider collider = target.GetComponent<Collider>();
        // An object without a collider is still sent the messages; only a disabled collider blocks
        // the click.
        if (collider && !collider.enabled)
        {
            m_output.WriteLine("Not clickable (collider off): " + name);
            return;
        }
        target.transform.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        Engine.Frame(FrameTime);
        // The frame in between may have destroyed the target, e.g. through a scene change, so it
        // is checked again before the release.
        if (target)
        {
            target.transform.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            target.transform.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
        Engine.Frame(FrameTime);
    }

    /// `pad` connects the pad; `pad BUTTON` presses a button for a frame; `pad AXIS VALUE` sets an axis.
    private bool Pad(string[] words)
    {
        if (!m_padConnected)
        {
            // The pad is connected before the words are handled, so even an unreadable pad command
            // leaves it connected.
            Engine.SetJoysticks(PadName);
            m_padConnected = true;
        }
        string button;
        KeyValuePair<string, float> axisButton;
        float value;
        if (words.Length == 1)
        {
            Engine.Frame(FrameTime);
        }
        else if (words.Length == 2 && ms_padButtons.TryGetValue(words[1], out button))
        {
            Engine.SetButton(button, true);
            InputFrame();
            Engine.SetButton(button, false);
            InputFrame();
        }
        else if (words.Length == 2 && ms_padAxisButtons.TryGetValue(words[1], out axisButton))
        {
            // A d-pad or trigger is pressed by setting its axis and released by zeroing it, e.g.
            // pad DPadUp sets axis7 to -1 for one input frame.
            Engine.SetAxis(axisButton.Key, axisButton.Value);
            InputFrame();
            Engine.SetAxis(axisButton.Key, 0f);
            InputFrame();
        }
        else if (words.Length == 3 && TryNumber(words[2], out value))
        {
            // pad AXIS VALUE leaves the axis at that value until another command changes it, e.g.
            // pad axis1 0.5.
            Engine.SetAxis(words[1], value);
            InputFrame();
        }
        else
        {
            // Returning false makes Execute print Cannot read.
            return false;
        }
        return true;
    }

    private void ShowTree(GameObject go, int depth)
    {
        StringBuilder line = new StringBuilder();
        // Each level indents two spaces; the position is the world position to two decimals.
        line.Append(' ', depth * 2).Append(go.name).Append(' ').Append(Format(go.transform.position));
        UILabel label = go.GetComponent<UILabel>();
        if (label && label.enabled)
        {
            line.Append(" \"").Append(label.text).Append('"');
        }
        Collider collider = go.GetComponent<Collider>();
        if (collider && !collider.enabled)
        {
            line.Append(" (disabled)");
        }
        m_output.WriteLine(line.ToString());
        Transform transform = go.transform;
        for (int i = 0; i < transform.childCount; ++i)
        {
            GameObject child = transform.GetChild(i).gameObject;
            // Inactive children and their subtrees are left out; the object passed in is printed
            // whatever its state.
            if (child.activeSelf)
            {
                ShowTree(child, depth + 1);
            }
        }
    }

    /// One object's components with their public fields and properties.
    private void ShowObject(string name)
    {
        GameObject go = GameObject.Find(name);
        if (!go)
        {
            m_output.WriteLine("No active object: " + name);
            return;
        }
        m_output.WriteLine(go.name + " layer " + go.layer + " tag " + go.tag);
        // GetComponentsInChildren with true also walks inactive children, so the check below keeps
        // only the object's own components.
        foreach (Component component in go.transform.GetComponentsInChildren<Component>(true))
        {
            if (component.gameObject != go)
            {
                continue;
            }
            m_output.WriteLine("  " + component.GetType().Name);
            // Walks from the concrete type up to, but not including, Component or Object;
            // DeclaredOnly lists each member once, under the class that declares it, most derived
            // first.
            for (Type type = component.GetType(); type != typeof(Component) && type != typeof(UnityEngine.Object); type = type.BaseType)
            {
                BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
                foreach (FieldInfo field in type.GetFields(flags))
                {
                    m_output.WriteLine("    " + field.Name + " = " + Format(field.GetValue(component), 0));
                }
                foreach (PropertyInfo property in type.GetProperties(flags))
                {
                    // Indexers are skipped because they need arguments.
                    if (property.CanRead && property.GetIndexParameters().Length == 0)
                    {
                        m_output.WriteLine("    " + property.Name + " = " + Read(property, component));
                    }
                }
            }
        }
    }

    private static string Read(PropertyInfo property, object owner)
    {
        try
        {
            return Format(property.GetValue(owner, null), 0);
        }
        catch (TargetInvocationException e)
        {
            // A getter that throws shows the exception's type name in brackets instead of ending
            // the listing.
            return "(" + e.InnerException.GetType().Name + ")";
        }
    }

    private static string Format(object value, int depth)
    {
        if (value == null)
        {
            return "null";
        }
        // Checked before IEnumerable: a Transform enumerates its children and would otherwise
        // print as a list; a destroyed object compares as false and prints null.
        if (value is UnityEngine.Object)
        {
            UnityEngine.Object unityObject = (UnityEngine.Object)value;
            return unityObject ? unityObject.name + " (" + value.GetType().Name + ")" : "null";
        }
        // Also checked before IEnumerable, or a string would print as a list of characters.
        if (value is string)
        {
            return "\"" + value + "\"";
        }
        if (value is float)
        {
            // Up to three decimals, e.g. 0.33333 prints 0.333 and 2 prints 2.
            return ((float)value).ToString("0.###", CultureInfo.InvariantCulture);
        }
        if (value is Vector3)
        {
            return Format((Vector3)value);
        }
        if (value is Delegate)
        {
            return ((Delegate)value).Method.Name;
        }
        if (value is IEnumerable)
        {
            List<string> items = new List<string>();
            foreach (object item in (IEnumerable)value)
            {
                items.Add(Format(item, depth + 1));
            }
            return "[" + String.Join(", ", items.ToArray()) + "]";
        }
        Type type = value.GetType();
        // Serializable classes print their public fields in braces, nested at most two levels
        // deep, with list items counting as a level; deeper values fall back to Convert.ToString.
        if (depth < 2 && type.IsClass && type.IsSerializable)
        {
            List<string> fields = new List<string>();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                fields.Add(field.Name + "=" + Format(field.GetValue(value), depth + 1));
            }
            return "{" + String.Join(", ", fields.ToArray()) + "}";
        }
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    private static string Format(Vector3 position)
    {
        return String.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", position.x, position.y, position.z);
    }

    private static bool TryNumber(string text, out float value)
    {
        // Invariant culture, so a dot is always the decimal separator.
        return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    private static bool TryKey(string text, out KeyCode key)
    {
        // Names match regardless of case, e.g. space gives Space; IsDefined rejects numeric text
        // like 9999 that TryParse would turn into an unnamed value.
        return Enum.TryParse<KeyCode>(text, true, out key) && Enum.IsDefined(typeof(KeyCode), key);
    }
}
