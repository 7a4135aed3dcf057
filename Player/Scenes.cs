// The game's scenes, written as builders: each creates just the objects and inspector values its scripts look up.
using System;
using UnityEngine;

public static class Scenes
{
    /// Registers every scene with the engine stand-in (Title, Menu, Loading, DemoLoading, DemoMenu and the levels).
    public static void RegisterAll()
    {
        LevelScenes.Register();
    }
}
