/*
 * Base for weapons that fire at a target or at a point. Fire aims the weapon and, when it is not
 * reloading and has ammo, sets a reload deadline and calls the subclass's Perform. The deadline is
 * an absolute Time.time value that Update pushes later while paused or slowed, so pausing stops
 * the reload and slow motion stretches it. Pause, Resume and Slow also pause, restart and re-pitch
 * the fire sound.
 */
using UnityEngine;

[NTExposedClass("Weapon")]
[AddComponentMenu("ElnoTec/Components/Weapon")]
public abstract class Weapon : MonoBehaviour, IPausable
{
    [NTExposedProperty("The range this weapon can be used at")]
    public float Range = 2.0f;
    [NTExposedProperty("The reload time")]
    public float ReloadTime = 2.0f;
    [NTExposedProperty("Overrides the use of range and works based on the camera frustrum (Use sparingly)")]
    public bool UseFrustrum;
    [NTExposedProperty("The time outside a frustrum before something gets culled")]
    public float TimeOutOfFrustrum;
    [NTExposedProperty("The amount of ammo this weapon has (-1 means infinite!)")]
    public int Ammo = -1;
    [NTExposedProperty("The maximum amount of ammo this weapon can have")]
    public int MaxAmmo = 1;
    [NTExposedProperty("Single shot weapons will only fire once before they need retargeting (Missiles should be single shot!)")]
    public bool SingleShot = true;
    [NTExposedProperty("The sound of the weapon")]
    public AudioClip FireAudio;

    protected bool m_paused;
    protected bool m_slowmo;
    protected float m_elapsedTime;
    private float m_slowfactor = 1.0f;

    /// <summary>
    /// Time.time at which reloading ends; null means the weapon is ready to fire.
    /// </summary>
    protected float? m_reloadTime;
    private int m_startingAmmo;


    protected IDamagable m_target;
    protected Vector3? m_targetPosition;

    AudioSource m_fireAudioSource;
    bool m_fireAudioPaused;

    protected virtual void Start()
    {
        m_fireAudioSource = NTAudioHelper.AddAudioSource(gameObject, FireAudio, false, false);
        // Remembers the starting ammo so Reset can restore it.
        m_startingAmmo = Ammo;
    }    

   public virtual void Reset()
    {
        m_slowfactor = 1.0f;
        m_slowmo = false;
        Ammo = m_startingAmmo;
        m_reloadTime = null;
        m_target = null;
        m_targetPosition = null;
        if (m_fireAudioSource)
        {
            m_fireAudioSource.Stop();
        }
    }

    protected virtual void Update()
    {
        m_elapsedTime = Time.deltaTime * m_slowfactor;

        if (m_paused)
        {
            // Moving the deadline by the full frame time leaves the remaining reload unchanged
            // while paused.
            if (m_reloadTime != null)
                m_reloadTime += Time.deltaTime;

            return;
        }

        if (m_slowmo && m_reloadTime != null)
        {
            // Moves the deadline by the unscaled part of the frame, so reload advances at the slow
            // rate: factor 0.5 and a 0.02 s frame give elapsed 0.01, and the deadline moves 0.01.
            m_reloadTime += Time.deltaTime - m_elapsedTime;
        }

        if (m_reloadTime != null && Time.time > m_reloadTime)
        {
            // Clearing the deadline lets the next Fire call shoot.
            m_reloadTime = null;
        }
    }

    protected virtual void Perform()
    {
        if (m_fireAudioSource)
        {
            m_fireAudioSource.Play();
        }
    }

    public void Replenish(int value = 1)
    {
        // Infinite (-1) weapons and weapons already at MaxAmmo are left unchanged.
        if ((Ammo != -1) && Ammo < MaxAmmo)
            Ammo += value;
    }

    public void Fire(IDamagable target)
    {
        m_target = target;
        // Aims at where the target is heading: its position plus Direction times Speed.
        transform.LookAt(target.TargetPosition + (target.Direction * target.Speed));

        if (m_reloadTime == null)
        {
            if (Ammo == -1 || Ammo > 0)
            {
                // Up to half a second of random delay is added here; Fire at a position adds none.
                m_reloadTime = Time.time + ReloadTime + Random.Range(0.0f, 0.5f);
                Perform();
            }
        }
    }

    public void Fire(Vector3 targetPosition)
    {
        // Clearing the target makes ProjectileWeapon.Perform aim at the stored position instead.
        m_target = null;
        m_targetPosition = targetPosition;
        transform.LookAt(m_targetPosition.Value);

        if (m_reloadTime == null)
        {
            if (Ammo == -1 || Ammo > 0)
            {
                m_reloadTime = Time.time + ReloadTime;
                Perform();
            }
        }
    }

    public virtual void Pause()
    {
        m_paused = true;
		// Remembered for Resume; a source that was not playing stays stopped.
		m_fireAudioPaused = m_fireAudioSource && m_fireAudioSource.isPlaying;
		if (m_fireAudioSource && m_fireAudioSource.isPlaying)
		{
			m_fireAudioSource.Pause();
		}
    }

    public virtual void Resume()
    {
        m_slowfactor = 1.0f;
        m_slowmo = false;
        m_paused = false;
		if (m_fireAudioSource)
		{
			// Resume also ends slow motion, so the pitch Slow lowered goes back to normal.
			m_fireAudioSource.pitch = 1;
			// Only a clip that Pause paused carries on; a playing one is not restarted.
			if (m_fireAudioPaused)
				m_fireAudioSource.Play();
		}
		m_fireAudioPaused = false;
    }

    public virtual void Slow(float factor)
    {
        m_slowmo = true;
        m_slowfactor = factor;
		if (m_fireAudioSource && m_fireAudioSource.isPlaying)
		{
			// Pitch is multiplied, not set, so repeated slows compound; Resume sets it back to 1.
			m_fireAudioSource.pitch *= factor;
		}
    }
}
