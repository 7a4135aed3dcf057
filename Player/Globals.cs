// The game's global prefabs (GameState, NTMusic, NTStats), built once as assets and placed by the scenes that use them.
using System;
using UnityEngine;

/// <summary>
/// Builds the shared prefabs and game data once and places a copy of each in the scenes that ask;
/// the three cached fields hold the built prefabs until Clear.
/// </summary>
public static class Globals
{
    /// Layer names by index, as the project's tag manager would list them (LayerMask.NameToLayer).
    public static readonly string[] Layers =
    {
        "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "",
        "Helicopter", "Enemy", "Friendly", "HelicopterProjectile", "NightVision", "Shadow", "Environmental", "Carousel",
    };

    /// <summary>
    /// SecondHelicopter names the redeemable helicopter and also builds its code ID,
    /// Viper_helicopter, and the menu's reward label.
    /// </summary>
    public const string SecondHelicopter = "Viper";
    public const string SecondHelicopterCode = "VIPER2013";
    public const string BonusCodeId = "GoldSkin";
    public const string BonusCode = "GOLDRUSH";
    /// <summary>
    /// Skins order is texture order: index 0, Green, is the first entry of every HelicopterTextures
    /// array.
    /// </summary>
    public static readonly string[] Skins = { "Green", "Desert", "Arctic" };

    private static GameObject ms_gameState;
    private static GameObject ms_music;
    private static GameObject ms_stats;

    /// Forgets the prefabs (after Engine.Reset they belong to a dropped world).
    public static void Clear()
    {
        ms_gameState = null;
        ms_music = null;
        ms_stats = null;
    }

    /// GameState, NTMusic and NTStats, as a gameplay or menu scene holds them.
    public static void Place()
    {
        // The three Place calls are independent; each builds its prefab only on first use.
        PlaceGameState();
        PlaceMusic();
        PlaceStats();
    }

    public static GameObject PlaceGameState()
    {
        // Built once per world; every later call only instantiates the cached prefab, so each
        // GameState copy starts from the same setup.
        if (ms_gameState == null)
        {
            ms_gameState = BuildGameState();
        }
        return Place(ms_gameState);
    }

    public static GameObject PlaceMusic()
    {
        if (ms_music == null)
        {
            // The NTMusic prefab carries the menu clip; BuildLoading gives the loading manager the
            // in-game clip separately.
            ms_music = new GameObject("NTMusic");
            NTMusic music = ms_music.AddComponent<NTMusic>();
            music.MusicClip = Clip("MenuMusic");
            // NGUI keeps its sound volume (the menus' SFX setting) under "Sound", NTMusic's default: the music needs its own name.
            music.VolumePrefName = "Music";
            Engine.Asset(ms_music);
        }
        return Place(ms_music);
    }

    public static GameObject PlaceStats()
    {
        if (ms_stats == null)
        {
            ms_stats = new GameObject("NTStats");
            ms_stats.AddComponent<NTStats>();
            Engine.Asset(ms_stats);
        }
        return Place(ms_stats);
    }

    /// A prefab placed in a scene keeps the prefab's name.
    private static GameObject Place(GameObject prefab)
    {
        GameObject placed = (GameObject)UnityEngine.Object.Instantiate(prefab);
        // Instantiate would name the copy NTMusic(Clone) and so on; resetting the name keeps it
        // findable by the prefab's name, as GameObject.Find in Host expects.
        placed.name = prefab.name;
        return placed;
    }

    public static AudioClip Clip(string name)
    {
        // Each call makes a new clip, so two calls with the same name give separate objects.
        AudioClip clip = new AudioClip();
        clip.name = name + " (placeholder)";
        return clip;
    }

    public static Texture Art(string name)
    {
        Texture texture = new Texture();
        texture.name = name;
        return texture;
    }

