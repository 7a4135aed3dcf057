// Test helper: resets the engine, starts the Player's host on a scene and feeds it typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public sealed class PlayerHarness : IDisposable
{
    public readonly StringWriter Output = new StringWriter();
    /// Errors and exceptions logged while the harness runs.
    public readonly List<string> Errors = new List<string>();
    /// Every message logged while the harness runs.
    public readonly List<string> Logs = new List<string>();
    public readonly Host Host;

    public PlayerHarness(string scene, bool debugBuild = false)
    {
        Engine.Reset();
        Engine.DebugBuild = debugBuild;
        Application.RegisterLogCallback(LogEvent);
        Host = new Host(Output);
        Assert.True(Host.Start(scene), Output.ToString());
    }

    /// Runs the commands (one a line) and returns everything the host printed so far.
    public string Do(string commands)
    {
        Host.Run(new StringReader(commands));
        return Output.ToString();
    }

    /// The game ends: every object is destroyed, so OnDestroy releases the static events it subscribed to.
    public void Dispose()
    {
        foreach (GameObject root in Engine.Roots)
        {
            UnityEngine.Object.Destroy(root);
        }
        Engine.Frame(Host.FrameTime);
        Host.Stop();
    }

    private void LogEvent(string condition, string stackTrace, LogType type)
    {
        Logs.Add(condition);
        if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
        {
            Errors.Add(condition + Environment.NewLine + stackTrace);
        }
    }
}
