// The level scenes (the names in GameState.Levels) and the gameplay prefabs they need.
using System;
using UnityEngine;

/// <summary>
/// Registers the level builders and assembles each scene from LevelPrefabs. Every builder calls
/// Begin first, so BeginScene's collision matrix and shared effects exist before any unit is built.
/// End comes last, so the GameplayManager receives finished missions.
/// </summary>
public static class LevelScenes
{
    /// <summary>
    /// The scene names passed to Engine.RegisterScene.
    /// </summary>
    public const string Tutorial = "Tutorial01";
    public const string Mission1 = "Mission01";
    public const string Mission2 = "Mission02";

    /// The special weapons' objects, in the order of the kills that unlock them; their HUD buttons are
    /// "SpecialButton_" + name.
    public static readonly string[] SpecialWeaponNames = { "EMP", "Predator", "Airstrike", "Warthog", "Reaper" };

    /// The helicopter starts landed on the base pad here.
    public static readonly Vector3 BasePosition = Vector3.zero;

    /// The level's UI sits far above the ground, out of reach of the world's colliders.
    private static readonly Vector3 ms_screen = new Vector3(0f, 500f, 0f);

    /// <summary>
    /// One shared empty route for units that stay put. Vehicle never stores it, because it assigns
    /// routes only when they have points.
    /// </summary>
    private static readonly NavPoint[] ms_noRoute = new NavPoint[0];

    public static void Register()
    {
        // Each scene name is paired with the method that builds that scene; Register builds
        // nothing itself.
        Engine.RegisterScene(Tutorial, BuildTutorial);
        Engine.RegisterScene(Mission1, BuildMission1);
        Engine.RegisterScene(Mission2, BuildMission2);
    }

    /// The prefab GameState hands to GameplayManager (HelicopterDetails.GameplayHelicopter).
    public static Helicopter GameplayHelicopter(string name)
    {
        // Each call builds a new helicopter prefab, with its own missile prefab.
        return LevelPrefabs.Helicopter(name);
    }

    /// GameState.SpecialWeapons: one entry for each of the five special weapons placed in the levels.
    public static SpecialWeaponDetails[] SpecialWeapons()
    {
        // Each call returns new details objects.
        return LevelPrefabs.SpecialWeapons();
    }

    // ------------------------------------------------------------------ levels
    /// Tutorial: hold to fly (InputTutorial, with an AimingTutor line to a marker), then find and destroy a
    /// target (TargetTutorial, in slow motion once detected), then return to base.
    private static void BuildTutorial()
    {
        // True selects AimPointHelper rather than AimPoint.
        Begin(true);
        // The tutorial's hint labels hang under one root at the UI height.
        Transform hints = LevelPrefabs.Node("TutorialHints", null, ms_screen).transform;

        // The marker lies 8 units ahead of the base pad, 0.01 above the ground.
        GameObject marker = LevelPrefabs.Node("FlyHere", null, new Vector3(0f, 0.01f, 8f));
        marker.AddComponent<LineRenderer>();
        marker.AddComponent<AimingTutor>();
        InputTutorial fly = LevelPrefabs.Node("FlyTutorial", null, Vector3.zero).AddComponent<InputTutorial>();
        // The fly tutorial waits 0.5 s, shows once and does not start on wake; its mission starts
        // it.
        fly.TypeOfInput = InputType.Held;
        fly.StartDelay = 0.5f;
        fly.PlayOnAwake = false;
        fly.Loop = false;
        fly.GameElements = new GameObject[] { marker };
        fly.UIElements = new UIWidget[] { Label("FlyHint", hints, "HOLD ANYWHERE TO FLY THERE") };

        // The training target stands still (empty route, speed 0) on the Enemy layer, so it has 15
        // health and scores 100.
        Navigable target = LevelPrefabs.Vehicle<Navigable>("TrainingTarget", "Target", new Vector3(0f, 0f, 16f), "Enemy", 100, ms_noRoute, 0f);
        // The tutorial sits on the target itself and plays once the target is detected.
        TargetTutorial aim = target.gameObject.AddComponent<TargetTutorial>();
        aim.PlayOnDetected = true;
        aim.PlayOnAwake = false;
        aim.Loop = false;
        aim.SlowMotion = true;
        aim.UseAimHelper = false;
        // Empty arrays rather than null; the tutorial shows only its UI label.
        aim.GameElements = new GameObject[0];
        aim.UIElements = new UIWidget[] { Label("TargetHint", hints, "HOLD ON THE TARGET TO FIRE, TAP IT FOR A MISSILE") };

        // A countdown of 0 leaves the tutorial missions without a timer.
        Mission learnToFly = NewMission("LearnToFly", Mission.GameType.Tutorial, "Take off", "Hold the screen to fly", 0);
        learnToFly.MissionTutorial = fly;
        Mission learnToShoot = NewMission("LearnToShoot", Mission.GameType.Tutorial, "Target practice", "Destroy the training target", 0);
        learnToShoot.MissionTutorial = aim;
        // Flying is taught before shooting, in the order passed.
        End(TimeOfDayState.Day, learnToFly, learnToShoot);
    }

