using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class sits on the root object of the helicopter, this class controls the movement and the missile firing. Input is transtlated this this class each frame.
/// </summary>
[NTExposedClass("Helicopter")]
[NTExposedClassRequirements(new string[] { "Collider" })]
[AddComponentMenu("ElnoTec/Components/Helicopter")]
[RequireComponent(typeof(Collider))]
public class Helicopter : MonoBehaviour, IPausable, IDamagable
{
    public enum SecondaryWeaponTargetingType
    {
        Dumb,
        Target,
    }

    private const float k_stoppingDistance = 0.2f;
    private const string k_idleState = "Idle";
    private const float k_analogScaler = 2f;
    private const float k_explosionFactor = 10000f;
    private const float k_minimumLandedTime = 2f;

    /// <summary>
    /// The start transform at the start of the game, used for reseting the helicopter
    /// </summary>
    private Vector3 m_originalPosition;
    /// <summary>
    /// The start transform at the start of the game, used for reseting the helicopter
    /// </summary>
    private Quaternion m_originalRotation;

     /// <summary>
    /// The starting state of the helicopter
    /// </summary>
    private FlyingState m_originalStatus;

    /// <summary>
    /// The helicopter starting health
    /// </summary>
    [NTExposedProperty("The helicopter starting health percentage (changes during gameplay)")]
    public int Health = 100;

    /// <summary>
    /// The helicopter starting health
    /// </summary>
    private int m_originalHealth;

    /// <summary>
    /// The amount of flares
    /// </summary>
    [NTExposedProperty("The amount of flares")]
    public int FlareAmount = 3;

    /// <summary>
    /// The maximum amount of flares
    /// </summary>
    [NTExposedProperty("The maximum amount of flares")]
    public int MaxFlareAmount = 3;

    /// <summary>
    /// The starting state of the helicopter
    /// </summary>
    [NTExposedProperty("The state the helicopter starts in (changes during gameplay)")]
    public FlyingState FlyingStatus;

    /// <summary>
    /// The starting amount of flares.
    /// </summary>
    private int m_originalFlares;

    /// <summary>
    /// Maps flyings state enumeration to an animator trigger, so we only have to hash the trigger string once.
    /// </summary>
    private Dictionary<FlyingState, int> m_animatorLookup;

    /// <summary>
    /// Displays the current speed of the helicopter, dont use use!
    /// </summary>
    [NTExposedProperty("Displays current speed of the helicopter .. dont use! (changes during gameplay)")]
    public float CurrentSpeed;

    /// <summary>
    /// The current destination of the helicopter, if this is null then the helicopter will just slow down and stop where it is.
    /// </summary>
    private Vector3? m_destination;

    /// <summary>
    /// The amount of tilt moving forwards or backwards
    /// </summary>
    private float m_tilt;

    /// <summary>
    /// During pause events we save the rigidbody velocity
    /// </summary>
    private Vector3? m_saveVelocity;
    /// <summary>
    /// During pause events we save the angular velocity
    /// </summary>
    private Vector3? m_saveAngularVelocity;

    /// <summary>
    /// Helicopter can strafe left or right
    /// </summary>
    [NTExposedProperty("Allow the helicopter to strafe")]
    public bool CanStrafe;

    /// <summary>
    /// Flag that indicates the game is paused and the status of the helicopter should be "paused"
    /// </summary>
    private bool m_paused;

    /// <summary>
    /// Whether this instance is invicible or not
    /// </summary>
    private bool m_invicible;

    /// <summary>
    /// Pause event animation speed, so we can resume properly
    /// </summary>
    private float m_saveAnimationSpeed;

    /// <summary>
    /// Pause event flares effect speed, so we can resume properly
    /// </summary>
    private float m_saveFlaresEffectSpeed;
    /// <summary>
    /// Pause event dust effect speed, so we can resume properly
    /// </summary>
    private float m_saveDustEffectSpeed = 1f;

    /// <summary>
    /// Pause event locked on effect speed, so we can resume properly
    /// </summary>
    private float m_saveLockOnEffectSpeed;
    /// <summary>
    /// Pause event smoke effect speed, so we can resume properly
    /// </summary>
    private float m_saveSmokeSpeed;

    /// <summary>
    /// Wether flares are supported for this unit
    /// </summary>
    [NTExposedProperty("Whether to enable flares or not")]
    public bool FlaresSupported;

    /// <summary>
    /// The flares effect to spawn when firing flares
    /// </summary>
    [NTExposedProperty("The flares effect")]
    public GameObject FlaresEffect;

    /// <summary>
    /// The flares sound to play when firing flares
    /// </summary>
    [NTExposedProperty("The flares sound")]
    public AudioClip FlaresSound;

    /// <summary>
    /// The sound played while the helicopter is hovering
    /// </summary>
    [NTExposedProperty("The sound of the helicopter hovering")]
    public AudioClip HoverSound;

    /// <summary>
    /// The sound played while the helicopter is landed
    /// </summary>
    [NTExposedProperty("The sound of the helicopter landed (slightly swishing blades)")]
    public AudioClip LandedSound;

    /// <summary>
    /// The smoke effect to spawn when low on health
    /// </summary>
    [NTExposedProperty("The smoke effect coming from the helicopter when it is low on health (stage 1)")]
    public GameObject SmokeEffect;

    /// <summary>
    /// The smoke effect to spawn when low on health
    /// </summary>
    [NTExposedProperty("The smoke effect coming from the helicopter when it is low on health (stage 2)")]
    public GameObject DenseSmokeEffect;

    /// <summary>
    /// The smoke effect to spawn when low on health
    /// </summary>
    [NTExposedProperty("The smoke effect coming from the helicopter when it is low on health (stage 3)")]
    public GameObject FireSmokeEffect;

    /// <summary>
    /// The lock on effect to spawn when locked onto an enemy blah
    /// </summary>
    [NTExposedProperty("The lock on effect")]
    public GameObject LockOnEffect;

    /// <summary>
    /// The lock on sound played when locked onto an enemy shipswoo
    /// </summary>
    [NTExposedProperty("The lock on sound")]
    public AudioClip LockOnAudio;

    /// <summary>
    /// The smoke offset that determines the position of the smoke effect
    /// </summary>
    [NTExposedProperty("Where the smoke effect is coming from position")]
    public Vector3 SmokeOffset;

    /// <summary>
    /// The smoke rotation that determines the rotation of the smoke effect
    /// </summary>
    [NTExposedProperty("Where the smoke effect is coming from rotation")]
    public Vector3 SmokeRotation;

    /// <summary>
    /// Plays when the helicopter hits the ground
    /// </summary>
    [NTExposedProperty("The explosion effect when the helicopter hits the ground")]
    public GameObject ExplosionEffect;

    /// <summary>
    /// Plays when the helicopter hits the ground
    /// </summary>
    [NTExposedProperty("The explosion sound effect")]
    public AudioClip ExplosionSound;

    /// <summary>
    /// The standard model used when the helicopter is flying (Setup in editor).
    /// Also used as a template so we can easily modify the renderer when gameplay starts
    /// </summary>
    [NTExposedProperty("The standard model")]
    public GameObject Model;

    /// <summary>
    /// The wreckage model used when the helicopter has crashed (Setup in editor).
    /// </summary>
    [NTExposedProperty("The wreckage from a crash")]
    public GameObject WreckageModel;

    /// <summary>
    /// The night tint to apply to the model renderers for night time
    /// </summary>
    [NTExposedProperty("The color applied to the model when night vision mode is turned on")]
    public Color NightTint = Color.gray;
    
    /// <summary>
    /// The particular primary weapon
    /// </summary>
    [NTExposedProperty("The primary weapon for this helicopter")]
    public Weapon PrimaryWeapon;

    /// <summary>
    /// The particular secondary weapon
    /// </summary>
    [NTExposedProperty("The secondary weapon for this helicopter")]
    public Weapon SecondayWeapon;

    /// <summary>
    /// Targeting type of the secondary weapon
    /// Dumb: Will fire at a location not orientateing on target
    /// Target: Will cause missile to lock on and orientate to target
    /// </summary>
    [NTExposedProperty("How secondary weapon will target\nDumb: Will not position for target\nTarget: Will position with target collision\n")]
    public SecondaryWeaponTargetingType SecondaryWeaponTargeting;

    /// <summary>
    /// The helicopter health percentage at which the helicopter starts to smoke
    /// </summary>
    [NTExposedProperty("The health percentage at which the helicopter becomes on fire (stage 1)")]
    public int OnSmokeHealth = 75;

