using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is the base class for all Dangers in danger horse. It is written so that they can be modified through the editor and to run
/// seamlessly on all platforms. 
/// 
/// The main thing that classes which extend this class should do in the Update() function is check to see if the Danger is paused, in which case processing should
/// be skipped. "m_killTimer" should be incremented by Time.DeltaTime if the danger is paused. Processing of Danger states should take place with DangerState delegates.
/// </summary>
[AddComponentMenu("ElnoTec/Dangers/Danger")]
[NTExposedClassRequirements("Collider")]
[NTExposedClass("Danger")]
public class Danger : MonoBehaviour, IPausable
{
    #region Member Variables

    // This collider is used for calcuilating collisions effects. It is a trigger collider that doesn't actuall collide with objects
    protected Collider m_collider;

    // This is for the kill delay after a target is acquired
    protected float? m_killTimer = null;

    // If the Danger is paused or not. Good to know which properties are set
    protected bool m_paused = false;

    // Queue for targets which are yet to be killed
    protected Queue<Target> m_targets = new Queue<Target>();

    /// <summary>
    /// Collisions are only processed while the danger is dangerous
    /// </summary>
    protected bool m_dangerous = true;

    protected bool m_isKilling = false;

    /// <summary>
    /// Is this danger currently killing its targets?
    /// </summary>
    public bool Killing
    {
        get
        {
            // This tracks the latest kill deadline, not m_isKilling. It turns false once that
            // deadline passes, even if earlier targets were already killed.
            return m_killTimer != null;
        }
    }

    #endregion

    #region Exposed Properties

    [NTExposedProperty("The name used for the animation clip associated with the target death")]
    public string DeathId = string.Empty;

    /// <summary>
    /// This value sets how long a danger will hold the target for before killing them. This gives an opportunity for a screenshot and an animation to
    /// play before the target is destroyed. If this is negative or 0, the target is immediately destroyed
    /// </summary>
    [NTExposedProperty("Time after being acquired as a target that the target is killed")]
    public float KillDelay = 0.0f;

    /// <summary>
    /// This is the attack effect game object. It will be cloned into the scene to achieve the after effect of the attack
    /// </summary>
    [NTExposedProperty("The attack effect when the bully reaches the horse")]
    public GameObject AttackEffect;

    /// <summary>
    /// Allows for customization of particle effect offset
    /// </summary>
    [NTExposedProperty("Offset of attack effect")]
    public Vector3 AttackEffectOffset = new Vector3(0.0f, 1.0f, 0.0f);

    /// <summary>
    /// Offset of killing effect
    /// </summary>
    [NTExposedProperty("Offset of killing effect")]
    public Vector3 KillingEffectOffset = new Vector3(0.0f, 1.5f, 0.0f);

    /// <summary>
    /// Sets the killing effect game object.
    /// </summary>
    [NTExposedProperty("The killing effect")]
    public GameObject KillingEffect;

    #endregion

    #region Delegates

    /// <summary>
    /// Called when targets start being killed
    /// </summary>
    public Action<Danger, IKillable> OnKilling;

    /// <summary>
    /// Called when targets die
    /// </summary>
    public Action<Danger, IKillable> OnKilled;

    #endregion

    #region Unity Methods

    /// <summary>
    /// Throws when there is no Collider, so a danger without one fails at start instead of silently
    /// never detecting contact.
    /// </summary>
    protected virtual void Start()
    {
        // Get the collider, make sure that it exists
        m_collider = GetComponent<Collider>();

        if (!m_collider)
        {
            throw new Exception("Collider needed for " + name);
        }
    }

    /// <summary>
    /// Most levels don't need Danger resets, so these methods often do nothing
    /// </summary>
    public virtual void Reset()
    {

    }

    protected virtual void Update()
    {
        // Don't bother doing any processing if the game is paused
        if (m_paused)
        {
            // While paused, the deadlines move forward by each frame's time, so a pause does not
            // use up the kill delay.
            if (m_killTimer.HasValue)
            {
                m_killTimer += Time.deltaTime;
            }

            foreach (Target target in m_targets)
            {
                target.Timer += Time.deltaTime;
            }

            return;
        }

        // Make sure there are no targets lying around
        if (m_targets.Count > 0)
        {
            // At most one target is dequeued per frame. The order is the order deadlines were set,
            // so only the head needs checking.
            if (Time.time > m_targets.Peek().Timer)
            {
                Kill(m_targets.Dequeue().Killable);
            }
        }

        // Make sure that we arent killing anything for too long
        if (m_killTimer != null)
        {
            // m_killTimer holds the most recent deadline, because each new target overwrites it.
            if (Time.time > m_killTimer)
            {
                m_killTimer = null;
            }
        }
    }

