// The gameplay prefabs and units the level scenes place: helicopter, munitions, effects, targets, turrets, vehicles.
using System;
using UnityEngine;

/// <summary>
/// Static builders for the objects a level scene holds. BeginScene has to run first in each scene:
/// MakeUnit, Turret and the Explosion property read the shared effect fields it fills, and those
/// fields hold null until it has run once.
/// </summary>
public static class LevelPrefabs
{
    /// Detection zones (the helicopter's and the enemies'): triggers that see units but not the missiles passing them.
    public const string DetectionLayer = "Ignore Raycast";
    /// Enemy fire: the host's layer table has no layer of its own for it.
    public const string EnemyFireLayer = "TransparentFX";
    /// Enemies' starting health: about ten seconds of the gun at its first level, or one missile.
    public const int UnitHealth = 15;
    /// Friendlies hold out longer: they are what the player protects.
    public const int FriendlyHealth = 50;

    /// Effects shared by the units of the scene being built (set by BeginScene).
    private static GameObject ms_explosion;
    private static GameObject ms_smoke;
    private static GameObject ms_sparks;
    private static ParticleSystem ms_empEffect;
    /// <summary>
    /// Built once per scene and handed to every missile turret as its Munition, so all enemy
    /// launchers in a scene fire copies of this one prefab.
    /// </summary>
    private static Projectile ms_enemyMissile;

    /// The project's collision matrix and the effects the scene's units share.
    public static void BeginScene()
    {
        // Layers are looked up by name, so "Helicopter", "HelicopterProjectile", "Enemy" and the
        // two layer constants must exist in the project's layer table.
        int helicopter = LayerMask.NameToLayer("Helicopter");
        int projectile = LayerMask.NameToLayer("HelicopterProjectile");
        int detection = LayerMask.NameToLayer(DetectionLayer);
        int enemyFire = LayerMask.NameToLayer(EnemyFireLayer);
        // The helicopter's own missiles and gun pass through it, and its missiles pass through
        // each other. Detection zones ignore both sides' fire, so a passing missile never counts
        // as a detected unit. Enemy fire ignores itself, the Enemy layer that fires it and the
        // helicopter's missiles.
        Physics.IgnoreLayerCollision(helicopter, projectile);
        Physics.IgnoreLayerCollision(projectile, projectile);
        Physics.IgnoreLayerCollision(detection, projectile);
        Physics.IgnoreLayerCollision(detection, enemyFire);
        Physics.IgnoreLayerCollision(enemyFire, enemyFire);
        Physics.IgnoreLayerCollision(enemyFire, LayerMask.NameToLayer("Enemy"));
        Physics.IgnoreLayerCollision(enemyFire, projectile);

        // Explosion (1.5 s) and Sparks (0.3 s) are one-shot and removed when they stop. Smoke
        // passes 0, so it loops and stays.
        ms_explosion = Effect("Explosion", 1.5f);
        ms_smoke = Effect("Smoke", 0f);
        ms_sparks = Effect("Sparks", 0.3f);
        // Only the particle system of the EMP effect is kept, because units take their EmpEffect
        // as a ParticleSystem.
        ms_empEffect = Effect("EmpSparks", 2f).particleSystem;
        // Seeking, speed 6, damage 30, blast radius 2. The helicopter's own missile is twice as
        // fast and deals 50.
        ms_enemyMissile = Missile("EnemyMissile", Projectile.ProjectileType.Seeking, 6f, 30, 2f);
    }

    /// <summary>
    /// Read by the special weapons in LevelScenes; it is null until BeginScene has run.
    /// </summary>
    public static GameObject Explosion { get { return ms_explosion; } }

    // ------------------------------------------------------------------ objects
    public static GameObject Node(string name, Transform parent, Vector3 localPosition)
    {
        // With a null parent the object sits at the scene root, so localPosition is also its world
        // position. MakeUnit, Route, Pad and Beacon rely on this when they place objects by world
        // coordinates.
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = localPosition;
        return go;
    }

