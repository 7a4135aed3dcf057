using UnityEngine;

/// <summary>
/// This adds the class to the component drop down menu
/// </summary>
[AddComponentMenu("ElnoTec/Utilities/Moving Texture")]
public class MovingTexture : MonoBehaviour
{
    private float m_increment;
    private float m_time;
    public float Speed = 0.1f;
    public Vector2 Direction = new Vector2(1, 1);

    /// <summary>
    /// This automatically gets called every frame
    /// </summary>
    void Update()
    {
        // Lerp clamps, so the offset runs from 0 to 1 and wraps near 0.99. With Speed 0.1 one loop
        // takes about 10 seconds.
        m_increment = Mathf.Lerp(0, 1f, m_time += Time.deltaTime * this.Speed);
        if (m_increment > 0.99f)
        {
            m_time = 0;
            m_increment = 0;
        }

        // sharedMaterial is shared, so every renderer using this material scrolls together.
        renderer.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(m_increment * this.Direction.x, m_increment * this.Direction.y));
    }
}