    /// Day: destroy the camp (a bunker, a gun and a missile launcher that shoot back), then protect the depot from a
    /// raid that drives in on a route; with a second pad, a radio mast, intel behind a guard, a tree and a banned area.
    private static void BuildMission1()
    {
        Begin(false);
        Destructible bunker = LevelPrefabs.Building("Bunker", new Vector3(-4f, 0f, 18f), "Enemy", 100);
        // The kill camera sits 4 up and 6 behind the bunker, tilted 35° down toward it.
        LevelPrefabs.Node("KillCameraPosition", bunker.transform, new Vector3(0f, 4f, -6f)).transform.rotation = Quaternion.Euler(35f, 0f, 0f);
        // Stationary, so both guns are of the Pause type. The launcher fires the shared enemy
        // missile.
        Attacker gun = LevelPrefabs.Turret("AntiAircraftGun", new Vector3(4f, 0f, 17f), 150, false, ms_noRoute);
        Attacker launcher = LevelPrefabs.Turret("MissileLauncher", new Vector3(0f, 0f, 24f), 200, true, ms_noRoute);
        // The player has 300 to destroy all three targets.
        Mission destroy = NewMission("DestroyCamp", Mission.GameType.Destory, "Destroy the camp", "Destroy the bunker and its guns", 300);
        destroy.Targets = new Destructible[] { bunker, gun, launcher };

        // On the Friendly layer the depot gets 50 health.
        Navigable depot = LevelPrefabs.Vehicle<Navigable>("Depot", "Depot", new Vector3(-6f, 0f, -8f), "Friendly", 100, ms_noRoute, 0f);
        // The raid route runs east from x −24 to −10, stopping 4 short of the depot at x −6.
        NavPoint[] raid = LevelPrefabs.Route("RaidPoint", new Vector3(-24f, 0f, -7f), new Vector3(-14f, 0f, -8f), new Vector3(-10f, 0f, -8f));
        Attacker raider = LevelPrefabs.Turret("Raider", new Vector3(-32f, 0f, -6f), 150, false, raid);
        // The truck starts 4 behind the raider and shares the same NavPoint objects.
        Navigable truck = LevelPrefabs.Vehicle<Navigable>("SupplyTruck", "Truck", new Vector3(-36f, 0f, -6f), "Enemy", 50, raid, 1.5f);
        // The depot must hold for a 60 countdown.
        Mission protect = NewMission("ProtectDepot", Mission.GameType.Protect, "Protect the depot", "Keep the depot standing until the raid is over", 60);
        protect.Targets = new Destructible[] { depot };
        // The raider and truck are the zone's items; the zone is activated when this mission
        // starts.
        protect.ActiveZonesOnStart = new TriggerZone[] { LevelPrefabs.Zone("RaidZone", raider.gameObject, truck.gameObject) };

        // A second pad that offers ammo and flares but no health and is not the base.
        LevelPrefabs.Pad("FieldPad", new Vector3(-14f, 0f, 4f), Provision.Ammo | Provision.Flares, false);

        Destructible radio = LevelPrefabs.Building("RadioMast", new Vector3(-12f, 0f, 20f), "Enemy", 100);
        radio.gameObject.AddComponent<RadioTransmission>();
        // The signal's particles loop and play from wake, unlike most level particles.
        LevelPrefabs.Particles(LevelPrefabs.Node("Signal", radio.transform, new Vector3(0f, 2f, 0f)), 0f).playOnAwake = true;

        Destructible guard = LevelPrefabs.Building("IntelGuard", new Vector3(11f, 0f, 12f), "Enemy", 50);
        // The intel has no parent, so its transform.position is (14, 0, 8), where the fuel pad is
        // placed.
        GameObject intel = LevelPrefabs.Node("Intel", null, new Vector3(14f, 0f, 8f));
        // A 1 × 1 × 1 trigger raised 0.5.
        LevelPrefabs.Box(intel, new Vector3(0f, 0.5f, 0f), Vector3.one, true);
        intel.AddComponent<MeshRenderer>();
        LevelPrefabs.Particles(LevelPrefabs.Node("Glow", intel.transform, Vector3.zero), 0f);
        IntelMarker marker = intel.AddComponent<IntelMarker>();
        // The guard building is the intel's only listed destructible.
        marker.Destructibles = new Destructible[] { guard };
        marker.LandingZone = LevelPrefabs.Pad("IntelPad", intel.transform.position, Provision.Fuel, false);
        marker.HideOnCollection = true;

        GameObject tree = LevelPrefabs.Mesh("Tree", null, new Vector3(3f, 0f, -4f)).gameObject;
        tree.AddComponent<DownForceEffect>();

        GameObject banned = LevelPrefabs.Node("BannedArea", null, new Vector3(0f, 0f, -60f));
        // 200 × 20 × 70 centred at z −60, so it covers x −100 to 100 and z −95 to −25. That lies
        // inside the 300 × 300 ground, south of the base.
        LevelPrefabs.Box(banned, Vector3.zero, new Vector3(200f, 20f, 70f), true);
        banned.AddComponent<BannedArea>();

        // Two missions, in order: destroy the camp, then protect the depot.
        End(TimeOfDayState.Day, destroy, protect);
    }