    /// A placeholder mesh: an object with a MeshRenderer.
    public static MeshRenderer Mesh(string name, Transform parent, Vector3 localPosition)
    {
        // The material takes the object's name, e.g. "Model (placeholder)", through Material and
        // Shader below.
        MeshRenderer renderer = Node(name, parent, localPosition).AddComponent<MeshRenderer>();
        renderer.material = Material(name);
        return renderer;
    }

    /// <summary>
    /// Each call adds a new collider, so calling it twice on one object leaves two boxes. Callers
    /// must call it once per shape they want.
    /// </summary>
    public static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    public static SphereCollider Sphere(GameObject go, float radius, bool trigger)
    {
        SphereCollider sphere = go.AddComponent<SphereCollider>();
        sphere.radius = radius;
        sphere.isTrigger = trigger;
        return sphere;
    }

    /// <summary>
    /// A unit needs a Rigidbody on one side of a pair for Unity to raise trigger events between a
    /// moving trigger and a collider. The kinematic flag keeps the body moved by its transform.
    /// </summary>
    public static Rigidbody Body(GameObject go, bool kinematic)
    {
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.isKinematic = kinematic;
        return body;
    }

    /// Particles that play once for the duration, or loop (0), without playing on wake.
    public static ParticleSystem Particles(GameObject go, float duration)
    {
        // Play-on-wake is switched off here; Effect and some callers turn it back on. A positive
        // duration gives a one-shot system of that length, e.g. 0.3 s for sparks. Zero or less
        // leaves the default duration and sets looping.
        ParticleSystem particles = go.AddComponent<ParticleSystem>();
        particles.playOnAwake = false;
        particles.loop = duration <= 0f;
        if (duration > 0f)
        {
            particles.duration = duration;
        }
        return particles;
    }

    /// An effect prefab: particles that play on wake, removed (ExplosionCull) once a one-shot one stops.
    public static GameObject Effect(string name, float duration)
    {
        // The effect prefab is a bare root object with no parent, unlike Node, so it is not placed
        // in the scene hierarchy.
        GameObject effect = new GameObject(name);
        ParticleSystem particles = Particles(effect, duration);
        // Overrides the false that Particles sets, so the effect starts as soon as a copy is
        // spawned.
        particles.playOnAwake = true;
        // Only one-shot effects get ExplosionCull. A looping effect such as Smoke (0) keeps
        // playing until something else removes it.
        if (duration > 0f)
        {
            effect.AddComponent<ExplosionCull>();
        }
        return Engine.Asset(effect);
    }

    public static Shader Shader(string name)
    {
        // A named, empty shader that stands in for the real one. Material and the Vision and HUD
        // shaders are built from it.
        Shader shader = new Shader();
        shader.name = name + " (placeholder)";
        return shader;
    }

    public static Material Material(string name)
    {
        Material material = new Material(Shader(name));
        material.name = name + " (placeholder)";
        return material;
    }

