/*
 * Base for weapons that take over the view from the helicopter. Awake records the start pose,
 * finds shared scene objects and subscribes to gamepad events; Start finds the helicopter, hides
 * the satellite view and subscribes to pointer input. Launch shows the header, swaps in the weapon
 * camera, and raises OnStarted. It then starts a half-second delay that sets m_started. Every
 * input handler requires m_started, m_inputAllowed and no pause, so clicks and stick moves before
 * then are ignored. Clicks and triggers set m_groundPosition, the stick moves m_cursorPosition,
 * and subclasses read these in Update. Reset returns pose, cameras and input state to their
 * pre-launch values.
 */
using System;
using UnityEngine;
using System.Collections;

[AddComponentMenu("ElnoTec/Components/Special Weapon")]
[NTExposedClass("Special Weapon")]
public abstract class SpecialWeapon : MonoBehaviour, IPausable
{
    [NTExposedProperty("The number of kills to activate this weapon")]
    public int NumberOfKills = 1;

    [NTExposedProperty("The camera that will be used for this weapon")]
    public Camera WeaponCamera = null;

    [NTExposedProperty("The icon sprite name to select the icon from the atlas")]
    public string IconName;

    [NTExposedProperty("The header sprite name to select the icon from the atlas for the satellite view")]
    public GameObject Header;

    [NTExposedProperty("Audio played when killstreak kicked off i.e. pilot coming online")]
    public AudioClip StartAudio;

    [NTExposedProperty("Audio played when killstreak is ready")]
    public AudioClip ReadyAudio;

    /// <summary>
    /// Raised by Launch with the weapon itself, and by subclasses when their work ends;
    /// OnShowHeader is declared here but raised by no code in this class.
    /// </summary>
    public Action<SpecialWeapon> OnStarted;
    public Action OnFinished;
    public Action<GameObject> OnShowHeader;

    private const float k_analogScaler = 1f; // This provides the overall speed of cursor
    protected bool m_inputAllowed = true;
    /// <summary>
    /// Speed multiplier for subclasses, set by Slow and restored to 1 by Reset.
    /// </summary>
    protected float m_factor = 1f;
    private float m_saveFactor = 1f;

    protected virtual void Awake()
    {
        // The pose saved here is what ResetPosition returns to, so the weapon must be in its rest
        // pose when Awake runs.
        m_originalPosition = transform.position;
        m_originalRotation = transform.rotation;
        m_mainCamera = Camera.main;

        // These look-ups fill static fields, so only the first weapon to wake searches the scene
        // and the others reuse the result.
        if (!m_hudManager)
        {
            m_hudManager = GameObject.Find("SatelliteHUD").GetComponent<KillStreakHudManager>();
        }

        if (StartAudio)
        {
            m_startAudio = NTAudioHelper.AddAudioSource(gameObject, StartAudio);
        }

        if (ReadyAudio)
        {
            m_readyAudio = NTAudioHelper.AddAudioSource(gameObject, ReadyAudio);
        }

        if (!m_satelliteFocalPoint)
        {
            m_satelliteFocalPoint = GameObject.Find("SatelliteFocalPoint");
        }

        // Gamepad events are subscribed in Awake but pointer events in Start; OnDestroy removes
        // both.
        GamePad.OnAlt0 += Alt0Event;
        GamePad.OnAlt1 += Alt1Event;
        GamePad.OnRightTrigger += RightTriggerEvent;
        GamePad.OnLookStick += StickEvent;
        GamePad.OnMoveStick += StickEvent;
    }

    protected virtual void Start()
    {
        m_helicopter = FindObjectOfType<Helicopter>();

        if (WeaponCamera && !m_satellite)
        {
            // The satellite is the camera's parent object and is static, so the first weapon with
            // a camera sets it and every later weapon uses that same object.
            m_satellite = WeaponCamera.transform.parent.gameObject;
            m_satellite.SetActive(false);
        }

        InputManager.OnClick += InputClickEvent;
        InputManager.OnDoubleClick += InputDoubleClickEvent;
        InputManager.OnHeld += InputHeldEvent;
        InputManager.OnHeldReleased += InputHeldReleasedEvent;
    }

