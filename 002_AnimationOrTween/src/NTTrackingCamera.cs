/*
 * Keeps the camera at a fixed offset from a target object and turns it toward that target every
 * frame. The up and down arrow keys move the camera along its view direction and store the new
 * offset. Start must run first, because it picks the target and records the offset that Update
 * relies on.
 */
using System;
using UnityEngine;

[AddComponentMenu("ElnoTec/Cameras/Tracking Camera")]
public class NTTrackingCamera : MonoBehaviour
{
    #region Member Variables

    private Vector3 m_difference;

    public GameObject Target;
    public bool AllowZoom = true;
    public float ZoomSpeed = 1.0f;

    #endregion

    #region Unity Methods

    void Start()
    {
        if (!Target)
        {
            Target = GameObject.Find("CameraFocalPoint");
        }

        if (!Target)
        {
            throw new Exception("Tracking camera has no target: " + Target);
        }

        transform.LookAt(Target.transform);
        m_difference = Target.transform.position - transform.position;
    }

    void Update()
    {
        // Keep camera behind target
        transform.position = Target.transform.position - m_difference;
        transform.LookAt(Target.transform);

        // Zoom in and out
        if (AllowZoom)
        {
            if (Input.GetKey(KeyCode.UpArrow))
            {
                transform.Translate(Vector3.forward * ZoomSpeed);
                // The offset is recomputed after each zoom step. Without this, the next frame
                // would put the camera back at the old offset.
                m_difference = Target.transform.position - transform.position;
            }
            else if (Input.GetKey(KeyCode.DownArrow))
            {
                transform.Translate(-Vector3.forward * ZoomSpeed);
                m_difference = Target.transform.position - transform.position;
            }
        }
    }

    #endregion

}
