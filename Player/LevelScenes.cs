// The level scenes (the names in GameState.Levels) and the gameplay prefabs they need.
using System;
using UnityEngine;

public static class LevelScenes
{
    public const string Tutorial = "Tutorial01";
    public const string Mission1 = "Mission01";
    public const string Mission2 = "Mission02";

    public static void Register() { }

    /// The prefab GameState hands to GameplayManager (HelicopterDetails.GameplayHelicopter).
    public static Helicopter GameplayHelicopter(string name) { return null; }

    /// GameState.SpecialWeapons: one entry for each of the five special weapons placed in the levels.
    public static SpecialWeaponDetails[] SpecialWeapons() { return new SpecialWeaponDetails[0]; }
}
