// The start: `dotnet run --project Player [-- SCENE] [--debug] [--prefs FILE]`, then typed commands on standard input.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string scene = FrontEndScenes.Title;
        for (int i = 0; i < args.Length; ++i)
        {
            if (args[i] == "--debug")
            {
                Engine.DebugBuild = true;
            }
            else if (args[i] == "--prefs" && i + 1 < args.Length)
            {
                // The file name is the next argument, taken by ++i so the loop skips it; a --prefs
                // with nothing after it fails this test, falls to the usage branch below and exits
                // with 2.
                Engine.PrefsFile = args[++i];
            }
            else if (args[i].StartsWith("-"))
            {
                Console.Error.WriteLine("Usage: Player [SCENE] [--debug] [--prefs FILE]");
                return 2;
            }
            else
            {
                // Any argument not starting with a dash is taken as the scene; if several are
                // given, the last one wins.
                scene = args[i];
            }
        }
        if (Engine.PrefsFile != null)
        {
            Engine.LoadPrefs();
        }

        Host host = new Host(Console.Out);
        // A failed start exits with 2 before any input is read, so Stop and the prefs save below
        // are not reached.
        if (!host.Start(scene))
        {
            return 2;
        }
        if (Console.IsInputRedirected)
        {
            host.Run(Console.In);
        }
        else
        {
            host.RunLive(new System.IO.StreamReader(Console.OpenStandardInput()));
        }
        host.Stop();
        PlayerPrefs.Save();
        return 0;
    }
}