    /// <summary>
    /// The helicopter health percentage at which the helicopter starts to smoke more
    /// </summary>
    [NTExposedProperty("The health percentage at which the helicopter becomes on fire (stage 2)")]
    public int OnDenseSmokeHealth = 50;

    /// <summary>
    /// The helicopter health percentage at which the helicopter starts to smoke more and more
    /// </summary>
    [NTExposedProperty("The health percentage at which the helicopter becomes on fire (stage 3)")]
    public int OnFireSmokeHealth = 25;

    /// <summary>
    /// How much the helicopter armour effects incoming damage, the less damage you take calculation#
    /// </summary>
    [NTExposedSlider(0.1f, 1.0f, "On each damage taken event this ratio will lessen the impact (1 all damage -> 0 no damage)")]
    public float ArmourRatio = 1.0f;

    /// <summary>
    /// How much the attack priority on this target should be 
    /// </summary>
    [NTExposedProperty("The priority given to this target being attacked over others (the higher the priority the more it will be attack first or swapped to be attacked!)")]
    public int AttackPriority = 1;

    /// <summary>
    /// The attack angle from the front of the heli for the missiles, the enemy must be within this arc at the front of the helicopter to use the missiles
    /// </summary>
    [NTExposedProperty("The target must be within this arc at the front of the helicopter")]
    public float MissileAttackAngle = 50f;

    /// <summary>
    /// The maximum speed of the helicopter
    /// </summary>
    [NTExposedProperty("The max speed of the helicopter")]
    public float MaxSpeed = 10.0f;

    /// <summary>
    /// The radius from the helicopter centre that is used as a deadzone for inputs
    /// </summary>
    [NTExposedProperty("The distance from the helicopter that works as a deadzone for input")]
    public float DeadZone = 0.75f;

    /// <summary>
    /// The stopping distance for the helicopter
    /// </summary>
    [NTExposedProperty("The distance from the helicopter before it slows")]
    public float StoppingDistance = 2.0f;

    /// <summary>
    /// The acceleration for the helicopter
    /// </summary>
    [NTExposedProperty("The acceleration of the helicopter")]
    public float Acceleration = 2.0f;

    /// <summary>
    /// The deccelleration for the helicopter
    /// </summary>
    [NTExposedProperty("The decceleration of the helicopter when the player lifts there finger from the screen")]
    public float Decceleration = 10.0f;

    /// <summary>
    /// The rotation speed for the helicopter
    /// </summary>
    [NTExposedProperty("The speed of the helicopter rotating .. dont use! (changes during gameplay)")]
    public float RotationSpeed = 180.0f;

    /// <summary>
    /// The strafe speed for the helicopter
    /// </summary>
    [NTExposedProperty("The speed of the helicopter strafing")]
    public float StrafeSpeed = 150.0f;

    /// <summary>
    /// The crashing speed of the helicopter when it is killed and flies down to the ground
    /// </summary>
    [NTExposedProperty("The speed of the helicopter crashing")]
    public float CrashingSpeed = 1.0f;

    /// <summary>
    /// The speed of the helicopter when taking off and descending
    /// </summary>
    [NTExposedProperty("The speed of the helicopter taking off")]
    public float TakeOffSpeed = 1.0f;

    /// <summary>
    /// The height the helicopter must reach before it starts moving in space
    /// </summary>
    [NTExposedProperty("The height the helicopter must reach before it starts flying")]
    public float HeightBeforeMovement = 1.5f;

    /// <summary>
    /// The height the helicopter flies at
    /// </summary>
    [NTExposedProperty("The height the helicopter flys at")]
    public float FlightHeight = 3.0f;

    /// <summary>
    /// The angle threshold of looking at the direction you want to move before the helicopter can move in space
    /// </summary>
    [NTExposedProperty("The minimum angle before the helicopter can move forward")]
    public float MinAngleForFlight = 5.0f;

    /// <summary>
    /// The max tilt angle the helicopter will go to before it must look to a new direction
    /// </summary>
    [NTExposedProperty("The maximum tilt the helicopter will go to in flight")]
    public float MaxTilt = 20.0f;

    /// <summary>
    /// The current target of the primary weapon
    /// </summary>
    private Destructible m_target;

    /// <summary>
    /// The timer that works out when the helicopter has lost the target based on a timer and the frustrum culling
    /// </summary>
    private float? m_lostTargetTimer;

    /// <summary>
    /// The speed at which the helicopter will tilt
    /// </summary>
    [NTExposedProperty("The speed at which the helicopter will tilt")]
    public float TiltSpeed = 2.0f;

    /// <summary>
    /// The radius the helicopters collider will increase to when in crashing mode and affecting destructibles in its path
    /// </summary>
    [NTExposedProperty("The radius of the collider when crashing and causing destructibles to be damaged")]
    public float CrashingRadius = 2.0f;

    /// <summary>
    /// The damage of the helicopters collider when in crashing mode and affecting destructibles in its path
    /// </summary>
    [NTExposedProperty("The damage caused when crashing and causing destructibles to be damaged")]
    public int CrashingDamage = 100;

    /// <summary>
    /// Drag is applied to the helicopter when it hits the ground, this is the ratio of drag increase over time, when drag is 1 the helicopter is as high as it can be
    /// </summary>
    [NTExposedProperty("The ratio at which drag increases on the helicopter when crashing")]
    public float CrashingDragRatio = 1.0f;

    /// <summary>
    /// The roll rate for when the helicopter is crashed and the roll is increasing which mulitplies against the drag, so as drag increases, roll decreases because it is sliding on the gound
    /// </summary>
    [NTExposedProperty("The roll rate of the helicopter when crashed, this will be multiplied by the drag")]
    public float CrashingRollRate = 540.0f;

    /// <summary>
    /// The detection zone collider
    /// </summary>
    private SphereCollider m_detectionZoneCollider;

    /// <summary>
    /// The original radius of the detection zone box collider in the scene
    /// </summary>
    private float m_originalDetectionRadius = 5;

    /// <summary>
    /// The animation componenet that power the particular helicopter
    /// </summary>
    private Animator m_animator;

    /// <summary>
    /// The hover sound
    /// </summary>
    private AudioSource m_hoverSound;

    /// <summary>
    /// The landed sound
    /// </summary>
    private AudioSource m_landedSound;

    /// <summary>
    /// The particle mesh smoke effect
    /// </summary>
    private GameObject m_smokeEffect;

    /// <summary>
    /// The particle mesh dense smoke effect
    /// </summary>
    private GameObject m_denseSmokeEffect;

    /// <summary>
    /// The particle mesh fire smoke effect
    /// </summary>
    private GameObject m_fireSmokeEffect;

    /// <summary>
    /// The lock on effect
    /// </summary>
    private GameObject m_lockOnEffect;

    /// <summary>
    /// The flares effect
    /// </summary>
    private GameObject m_flaresEffect;

    /// <summary>
    /// The flares sound
    /// </summary>
    private AudioSource m_flaresSound;

    /// <summary>
    /// The lock on sound
    /// </summary>
    private AudioSource m_lockonSound;
        
    /// <summary>
    /// The model mesh renderers location on the prefab object for this helicopter
    /// </summary>
    private MeshRenderer[] m_modelRenderers = null;

    /// <summary>
    /// The explosion sound
    /// </summary>
    private AudioSource m_explosionSound;

    /// <summary>
    /// The wreckage mesh renderer location on the prefab object for this helicopter
    /// </summary>
    private MeshRenderer[] m_wreckageRenderers = null;

    /// <summary>
    /// The dust particle system that hovers from the rotor
    /// </summary>
    private Dust m_dust;

    /// <summary>
    /// The camera focal point that moves with the helicopter speed
    /// </summary>
    private Transform m_cameraFocalPoint;

    /// <summary>
    /// The camera focal point at minimum speed
    /// </summary>
    private Transform m_cameraMinPoint;

    /// <summary>
    /// The camera focal point at maximum speed
    /// </summary>
    private Transform m_cameraMaxPoint;

    // The elapsed time at the start of each iteration
    private float m_slowfactor = 1;
    private float m_elapsedTime;

    /// <summary>
    /// Event that calls out if the helicopter has changed its state (crashing, landed, flying etc)
    /// </summary>
    public static System.Action<FlyingState> OnStatusChanged;

    /// <summary>
    /// Event that calls out if the helicopter has fired some flares, Vector3 is the position of the flares
    /// </summary>
    public static System.Action<Vector3> OnFiredFlares;

    /// <summary>
    /// Event that calls out when this helicopter has been hit
    /// </summary>
    public static System.Action<int,int> OnHit;

    /// <summary>
    /// Event that calls out when some lock on has started
    /// </summary>
    public static System.Action OnLockedOnStarted;