    /// Night: collect two beacons, stop an enemy convoy before it leaves, escort a friendly convoy past an ambush,
    /// then fly through three beacons in order against the clock.
    private static void BuildMission2()
    {
        Begin(false);
        // There is no countdown; the beacons hang 3 up at x −8 and 8.
        Mission collect = NewMission("CollectBeacons", Mission.GameType.Beacons, "Find the beacons", "Fly through both beacons", 0);
        collect.Beacons = new FlightBeacon[]
        {
            LevelPrefabs.Beacon("Beacon1", new Vector3(-8f, 3f, 10f)),
            LevelPrefabs.Beacon("Beacon2", new Vector3(8f, 3f, 10f)),
        };

        // The enemy convoy route runs up the east side at x 20 and bends in to (12, 0, 34).
        NavPoint[] exit = LevelPrefabs.Route("ConvoyPoint", new Vector3(20f, 0f, 10f), new Vector3(20f, 0f, 24f), new Vector3(12f, 0f, 34f));
        // Both trucks start south of the route's first point at (20, 0, 10), 4 apart, and drive at
        // 1.
        Navigable enemy1 = Lit(LevelPrefabs.Vehicle<Navigable>("EnemyTruck1", "Truck", new Vector3(20f, 0f, -2f), "Enemy", 100, exit, 1f));
        Navigable enemy2 = Lit(LevelPrefabs.Vehicle<Navigable>("EnemyTruck2", "Truck", new Vector3(20f, 0f, -6f), "Enemy", 100, exit, 1f));
        Mission stop = NewMission("StopConvoy", Mission.GameType.DestroyConvoy, "Stop the convoy", "Destroy the trucks before they escape", 0);
        stop.Targets = new Destructible[] { enemy1, enemy2 };
        // The trucks are the zone's items; the zone is activated when this mission starts.
        stop.ActiveZonesOnStart = new TriggerZone[] { LevelPrefabs.Zone("ConvoyZone", enemy1.gameObject, enemy2.gameObject) };

        // The escort route mirrors the convoy route on the west side, at x −20.
        NavPoint[] escort = LevelPrefabs.Route("EscortPoint", new Vector3(-20f, 0f, 12f), new Vector3(-20f, 0f, 26f), new Vector3(-12f, 0f, 34f));
        Navigable friend1 = Lit(LevelPrefabs.Vehicle<Navigable>("FriendlyTruck1", "Truck", new Vector3(-20f, 0f, -2f), "Friendly", 100, escort, 1f));
        Navigable friend2 = Lit(LevelPrefabs.Vehicle<Navigable>("FriendlyTruck2", "Truck", new Vector3(-20f, 0f, -6f), "Friendly", 100, escort, 1f));
        // The ambush turret sits beside the escort route. It is in no mission's Targets or zone.
        LevelPrefabs.Turret("Ambush", new Vector3(-14f, 0f, 20f), 150, false, ms_noRoute);
        Mission guard = NewMission("EscortConvoy", Mission.GameType.ProtectConvoy, "Escort the convoy", "Get a truck through the ambush", 0);
        guard.Targets = new Destructible[] { friend1, friend2 };
        guard.ActiveZonesOnStart = new TriggerZone[] { LevelPrefabs.Zone("EscortZone", friend1.gameObject, friend2.gameObject) };

        // A 90 countdown; the beacons count in array order.
        Mission ordered = NewMission("BeaconRun", Mission.GameType.OrderedBeacons, "Beacon run", "Fly through the beacons in order", 90);
        ordered.Beacons = new FlightBeacon[]
        {
            LevelPrefabs.Beacon("RunBeacon1", new Vector3(0f, 3f, 14f)),
            LevelPrefabs.Beacon("RunBeacon2", new Vector3(-8f, 3f, 24f)),
            LevelPrefabs.Beacon("RunBeacon3", new Vector3(8f, 3f, 30f)),
        };
        // Night, four missions in order.
        End(TimeOfDayState.Night, collect, stop, guard, ordered);
    }

