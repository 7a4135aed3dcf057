/*
 * Drives a strafing-run special weapon: the player marks a start and an end point on the ground
 * with the pointer or a gamepad cursor, then an aircraft flies straight through them, setting off
 * explosions along the way. Input handlers feed ground positions into AddPoint, which keeps at
 * most two points and draws them with the line renderer. Once two points exist, Setup places the
 * aircraft behind the start point and sets m_fired. Update then moves the aircraft each frame,
 * spawns spaced explosions and sequences the firing sounds inside the firing window, and calls
 * Reset once TravelDistance is covered. Pause and Resume discard any half-drawn line and carry the
 * four audio sources across the pause.
 */
using UnityEngine;

[NTExposedClass("Warthog")]
[AddComponentMenu("ElnoTec/Components/Special Weapons/Warthog")]
public class Warthog : SpecialWeapon
{
    [NTExposedProperty("The speed that the aircraft will fly")]
    public float Speed = 10;
    [NTExposedProperty("The damage value of this weapon")]
    public int Damage = 200;
    [NTExposedProperty("The radius of effect from this weapon")]
    public float Radius = 2.0f;
    [NTExposedProperty("The radius a spot is a picked to start at")]
    public float StartRadius = 15.0f;
    [NTExposedProperty("The distance the aircraft will fire past the target each sortie")]
    public float MinFiringDistance = 4.0f;
    [NTExposedProperty("The distance the aircraft will fly each sortie")]
    public float TravelDistance = 30.0f;
    [NTExposedProperty("The cursor effect used by gamepads where the run starts")]
    public ParticleSystem StartCursorEffect;
    [NTExposedProperty("The cursor effect used by gamepads")]
    public ParticleSystem CursorEffect;
    [NTExposedProperty("The explosion effect")]
    public GameObject ExplosionEffect;
    [NTExposedProperty("The sound of the aircraft flying")]
    public AudioClip FlyingAudio;
    [NTExposedProperty("The sound of the aircraft starting to fire")]
    public AudioClip FiringStartAudio;
    [NTExposedProperty("The sound of the aircraft firing")]
    public AudioClip FiringLoopAudio;
    [NTExposedProperty("The sound of the aircraft ending firing")]
    public AudioClip FiringEndAudio;

    /// <summary>
    /// Spacing, in travelled units, between successive explosions; it is added to m_fireDistance
    /// after each one.
    /// </summary>
    private const float k_passedDistance = 1.5f;
    private bool m_fired = false;
    /// <summary>
    /// Distance flown since Setup, compared against TravelDistance and the firing window.
    /// </summary>
    private float m_distance = 0;
    /// <summary>
    /// Length of the firing window past the start point; Setup sets it to the larger of the line
    /// length and MinFiringDistance.
    /// </summary>
    private float m_firingDistance = 4.0f;
    /// <summary>
    /// Travel distance at which the next explosion may fire; Setup starts it at StartRadius so
    /// firing begins at the start point.
    /// </summary>
    private float m_fireDistance = 0;

    /// <summary>
    /// Makes sure the firing end sound starts only once per run.
    /// </summary>
    private bool m_firingAudioSourcePlayed = false;
    /// <summary>
    /// Firing sound stage: 0 plays the start clip, 1 waits for that clip to finish and then starts
    /// the loop, and 2 means both are under way.
    /// </summary>
    private int m_firingIndex = 0;
    private AudioSource m_flyingAudioSource;
    private AudioSource m_firingStartAudioSource;
    private AudioSource m_firingLoopAudioSource;
    private AudioSource m_firingEndAudioSource;
    /// <summary>
    /// Record which sources Pause stopped, so that Resume knows what to restart.
    /// </summary>
    private bool m_flyingAudioPaused;
    private bool m_firingStartAudioPaused;
    private bool m_firingLoopAudioPaused;
    private bool m_firingEndAudioPaused;

    private LineRenderer m_lineRenderer;
    private ParticleSystem m_cursorEffect;
    private ParticleSystem m_startCursorEffect;
    /// <summary>
    /// Number of placed points, from 0 to 2; AddPoint never goes past 2 and only moves the end
    /// point after that.
    /// </summary>
    private int m_vertexCount = 0;
    private Vector3 m_startPosition;
    private Vector3 m_endPosition;