    /// <summary>
    /// Event that calls out when some lock on has finished
    /// </summary>
    public static System.Action OnLockedOnFinished;

    /// <summary>
    /// The amount of distance travelled
    /// </summary>
    public float DistanceTravelled
    {
        get;
        protected set;
    }

    public float DistanceTravelledAtFullSpeed
    {
        get;
        protected set;
    }

    public float DamageTaken
    {
        get;
        protected set;
    }

    private void Awake()
    {
        // Stats come from the active helicopter and overwrite the values set in the inspector. The
        // primary weapon must be a ParticleWeapon and the secondary a ProjectileWeapon, otherwise
        // these casts give null and the assignments fail.
        HelicopterDetails helicopter = MonoGlobalSingleton<GameState>.Instance.GetActiveHelicopter();
        MaxSpeed = helicopter.GetFloat(UnitPart.NA, UnitPartProperty.Speed);
        Acceleration = helicopter.GetFloat(UnitPart.NA, UnitPartProperty.Acceleration);
        ArmourRatio = helicopter.GetFloat(UnitPart.NA, UnitPartProperty.Strength);
        (PrimaryWeapon as ParticleWeapon).Damage = helicopter.GetInt(UnitPart.PrimaryWeapon, UnitPartProperty.Damage);
        (PrimaryWeapon as ParticleWeapon).Accuracy = helicopter.GetFloat(UnitPart.PrimaryWeapon, UnitPartProperty.Accuracy);
        (SecondayWeapon as ProjectileWeapon).Munition.Damage = helicopter.GetInt(UnitPart.SecondaryWeapon, UnitPartProperty.Damage);
        (SecondayWeapon as ProjectileWeapon).Munition.Radius = helicopter.GetFloat(UnitPart.SecondaryWeapon, UnitPartProperty.EffectRadius);
        (SecondayWeapon as ProjectileWeapon).MaxAmmo = helicopter.GetInt(UnitPart.SecondaryWeapon, UnitPartProperty.Amount);



        m_animator = GetComponentInChildren<Animator>();

        m_animatorLookup = new Dictionary<FlyingState, int>();
        // This assumes FlyingState values run 0..n−1 with no gaps; each state's name is hashed
        // once as its animator bool parameter.
        for (int i = 0; i < System.Enum.GetValues(typeof(FlyingState)).Length; i++)
        {
            m_animatorLookup.Add(((FlyingState)(i)), Animator.StringToHash("" + ((FlyingState)(i)).ToString()));
        }

        m_modelRenderers = Model.GetComponentsInChildren<MeshRenderer>();
        m_wreckageRenderers = WreckageModel.GetComponentsInChildren<MeshRenderer>();

        m_dust = GetComponentInChildren<Dust>();

        DetectionZone detectionZone = GetComponentInChildren<DetectionZone>();
        if (detectionZone)
        {
            m_detectionZoneCollider = detectionZone.GetComponent<SphereCollider>();
            // The radius from the scene replaces the default of 5; Reset and the crash code later
            // use m_detectionZoneCollider without a null check.
            m_originalDetectionRadius = m_detectionZoneCollider.radius;
        }

        Destructible.OnDestructibleDestroyed += DestructibleDestroyedEvent;

        m_hoverSound = NTAudioHelper.AddAudioSource(gameObject, HoverSound, true, false);
        // Only one of the hover and landed loops is audible at start, chosen by the starting
        // state.
        m_hoverSound.volume = (int)FlyingStatus == (int)FlyingState.Flying ? NGUITools.soundVolume : 0;

        m_landedSound = NTAudioHelper.AddAudioSource(gameObject, LandedSound, true, false);
        m_landedSound.volume = (int)FlyingStatus == (int)FlyingState.Flying ? 0 : NGUITools.soundVolume;

        m_flaresSound = NTAudioHelper.AddAudioSource(gameObject, FlaresSound, false, false);

        m_lockonSound = NTAudioHelper.AddAudioSource(gameObject, LockOnAudio, true, false);

        m_cameraFocalPoint = transform.Find("CameraFocalPoint");
        m_cameraMinPoint = transform.Find("CameraFocalPointMin");
        m_cameraMaxPoint = transform.Find("CameraFocalPointMax");
        // The focal point is driven only when both min and max points exist; otherwise the camera
        // update is skipped.
        if (!m_cameraMinPoint || !m_cameraMaxPoint)
        {
            m_cameraFocalPoint = null;
        }

        if (ExplosionSound)
        {
            m_explosionSound = NTAudioHelper.AddAudioSource(gameObject, ExplosionSound, false, false);
        }
    }

    /// <summary>
    /// Start this instance. on first start of the gameplay.. not on restarts
    /// </summary>
    void Start()
    {
        // save the original start transform & status so we can reset this helicopters
        // state for respawning or restarting the map
        m_originalPosition = transform.position;
        // The starting transform, state, health and flares are recorded in Start, after Awake has
        // applied the active helicopter's stats; Reset restores these values.
        m_originalRotation = transform.rotation;
        m_originalStatus = FlyingStatus;
        m_originalHealth = Health;
        m_originalFlares = FlareAmount;

        // if it is night time, turn on the helicopter lights for gameplay
        if (GameplayManager.IsNightTime)
        {
            // Accessing .material gives each renderer its own material instance, so the night tint
            // does not change the shared asset.
            foreach (MeshRenderer r in m_modelRenderers)
            {
                r.material.color = NightTint;
            }
            foreach (MeshRenderer r in m_wreckageRenderers)
            {
                r.material.color = NightTint;
            }
        }
        

        // Physics
        if (FlyingStatus == FlyingState.Flying)
        {
            TurnOnPhysics();
            m_dust.Play();
        }
        else
        {
            TurnOffPhysics();
        }

        // Forcing the change makes the animator bools and the OnStatusChanged event fire even
        // though the state equals the inspector value.
        ChangeState(FlyingStatus, true);
    }

    /// <summary>
    /// Called by unity when this object is about to be destroyed
    /// </summary>
    private void OnDestroy()
    {
        Destructible.OnDestructibleDestroyed -= DestructibleDestroyedEvent;
    }

    /// <summary>
    /// Reset this instance to a starting position and rotation
    /// </summary>
    /// <param name="position">Optional position otherwise it will use its starting position from awake</param>
    /// <param name="rotation">Optional rotation otherwise it will use its starting rotation from awake</param>
    public void Reset(Vector3? position = null, Quaternion? rotation = null, FlyingState? status = null)
    {
        m_slowfactor = 1f;

        m_saveVelocity = null;
        m_saveAngularVelocity = null;
        m_destination = null;

        transform.position = position.HasValue ? position.Value : m_originalPosition;
        transform.rotation = rotation.HasValue ? rotation.Value : m_originalRotation;

        Health = m_originalHealth;
        FlareAmount = m_originalFlares;
        CurrentSpeed = 0;
        m_tilt = 0;
        // Reset clears any EMP and the post-landing input lockout by pushing both times into the
        // past.
        m_emptime = float.MinValue;
        m_lostTargetTimer = null;
        m_landedTimer = float.MinValue;

        // Velocity can only be set on a non-kinematic body here; a kinematic body already has no
        // velocity to clear.
        if (!rigidbody.isKinematic)
        {
            rigidbody.velocity = new Vector3(0, 0, 0);
            rigidbody.angularVelocity = new Vector3(0, 0, 0);
        }

        DistanceTravelled = 0;
        DistanceTravelledAtFullSpeed = 0;
        DamageTaken = 0;

        if (m_smokeEffect)
        {
            GameObject.Destroy(m_smokeEffect);
        }
        if (m_denseSmokeEffect)
        {
            GameObject.Destroy(m_denseSmokeEffect);
        }
        if (m_fireSmokeEffect)
        {
            GameObject.Destroy(m_fireSmokeEffect);
        }
        if (m_lockOnEffect)
        {
            GameObject.Destroy(m_lockOnEffect);
        }
        if (m_lockonSound)
        {
            m_lockonSound.Stop();
        }
        if (m_animator)
        {
            foreach (int trig in m_animatorLookup.Values)
            {
                m_animator.SetBool(trig, false);
            }
            m_animator.Play(k_idleState);
        }

        foreach (MeshRenderer r in m_modelRenderers)
        {
            r.enabled = true;
        }

        foreach (MeshRenderer r in m_wreckageRenderers)
        {
            r.enabled = false;
        }

        // The state is changed before physics is chosen, so physics matches the restored state.
        ChangeState(status.HasValue ? status.Value : m_originalStatus, true);

        if (FlyingStatus == FlyingState.Flying)
        {
            TurnOnPhysics();
        }
        else
        {
            TurnOffPhysics();
        }

        m_detectionZoneCollider.radius = m_originalDetectionRadius;

        if (m_dust)
        {
            m_dust.particleSystem.Clear(true);
            m_dust.particleSystem.Play();
            // Dust speed reuses the last value saved by Pause or Slow; before either has run it is
            // 1, the normal speed.
            m_dust.particleSystem.playbackSpeed = m_saveDustEffectSpeed;
        }
    }
    