    // ------------------------------------------------------------------ helicopter
    /// The gameplay helicopter prefab: body, trigger collider and rigidbody on the Helicopter layer, models, dust,
    /// detection zone, gun, missile launcher, flares, effects, sounds and the camera's focal points.
    public static Helicopter Helicopter(string name)
    {
        int layer = LayerMask.NameToLayer("Helicopter");
        GameObject root = new GameObject(name);
        root.layer = layer;
        // The body box is a trigger, 1.2 wide, 0.8 high and 2.4 long, raised 0.4 so its base sits
        // at the root. Hits reach the helicopter as trigger events rather than physical contact.
        Box(root, new Vector3(0f, 0.4f, 0f), new Vector3(1.2f, 0.8f, 2.4f), true);
        // A helicopter's mass: a missile's push (Helicopter.OnTriggerEnter) nudges it instead of flinging it away.
        Body(root, true).mass = 100f;
        Helicopter helicopter = root.AddComponent<Helicopter>();
        // The helicopter starts landed, which matches End's StartState for every level.
        helicopter.FlyingStatus = FlyingState.Landed;
        helicopter.CanStrafe = true;
        helicopter.MaxTilt = 0f;
        helicopter.FlaresSupported = true;
        helicopter.SecondaryWeaponTargeting = global::Helicopter.SecondaryWeaponTargetingType.Target;
        helicopter.Model = Mesh("Model", root.transform, Vector3.zero).gameObject;
        MeshRenderer wreckage = Mesh("WreckageModel", root.transform, Vector3.zero);
        // The wreckage starts hidden; Model is the mesh shown at first.
        wreckage.enabled = false;
        helicopter.WreckageModel = wreckage.gameObject;

        GameObject dust = Node("Dust", root.transform, Vector3.zero);
        // Dust loops (duration 0) and does not play on wake.
        Particles(dust, 0f);
        dust.AddComponent<Dust>();

        // Radius 5, on the detection layer that BeginScene keeps clear of missiles and enemy fire.
        // Enemy zones built by Turret reach 9.
        GameObject zone = Node("DetectionZone", root.transform, Vector3.zero);
        zone.layer = LayerMask.NameToLayer(DetectionLayer);
        Sphere(zone, 5f, true);
        zone.AddComponent<DetectionZone>().DetectionSound = Globals.Clip("Detected");

        // The gun sits 1.3 ahead on the helicopter's own layer, so BeginScene's matrix stops its
        // own rounds from striking the body.
        GameObject gun = Node("PrimaryWeapon", root.transform, new Vector3(0f, 0.2f, 1.3f));
        gun.layer = layer;
        // The tracers are a 0.2 s one-shot system thrown at speed 60. The weapon uses them as its
        // distance effect.
        ParticleSystem tracers = Particles(gun, 0.2f);
        tracers.startSpeed = 60f;
        ParticleWeapon primary = gun.AddComponent<ParticleWeapon>();
        primary.Range = 8f;
        // A reload of 0.15 s allows about 6.7 shots a second while the fire is held (SingleShot
        // false), within a range of 8.
        primary.ReloadTime = 0.15f;
        primary.SingleShot = false;
        primary.FireAudio = Globals.Clip("MiniGun");
        primary.HitEffect = Effect("GunHit", 0.3f);
        primary.DistanceEffects = new ParticleSystem[] { tracers };
        helicopter.PrimaryWeapon = primary;

        GameObject launcher = Node("SecondaryWeapon", root.transform, new Vector3(0f, -0.3f, 1.6f));
        // On the projectile layer, so the helicopter's missiles ignore the helicopter, each other
        // and the detection zones.
        launcher.layer = LayerMask.NameToLayer("HelicopterProjectile");
        ProjectileWeapon secondary = launcher.AddComponent<ProjectileWeapon>();
        secondary.Range = 14f;
        secondary.ReloadTime = 1f;
        // Starts full: 4 of 4 missiles, one a second, reaching 14.
        secondary.Ammo = 4;
        secondary.MaxAmmo = 4;
        secondary.FireAudio = Globals.Clip("MissileLaunch");
        // Each helicopter prefab gets its own missile prefab named name + "Missile": speed 12,
        // damage 50, radius 2. That damage exceeds UnitHealth (15) and equals FriendlyHealth (50).
        secondary.Munition = Missile(name + "Missile", Projectile.ProjectileType.Seeking, 12f, 50, 2f);
        helicopter.SecondayWeapon = secondary;

        // Built by hand rather than through Effect, so the 1.5 trigger sphere and Flares component
        // are on the object before Engine.Asset receives it. The 2 s one-shot particles carry
        // ExplosionCull, as Effect would add.
        GameObject flares = new GameObject("Flares");
        Particles(flares, 2f).playOnAwake = true;
        flares.AddComponent<ExplosionCull>();
        Sphere(flares, 1.5f, true);
        flares.AddComponent<Flares>();
        helicopter.FlaresEffect = Engine.Asset(flares);
        helicopter.FlaresSound = Globals.Clip("Flares");

        // The three smoke effects and LockOn loop (0); only the explosion is a 2 s one-shot.
        helicopter.SmokeEffect = Effect("Smoke", 0f);
        helicopter.DenseSmokeEffect = Effect("DenseSmoke", 0f);
        helicopter.FireSmokeEffect = Effect("FireSmoke", 0f);
        helicopter.SmokeOffset = new Vector3(0f, 0.5f, -0.5f);
        helicopter.LockOnEffect = Effect("LockOn", 0f);
        helicopter.ExplosionEffect = Effect("HelicopterExplosion", 2f);
        helicopter.ExplosionSound = Globals.Clip("HelicopterExplosion");
        helicopter.HoverSound = Globals.Clip("Hover");
        helicopter.LandedSound = Globals.Clip("Idle");
        helicopter.LockOnAudio = Globals.Clip("LockOn");

        // Plain nodes with no components. Min sits at the root and Max 4 units ahead.
        Node("CameraFocalPoint", root.transform, Vector3.zero);
        Node("CameraFocalPointMin", root.transform, Vector3.zero);
        Node("CameraFocalPointMax", root.transform, new Vector3(0f, 0f, 4f));
        // The value Engine.Asset returns is not used; the Helicopter component on root is returned
        // instead.
        Engine.Asset(root);
        return helicopter;
    }