    /// Headlights on the NightVision layer: Destructible shows them only at night.
    private static Navigable Lit(Navigable vehicle)
    {
        // Headlights sit 0.5 up and 0.9 ahead of the vehicle. The mesh is returned unchanged so
        // Lit can wrap a Vehicle call.
        LevelPrefabs.Mesh("Headlights", vehicle.transform, new Vector3(0f, 0.5f, 0.9f)).gameObject.layer = LayerMask.NameToLayer("NightVision");
        return vehicle;
    }

    // ------------------------------------------------------------------ what every level holds
    /// Collision matrix and shared effects, the global prefabs, pad input, ground, base pad, cameras, HUD,
    /// satellite rig, special weapons, aim point and the helicopter's shadow.
    private static void Begin(bool aimHelper)
    {
        // This must come first: units, turrets and PlaceSpecialWeapons read the effects it builds.
        LevelPrefabs.BeginScene();
        Globals.Place();

        GamePad pad = LevelPrefabs.Node("GamePad", null, Vector3.zero).AddComponent<GamePad>();
        pad.UIElements = new GamePad.GamePadUIElement[0];
        pad.NonGamePadUI = new GameObject[0];
        pad.GamePadUI = new GameObject[0];

        // The box is 1 thick and centred at −0.5, so its top is at y 0 across 300 × 300.
        LevelPrefabs.Box(LevelPrefabs.Node("Ground", null, Vector3.zero), new Vector3(0f, -0.5f, 0f), new Vector3(300f, 1f, 300f), false);
        // The one pad with health; IsBase marks it as home.
        LevelPrefabs.Pad("Base", BasePosition, Provision.Health | Provision.Ammo | Provision.Flares, true);

        GameObject main = LevelPrefabs.Node("Main Camera", null, BasePosition + new Vector3(0f, 14f, -10f));
        // The MainCamera tag lets Camera.main find this camera.
        main.tag = "MainCamera";
        main.transform.LookAt(BasePosition);
        main.AddComponent<Camera>();
        // Vision and Glow are added switched off.
        Vision(main);
        main.AddComponent<GlowEffect>().enabled = false;
        main.AddComponent<AudioListener>();
        main.AddComponent<NTTrackingCamera>();
        LevelPrefabs.Node("HUDCamera", null, ms_screen).AddComponent<Camera>();
        // A second camera that also gets Vision, added disabled.
        GameObject killCamera = LevelPrefabs.Node("SatelliteCamera", null, Vector3.zero);
        killCamera.AddComponent<Camera>().enabled = false;
        Vision(killCamera);

        Hud();

        GameObject satellite = LevelPrefabs.Node("Satellite", null, Vector3.zero);
        // 25 above the satellite root, rotated 90° about x so it looks straight down. Special<T>
        // finds SatelliteHUD through this camera's parent. The camera must stay a direct child of
        // Satellite, and the HUD must exist before PlaceSpecialWeapons runs.
        GameObject weaponCameraObject = LevelPrefabs.Node("WeaponCamera", satellite.transform, new Vector3(0f, 25f, 0f));
        weaponCameraObject.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        Camera weaponCamera = weaponCameraObject.AddComponent<Camera>();
        weaponCamera.enabled = false;
        GameObject satelliteHud = LevelPrefabs.Node("SatelliteHUD", satellite.transform, ms_screen);
        satelliteHud.AddComponent<KillStreakHudManager>();
        // Both buttons send their messages to the satellite HUD, where KillStreakHudManager sits.
        Button("SatelliteExitButton", satelliteHud.transform, satelliteHud, "Exit");
        Button("SatellitePauseButton", satelliteHud.transform, satelliteHud, "Pause");
        PlaceSpecialWeapons(weaponCamera);

        PlaceAimPoint(aimHelper);
        // The projector sits 4 up and is turned to point down.
        GameObject shadow = LevelPrefabs.Node("HelicopterShadow", null, new Vector3(0f, 4f, 0f));
        shadow.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        shadow.AddComponent<Projector>();
        shadow.AddComponent<HelicopterShadow>();
    }

