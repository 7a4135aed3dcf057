/*
 * Models a damageable, destroyable scene object. Hit applies armour-scaled damage to a health
 * percentage and spawns smoke below a threshold. At zero health it calls Destroyed, which swaps
 * the model for wreckage, may launch the rigidbody, fires knock-on explosions and raises static
 * and per-instance events. Awake captures the pose, health and renderer sets that Reset uses to
 * restore the intact state, so Awake must run before Reset. Update refreezes a launched body after
 * a rest time and ends the beacon countdown that Detected starts; Pause, Resume and Slow set the
 * paused flag and slow factor it reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[NTExposedClass("Destructible")]
[AddComponentMenu("ElnoTec/Components/Destructible")]
[RequireComponent(typeof(Collider))]
[NTExposedClassRequirements("Collider")]
public class Destructible : MonoBehaviour, IPausable, IDamagable
{
#region NTExposed
    [NTExposedProperty("Used for unit comparison in challenges")]
    public string ChallengeKey = string.Empty;
    /// <summary>
    /// Awake copies this into m_originalHealth for Reset to restore; Hit lowers it and clamps it at
    /// zero.
    /// </summary>
    [NTExposedProperty("The starting health percentage (changes during gameplay)")]
    public int Health = 100;
    [NTExposedProperty("The score associated with this unit")]
    public int Score;
    [NTExposedProperty("The priority given to this target being attacked over others (the higher the priority the more it will be attack first or swapped to be attacked!)")]
    public int AttackPriority;
    /// <summary>
    /// HealthDecay uses a strict less-than, so with 50 the smoke first appears at 49.
    /// </summary>
    [NTExposedProperty("The health percentage at which becomes on fire")]
    public int OnFireHealth = 50;
    /// <summary>
    /// Hit multiplies each hit by this before clamping, so with 0.5 a hit of 30 removes 15 health.
    /// </summary>
    [NTExposedSlider(0.1f, 1f, "On each damage taken event this ratio will lessen the impact (1 all damage -> 0 no damage)")]
    public float ArmourRatio = 1f;
    [NTExposedProperty("The explosion effect when the enemy is destroyed")]
    public GameObject ExplosionEffect;
    [NTExposedProperty("The explosion sound effect")]
    public AudioClip ExplosionSound;
    [NTExposedProperty("The force of the explosion (i.e. barrel shooting into the air) ... must have a rigidbody attached!")]
    public Vector3 ExplosionForce = Vector3.zero;
    /// <summary>
    /// Destroyed only triggers a knock-on explosion when this is above 0.1 and LocalExplosionDamage
    /// is above zero.
    /// </summary>
    [NTExposedProperty("This is the knock on explosion radius (0f = no chain reactions)")]
    public float LocalExplosionRadius = 2f;
    [NTExposedProperty("This is the knock on explosion damage (0f = no chain reactions)")]
    public int LocalExplosionDamage = 1;
    [NTExposedProperty("The min wait for a chain reaction explosion to occur")]
    public float ChainReactionMinWait;
    /// <summary>
    /// Exactly zero makes the knock-on explosion immediate; any other value starts a coroutine with
    /// a random delay between the min and this max.
    /// </summary>
    [NTExposedProperty("The max wait for a chain reaction explosion to occur")]
    public float ChainReactionMaxWait;
    [NTExposedProperty("Wheather of not to have the lights on (if this unit has any) during night vision")]
    public bool LightsOn = true;
    [NTExposedProperty("The smoke effect coming from the helicopter when it is on fire")]
    public GameObject SmokeEffect;
    [NTExposedProperty("Where the smoke effect is coming from position")]
    public Vector3 SmokeOffset;
    [NTExposedProperty("The emp effect")]
    public ParticleSystem EmpEffect;
    [NTExposedProperty("Where the emp effect is coming from position")]
    public Vector3 EmpOffset;
    [NTExposedProperty("Where the smoke effect is coming from rotation")]
    public Vector3 SmokeRotation;
    [NTExposedProperty("The standard model")]
    public GameObject Model;
    [NTExposedProperty("The wreckage")]
    public GameObject WreckageModel;
#endregion
    
    /// <summary>
    /// Seconds the beacon stays on after a helicopter detection, counted only while playing,
    /// unpaused and not EMP'd.
    /// </summary>
    private const float k_beaconTime = 3f;
    /// <summary>
    /// Seconds a launched rigidbody flies before Update freezes it and turns its collider off.
    /// </summary>
    private const float k_restTime = 5f;

    protected float m_elapsedTime;
    protected bool m_paused;
    
    /// <summary>
    /// Time.time until which the unit counts as EMP'd; float.MinValue means not EMP'd, since
    /// Time.time is never below it.
    /// </summary>
    private float m_emptimer = float.MinValue;
    private float m_slowfactor = 1f;
    /// <summary>
    /// Time.time at which the beacon switches off, or null when no countdown runs.
    /// </summary>
    private float? m_beacontimer;

    private Beacon m_beacon;
    private IntelMarker m_marker;

    /// <summary>
    /// Null until the first Update after a launch, then the time the body will be frozen.
    /// </summary>
    private float? m_restTimer;
    private bool m_explodedForceUsed;

    private DownForceEffect m_downForceEffect;

    /// <summary>
    /// Cleared when a delayed chain reaction is scheduled and set by Reset, so a coroutine that
    /// wakes after a Reset skips its explosion.
    /// </summary>
    private bool m_explosionReset;

    // Used to reset position
    private Vector3 m_originalPosition;
    private Quaternion m_originalRotation;
    private int m_originalHealth;

    private MeshRenderer[] m_modelRenderers;
    private MeshRenderer[] m_wreckageRenderers;
    /// <summary>
    /// Every child renderer on the NightVision layer; these are switched by GameObject activation
    /// rather than renderer.enabled.
    /// </summary>
    private MeshRenderer[] m_nightRenderers;

    private GameObject m_smokeEffect;

    private ExplosionComponent[] m_explosionComponents;

    private AudioSource m_explosionSound;

    public enum State : int
    {
        Intact,
        Destroyed
    }

    /// <summary>
    /// Returns the position captured in Awake, so it does not follow a launched body or a Reset to
    /// a new position.
    /// </summary>
    public virtual Vector3 TargetPosition { get { return m_originalPosition; } }

    /// <summary>
    /// Example: Emp(3) at time 10 sets the timer to 13, so this is true until Time.time reaches 13.
    /// </summary>
    public bool Empd { get { return Time.time < m_emptimer; } }
    public bool Damagable { get { return Status == State.Intact; } }
    public int Layer { get { return gameObject.layer;  } }

    public State Status { get; protected set; }
    public Vector3 Direction { get { return Vector3.zero; } }
    public float Speed { get { return 0f; } }
    public int Priority { get { return AttackPriority; } }

    /// <summary>
    /// Visibility is taken only from the first model renderer, and is false when there are none,
    /// as when no Model is assigned.
    /// </summary>
    public bool IsVisible { get { return m_modelRenderers != null && m_modelRenderers.Length > 0 ? m_modelRenderers[0].isVisible : false; } }
    public Transform KillCamera { get; protected set; }
    public Unit KillerUnit { get; protected set; }

    // Events
    public static Action<Destructible, State> OnStatusChanged;
    /// <summary>
    /// Raised from Destroyed with the attacker, weapon and whether the unit was EMP'd at that
    /// moment.
    /// </summary>
    public static Action<Destructible, Unit, WeaponType, bool> OnDestructibleDestroyed;
    public Action OnDestroyed;
    public Action OnDetected;

    /// <summary>
    /// Shared by all instances; -1 means not looked up yet, and since LayerMask.NameToLayer also
    /// returns -1 for a missing layer, the lookup then repeats in each Awake.
    /// </summary>
    private static int ms_helicopterLayer = -1;

    protected virtual void Awake()
    {
        if (string.IsNullOrEmpty(ChallengeKey))
        {
            Debug.LogWarning("No ChallengeKey set for " + name + " this object will not register in challenges or other system operations!");
        }

        // Captured before anything moves, for Reset and TargetPosition.
        m_originalPosition = transform.position;
        m_originalRotation = transform.rotation;
        m_originalHealth = Health;

        Status = State.Intact;

        if (ms_helicopterLayer == -1)
        {
            ms_helicopterLayer = LayerMask.NameToLayer("Helicopter");
        }

        // Model
        if (!Model)
        {
            Debug.LogError("No model assigned to: " + name);
        }
        else
        {
            // Left null when Model is missing; the loops over these renderers and IsVisible check
            // for null.
            m_modelRenderers = Model.GetComponentsInChildren<MeshRenderer>();
        }

        // Wreckage
        if (!WreckageModel)
        {
            Debug.LogWarning("No wreakage model assigned to: " + name);
        }
        else
        {
            m_wreckageRenderers = WreckageModel.GetComponentsInChildren<MeshRenderer>();
        }

        // Explosion Components
        m_explosionComponents = GetComponentsInChildren<ExplosionComponent>();

        // Night Vision
        int nightVisionLayer = LayerMask.NameToLayer("NightVision");

        List<MeshRenderer> nightRenderers = new List<MeshRenderer>();
        // Searches the whole hierarchy, so lights under the model and the wreckage are both picked
        // up.
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
        foreach(MeshRenderer renderer in renderers)
        {
            if (renderer.gameObject.layer == nightVisionLayer)
            {
                nightRenderers.Add(renderer);
            }
        }
        m_nightRenderers = nightRenderers.ToArray();

        m_beacon = GetComponentInChildren<Beacon>();
        m_downForceEffect = GetComponentInChildren<DownForceEffect>();

        // Handle a marker if this unit has one
        m_marker = GetComponentInChildren<IntelMarker>();

        // Kill camera (if we have one)
        KillCamera = transform.FindChild("KillCameraPosition");

        // Set default killer (incase of a chain reaction)
        KillerUnit = Unit.NA;

        // Keeps a launchable object still under physics until Destroyed applies the force.
        if (ExplosionForce != Vector3.zero && rigidbody)
        {
            rigidbody.isKinematic = true;   // Cannot be moved at all
        }

        // If we have an explosion sound then add the audio source
        if (ExplosionSound)
        {
            m_explosionSound = NTAudioHelper.AddAudioSource(gameObject, ExplosionSound);
        }
    }

    protected virtual void Start()
    {
        if (m_beacon)
        {
            m_beacon.gameObject.SetActive(false);
        }

        // If we are night time then we want default lights on (if this destructible allows it)
        if (m_nightRenderers != null && m_nightRenderers.Length > 0)
        {
            // Lights stay on only at night with LightsOn set; otherwise they are deactivated.
            if (!GameplayManager.IsNightTime || !LightsOn)
            {
                foreach(MeshRenderer renderer in m_nightRenderers)
                {
                    renderer.gameObject.SetActive(false);
                }
            }
        }
    }

    protected virtual void OnDestroy()
    {
    }

    public virtual void Reset(Vector3? position = null, Quaternion? rotation = null)
    {
        // Any delayed chain reaction still waiting in its coroutine will now skip its explosion.
        m_explosionReset = true;

        m_restTimer = null;
        m_explodedForceUsed = false;

        if (ExplosionForce != Vector3.zero && rigidbody)
        {
            rigidbody.isKinematic = true;   // Cannot be moved at all
        }

        foreach(ExplosionComponent component in m_explosionComponents)
        {
            component.Reset();
        }

        m_slowfactor = 1f;

        // Example: Reset() returns to the Awake pose, while Reset(p) moves to p and keeps the
        // Awake rotation.
        transform.position = position.HasValue ? position.Value : m_originalPosition;
        transform.rotation = rotation.HasValue ? rotation.Value : m_originalRotation;

        Health = m_originalHealth;
        m_emptimer = float.MinValue;
        m_beacontimer = null;

        Status = State.Intact;
        KillerUnit = Unit.NA;
        // Destroyed or the rest timer may have turned the collider off.
        collider.enabled = true;

        // The restored unit is no longer on fire
        if (m_smokeEffect)
        {
            // With the smoke gone, HealthDecay can create a fresh one after new damage.
            Destroy(m_smokeEffect);
        }

        // Enable models
        if (m_modelRenderers != null)
        {
            foreach(MeshRenderer modelRenderer in m_modelRenderers)
            {
                modelRenderer.enabled = true;
            }
        }
        if (m_wreckageRenderers != null)
        {
            foreach(MeshRenderer renderer in m_wreckageRenderers)
            {
                renderer.enabled = false;
                if (renderer.collider)
                {
                    renderer.collider.enabled = false;
                }
            }
        }

        // Animation reset
        if (animation && animation.playAutomatically && animation.clip)
        {
            AnimationHelper.ResetAnimation(animation);
        }

        if (m_beacon)
        {
            m_beacon.gameObject.SetActive(false);
        }
        if (m_marker)
        {
            m_marker.enabled = true;
        }
        if (m_downForceEffect)
        {
            m_downForceEffect.enabled = true;
        }

        // If we are at night then turn on the lights again
        if (m_nightRenderers != null && m_nightRenderers.Length > 0 && GameplayManager.IsNightTime && LightsOn)
        {
            foreach(MeshRenderer renderer in m_nightRenderers)
            {
                renderer.gameObject.SetActive(true);
            }
        }
    }
    
    protected virtual void Update()
    {
        // Recomputed every frame before any early return, so it follows the slow factor even while
        // paused.
        m_elapsedTime = Time.deltaTime * m_slowfactor;

        // Rest timer for the rigidbody after an explosion
        if (m_explodedForceUsed && rigidbody)
        {
            if (!m_restTimer.HasValue)
            {
                // Example: launched at 20, the body is frozen and its collider turned off on the
                // first frame after 25.
                m_restTimer = Time.time + k_restTime;
            }
            else if (Time.time > m_restTimer.Value)
            {
                rigidbody.isKinematic = true;
                m_explodedForceUsed = false;
                collider.enabled = false;
            }
        }

        // While halted, the beacon deadline moves forward by the frame time; detected at 10 with a
        // 2 second pause, the beacon switches off after 15.
        if (m_paused || Empd || !GameplayManager.IsPlaying)
        {
            if (m_beacontimer.HasValue)
            {
                m_beacontimer += Time.deltaTime;
            }
            return;
        }

        if (m_beacontimer.HasValue && Time.time > m_beacontimer.Value)
        {
            m_beacontimer = null;
            // m_beacontimer is only set by Detected when m_beacon exists, so the beacon is present
            // here.
            m_beacon.gameObject.SetActive(false);
        }
    }

    public virtual void Detected(bool helicopter, bool freindly, bool detected = true)
    {
        // Each helicopter detection with detected true restarts the 3 second countdown.
        if (helicopter && detected && m_beacon)
        {
            m_beacon.gameObject.SetActive(true);
            m_beacontimer = Time.time + k_beaconTime;
        }
        if (OnDetected != null)
        {
            OnDetected();
        }
    }

    public virtual void Targeted(bool targeted = true)
    {
        if (targeted)
        {
        }
    }

    // Set the status of the destructible
    private bool ChangeState(State status, bool force = false)
    {
        // Passing force re-raises OnStatusChanged even when the status is unchanged; the return
        // value tells whether it fired.
        if (Status != status || force)
        {
            Status = status;
            if (OnStatusChanged != null)
            {
                OnStatusChanged(this, Status);
            }
            return true;
        }
        return false;
    }

    private void HealthDecay()
    {
        // Smoke effect
        if (SmokeEffect && Health < OnFireHealth && !m_smokeEffect)
        {
            m_smokeEffect = Instantiate(SmokeEffect, transform.position + SmokeOffset, Quaternion.Euler(SmokeRotation)) as GameObject;
            m_smokeEffect.transform.parent = transform;     // So it moves with the unit
        }
    }

    protected virtual void Destroyed(Unit attacker, WeaponType weaponType)
    {
        // The status changes first, so any Hit reaching this unit during the rest of this method,
        // such as from its own knock-on explosion, returns at once.
        ChangeState(State.Destroyed);

        Vector3 position = transform.position;

        // Instantiate the explosion effect
        if (ExplosionEffect)
        {
            Instantiate(ExplosionEffect, position, Quaternion.identity);
        }

        if (LocalExplosionRadius > 0.1f && LocalExplosionDamage > 0)
        {
            if (ChainReactionMaxWait == 0f)
            {
                GameplayManager.Explosion(position, LocalExplosionRadius, LocalExplosionDamage, Unit.NotSet, WeaponType.NA, ms_helicopterLayer);
            }
            else
            {
                m_explosionReset = false;
                StartCoroutine(StartChainReaction(position));
            }
        }

        // If there is an explosion sound then play it
        if (m_explosionSound)
        {
            m_explosionSound.Play();
        }

        // Unlock the rigidbody so it can be propelled into the air
        if (ExplosionForce != Vector3.zero && rigidbody)
        {
            // With a force the collider stays on while the body flies and Update turns it off
            // after the rest time; without one it is turned off at once.
            m_explodedForceUsed = true;
            rigidbody.isKinematic = false;  // Can be moved
            rigidbody.AddForce(ExplosionForce, ForceMode.Impulse);
        }
        else
        {
            collider.enabled = false;
        }

        foreach(ExplosionComponent component in m_explosionComponents)
        {
            component.Explode();
        }

        // Disable all the model renderers so the '--destroyed--' models can be shown
        if (m_modelRenderers != null)
        {
            foreach(MeshRenderer modelRenderer in m_modelRenderers)
            {
                modelRenderer.enabled = false;            
            }
        }
        if (m_wreckageRenderers != null)
        {
            foreach (MeshRenderer renderer in m_wreckageRenderers)
            {
                renderer.enabled = true;
                if (renderer.collider)
                {
                    renderer.collider.enabled = true;
                }
            }
        }

        // Call the delegates
        if (OnDestructibleDestroyed != null)
        {
            // Empd is read at destruction time, so listeners learn whether the kill happened
            // during an EMP.
            OnDestructibleDestroyed(this, attacker, weaponType, Empd);
        }
        if (OnDestroyed != null)
        {
            OnDestroyed();
        }

        if (m_marker)
        {
            m_marker.enabled = false;
        }

        if (m_downForceEffect)
        {
            m_downForceEffect.enabled = false;
        }

        // Lights
        if (m_nightRenderers != null && m_nightRenderers.Length > 0)
        {
            foreach(MeshRenderer renderer in m_nightRenderers)
            {
                renderer.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Waits a random time between the min and max wait, then fires the knock-on explosion at the
    /// position captured in Destroyed unless Reset ran meanwhile.
    /// </summary>
    private IEnumerator StartChainReaction(Vector3 position)
    {
        // Wait for the time
        yield return new WaitForSeconds(UnityEngine.Random.Range(ChainReactionMinWait, ChainReactionMaxWait));

        // Still make sure this wasn't reset
        if (!m_explosionReset)
        {
            GameplayManager.Explosion(position, LocalExplosionRadius, LocalExplosionDamage, Unit.NotSet, WeaponType.NA, -1);
        }
    }

    public void Emp(float time)
    {
        // Each call replaces the deadline, so Emp(5) at 10 followed by Emp(1) at 11 ends the EMP
        // at 12.
        m_emptimer = Time.time + time;

        if (EmpEffect)
        {
            Instantiate(EmpEffect, transform.position + EmpOffset, Quaternion.identity);
        }
    }

    public void LockedOn(bool locked = true)
    {
    }

    /// <summary>
    /// Armour-scaled damage is truncated and clamped to 1..100, so with ArmourRatio 0.5 a hit of 7
    /// removes 3, a hit of 0 still removes 1 and a hit of 500 removes 100.
    /// </summary>
    public virtual void Hit(int value, Unit attacker, WeaponType weaponType)
    {
        // Don't hit self if the helicopter shot off missile (it can happen)
        if (Status == State.Destroyed)
        {
            // Once destroyed, further hits change neither Health nor KillerUnit.
            return;
        }

        // Modify the damage based on the armour
        value = (int)Mathf.Clamp(ArmourRatio * value, 1f, 100f);

        // The last hit before destruction decides which attacker Destroyed reports.
        KillerUnit = attacker;
        Health -= value;
        if (Health <= 0)
        {
            // Example: a hit of 100 at 30 health leaves 0, not -70.
            Health = 0;

            // Remove & disable the smoke if we made it throug heavy damage so quick
            if (m_smokeEffect)
            {
                Destroy(m_smokeEffect);
            }
            Destroyed(attacker, weaponType);
        }
        else
        {
            HealthDecay();
        }
    }

    #region IPausable
    public virtual void Pause()
    {
        // Update keeps the rest timer running while paused but holds the beacon countdown.
        m_paused = true;
    }

    public virtual void Resume()
    {
        m_slowfactor = 1f;
        m_paused = false;
    }

    public virtual void Slow(float factor)
    {
        // Not clamped; it scales m_elapsedTime directly, so 0.5 halves it until Resume or Reset
        // sets it back to 1.
        m_slowfactor = factor;
    }
    #endregion

    #region IDamagable
    /// <summary>
    /// Exposes the Unity component's own collider, name and game object through the interface.
    /// </summary>
    Collider IDamagable.collider { get { return collider; } }
    string IDamagable.name { get { return name; } }
    GameObject IDamagable.gameObject { get { return gameObject; } }
    #endregion
}
