using System;
using UnityEngine;

[NTExposedClass("Pathed Danger")]
[AddComponentMenu("ElnoTec/Dangers/PathedDanger")]
[NTExposedClassRequirements("Collider")]
public class PathedDanger : Danger
{
    #region Private Members

    /// <summary>
    /// Distance to from point before considering a point complete
    /// </summary>
    private const float k_pathPointCompleteDistance = 2.0f;

    // This is the start delay timer for this danger
    private float? m_delayTimer = null;

    // This is the path index this danger is currently on
    private int m_pathIndex = 0;

    // This is the current position the danger is moving towards
    private Vector3? m_destination;
    #endregion

    #region Exposed Properties

    [NTExposedProperty("Path that the danger will follow")]
    public NTPath Path;

    [NTExposedProperty("Speed at which the dnager moves along the path")]
    public float Speed = 1.0f;

    [NTExposedProperty("Delay at the end of the path (must be at least the enddelay animaiton length, 0 just restarts the path)")]
    public float EndDelay = 0.0f;

    [NTExposedProperty("This will pause the times while killing")]
    public bool PauseIfKilling;

    #endregion

    #region Unity Methods

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        if (!Path)
        {
            throw new Exception("Pathed danger needs a path: " + name);
        }
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        // With PauseIfKilling, movement freezes while m_isKilling is true, which lasts until the
        // target queue is empty.
        if (m_paused || (m_isKilling && PauseIfKilling))
        {
            return;
        }

        // Set the current position
        if (m_delayTimer != null)
        {
            if (Time.time > m_delayTimer)
            {
                m_delayTimer = null;
            }

            // During the delay every frame restarts at point 0. Once the timer clears, the next
            // frame begins moving toward the first point.
            m_pathIndex = 0;
            // Path.Points must hold at least one point, or this index throws.
            m_destination = Path.Points[m_pathIndex];
        }
        else if(m_destination != null)
        {
            // Check if we have arrived at the point, if so, select the next one
            if (Vector3.Distance(m_destination.Value, transform.position) < k_pathPointCompleteDistance)
            {
                // Move to the next point
                ++m_pathIndex;

                // Check to see if there are any more todo
                if (m_pathIndex < Path.Points.Length)
                {
                    m_destination = Path.Points[m_pathIndex];
                }
                else // Set current position to nothing so we move into the delay state
                {
                    // A null destination sends the next frame into the delay branch.
                    m_destination = null;
                }
            }
            else // Otherwise, move towards the point
            {
                // Move towards the destination
                transform.LookAt(m_destination.Value);
                // The direction is normalized so Speed is in units per second whatever the
                // remaining distance. For example, Speed 5 at 50 frames per second moves 0.1 per
                // frame.
                Vector3 movement = (m_destination.Value - transform.position).normalized * (Speed * Time.deltaTime);
                transform.position += movement;
            }
        }
        else
        {
            // Move into delay state
            m_delayTimer = Time.time + EndDelay;
        }
    }
 
    #endregion
}