    /// <summary>
    /// Hit tests the provided screen point agaisnt the collider, and returns if there is an intersection
    /// </summary>
    /// <param name="point">The point to test against the collider</param>
    /// <returns>T if there is an intersection, F if there is not</returns>
    private bool HitAtScreenCoord(Vector2 point)
    {
        var ray = Camera.main.ScreenPointToRay(new Vector3(point.x, point.y, 0));
        // The test uses the collider's world axis-aligned bounds, not its exact shape. The ray
        // starts from the main camera through the screen point.
        return m_collider.bounds.IntersectRay(ray);
    }

    // Used to check for collisions with out danger
    private void OnTriggerEnter(Collider otherCollider)
    {
        ProcessCollision(otherCollider);
    }

    #endregion

    #region Other Methods 

    /// <summary>
    /// This is virtual so subclasses can change how a contact is handled. Nothing is processed
    /// while m_dangerous is false.
    /// </summary>
    protected virtual void ProcessCollision(Collider otherCollider)
    {
        // Only dangerous will collisions be processed
        if (m_dangerous)
        {
            // Get killable component
            IKillable killable = otherCollider.GetComponent(typeof(IKillable)) as IKillable;

            // Kill it if it has the killable component
            if (killable != null)
            {
                // Delays of 0.01 seconds or less count as immediate. For example, a KillDelay of
                // 0.005 kills on contact.
                if (KillDelay > 0.01f)
                {
                    // Set the kill timer
                    m_killTimer = Time.time + KillDelay;

                    // Add the kill reference to the target queue
                    m_targets.Enqueue(new Target(killable, m_killTimer.Value));

                    // Start the dying process
                    killable.StartDying(DeathId);

                    // This stays true until the queue empties in Kill, so subclasses with
                    // PauseIfKilling freeze for the whole hold.
                    m_isKilling = true;

                    if (OnKilling != null)
                    {
                        OnKilling.Invoke(this, killable);
                    }

                    if (AttackEffect)
                    {
                        GameObject effect = (GameObject)GameObject.Instantiate(AttackEffect);
                        // X and Z follow the danger, but Y is the offset alone. For example, with
                        // offset (0,1,0) and the danger at (5,3,2), the effect spawns at (5,1,2).
                        effect.transform.position = new Vector3(transform.position.x + AttackEffectOffset.x, AttackEffectOffset.y, transform.position.z + AttackEffectOffset.z);
                        effect.SetActive(true);
                    }
                }
                else
                {
                    Kill(killable);
                }
            }
        }
    }

    private void Kill(IKillable target)
    {
        // Kill it
        target.Kill(DeathId);

        // Instantiate the killing effect if it was supplied
        if (KillingEffect)
        {
            GameObject effect = (GameObject)GameObject.Instantiate(KillingEffect);
            // The same rule as the attack effect applies: the height is absolute, not relative to
            // the danger.
            effect.transform.position = new Vector3(transform.position.x + KillingEffectOffset.x, KillingEffectOffset.y, transform.position.z + KillingEffectOffset.z);
            effect.SetActive(true);
        }

        // The flag clears only after the last queued target dies. An immediate kill with an empty
        // queue also leaves it false.
        if (m_targets.Count == 0)
        {
            m_isKilling = false;
        }

        if (OnKilled != null)
        {
            OnKilled.Invoke(this, target);
        }
    }

    #endregion

    #region Interface Pausable
    public void Resume()
    {
        m_paused = false;
    }

    public void Pause()
    {
        m_paused = true;
    }

    /// <summary>
    /// Slowing has no effect on the base danger.
    /// </summary>
    public void Slow(float factor)
    {

    }
    #endregion

    #region Private Classes

    /// <summary>
    /// Internal class to keep track of targers which still need to be destroyed 
    /// </summary>
    protected class Target
    {
        #region Properties

        /// <summary>
        /// The IKillable component to be destoryed
        /// </summary>
        public IKillable Killable;

        /// <summary>
        /// The time at which the danger should destroy the killable
        /// </summary>
        public float Timer;

        #endregion

        /// <summary>
        /// The timer is an absolute Time.time deadline, not a duration.
        /// </summary>
        public Target(IKillable killable, float timer)
        {
            Killable = killable;
            Timer = timer;
        }
    }
 
    #endregion

 }
