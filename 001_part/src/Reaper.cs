/*
 * Runs a timed strike drone that, for Period seconds after launch, moves an aim marker onto
 * enemies and explodes on them. Launch starts the timer, queues valid damagable targets already
 * inside the helicopter's detection zone, and raises OnFinished straight away. While the timer
 * runs, DetectedEvent keeps adding new targets. Each Update takes the next damagable target from
 * the queue, moves the aim toward it, and strikes once it is within one unit and the reload time
 * has passed. With no target, the aim drifts around a random point ahead of the helicopter. When
 * the period ends, Reset clears the state and a static event stops the screen shader.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("ElnoTec/Components/Special Weapons/Reaper")]
[NTExposedClass("Reaper")]
public class Reaper : SpecialWeapon 
{
    [NTExposedProperty("The damage value of this weapon")]
    public int Damage = 200;

    [NTExposedProperty("The radius of effect from this weapon")]
    public float Radius = 2f;

    [NTExposedProperty("The amount of time the reaper will stay on station")]
    public float Period = 10f;

    [NTExposedProperty("The amount of time to reload the reaper")]
    public float ReloadTime = 1.5f;

    [NTExposedProperty("The explosion effect")]
    public GameObject ExplosionEffect = null;

    [NTExposedProperty("The detection size for finding enemies")]
    public float DetectionRadius = 6.5f;

    [NTExposedProperty("The amount the aim will bounce out too")]
    public float AimZone = 3f;

    [NTExposedProperty("The speed the aim snap")]
    public float AimSpeeed = 10f;

    [NTExposedProperty("Shader to apply during weapon time")]
    public Shader WeaponShader = null;

    [NTExposedProperty("Noise factor associated with shader effect")]
    public float WeaponNoiseFactor = 0.005f;

    [NTExposedProperty("Color associated with shader effect")]
    public Color WeaponColor = Color.gray;

    /// <summary>
    /// Absolute Time.time at which the strike ends; null means not running, and DetectedEvent uses
    /// that to ignore detections.
    /// </summary>
    private float? m_timer;
    /// <summary>
    /// Targets waiting to be attacked, in the order they were found. Duplicates are not filtered,
    /// so a target enqueued both at launch and by detection is simply taken up again later.
    /// </summary>
    private Queue<IDamagable> m_enemies = new Queue<IDamagable>();
    private IDamagable m_currentEnemy = null;
    private DetectionZone m_detectionZone = null;
    private Transform m_reaperAim;
    /// <summary>
    /// Reset sets this to float.MinValue; a strike waits until Time.time passes it, and it is
    /// shifted on pause.
    /// </summary>
    private float m_reloadtimer = float.MinValue;
    private Vector3? m_randomOffset;

    /// <summary>
    /// Static, so every subscriber hears every Reaper instance; the play event carries the shader,
    /// its colour and its noise factor.
    /// </summary>
    public static Action<Shader, Color, float> OnPlayWeaponShader;
    public static Action OnStopWeaponShader;

    protected override void Awake()
    {
        var details = GameState.Instance.GetSpecialWeapon(Unit.Reaper);

        // Damage
        Damage = details.GetInt(UnitPart.NA, UnitPartProperty.Damage);
        Radius = details.GetFloat(UnitPart.NA, UnitPartProperty.EffectRadius);
        Period = details.GetFloat(UnitPart.NA, UnitPartProperty.TimeLength);

        // Aim Component
        m_reaperAim = transform.Find("ReaperAim");

        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        // The helicopter is found in base.Start, so that call must come first; the subscription is
        // removed again in OnDestroy.
        m_detectionZone = m_helicopter.GetComponentInChildren<DetectionZone>();
        m_detectionZone.OnDetected += DetectedEvent;

        for (int i = 0; i < transform.childCount; i++)
        {
            // Every child, including the aim marker, stays hidden until Launch turns them on.
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    public override void Reset()
    {
        base.Reset();

        m_timer = null;
        m_reloadtimer = float.MinValue;
        m_enemies.Clear();
        m_currentEnemy = null;
        m_randomOffset = null;
        m_helicopter.ResetDetectionZone();

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
        
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_detectionZone)
        {
            m_detectionZone.OnDetected -= DetectedEvent; 
        }
    }

    protected override void Update()
    {
        base.Update();

        if (m_paused)
        {
            // While paused, both deadlines move forward by the frame time, so the remaining
            // on-station and reload time stay the same across the pause.
            if (m_timer != null)
            {
                m_timer += Time.deltaTime;
            }

            m_reloadtimer += Time.deltaTime;

            return;
        }

        // Perform Weapon
        if (m_timer != null)
        {
            // Once the period is over, the weapon resets the same frame, which also hides the
            // children.
            if (Time.time > m_timer.Value)
            {
                // Killstreak is finished
                Reset();

                if (OnStopWeaponShader != null)
                {
                    OnStopWeaponShader();
                }
            }
            else
            {
                // Update Aim
                UpdateReaperAim();

                // Handle enemies
                if (m_currentEnemy == null || !m_currentEnemy.Damagable)
                {
                    // Targets that are no longer damagable are dropped as they are dequeued. If
                    // the queue empties on one of them, m_currentEnemy keeps that stale entry,
                    // fails the check below, and the aim falls back to idle drifting.
                    while (m_enemies.Count > 0)
                    {
                        m_currentEnemy = m_enemies.Dequeue();

                        if (m_currentEnemy.Damagable)
                        {
                            break;
                        }
                    }
                }

                if (m_currentEnemy != null && m_currentEnemy.Damagable)
                {
                    // Move towards the enemy's position
                    m_reaperAim.position = Vector3.Lerp(m_reaperAim.position, m_currentEnemy.TargetPosition, Time.deltaTime * AimSpeeed);

                    // Explode if close, once ReloadTime has passed since the last strike
                    if (Vector3.Distance(m_reaperAim.position, m_currentEnemy.TargetPosition) < 1f && Time.time > m_reloadtimer)
                    {
                        // The next strike is allowed only after ReloadTime. Example: with 1.5, a
                        // strike at time 20 blocks the next one until after 21.5, however close
                        // the aim stays.
                        m_reloadtimer = Time.time + ReloadTime;
                        Instantiate(ExplosionEffect, m_currentEnemy.TargetPosition, Quaternion.identity);
                        GameplayManager.Explosion(m_currentEnemy.TargetPosition, Radius, Damage, Unit.Reaper, WeaponType.Projectile, gameObject.layer);
                    }
                }
                else
                {
                    var helicopterPosition = m_helicopter.TargetPosition;

                    // Give the aim a bounce to be more visual
                    if (m_randomOffset == null)
                    {
                        // A new offset is drawn in a square of plus or minus AimZone on x and z,
                        // around a point one unit ahead of the helicopter.
                        m_randomOffset = new Vector3(UnityEngine.Random.Range(-AimZone, AimZone), 0f, UnityEngine.Random.Range(-AimZone, AimZone));
                    }
                    else if (Vector3.Distance(m_reaperAim.position, helicopterPosition + m_helicopter.transform.forward + m_randomOffset.Value) < 1f)
                    {
                        // Reaching the point clears the offset, so the next frame draws a fresh
                        // one and the aim hops to a new spot.
                        m_randomOffset = null;
                    }
                    else
                    {
                        // Idle drift uses a quarter of AimSpeeed, so it is slower than tracking a
                        // target.
                        m_reaperAim.position = Vector3.Lerp(m_reaperAim.position, helicopterPosition + m_helicopter.transform.forward + m_randomOffset.Value, Time.deltaTime * (AimSpeeed * 0.25f));
                    }
                }
            }
        }
    }

    private void UpdateReaperAim()
    {
        // Each call adds a random turn about the vertical axis and picks a new random scale from
        // 0.5 to 1 per axis, so the marker flickers every frame.
        m_reaperAim.RotateAround(m_reaperAim.position, Vector3.up, UnityEngine.Random.value * 360f);
        var scale = m_reaperAim.localScale;
        scale.x = UnityEngine.Random.Range(0.5f, 1f);
        scale.y = UnityEngine.Random.Range(0.5f, 1f);
        scale.z = UnityEngine.Random.Range(0.5f, 1f);        
        m_reaperAim.localScale = scale;
    }

    public override Unit GetUnitType()
    {
        return Unit.Reaper;
    }

    public override void Launch()
    {
        base.Launch();

        // The end time is absolute, so any pause must shift it, as Update does.
        m_timer = Time.time + Period;

        // Only damagable targets on layers the helicopter may attack are taken, and only if their
        // position lies inside the detection collider's bounding box.
        foreach (var navigable in FindObjectsOfType<Navigable>())
        {
            if (navigable.Damagable && GameplayManager.IsValidTarget(GameplayManager.HelicopterLayer, navigable.Layer))
            {
                if (m_detectionZone.collider.bounds.Contains(navigable.TargetPosition))
                {
                    m_enemies.Enqueue(navigable);
                }
            }
        }

        // OnFinished fires at launch, not when the period ends, while the strike keeps running
        // through Update.
        if (OnFinished != null)
        {
            OnFinished();
        }

        if (OnPlayWeaponShader != null)
        {
            OnPlayWeaponShader(WeaponShader, WeaponColor, WeaponNoiseFactor);
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }

        // Reset Aim
        m_reaperAim.position = m_helicopter.TargetPosition;
        m_randomOffset = null;
    }

    private void DetectedEvent(IDamagable target)
    {
        // Detections outside a running strike are dropped, not stored for later.
        if (m_timer != null) // Are we running?  Don't include if not
        {
            if (target.Damagable && GameplayManager.IsValidTarget(GameplayManager.HelicopterLayer, target.Layer))
            {
                m_enemies.Enqueue(target);
            }
        }
    }

    public override bool IsRunning()
    {
        // Always reports running, unlike weapons that track a fired state.
        return true;
    }

    public override void Pause()
    {
        base.Pause();
    }

    public override void Resume()
    {
        base.Resume();
    }

}