    /// <summary>
    /// FixedUpdate is called every fixed framerate frame
    /// </summary>
    //----------------------------------------------
    // 
    // Update is where all inputs are translated to movement, this is not frame rate dependent.
    // Below is the controls for the helicopter in the editor, they will be translated to inputs
    // from the device. The controls should feel natural from the perspective of a real helicopter that is viewed from above a 50degree tilted perspective
    //
    //----------------------------------------------
    void FixedUpdate()
    {
        // The elapsed time is scaled by the slow-motion factor, so a factor of 0.5 halves every
        // per-frame move, drag change and volume ramp that uses m_elapsedTime. TurnLeft and
        // TurnRight use the unscaled Time.deltaTime and are not slowed.
        m_elapsedTime = Time.deltaTime * m_slowfactor;

        // While paused or disabled by an EMP the whole state machine, debug keys and camera focal
        // point update are skipped, but m_elapsedTime is still refreshed first.
        if (m_paused || Empd)
        {
            return;
        }

        if (Debug.isDebugBuild)
        {
            if (Input.GetKeyDown(KeyCode.F))
            {
                FireFlares();
            }
            if (Input.GetKeyDown(KeyCode.C))
            {
                Hit(1000, Unit.NA, WeaponType.NA);
            }
            if (Input.GetKeyDown(KeyCode.D))
            {
                Hit(Input.GetKey(KeyCode.LeftShift) ? 10 : 1, Unit.NA, WeaponType.NA);
            }
            if (Input.GetKeyDown(KeyCode.I))
            {
                m_invicible = true;
            }
            if (Input.GetKeyDown(KeyCode.L))
            {
                LockedOn(m_lockOnEffect ? false : true);
            }
        }
        
                
        switch (FlyingStatus)
        {
            // This state designates that the helicopter is in the air and is out of the pause screen. 
            // This is the plane stage where you will compete in the game from within, if the game is paused this will not update
            case FlyingState.Flying:
                if (!m_hoverSound.isPlaying)
                {
                    m_hoverSound.Play();
                }
                m_hoverSound.volume = NGUITools.soundVolume;

                if (m_landedSound.isPlaying)
                {
                    m_landedSound.volume = 0; 
                    m_landedSound.Stop();
                }
                
                // Primary Weapon firing
                if (m_target)
                {
                    // A target out of view is still fired at until TimeOutOfFrustrum expires, then
                    // released. The timer is cleared only on expiry, so a target that becomes
                    // visible again keeps its old deadline for the next time it is lost.
                    if (PrimaryWeapon.UseFrustrum && !m_target.IsVisible)
                    {
                        if (!m_lostTargetTimer.HasValue)
                        {
                            m_lostTargetTimer = Time.time + PrimaryWeapon.TimeOutOfFrustrum;
                        }

                        if (Time.time > m_lostTargetTimer.Value)
                        {
                            ReleaseTarget();
                            m_lostTargetTimer = null;
                        }
                        else
                        {
                            PrimaryWeapon.Fire(m_target);
                        }
                    }
                    else if (Vector3.Distance(m_target.TargetPosition, transform.position) > PrimaryWeapon.Range)
                    {
                        ReleaseTarget();
                    }
                    else
                    {
                        PrimaryWeapon.Fire(m_target);
                    }
                }

                // Movement
                Move();

                // Take off above normal flight
                if (!AtHeight())
                {
                    // just move up the y axis
                    transform.position += new Vector3(0, TakeOffSpeed * m_elapsedTime, 0);
                }

                m_dust.Play();
                break;

            // With this state the helicoptr will hover a few metres in the air before transitioning to the FlyingState.Play state, just taking off into the game
            case FlyingState.TakingOff:
                if (!m_hoverSound.isPlaying)
                {
                    m_hoverSound.Play();
                }
                // The hover sound fades in at one volume unit per scaled second, capped at the UI
                // sound volume.
                m_hoverSound.volume = Mathf.Clamp(m_hoverSound.volume + m_elapsedTime, 0f, NGUITools.soundVolume);

                if (m_landedSound.isPlaying)
                {
                    m_landedSound.volume = 0;
                    m_landedSound.Stop();
                }

                // At HeightBeforeMovement (1.5 by default) take-off hands over to Flying; below
                // that the helicopter only rises.
                if (AtMovementHeight())
                {
                    // cue animation here.. for going from hover to full flight (turn on physics)
                    ChangeState(FlyingState.Flying);
                }
                else
                {
                    // just move up the y axis
                    transform.position += new Vector3(0, TakeOffSpeed * m_elapsedTime, 0);
                }

                m_dust.Play();
                break;

            // When the player is in landing mode we can only move by using the analog stick and pointing in a direction to start landing.
            // The heli will then proceed towards the ground and once it reaches the ground it will move into the Landed State, freezing helicopter movement
            case FlyingState.Landing:
                Move();

                // Descent only starts once Move has cleared the destination, so the helicopter
                // first reaches the landing point and then drops.
                if (!m_destination.HasValue)
                {
                    // if there is no destination force the untimate landing point towards the ground
                    transform.position -= new Vector3(0, TakeOffSpeed * m_elapsedTime, 0);

                    if (!m_hoverSound.isPlaying)
                    {
                        m_hoverSound.Play();
                    }
                    // The hover sound fades out four times slower than it fades in during
                    // take-off.
                    m_hoverSound.volume = Mathf.Clamp(m_hoverSound.volume - (m_elapsedTime * 0.25f), 0f, NGUITools.soundVolume);
                }

                if (HitGround())
                {
                    Land();
                }

                break;

            // This is the landed state. The helicopter hs landed and there is no physics on this helicopter in this state. 
            // Player Tap will cue the takeoff animation and move directly into FlyingState.TakeOff
            case FlyingState.Landed:
                if (m_hoverSound.isPlaying)
                {
                    m_hoverSound.volume = 0;
                    m_hoverSound.Stop();
                }
                if (!m_landedSound.isPlaying)
                {
                    m_landedSound.Play();
                }
                m_landedSound.volume = NGUITools.soundVolume;
                m_dust.Stop();
                break;

            // The state when the helicopter has been hit and is crashing to the ground. The helcopter will crash to the ground with rotorblades and wreckage falling away
            case FlyingState.Crashing:
                if (!m_hoverSound.isPlaying)
                {
                    m_hoverSound.Play();
                }
                m_hoverSound.volume = NGUITools.soundVolume;

                // Crashing moves the transform straight down at CrashingSpeed, separately from any
                // physics velocity.
                transform.position = new Vector3(transform.position.x, transform.position.y - (m_elapsedTime * CrashingSpeed), transform.position.z);
                if (HitGround())
                {
                    Crash();
                }
                break;

            // The state for when the helicopter has just hit the ground and is crashed. This state just explodes and destroys itself
            case FlyingState.Crashed:
                // The wreck keeps sliding while faster than 0.16. Drag is clamped to 0.2..1 and
                // rises with CrashingDragRatio, and the roll rate is multiplied by (1 − drag), so
                // rolling stops as drag reaches 1. Once the wreck is slow enough, physics is
                // switched off.
                if (rigidbody.velocity.magnitude > 0.16f)
                {
                    rigidbody.drag = Mathf.Clamp(rigidbody.drag + (CrashingDragRatio * m_elapsedTime), 0.2f, 1);
                    WreckageModel.transform.RotateAround(transform.position, Vector3.right, CrashingRollRate * (1.0f - rigidbody.drag) * m_elapsedTime);
                }
                else
                {
                    TurnOffPhysics();
                }
                if (m_hoverSound.isPlaying)
                {
                    m_hoverSound.volume = 0;
                    m_hoverSound.Stop();
                }
                m_dust.Stop();
                break;
        }

        // The camera focal point slides from the min point to the max point in proportion to Speed
        // / MaxSpeed; at half speed it sits halfway. When Flying its height is held at the min
        // point's height.
        if (m_cameraFocalPoint)
        {
            if ((int)FlyingStatus == (int)FlyingState.Flying)
            {
                Vector3 pos = m_cameraMinPoint.position + (m_cameraMaxPoint.position - m_cameraMinPoint.position) * (Speed / MaxSpeed);
                pos.y = m_cameraMinPoint.position.y;
                m_cameraFocalPoint.position = pos;
            }
            else
            {
                // update the cinema cam focal point relative to our speed and move it forward or back, this is to add tension to the game as you speed up and slow down
                m_cameraFocalPoint.position = m_cameraMinPoint.position + (m_cameraMaxPoint.position - m_cameraMinPoint.position) * (Speed / MaxSpeed);
            }
        }
    }

