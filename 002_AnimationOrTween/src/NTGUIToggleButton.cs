/*
 * Cycles a GUITexture through Textures on each press, scaling and tinting it for half a second and
 * invoking Pressed. While Locked, the texture is hidden every frame and input is ignored.
 */
using UnityEngine;
using System;

[AddComponentMenu("ElnoTec/UI/Toggle Button")]
public class NTGUIToggleButton : MonoBehaviour
{
    const float k_pressedTime = 0.5f;

    GUITexture m_texture;
    Color m_originalColor;

    float? m_pressedTimer;
    int m_index;
    bool m_locked;

    public Texture[] Textures;
    public Color DepressedColor = Color.red;

    [NonSerialized]
    public object Tag;

    public Action<NTGUIToggleButton> Pressed;

    public bool Locked 
    { 
        get 
        {
            return m_locked;
        } 
        
        set
        {
            m_locked = value;
        } 
    }

    /// <summary>
    /// Values past the end wrap to 0, so pressing on the last texture returns to the first: with 3
    /// textures, 2 becomes 3 and then 0.
    /// </summary>
    public int Index
    {
        get
        {
            return m_index;
        }
        set
        {
            m_index = value;
            if (value >= Textures.Length)
                m_index = 0;

            // Before Start the texture component has not been found, so only the index is stored
            // and Start applies it.
            if (m_texture)
                m_texture.texture = Textures[m_index];
        }
    }

    // Use this for initialization
    void Start()
    {
        m_texture = GetComponentInChildren<GUITexture>();

        if (Textures == null || Textures.Length == 0)
            throw new Exception("No textures for toggle button");

        m_texture.texture = Textures[Index];
        m_originalColor = m_texture.color;
    }

    // Update is called once per frame
    void Update()
    {

        // Restoring runs ahead of the lock check so a button locked mid-press still returns to
        // scale (0, 0, 1) and its original colour.
        if (m_pressedTimer != null && m_pressedTimer.Value < Time.time)
        {            
            m_texture.transform.localScale = new Vector3(0f, 0f, 1f);
            m_texture.color = m_originalColor;
            m_pressedTimer = null;
        }

        // The enabled flag is reapplied from Locked every frame, so setting it elsewhere does not
        // last.
        m_texture.enabled = !m_locked;

        if (m_locked)
            return;

        bool pressed = false;

        if (Input.GetMouseButtonDown(0))
        {
            pressed = m_texture.GetScreenRect().Contains(Input.mousePosition);
        }
        else
        {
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
            Index++;           
            m_texture.transform.localScale = new Vector3(0.001f, 0.001f, 0.5f);            
            m_texture.color = DepressedColor;
            m_pressedTimer = Time.time + k_pressedTime;

            if (Pressed != null)
                Pressed(this);
        }
    }
}