    /// The GameplayManager with the level's missions in order; the helicopter starts landed on the base.
    private static void End(TimeOfDayState timeOfDay, params Mission[] missions)
    {
        // The manager is built last, after every mission it lists.
        GameplayManager manager = LevelPrefabs.Node("GameplayManager", null, Vector3.zero).AddComponent<GameplayManager>();
        manager.Missions = missions;
        manager.TimeOfDay = timeOfDay;
        // The start matches the base pad and the helicopter prefab's landed state.
        manager.StartPosition = BasePosition;
        manager.StartState = FlyingState.Landed;
        manager.BannedAreaAudio = Globals.Clip("Alarm");
        manager.MissileExplosionAudio = Globals.Clip("MissileExplosion");
    }

    private static Mission NewMission(string name, Mission.GameType type, string title, string description, int countdown)
    {
        Mission mission = LevelPrefabs.Node(name, null, Vector3.zero).AddComponent<Mission>();
        mission.GameplayType = type;
        mission.MissionTitle = title;
        mission.Description = description;
        // For example, DestroyCamp passes 300 and gets a countdown of that value. At 0 the timer
        // type stays at its default.
        if (countdown > 0)
        {
            mission.MissionTimer = Mission.TimerType.Countdown;
            mission.MissionTime = countdown;
        }
        // Every array is filled with an empty, non-null value, so builders overwrite only the ones
        // a mission uses.
        mission.Targets = new Destructible[0];
        mission.Beacons = new FlightBeacon[0];
        mission.ActiveZonesOnStart = new TriggerZone[0];
        mission.InactiveZonesOnStart = new TriggerZone[0];
        mission.ActiveZonesOnFinish = new TriggerZone[0];
        mission.InactiveZonesOnFinish = new TriggerZone[0];
        return mission;
    }

