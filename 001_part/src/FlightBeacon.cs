using UnityEngine;

/// <summary>
/// Class that governs states and effects of a flight beacon
/// </summary>
[NTExposedClass("FlightBeacon"), RequireComponent(typeof(Collider))]
[NTExposedClassRequirements("Collider")]
[AddComponentMenu("ElnoTec/Scripts/FlightBeacon")]
public class FlightBeacon : MonoBehaviour
{
	public enum BeaconStatus
	{
		Available,
		Collected
	}

	/// <summary>
	/// Cached once in a static, shared by every beacon.
	/// </summary>
	private static int? ms_helicopterLayer;	// Helicopter layer used for faster performance

	private AudioSource m_hitAudio;	// Audio source used to audio feedback when flying through a beacon

	public BeaconStatus Status;	// Current status of the beacon

	[NTExposedProperty("Flashing component will turn off when collected")]
	public ParticleSystem FlashingComponent;
	[NTExposedProperty("The sound played when hit by helicopter")]
	public AudioClip HitAudio;
	[NTExposedProperty("Setting this to true will cull children when collected")]
	public bool DeactivateChildren = true;

	public static System.Action<FlightBeacon> OnCollected = null;

	void Awake()
	{
		// Added in Awake so Reset and Collected may use it before Start.
		m_hitAudio = NTAudioHelper.AddAudioSource(gameObject, HitAudio, false, false);
	}

	// Use this for initialization
	void Start()
	{
		if (ms_helicopterLayer == null)
		{
			ms_helicopterLayer = LayerMask.NameToLayer("Helicopter");
		}
	}

	public void Reset()
	{
		Status = BeaconStatus.Available;
		if (FlashingComponent)
		{
			FlashingComponent.Play();
		}
		if (m_hitAudio)
		{
			m_hitAudio.Stop();
		}

		if (DeactivateChildren)
		{
			for(int i = 0; i<transform.childCount; i++)
				transform.GetChild(i).gameObject.SetActive(true);
		}
	}

	// Update is called once per frame
	void Update()
	{
	}

	private void Collected()
	{
		// Only the first pass collects: OnTriggerEnter skips collected beacons.
		if (m_hitAudio && Status == BeaconStatus.Available)
		{
			m_hitAudio.Play();
		}
		Status = BeaconStatus.Collected;
		if (FlashingComponent)
		{
			FlashingComponent.Stop();
		}

		if (OnCollected != null)
			OnCollected(this);

		if (DeactivateChildren)
		{
			for(int i = 0; i<transform.childCount; i++)
				transform.GetChild(i).gameObject.SetActive(false);
		}
	}

	void OnTriggerEnter(Collider otherCollider)
	{
		// Comparing an int to the cached nullable is false until some beacon's Start has run.
		if (otherCollider.gameObject.layer == ms_helicopterLayer && Status == BeaconStatus.Available)
		{
			Collected();
		}
	}
}
