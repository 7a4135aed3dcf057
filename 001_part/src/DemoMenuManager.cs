using UnityEngine;

/// <summary>
/// Class responsible for starting the demo and watching for input on the gamepad
/// </summary>
[AddComponentMenu("ElnoTec/Scripts/DemoMenuManager")]
[NTExposedClass("DemoMenuManager")]
public class DemoMenuManager : MonoBehaviour
{
    [NTExposedProperty("The scene to load")]
    public string SceneToLoad = string.Empty;

    private const string k_volumeSfxKey = "SFXSound";

    private GameObject m_musicButtonOn;
    private GameObject m_musicButtonOff;
    private UILabel m_controllerLabel;

    /// <summary>
    /// Initialise this instance.
    /// </summary>
    private void Awake()
    {
        GamePad.OnBack += GamePadBackEvent;
        GamePad.OnAlt1 += GamePadBackEvent;
        GamePad.OnStart += GamePadSelectEvent;
        GamePad.OnAlt0 += GamePadSelectEvent;
        GamePad.OnAlt2 += GamePadMusicSwitchEvent;
        GamePad.OnDPadDown += GamePadDownEvent;
        GamePad.OnDPadUp += GamePadUpEvent;
        GamePad.OnDPadLeft += GamePadLeftEvent;
        GamePad.OnDPadRight += GamePadRightEvent;
        GamePad.OnGamePadUpdated += GamePadUpdatedEvent;

        GameObject controllerLabelGo = GameObject.Find("ControllerLabel");
        if (controllerLabelGo)
        {
            m_controllerLabel = controllerLabelGo.GetComponent<UILabel>();
            m_controllerLabel.enabled = false;
        }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        m_musicButtonOn = GameObject.Find("Toggle_Music_On");
        m_musicButtonOff = GameObject.Find("Toggle_Music_Off");
        RefreshMusicToggleButton();
    }

    /// <summary>
    /// Unsubscribes from the game pad events.
    /// </summary>
    private void OnDestroy()
    {
        GamePad.OnBack -= GamePadBackEvent;
        GamePad.OnAlt1 -= GamePadBackEvent;
        GamePad.OnStart -= GamePadSelectEvent;
        GamePad.OnAlt0 -= GamePadSelectEvent;
        GamePad.OnAlt2 -= GamePadMusicSwitchEvent;
        GamePad.OnDPadDown -= GamePadDownEvent;
        GamePad.OnDPadUp -= GamePadUpEvent;
        GamePad.OnDPadLeft -= GamePadLeftEvent;
        GamePad.OnDPadRight -= GamePadRightEvent;
        GamePad.OnGamePadUpdated -= GamePadUpdatedEvent;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        // Play is called every frame, so music restarts whenever it stops while this menu is
        // active.
        MonoGlobalSingleton<NTMusic>.Instance.Play();

        if (NTInput.Escape)
        {
            // Quit the demo...
            Application.Quit();
            return;
        }
    }

    /// <summary>
    /// Launch the demo scene.
    /// </summary>
    public void Launch()
    {
        // The loading scene reads NextLevel to know which scene to load next.
        LoadingManager.NextLevel = SceneToLoad;
        Application.LoadLevel("DemoLoading");
    }

    /// <summary>
    /// Refreshes the music toggle button.
    /// </summary>
    private void RefreshMusicToggleButton()
    {
        float value = PlayerPrefs.GetFloat(MonoGlobalSingleton<NTMusic>.Instance.VolumePrefName, 1.0f);

        // The On button is shown while music is muted (below 0.1) and the Off button while it is
        // at full volume (above 0.9); values in between show neither button.
        m_musicButtonOn.SetActive(value < 0.1f);
        m_musicButtonOff.SetActive(value > 0.9f);
    }

    /// <summary>
    /// Toggles the music on/off
    /// </summary>
    public void MusicToggle()
    {
        float value = PlayerPrefs.GetFloat(MonoGlobalSingleton<NTMusic>.Instance.VolumePrefName, 1.0f);

        // The setting is binary: anything below 0.1 becomes 1, and everything else becomes 0.
        value = value < 0.1f ? 1.0f : 0.0f;
        PlayerPrefs.SetFloat(MonoGlobalSingleton<NTMusic>.Instance.VolumePrefName, value);
        if (value > 0.5f && !MonoGlobalSingleton<NTMusic>.Instance.IsPlaying)
        {
            MonoGlobalSingleton<NTMusic>.Instance.Play();
        }
        MonoGlobalSingleton<NTMusic>.Instance.ChangeVolume(value);

        // Sound effects are flipped from their own stored value rather than copied from the music
        // value, so the two settings can drift out of step.
        value = PlayerPrefs.GetFloat(k_volumeSfxKey, 1.0f);
        value = value < 0.1f ? 1.0f : 0.0f;
        PlayerPrefs.SetFloat(k_volumeSfxKey, value);
        NGUITools.soundVolume = value;

        RefreshMusicToggleButton();
        // Save is called explicitly so the toggle is kept even if the app quits without a normal
        // shutdown.
        PlayerPrefs.Save();
    }

    #region GamePad Event Handlers

    /// <summary>
    /// Handler for the game pad updated event
    /// </summary>
    private void GamePadUpdatedEvent()
    {
        if (m_controllerLabel)
        {
            m_controllerLabel.enabled = GamePad.IsJoystickPresent;
        }
    }

    /// <summary>
    /// Handler for the game pad select (start, alt0) buttons
    /// </summary>
    private void GamePadSelectEvent()
    {
        Launch();
    }

    /// <summary>
    /// Handler for the alt2 button (music)
    /// </summary>
    private void GamePadMusicSwitchEvent()
    {
        MusicToggle();
    }

    /// <summary>
    /// Handler for the game pad back (alt1) button
    /// </summary>
    private void GamePadBackEvent()
    {
    }

    /// <summary>
    /// Handler for the game pad down button
    /// </summary>
    private void GamePadDownEvent()
    {
    }

    /// <summary>
    /// Handler for the game pad up button
    /// </summary>
    private void GamePadUpEvent()
    {
    }

    /// <summary>
    /// Handler for the game pad left button
    /// </summary>
    private void GamePadLeftEvent()
    {
    }

    /// <summary>
    /// Handler for the game pad right button
    /// </summary>
    private void GamePadRightEvent()
    {
    }
    #endregion // GamePad Event Handlers
}
