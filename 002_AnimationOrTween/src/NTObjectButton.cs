/*
 * Turns a 3D object with a collider into a mouse button. OnGUI records a mouse-down whose camera
 * ray hits the collider's bounds inside a vertical screen band. A mouse-up within 0.1 seconds of
 * it counts as a click: the object is scaled to DepressedValue and Pressed is invoked. Update
 * restores the scale 0.1 seconds later.
 */
using UnityEngine;
using System;

[AddComponentMenu("ElnoTec/UI/Object Button")]
public class NTObjectButton : MonoBehaviour
{
    const float k_clickToRegisterTime = 0.1f;
    const float k_pressedTime = 0.1f;
    Collider m_collider;
    Vector3 m_originalScale = Vector3.one;
    float? m_pressedTimer;
    float m_startTime = float.MinValue;
    bool m_rayIntersects;
    float m_screenMinY;
    float m_screenMaxY;


    [NonSerialized]
    public object Tag;
    public Vector3 DepressedValue = new Vector3(0.9f, 0.9f, 0.9f);
    public float ScreenMinY;
    public float ScreenMaxY = 1f;

    public Action<NTObjectButton> Pressed;

    public Vector3 Center
    {
        get
        {
            return m_collider ? m_collider.bounds.center : transform.position;
        }
    }

    // Use this for initialization
    void Start()
    {
        m_collider = GetComponent<Collider>();
        m_originalScale = transform.localScale;
        // The band is fixed in pixels at Start; with ScreenMinY 0.2 on a 1080-pixel screen the
        // lower limit is 216, and both limits are exclusive.
        m_screenMinY = Screen.height * ScreenMinY;
        m_screenMaxY = Screen.height * ScreenMaxY;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_pressedTimer != null && Time.time > m_pressedTimer.Value)
        {
            transform.localScale = m_originalScale;
            m_pressedTimer = null;
        }
    }

    void OnGUI()
    {
        Event currentEvent = Event.current;

        switch (currentEvent.type)
        {
            case EventType.MouseDown:
                Vector3 mouse = Input.mousePosition;                                
                if (m_screenMinY < mouse.y && mouse.y < m_screenMaxY)
                {
                    var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    // Tests the axis-aligned bounds, not the mesh, against a ray from Camera.main.
                    m_rayIntersects = m_collider.bounds.IntersectRay(ray);
                    if (m_rayIntersects)
                        m_startTime = Time.time + k_clickToRegisterTime;
                }
                break;
            case EventType.MouseUp:
                if (m_rayIntersects && Time.time < m_startTime)
                {
                    // DepressedValue replaces the scale outright rather than multiplying it.
                    transform.localScale = DepressedValue;
                    m_pressedTimer = Time.time + k_pressedTime;

                    if (Pressed != null)
                        Pressed(this);
                }
                // Clearing the start time on every mouse-up stops a later release from counting
                // without a fresh hit.
                m_startTime = float.MinValue;
                break;
        }
    }
}
