/*
 * Waits at least StartDelay seconds on the title screen, timed from the first Update, then loads
 * SceneToLoad once it can be loaded from stream, playing music unless this is the first app
 * launch.
 */
using UnityEngine;

[AddComponentMenu("ElnoTec/Managers/Title Manager")]
public class TitleManager : MonoBehaviour
{
    [NTExposedProperty("Delay after song before load")]
    public float StartDelay = 3.0f;
    [NTExposedProperty("The scene to load")]
    public string SceneToLoad = string.Empty;

    const string k_sceneToLoad = "Menu";

    float? m_timer;
    AsyncOperation m_asynOp;

    void Awake()
    {
        // An empty inspector value falls back to "Menu".
        if (string.IsNullOrEmpty(SceneToLoad))
        {
            SceneToLoad = k_sceneToLoad;
        }
    }

    void Start()
    {
    }

    void Update()
    {
        if (!NTStats.Instance.FirstTimeAppLaunched)
        {
            NTMusic.Instance.Play();
        }

        // The nullable timer makes the deadline be set only once, in the first Update.
        if (!m_timer.HasValue)
        {
            m_timer = Time.time + StartDelay;
        }

        if (Application.CanStreamedLevelBeLoaded(SceneToLoad) && Time.time > m_timer)
        {
            Application.LoadLevel(SceneToLoad);
        }
    }
}
