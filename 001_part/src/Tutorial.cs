/*
 * Runs a timed tutorial step that shows UI widgets and game objects while active. Play optionally
 * waits StartDelay; Setup then starts slow motion, moves the object by the helicopter position if
 * Reposition is set, arms the duration and reveals the elements. Update fires the deadlines, and
 * Stop ends slow motion, hides everything and raises the static and instance finish events. When
 * Loop is set, Stop calls Reset, which replays at once if PlayOnAwake is set. Timers are nullable
 * absolute Time.time deadlines, with null meaning not armed.
 */
using System;
using UnityEngine;

[AddComponentMenu("ElnoTec/Tutorials/Tutorial")]
[NTExposedClass("Tutorial")]
public class Tutorial : MonoBehaviour, IPausable
{
    #region Events
    /// <summary>
    /// Static events shared by every tutorial; the instance passes itself so listeners can tell
    /// tutorials apart.
    /// </summary>
    public static Action<Tutorial> OnTutorialStarted;
    public static Action<Tutorial> OnTutorialFinished;
    /// <summary>
    /// Per-instance callback raised after OnTutorialFinished.
    /// </summary>
    public Action OnFinished;
    #endregion Events

    #region Properties
    [NTExposedProperty("Play as soon as this game object activates")]
    public bool PlayOnAwake = true;

    [NTExposedProperty("Keep looping this tutorial on every activation")]
    public bool Loop = true;

    [NTExposedProperty("Time before the tutorial kicks off")]
    public float StartDelay;

    [NTExposedProperty("This will reposition this tutorial to the helicopter when played")]
    public bool Reposition;

    [NTExposedProperty("How long this tutorial lasts for (0 = inifinite)")]
    public float Duration;

    [NTExposedProperty("Activate the slow motion mode")]
    public bool SlowMotion;

    [NTExposedProperty("The length of the slow motion time period")]
    public float SlowMotionTime = 2;

    [NTExposedProperty("This will de/activate the aim helper")]
    public bool UseAimHelper = true;

    [NTExposedArrayProperty("Any game objects to activate")]
    public GameObject[] GameElements;
    [NTExposedArrayProperty("Any UI elements to activate")]
    public UIWidget[] UIElements;

    public bool IsRunning { get; protected set; }
    #endregion Properties

    #region Fields
    private bool m_paused;
    /// <summary>
    /// Set by Play, so repeated calls, including during the start delay, do nothing; only Reset
    /// clears it, so a non-looping tutorial stays spent after Stop.
    /// </summary>
    private bool m_playing;

    private float? m_slowMoTimer;
    private float? m_durationTimer;
    private float? m_delayTimer;

    private Vector3 m_originalPosition;

    private Helicopter m_helicopter;
    #endregion Fields

    #region Initialize Methods
    protected virtual void Awake()
    {
        m_originalPosition = transform.position;
    }

    protected virtual void Start()
    {
        // Elements start hidden and are revealed only by Setup.
        foreach (var item in UIElements)
        {
            item.enabled = false;
        }

        foreach (var item in GameElements)
        {
            item.SetActive(false);
        }

        // Looked up before Play, so Setup can use it for Reposition.
        m_helicopter = FindObjectOfType<Helicopter>();

        if (PlayOnAwake)
        {
            Play();
        }
    }
    #endregion Initialize Methods

    #region Reset Methods
    public virtual void Reset()
    {
        transform.position = m_originalPosition;
        m_playing = false;
        IsRunning = false;
        Close();
        m_slowMoTimer = null;
        m_durationTimer = null;
        if (PlayOnAwake)
        {
            Play();
        }
    }
    #endregion Reset Methods

    #region Destroy Methods
    protected virtual void OnDestroy()
    {

    }
    #endregion Destroy Methods

    #region Update Methods
    void  Update ()
    {
        // While paused, each armed deadline is pushed back by the frame time so a pause doesn't
        // use it up: a duration ending at 12 s becomes 15 s after a 3 s pause.
        if (m_paused)
        {
            //Pass on the time we have paused
            if (m_slowMoTimer != null)
            {
                m_slowMoTimer += Time.deltaTime;
            }

            if (m_durationTimer != null)
            {
                m_durationTimer += Time.deltaTime;
            }

            if (m_delayTimer != null)
            {
                m_delayTimer += Time.deltaTime;
            }

            return;
        }

        // The delay is handled before the IsRunning check because IsRunning stays false until
        // Setup runs.
        if (m_delayTimer != null && Time.time > m_delayTimer)
        {
            m_delayTimer = null;
            Setup();
        }
        else if (m_delayTimer != null)
        {
            return;
        }

        if (!IsRunning)
        {
            return;
        }

        if (m_slowMoTimer != null && Time.time > m_slowMoTimer)
        {
            m_slowMoTimer = null;
            GameplayManager.EndSlowMotion();
        }

        if (m_durationTimer != null && Time.time > m_durationTimer)
        {
            m_durationTimer = null;
            Stop();
        }
    }
    #endregion Update Methods

    #region Public Methods
    public virtual void Play()
    {
        if (m_playing)
        {
            return;
        }

        m_playing = true;

        // Delays of 0.1 s or less are treated as none, and Setup runs at once.
        if (StartDelay > 0.1f)
        {
            m_delayTimer = StartDelay + Time.time;
        }
        else
        {
            Setup();
        }
    }

    protected virtual void Setup()
    {
        if (SlowMotion)
        {
            m_slowMoTimer = SlowMotionTime + Time.time;

            GameplayManager.StartSlowMotion();
        }
        if (Reposition)
        {
            transform.position += m_helicopter.transform.position;
        }
        // Duration 0 (or anything up to 0.1) never ends on its own; Duration 5 at Time.time 10
        // ends after 15.
        if (Duration > 0.1f)
        {
            m_durationTimer = Duration + Time.time;
        }

        if (OnTutorialStarted != null)
        {
            OnTutorialStarted(this);
        }

        foreach (var item in UIElements)
        {
            item.enabled = true;
        }

        foreach (var item in GameElements)
        {
            item.SetActive(true);
        }

        IsRunning = true;
    }

    public void Stop()
    {
        // Cleared first, so input handlers and the IsRunning check in Update ignore anything
        // raised while stopping.
        IsRunning = false;

        if (m_slowMoTimer != null)
        {
            m_slowMoTimer = null;
            GameplayManager.EndSlowMotion();
        }

        Close();

        if (OnTutorialFinished != null)
        {
            OnTutorialFinished(this);
        }

        if (OnFinished != null)
        {
            OnFinished();
        }

        // Reset clears m_playing, which is what lets the tutorial play again.
        if (Loop)
        {
            Reset();
        }
    }
    #endregion Public Methods

    #region Private Methods
    protected virtual void Close()
    {
        foreach (var item in UIElements)
        {
            item.enabled = false;
        }

        foreach (var item in GameElements)
        {
            item.SetActive(false);
        }
    }
    #endregion Private Methods

    #region IPausable Implementation
    public void Pause()
    {
        m_paused = true;
    }

    public void Resume()
    {
        m_paused = false;
    }

    /// <summary>
    /// Slow is accepted but has no effect on tutorial timers.
    /// </summary>
    public void Slow(float factor)
    {

    }
    #endregion IPausable Implementation
}
