// The game's scenes, written as builders: each creates just the objects and inspector values its scripts look up.
using System;
using UnityEngine;

public static class Scenes
{
    /// Registers every scene with the engine stand-in (Title, Menu, Loading, DemoLoading, DemoMenu and the levels)
    /// and names the layers the code asks for.
    public static void RegisterAll()
    {
        Engine.SetLayers(Globals.Layers);
        Globals.Clear();
        FrontEndScenes.Register();
        LevelScenes.Register();
    }
}
