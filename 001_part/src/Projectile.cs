/*
 * Moves a fired projectile forward each frame, steering it at Target according to
 * TypeOfProjectile, and on trigger contact spawns a hit effect and calls
 * GameplayManager.Explosion. Movement and particle speed are scaled by one static slow factor
 * shared by every projectile; SlowAll and Slow set it and Resume resets it. Update and
 * OnTriggerEnter share m_destroyed, so after an explosion no further movement or contact is
 * handled during the 0.1 second before removal. A seeking projectile keeps its target locked while
 * flying and releases the lock on hit or when out of range.
 */
using UnityEngine;

[NTExposedClass("Projectile")]
[RequireComponent(typeof(Collider), typeof(Rigidbody))]
[NTExposedClassRequirements("Collider", "Rigidbody")]
[AddComponentMenu("ElnoTec/Components/Projectile")]
public class Projectile : MonoBehaviour, IPausable
{
    [NTExposedProperty("The speed of this projectile")]
    public float Speed = 2.0f;
    [NTExposedProperty("The damage value of this weapon")]
    public int Damage = 1;
    [NTExposedProperty("The radius of effect from this weapon")]
    public float Radius = 2.0f;
    [NTExposedProperty("The effect played on hit")]
    public GameObject HitEffect;
    [NTExposedProperty("The effect played on hit within night vision")]
    public GameObject HitEffectNV;
    [NTExposedProperty("The time a tracking missile will seek for")]
    public float TrackingTime = 0.2f;
    [NTExposedProperty("How the projectile will track and hit the target \nDumb: does not count for velocity \nNormal: accounts for velocity \nSeeking: locks onto target all the way in \nTracking: will track the target initially then keep forward")]
    public ProjectileType TypeOfProjectile;
    
    /// <summary>
    /// Distance in world units after which the projectile removes itself; at Speed 2 and slow
    /// factor 1 that is 15 seconds of flight.
    /// </summary>
    const float k_maxDistance = 30f;
    bool m_paused;
    float m_elapsedTime;
    float m_saveEffectSpeed;
    bool m_destroyed;
    float m_distanceTravelled;

    ParticleSystem m_particleSystem;
    Vector3 m_previousPosition;

    public static System.Action OnExplode;
    /// <summary>
    /// Static, so a factor set by any instance or by SlowAll applies to every projectile, including
    /// ones started later.
    /// </summary>
    static float ms_slowfactor = 1.0f;


    public IDamagable Target { get; set; }
    /// <summary>
    /// Displacement over the last moved frame, not normalised; its length is Speed times that
    /// frame's scaled time step.
    /// </summary>
    public Vector3 Direction
    {
        get { return transform.position - m_previousPosition; }
    }

    public enum ProjectileType
    {
        Dumb,
        Normal,
        Seeking,
        Tracking
    }

    void Start()
    {
        m_particleSystem = GetComponentInChildren<ParticleSystem>();
        if (m_particleSystem)
        {
            m_particleSystem.Play();
            // Keeps the unslowed playback speed so Resume can restore it.
            m_saveEffectSpeed = m_particleSystem.playbackSpeed;
            m_particleSystem.playbackSpeed *= ms_slowfactor;
        }
    }

    void Update()
    {
        // Assigned, not accumulated: this frame's time step after slow motion.
        m_elapsedTime = Time.deltaTime * ms_slowfactor;

        if (m_paused || m_destroyed)
            return;

        if (TypeOfProjectile == ProjectileType.Tracking && Target != null)
        {
            // Once the countdown drops below zero, Target is cleared, so the projectile stops
            // turning and keeps its last heading.
            TrackingTime -= m_elapsedTime;

            if (TrackingTime < 0)
            {
                Target = null;
            }
            else
            {
                transform.LookAt(Target.TargetPosition);
            }
        }

        if (TypeOfProjectile == ProjectileType.Seeking && Target != null)
        {
            transform.LookAt(Target.TargetPosition);
            // Called every frame while seeking, so the target stays marked as locked.
            Target.LockedOn(true);
        }

        m_previousPosition = transform.position;

        transform.position += transform.forward * (Speed * m_elapsedTime);
        // Distance also uses scaled time, so a slowed projectile still flies the full 30 units,
        // only more slowly.
        m_distanceTravelled += Speed * m_elapsedTime;

        if (m_distanceTravelled > k_maxDistance)
        {
            // A missed seeking projectile releases its lock too; clearing Target stops the lock
            // being taken again in the 0.1 second before removal.
            if (TypeOfProjectile == ProjectileType.Seeking && Target != null)
            {
                Target.LockedOn(false);
                Target = null;
            }
            Destroy(gameObject, 0.1f);
        }
    }

    void OnTriggerEnter(Collider otherCollider)
    {
        // Already exploded: a second collider touched in the 0.1 second before removal is ignored.
        if (m_destroyed)
            return;

        GameObject effect = null;


        // The night vision effect is used at night when set; otherwise the normal effect is used,
        // if any.
        if (GameplayManager.IsNightTime && HitEffectNV)
        {
            effect = Instantiate(HitEffectNV, transform.position, Quaternion.identity) as GameObject;
        }
        else if (HitEffect)
        {
            effect = Instantiate(HitEffect, transform.position, Quaternion.identity) as GameObject;
        }

        // Explosion, OnExplode and removal happen only when an effect was spawned; with neither
        // prefab set, the contact is ignored and the projectile flies on.
        if (effect)
        {
            m_destroyed = true;

            // The effect and the explosion take the projectile's layer, which ProjectileWeapon
            // copies from the firing weapon.
            effect.layer = gameObject.layer;
            GameplayManager.Explosion(transform.position, Radius, Damage, Unit.NotSet, WeaponType.Projectile, gameObject.layer);

            if (OnExplode != null)
            {
                OnExplode();
            }


            if (TypeOfProjectile == ProjectileType.Seeking && Target != null)
            {
                Target.LockedOn(false);
            }
            Destroy(gameObject, 0.1f);
        }
    }

    void OnTriggerExit(Collider otherCollider)
    {

    }

    #region Pausable methods
    public void Pause()
    {
        m_paused = true;
    }

    public void Resume()
    {
        // Resetting the static factor ends slow motion for all projectiles, not only this one.
        ms_slowfactor = 1.0f;
        m_paused = false;

        if (m_particleSystem)
        {
            m_particleSystem.playbackSpeed = m_saveEffectSpeed;
        }
    }

    public static void SlowAll(float factor)
    {
        // Changes only the shared factor; the particle playback of existing projectiles keeps its
        // speed unless Slow is called on each.
        ms_slowfactor = factor;
    }

    public void Slow(float factor)
    {
        ms_slowfactor = factor;

        if (m_particleSystem)
        {
            // Saves the current playback speed before scaling it, for Resume to restore.
            m_saveEffectSpeed = m_particleSystem.playbackSpeed;
            m_particleSystem.playbackSpeed *= factor;
        }
    }
    #endregion
}
