/*
 * Draws a two-point line every frame from the scene's AimPoint to this object, so the line follows
 * both as they move; Awake looks up the AimPoint once and fixes the vertex count at two.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
[AddComponentMenu("ElnoTec/Tutorials/AimingTutor")]
[NTExposedClass("AimingTutor", "Will connect current aiming circle to this one")]
public class AimingTutor : MonoBehaviour
{
    private AimPoint m_aimPoint;
    private LineRenderer m_lineRenderer;

    private void Awake()
    {
        m_aimPoint = FindObjectOfType<AimPoint>();
        m_lineRenderer = GetComponent<LineRenderer>();
        m_lineRenderer.SetVertexCount(2);
    }

    private void Update()
    {
        m_lineRenderer.SetPosition(0, m_aimPoint.transform.position);
        m_lineRenderer.SetPosition(1, transform.position);
    }
}
