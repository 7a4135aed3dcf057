using UnityEngine;

/// <summary>
/// Class that governs the position of the aim sprite
/// </summary>
[NTExposedClass("Aim Point")]
[AddComponentMenu("ElnoTec/Components/Aim Point")]
public class AimPoint : MonoBehaviour, IPausable
{
	/// <summary>
	/// Every placement is flattened to this fixed height, so the aim point sits on a flat plane
	/// just above zero.
	/// </summary>
	private const float k_heightOffset = 0.01f;
	/// <summary>
	/// The nearest-target searches are O(n) scans, so they run once per second rather than every
	/// frame.
	/// </summary>
	private const float k_updateCompassTime = 1.0f;
	/// <summary>
	/// A full stick deflection of 1 moves the aim point 3 units from the focal point, e.g. (0.5,
	/// -1) gives +1.5 on x and -3 on z.
	/// </summary>
	private const float k_analogScaler = 3.0f;
		
	protected bool m_paused = false;	// Has the game been paused?
	protected Vector3? m_position = null;

	protected Helicopter m_helicopter = null;	// The helicopter

	private IntelMarker[] m_markers;	// The intel markers within the scene
	private RadioTransmission[] m_transmitters;	// The radio transmissions within the scene
	private LandingZone m_base = null;
	private Mission m_currentMission = null;

	[NTExposedProperty("The speed at which the compass rotates")]
	public float CompassRotationSpeed = 180.0f;	// Speed at which the compass rotates
	[NTExposedProperty("Distance at which to hide compasses when they are over the target")]
	public float HideCompassDistance = 1.0f;	// Compasses are hidden when the aim point is this close to their target
	[NTExposedProperty("Applies a smoothing to the aim point movement")]
	public bool ApplySmoothing = true;

	private Vector3? m_currentMarkerPosition = null;	// Position of the closest marker
	private Vector3? m_currentTransmitterPosition = null;	// Position of the closest transmitter
	private Vector3? m_currentMissionPosition = null;	// Position of the current mission target
	protected GameObject m_circle;	// Circle that represents the aim
	protected GameObject m_compass;	// Compass that show the way to the landing zone
	protected GameObject m_intelCompass;	// Compass that shows the way to the nearest intel marker
	protected GameObject m_radioCompass;	// Compass that shows the way to the nearest transmitter
	protected GameObject m_cameraFocalPoint;

	private MeshRenderer[] m_renderers;
	/// <summary>
	/// Starting at MinValue makes the first Update refresh all compasses immediately.
	/// </summary>
	private float m_timer = float.MinValue;

	/// <summary>
	/// Scene objects are gathered once here, so intel markers or transmitters spawned later are
	/// never tracked.
	/// </summary>
	protected virtual void Awake()
	{
		// Store off the intel, base and transmitters
		this.m_markers  = FindObjectsOfType(typeof(IntelMarker)) as IntelMarker[];
		m_transmitters  = FindObjectsOfType(typeof(RadioTransmission)) as RadioTransmission[];
		m_renderers = GetComponentsInChildren<MeshRenderer>();

		Transform circle = Find.ChildrenWithName(transform, "AimingCircle", false);
		if (circle)
		{
			m_circle = circle.gameObject;
		}
		Transform compass = Find.ChildrenWithName(transform, "Compass", false);
		if (compass)
		{
			m_compass = compass.gameObject;
		}
		Transform intelCompass = Find.ChildrenWithName(transform, "IntelCompass", false);
		if (intelCompass)
		{
			m_intelCompass = intelCompass.gameObject;
		}
		Transform radioCompass = Find.ChildrenWithName(transform, "RadioCompass", false);
		if (radioCompass)
		{
			m_radioCompass = radioCompass.gameObject;
		}

		// Add event handlers
		Mission.OnMissionFailed += MissionFailedEvent;
		Mission.OnMissionSucceeded += MissionSucceededEvent;
		Mission.OnMissionStarted += MissionStartedEvent;
		GameplayManager.OnReturnBase += ReturnToBaseEvent;
		Helicopter.OnStatusChanged += HelicopterChangedStatusEvent;
	}
	
