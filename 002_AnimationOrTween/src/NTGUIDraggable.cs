/*
 * Lets a GUITexture be picked up by a mouse press inside it, follow the mouse while held, and
 * return to its start position on release. PickedUp fires when the drag starts and Dropped on
 * release, both with the mouse position. While held the texture is shrunk, tinted and offset.
 */
using UnityEngine;
using System;

[AddComponentMenu("ElnoTec/UI/Draggable Button")]
public class NTGUIDraggable : MonoBehaviour 
{
    protected GUITexture m_texture;
    protected Color m_originalColor;
    /// <summary>
    /// World position captured in Start; release and ResetPosition return here.
    /// </summary>
    Vector3 m_origin;
    readonly Vector3 k_depressedOffset = new Vector3(0f, 0f, 4f);
    bool m_held;
    bool m_start;
    Rect m_originalRect;
    Rect m_depressedRect;

    public Texture NonActiveTexture;

    public Color DepressedColor = Color.white;
    public float DepressedValue = 4f;

    [NonSerialized]
    public int ReferenceIndex = -1;

    public Action<NTGUIDraggable, Vector2> Dropped;
    public Action<NTGUIDraggable, Vector2> PickedUp;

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

	void Start () 
    {
        m_texture = GetComponentInChildren<GUITexture>();
        m_originalColor = m_texture.color;
        m_origin = transform.position;
        m_originalRect = m_texture.pixelInset;
        m_depressedRect = new Rect(m_texture.pixelInset.x + DepressedValue * 0.5f, m_texture.pixelInset.y + DepressedValue * 0.5f,
                                    m_texture.pixelInset.width - DepressedValue, m_texture.pixelInset.height - DepressedValue);
	}

    void Update()
    {
        if (!m_texture.enabled)
            return;
        
        // While NonActiveTexture is shown, dragging is switched off.
        if (NonActiveTexture != null && m_texture.texture == NonActiveTexture)
            return;

        if (Input.GetMouseButtonDown(0)) // Down
        {
            m_held = m_texture.GetScreenRect().Contains(Input.mousePosition);
            // With no PickedUp handler m_held can still become true, so the texture follows the
            // mouse but without the pressed look or offset.
            if (!m_start && m_held && PickedUp != null)
            {
                m_start = true;
                if (PickedUp != null)
                    PickedUp(this, Input.mousePosition);

                m_texture.pixelInset = m_depressedRect;
                m_texture.color = DepressedColor;
                transform.Translate(k_depressedOffset);
            }
        }
        
        if (m_held && Input.GetMouseButtonUp(0)) // Up
        {
            m_held = false;
            m_start = false;
            m_texture.color = m_originalColor;

            // Dropped runs before the position is reset, so handlers still see the texture where
            // it was let go.
            if (Dropped != null)
                Dropped(this, Input.mousePosition);

            m_texture.pixelInset = m_originalRect;
            transform.position = m_origin;
        }
        else if (m_held) // Drag
        {
            // GUITexture positions are in viewport units, so dividing by screen size maps the
            // mouse to the 0 to 1 range; z stays at the pressed offset.
            m_texture.transform.position = new Vector3(Input.mousePosition.x / Screen.width,
                                                        Input.mousePosition.y / Screen.height, k_depressedOffset.z);
        }
    }

    public void ResetPosition()
    {
        transform.position = m_origin;
    }
}