    public bool Empd
    {
        get
        {
            // An EMP lasts until Time.time passes m_emptime; the float.MinValue default means no
            // EMP is active until Emp is called.
            return Time.time < m_emptime;
        }
    }

    private float m_emptime = float.MinValue;
    public void Emp(float time)
    {
        // A new EMP replaces the previous end time instead of extending it, so a shorter EMP can
        // cut a longer one short.
        m_emptime = Time.time + time;
    }

    public void LockedOn(bool locked = true)
    {
        if (LockOnEffect)
        {
            // Only one lock-on effect exists at a time, and the started and finished events fire
            // only when it is actually created or destroyed.
            if (locked && !m_lockOnEffect)
            {
                // lock on for the weapon,, just creates an effect to identify to the player this is an enemy vehicle with focus on it 
                // for the phase in which the target is being locked onto
                m_lockOnEffect = Instantiate(LockOnEffect, transform.position, Quaternion.identity) as GameObject;
                m_lockOnEffect.transform.parent = transform;
                if (OnLockedOnStarted != null)
                {
                    OnLockedOnStarted();
                }
            }
            if (!locked && m_lockOnEffect)
            {
                Destroy(m_lockOnEffect);
                if (OnLockedOnFinished != null)
                {
                    OnLockedOnFinished();
                }
            }
        }
        // The lock-on sound is toggled even when no LockOnEffect prefab is set.
        if (m_lockonSound)
        {
            if (locked && !m_lockonSound.isPlaying)
            {
                m_lockonSound.Play();
            }
            else if (!locked && m_lockonSound.isPlaying)
            {
                m_lockonSound.Stop();
            }
        }
    }

    /// <summary>
    /// Fires spawns a particle effect at the helicopters position and calls and event that any missiles in nearby proximity will look across to.
    /// </summary>
    public void FireFlares()
    {
        // Flares work only while Flying during active gameplay with stock left; each firing uses one.
        if (FlaresSupported && GameplayManager.IsPlaying && FlareAmount > 0 && (int)FlyingStatus == (int)FlyingState.Flying)
        {
            FlareAmount--;
            m_flaresSound.Play();
            m_flaresEffect = Instantiate(FlaresEffect, transform.position, Quaternion.identity) as GameObject;
            if (OnFiredFlares != null)
            {
                // Listeners are given a point 1.5 units below the helicopter along its local down
                // axis, not its centre.
                OnFiredFlares(transform.position + (transform.up * -1.5f));
            }
        }
    }

    public void ProvideProvisions(Provision provisions)
    {
        // Provision is a flag set, so one pickup can restore health, ammo and flares together.
        // Each flag adds only one unit.
        if ((provisions & Provision.Health) != 0)
        {
            Repair(1);
        }
        if ((provisions & Provision.Ammo) != 0)
        {
            PrimaryWeapon.Replenish(1);
            SecondayWeapon.Replenish(1);
        }
        if ((provisions & Provision.Flares) != 0)
        {
            FlareAmount++;
            if (FlareAmount > MaxFlareAmount)
            {
                FlareAmount = MaxFlareAmount;
            }
        }
    }

    /// <summary>
    /// Raises the hit event.. called by any object that hits this helicopter
    /// </summary>
    /// <param name="value">The raw damage of the projectile that just hit us</param>
    public void Hit(int value, Unit attacker, WeaponType weaponType)
    {
        // ignore hits when dead
        if (FlyingStatus == FlyingState.Crashing || FlyingStatus == FlyingState.Crashed)
        {
            return;
        }

        // Armour scales raw damage, then the result is clamped to 1..100 and truncated, so every
        // accepted hit costs at least 1 health and never more than 100. With ArmourRatio 0.5 a raw
        // hit of 7 gives 3.5, which becomes 3; a raw hit of 1 gives 0.5, which is raised to 1.
        int damage = (int)Mathf.Clamp(value * ArmourRatio,1.0f,100.0f);

        // DamageTaken and the OnHit event count the reduced damage even while invincible, so
        // statistics keep growing when Health does not.
        DamageTaken += damage;

        if (OnHit != null)
        {
            OnHit(value, damage);
        }

        if (!m_invicible)
        {
            // deal with the attack damage on this helicopter due to a projectile impact
            Health -= damage;
        }

        // The Health <= 0 check runs even when invincible, so a Health already at or below zero
        // still starts the crash.
        if (Health <= 0)
        {
            Health = 0;
            HealthDecay();

            // trigger a crashing action... will start crashing the heli and plunmmeting to the ground
            m_detectionZoneCollider.radius = CrashingRadius;
            ChangeState(FlyingState.Crashing);
        }
        else
        {
            HealthDecay();
        }
    }
    
    /// <summary>
    /// Decays the health.
    /// </summary>
    private void HealthDecay()
    {
        // stage 1 of the smoke effect
        if (Health > OnSmokeHealth)
        {
            if (m_smokeEffect)
            {
                Destroy(m_smokeEffect);
            }
            if (m_denseSmokeEffect)
            {
                Destroy(m_denseSmokeEffect);
            }
            if (m_fireSmokeEffect)
            {
                Destroy(m_fireSmokeEffect);
            }
        }
        // stage 3 of the smoke effect (light smoke to full engine fire)
        else if (Health < OnFireSmokeHealth)
        {
            if (m_smokeEffect)
            {
                Destroy(m_smokeEffect);
            }
            if (m_denseSmokeEffect)
            {
                Destroy(m_denseSmokeEffect);
            }
            // Only one effect of each stage exists at a time; the null check stops a new instance
            // being spawned on every hit within the same stage.
            if (!m_fireSmokeEffect)
            {
                m_fireSmokeEffect = Instantiate(FireSmokeEffect, transform.position + SmokeOffset, Quaternion.Euler(SmokeRotation)) as GameObject;
                m_fireSmokeEffect.transform.parent = transform;
            }
        }
        // stage 2 of the smoke effect
        else if (Health < OnDenseSmokeHealth)
        {
            if (m_smokeEffect)
            {
                Destroy(m_smokeEffect);
            }
            if (m_fireSmokeEffect)
            {
                Destroy(m_fireSmokeEffect);
            }
            if (!m_denseSmokeEffect)
            {
                m_denseSmokeEffect = Instantiate(DenseSmokeEffect, transform.position + SmokeOffset, Quaternion.Euler(SmokeRotation)) as GameObject;
                m_denseSmokeEffect.transform.parent = transform;
            }
        }
        // reached below stage 1.. lets smoke
        else if (Health < OnSmokeHealth)
        {
            if (m_denseSmokeEffect)
            {
                Destroy(m_denseSmokeEffect);
            }
            if (m_fireSmokeEffect)
            {
                Destroy(m_fireSmokeEffect);
            }
            if (!m_smokeEffect)
            {
                m_smokeEffect = Instantiate(SmokeEffect, transform.position + SmokeOffset, Quaternion.Euler(SmokeRotation)) as GameObject;
                m_smokeEffect.transform.parent = transform;
            }
        }
    }

    /// <summary>
    /// Repair the helicopter by this value
    /// </summary>
    /// <param name="value">The amount of [0-100] between 1 & 100</param>
    public void Repair(int value = 1)
    {
        // temp repair function
        Health += value;
        // Health is capped at 100 even if the starting health was different.
        if (Health > 100)
        {
            Health = 100;
        }
        HealthDecay();
    }