    /// A missile prefab: a trigger with a kinematic body that explodes where it enters another collider.
    public static Projectile Missile(string name, Projectile.ProjectileType type, float speed, int damage, float radius)
    {
        // The missile is a 0.2 trigger sphere with a kinematic body so its trigger events fire. It
        // is never given a layer here.
        GameObject missile = new GameObject(name);
        Sphere(missile, 0.2f, true);
        Body(missile, true);
        Projectile projectile = missile.AddComponent<Projectile>();
        projectile.TypeOfProjectile = type;
        projectile.Speed = speed;
        projectile.Damage = damage;
        projectile.Radius = radius;
        // Each missile prefab has its own one-shot hit effect (1 s) named name + "Explosion".
        projectile.HitEffect = Effect(name + "Explosion", 1f);
        GameObject trail = Node("Trail", missile.transform, Vector3.zero);
        // The trail loops from wake, so it follows the missile for its whole flight.
        Particles(trail, 0f).playOnAwake = true;
        Engine.Asset(missile);
        return projectile;
    }

    // ------------------------------------------------------------------ special weapons
    public static SpecialWeaponDetails[] SpecialWeapons()
    {
        // The entries are in the same order as LevelScenes.SpecialWeaponNames and the index passed
        // to Special<T>. Where arrays have four entries they rise, e.g. Predator damage 150 to 400
        // with radius 3 to 5. EMP deals 0 and only its time grows, 4 to 8. Only the airstrike has
        // a count above 1, from 2 to 5.
        return new SpecialWeaponDetails[]
        {
            Details(Unit.Emp, "EMP", "Freezes every vehicle for a while.", new int[] { 0 }, new float[] { 0f }, new float[] { 4f, 5f, 6f, 8f }, new int[] { 1 }),
            Details(Unit.PredatorMissile, "Predator Missile", "Guide a missile from the sky.", new int[] { 150, 200, 300, 400 }, new float[] { 3f, 3.5f, 4f, 5f }, new float[] { 0f }, new int[] { 1 }),
            Details(Unit.PrecisionAirstrike, "Precision Airstrike", "Mark targets for a bomber.", new int[] { 150, 200, 300, 400 }, new float[] { 3f, 3.5f, 4f, 5f }, new float[] { 0f }, new int[] { 2, 3, 4, 5 }),
            Details(Unit.Warthog, "Warthog", "Draw a strafing run.", new int[] { 60, 80, 100, 150 }, new float[] { 1.5f, 2f, 2.5f, 3f }, new float[] { 0f }, new int[] { 1 }),
            Details(Unit.Reaper, "Reaper", "A drone strikes what you detect.", new int[] { 50, 75, 100, 150 }, new float[] { 2f, 2.5f, 3f, 3.5f }, new float[] { 8f, 10f, 12f, 15f }, new int[] { 1 }),
        };
    }

    private static SpecialWeaponDetails Details(Unit unit, string title, string description, int[] damage, float[] radius, float[] time, int[] count)
    {
        // The given arrays are stored as they are, not copied.
        SpecialWeaponDetails details = new SpecialWeaponDetails();
        details.UnitType = unit;
        details.Title = title;
        details.Description = description;
        details.Damage = damage;
        details.Radius = radius;
        details.TimeLength = time;
        details.Count = count;
        return details;
    }

