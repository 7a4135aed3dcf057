// Test helper: a fresh engine with one stand-in scene built and loaded, as a game that uses the library would have it.
using System;
using UnityEngine;

public static class TestScene
{
    /// Resets the engine, loads a scene made by build (woken after it returns) and hands back what build made.
    public static T Build<T>(string scene, Func<T> build)
    {
        Engine.Reset();
        T built = default(T);
        Engine.RegisterScene(scene, () => built = build());
        Engine.LoadScene(scene);
        return built;
    }
}
