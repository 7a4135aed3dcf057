/*
 * Binds a tutorial to the Destructible on the same object: destroying it stops the tutorial, and
 * with PlayOnDetected the tutorial starts on detection instead of through Play.
 */
using UnityEngine;

[NTExposedClass("TargetTutorial")]
[AddComponentMenu("ElnoTec/Tutorials/TargetTutorial")]
public class TargetTutorial : Tutorial
{
    #region Fields
    /// <summary>
    /// Set on destruction and cleared by Reset, so a destroyed target's later detections can't
    /// start the tutorial again.
    /// </summary>
    private bool m_destroyed;
    #endregion Fields

    #region Properties
    [NTExposedProperty("Play as soon as this target is detected")]
    public bool PlayOnDetected;
    #endregion Properties

    #region Initialize Methods
    protected override void Awake()
    {
        base.Awake();
        Destructible destructible = GetComponent<Destructible>();
        if (destructible)
        {
            destructible.OnDestroyed += DestructibleDestroyedEvent;
            destructible.OnDetected += DestructibleDetectedEvent;
        }
    }
    #endregion Initialize Methods

    #region Public Methods
    public override void Reset()
    {
        base.Reset();
        m_destroyed = false;
    }

    public override void Play()
    {
        if (PlayOnDetected)
        {
            // This also blocks the Play calls from Start and Reset when PlayOnAwake is set;
            // detection calls base.Play directly.
            return;
        }

        base.Play();
    }
    #endregion Public Methods

    #region Private Methods
    private void DestructibleDestroyedEvent()
    {
        m_destroyed = true;
        Stop();
    }

    private void DestructibleDetectedEvent()
    {
        if (m_destroyed)
        {
            return;
        }

        if (PlayOnDetected && !IsRunning)
        {
            base.Play();
        }
    }
    #endregion Private Methods
}