    // ------------------------------------------------------------------ units
    /// A destructible on the given layer: collider, model, wreckage, explosion and smoke.
    public static T MakeUnit<T>(string name, string key, Vector3 position, string layer, int score) where T : Destructible
    {
        GameObject go = Node(name, null, position);
        go.layer = LayerMask.NameToLayer(layer);
        // A solid 1.6 × 1.2 × 1.6 box raised 0.5, unlike the trigger colliders of pads and
        // beacons.
        Box(go, new Vector3(0f, 0.5f, 0f), new Vector3(1.6f, 1.2f, 1.6f), false);
        T unit = go.AddComponent<T>();
        // Health is chosen by comparing the layer name: "Friendly" gives 50 and any other layer,
        // "Enemy" included, gives 15.
        unit.Health = layer == "Friendly" ? FriendlyHealth : UnitHealth;
        unit.ChallengeKey = key;
        unit.Score = score;
        unit.Model = Mesh("Model", go.transform, Vector3.zero).gameObject;
        MeshRenderer wreckage = Mesh("Wreckage", go.transform, Vector3.zero);
        wreckage.enabled = false;
        unit.WreckageModel = wreckage.gameObject;
        // These shared effects come from BeginScene; a unit built before it has run gets nulls.
        unit.ExplosionEffect = ms_explosion;
        unit.ExplosionSound = Globals.Clip("Explosion");
        unit.SmokeEffect = ms_smoke;
        unit.EmpEffect = ms_empEffect;
        // `as` yields null for a plain Destructible, and Unity's bool conversion then skips the
        // block. Every Navigable leaves here with an empty, non-null route, which Vehicle replaces
        // only when given points.
        Navigable navigable = unit as Navigable;
        if (navigable)
        {
            navigable.NavigationPoints = new NavPoint[0];
        }
        return unit;
    }

    public static Destructible Building(string name, Vector3 position, string layer, int score)
    {
        // A building uses its name as its challenge key, e.g. "Bunker".
        return MakeUnit<Destructible>(name, name, position, layer, score);
    }

    /// A vehicle that drives the route in order (NavMeshAgent), pressing on when detected; the kinematic body lets
    /// static zones see it.
    public static T Vehicle<T>(string name, string key, Vector3 position, string layer, int score, NavPoint[] route, float speed) where T : Navigable
    {
        T vehicle = MakeUnit<T>(name, key, position, layer, score);
        // Added to every vehicle, whether or not it moves.
        Body(vehicle.gameObject, true);
        Particles(Node("Dust", vehicle.transform, Vector3.zero), 0f);
        // With an empty route there is no NavMeshAgent, the speed is ignored and the navigation
        // and action types stay at their defaults. The Depot (ms_noRoute, speed 0) takes this
        // path.
        if (route.Length > 0)
        {
            vehicle.TypeOfNavigation = Navigable.NavigationType.Normal;
            vehicle.TypeOfAction = Navigable.ActionType.Progress;
            vehicle.NavigationPoints = route;
            NavMeshAgent agent = vehicle.gameObject.AddComponent<NavMeshAgent>();
            agent.speed = speed;
            // The agent counts a point as reached within 0.5 units.
            agent.stoppingDistance = 0.5f;
        }
        return vehicle;
    }

