/*
 * Moves a projector shadow with the helicopter, using the shadow's start position as an offset. It
 * follows the helicopter's yaw but keeps its own starting pitch and roll. Crashing or crashed
 * states hide the projector; Reset shows it again.
 */
using UnityEngine;

[AddComponentMenu("ElnoTec/Components/Helicopter Shadow"), NTExposedClass("Helicopter Shadow")]
public class HelicopterShadow : MonoBehaviour
{
    private Vector3 m_originalRotation;
    private Vector3 m_originalPosition;
    private Helicopter m_helicopter;
    private Projector m_projector;

    private void Start()
    {
        m_originalPosition = transform.position;
        m_originalRotation = transform.rotation.eulerAngles;
        m_helicopter = FindObjectOfType<Helicopter>();
        m_projector = GetComponent<Projector>();

        // The event is static, so OnDestroy removes this handler.
        Helicopter.OnStatusChanged += HelicopterChangedStatusEvent;
    }

    public void Reset()
    {
        Show();
    }

    private void OnDestroy()
    {
        Helicopter.OnStatusChanged -= HelicopterChangedStatusEvent;
    }

    private void Update()
    {
        var rot = m_helicopter.transform.rotation.eulerAngles;
        // Euler angles run 0 to 360, so a nose-up pitch is taken as the negative angle it is.
        if (rot.x > 180) rot.x -= 360;
        var pos = m_helicopter.transform.position;
        var op = m_originalPosition + pos;
        // Pitch changes both height and aspect ratio: a pitch of -20 raises the shadow by 0.5 and
        // narrows the aspect ratio to 0.71.
        op.y -= rot.x*.025f;

        m_projector.aspectRatio = 0.75f + rot.x*0.002f;

        transform.position = op;
        transform.rotation = Quaternion.Euler(m_originalRotation.x, rot.y, m_originalRotation.z);
    }

    private void HelicopterChangedStatusEvent(FlyingState helicopterStatus)
    {
        if (helicopterStatus == FlyingState.Crashing || helicopterStatus == FlyingState.Crashed)
        {
            Hide();
        }
    }

    private void Show()
    {
        m_projector.enabled = true;
    }

    private void Hide()
    {
        m_projector.enabled = false;
    }
}