    private static GameObject BuildGameState()
    {
        GameObject prefab = new GameObject("GameState");
        GameState state = prefab.AddComponent<GameState>();
        state.ActiveChallengeAmount = 2;
        // Levels in the order Tutorial, Mission1, Mission2, each tied to its LevelScenes scene
        // name.
        state.Levels = new Level[]
        {
            NewLevel(LevelScenes.Tutorial, "Basic Training", "Learn to fly, aim and land."),
            NewLevel(LevelScenes.Mission1, "Operation Dust", "Destroy the enemy camp, then protect the convoy."),
            NewLevel(LevelScenes.Mission2, "Night Watch", "Collect the beacons before the time runs out."),
        };
        // Index 0 is Hornet, with Redeemable false; index 1 is the second helicopter, with
        // Redeemable true; the Challenges lines below rely on this order.
        state.Helicopters = new HelicopterDetails[]
        {
            NewHelicopter("Hornet", "A light attack helicopter.", false, new float[] { 10f, 11f, 12f, 13f }),
            NewHelicopter(SecondHelicopter, "A fast gunship, unlocked by a code.", true, new float[] { 12f, 13f, 14f, 15f }),
        };
        // Per-helicopter challenges are set after the array exists because NewHelicopter takes
        // none.
        state.Helicopters[0].Challenges = new Challenge[]
        {
            NewChallenge("Hornet: fly 2000", ChallengeType.Travel, ChallengePeriod.Total, 2000, Unit.ActiveHelicopter, UnitPart.NA, UnitPartProperty.Speed),
            NewChallenge("Hornet: double kill", ChallengeType.DoubleKill, ChallengePeriod.Session, 1, Unit.ActiveHelicopter, UnitPart.PrimaryWeapon, UnitPartProperty.Damage),
            NewChallenge("Hornet: land 5 times", ChallengeType.Landed, ChallengePeriod.Total, 5, Unit.ActiveHelicopter, UnitPart.NA, UnitPartProperty.Strength),
        };
        state.Helicopters[1].Challenges = new Challenge[]
        {
            NewChallenge("Viper: 10 kills", ChallengeType.Kill, ChallengePeriod.Total, 10, Unit.ActiveHelicopter, UnitPart.SecondaryWeapon, UnitPartProperty.Damage),
            NewChallenge("Viper: full speed 500", ChallengeType.FullSpeedTravel, ChallengePeriod.Total, 500, Unit.ActiveHelicopter, UnitPart.NA, UnitPartProperty.Acceleration),
        };
        state.SpecialWeapons = LevelScenes.SpecialWeapons();

        Challenge destroyMission = NewChallenge("Finish a Destroy mission", ChallengeType.MissionsFinished, ChallengePeriod.Total, 1, Unit.PredatorMissile, UnitPart.NA, UnitPartProperty.Damage);
        // Key holds the enum member's name as text, Destory.
        destroyMission.Key = Mission.GameType.Destory.ToString();
        Challenge useEmp = NewChallenge("Use the EMP", ChallengeType.UnitUsed, ChallengePeriod.Session, 1, Unit.Emp, UnitPart.NA, UnitPartProperty.TimeLength);
        // NewChallenge has no parameter for TypeOfUnit, so the two challenges that need one set it
        // here; the predator kill rewards PrecisionAirstrike while its TypeOfUnit is
        // PredatorMissile.
        useEmp.TypeOfUnit = Unit.Emp;
        Challenge predatorKill = NewChallenge("Predator kill", ChallengeType.Kill, ChallengePeriod.Session, 1, Unit.PrecisionAirstrike, UnitPart.NA, UnitPartProperty.Amount);
        predatorKill.TypeOfUnit = Unit.PredatorMissile;
        // Seven global challenges in this order, mixing Session and Total periods.
        state.Challenges = new Challenge[]
        {
            NewChallenge("Destroy 5 enemies", ChallengeType.Kill, ChallengePeriod.Session, 5, Unit.ActiveHelicopter, UnitPart.PrimaryWeapon, UnitPartProperty.Accuracy),
            NewChallenge("Land 3 times", ChallengeType.Landed, ChallengePeriod.Total, 3, Unit.ActiveHelicopter, UnitPart.SecondaryWeapon, UnitPartProperty.Amount),
            destroyMission,
            useEmp,
            NewChallenge("Fire 5 flares", ChallengeType.FlaresUsed, ChallengePeriod.Total, 5, Unit.ActiveHelicopter, UnitPart.SecondaryWeapon, UnitPartProperty.EffectRadius),
            predatorKill,
            NewChallenge("Pick up intel", ChallengeType.IntelPickups, ChallengePeriod.Total, 1, Unit.Reaper, UnitPart.NA, UnitPartProperty.TimeLength),
        };
        // Each ID here matches one RedeemableCodeObject in the menu built by FrontEndScenes.
        state.RedeemableCodes = new GameState.Redeemable[]
        {
            NewCode(SecondHelicopter + "_helicopter", SecondHelicopterCode),
            NewCode(BonusCodeId, BonusCode),
        };
        // The result of Engine.Asset is what PlaceGameState caches.
        return Engine.Asset(prefab);
    }