    private static void Vision(GameObject camera)
    {
        // A placeholder shader, white, disabled until switched on.
        Vision vision = camera.AddComponent<Vision>();
        vision.VisionShader = LevelPrefabs.Shader("Vision");
        vision.Luminence = Color.white;
        vision.enabled = false;
    }

    /// HudManager with its message, countdown, out-of-bounds and autopilot children, and the main, pause and
    /// summary panels (score, time, beacons, warning icon, flares, pause and one button per special weapon).
    private static void Hud()
    {
        GameObject root = LevelPrefabs.Node("HudManager", null, Vector3.zero);
        HudManager hud = root.AddComponent<HudManager>();
        hud.OutOfBoundsShader = LevelPrefabs.Shader("OutOfBounds");
        hud.NightVisionShader = LevelPrefabs.Shader("NightVision");

        GameObject message = LevelPrefabs.Node("MissionMessage", root.transform, ms_screen);
        // The mission message grows from 0.01 to full size over 0.25 s. When done, it calls
        // MissionMessageTweenFinishedEvent by name on the HudManager object. It starts disabled.
        TweenScale tween = message.AddComponent<TweenScale>();
        tween.from = new Vector3(0.01f, 0.01f, 0.01f);
        tween.to = Vector3.one;
        tween.duration = 0.25f;
        tween.eventReceiver = root;
        tween.callWhenFinished = "MissionMessageTweenFinishedEvent";
        tween.enabled = false;
        // Empty text, filled in later.
        Label("Label", message.transform, "");
        Label("Description", message.transform, "");
        // These children of root are moved to the UI height one by one; the panels below are
        // placed there on creation.
        Label("Countdown", root.transform, "").transform.localPosition = ms_screen;
        Label("OutOfBounds", root.transform, "OUT OF BOUNDS").transform.localPosition = ms_screen;
        Button("AutoPilotButton", root.transform, root, "AutomaticallyReturnToBase").transform.localPosition = ms_screen;

        Transform main = LevelPrefabs.Node("MainPanel", root.transform, ms_screen).transform;
        Label("Score", main, "00000");
        Label("Time", main, "");
        Label("Beacons", main, "");
        LevelPrefabs.Node("WarningIcon", main, Vector3.zero).AddComponent<UISprite>();
        Button("PauseButton", main, root, "PauseGame");
        Button("FlaresButton", main, root, "FireFlares");
        // One button per weapon name, all sending FireSpecialWeapon. For example, "EMP" gives
        // SpecialButton_EMP with a sprite named EMP and a child Meter_EMP.
        foreach (string name in SpecialWeaponNames)
        {
            GameObject button = Button("SpecialButton_" + name, main, root, "FireSpecialWeapon");
            LevelPrefabs.Node("Sprite (KillstreakDrone)", button.transform, Vector3.zero).AddComponent<UISprite>().spriteName = name;
            LevelPrefabs.Node("Meter_" + name, button.transform, Vector3.zero).AddComponent<UISprite>();
        }

        Transform pause = LevelPrefabs.Node("PausePanel", root.transform, ms_screen).transform;
        // Resume sends the same PauseGame message as the pause button.
        Button("ResumeButton", pause, root, "PauseGame");
        Button("RestartButton", pause, root, "ResetGame");
        Button("ExitButton", pause, root, "ExitGame");

        Transform summary = LevelPrefabs.Node("SummaryPanel", root.transform, ms_screen).transform;
        Label("SummaryLabel", summary, "DEBRIEF");
        Button("PlayAgainButton", summary, root, "ResetGame");
        Button("MenuButton", summary, root, "ExitGame");
    }

