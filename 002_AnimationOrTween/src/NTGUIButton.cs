/*
 * Makes a child GUITexture act as a push button. A mouse click or touch inside its screen
 * rectangle shrinks and tints it for 0.1 seconds and invokes Pressed. A pending timer blocks
 * further presses until Update restores the original inset and colour.
 */
using UnityEngine;
using System;

[AddComponentMenu("ElnoTec/UI/Button")]
public class NTGUIButton : MonoBehaviour
{
    const float k_pressedTime = 0.1f;

    GUITexture m_texture;    
    Color m_originalColor;

    float? m_pressedTimer;
    Rect m_originalRect;
    Rect m_depressedRect;

    public Color DepressedColor = Color.white;
    public float DepressedValue = 4f;

    [NonSerialized]
    public object Tag;

    public Action<NTGUIButton> Pressed;

    public bool Enabled
    {
        get
        {
            return m_texture.enabled;
        }
        set
        {
            m_texture.enabled = value;
        }
    }

    // Use this for initialization
    void Start()
    {     
        m_texture = GetComponentInChildren<GUITexture>();
        m_originalColor = m_texture.color;   
        m_originalRect = m_texture.pixelInset;
        // The pressed inset shrinks by DepressedValue about the same centre: with 4, x and y move
        // in by 2 and width and height drop by 4.
        m_depressedRect = new Rect(m_texture.pixelInset.x + DepressedValue * 0.5f, m_texture.pixelInset.y + DepressedValue * 0.5f,
                                    m_texture.pixelInset.width - DepressedValue, m_texture.pixelInset.height - DepressedValue);
    }

    // Update is called once per frame
    void Update()
    {
        // Restoring runs before the enabled check so a button disabled while pressed still returns
        // to its normal look.
        if (m_pressedTimer != null && Time.time > m_pressedTimer.Value)
        {
            m_texture.pixelInset = m_originalRect;
            m_texture.color = m_originalColor;
            m_pressedTimer = null;
        }

        if (!m_texture.enabled)
            return;

        bool pressed = false;

        if (Input.GetMouseButtonDown(0))
        {
            pressed = m_texture.GetScreenRect().Contains(Input.mousePosition);
        }
        else
        {
            // Touches are tested only when no mouse press began this frame, and any touch inside
            // counts whether it just began or is being held.
            foreach (var touch in Input.touches)
            {
                if (m_texture.GetScreenRect().Contains(touch.position))
                {
                    pressed = true;
                    break;
                }
            }
        }

        if (m_pressedTimer == null && pressed)
        {
            m_texture.pixelInset = m_depressedRect;
            m_texture.color = DepressedColor;
            m_pressedTimer = Time.time + k_pressedTime;

            if (Pressed != null)
                Pressed(this);
        }
    }
}