    /// An attacker with a turret, a gun (or a missile launcher) and a detection zone that finds its enemies.
    public static Attacker Turret(string name, Vector3 position, int score, bool missiles, NavPoint[] route)
    {
        // The challenge key is "Launcher" or "Turret". The drive speed is 1.5 when a route is
        // given.
        Attacker attacker = Vehicle<Attacker>(name, missiles ? "Launcher" : "Turret", position, "Enemy", score, route, 1.5f);
        // Turrets with a route chase; stationary ones pause. For example, Raider chases and
        // AntiAircraftGun pauses.
        attacker.TypeOfAttacker = route.Length > 0 ? Attacker.AttackerType.Chase : Attacker.AttackerType.Pause;
        attacker.RotationSpeed = 120f;
        attacker.MinAngleForAttack = 15f;
        // The turret node sits 1 unit up. The barrel sits 0.3 above it and 0.9 ahead, on the
        // enemy-fire layer so its shots pass through the Enemy layer.
        attacker.Turret = Node("Turret", attacker.transform, new Vector3(0f, 1f, 0f)).transform;
        GameObject barrel = Node("Barrel", attacker.Turret, new Vector3(0f, 0.3f, 0.9f));
        barrel.layer = LayerMask.NameToLayer(EnemyFireLayer);
        if (missiles)
        {
            ProjectileWeapon launcher = barrel.AddComponent<ProjectileWeapon>();
            // Fires the scene's shared enemy missile every 6 s within 15. Built before BeginScene
            // has run, the launcher would get a null munition.
            launcher.Range = 15f;
            launcher.ReloadTime = 6f;
            launcher.Munition = ms_enemyMissile;
            launcher.FireAudio = Globals.Clip("EnemyMissile");
            attacker.TurretWeapon = launcher;
        }
        else
        {
            // Enemy rounds fly at 20 in 0.2 s bursts, a third of the helicopter's tracer speed.
            Particles(barrel, 0.2f).startSpeed = 20f;
            ParticleWeapon gun = barrel.AddComponent<ParticleWeapon>();
            gun.Range = 10f;
            gun.ReloadTime = 1f;
            // 4 damage a second at 0.6 accuracy within 10. The DistanceEffects array is empty but
            // not null.
            gun.Damage = 4;
            gun.Accuracy = 0.6f;
            gun.SingleShot = false;
            gun.HitEffect = ms_sparks;
            gun.FireAudio = Globals.Clip("AntiAircraft");
            gun.DistanceEffects = new ParticleSystem[0];
            attacker.TurretWeapon = gun;
        }

        GameObject zone = Node("DetectionZone", attacker.transform, Vector3.zero);
        zone.layer = LayerMask.NameToLayer(DetectionLayer);
        // Radius 9, wider than the helicopter's 5. No detection sound is set.
        Sphere(zone, 9f, true);
        zone.AddComponent<DetectionZone>();
        return attacker;
    }

    public static NavPoint[] Route(string name, params Vector3[] points)
    {
        // Each point gets its own root NavPoint named with a 1-based suffix, e.g. "RaidPoint" with
        // three points gives RaidPoint1 to RaidPoint3. No points give an empty array.
        NavPoint[] route = new NavPoint[points.Length];
        for (int i = 0; i < points.Length; ++i)
        {
            route[i] = Node(name + (i + 1), null, points[i]).AddComponent<NavPoint>();
        }
        return route;
    }

    public static LandingZone Pad(string name, Vector3 position, Provision provisions, bool isBase)
    {
        GameObject go = Node(name, null, position);
        // A 6 × 2 × 6 trigger centred on the position, half of it below the ground.
        Box(go, Vector3.zero, new Vector3(6f, 2f, 6f), true);
        LandingZone zone = go.AddComponent<LandingZone>();
        zone.ProvisionsProvided = provisions;
        zone.IsBase = isBase;
        return zone;
    }

    /// A beacon to fly through at flight height.
    public static FlightBeacon Beacon(string name, Vector3 position)
    {
        GameObject go = Node(name, null, position);
        // A trigger sphere of radius 1. The flash loops but does not play on wake.
        Sphere(go, 1f, true);
        FlightBeacon beacon = go.AddComponent<FlightBeacon>();
        beacon.FlashingComponent = Particles(Node("Flash", go.transform, Vector3.zero), 0f);
        beacon.HitAudio = Globals.Clip("Beacon");
        return beacon;
    }

    /// Items start off and come on when a mission activates the zone.
    public static TriggerZone Zone(string name, params GameObject[] items)
    {
        // The zone sits at the origin. The items array is kept as given.
        TriggerZone zone = Node(name, null, Vector3.zero).AddComponent<TriggerZone>();
        zone.Items = items;
        return zone;
    }
}