    protected virtual void OnDestroy()
    {
        InputManager.OnClick -= InputClickEvent;
        InputManager.OnDoubleClick -= InputDoubleClickEvent;
        InputManager.OnHeld -= InputHeldEvent;
        InputManager.OnHeldReleased -= InputHeldReleasedEvent;
        GamePad.OnAlt0 -= Alt0Event;
        GamePad.OnAlt1 -= Alt1Event;
        GamePad.OnRightTrigger -= RightTriggerEvent;
        GamePad.OnLookStick -= StickEvent;
        GamePad.OnMoveStick -= StickEvent;
    }

    public virtual void Reset()
    {
        // ResetCameras sets m_inputAllowed to false when a weapon camera exists, and the line
        // further down sets it back to true; keep that order or input stays blocked.
        ResetPosition();
        ResetCameras();
        m_mousePosition = null;
        m_cursorPosition = null;
        m_groundPosition = null;
        m_started = false;
        m_inputAllowed = true;
        m_factor = 1f;
        m_saveFactor = 1f;
    }

    public virtual void ResetCameras()
    {
        if (WeaponCamera)
        {
            m_inputAllowed = false;
            m_mainCamera.enabled = true;
            // Moving the MainCamera tag back makes Camera.main resolve to the main camera again.
            m_mainCamera.tag = "MainCamera";
            WeaponCamera.enabled = false;
            WeaponCamera.tag = string.Empty;
            m_satellite.SetActive(false);
        }

        // Hide the weapon icon
        if (Header)
        {
            // The tween is stopped before hiding so it restarts from the start on the next Launch.
            var tween = Header.GetComponent<TweenTransform>();

            if (tween)
            {
                tween.enabled = false;
            }

            Header.SetActive(false);
        }
    }

    protected virtual void ResetPosition()
    {
        transform.position = m_originalPosition;
        transform.rotation = m_originalRotation;
    }

    protected virtual void Update()
    {
        if (m_paused)
        {
            return;
        }
    }

    public void PlayReady()
    {
        if (m_readyAudio)
        {
            m_readyAudio.Play();
        }
    }

    public virtual void Launch()
    {
        // Turn on the weapon icon
        if (Header)
        {
            Header.SetActive(true);

            var tween = Header.GetComponent<TweenTransform>();

            if (tween)
            {
                tween.ResetToBeginning();
                tween.enabled = true;
            }
        }

        // Change the cameras over
        if (WeaponCamera)
        {
            m_satellite.SetActive(true);
            m_mainCamera.enabled = false;
            m_mainCamera.tag = string.Empty;

            // Move camera and look
            var localpos = WeaponCamera.transform.position;

            // The camera keeps its height and takes x and z from the focal point if one was found,
            // otherwise from the helicopter.
            if (m_satelliteFocalPoint)
            {
                localpos.x = m_satelliteFocalPoint.transform.position.x;
                localpos.z = m_satelliteFocalPoint.transform.position.z;
            }
            else
            {
                localpos.x = m_helicopter.transform.position.x;
                localpos.z = m_helicopter.transform.position.z;
            }

            WeaponCamera.transform.position = localpos;
            WeaponCamera.enabled = true;
            // With this tag the weapon camera becomes the one Camera.main returns while the weapon
            // is active.
            WeaponCamera.tag = "MainCamera";

            if (GamePad.IsJoystickPresent)
            {
                // The gamepad cursor starts under the camera at height 0.01. Without a joystick at
                // launch it stays null, and the stick then has no effect.
                localpos.y = 0.01f;
                m_cursorPosition = localpos;
            }
        }

        if (OnStarted != null)
        {
            OnStarted(this);
        }

        if (m_startAudio)
        {
            m_startAudio.Play();
        }
            
        // m_started is set half a second later, so input arriving during that time is ignored.
        StartCoroutine(Starting());
    }