    /// The five special weapons on the HelicopterProjectile layer (their blasts spare the helicopter); the ones that
    /// are aimed on the ground use the satellite's weapon camera.
    private static void PlaceSpecialWeapons(Camera weaponCamera)
    {
        // Index 0 at the origin with no weapon camera, so it gets no satellite header.
        EMP emp = Special<EMP>(0, Vector3.zero, null);
        // A 2 s one-shot wave.
        emp.TargetEffect = LevelPrefabs.Effect("EmpWave", 2f).particleSystem;
        emp.ElectricAudio = Globals.Clip("Electric");

        // Index 1, 20 up, aimed through the satellite's weapon camera.
        PredatorMissile predator = Special<PredatorMissile>(1, new Vector3(0f, 20f, 0f), weaponCamera);
        predator.Speed = 100f;
        predator.TargetEffect = LevelPrefabs.Effect("PredatorTarget", 0f).particleSystem;
        predator.CursorEffect = LevelPrefabs.Effect("PredatorCursor", 0f).particleSystem;
        // The scene's shared explosion; it is null unless BeginScene has already run.
        predator.ExplosionEffect = LevelPrefabs.Explosion;
        predator.FireAudio = Globals.Clip("PredatorLaunch");

        // Index 2, 6 up. The bomber mesh is a child of the weapon.
        PrecisionAirstrike airstrike = Special<PrecisionAirstrike>(2, new Vector3(0f, 6f, 0f), weaponCamera);
        airstrike.Speed = 100f;
        airstrike.TargetEffect = LevelPrefabs.Effect("AirstrikeTarget", 0f).particleSystem;
        airstrike.CursorEffect = LevelPrefabs.Effect("AirstrikeCursor", 0f).particleSystem;
        airstrike.ExplosionEffect = LevelPrefabs.Explosion;
        airstrike.FlyingAudio = Globals.Clip("Bomber");
        LevelPrefabs.Mesh("Bomber", airstrike.transform, Vector3.zero);

        // Index 3, 4 up. RunLine is a child LineRenderer.
        Warthog warthog = Special<Warthog>(3, new Vector3(0f, 4f, 0f), weaponCamera);
        warthog.Speed = 100f;
        warthog.StartCursorEffect = LevelPrefabs.Effect("WarthogStart", 0f).particleSystem;
        warthog.CursorEffect = LevelPrefabs.Effect("WarthogCursor", 0f).particleSystem;
        warthog.ExplosionEffect = LevelPrefabs.Explosion;
        warthog.FlyingAudio = Globals.Clip("Warthog");
        warthog.FiringStartAudio = Globals.Clip("CannonStart");
        warthog.FiringLoopAudio = Globals.Clip("CannonLoop");
        warthog.FiringEndAudio = Globals.Clip("CannonEnd");
        LevelPrefabs.Mesh("Plane", warthog.transform, Vector3.zero);
        LevelPrefabs.Node("RunLine", warthog.transform, Vector3.zero).AddComponent<LineRenderer>();

        // Index 4, 8 up, with no camera and so no header.
        Reaper reaper = Special<Reaper>(4, new Vector3(0f, 8f, 0f), null);
        reaper.ExplosionEffect = LevelPrefabs.Explosion;
        reaper.WeaponShader = LevelPrefabs.Shader("Thermal");
        LevelPrefabs.Mesh("ReaperAim", reaper.transform, Vector3.zero);
    }

