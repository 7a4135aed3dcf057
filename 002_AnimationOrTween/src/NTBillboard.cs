using UnityEngine;

/// <summary>
/// This adds the class to the component drop down menu
/// </summary>
[AddComponentMenu("ElnoTec/Utilities/Billboard")]
[NTExposedClass("Billboard", "Will make object face the main camera")]
public class NTBillboard : MonoBehaviour
{
    Camera m_camera;

    [NTExposedProperty("Distance to move towards the camera from position")]
    public Vector3 OffsetRotation = Vector3.zero;

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// This automatically gets called every frame
    /// </summary>
    void Update()
    {
        // Camera.main is looked up again on each frame while none is found, so a camera created
        // later is picked up.
        if (m_camera == null)
        {
            m_camera = Camera.main;
        }
        
        if (m_camera)
        {
            // Look at target first
            transform.LookAt(m_camera.transform.position);

            // Offset a rotation from looking at
            transform.rotation *= Quaternion.Euler(OffsetRotation);
        }
    }
}
