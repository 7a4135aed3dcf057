/*
 * Stretches its UISprite's x scale with a scene's streaming progress, measured from the progress
 * already reached at Start so the bar begins empty.
 */
using UnityEngine;

public class StreamingProgressMeter : MonoBehaviour
{
    public GameObject[] Backgrounds;
    public string SceneName = string.Empty;
    public float MaxWidth = 1000.0f;

    private UISprite m_meter;
    private float m_startingValue;

    void Awake()
    {
    }

    void Start()
    {
        m_meter = GetComponent<UISprite>();
        m_startingValue = Application.GetStreamProgressForLevel(SceneName);
        // When nothing has streamed yet, a small floor is used as the starting value instead of
        // zero.
        if (m_startingValue <= 0)
        {
            m_startingValue = 0.001f;
        }

        // If the scene is already fully streamed, the bar is set straight to full width.
        if (Application.GetStreamProgressForLevel(SceneName) == 1)
        {
            Vector3 newScale = m_meter.transform.localScale;
            newScale.x = this.MaxWidth;
            m_meter.transform.localScale = newScale;
        }
    }

    void Update()
    {
        // Once streaming is complete, the bar keeps its last width.
        if (Application.GetStreamProgressForLevel(SceneName) == 1)
        {
            return;
        }

        // Rescales progress from the starting value, e.g. with a start of 0.2 and a current value
        // of 0.6, (0.6−0.2)/0.8 = 0.5 gives a width of 500 when MaxWidth is 1000.
        float progress = Application.GetStreamProgressForLevel(SceneName);
        progress -= m_startingValue;
        progress /= 1.0f - m_startingValue;

        Vector3 scale = m_meter.transform.localScale;
        scale.x = this.MaxWidth * progress ;
        m_meter.transform.localScale = scale;
    }

}