	/// <summary>
	/// The helicopter is looked up in Start, so FixedUpdate and AnalogMove assume one exists in the
	/// scene by then.
	/// </summary>
	protected virtual void Start()
	{
		// Store off the helicopter
		m_helicopter = FindObjectOfType(typeof(Helicopter)) as Helicopter;
		m_cameraFocalPoint = GameObject.Find("CameraFocalPoint");

		UpdateClosetIntelMarker();
		UpdateClosetRadioTransmission();
	}

	public virtual void Reset()
	{
		Show();
		m_currentMission = null;
		m_base = null;
	}

	protected virtual void OnDestroy()
	{
		// Remove the event handlers
		Mission.OnMissionFailed -= MissionFailedEvent;
		Mission.OnMissionSucceeded -= MissionSucceededEvent;
		Mission.OnMissionStarted -= MissionStartedEvent;
		GameplayManager.OnReturnBase -= ReturnToBaseEvent;
		Helicopter.OnStatusChanged -= HelicopterChangedStatusEvent;
	}

	// Physics Update
	protected virtual void FixedUpdate()
	{
		// While paused the aim point neither follows a placement nor tracks the helicopter.
		if (m_paused) return;

		// If the aim point has been directly placed then move to its location
		if (m_position != null)
		{
			// Lerp with deltaTime * 20 closes roughly a third of the gap per 60 Hz step, so the
			// marker eases rather than jumps.
			transform.position = ApplySmoothing ? Vector3.Lerp(transform.position, m_position.Value, Time.deltaTime * 20.0f) : m_position.Value;
		}
		else	// Otherwise snap to the helicopters position
		{
			Vector3 pos = m_helicopter.transform.position;
			pos.y = HeightAtPoint(pos);
			transform.position = pos;
		}
	}

	// Update is called once per frame
	protected virtual void Update()
	{
		if (m_paused) return;

		// Compass targets refresh on this one-second cadence, while their rotation still eases
		// every frame below.
		if (Time.time > m_timer)
		{
			UpdateClosetIntelMarker();
			UpdateClosetRadioTransmission();
			UpdateClosetMission();

			m_timer = Time.time + k_updateCompassTime;
		}

		if (m_currentMarkerPosition != null)
		{
			Quaternion lookRot = m_intelCompass.transform.rotation;
			// The compass aims from the aim point, not the helicopter, so it shows the way from
			// where the player is aiming.
			Quaternion dir = Quaternion.LookRotation(m_currentMarkerPosition.Value - transform.position);
			lookRot = Quaternion.RotateTowards(lookRot, dir, CompassRotationSpeed * Time.deltaTime);
			// Forcing x to 90 keeps the compass lying flat and lets only its heading follow the
			// target.
			lookRot.eulerAngles = new Vector3(90, lookRot.eulerAngles.y, lookRot.eulerAngles.z);
			m_intelCompass.transform.rotation = lookRot;
		}
		if (m_currentTransmitterPosition != null)
		{
			Quaternion lookRot = m_radioCompass.transform.rotation;
			Quaternion dir = Quaternion.LookRotation(m_currentTransmitterPosition.Value - transform.position);
			lookRot = Quaternion.RotateTowards(lookRot, dir, CompassRotationSpeed * Time.deltaTime);
			lookRot.eulerAngles = new Vector3(90, lookRot.eulerAngles.y, lookRot.eulerAngles.z);
			m_radioCompass.transform.rotation = lookRot;
		}
		// A pending return to base takes priority over the mission target for the main compass.
		if (m_base != null)
		{
			if (m_compass.activeSelf == false)
			{
				// UpdateClosetMission may have hidden the compass when no mission target is left,
				// so it is re-shown while a base is set.
				m_compass.SetActive(true);
			}
			Quaternion lookRot = m_compass.transform.rotation;
			Quaternion dir = Quaternion.LookRotation(m_base.transform.position - transform.position);
			lookRot = Quaternion.RotateTowards(lookRot, dir, CompassRotationSpeed * Time.deltaTime);
			lookRot.eulerAngles = new Vector3(90, lookRot.eulerAngles.y, lookRot.eulerAngles.z);
			m_compass.transform.rotation = lookRot;
		}
		else if (m_currentMissionPosition != null)
		{
			Quaternion lookRot = m_compass.transform.rotation;
			Quaternion dir = Quaternion.LookRotation(m_currentMissionPosition.Value - transform.position);
			lookRot = Quaternion.RotateTowards(lookRot, dir, CompassRotationSpeed * Time.deltaTime);
			lookRot.eulerAngles = new Vector3(90, lookRot.eulerAngles.y, lookRot.eulerAngles.z);
			m_compass.transform.rotation = lookRot;
		}
	}