    private static Level NewLevel(string scene, string title, string description)
    {
        Level level = new Level();
        level.Scene = scene;
        level.Title = title;
        level.Description = description;
        return level;
    }

    private static HelicopterDetails NewHelicopter(string title, string description, bool redeemable, float[] maxSpeed)
    {
        // Every per-step array here has four entries, as does each maxSpeed passed in, so they
        // line up index for index: index 2 holds Hornet speed 12, missile damage 80 and 8
        // missiles.
        HelicopterDetails details = new HelicopterDetails();
        details.Title = title;
        details.Description = description;
        details.Redeemable = redeemable;
        // Both helicopters use the same unit type, ActiveHelicopter, which the helicopter
        // challenges also name.
        details.UnitType = Unit.ActiveHelicopter;
        details.MaxSpeed = maxSpeed;
        details.Acceleration = new float[] { 300f, 350f, 400f, 450f };
        details.Strength = new float[] { 1f, 0.85f, 0.7f, 0.55f };
        details.MiniGunDamage = new int[] { 1, 2, 3, 4 };
        details.MiniGunAccuracy = new float[] { 0.6f, 0.7f, 0.8f, 0.9f };
        details.MissileDamage = new int[] { 50, 65, 80, 100 };
        details.MissileRadius = new float[] { 2f, 2.5f, 3f, 3.5f };
        details.MissileCount = new int[] { 4, 6, 8, 10 };
        details.HelicopterMaterial = new Material((Shader)null);
        details.HelicopterMaterial.name = title + " (placeholder)";
        // One texture per skin, built from Skins so the two arrays stay the same length.
        details.HelicopterTextures = new Texture[Skins.Length];
        for (int i = 0; i < Skins.Length; ++i)
        {
            details.HelicopterTextures[i] = Art(Skins[i]);
        }
        // Each helicopter gets its own menu prefab, named e.g. Hornet (menu), and a gameplay
        // prefab from LevelScenes.
        details.MainMenuHelicopter = MenuModel(title);
        details.GameplayHelicopter = LevelScenes.GameplayHelicopter(title);
        return details;
    }

    /// HelicopterDetails.MainMenuHelicopter: a MenuHelicopter with its model's Animator below it.
    private static MenuHelicopter MenuModel(string title)
    {
        GameObject prefab = new GameObject(title + " (menu)");
        MenuHelicopter helicopter = prefab.AddComponent<MenuHelicopter>();
        GameObject model = new GameObject("Model");
        model.transform.parent = prefab.transform;
        // The Animator sits on the Model child, not on the object carrying MenuHelicopter.
        model.AddComponent<Animator>();
        model.AddComponent<MeshRenderer>();
        Engine.Asset(prefab);
        return helicopter;
    }

    private static Challenge NewChallenge(string title, ChallengeType type, ChallengePeriod period, int amount, Unit reward, UnitPart part, UnitPartProperty property)
    {
        Challenge challenge = new Challenge();
        challenge.Title = title;
        // The description is the title plus a full stop, e.g. Land 3 times. for Land 3 times.
        challenge.Description = title + ".";
        challenge.TypeOfChallenge = type;
        challenge.Period = period;
        challenge.Amount = amount;
        challenge.UnitRewarded = reward;
        challenge.PartRewarded = part;
        challenge.PropertyRewarded = property;
        return challenge;
    }

    private static GameState.Redeemable NewCode(string id, string code)
    {
        GameState.Redeemable redeemable = new GameState.Redeemable();
        redeemable.ID = id;
        redeemable.Code = code;
        return redeemable;
    }
}