    protected override void Awake()
    {
        // Damage and Radius come from the game state's weapon details, replacing the inspector
        // values before base.Awake runs.
        SpecialWeaponDetails details = MonoGlobalSingleton<GameState>.Instance.GetSpecialWeapon(Unit.Warthog);
        Damage = details.GetInt(UnitPart.NA, UnitPartProperty.Damage);
        Radius = details.GetFloat(UnitPart.NA, UnitPartProperty.EffectRadius);

        base.Awake();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        InputManager.OnDown += InputDownEvent;
        m_lineRenderer = GetComponentInChildren<LineRenderer>();

        m_flyingAudioSource = NTAudioHelper.AddAudioSource(gameObject, FlyingAudio, false, false);
        m_firingStartAudioSource = NTAudioHelper.AddAudioSource(gameObject, FiringStartAudio, false, false);
        // Only the loop clip is created looping; the other three play once per Play call.
        m_firingLoopAudioSource = NTAudioHelper.AddAudioSource(gameObject, FiringLoopAudio, true, false);
        m_firingEndAudioSource = NTAudioHelper.AddAudioSource(gameObject, FiringEndAudio, false, false);

        // Children stay hidden until Setup shows them for a run.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    public override void Reset()
    {
        base.Reset();
        m_fired = false;
        m_distance = 0;
        m_fireDistance = 0;
        // Clearing the line and the point count lets the next run start again from the first
        // point.
        m_lineRenderer.SetVertexCount(0);
        m_vertexCount = 0;
        m_firingAudioSourcePlayed = false;
        m_firingIndex = 0;

        if (m_cursorEffect)
        {
            Destroy(m_cursorEffect.gameObject);
        }

        if (m_startCursorEffect)
        {
            Destroy(m_startCursorEffect.gameObject);
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }

        // Notify any listeners that the ability has ended
        if (OnFinished != null)
        {
            OnFinished();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // InputManager.OnDown is reached through the type, so it is a static event, and its
        // delegate would keep calling into this component if it were not removed here.
        InputManager.OnDown -= InputDownEvent;
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
        if (m_paused == true)
        {
            return;
        }

        // While the pointer stays down, each frame re-samples the ground and calls AddPoint, which
        // drags the end point once two points exist.
        if (m_started && m_mouseDown)
        {
            m_groundPosition = GameplayManager.GroundAtScreenCoord(InputManager.Position, WeaponCamera);

            AddPoint();
        }

        if (m_fired)
        {
            // The aircraft moves along the level forward direction set by Setup's LookAt, and each
            // step length accumulates in m_distance.
            Vector3 velocity = transform.forward * (Speed * m_factor * Time.deltaTime);
            transform.position += velocity;
            m_distance += velocity.magnitude;
            // Covering TravelDistance ends the run through Reset, which also raises OnFinished.
            if (m_distance > TravelDistance)
            {
                Reset();
            }
            else if (m_distance > StartRadius + m_firingDistance)
            {
                // In case the ground ends before the end of the jet
                m_firingLoopAudioSource.Stop();
                // Once past the firing window, the loop clip is stopped every frame and the end
                // clip is started only once.
                if (!m_firingAudioSourcePlayed &&
                    !m_firingEndAudioSource.isPlaying)
                {
                    m_firingAudioSourcePlayed = true;
                    m_firingEndAudioSource.Play();
                }
            }

            // Firing window runs from StartRadius to StartRadius + m_firingDistance. With
            // StartRadius 15 and a 10-unit line, explosions happen while the distance is between
            // 15 and 25, at most one per frame, with thresholds 15, 16.5 … 24, which gives seven
            // at low speed.
            if (m_distance > m_fireDistance && m_distance < StartRadius + m_firingDistance)
            {
                if (m_lineRenderer)
                {
                    m_lineRenderer.SetVertexCount(0);
                }
                // Fire missile
                if (m_firingIndex == 0)
                {
                    // The first explosion of a run starts the start clip; later frames wait in the
                    // branch below for it to end before starting the loop.
                    m_firingIndex++;
                    m_firingStartAudioSource.Play();
                }
                else if (m_firingIndex == 1 && !m_firingStartAudioSource.isPlaying)
                {
                    m_firingIndex++;
                    if (!m_firingLoopAudioSource.isPlaying)
                    {
                        m_firingLoopAudioSource.Play();
                    }
                }

                // Blast point is one unit ahead of the aircraft, dropped to ground height.
                Vector3 position = transform.position + (transform.forward);
                position.y = HeightAtPoint(position);
                Instantiate(ExplosionEffect, position, Quaternion.identity);

                // Now compute the blast damage
                GameplayManager.Explosion(position, Radius, Damage, Unit.Warthog, WeaponType.Projectile, gameObject.layer);
                m_fireDistance += k_passedDistance;
            }

            // Cursor markers are removed once the aircraft is flying.
            if (m_cursorEffect)
            {
                Destroy(m_cursorEffect.gameObject);
            }
            if (m_startCursorEffect)
            {
                Destroy(m_startCursorEffect.gameObject);
            }
        }

        // With a gamepad, a cursor marker follows m_cursorPosition, lifted 0.01 above it, until
        // the run is fired.
        if (m_started == true && GamePad.IsJoystickPresent && !m_fired && CursorEffect)
        {
            if (!m_cursorEffect)
            {
                m_cursorEffect = (ParticleSystem)Instantiate(CursorEffect,
                     new Vector3(m_cursorPosition.Value.x, m_cursorPosition.Value.y + 0.01f, m_cursorPosition.Value.z), Quaternion.identity);
            }
            m_cursorEffect.transform.position = new Vector3(m_cursorPosition.Value.x, m_cursorPosition.Value.y + 0.01f, m_cursorPosition.Value.z);
        }

        if (m_startCursorEffect)
        {
            // Start marker is turned towards the current cursor. Its yaw is taken from the
            // direction between cursor and marker and offset by 90 degrees, with the sign set by
            // which side of the cursor's x the marker lies on, then converted to radians for
            // startRotation.
            Vector3 right = m_startCursorEffect.transform.position - m_cursorPosition.Value;
            m_startCursorEffect.startRotation = Mathf.Deg2Rad * (Quaternion.FromToRotation(Vector3.up, right).eulerAngles.y + (m_startCursorEffect.transform.position.x > m_cursorPosition.Value.x ? -90 : 90));
        }
    }

    public override Unit GetUnitType()
    {
        return Unit.Warthog;
    }

    public override bool IsRunning()
    {
        // Only the flight phase counts as running; placing points does not.
        return m_fired;
    }

    public override void Launch()
    {
        base.Launch();
    }

    private void AddPoint()
    {
        // First point becomes the start, raised one unit above the ground; gamepads also get a
        // start marker at the cursor.
        if (m_vertexCount == 0)
        {
            if (GamePad.IsJoystickPresent && StartCursorEffect)
            {
                m_startCursorEffect = (ParticleSystem)Instantiate(StartCursorEffect,
                     new Vector3(m_cursorPosition.Value.x, m_cursorPosition.Value.y + 0.01f, m_cursorPosition.Value.z), Quaternion.identity);
            }
            m_vertexCount++;
            m_lineRenderer.SetVertexCount(1);
            m_startPosition = new Vector3(m_groundPosition.Value.x, m_groundPosition.Value.y + 1, m_groundPosition.Value.z);
            m_lineRenderer.SetPosition(0, m_startPosition);
        }
        else if (m_vertexCount == 1)
        {
            // Second point sets the end and shows the line object.
            m_vertexCount++;
            m_lineRenderer.SetVertexCount(2);
            m_endPosition = new Vector3(m_groundPosition.Value.x, m_groundPosition.Value.y + 1, m_groundPosition.Value.z);
            m_lineRenderer.SetPosition(1, m_endPosition);
            m_lineRenderer.gameObject.SetActive(true);
        }
        else if (m_vertexCount == 2)
        {
            // Any later point only moves the end, which is how dragging updates the line.
            m_endPosition = new Vector3(m_groundPosition.Value.x, m_groundPosition.Value.y + 1, m_groundPosition.Value.z);
            m_lineRenderer.SetPosition(1, m_endPosition);
            m_lineRenderer.gameObject.SetActive(true);
        }
    }

    private void Setup()
    {
        // Needs both points and no run in progress, so calls made during a flight do nothing.
        if (m_vertexCount > 1 && !m_fired)
        {
            Vector3 startPoint = m_startPosition;
            Vector3 line = m_endPosition - m_startPosition;
            // Aircraft begins StartRadius behind the start point along the line, so it reaches the
            // start just as m_fireDistance opens firing.
            transform.position = startPoint - line.normalized * StartRadius;
            // Looking at the start point at the aircraft's own height keeps forward horizontal.
            transform.LookAt(new Vector3(startPoint.x, transform.position.y, startPoint.z));
            float destDistance = Vector3.Distance(m_endPosition, m_startPosition);

            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }

            m_fireDistance = StartRadius;
            m_fired = true;

            if (m_flyingAudioSource)
            {
                m_flyingAudioSource.Play();
            }

            // Short lines still fire over MinFiringDistance: a 2-unit line with MinFiringDistance
            // 4 fires over 4 units.
            m_firingDistance = destDistance < MinFiringDistance ? MinFiringDistance : destDistance;
        }
    }

    private void InputDownEvent()
    {
        // Press adds a point at the ground under the pointer; without WeaponCamera the previous
        // m_groundPosition is used.
        if (m_inputAllowed == true && m_started && m_paused == false)
        {
            m_mousePosition = InputManager.Position;
            if (WeaponCamera)
            {
                m_groundPosition = GameplayManager.GroundAtScreenCoord(InputManager.Position, WeaponCamera);
            }

            AddPoint();
        }

        // The press that places the second point also launches the run through Setup.
        if (m_inputAllowed == true && m_started && m_vertexCount == 2 && m_paused == false)
        {
            Setup();
        }
    }

    protected override void Alt0Event()
    {
        if (m_inputAllowed == true && m_started && m_paused == false)
        {
            // Gamepad paths place points at the cursor rather than the pointer.
            m_groundPosition = m_cursorPosition;

            AddPoint();

            if (m_vertexCount == 2)
            {
                Setup();
            }
        }
    }

    protected override void RightTriggerEvent()
    {
        if (m_inputAllowed == true && m_started && m_paused == false)
        {
            m_groundPosition = m_cursorPosition;

            AddPoint();

            if (m_vertexCount == 2)
            {
                Setup();
            }
        }
    }

    protected override void InputClickEvent(Vector3 position)
    {

    }

    protected override void InputDoubleClickEvent(Vector3 position)
    {

    }

    protected override void InputHeldEvent()
    {
        // A point is added only while m_mouseDown is still false, before the base handling runs.
        if (m_inputAllowed == true && m_started && m_mouseDown == false && m_paused == false)
        {
            m_mousePosition = InputManager.Position;
            if (WeaponCamera)
            {
                m_groundPosition = GameplayManager.GroundAtScreenCoord(InputManager.Position, WeaponCamera);
            }

            AddPoint();
        }

        base.InputHeldEvent();
    }

    protected override void InputHeldReleasedEvent()
    {
        base.InputHeldReleasedEvent();

        // Release only refreshes the ground position without adding a point; Setup launches if two
        // points are placed.
        if (m_inputAllowed == true && m_started && m_paused == false)
        {
            m_mousePosition = InputManager.Position;
            if (WeaponCamera)
            {
                m_groundPosition = GameplayManager.GroundAtScreenCoord(InputManager.Position, WeaponCamera);
            }
        }

        if (m_inputAllowed == true && m_started && m_vertexCount == 2 && m_paused == false)
        {
            Setup();
        }
    }

    public override void Pause()
    {
        base.Pause();
        // Pausing discards placed points, so a half-drawn line must be redrawn after Resume.
        m_lineRenderer.SetVertexCount(0);
        m_vertexCount = 0;

        // isPlaying is read before pausing, because a paused source reports false.
        m_flyingAudioPaused = m_flyingAudioSource.isPlaying;
        if (m_flyingAudioSource.isPlaying)
            m_flyingAudioSource.Pause();

        m_firingStartAudioPaused = m_firingStartAudioSource.isPlaying;
        if (m_firingStartAudioSource.isPlaying)
            m_firingStartAudioSource.Pause();

        m_firingLoopAudioPaused = m_firingLoopAudioSource.isPlaying;
        if (m_firingLoopAudioSource.isPlaying)
            m_firingLoopAudioSource.Pause();

        m_firingEndAudioPaused = m_firingEndAudioSource.isPlaying;
        if (m_firingEndAudioSource.isPlaying)
            m_firingEndAudioSource.Pause();
    }

    public override void Resume()
    {
        base.Resume();
        m_lineRenderer.SetVertexCount(0);
        m_vertexCount = 0;

        // A paused source reports isPlaying false, so the flags Pause set say what to carry on.
        if (m_flyingAudioPaused)
            m_flyingAudioSource.Play();

        if (m_firingStartAudioPaused)
            m_firingStartAudioSource.Play();

        if (m_firingLoopAudioPaused)
            m_firingLoopAudioSource.Play();

        if (m_firingEndAudioPaused)
            m_firingEndAudioSource.Play();
        // Flags are cleared so that a later Resume without a Pause replays nothing.
        m_flyingAudioPaused = m_firingStartAudioPaused = false;
        m_firingLoopAudioPaused = m_firingEndAudioPaused = false;
    }
}