	/// <summary>
	/// Update the closet radio transmission
	/// </summary>
	private void UpdateClosetRadioTransmission()
	{
		// Clearing first means the distance below always starts at MaxValue, so every transmitter
		// that is not destroyed is a candidate.
		m_currentTransmitterPosition = null;
		Vector3 position = transform.position;
		float distance = m_currentTransmitterPosition != null ? Vector3.Distance (position, m_currentTransmitterPosition.Value)
															: float.MaxValue;
		foreach (RadioTransmission transmitter in m_transmitters)
		{
			if (transmitter.Status == RadioTransmission.RadioStatus.Destroyed) continue;

			float tempDistance = Vector3.Distance (position, transmitter.transform.position);
			if (tempDistance < distance)
			{
				m_currentTransmitterPosition = transmitter.transform.position;
				distance = tempDistance;
			}
		}

		if (m_radioCompass)
		{
			// The compass is hidden when nothing is left or the aim point is already within
			// HideCompassDistance of the nearest one.
			m_radioCompass.SetActive(m_currentTransmitterPosition != null && distance > HideCompassDistance);
		}
	}

	/// <summary>
	/// Update the closet intel marker
	/// </summary>
	private void UpdateClosetIntelMarker()
	{
		m_currentMarkerPosition = null;
		Vector3 position = transform.position;
		float distance = m_currentMarkerPosition != null ? Vector3.Distance(position, m_currentMarkerPosition.Value)
														: float.MaxValue;
		foreach (IntelMarker marker in m_markers)
		{
			// Blocked markers still count, so the compass can lead to intel whose guards are not
			// yet destroyed.
			if (marker.Status == IntelMarker.PickupStatus.PickedUp) continue;

			float tempDistance = Vector3.Distance(position, marker.transform.position);
			if (tempDistance < distance)
			{
				m_currentMarkerPosition = marker.transform.position;
				distance = tempDistance;
			}
		}

		if (m_intelCompass)
		{
			m_intelCompass.SetActive(m_currentMarkerPosition != null && distance > HideCompassDistance);
		}
	}

	/// <summary>
	/// Update the closet objective position for the current mission
	/// </summary>
	private void UpdateClosetMission()
	{
		m_currentMissionPosition = null;
		float distance = float.MaxValue;
		if (m_currentMission)
		{
			Vector3 position = transform.position;
			distance = m_currentMissionPosition != null ? Vector3.Distance(position, m_currentMissionPosition.Value)
                                                        : float.MaxValue;
            if (m_currentMission.IsBeaconMission)
            {
                foreach (FlightBeacon beacon in m_currentMission.Beacons)
                {
					// Inactive beacons are skipped as well as collected ones, so only beacons in
					// play are guided to.
					if (beacon.gameObject.activeSelf == false || beacon.Status == FlightBeacon.BeaconStatus.Collected) continue;

                    float tempDistance = Vector3.Distance(position, beacon.transform.position);
                    if (tempDistance < distance)
                    {
                        m_currentMissionPosition = beacon.transform.position;
                        distance = tempDistance;
                    }
                }
            }
            else
			{
				foreach (Destructible target in m_currentMission.Targets)
				{
					// Targets are measured at TargetPosition rather than the transform, matching
					// where they are aimed at.
					if (target.Status == Destructible.State.Destroyed) continue;

					float tempDistance = Vector3.Distance(position, target.TargetPosition);
					if (tempDistance < distance)
					{
						m_currentMissionPosition = target.TargetPosition;
						distance = tempDistance;
					}
				}
			}
		}

		if (m_compass)
		{
			// With no current mission the compass is hidden, unless Update re-shows it for a
			// return to base.
			m_compass.SetActive(m_currentMissionPosition != null && distance > HideCompassDistance);
		}
	}


