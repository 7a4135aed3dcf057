/*
 * Gives a navigating unit a turret that picks targets, turns toward them and fires. Targets arrive
 * through the child DetectionZone's OnDetected event, or from the inspector-set CurrentEnemy at
 * Start, and wait in a queue. Each FixedUpdate, RefreshEnemy runs at most twice a second; it
 * promotes the next damagable target or drops one that has left the zone. While a target is held,
 * the turret and optional barrel rotate toward it, and navigation is paused or redirected
 * according to the chosen mode. TurretWeapon fires once the yaw is within MinAngleForAttack;
 * without a target the parts ease back to their starting local rotations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("ElnoTec/Components/Attacker")]
[NTExposedClass("Attacker")]
[RequireComponent(typeof(Collider))]
[NTExposedClassRequirements("Collider")]
public class Attacker : Navigable
{
    #region Fields
    private DetectionZone m_detectionZone;
    /// <summary>
    /// Enemy resolved from CurrentEnemy at Start; Reset queues it again so a restarted unit resumes
    /// against the same starting target.
    /// </summary>
    private IDamagable m_originalEnemy;
    private IDamagable m_currentEnemy;
    /// <summary>
    /// Waiting targets in arrival order; repeats are not filtered, and RefreshEnemy discards ones
    /// that are no longer damagable when it reaches them.
    /// </summary>
    private Queue<IDamagable> m_enemies = new Queue<IDamagable>();
    private Quaternion m_originalTurretRotaion;
    private Quaternion m_originalBarrelRotaion;
    /// <summary>
    /// Cleared by Slow and set again by Resume and Reset; while false no new target is chosen and
    /// idle navigation is not resumed.
    /// </summary>
    private bool m_allowRefreshEnemy = true;
    /// <summary>
    /// Earliest Time.time for the next RefreshEnemy; starting at float.MinValue lets the first call
    /// run at once.
    /// </summary>
    private float m_refreshTimer = float.MinValue;
    /// <summary>
    /// This flag and the turret one below are set once the idle return to the rest rotation has
    /// finished, so the lerp stops; both are cleared whenever a target is engaged.
    /// </summary>
    private bool m_barrelReset;
    private bool m_turretRest;
    #endregion Fields

    #region Properties
    [NTExposedProperty("The type of this attacker (only nav agents)\nPause- Pause movement\nResume- Carry on with movement\nChase- Chase the target\n" )]
    public AttackerType TypeOfAttacker;
    [NTExposedProperty("The speed of the turret rotating")]
    public float RotationSpeed = 10;

    [NTExposedProperty("The minimum angle before you can attack")]
    public float MinAngleForAttack = 10;

    [NTExposedProperty("Stopping distance used for attack, so this unit does not go directly underneath")]
    public float AttackStoppingDistance = 3;

    [NTExposedProperty("The turret part that will turn and track target in y")]
    public Transform Turret;

    [NTExposedProperty("The barrel part that will turn and track target in x")]
    public Transform Barrel;

    [NTExposedProperty("The weapon for this turret")]
    public Weapon TurretWeapon;

    [NTExposedProperty("Only set this if this attacker starts with an enemy (this is dynamic and will change as the game plays out)")]
    public GameObject CurrentEnemy;
    #endregion Properties

    #region Enums
    public enum AttackerType
    {
        Pause,
        Resume,
        Chase,
    }
    #endregion Enums

    #region Initialize Methods
    protected override void Awake()
    {
        base.Awake();
        m_detectionZone = GetComponentInChildren<DetectionZone>();
        if (m_detectionZone)
        {
            m_detectionZone.OnDetected += DetectedEvent;
        }
    }

    protected override void Start()
    {
        base.Start();

        // CurrentEnemy only counts if it carries a Navigable component, and it goes through
        // DetectedEvent so the layer and damagable checks still apply.
        if (CurrentEnemy)
        {
            //Set current enemy
            m_originalEnemy = CurrentEnemy.GetComponent<Navigable>();
            if (m_originalEnemy != null)
            {
                DetectedEvent(m_originalEnemy);
            }
        }

        // Rest rotations are captured after base.Start and idle steps lerp back to these local
        // values; Turret is used unconditionally, Barrel only when assigned.
        m_originalTurretRotaion = Turret.transform.localRotation;
        if (Barrel)
        {
            m_originalBarrelRotaion = Barrel.transform.localRotation;
        }
    }
    #endregion Initialize Methods

    #region Public Methods
    /// <summary>
    /// The position and rotation arguments are passed to base.Reset.
    /// </summary>
    public override void Reset(Vector3? position = default(Vector3?), Quaternion? rotation = null)
    {
        base.Reset(position, rotation);
        // The queue is emptied before the original enemy is requeued, so targets from the previous
        // run don't carry over.
        m_enemies.Clear();

        if (m_originalEnemy != null)
        {
            DetectedEvent(m_originalEnemy);
        }

        m_allowRefreshEnemy = true;

        if (m_detectionZone)
        {
            // Undoes the deactivation done in Destroyed, so detections arrive again.
            m_detectionZone.gameObject.SetActive(true);
        }
    }
    #endregion Public Methods

    #region Destoy Methods
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_detectionZone)
        {
            // Unsubscribing keeps the zone from calling into this destroyed component.
            m_detectionZone.OnDetected -= DetectedEvent;
        }
    }
    #endregion Destroy Methods

    #region FixedUpdate Methods
    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        //Do not do enemy stuff
        if (m_paused || Empd || !GameplayManager.IsPlaying)
        {
            return;
        }

        if (Status == State.Destroyed)
        {
            return; //If we are death do not look for enemies
        }

        if (m_allowRefreshEnemy)
        {
            RefreshEnemy();
        }

        // A held target that stops being damagable is treated as none until RefreshEnemy replaces
        // it.
        if (m_currentEnemy != null && m_currentEnemy.Damagable)
        {
            // Chase heads for the target but halts AttackStoppingDistance short, Pause halts
            // navigation while engaged, and Resume leaves movement alone.
            if (TypeOfAttacker == AttackerType.Chase)
            {
                OverrideNavigationDestination(m_currentEnemy.TargetPosition, AttackStoppingDistance);
            }
            else if (TypeOfAttacker == AttackerType.Pause)
            {
                PauseNavigation();
            }

            var tt = Turret.transform.position;
            var ten = Turret.transform.rotation;
            var m = m_currentEnemy.TargetPosition;
            // The turret turns at most RotationSpeed * m_elapsedTime degrees per step (e.g. 10 *
            // 0.02 = 0.2°) and keeps only the yaw, so it stays level.
            var targetRotaionY = Quaternion.LookRotation(m - tt);
            ten = Quaternion.RotateTowards(ten, targetRotaionY, RotationSpeed * m_elapsedTime);
            Turret.transform.rotation = Quaternion.Euler(0, ten.eulerAngles.y, 0);

            var barrelLockedOn = false;
            if (Barrel)
            {
                var br = Barrel.transform.rotation;
                var targetRotaionX = Quaternion.LookRotation(m - tt);
                br = Quaternion.RotateTowards(br, targetRotaionX, RotationSpeed * m_elapsedTime);
                // The barrel keeps its own pitch but copies the turret's new yaw, so the two stay
                // aligned horizontally.
                Barrel.transform.rotation = Quaternion.Euler(br.eulerAngles.x, Turret.transform.rotation.eulerAngles.y, 0);
            }

            // Pitch is zeroed on both the target rotation and the stepped turret rotation, so
            // firing depends on horizontal aim only; with MinAngleForAttack 10, a target 25° off
            // to the side holds fire until the turret closes to under 10°.
            var t1 = targetRotaionY.eulerAngles;
            t1.x = 0;
            var t2 = ten.eulerAngles;
            t2.x = 0;
            if (!barrelLockedOn && (Quaternion.Angle(Quaternion.Euler(t1), Quaternion.Euler(t2)) < MinAngleForAttack))
            {
                TurretWeapon.Fire(m_currentEnemy);
            }

            // Clearing both flags makes the next idle period start a fresh return to rest.
            m_barrelReset = false;
            m_turretRest = false;
        }
        else //No current enemy so reset to original rotaion
        {
            var c = Turret.transform.localRotation;
            // Lerping by m_elapsedTime moves a share of the remaining angle each step, so the
            // return slows as it nears rest; once under 0.1° the flag ends it.
            if (!m_turretRest && Quaternion.Angle(c, m_originalTurretRotaion) > 0.1f)
            {
                Turret.transform.localRotation = Quaternion.Lerp(c, m_originalTurretRotaion, m_elapsedTime);
            }
            else
            {
                m_turretRest = true;
            }
            if (Barrel)
            {
                var c2 = Barrel.transform.localRotation;
                if (!m_barrelReset && Quaternion.Angle(c2, m_originalBarrelRotaion) > 0.1f)
                {
                    Barrel.transform.localRotation = Quaternion.Lerp(c2, m_originalBarrelRotaion, m_elapsedTime);
                }
                else
                {
                    m_barrelReset = true;
                }
            }
            // While Slow has disabled refreshing, navigation is not resumed here.
            if(m_allowRefreshEnemy)
            {
                ResumeNavigation(); //Keep moving
            }
        }
    }
    #endregion FixedUpdate Methods

    #region Overrides
    protected override void Destroyed(Unit attacker, WeaponType weaponType)
    {
        base.Destroyed(attacker, weaponType);

        if (m_detectionZone)
        {
            // Releasing and hiding the zone stops further detections for the wreck; Reset turns it
            // back on.
            m_detectionZone.TriggerRelease();
            m_detectionZone.gameObject.SetActive(false);
        }
    }
    #endregion Overrides

    #region Private Methods
    private void RefreshEnemy()
    {
        // Runs at most every 0.5 s of game time: a call at 3.2 s sets the next allowed call to 3.7
        // s.
        if (Time.time < m_refreshTimer)
        {
            return;
        }

        m_refreshTimer = Time.time + 0.5f;

        if (m_currentEnemy == null || !m_currentEnemy.Damagable)
        {
            // Dequeues until a damagable target turns up, and the ones skipped are dropped for
            // good; if none qualifies, the last one dequeued stays assigned and FixedUpdate
            // ignores it.
            while (m_enemies.Count > 0)
            {
                m_currentEnemy = m_enemies.Dequeue();

                if (m_currentEnemy.Damagable)
                {
                    break;
                }
            }
        }
        else if (m_detectionZone && !m_detectionZone.collider.bounds.Contains(m_currentEnemy.TargetPosition))
        {
            m_currentEnemy = null;
        }
    }

    private void DetectedEvent(IDamagable target)
    {
        // Only damagable targets whose layer GameplayManager accepts against this unit's layer are
        // taken.
        if (target != null && target.Damagable && GameplayManager.IsValidTarget(Layer, target.Layer))
        {
            // A strictly higher Priority takes over at once and the old target goes to the back of
            // the queue; otherwise, even with no current target, the new one waits in the queue
            // for RefreshEnemy.
            if (m_currentEnemy != null && m_currentEnemy.Damagable && m_currentEnemy.Priority < target.Priority)
            {
                m_enemies.Enqueue(m_currentEnemy);
                m_currentEnemy = target;
            }
            else
            {
                m_enemies.Enqueue(target);
            }
        }
    }
    #endregion Private Methods

    #region IPausable Overrides
    public override void Pause()
    {
        base.Pause();
    }

    public override void Resume()
    {
        base.Resume();
        m_allowRefreshEnemy = true;
    }

    public override void Slow(float factor)
    {
        // Refreshing is blocked before base.Slow runs; only Resume or Reset turns it back on.
        m_allowRefreshEnemy = false;
        base.Slow(factor);
    }
    #endregion IPausable Overrides
}
