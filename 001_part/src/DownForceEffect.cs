/*
 * Sways an object back and forth about its own right axis while the helicopter is within
 * EffectDistance, and faster the closer it is. When the helicopter is out of range, it eases the
 * object back toward its starting rotation. Pause stops the motion, Slow scales its speed, and
 * Resume and Reset restore full speed.
 */
using UnityEngine;

[AddComponentMenu("ElnoTec/Scripts/DownForceEffect"), NTExposedClass("DownForceEffect")]
public class DownForceEffect : MonoBehaviour, IPausable
{
    [NTExposedProperty("The rate the tree sways")]
	public float Rate = 90;

    [NTExposedProperty("The point at which the effect takes place")]
    public float EffectDistance = 4;

    [NTExposedProperty("The extent of the effect")]
    public float Extent = 5;

    private bool m_paused;
    private Helicopter m_helicopter;
    private Quaternion m_originalRotation;

    private bool m_direction = true;

    private float m_factor = 1;

    private void Start()
    {
        m_helicopter = FindObjectOfType<Helicopter>();
        m_originalRotation = transform.rotation;
    }

    public void Reset()
    {
        m_factor = 1;
        m_paused = false;
        transform.rotation = m_originalRotation;
    }

    private void FixedUpdate()
    {
        if (m_paused || m_helicopter == null) return;

        var pos = transform.position;
        // In FixedUpdate, Time.deltaTime returns the fixed step, which the Slow factor then
        // scales.
        var time = Time.deltaTime*m_factor;

        // special code - testing
        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.Y))
        {
            EffectDistance = float.MaxValue;
        }

        var d = Vector3.Distance(m_helicopter.transform.position, pos);
        if (d < EffectDistance)
        {
            // Speed falls in a straight line to zero at the edge of range. With Rate 90 and
            // EffectDistance 4, a helicopter 1 away gives 67.5 degrees per second.
            var s = Rate*(1-d/EffectDistance);

            transform.RotateAround(pos, transform.right, m_direction ? s*time : -(s*time));

            var rot = transform.rotation.eulerAngles;
            // Euler angles run 0 to 360, so a backward tilt is taken as the negative angle it is.
            if (rot.x > 180) rot.x -= 360;
            // Passing beyond plus or minus Extent degrees reverses the sway.
            if (rot.x < -Extent || rot.x > Extent)
            {
                m_direction = !m_direction;
            }
        }
        else if (transform.rotation.x > .01f || transform.rotation.x < -.01f) // go back
        {
            // The check above uses the quaternion's x component, not an angle; within 0.01 either
            // way, the object is left where it is.
            transform.rotation = Quaternion.Lerp(transform.rotation, m_originalRotation, time);
        }
    }

    public void Pause()
    {
        m_paused = true;
    }

    public void Resume()
    {
        m_paused = false;
        m_factor = 1;
    }

    public void Slow(float factor)
    {
        m_factor = factor;
    }
}