    /// <summary>
    /// Inits this helicopter based on its state and animator
    /// </summary>
    /// <param name="status">The state this helicopter is in</param>
    /// <param name="force">Wether to force the state change even if it is the same as the current one</param>
    private bool ChangeState(FlyingState status, bool force = false)
    {
        // The same state is not re-entered unless forced, so the event fires only on real changes.
        // It returns true only when the state was applied.
        if (FlyingStatus != status || force)
        {
            FlyingStatus = status;

            if (m_animator)
            {
                // All state bools are cleared before the new one is set, so exactly one is true at
                // a time.
                foreach (int trig in m_animatorLookup.Values)
                {
                    m_animator.SetBool(trig, false);
                }
                m_animator.SetBool(m_animatorLookup[status], true);
            }

            if (OnStatusChanged != null)
            {
                OnStatusChanged(FlyingStatus);
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Debug function to make this heli invicible
    /// </summary>
    public void DebugMakeInvicible()
    {
        m_invicible = true;
    }

    /// <summary>
    /// Debug function to supply the helicopter with an infinite amount of missiles
    /// </summary>
    public void DebugInifiniteMissiles()
    {
        (SecondayWeapon as ProjectileWeapon).Ammo = -1; 
    }

    /// <summary>
    /// Increase the radius of the detection zone
    /// </summary>
    /// <param name="radius">The radius to increase the collider to</param>
    public void IncreaseDetectionZone(float radius)
    {
        m_detectionZoneCollider.radius = radius;
    }

    /// <summary>
    /// Reset the radius of the detection zone
    /// </summary>
    public void ResetDetectionZone()
    {
        m_detectionZoneCollider.radius = m_originalDetectionRadius;
    }

    /// <summary>
    /// Determines whether the position sent is within the attack arc for this helicopter at the front
    /// </summary>
    /// <param name="position">The position to test</param>
    /// <returns>True if the object is within the arc</returns>
    bool PositionWithinAttackArc(Vector3 position)
    {
        position -= transform.position;
        // The angle is measured in 3D, so tilt and height difference also count;
        // MissileAttackAngle is the half-angle either side of forward.
        return Vector3.Angle(transform.forward, position) < MissileAttackAngle;
    }

    public void FireWeapon(Destructible destructible, bool secondaryWeapon)
    {
        if (FlyingStatus != FlyingState.Flying)
        {
            // can't fire weapons if not at least flying!
            return;
        }

        if (secondaryWeapon)
        {
            // Secondary fire at a target needs it to be visible, in range and in the front arc,
            // and leaves the primary lock untouched.
            if (destructible.IsVisible
                && Vector3.Distance(destructible.TargetPosition, transform.position) < SecondayWeapon.Range
                && PositionWithinAttackArc(destructible.TargetPosition))
            {
                SecondayWeapon.Fire(destructible);
            }
        }
        else if (destructible != m_target)
        {
            ReleaseTarget();
            m_target = destructible;
            m_target.Targeted(true);
        }
    }

    /// <summary>
    /// Fire the weapon at a position with either the primary or secondary weapon
    /// </summary>
    /// <param name="position">The position to fire at</param>
    /// <param name="secondaryWeapon">Wether to use the primary or secondary weapon</param>
    public void FireWeapon(Vector3 position, bool secondaryWeapon)
    {
        if (FlyingStatus != FlyingState.Flying)
        {
            // can't fire weapons if not at least flying!
            return;
        }

        // The target is released first, so the m_target branch below never runs and a position tap
        // always fires at the position.
        ReleaseTarget();

        if (m_target)
        {
            this.FireWeapon(m_target, secondaryWeapon);
        }
        else
        {
            if (secondaryWeapon)
            {
                if (Vector3.Distance(position, transform.position) < SecondayWeapon.Range
                    && PositionWithinAttackArc(position))
                {
                    SecondayWeapon.Fire(position);
                }
            }
            else
            {
                PrimaryWeapon.Fire(position);
            }
        }
    }

    /// <summary>
    /// A destructible was destroyed event
    /// </summary>
    /// <param name="destructible">The destructible that was destroyed</param>
    private void DestructibleDestroyedEvent(Destructible destructible, Unit attacker, WeaponType weaponType, bool empd)
    {
        // The target is dropped without calling Targeted(false), because the destructible has
        // already been destroyed.
        if (m_target == destructible)
        {
            m_target = null;
        }
    }

    /// <summary>
    /// Release the current target
    /// </summary>
    void ReleaseTarget()
    {
        if (m_target)
        {
            m_target.Targeted(false);
            m_target = null;
        }
    }

    /// <summary>
    /// Helicopter Movement Methods
    /// </summary>
    public void StrafeLeft()
    {
        if (CanStrafe)
        {
            // Strafing lowers drag and pushes sideways with acceleration force; it is ignored
            // unless CanStrafe is set.
            rigidbody.drag = Mathf.Clamp(rigidbody.drag - (Acceleration * m_elapsedTime), k_stoppingDistance, 1.0f);
            rigidbody.AddForce(-(transform.right * StrafeSpeed * m_elapsedTime), ForceMode.Acceleration);
        }
    }

    public void StrafeRight()
    {
        if (CanStrafe)
        {
            rigidbody.drag = Mathf.Clamp(rigidbody.drag - (Acceleration * m_elapsedTime), k_stoppingDistance, 1.0f);
            rigidbody.AddForce(transform.right * StrafeSpeed * m_elapsedTime, ForceMode.Acceleration);
        }
    }

    void MoveForward()
    {
        rigidbody.drag = Mathf.Clamp(rigidbody.drag - (Acceleration * m_elapsedTime), k_stoppingDistance, 1.0f);
        if (rigidbody.velocity.magnitude < MaxSpeed)
        {
            rigidbody.AddForce(transform.forward * (Acceleration * m_elapsedTime), ForceMode.Acceleration);
        }
        CurrentSpeed = rigidbody.velocity.magnitude;
        
        DistanceTravelled += CurrentSpeed * Time.deltaTime;
        if (CurrentSpeed > (MaxSpeed - 1))
        {
            DistanceTravelledAtFullSpeed += CurrentSpeed * Time.deltaTime;
        }

        // use this to tilt the helicopter based on the direction of travel and acceleration. 
        // I have used both clamped lerps and acceleration to provide a smooth natural rotation calculation
        m_tilt = Mathf.Clamp(CurrentSpeed / MaxSpeed * MaxTilt * TiltSpeed, 0, MaxTilt);
        Quaternion quat = transform.rotation;
        quat = Quaternion.Euler(m_tilt, quat.eulerAngles.y, quat.eulerAngles.z);
        transform.rotation = quat;
    }

    void MoveBackward()
    {
        rigidbody.drag = Mathf.Clamp(rigidbody.drag - (Acceleration * m_elapsedTime), k_stoppingDistance, 1.0f);
        if (rigidbody.velocity.magnitude < MaxSpeed)
        {
            rigidbody.AddForce(-transform.forward * (Acceleration * m_elapsedTime), ForceMode.Acceleration);
        }

        CurrentSpeed = rigidbody.velocity.magnitude;
        
        // use this to tilt the helicopter based on the direction of travel and acceleration. 
        // I have used both clamped lerps and acceleration to provide a smooth natural rotation calculation
        m_tilt = Mathf.Clamp(-CurrentSpeed / MaxSpeed * MaxTilt * TiltSpeed, 0, MaxTilt);
        Quaternion quat = transform.rotation;
        quat = Quaternion.Euler(m_tilt, quat.eulerAngles.y, quat.eulerAngles.z);
        transform.rotation = quat;
    }

    void TurnRight()
    {
        transform.Rotate(Vector3.up, Time.deltaTime * RotationSpeed);
    }

    void TurnLeft()
    {
        transform.Rotate(Vector3.up, -(Time.deltaTime * RotationSpeed));
    }

    /// <summary>
    /// Analog control
    /// </summary>
    /// <param name="movement"></param>
    public void AnalogMove(Vector2 movement)
    {
        // After landing, analog and touch input are ignored for two seconds (see Land) so the same
        // input cannot immediately trigger a take-off.
        if (Time.time < m_landedTimer)
        {
            return;
        }
        // map a destination to the direction sent in and then call move to point
        Vector3 dest = transform.position;
        // The stick value is turned into a point two units per axis away on the ground plane; a
        // full stick of (1, 0) targets a point 2 units along world x at flight height.
        dest.x += movement.x * 2;
        dest.z += movement.y * 2;
        // The destination height is always FlightHeight, because HeightAtPoint ignores its
        // argument.
        dest.y = HeightAtPoint(dest);

        // Input while landed stores the destination and starts taking off; it is used once Flying
        // is reached. Input during Landing, Crashing or Crashed is ignored.
        if (FlyingStatus == FlyingState.Landed)
        {
            // if we are landed, this cues the take off sequence and resumes normal flight
            m_destination = dest;
            ChangeState(FlyingState.TakingOff);
        }
        else if ((int)FlyingStatus == (int)FlyingState.Flying || FlyingStatus == FlyingState.TakingOff)
        {
            m_destination = dest;
        }
    }

    /// <summary>
    /// Debug mode only control
    /// </summary>
    /// <param name="destination"></param>
    public void FlyTo(Vector3 destination)
    {
        if (Time.time < m_landedTimer)
        {
            return;
        }
        destination.y = HeightAtPoint(destination);
        // Taps closer than DeadZone (0.75 by default) to the helicopter, measured after the height
        // is replaced by FlightHeight, are ignored so small taps do not make it turn in place.
        if (Vector3.Distance(transform.position, destination) < DeadZone)
        {
            return;
        }
        if (FlyingStatus == FlyingState.Landed)
        {
            m_destination = destination;
            ChangeState(FlyingState.TakingOff);
        }
        else if ((int)FlyingStatus == (int)FlyingState.Flying || FlyingStatus == FlyingState.TakingOff)
        {
            m_destination = destination;  
        }
    }

    public void Stop()
    {
        if ((int)FlyingStatus == (int)FlyingState.Flying)
        {
            m_destination = null;
        }
    }

    public void LandAt(Vector3 destination)
    {
        // Landing drops the primary target even when the helicopter is not flying and no landing
        // starts.
        ReleaseTarget();

        if ((int)FlyingStatus == (int)FlyingState.Flying)
        {
            destination.y = HeightAtPoint(destination);
            m_destination = destination;
            ChangeState(FlyingState.Landing);
        }
    }

    float m_landedTimer = float.MinValue;
    /// <summary>
    /// Move this helicopter to the current destination located in the member value
    /// </summary>
    void Move()
    {
        Vector3 pos = transform.position;
        Quaternion rot = transform.rotation;

        if (m_destination.HasValue)
        {
            // The distance includes height while the direction ignores it, so the helicopter turns
            // only around the vertical axis while still slowing on the true 3D distance.
            float distanceToTarget = Vector3.Distance(m_destination.Value, pos);
            Vector3 direction = m_destination.Value - pos;
            direction.y = 0;
            // The destination is only cleared once it is closer than 0.2, which in practice
            // happens only in Landing. Horizontal and vertical position would need to match
            // exactly for this LookRotation to get a zero vector.
            Quaternion toward = Quaternion.LookRotation(direction);

            rot = Quaternion.RotateTowards(rot, toward, RotationSpeed * m_elapsedTime);

            // add drag based on the angle between current look direction and intended look direction
            Vector3 direction2 = toward.eulerAngles;
            direction2.x = 0;
            Vector3 direction3 = rot.eulerAngles;
            direction3.x = 0;
            float distance2 = Quaternion.Angle(Quaternion.Euler(direction2), Quaternion.Euler(direction3));

            // While landing the helicopter is moved by position lerp rather than forces, and
            // physics is switched off once inside StoppingDistance.
            if (FlyingStatus == FlyingState.Landing)
            {
                if (distanceToTarget < StoppingDistance)
                {
                    TurnOffPhysics();
                }

                // Each frame the lerp covers m_elapsedTime of the remaining distance, so at 0.02 s
                // per step it closes 2% of the gap and slows as it gets closer.
                pos = Vector3.Lerp(pos, m_destination.Value, 1.0f * m_elapsedTime);
                transform.position = pos;

                // Clearing the destination here lets FixedUpdate start lowering the helicopter
                // straight down toward the ground.
                if (distanceToTarget < 0.2f)
                {
                    m_destination = null;
                }
            }
            else
            {
                // Every non-landing Move re-enables physics, which also restores control after the
                // kinematic periods of taking off.
                TurnOnPhysics();

                if (distanceToTarget < StoppingDistance)
                {
                    // decrement speed in relation to acceleration this is the rate the helicopter slows towards its destination 
                    rigidbody.drag = Mathf.Clamp(rigidbody.drag + (Acceleration * m_elapsedTime), k_stoppingDistance, 1.0f);
                }
                else
                {
                    // decrement speed in relation to acceleration this is the rate the helicopter speeds towards its destination
                    rigidbody.drag = Mathf.Clamp(rigidbody.drag - (Acceleration * m_elapsedTime), k_stoppingDistance, 1.0f);
                    // add speed only if its higher than the current helicopters speed
                    if (rigidbody.velocity.magnitude < MaxSpeed && distance2 < MinAngleForFlight)
                    {
                        rigidbody.AddForce(transform.forward * (Acceleration * m_elapsedTime), ForceMode.Acceleration);
                    }
                }
            }
        }
        else
        {
            // With no destination the drag rises at Acceleration times Decceleration; with the
            // defaults 2 and 10 that is 20 per second, so drag reaches its cap of 1 within about
            // 0.05 s.
            rigidbody.drag = Mathf.Clamp(rigidbody.drag + (Acceleration * Decceleration * m_elapsedTime), k_stoppingDistance, 1.0f);
        }

        CurrentSpeed = rigidbody.velocity.magnitude;

        // DistanceTravelled adds the distance covered in each physics step, in world units.
        DistanceTravelled += CurrentSpeed * Time.deltaTime;
        // Full speed counts as anything within 1 unit of MaxSpeed; with MaxSpeed 10 any speed
        // above 9 counts.
        if (CurrentSpeed > (MaxSpeed - 1))
        {
            DistanceTravelledAtFullSpeed += CurrentSpeed * Time.deltaTime;
        }

        // use this to tilt the helicopter based on the direction of travel and acceleration. 
        // I have used both clamped lerps and acceleration to provide a smooth natural rotation calculation
        m_tilt = Mathf.Clamp(CurrentSpeed / MaxSpeed * MaxTilt * TiltSpeed, 0, MaxTilt);
        rot = Quaternion.Euler(m_tilt, rot.eulerAngles.y, rot.eulerAngles.z);
        transform.rotation = rot;
    }

    bool HitGround()
    {
        // The ground is taken to be world height 0.1; landing and crashing both end below this
        // height whatever the terrain.
        return transform.position.y < 0.1f;
    }

    /// <summary>
    /// Returns whether the helicopter can move by a height at the current position
    /// </summary>
    /// <returns>Boolean representing wether the heli is high enough to move</returns>
    bool AtHeight()
    {
        return transform.position.y > FlightHeight;
    }

    float HeightAtPoint(Vector3 position)
    {
        return FlightHeight;
    }

    /// <summary>
    /// Returns whether the helicopter can move horizontally as it has taken off to the height needed
    /// </summary>
    /// <returns>Boolean representing wether the heli is high enough to move</returns>
    bool AtMovementHeight()
    {
        return transform.position.y > HeightBeforeMovement;
    }


    /// <summary>
    /// Crasher function for the helicopter, this will start a particle effect and animation of the helicopter falling off of its landing wheels
    /// until finally it hits the ground with a fiery explosion. The state changes to FlyingState.Crashed and we wait for reset or game end call
    /// </summary>
    void Crash()
    {
        ChangeState(FlyingState.Crashed);

        Instantiate(ExplosionEffect, transform.position, Quaternion.identity);

        if (m_explosionSound)
        {
            m_explosionSound.Play();
        }

        // The crash explosion damages everything within CrashingRadius, credited to the active
        // helicopter.
        GameplayManager.Explosion(transform.position, CrashingRadius, CrashingDamage, Unit.ActiveHelicopter, WeaponType.NA);

        foreach (MeshRenderer r in m_modelRenderers)
        {
            r.enabled = false;
        }
        foreach (MeshRenderer r in m_wreckageRenderers)
        {
            r.enabled = true;
        }
    }

    /// <summary>
    /// Called after a timer once this helicopter has landed
    /// </summary>
    void Land()
    {
        // Land sets the two-second input lockout that AnalogMove and FlyTo check.
        m_landedTimer = Time.time + 2.0f;
        ChangeState(FlyingState.Landed);
    }

    /// <summary>
    /// Turns of physics on the helicopters rigidbody
    /// </summary>
    void TurnOffPhysics()
    {
        // Velocity is cleared before the body becomes kinematic, because a kinematic body's
        // velocity cannot be set afterwards. A velocity saved by Slow is dropped, so Resume keeps
        // the body kinematic.
        if (!rigidbody.isKinematic)
        {
            rigidbody.velocity = Vector3.zero;
            rigidbody.isKinematic = true;
            m_saveVelocity = null;
        }
    }

    /// <summary>
    /// Turns on physics on the helicopters rigidbody
    /// </summary>
    void TurnOnPhysics()
    {
        if (rigidbody.isKinematic)
        {
            // The body is made dynamic before its velocity is zeroed, so it starts from rest
            // rather than from any earlier value.
            rigidbody.isKinematic = false;
            rigidbody.velocity = Vector3.zero;
        }
    }

    void OnTriggerEnter(Collider otherCollider)
    {
        // deal with the attack damage on this helicopter due to a projectile impact
        Projectile projectile = otherCollider.GetComponent<Projectile>();
        if (projectile)
        {
            // Each projectile entering the trigger pushes the helicopter along its direction with
            // a fixed force of 10000.
            rigidbody.AddForce(projectile.Direction * 10000);
        }

        // Destructibles are damaged by contact only after the crash has landed, not while falling.
        if (FlyingStatus == FlyingState.Crashed)
        {
            // deal with destructibles being destroyed by the crashing helicopter
            Destructible destructible = otherCollider.GetComponent<Destructible>();
            if (destructible)
            {
                destructible.Hit(CrashingDamage, Unit.ActiveHelicopter, WeaponType.NA);
            }
        }
    }

    void OnTriggerExit(Collider otherCollider)
    {
    }

    /// <summary>
    /// Pause this instance, saving the state of its effects, sounds and physics
    /// </summary>
    public void Pause()
    {
        m_paused = true;

        if (m_animator)
        {
            m_saveAnimationSpeed = m_animator.speed;
            m_animator.speed = 0;
        }
        if (m_flaresEffect)
        {
            m_saveFlaresEffectSpeed = m_flaresEffect.particleSystem.playbackSpeed;
            m_flaresEffect.particleSystem.Pause();
        }
        if (m_dust)
        {
            m_saveDustEffectSpeed = m_dust.particleSystem.playbackSpeed;
            m_dust.particleSystem.Pause();
        }
        if (m_smokeEffect)
        {
            m_saveSmokeSpeed = m_smokeEffect.particleSystem.playbackSpeed;
            m_smokeEffect.particleSystem.Pause();
        }
        // All three smoke stages share one saved speed; only one stage exists at a time, so the
        // last one written is the one in use.
        if (m_fireSmokeEffect)
        {
            m_saveSmokeSpeed = m_fireSmokeEffect.particleSystem.playbackSpeed;
            m_fireSmokeEffect.particleSystem.Pause();
        }
        if (m_denseSmokeEffect)
        {
            m_saveSmokeSpeed = m_denseSmokeEffect.particleSystem.playbackSpeed;
            m_denseSmokeEffect.particleSystem.Pause();
        }
        if (m_lockOnEffect)
        {
            m_saveLockOnEffectSpeed = m_lockOnEffect.particleSystem.playbackSpeed;
            m_lockOnEffect.particleSystem.Pause();
        }
        if (m_lockonSound.isPlaying)
        {
            m_lockonSound.Pause();
        }
        // Only a dynamic body has its velocities saved; Resume restores physics only when they
        // were saved, so a kinematic helicopter stays kinematic.
        if (!rigidbody.isKinematic)
        {
            m_saveVelocity = rigidbody.velocity;
            m_saveAngularVelocity = rigidbody.angularVelocity;
            rigidbody.isKinematic = true;
            if (m_hoverSound.isPlaying)
            {
                m_hoverSound.Pause();
            }
            if (m_landedSound.isPlaying)
            {
                m_landedSound.Pause();
            }
        }
    }

    /// <summary>
    /// Resume this instance after a pause event has occured
    /// </summary>
    public void Resume()
    {
        // Resume also ends slow motion, resetting the time factor and sound pitch to normal.
        m_slowfactor = 1;

        m_paused = false;

        if (m_animator)
        {
            m_animator.speed = m_saveAnimationSpeed;
        }
        if (m_flaresEffect)
        {
            m_flaresEffect.particleSystem.Play();
            m_flaresEffect.particleSystem.playbackSpeed = m_saveFlaresEffectSpeed;
        }
        if (m_dust)
        {
            m_dust.particleSystem.Play();
            m_dust.particleSystem.playbackSpeed = m_saveDustEffectSpeed;
        }
        if (m_smokeEffect)
        {
            m_smokeEffect.particleSystem.Play();
            m_smokeEffect.particleSystem.playbackSpeed = m_saveSmokeSpeed;
        }
        if (m_fireSmokeEffect)
        {
            m_fireSmokeEffect.particleSystem.Play();
            m_fireSmokeEffect.particleSystem.playbackSpeed = m_saveSmokeSpeed;
        }
        if (m_denseSmokeEffect)
        {
            m_denseSmokeEffect.particleSystem.Play();
            m_denseSmokeEffect.particleSystem.playbackSpeed = m_saveSmokeSpeed;
        }
        if (m_lockOnEffect)
        {
            m_lockOnEffect.particleSystem.Play();
            m_lockOnEffect.particleSystem.playbackSpeed = m_saveLockOnEffectSpeed;
        }
        if (m_lockonSound.isPlaying)
        {
            m_lockonSound.pitch = 1f;
        }
        if (m_hoverSound.isPlaying)
        {
            m_hoverSound.pitch = 1f;
        }
        if (m_landedSound.isPlaying)
        {
            m_landedSound.pitch = 1f;
        }
        if (m_saveVelocity.HasValue)
        {
            rigidbody.isKinematic = false;
            rigidbody.velocity = m_saveVelocity.Value;
            rigidbody.angularVelocity = m_saveAngularVelocity.Value;
            rigidbody.WakeUp();
            m_saveVelocity = null;
            m_saveAngularVelocity = null;
        }
    }

    public void Slow(float factor)
    {
        // Slow multiplies the current speeds once; a second call before Resume is ignored, so the
        // saved values stay those from just before the first call, and Resume restores them.
        if (m_slowfactor != 1f)
        {
            return;
        }
        m_slowfactor = factor;

        if (m_animator)
        {
            m_saveAnimationSpeed = m_animator.speed;
            m_animator.speed *= factor;
        }
        if (m_flaresEffect)
        {
            m_saveFlaresEffectSpeed = m_flaresEffect.particleSystem.playbackSpeed;
            m_flaresEffect.particleSystem.playbackSpeed *= factor;
        }
        if (m_dust)
        {
            m_saveDustEffectSpeed = m_dust.particleSystem.playbackSpeed;
            m_dust.particleSystem.playbackSpeed *= factor;
        }
        if (m_smokeEffect)
        {
            m_saveSmokeSpeed = m_smokeEffect.particleSystem.playbackSpeed;
            m_smokeEffect.particleSystem.playbackSpeed *= factor;
        }
        if (m_fireSmokeEffect)
        {
            m_saveSmokeSpeed = m_fireSmokeEffect.particleSystem.playbackSpeed;
            m_fireSmokeEffect.particleSystem.playbackSpeed *= factor;
        }
        if (m_denseSmokeEffect)
        {
            m_saveSmokeSpeed = m_denseSmokeEffect.particleSystem.playbackSpeed;
            m_denseSmokeEffect.particleSystem.playbackSpeed *= factor;
        }
        if (m_lockOnEffect)
        {
            m_saveLockOnEffectSpeed = m_lockOnEffect.particleSystem.playbackSpeed;
            m_lockOnEffect.particleSystem.playbackSpeed *= factor;
        }
        if (m_lockonSound.isPlaying)
        {
            m_lockonSound.pitch *= factor;
        }
        if (m_hoverSound.isPlaying)
        {
            m_hoverSound.pitch *= factor;
        }
        if (m_landedSound.isPlaying)
        {
            m_landedSound.pitch *= factor;
        }
        if (!rigidbody.isKinematic)
        {
            m_saveVelocity = rigidbody.velocity;
            m_saveAngularVelocity = rigidbody.angularVelocity;
            // Velocities are scaled once; after that, forces keep acting at the scaled step sizes
            // set through m_elapsedTime.
            rigidbody.velocity *= factor;
            rigidbody.angularVelocity *= factor;
        }
    }

    /// <summary>
    /// IDamagable Interface properties
    /// </summary>
    public bool Damagable
    {
        get
        {
            return FlyingStatus != FlyingState.Crashed;
        }
    }

    public Vector3 TargetPosition
    {
        get
        {
            // While a flares effect exists the reported aim point drops one unit below the
            // helicopter. The reference is never cleared, so the offset stays until that object is
            // destroyed.
            return m_flaresEffect ? transform.position + Vector3.down : transform.position;
        }
    }

    public bool Attackable
    {
        get
        {
            return FlyingStatus == FlyingState.Flying;
        }
    }

    public int Layer
    {
        get
        {
            return gameObject.layer;
        }
    }

    public Vector3 Direction
    {
        get
        {
            return rigidbody.velocity.normalized;
        }
    }

    public float Speed
    {
        get
        {
            return CurrentSpeed;
        }
    }

    public int Priority
    {
        get
        {
            return AttackPriority;
        }
    }

    public bool IsVisible
    {
        get
        {
            // Visibility follows the first model renderer only; with none it is never visible.
            return m_modelRenderers.Length > 0 ? m_modelRenderers[0].isVisible : false;
        }
    }
}
