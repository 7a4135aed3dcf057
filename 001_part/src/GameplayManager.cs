/*
 * Runs one gameplay level as a scene-wide controller. On wake it records itself in a static field,
 * spawns the player's helicopter and gathers the scene's zones, destructibles, weapons, missions
 * and HUD into pause and damage lists. It also subscribes to input, gamepad, mission, helicopter
 * and area events. Input handlers turn clicks, holds and sticks into helicopter orders only while
 * m_allowedInput is true, which status changes, the kill camera and special weapons switch on and
 * off. Status moves from Start to Playing on the first input, runs the missions in array order,
 * then ends in ReturnToBase or GameOver, where score and playing time go to the level record. Many
 * static members reach other components through the recorded instance, so they need Awake to have
 * run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("ElnoTec/Managers/Gameplay")]
[NTExposedClass("Gameplay Manager")]
public class GameplayManager : MonoBehaviour {
    #region Definitions

    private const float k_destructibleCutOffDistance = 5f;
    private const float k_holdTime = 0.1f;
    /// <summary>
    /// Seconds the held pointer must stay over the same active landing zone, while flying, before
    /// FixedUpdate orders a landing there.
    /// </summary>
    private const float k_landingTimeRequired = 4.0f;

    /// <summary>
    /// Layer names are resolved once in Awake into the static layer ids below.
    /// </summary>
    private const string k_friendlyKey = "Friendly";
    private const string k_helicopterKey = "Helicopter";
    private const string k_helicopterProjectileKey = "HelicopterProjectile";
    private const string k_enemyKey = "Enemy";

    /// <summary>
    /// The single active manager, set in Awake; static accessors and methods go through it, and
    /// those without a null check need a manager to exist.
    /// </summary>
    private static GameplayManager	ms_gameplayManger = null;
    /// <summary>
    /// Layer ids stay -1 until Awake resolves them; NameToLayer also returns -1 for a layer name
    /// that is not defined.
    /// </summary>
    private static int				ms_friendlyLayer = -1;
    private static int				ms_helicopterLayer = -1;
    private static int				ms_helicopterProjectileLayer = -1;
    private static int				ms_enemyLayer = -1;

    private bool    m_paused = false;
    
    /// <summary>
    /// Absolute Time.time deadline after which staying in a banned area ends the game; null while
    /// outside one.
    /// </summary>
    private float?  m_bannedAreaTimer = null;
    private float?  m_gameTimer = null;

    /// <summary>
    /// Seconds of unpaused play, accumulated in Update, handed to the level record at game over and
    /// cleared on reset.
    /// </summary>
    private float   m_playingTime;
    /// <summary>
    /// Index of the next mission to start; PlayNextMission reads it and then increments it, so it
    /// moves past Missions.Length once every mission has succeeded.
    /// </summary>
    private int		m_missionIndex = 0;
    private int		m_score = 0;
    private int		m_kills = 0;
    /// <summary>
    /// Kills since the last special weapon finished; it rises with m_kills but is cleared on its
    /// own, and both values go out through OnKillsUpdated.
    /// </summary>
    private int		m_specialWeaponsKills;
    /// <summary>
    /// Landing deadline and the zone it belongs to, used by the hold-to-land logic in FixedUpdate;
    /// both are null while the pointer is outside every active zone.
    /// </summary>
    private float?  m_landingTimer;
    private LandingZone m_landingZone;
    /// <summary>
    /// True between a hold and its release, and only set while input is allowed; FixedUpdate steers
    /// on every physics step while it is true.
    /// </summary>
    private bool    m_mouseDown = false;

    /// <summary>
    /// Gate for all helicopter control: on when play starts, after the kill camera and after a
    /// special weapon; off at game over, on reset, during the kill camera, while a special weapon
    /// runs and during automatic return to base.
    /// </summary>
    private bool    m_allowedInput;

    /// <summary>
    /// Sampled once in Start; analog steering in FixedUpdate happens only if a joystick was present
    /// at that moment.
    /// </summary>
    private bool    m_isJoystick;

    private AudioSource m_bannedAreaAudio;
    private AudioSource m_missileExplodeAudio;

    private Helicopter              m_helicopter;
    private HelicopterShadow        m_helicopterShadow;
    private LandingZone[]           m_landingZones;
    private LandingZone                  m_base = null;
    private Destructible[]          m_destructibles;
    private Weapon[]                m_weapons;
    private AimPoint                m_aimPoint;
    private TriggerZone[]           m_triggerZones;
    private Tutorial[]              m_tutorials;
    private RadioTransmission[]     m_radioTransmissions;
    private IntelMarker[]           m_intelMarkers;
    private DownForceEffect[]       m_trees;
    private FlightBeacon[]          m_flightBeacons;
    private HudManager              m_hudManager;
    
    /// <summary>
    /// Everything that must follow pause, resume and slow motion, filled in Awake and walked by
    /// Pause, Resume, StartSlowMo and EndSlowMo; projectiles are found fresh by a scene search each
    /// time instead.
    /// </summary>
    private List<IPausable>         m_pauseables = new List<IPausable>();
    /// <summary>
    /// Targets that Explosion considers: the spawned helicopter plus each Destructible found at
    /// wake.
    /// </summary>
    private List<IDamagable>        m_damagable = new List<IDamagable>();

    /// <summary>
    /// Special weapons keyed by GameObject name; names must be unique, since Dictionary.Add in
    /// Awake throws on a duplicate key.
    /// </summary>
    private Dictionary<string, SpecialWeapon> m_specialWeaponsReference = new Dictionary<string, SpecialWeapon>();

    private ChallengeRecorder       m_challengeRecorder;

    /// <summary>
    /// Absolute Time.time at which the kill camera switches off; null when it is not showing.
    /// </summary>
    private float?                  m_killCameraTimer;

    /// <summary>
    /// Played one at a time in array order, each started when the previous one succeeds; the array
    /// is also added to the pause list.
    /// </summary>
    [NTExposedArrayProperty("Add the missions here in order")]
    public Mission[]                Missions;

    /// <summary>
    /// When true, destroying a non-enemy subtracts its score; when false such a loss adds zero.
    /// </summary>
    [NTExposedArrayProperty("When a friendly is destroyed their score will be removed from the total")]
    public bool                     AllowNegativeScoring = false;

    [NTExposedArrayProperty("The menu scene to boot on exit")]
    public string                   MenuScene = "Menu";

    [NTExposedArrayProperty("Once all missions are done this flag will either finish the game then or wait till the player returns to base")]
    public bool                     ReturnToBase = true;

    #endregion

    #region Helpers

    public static Action<GameStatus>    OnStateChanged = delegate { };
    public static Action<LandingZone>   OnReturnBase = delegate { };

    public static Action<int, int>      OnScoreUpdated = delegate { };
    public static Action<int, int>      OnKillsUpdated = delegate { };

    public static Action                OnEmpUsed = delegate { };
    public static Action<Unit>          OnSpecialWeaponUsed = delegate { };

    /// <summary>
    /// Written only by ChangeGameStatus, after that method's side effects and before OnStateChanged
    /// is raised.
    /// </summary>
    public GameStatus       Status { get; protected set; }
    /// <summary>
    /// Counts ReturnToBase as playing as well as Playing; false when no manager exists.
    /// </summary>
    public static bool      IsPlaying { get { return ms_gameplayManger != null ? ms_gameplayManger.Status == GameStatus.Playing || ms_gameplayManger.Status == GameStatus.ReturnToBase : false; } }
    public static bool      IsNightTime { get { return ms_gameplayManger != null ? ms_gameplayManger.TimeOfDay == TimeOfDayState.Night: false; } }

    public static bool      IsTutorial { get; protected set; }

    /// <summary>
    /// Current slow-motion factor, or null at normal speed; set by StartSlowMo and cleared by
    /// EndSlowMo, Awake and Reset.
    /// </summary>
    public static float?    SlowMotionFactor { get; protected set; }

    public static float     PlayingTime { get { return ms_gameplayManger != null ? ms_gameplayManger.m_playingTime : 0f; } }

    /// <summary>
    /// Seconds left before the banned area ends the game, computed as deadline minus now, or 0
    /// outside; for example, entering at Time.time 10 with BannedAreaTime 4 reads 4 at entry and
    /// 1.5 at 12.5.
    /// </summary>
    public static float     BannedAreaTimer { get { return ms_gameplayManger != null && ms_gameplayManger.m_bannedAreaTimer.HasValue ? ms_gameplayManger.m_bannedAreaTimer.Value - Time.time : 0f; } }

    public static int       HelicopterLayer { get { return ms_helicopterLayer; } }

    #endregion

    #region Simple Config

    [NTExposedProperty("Starting state for the helicopter")]
    public FlyingState	StartState = FlyingState.Landed;

    [NTExposedProperty("The starting position for the helicopter")]
    public Vector3		StartPosition = Vector3.zero;

    [NTExposedProperty("The starting rotation for the helicopter")]
    public Vector3      StartRotation = Vector3.zero;

    [NTExposedProperty("Time of day the gameplay will take place in")]
    public TimeOfDayState TimeOfDay = TimeOfDayState.Day;

    [NTExposedProperty("Environment effect to use for level")]
    public GameObject   EnvironmentEffect;
    [NTExposedProperty("Scaling used for environment effects (360,360,360)")]
    public Vector3      EnvironmentScaling = Vector3.one;

    /// <summary>
    /// Used for special weapons and for StartSlowMotion without a factor; passed to every
    /// pausable's Slow and to projectiles.
    /// </summary>
    [NTExposedProperty("The amount that everything slows when in slowmo (special weapon camera mode for example)")]
    public float        SlowMoFactor = 0.1f;

    [NTExposedProperty("The length of time the kill camera comes on for")]
    public float        KillCameraTime = 2f;
    [NTExposedProperty("The speed of time during kill camera")]
    public float        KillSlowMoFactor = 0.5f;

    [NTExposedProperty("The time allowed in a banned area before game over")]
    public float        BannedAreaTime = 4.0f;

    [NTExposedProperty("The sound played when out of bounds")]
    public AudioClip    BannedAreaAudio;

    [NTExposedProperty("The sound played when a missile explodes")]
    public AudioClip    MissileExplosionAudio;

    [NTExposedProperty("[DEBUG] Gives you infinite missiles")]
    public bool DebugInfiniteMissiles = false;

    [NTExposedProperty("[DEBUG] Makes you invicible")]
    public bool DebugInvicible = false;

    /// <summary>
    /// Acts once: Update clears it after asking the HUD to turn killstreaks on.
    /// </summary>
    [NTExposedProperty("[DEBUG] Keeps the killstreaks on constantly")]
    public bool DebugKillstreaksOn = false;
    #endregion

    #region Default Unity Functions

    /// <summary>
    /// The instance and layer ids are set first so that later steps and other components can use
    /// the statics, and the helicopter is spawned before it joins the pause and damage lists.
    /// </summary>
    private void Awake() {
        ms_gameplayManger = this;

        // Clears slow-motion state kept in statics from an earlier scene and puts projectile speed
        // back to normal.
        SlowMotionFactor = null;
        Projectile.SlowAll(1f);

        // Scenes whose name starts with Tutorial count as tutorials.
        IsTutorial = Application.loadedLevelName.StartsWith("Tutorial");

        ms_friendlyLayer = LayerMask.NameToLayer(k_friendlyKey);
        ms_helicopterLayer = LayerMask.NameToLayer(k_helicopterKey);
        ms_helicopterProjectileLayer = LayerMask.NameToLayer(k_helicopterProjectileKey);
        ms_enemyLayer = LayerMask.NameToLayer(k_enemyKey);

        // Spawns the gameplay prefab of the helicopter that GameState reports as active, at the
        // configured start position and rotation.
        m_helicopter = (Helicopter)Instantiate(MonoGlobalSingleton<GameState>.Instance.GetActiveHelicopter().GameplayHelicopter, StartPosition, Quaternion.Euler(StartRotation));
        m_helicopter.FlyingStatus = StartState;
        m_helicopterShadow = FindObjectOfType<HelicopterShadow>();

        // The challenge recorder is added at runtime; ChangeGameStatus evaluates it at game over
        // and Reset clears it.
        m_challengeRecorder = gameObject.AddComponent<ChallengeRecorder>();
        m_pauseables.Add(m_challengeRecorder);

        Helicopter.OnStatusChanged		+= HelicopterStateChangedEvent;
        Helicopter.OnLockedOnStarted	+= HelicopterLockedOnStartedEvent;
        Helicopter.OnLockedOnFinished	+= HelicopterLockedOnFinishedEvent;

        m_pauseables.Add(m_helicopter);
        m_damagable.Add(m_helicopter);

        m_aimPoint = FindObjectOfType<AimPoint>();
        m_pauseables.Add(m_aimPoint);

        // Only the first zone flagged as base is kept; with none, OnReturnBase is not raised and
        // AutomaticallyReturnToBase does not land.
        m_landingZones = FindObjectsOfType<LandingZone>();
        foreach (LandingZone zone in m_landingZones) {
            if (zone.IsBase) {
                m_base = zone;
                break;
            }
        }

        LandingZone.OnHelicopterLanded += HelicopterLandedInZoneEvent;
        LandingZone.OnHelicopterTakenOff += HelicopterTakenOffInZoneEvent;

        m_pauseables.AddRange(m_landingZones);

        m_trees = FindObjectsOfType<DownForceEffect>();
        m_pauseables.AddRange(m_trees);

        m_destructibles = FindObjectsOfType<Destructible>();
        m_pauseables.AddRange(m_destructibles);
        m_damagable.AddRange(m_destructibles);

        m_weapons = FindObjectsOfType<Weapon>();
        m_pauseables.AddRange(m_weapons);

        m_flightBeacons = FindObjectsOfType<FlightBeacon>();

        // Missions come from the inspector array rather than a scene search, so only the listed
        // missions pause and run.
        m_pauseables.AddRange(Missions);

        m_triggerZones = FindObjectsOfType<TriggerZone>();
        m_tutorials = FindObjectsOfType<Tutorial>();
        m_radioTransmissions = FindObjectsOfType<RadioTransmission>();
        m_intelMarkers = FindObjectsOfType<IntelMarker>();

        // Each special weapon is indexed by name and hooked so that its start and finish drive
        // slow motion, the killstreak marker and input.
        SpecialWeapon[] specialWeapons = FindObjectsOfType<SpecialWeapon>();
        m_pauseables.AddRange(specialWeapons);
        foreach(SpecialWeapon weapon in specialWeapons) {
            m_specialWeaponsReference.Add(weapon.name, weapon);
            weapon.OnFinished += SpecialWeaponFinishedEvent;
            weapon.OnStarted += SpecialWeaponStartedEvent;
        }

        m_hudManager = FindObjectOfType<HudManager>();
        m_hudManager.transform.position = StartPosition;
        m_pauseables.Add(m_hudManager);

        KillStreakHudManager.OnSpecialWeaponExit += SpecialWeaponExitedEvent;

        // Adds an InputManager only when the scene has none, so the static input events below have
        // a source.
        if (!FindObjectOfType<InputManager>()) {
            gameObject.AddComponent<InputManager>();
        }

        InputManager.OnClick		+= InputClickEvent;
        InputManager.OnDoubleClick	+= InputDoubleClickEvent;
        InputManager.OnHeld			+= InputHeldEvent;
        InputManager.OnHeldReleased += InputHeldReleasedEvent;
        InputManager.OnPause		+= PauseEvent;

        // Gamepad Start and the InputManager pause event both toggle pause through PauseEvent.
        GamePad.OnBack				+= BackEvent;
        GamePad.OnStart				+= PauseEvent;
        GamePad.OnAlt0				+= Alt0Event;
        GamePad.OnAlt1				+= Alt1Event;
        GamePad.OnAlt2				+= Alt2Event;
        GamePad.OnAlt3				+= Alt3Event;
        GamePad.OnLeftShoulderDown	+= LeftShoulderEvent;
        GamePad.OnRightShoulderDown += RightShoulderEvent;
        GamePad.OnLeftTrigger		+= LeftTriggerEvent;
        GamePad.OnRightTriggerDown  += RightTriggerDownEvent;
        GamePad.OnMoveStick			+= MoveStickEvent;
        GamePad.OnLookStick			+= LookStickEvent;

        BannedArea.OnBannedAreaEntered += BannedAreaEnteredEvent;
        BannedArea.OnBannedAreaExited += BannedAreaExitedEvent;

        Mission.OnMissionFailed     += MissionFailedEvent;
        Mission.OnMissionSucceeded  += MissionSucceededEvent;
        Mission.OnMissionStarted    += MissionStartedEvent;

        Destructible.OnDestructibleDestroyed += DestructibleDestroyedEvent;

        Projectile.OnExplode        += ProjectileExplosion;

        // The banned-area warning and missile explosion sounds each get their own source on this
        // object.
        m_bannedAreaAudio = NTAudioHelper.AddAudioSource(gameObject, BannedAreaAudio, true, false);

        m_missileExplodeAudio = NTAudioHelper.AddAudioSource(gameObject, MissileExplosionAudio, false, false);

        // Night levels drop the Shadow layer from the main camera's culling mask.
        if (TimeOfDay == TimeOfDayState.Night) {
            Camera.main.cullingMask -= 1 << LayerMask.NameToLayer("Shadow");
        }

        // The optional environment effect follows the camera by being parented to it, scaled by
        // EnvironmentScaling.
        if (EnvironmentEffect) {
            GameObject environmentAdditions = (GameObject)Instantiate(EnvironmentEffect);
            environmentAdditions.transform.parent = Camera.main.transform;
            environmentAdditions.transform.localScale = EnvironmentScaling;
        }
    }

    /// <summary>
    /// Runs after every Awake, so the debug flags reach the spawned helicopter; beacons start
    /// hidden and the game waits in Start status for the first input.
    /// </summary>
    private void Start() {
        if (DebugInfiniteMissiles) { m_helicopter.DebugInifiniteMissiles(); }
        if (DebugInvicible) { m_helicopter.DebugMakeInvicible(); }

        foreach (FlightBeacon beacon in m_flightBeacons) {
            beacon.gameObject.SetActive(false);
        }

        ChangeGameStatus(GameStatus.Start);

        m_isJoystick = GamePad.IsJoystickPresent;
    }

    /// <summary>
    /// Puts the level back in its Start state without reloading the scene: it resumes first so
    /// pausables are not left paused, resets each object group, destroys every live projectile and
    /// leaves input off until the next input starts play.
    /// </summary>
    public void Reset() {
        if (m_paused) {
            Resume();
        }
        
        SlowMotionFactor = null;

        m_challengeRecorder.Reset();
        InputManager.Instance.Reset();

        m_gameTimer = null;

        m_bannedAreaTimer = null;

        // Restarts the mission sequence from the first mission.
        m_missionIndex = 0;
        ClearScore();
        ClearKills();
        m_playingTime = 0;
        m_helicopter.Reset(null, null, null);
        m_helicopterShadow.Reset();
        m_aimPoint.Reset();

        foreach(FlightBeacon beacon in m_flightBeacons) {
            beacon.gameObject.SetActive(false);
        }

        foreach (LandingZone zone in m_landingZones) {
            zone.Reset();
        }

        foreach (Destructible destructible in m_destructibles) {
            destructible.Reset(null, null);
        }

        foreach (Weapon weapon in m_weapons) {
            weapon.Reset();
        }

        // The static projectile speed is reset before the live projectiles are destroyed.
        Projectile.SlowAll(1f);
        foreach (Projectile projectile in FindObjectsOfType<Projectile>()) {
            Destroy(projectile.gameObject);
        }

        foreach (Mission mission in Missions) {
            mission.Reset();
        }

        foreach (Tutorial tutorial in m_tutorials) {
            tutorial.Reset();
        }

        foreach (RadioTransmission radioTransmission in m_radioTransmissions) {
            radioTransmission.Reset();
        }

        foreach (IntelMarker marker in m_intelMarkers) {
            marker.Reset();
        }

        foreach (DownForceEffect downForce in m_trees) {
            downForce.Reset();
        }

        foreach (TriggerZone trigger in m_triggerZones) {
            trigger.Reset();
        }
        
        m_hudManager.Reset();

        if (m_bannedAreaAudio) { m_bannedAreaAudio.Stop(); }

        // Back in Start, the next click, hold, stick movement or face button begins play and
        // starts mission 0 again.
        ChangeGameStatus(GameStatus.Start);

        // Set after the status change, since only entering Playing turns input back on.
        m_allowedInput = false;
    }

    public static void ResetGame() {
        ms_gameplayManger.Reset();
    }

    /// <summary>
    /// Toggle: pauses when running and resumes when paused.
    /// </summary>
    public static void PauseGame() {
        if (!ms_gameplayManger.m_paused) {
            ms_gameplayManger.Pause();
        } else {
            ms_gameplayManger.Resume();
        }
    }

    /// <summary>
    /// Removes the static event handlers attached in Awake, since static events would otherwise
    /// keep calling into this destroyed instance.
    /// </summary>
    private void OnDestroy() {
        Helicopter.OnStatusChanged      -= HelicopterStateChangedEvent;
        Helicopter.OnLockedOnStarted    -= HelicopterLockedOnStartedEvent;
        Helicopter.OnLockedOnFinished   -= HelicopterLockedOnFinishedEvent;

        LandingZone.OnHelicopterLanded -= HelicopterLandedInZoneEvent;
        LandingZone.OnHelicopterTakenOff -= HelicopterTakenOffInZoneEvent;

        InputManager.OnClick            -= InputClickEvent;
        InputManager.OnDoubleClick      -= InputDoubleClickEvent;
        InputManager.OnHeld             -= InputHeldEvent;
        InputManager.OnHeldReleased     -= InputHeldReleasedEvent;
        InputManager.OnPause            -= PauseEvent;

        GamePad.OnBack                  -= BackEvent;
        GamePad.OnStart                 -= PauseEvent;
        GamePad.OnAlt0                  -= Alt0Event;
        GamePad.OnAlt1                  -= Alt1Event;
        GamePad.OnAlt2                  -= Alt2Event;
        GamePad.OnAlt3                  -= Alt3Event;
        GamePad.OnLeftShoulderDown      -= LeftShoulderEvent;
        GamePad.OnRightShoulderDown     -= RightShoulderEvent;
        GamePad.OnLeftTrigger           -= LeftTriggerEvent;
        GamePad.OnRightTriggerDown      -= RightTriggerDownEvent;
        GamePad.OnMoveStick             -= MoveStickEvent;
        GamePad.OnLookStick             -= LookStickEvent;
        
        Mission.OnMissionFailed         -= MissionFailedEvent;
        Mission.OnMissionSucceeded      -= MissionSucceededEvent;
        Mission.OnMissionStarted        -= MissionStartedEvent;

        BannedArea.OnBannedAreaEntered      -= BannedAreaEnteredEvent;
        BannedArea.OnBannedAreaExited       -= BannedAreaExitedEvent;

        KillStreakHudManager.OnSpecialWeaponExit -= SpecialWeaponExitedEvent;

        Projectile.OnExplode			-= ProjectileExplosion;

        Destructible.OnDestructibleDestroyed -= DestructibleDestroyedEvent;
    }

    private void Update() {
        // One-shot: the flag clears itself after turning killstreaks on in the HUD.
        if (DebugKillstreaksOn) {
            DebugKillstreaksOn = !DebugKillstreaksOn;
            m_hudManager.DebugKillstreaksOn();
        }

        // Escape leaves for the menu scene at once, before any other per-frame work.
        if (NTInput.Escape) {
            ExitGame();
            return;
        }

        // Debug-build keys: keypad plus adds a kill, R resets saved game state and the level, S
        // toggles NGUI sound, and N deals 1000 damage to each enemy-layer destructible.
        if (Debug.isDebugBuild) {
            if (Input.GetKeyDown(KeyCode.KeypadPlus)) {
                AddToKills(1);
            }

            if (Input.GetKeyDown(KeyCode.R)) {
                MonoGlobalSingleton<GameState>.Instance.DebugResetEntireGame();
                Reset();
            }

            if (Input.GetKeyDown(KeyCode.S)) {
                if (NGUITools.soundVolume == 1f) {
                    NGUITools.soundVolume = 0f;
                    Debug.Log("Audio Off");
                } else {
                    NGUITools.soundVolume = 1f;
                    Debug.Log("Audio On");
                }
            }

            if (Input.GetKeyDown(KeyCode.N)) {
                Debug.Log("Debug Nuke");
                foreach (Destructible destructible in m_destructibles) {
                    if (destructible.Layer == ms_enemyLayer) {
                        destructible.Hit(1000, Unit.NA, WeaponType.NA);
                    }
                }
            }
        }

        // Deadlines are stored as absolute Time.time values, so while paused or after game over
        // the game, kill camera and banned area deadlines are pushed forward by each frame's delta.
        // Remaining time therefore stays the same until play resumes.
        if (Status == GameStatus.GameOver || m_paused) {
            if (m_gameTimer.HasValue) { m_gameTimer += Time.deltaTime; }
            if (m_killCameraTimer.HasValue) { m_killCameraTimer += Time.deltaTime; }
            if (m_bannedAreaTimer.HasValue) { m_bannedAreaTimer += Time.deltaTime; }
            return;
        }

        // Runs only while play is live: the kill camera ends once its deadline passes, and a
        // banned-area deadline that passes ends the game.
        if (m_killCameraTimer.HasValue && Time.time > m_killCameraTimer.Value) { SwitchOffKillCamera(); }

        if (m_bannedAreaTimer.HasValue && Time.time > m_bannedAreaTimer.Value) { ChangeGameStatus(GameStatus.GameOver); }
        if (!m_paused) m_playingTime += Time.deltaTime;
    }

    /// <summary>
    /// While a hold is active, each physics step maps the pointer to the ground plane, fires at a
    /// valid destructible under it, runs the hold-to-land countdown when flying, and moves the aim
    /// point and flight target to that point.
    /// </summary>
    private void FixedUpdate() {
        if (m_allowedInput && m_mouseDown) {
            Vector3 location = GroundAtScreenCoord(InputManager.Position);
            Destructible destructible = CheckForDestructible(location);
            if (destructible) {
                m_helicopter.FireWeapon(destructible, false);
            }

            if (m_helicopter.FlyingStatus == FlyingState.Flying) {
                LandingZone currentZone = null;
                // The first active zone whose collider bounds contain the ground point is taken.
                foreach (LandingZone zone in m_landingZones) {
                    if (zone.gameObject.activeSelf) {
                        if (zone.collider.bounds.Contains(location)) {
                            currentZone = zone;
                            break;
                        }
                    }
                }

                // Leaving every zone clears both the timer and the zone, so the landing countdown
                // starts from scratch next time.
                if (currentZone == null) {
                    m_landingTimer = null;
                    m_landingZone = null;
                } else {
                    if (m_landingZone == null) {
                        m_landingZone = currentZone;
                    }

                    if (currentZone == m_landingZone) {
                        // Example: entering a zone at Time.time 20 sets the deadline to 24, and
                        // the helicopter is ordered to land on the first step after 24 if the
                        // pointer is still over that zone.
                        if (!m_landingTimer.HasValue) { m_landingTimer = Time.time + k_landingTimeRequired; }

                        if (Time.time > m_landingTimer.Value) {
                            m_helicopter.LandAt(m_landingZone.transform.position);

                            m_landingTimer = null;
                            m_landingTimer = null;
                            m_landingZone = null;
                        }
                    }
                }
            }

            // The aim point and flight target follow the pointer on every step of the hold.
            m_aimPoint.Place(location);
            m_helicopter.FlyTo(location);
        }

        if (m_allowedInput) {
            // The extra mouse buttons strafe while held, checked on every physics step.
            if (Input.GetKey(KeyCode.Mouse3)) {
                m_helicopter.StrafeLeft();
            }

            if (Input.GetKey(KeyCode.Mouse4)) {
                m_helicopter.StrafeRight();
            }
        }

        // The sticks drive the aim point and the helicopter directly when a joystick was found at
        // Start.
        if (m_allowedInput && m_isJoystick) {
            m_aimPoint.AnalogMove(GamePad.LookStick);
            m_helicopter.AnalogMove(GamePad.MoveStick);
        }
    }

    #endregion

    #region Event Handlers

    private void MissionSucceededEvent(Mission mission) {
        PlayNextMission();
    }

    /// <summary>
    /// Starts Missions[m_missionIndex], or schedules the end-of-missions step once the index equals
    /// the length, and increments the index either way. With 3 missions, Playing starts 0,
    /// successes start 1 and 2, the third success sees 3 and finishes, and a later call finds 4 and
    /// only increments.
    /// </summary>
    private void PlayNextMission() {
        if (m_missionIndex == Missions.Length) {
            StartCoroutine(FinishedMissions());
        } else if (m_missionIndex < Missions.Length) {
            Missions[m_missionIndex].StartMission();
        }

        m_missionIndex++;
    }

    /// <summary>
    /// Half a second after the last mission, either waits for a landing at base or ends the game,
    /// as ReturnToBase selects.
    /// </summary>
    private IEnumerator FinishedMissions() {
        yield return new WaitForSeconds(0.5f);
        if (ReturnToBase) {
            ChangeGameStatus(GameStatus.ReturnToBase);
        } else {
            ChangeGameStatus(GameStatus.GameOver);
        }
    }

    /// <summary>
    /// Only a crucial mission ends the game when it fails.
    /// </summary>
    private void MissionFailedEvent(Mission mission) {
        if (mission.IsCrucial) {
            ChangeGameStatus(GameStatus.GameOver);
        }
    }

    private void MissionStartedEvent(Mission mission) {
    }

    /// <summary>
    /// Adds to both the total and the special-weapon count, and reports both.
    /// </summary>
    private void AddToKills(int value) {
        m_kills += value;
        m_specialWeaponsKills += value;
        OnKillsUpdated(m_kills, m_specialWeaponsKills);
    }

    /// <summary>
    /// Keeps the total and reports 0 as the special count.
    /// </summary>
    private void ClearSpecialKills() {
        m_specialWeaponsKills = 0;
        OnKillsUpdated(m_kills, 0);
    }

    private void ClearKills() {
        m_kills = 0;
        m_specialWeaponsKills = 0;
        OnKillsUpdated(0, 0);
    }

    private void PauseEvent() {
        PauseGame();
    }

    /// <summary>
    /// Back only resumes a paused game; it never pauses.
    /// </summary>
    private void BackEvent() {
        if (m_paused) {
            PauseGame();
        }
    }

    /// <summary>
    /// Loads the configured menu scene through the static instance.
    /// </summary>
    public static void ExitGame() {
        Application.LoadLevel(ms_gameplayManger.MenuScene);
    }

    /// <summary>
    /// The first click in Start only begins play. After that, with input allowed, a click inside a
    /// landing zone's bounds orders a landing there and stops. Otherwise the weapon fires at a
    /// valid destructible under the point when targeting mode is Target, or at the ground point.
    /// </summary>
    private void ProcessClick(bool doubleclick = false) {
        if (Status == GameStatus.Start) {
            ChangeGameStatus(GameStatus.Playing);
            return;
        }

        if (!m_allowedInput) { return; }

        Vector3 position = GroundAtScreenCoord(InputManager.Position);

        // A click over a zone lands at once, without the hold countdown used in FixedUpdate.
        foreach (LandingZone zone in m_landingZones) {
            if (zone.collider.bounds.Contains(position)) {
                m_helicopter.LandAt(zone.transform.position);
                return;   
            }
        }

        if (m_helicopter.SecondaryWeaponTargeting == Helicopter.SecondaryWeaponTargetingType.Target) {
            Destructible destructible = CheckForDestructible(position);
            if (destructible) {
                m_helicopter.FireWeapon(destructible, true);
            } else {
                m_helicopter.FireWeapon(position, true);
            }
        } else {
            m_helicopter.FireWeapon(position, true);
        }
    }

    private void InputClickEvent(Vector3 position) {
        ProcessClick();
    }

    private void InputDoubleClickEvent(Vector3 position) {
        ProcessClick(true);
    }

    /// <summary>
    /// A hold in Start begins play, and since entering Playing enables input, steering starts in
    /// the same call.
    /// </summary>
    private void InputHeldEvent() {
        if (Status == GameStatus.Start) {
            ChangeGameStatus(GameStatus.Playing);
        }

        if (!m_allowedInput) { return; }

        m_mouseDown = true;
    }

    /// <summary>
    /// The hold flag is cleared even while input is off, so steering cannot resume by itself when
    /// input returns.
    /// </summary>
    private void InputHeldReleasedEvent() {
        m_mouseDown = false;

        if (!m_allowedInput) { return; }

        m_aimPoint.Release();
        m_helicopter.Stop();
    }

    private void LeftShoulderEvent() {
        if (m_allowedInput) {
            m_helicopter.StrafeLeft();
        }
    }

    private void RightShoulderEvent() {
        if (m_allowedInput) {
            m_helicopter.StrafeRight();
        }
    }

    private void LeftTriggerEvent() {
        if (m_allowedInput) {
            m_helicopter.FireWeapon(m_aimPoint.transform.position, true);
        }
    }

    private void RightTriggerDownEvent() {
        if (m_allowedInput) {
            m_helicopter.FireWeapon(m_aimPoint.transform.position, false);
        }
    }

    /// <summary>
    /// The sticks only start play here; their positions are read in FixedUpdate.
    /// </summary>
    private void MoveStickEvent(Vector2 position) {
        if (Status == GameStatus.Start) {
            ChangeGameStatus(GameStatus.Playing);
        }
    }

    private void LookStickEvent(Vector2 position) {
        if (Status == GameStatus.Start) {
            ChangeGameStatus(GameStatus.Playing);
        }
    }

    /// <summary>
    /// Every face button starts play from Start. Beyond that, Alt0 resumes a paused game, Alt1
    /// exits to the menu and Alt2 resets, the last two only when paused or over.
    /// </summary>
    private void Alt0Event() {
        if (Status == GameStatus.Start) {
            ChangeGameStatus(GameStatus.Playing);
        } else if (m_paused) {
            PauseGame();
        }
    }

    private void Alt1Event() {
        if(Status == GameStatus.Start) {
            ChangeGameStatus(GameStatus.Playing);
        } else if (m_paused || Status == GameStatus.GameOver) {
            ExitGame();
        }
    }

    private void Alt2Event() {
        if (Status == GameStatus.Start) {
            ChangeGameStatus(GameStatus.Playing);
        }
        else if (m_paused || Status == GameStatus.GameOver) {
            ResetGame();
        }
    }

    private void Alt3Event() {
        if (Status == GameStatus.Start) {
            ChangeGameStatus(GameStatus.Playing);
        }
    }

    #endregion

    #region Helper Functions

    /// <summary>
    /// Returns the first active, damageable destructible in scene-search order whose collider
    /// bounds contain the point, or null. By default only targets the helicopter may attack, the
    /// enemy layer, count.
    /// </summary>
    private Destructible CheckForDestructible(Vector3 point, bool avoidFriendlies = true) {
        foreach (Destructible destructible in m_destructibles) {
            if (!destructible.gameObject.activeSelf || !destructible.Damagable) { continue; }
            if (avoidFriendlies && !IsValidTarget(ms_helicopterLayer, destructible.Layer)) { continue; }
            if(destructible.collider.bounds.Contains(point)) {
                return destructible;
            }
        }
        
        return null;
    }

    /// <summary>
    /// Damages each active, damageable target whose bounds overlap a cube of side 2 * radius around
    /// the position, scaled down linearly with distance to its TargetPosition and truncated to int.
    /// Example: radius 10, damage 100 and a target 4 away gives (1 - 0.4) * 100 = 60; one at the
    /// centre takes 100.
    /// </summary>
    public static void Explosion(Vector3 position, float radius, int damage, Unit unit, WeaponType weaponType, int layermask = -1) {

        Bounds bounds = new Bounds(position, new Vector3(radius * 2f, radius * 2f, radius * 2f));

        foreach (IDamagable damagable in ms_gameplayManger.m_damagable) {
            if (!damagable.gameObject.activeSelf || !damagable.Damagable) { continue; }
            // A layermask of -1 means no filter; otherwise it is a single layer id checked against
            // the physics collision matrix, so layers set to ignore it are spared.
            if (layermask != -1 && Physics.GetIgnoreLayerCollision(layermask, damagable.Layer)) { continue; }

            if (bounds.Intersects(damagable.collider.bounds)) {
                float calculatedDamage = (1f - (Vector3.Distance(damagable.TargetPosition, position) / radius)) * damage;
                // When the caller passes Unit.NA, the attacker is derived from the layer instead.
                damagable.Hit((int)calculatedDamage, unit == Unit.NA ? LayerMaskToUnit(layermask) : unit, weaponType);
            }
        }
    }

    /// <summary>
    /// Only the helicopter and helicopter projectile layers map to a unit; every other value gives
    /// NA.
    /// </summary>
    public static Unit LayerMaskToUnit(int layermask) {
        if (layermask == -1) {
            return Unit.NA;
        } else if (layermask == ms_helicopterLayer || layermask == ms_helicopterProjectileLayer) {
            return Unit.ActiveHelicopter;
        } else {
            return Unit.NA;
        }
    }

    /// <summary>
    /// Null when no special weapon has that name.
    /// </summary>
    public static SpecialWeapon GetSpecialWeapon(string name) {
        return ms_gameplayManger.m_specialWeaponsReference.ContainsKey(name) ? ms_gameplayManger.m_specialWeaponsReference[name] : null;
    }

    /// <summary>
    /// Player input is switched off before launch. It comes back 0.5 s after the weapon finishes or
    /// the player exits it; until then a press (the pad's A aims the running weapon) launches nothing.
    /// </summary>
    public static void FireSpecialWeapon(string name) {
        if (!ms_gameplayManger.m_allowedInput) { return; }
        ms_gameplayManger.m_allowedInput = false;

        if (ms_gameplayManger.m_specialWeaponsReference.ContainsKey(name)) {
            SpecialWeapon weapon = ms_gameplayManger.m_specialWeaponsReference[name];
            weapon.Launch();

            OnSpecialWeaponUsed(weapon.GetUnitType());
        }
    }

    /// <summary>
    /// Does nothing for an unknown name.
    /// </summary>
    public static void SpecialWeaponReady(string name) {
        if (ms_gameplayManger.m_specialWeaponsReference.ContainsKey(name)) {
            ms_gameplayManger.m_specialWeaponsReference[name].PlayReady();
        }
    }

    public static bool SpecialWeaponAvailable(string name) {
        return ms_gameplayManger.m_specialWeaponsReference.ContainsKey(name);
    }

    /// <summary>
    /// A started weapon slows everything by SlowMoFactor and shows the killstreak marker.
    /// </summary>
    private void SpecialWeaponStartedEvent(SpecialWeapon weapon) {
        StartSlowMo(SlowMoFactor);
        KillstreakMarker.On();
    }

    /// <summary>
    /// Finishing clears the special-kill count, restores normal speed, hides the marker and turns
    /// input back on after the delay.
    /// </summary>
    private void SpecialWeaponFinishedEvent() {
        ClearSpecialKills();
        EndSlowMo();
        KillstreakMarker.Off();
        StartCoroutine(SpecialWeaponFinishedResume());
    }

    private IEnumerator SpecialWeaponFinishedResume() {
        yield return new WaitForSeconds(0.5f);
        m_allowedInput = true;
    }

    /// <summary>
    /// Exiting through the HUD restores speed and input but keeps the special-kill count and the
    /// marker.
    /// </summary>
    private void SpecialWeaponExitedEvent() {
        EndSlowMo();
        StartCoroutine(SpecialWeaponFinishedResume());
    }

    /// <summary>
    /// Overlapping explosions do not restart the sound; a new one plays only once the last has
    /// ended.
    /// </summary>
    private void ProjectileExplosion() {
        if (m_missileExplodeAudio && !m_missileExplodeAudio.isPlaying) {
            m_missileExplodeAudio.Play();
        }
    }

    /// <summary>
    /// Only a crash matters here, and it ends the game.
    /// </summary>
    private void HelicopterStateChangedEvent(FlyingState status) {
        switch (status) {
            case FlyingState.Crashed:
                ChangeGameStatus(GameStatus.GameOver);
                break;
        }
    }

    private void HelicopterLockedOnStartedEvent() {
    }

    private void HelicopterLockedOnFinishedEvent() {
    }

    /// <summary>
    /// Landing at base ends the game only in ReturnToBase status, after all missions are done;
    /// other landings are ignored here.
    /// </summary>
    private void HelicopterLandedInZoneEvent(Provision provisions, bool isBase) {
        if (Status == GameStatus.ReturnToBase && isBase) {
            ChangeGameStatus(GameStatus.GameOver);
        }
    }

    private void HelicopterTakenOffInZoneEvent() {
    }

    /// <summary>
    /// Runs the side effects of the new status first, then stores it and raises OnStateChanged, so
    /// listeners see the new status. GameOver turns input off, evaluates challenges and passes
    /// score and playing time to this scene's level record if GameState has one. Playing turns
    /// input on and starts the next mission while Status still holds the old value. ReturnToBase
    /// announces the base zone.
    /// </summary>
    private void ChangeGameStatus(GameStatus state) {
        switch (state) {
            case GameStatus.GameOver:
                m_allowedInput = false;
                m_challengeRecorder.Evaluate();
                Level level = GameState.Instance.GetLevel(Application.loadedLevelName);
                if (level != null) {
                    level.Process(m_score, System.TimeSpan.FromSeconds(m_playingTime));
                }
                break;
            case GameStatus.Playing:
                m_allowedInput = true;
                PlayNextMission();
                break;
            case GameStatus.ReturnToBase:
                if (m_base) {
                    OnReturnBase(m_base);
                }
                break;
        }

        Status = state;

        OnStateChanged(state);
    }

    /// <summary>
    /// Acts only in ReturnToBase status with a base: input goes off and the helicopter is ordered
    /// to land at the base.
    /// </summary>
    public static void AutomaticallyReturnToBase() {
        if (ms_gameplayManger.Status != GameStatus.ReturnToBase) { return; }
        if (ms_gameplayManger.m_base) {
            ms_gameplayManger.m_allowedInput = false;
            ms_gameplayManger.m_helicopter.LandAt(ms_gameplayManger.m_base.transform.position);
        }
    }

    /// <summary>
    /// The helicopter and friendlies may hit only enemies, enemies may hit the helicopter or
    /// friendlies, and any other attacker layer may hit nothing.
    /// </summary>
    public static bool IsValidTarget(int attackerLayer, int targetLayer) {
        if (attackerLayer == ms_helicopterLayer) {
            return targetLayer == ms_enemyLayer;
        }

        if (attackerLayer == ms_enemyLayer) {
            return targetLayer == ms_helicopterLayer || targetLayer == ms_friendlyLayer;
        }

        if (attackerLayer == ms_friendlyLayer) {
            return targetLayer == ms_enemyLayer;
        }

        return false;
    }

    /// <summary>
    /// Horizontal plane through the world origin at y = 0, used as the ground for pointer picking.
    /// </summary>
    private static Plane m_ground = new Plane(Vector3.up, Vector3.zero);
    public static Vector3 GroundAtScreenCoord(Vector2 point) {
        return GroundAtScreenCoord(point, Camera.main);
    }

    /// <summary>
    /// Casts the camera ray through the screen point onto y = 0 and returns the point at the hit
    /// distance; a ray from (0,10,0) pointing straight down gives distance 10 and (0,0,0).
    /// </summary>
    public static Vector3 GroundAtScreenCoord(Vector2 point, Camera camera) {
        Ray ray = camera.ScreenPointToRay(point);

        float rayDist = -1f;
        m_ground.Raycast(ray, out rayDist);

        return ray.GetPoint(rayDist);
    }

    /// <summary>
    /// Applies EMP for the given time to every damageable destructible, then raises OnEmpUsed.
    /// </summary>
    public static void EmpFired(float time) {
        foreach (Destructible destructible in ms_gameplayManger.m_destructibles) {
            if (destructible.Damagable) {
                destructible.Emp(time);
            }
        }

        OnEmpUsed();
    }

    /// <summary>
    /// Enemy-layer destructions add score and a kill. Any other layer with score 50 gives -50 when
    /// AllowNegativeScoring is on and +0 when it is off, and OnScoreUpdated fires either way. A set
    /// kill camera transform triggers the kill camera whatever was destroyed.
    /// </summary>
    private void DestructibleDestroyedEvent(Destructible destructible, Unit attacker, WeaponType weaponType, bool empd) {
        if (IsValidTarget(ms_helicopterLayer, destructible.Layer)) {
            AddToScore(destructible.Score);
            AddToKills(1);
        } else {
            AddToScore(AllowNegativeScoring ? -destructible.Score : 0);
        }

        if (destructible.KillCamera != null) {
            SwitchOnKillCamera(destructible.KillCamera);
        }
    }

    /// <summary>
    /// Listeners get the new total and the change.
    /// </summary>
    private void AddToScore(int score) {
        m_score += score;
        OnScoreUpdated(m_score, score);
    }

    private void ClearScore() {
        m_score = 0;
        OnScoreUpdated(m_score, 0);
    }

    /// <summary>
    /// Skipped when the HUD has no kill camera; otherwise input goes off and everything slows by
    /// KillSlowMoFactor until Update sees the deadline pass.
    /// </summary>
    private void SwitchOnKillCamera(Transform transform) {
        if (!m_hudManager.HasKillCamera) { return; }

        m_killCameraTimer = Time.time + KillCameraTime;
        m_allowedInput = false;

        StartSlowMo(KillSlowMoFactor); 
        
        m_hudManager.SwitchOnKillCamera(transform);
    }

    /// <summary>
    /// Clears the deadline first so that Update stops calling this.
    /// </summary>
    private void SwitchOffKillCamera() {
        m_killCameraTimer = null;
        m_allowedInput = true;
        EndSlowMo();

        m_hudManager.SwitchOffKillCamera();
    }

    /// <summary>
    /// Pauses every registered pausable, every live projectile and each enabled mission, and
    /// silences the banned-area warning; Update then holds the deadlines still.
    /// </summary>
    private void Pause() {
        m_paused = true;

        foreach (IPausable pauseable in m_pauseables) {
            pauseable.Pause();
        }

        foreach (Projectile projectile in FindObjectsOfType<Projectile>()) {
            projectile.Pause();
        }

        if (m_bannedAreaAudio) { m_bannedAreaAudio.Stop(); }

        foreach(Mission mission in Missions) {
            if (mission.enabled) {
                mission.Pause();
            }
        }
    }

    /// <summary>
    /// Mirrors Pause; the warning sound restarts only while a banned-area deadline is still
    /// pending.
    /// </summary>
    private void Resume() {
        m_paused = false;

        foreach (IPausable pauseable in m_pauseables) {
            pauseable.Resume();
        }

        Projectile.SlowAll(1f);
        foreach (Projectile projectile in FindObjectsOfType<Projectile>()) {
            projectile.Resume();
        }

        if (m_bannedAreaAudio && m_bannedAreaTimer.HasValue) { m_bannedAreaAudio.Play(); }

        foreach(Mission mission in Missions) {
            if (mission.enabled) {
                mission.Resume();
            }
        }
    }

    /// <summary>
    /// Entry points for other components that do nothing when no manager exists; without a factor,
    /// SlowMoFactor is used.
    /// </summary>
    public static void StartSlowMotion(float? factor = null) {
        if (ms_gameplayManger) {
            if (factor.HasValue) {
                ms_gameplayManger.StartSlowMo(factor.Value);
            } else {
                ms_gameplayManger.StartSlowMo();
            }
        }
    }
    
    public static void EndSlowMotion() {
        if (ms_gameplayManger) {
            ms_gameplayManger.EndSlowMo();
        }
    }

    private void StartSlowMo() {
        StartSlowMo(SlowMoFactor);
    }

    /// <summary>
    /// Slows the pausables, the static projectile speed and every live projectile, then records the
    /// factor.
    /// </summary>
    private void StartSlowMo(float factor) {
        foreach (IPausable pauseable in m_pauseables) {
            pauseable.Slow(factor);
        }

        Projectile.SlowAll(factor);
        foreach (Projectile projectile in FindObjectsOfType<Projectile>()) {
            projectile.Slow(factor);
        }

        SlowMotionFactor = factor;
    }

    /// <summary>
    /// Resume doubles as the return to normal speed for pausables and live projectiles.
    /// </summary>
    private void EndSlowMo() {
        foreach (IPausable pauseable in m_pauseables) {
            pauseable.Resume();
        }

        Projectile.SlowAll(1f);
        foreach (Projectile projectile in FindObjectsOfType<Projectile>()) {
            projectile.Resume();
        }

        SlowMotionFactor = null;
    }

    /// <summary>
    /// Sets the deadline BannedAreaTime seconds ahead: with 4 seconds and entry at Time.time 30,
    /// the game ends on the first frame after 34 unless an exit clears it first. Entering again
    /// restarts the full time.
    /// </summary>
    private void BannedAreaEnteredEvent() {
        m_bannedAreaTimer = Time.time + BannedAreaTime;

        if (m_bannedAreaAudio) { m_bannedAreaAudio.Play(); }
    }

    private void BannedAreaExitedEvent() {
        m_bannedAreaTimer = null;

        if (m_bannedAreaAudio) { m_bannedAreaAudio.Stop(); }
    }

    #endregion
}
