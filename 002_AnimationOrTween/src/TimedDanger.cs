/*
 * Switches the danger between an active phase and an inactive phase using two deadlines. The base
 * class ignores collisions while the danger is inactive. When each phase begins, a named clip
 * plays on a child Animation. The deadline that is not running sits at float.MaxValue, so its
 * comparison never fires. Pausing, or killing with PauseIfKilling set, pushes the running deadline
 * forward each frame.
 */
using UnityEngine;

[NTExposedClassRequirements("Collider")]
[NTExposedClass("Timed Danger")]
[AddComponentMenu("ElnoTec/Dangers/Timed Danger")]
public class TimedDanger : Danger 
{
    #region Private Members
    private float m_betweenUseTimer = float.MaxValue;
    private float m_activeTimer = float.MaxValue;
    private bool m_started = false;
    protected Animation m_animation;
    #endregion

    #region Exposed Properties

    [NTExposedProperty("Time between danger being active")]
    public float TimeBetweenUse = 1.0f;
    [NTExposedProperty("Time length for the danger being active")]
    public float TimeActive = 1.0f;

    /// <summary>
    /// This will pause the times while killing
    /// </summary>
    [NTExposedProperty("This will pause the times while killing")]
    public bool PauseIfKilling;

    /// <summary>
    /// Animated active state
    /// </summary>
    [NTExposedProperty("The animation to play when active")]
    public string ActiveAnim;

    /// <summary>
    /// Animated inactive state
    /// </summary>
    [NTExposedProperty("The animation to play when inactive")]
    public string InactiveAnim;
    #endregion

    protected override void Start()
    {
        base.Start();
        m_animation = GetComponentInChildren<Animation>();
    }

    protected override void Update()
    {
        base.Update();

        // While frozen, only the current phase's deadline moves, so that phase keeps its remaining
        // time. For example, an active deadline of 5.0 becomes 5.1 after a 0.1 s frame.
        if (m_paused || (m_isKilling && PauseIfKilling))
        {
            // If we are dangerous, keep the danger going, otherwise, wait...
            if (m_dangerous)
            {
                m_activeTimer += Time.deltaTime;
            }
            else
            {
                m_betweenUseTimer += Time.deltaTime;
            }

            return;
        }

        if (Time.time > m_activeTimer)
        {
            m_activeTimer = float.MaxValue;
            m_betweenUseTimer = Time.time + TimeBetweenUse;

            m_dangerous = false;

            // Handle animation
            if (m_animation)
            {
                m_animation.Stop();
            }
            PlayAnimation(InactiveAnim);

            return;
        }
        else if (Time.time > m_betweenUseTimer)
        {
            m_activeTimer = Time.time + TimeActive;
            m_betweenUseTimer = float.MaxValue;

            m_dangerous = true;

            // Handle animation
            if (m_animation)
            {
                m_animation.Stop();
            }
            PlayAnimation(ActiveAnim);

            return;
        }
        else if (!m_started)
        {
            // Both deadlines start at float.MaxValue, so the first unpaused frame starts the cycle
            // in the active phase without playing a clip. For example, at time 2 with TimeActive
            // 1, the danger goes inactive after time 3.
            m_started = true;
            m_activeTimer = Time.time + TimeActive;
            m_dangerous = true;
        }
    }

    #region Other Methods

    protected void PlayAnimation(string animclip)
    {
        // Nothing plays when there is no child Animation or the clip name is empty.
        if (m_animation && !string.IsNullOrEmpty(animclip) && !m_animation.IsPlaying(animclip))
        {
            m_animation.Play(animclip);
        }
    }

    #endregion

}