    private IEnumerator Starting()
    {
        yield return new WaitForSeconds(0.5f);

        m_started = true;
    }

    public abstract bool IsRunning();

    protected float HeightAtPoint(Vector3 position)
    {
        return 0.01f;
    }

    protected virtual void Alt1Event()
    {
        if (m_inputAllowed && m_started && !m_paused && m_hudManager)
        {
            m_hudManager.Exit();
        }
    }

    protected virtual void Alt0Event()
    {
        if (m_inputAllowed && m_started && !m_paused)
        {
            // The trigger and this button both commit the current cursor as the target; a null
            // cursor clears the target.
            m_groundPosition = m_cursorPosition;
        }
    }

    protected virtual void RightTriggerEvent()
    {
        if (m_inputAllowed && m_started && !m_paused)
        {
            m_groundPosition = m_cursorPosition;
        }
    }

    protected virtual void StickEvent(Vector2 position)
    {
        if (m_inputAllowed && m_started && !m_paused)
        {
            // Stick input is added directly to x and z with a scale of 1. Example: stick (0.5, -1)
            // moves the cursor by (0.5, 0, -1) per event. Adding to a null Vector3? gives null.
            var point = new Vector3(position.x * k_analogScaler, 0, position.y * k_analogScaler);
            m_cursorPosition += point;
        }
    }

    protected virtual void InputClickEvent(Vector3 position)
    {
        if (m_inputAllowed && m_started && !m_paused)
        {
            m_mousePosition = position;

            if (WeaponCamera)
            {
                // Click and double-click take the same path: the screen point is turned into a
                // ground point through the weapon camera.
                m_groundPosition = GameplayManager.GroundAtScreenCoord(position, WeaponCamera);
            }
        }
    }

    protected virtual void InputDoubleClickEvent(Vector3 position)
    {
        if (m_inputAllowed && m_started && !m_paused)
        {
            m_mousePosition = position;

            if (WeaponCamera)
            {
                m_groundPosition = GameplayManager.GroundAtScreenCoord(position, WeaponCamera);
            }
        }
    }

    protected virtual void InputHeldEvent()
    {
        if (m_inputAllowed && m_started && !m_paused)
        {
            m_mouseDown = true;
        }
    }

    protected virtual void InputHeldReleasedEvent()
    {
        if (m_inputAllowed && m_started && !m_paused)
        {
            m_mouseDown = false;
        }
    }

    //**********************************
    // IPausable
    //**********************************
    public virtual void Pause()
    {
        m_paused = true;
        // The speed factor is saved so Resume can restore it; a Slow call made during the pause is
        // overwritten then.
        m_saveFactor = m_factor;
    }

    public virtual void Resume()
    {
        // The speed factor comes back at once, but m_paused clears only after half a second, so
        // input and subclass updates wait that long.
        StartCoroutine(Resuming());
        m_factor = m_saveFactor;
    }

    private IEnumerator Resuming()
    {
        yield return new WaitForSeconds(0.5f);

        m_paused = false;
    }

    public virtual void Slow(float factor)
    {
        // Only m_factor changes; subclasses decide how to apply it.
        m_factor = factor;
    }

    public abstract Unit GetUnitType();

    private Vector3 m_originalPosition;
    private Quaternion m_originalRotation;
    private Camera m_mainCamera;
    protected Helicopter m_helicopter;
    /// <summary>
    /// Static scene objects are shared by every weapon and filled in by whichever instance runs
    /// first.
    /// </summary>
    private static GameObject m_satelliteFocalPoint;
    private static GameObject m_satellite;
    private static KillStreakHudManager m_hudManager;

    protected bool m_mouseDown;
    protected Vector3? m_mousePosition;
    protected Vector3? m_groundPosition;
    protected Vector3? m_cursorPosition;
    protected bool m_started;
    protected bool m_paused;

    private AudioSource m_readyAudio;
    private AudioSource m_startAudio;
}