    /// SpecialWeaponNames[index] with index + 1 kills to unlock it; a weapon aimed from the satellite has a header
    /// "<name>Header" on the satellite's HUD, hidden until it is launched.
    private static T Special<T>(int index, Vector3 position, Camera weaponCamera) where T : SpecialWeapon
    {
        // Index must be 0 to 4, or the lookup throws.
        string name = SpecialWeaponNames[index];
        GameObject go = LevelPrefabs.Node(name, null, position);
        go.layer = LayerMask.NameToLayer("HelicopterProjectile");
        T weapon = go.AddComponent<T>();
        // EMP unlocks after 1 kill and Reaper after 5.
        weapon.NumberOfKills = index + 1;
        weapon.WeaponCamera = weaponCamera;
        weapon.IconName = name;
        // Clip names come from the weapon name, e.g. "EMPOnline" and "EMPReady".
        weapon.StartAudio = Globals.Clip(name + "Online");
        weapon.ReadyAudio = Globals.Clip(name + "Ready");
        // A null camera counts as false here.
        if (weaponCamera)
        {
            // Find searches only the direct children of the camera's parent, so SatelliteHUD must
            // be one of them.
            weapon.Header = LevelPrefabs.Node(name + "Header", weaponCamera.transform.parent.Find("SatelliteHUD"), Vector3.zero);
            weapon.Header.AddComponent<UISprite>().spriteName = name + "Header";
            weapon.Header.AddComponent<TweenTransform>().enabled = false;
            // The header is hidden after its components are added.
            weapon.Header.SetActive(false);
        }
        return weapon;
    }

    /// The aim point with its circle and compasses; in the tutorial the helper that changes with the input.
    private static void PlaceAimPoint(bool helper)
    {
        // The aim point sits 0.01 above the base pad.
        GameObject go = LevelPrefabs.Node("AimPoint", null, BasePosition + new Vector3(0f, 0.01f, 0f));
        if (helper)
        {
            AimPointHelper aim = go.AddComponent<AimPointHelper>();
            aim.MovingMaterial = LevelPrefabs.Material("AimMoving");
            aim.TouchingMaterial = LevelPrefabs.Material("AimTouching");
            aim.NotTouchingMaterial = LevelPrefabs.Material("AimNotTouching");
            // The movement effect sits 1 unit forward; the other effect sits at the centre. Both
            // loop.
            aim.MovementEffect = LevelPrefabs.Particles(LevelPrefabs.Node("MovementEffect", go.transform, Vector3.forward), 0f);
            aim.NotTouchingEffect = LevelPrefabs.Particles(LevelPrefabs.Node("NotTouchingEffect", go.transform, Vector3.zero), 0f);
        }
        else
        {
            go.AddComponent<AimPoint>();
        }
        // Both aim-point kinds get the circle and the three compass meshes.
        LevelPrefabs.Mesh("AimingCircle", go.transform, Vector3.zero);
        LevelPrefabs.Mesh("Compass", go.transform, Vector3.zero);
        LevelPrefabs.Mesh("IntelCompass", go.transform, Vector3.zero);
        LevelPrefabs.Mesh("RadioCompass", go.transform, Vector3.zero);
    }

    private static UILabel Label(string name, Transform parent, string text)
    {
        // The label sits at its parent's origin.
        UILabel label = LevelPrefabs.Node(name, parent, Vector3.zero).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    /// An NGUI button: a collider to be hit, UIButton and a UIButtonMessage calling the target.
    private static GameObject Button(string name, Transform parent, GameObject target, string function)
    {
        GameObject button = LevelPrefabs.Node(name, parent, Vector3.zero);
        // A solid 1 × 1 × 1 box. For example, FlaresButton sends FireFlares to the HudManager
        // object. The button object is returned so callers can move it.
        LevelPrefabs.Box(button, Vector3.zero, Vector3.one, false);
        button.AddComponent<UIButton>();
        UIButtonMessage message = button.AddComponent<UIButtonMessage>();
        message.target = target;
        message.functionName = function;
        return button;
    }
}
