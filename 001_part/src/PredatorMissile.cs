/*
 * Drives a missile that the player steers onto a ground point picked in the satellite view. Launch
 * places it above the helicopter's x/z at its own height. Once the base class marks it started and
 * a ground point is set by click or gamepad, each Update turns it toward that point and moves it
 * forward. When its height drops below 0.1 it raises an area explosion and a Reset returns it to
 * its saved pose. It then raises OnFinished. A target marker sits on the chosen point, and a
 * gamepad cursor marker follows the stick until the missile fires.
 */
using UnityEngine;

[NTExposedClass("Predator Missile")]
[AddComponentMenu("ElnoTec/Components/Special Weapons/Predator Missile")]
public class PredatorMissile : SpecialWeapon
{
    [NTExposedProperty("The target effect")]
    public ParticleSystem TargetEffect = null;

    [NTExposedProperty("The cursor effect used by gamepads")]
    public ParticleSystem CursorEffect = null;

    [NTExposedProperty("The explosion effect")]
    public GameObject ExplosionEffect = null;

    [NTExposedProperty("The speed that the missile will drop at")]
    public float Speed = 1f;

    [NTExposedProperty("The damage value of this weapon")]
    public int Damage = 1000;

    [NTExposedProperty("The radius of effect from this weapon")]
    public float Radius = 4f;

    [NTExposedProperty("The sound of the weapon")]
    public AudioClip FireAudio = null;

    /// <summary>
    /// Spawned instances of the TargetEffect and CursorEffect prefabs, kept apart from the prefab
    /// fields so Reset and Update destroy only the copies.
    /// </summary>
    private ParticleSystem m_targetEffect;
    private ParticleSystem m_cursorEffect;
    private AudioSource m_fireAudioSource;
    private bool m_fireAudioPaused;
    /// <summary>
    /// Set on the first frame the missile moves toward a ground point and cleared by Reset;
    /// IsRunning reports it, and the gamepad cursor is hidden while it holds.
    /// </summary>
    private bool m_fired;

    protected override void Awake()
    {
        // Damage and radius come from the stored upgrade level and replace whatever was set on the
        // component.
        var details = GameState.Instance.GetSpecialWeapon(Unit.PredatorMissile);

        // Damage
        Damage = details.GetInt(UnitPart.NA, UnitPartProperty.Damage);
        Radius = details.GetFloat(UnitPart.NA, UnitPartProperty.EffectRadius);

        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        m_fireAudioSource = NTAudioHelper.AddAudioSource(gameObject, FireAudio);
    }

    public override void Reset()
    {
        base.Reset();

        // base.Reset already restores the saved position and rotation, so the missile is back at
        // its start height before the next launch.
        m_fired = false;

        if (m_targetEffect)
        {
            Destroy(m_targetEffect.gameObject);
        }

        if (m_cursorEffect)
        {
            Destroy(m_cursorEffect.gameObject);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (m_paused)
        {
            return;
        }

        if (m_started)
        {
            if (HitGround())
            {
                if (ExplosionEffect)
                {
                    Instantiate(ExplosionEffect, new Vector3(m_groundPosition.Value.x, m_groundPosition.Value.y + 0.01f, m_groundPosition.Value.z), Quaternion.identity);
                }

                // The blast is centred on the missile's own position, which is just below 0.1 in
                // height, not on the stored ground point.
                GameplayManager.Explosion(transform.position, Radius, Damage, Unit.PredatorMissile, WeaponType.Projectile, gameObject.layer);

                // Reset clears m_fired and the ground point and destroys the effects, so it runs
                // before OnFinished is raised; the cursor (now null) is not redrawn after it.
                Reset();

                if (OnFinished != null)
                {
                    OnFinished();
                }
                return;
            }
            else if (m_groundPosition != null)
            {
                // Movement is along the line to the ground point each frame. Example: Speed 1 and
                // a Slow factor of 0.5 give 0.5 units per second.
                m_fired = true;
                transform.LookAt(m_groundPosition.Value);
                transform.position += transform.forward * (Speed * m_factor) * Time.deltaTime;

                // The marker and the fire sound start together, once, on the first frame a target
                // exists; later frames only move the marker.
                if (TargetEffect && !m_targetEffect)
                {
                    m_targetEffect = (ParticleSystem)Instantiate(TargetEffect, new Vector3(m_groundPosition.Value.x, m_groundPosition.Value.y + 0.01f, m_groundPosition.Value.z), Quaternion.identity);

                    if (m_fireAudioSource && !m_fireAudioSource.isPlaying)
                    {
                        m_fireAudioSource.Play();
                    }
                }

                if (m_targetEffect)
                {
                    // The marker is moved every frame because a later click or trigger press can
                    // replace the ground point mid-flight.
                    m_targetEffect.transform.position = new Vector3(m_groundPosition.Value.x, m_groundPosition.Value.y + 0.01f, m_groundPosition.Value.z);
                }

                // Once firing has started, no cursor marker is wanted, and the check below never
                // spawns one again.
                if (m_cursorEffect)
                {
                    Destroy(m_cursorEffect.gameObject);
                }
            }

            // Gamepad cursor particle effect
            if (GamePad.IsJoystickPresent && !m_fired && CursorEffect)
            {
                if (!m_cursorEffect)
                {
                    m_cursorEffect = (ParticleSystem)Instantiate(CursorEffect, new Vector3(m_cursorPosition.Value.x, m_cursorPosition.Value.y + 0.01f, m_cursorPosition.Value.z), Quaternion.identity);
                }

                // The marker tracks the cursor at 0.01 above its height so it draws just over the
                // ground.
                m_cursorEffect.transform.position = new Vector3(m_cursorPosition.Value.x, m_cursorPosition.Value.y + 0.01f, m_cursorPosition.Value.z);
            }
        }
    }

    public override Unit GetUnitType()
    {
        return Unit.PredatorMissile;
    }

    private bool HitGround()
    {
        // Ground contact is a fixed height test on world y, not a collision or a look-up of
        // terrain height.
        return transform.position.y < 0.1f;

    }

    public override void Launch()
    {
        base.Launch();

        // Only x and z are taken from the helicopter; the missile keeps its own height and drops
        // from there.
        Vector3 localPos = transform.position;
        localPos.x = m_helicopter.transform.position.x;
        localPos.z = m_helicopter.transform.position.z;
        transform.position = localPos;
    }

    public override bool IsRunning()
    {
        // Reports running only between the first move toward a target and the Reset after impact,
        // not during the aiming phase.
        return m_fired;
    }

    //**********************************
    // IPausable
    //**********************************
    public override void Pause()
    {
        base.Pause();

        // The flag records whether the sound was audible at pause time, so Resume restarts only a
        // sound that was cut off.
        m_fireAudioPaused = m_fireAudioSource.isPlaying;
        if (m_fireAudioSource.isPlaying)
        {
            m_fireAudioSource.Pause();
        }
    }

    public override void Resume()
    {
        base.Resume();

        // A paused source reports isPlaying false, so the flag Pause set says what to carry on.
        if (m_fireAudioPaused)
        {
            m_fireAudioSource.Play();
        }
        m_fireAudioPaused = false;
    }
}
