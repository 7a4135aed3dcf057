using UnityEngine;

[RequireComponent(typeof(Collider), typeof(Rigidbody))]
[NTExposedClass("Explosion Component")]
[AddComponentMenu("ElnoTec/Components/Explosion Component")]
[NTExposedClassRequirements("Collider", "RigidBody")]
public class ExplosionComponent : MonoBehaviour
{
    [NTExposedProperty("The force of the explosion (i.e. barrel shooting into the air) ... must have a rigidbody attached!")]
    public Vector3 Force = Vector3.zero;

    private const float k_restTime = 5f;

    // Used to reset position
    private Vector3 m_originalPosition;
    private Quaternion m_originalRotation;

    private float? m_restTimer;
    private bool m_explodedForceUsed;

    private void Start()
    {
        m_originalPosition = transform.position;
        m_originalRotation = transform.rotation;
    }

    /// <summary>
    /// This restores the pose captured in Start, re-freezes the body and turns the collider the
    /// rest timer turned off back on, so Start must have run before the first Reset.
    /// </summary>
    public void Reset()
    {
        m_restTimer = null;
        transform.position = m_originalPosition;
        transform.rotation = m_originalRotation;
        collider.enabled = true;

        m_explodedForceUsed = false;
        if (Force != Vector3.zero && rigidbody)
        {
            rigidbody.isKinematic = true;   // Cannot be moved at all
        }
    }

    /// <summary>
    /// The timer follows the same five-second rule as Destructible: after the push the part is
    /// frozen again and its collider is turned off.
    /// </summary>
    private void FixedUpdate()
    {
        if (m_explodedForceUsed && rigidbody)
        {
            if (!m_restTimer.HasValue)
            {
                m_restTimer = Time.time + k_restTime;
            }
            else if (Time.time > m_restTimer.Value)
            {
                rigidbody.isKinematic = true;
                m_explodedForceUsed = false;
                collider.enabled = false;
            }
        }
    }

    public void Explode()
    {
        // Unlock the rigidbody so it can be propelled into the air
        if (Force != Vector3.zero && rigidbody)
        {
            m_explodedForceUsed = true;
            rigidbody.isKinematic = false;  // Can be moved
            rigidbody.AddForce(Force, ForceMode.Impulse);
        }
    }
}