	/// <summary>
	/// Move aim point using an analog stick
	/// </summary>
	/// <param name="movement"></param>
	public void AnalogMove(Vector2 movement)
	{
		// Stick input is relative to the camera focal point when present, falling back to the
		// helicopter.
		Vector3 position = m_cameraFocalPoint ? m_cameraFocalPoint.transform.position : m_helicopter.transform.position;
		position.x += movement.x * k_analogScaler;
		position.z += movement.y * k_analogScaler;
		position.y = HeightAtPoint(position);
		// This sets the position directly and leaves m_position alone, so an earlier Place still
		// pulls it back in FixedUpdate.
		transform.position = position;
	}

	/// <summary>
	/// Hide the aim point
	/// </summary>
	private void Hide()
	{
		// Disable the renderers
		foreach (MeshRenderer renderer in m_renderers)
		{
			renderer.enabled = false;
		}
	}

	/// <summary>
	/// Show the aim point
	/// </summary>
	private void Show()
	{
		// Enable the renderers
		foreach (MeshRenderer renderer in m_renderers)
		{
			renderer.enabled = true;
		}
	}

	private void ReturnToBaseEvent(LandingZone zone)
	{
		m_base = zone;
	}

	/// <summary>
	/// Move it to the given position
	/// </summary>
	/// <param name="position"></param>
	public virtual void Place(Vector3 position)
	{
		// The height is replaced before storing, so callers may pass any y.
		position.y = HeightAtPoint(position);
		m_position = position;
	}

	/// <summary>
	/// Release the aim point
	/// </summary>
	public virtual void Release()
	{
		Stop();
	}

	/// <summary>
	/// Stop forcing this aim point to move
	/// </summary>
	protected virtual void Stop()
	{
		m_position = null;
	}

	/// <summary>
	/// Return the height at the given point
	/// </summary>
	protected float HeightAtPoint(Vector3 position)
	{
		// The position argument is not used, so every point gets the same height.
		return k_heightOffset;
	}

	/// <summary>
	/// Event called when the helicopter changes its status
	/// </summary>
	/// <param name="helicopterStatus"></param>
	private void HelicopterChangedStatusEvent(FlyingState helicopterStatus)
	{
		// Only crashing states hide the aim point; Reset is what shows it again.
		if (helicopterStatus == FlyingState.Crashing || helicopterStatus == FlyingState.Crashed)
		{
			Hide();
		}
	}

	/// <summary>
	/// Event called whenever a mission succeeds
	/// </summary>
	/// <param name="mission"></param>
	private void MissionSucceededEvent(Mission mission)
	{
		if (mission == m_currentMission)
		{
			m_currentMission = null;
		}
	}

	/// <summary>
	/// Event called whenever a mission fails
	/// </summary>
	/// <param name="mission"></param>
	private void MissionFailedEvent(Mission mission)
	{
		if (mission == m_currentMission)
		{
			m_currentMission = null;
		}
	}

	/// <summary>
	/// Event called whenever a mission starts
	/// </summary>
	private void MissionStartedEvent(Mission mission)
	{
		m_currentMission = mission;
	}

	#region IPausable
	public void Pause()
	{
		m_paused = true;
		// Pausing also drops any placed position, so after Resume the aim point follows the
		// helicopter until placed again.
		Stop();
	}

	public void Resume()
	{
		m_paused = false;
	}

	public void Slow(float factor) 
	{
	}
	#endregion
}
