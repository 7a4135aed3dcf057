using UnityEngine;

[NTExposedClassRequirements("Collider")]
[NTExposedClass("Movement Danger")]
[AddComponentMenu("ElnoTec/Dangers/Movement Danger")]
public class MovementDanger : Danger 
{
    #region Member Variables

    // This is the distance run so far by the running object
    private float m_distance = 0.0f;

    // This is the delay between runs in seconds
    private float? m_delay = null;

    // This is the current position this danger will reset to upon restart
    private Vector3 m_originalPosition;

    // Indicates if the danger is running
    private bool m_running = false;

    #endregion

    #region Exposed Properties

    [NTExposedProperty("The direction the movement danger will head")]
    public Vector3 Direction = Vector3.forward;

    [NTExposedProperty("The speed of travel")]
    public float Speed = 1.0f;

    [NTExposedProperty("The distance the movement danger will travel before reseting")]
    public float Distance = 10.0f;

    [NTExposedProperty("The delay before this danger starts")]
    public float InitialDelay = 1.0f;

    [NTExposedProperty("The delay before this danger restarts after it has finished a pass")]
    public float DelayBetween = 2.0f;

    #endregion

    #region Unity Methods

    protected override void Start()
    {
        // Call base start to get collider
        base.Start();

        // Keep track of where we go on first start
        m_originalPosition = transform.position;
    }

    /// <summary>
    /// Reset block... called to restore everything to a default state
    /// </summary>
    public override void Reset()
    {
        base.Reset();

        // Reset position
        transform.position = m_originalPosition;

        // Reset delay
        m_delay = null;

        // No distance run yet
        m_distance = 0.0f;

        // Not running yet
        m_running = false;
    }

    protected override void Update()
    {
        // Check for pause
        base.Update();

        // base.Update returning does not stop this override, so the pause is checked again. The
        // start deadline is shifted forward so a pause does not shorten the wait.
        if (m_paused)
        {
            if (m_delay != null)
            {
                m_delay += Time.deltaTime;
            }

            return;
        }

        // Set the initial delay
        if (m_delay == null)
        {
            // The initial delay counts from the first unpaused frame, not from scene load. After
            // Reset clears m_delay, InitialDelay applies again.
            m_delay = Time.time + InitialDelay;
        }

        // Start the danger if applicable
        if (Time.time > m_delay)
        {
            // Call started delegate if it hasnt started yet
            if (!m_running)
            {
                RunStarted();
                m_running = true;
            }

            // Move in direction at speed * distance
            Vector3 delta = Direction * Speed * Time.deltaTime;
            transform.position += delta;
            // This sums the distance actually travelled, so Distance is in world units whatever
            // Direction's length. For example, Direction (0,0,2) with Speed 3 covers 6 units per
            // second.
            m_distance += delta.magnitude;

            // Detect time spent moving, if we are finished, skip to the next run
            if (m_distance > Distance)
            {
                m_delay = Time.time + DelayBetween;

                // Reset position and distance
                transform.position = m_originalPosition;
                m_distance = 0.0f;

                // Fire reset automatically
                m_running = false;
                // m_running is cleared before the callback, so RunStarted fires again on the next
                // pass.
                RunFinished();
            }
        }
    }

    #endregion

    #region Other Methods

    /// <summary>
    /// This function is called when a new run is started
    /// </summary>
    protected virtual void RunStarted()
    {

    }

    /// <summary>
    /// This function is called when a run is finished
    /// </summary>
    protected virtual void RunFinished()
    {

    }

    #endregion
}
