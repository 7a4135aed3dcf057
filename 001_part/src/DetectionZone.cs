using UnityEngine;

/// <summary>
/// Zone applied to the helicopter that will detect enemy units
/// </summary>
[NTExposedClass("DetectionZone", "When placed under the helicopter it will detect enemies")]
[AddComponentMenu("ElnoTec/Scripts/DetectionZone")]
[RequireComponent(typeof(SphereCollider)), NTExposedClassRequirements("SphereCollider")]
public class DetectionZone : MonoBehaviour
{
	private AudioSource m_detectionAudio;	// Audio source component for use with detection audio source clip
	private SphereCollider m_collider;	// Collider used for detection

	[NTExposedProperty("Detection sound ONLY USE ON HELICOPTER!")]
	public AudioClip DetectionSound;

	private IDamagable m_parent;	// Parent object
	private bool m_isHelicopter;	// Is our parent the helicopter?

	public System.Action<IDamagable> OnDetected;	// Event handler called whenever something enters the detection zone

	void Awake()
	{
		// RequireComponent ensures a collider exists; the cast yields the sphere radius used by
		// TriggerRelease.
		m_collider = collider as SphereCollider;
	}

	// Use this for initialization
	void Start()
	{
		if (DetectionSound)
		{
			// Add an audio source
			m_detectionAudio = NTAudioHelper.AddAudioSource(gameObject, DetectionSound, false, false);
		}
		// Get all the required information
		Destructible destructible = transform.parent.GetComponent<Destructible>();
		if (destructible)
		{
			m_parent = destructible;
		}
		// Checked after Destructible so a helicopter parent overrides it; with neither, m_parent
		// stays null and trigger handlers throw.
		Helicopter helicopter = transform.parent.GetComponent<Helicopter>();
		if (helicopter)
		{
			m_isHelicopter = true;
			m_parent = helicopter;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Force a release of all the triggers
	/// </summary>
	public void TriggerRelease()
	{
		// Runs the exit handler on everything currently inside, so detected units are told they
		// are no longer seen.
		Collider[] colliding = Physics.OverlapSphere(transform.position, m_collider.radius);
		foreach(Collider collider in colliding)
		{
			OnTriggerExit(collider);
		}
	}

	void OnTriggerEnter(Collider otherCollider)
	{
		Navigable navigable = otherCollider.GetComponent<Navigable>();
		if (navigable && navigable.Damagable)
		{
			if(m_detectionAudio && !m_detectionAudio.isPlaying)
			{
				m_detectionAudio.Play();
			}
			// The second argument is true when the parent's layer cannot target this unit.
			navigable.Detected(m_isHelicopter, GameplayManager.IsValidTarget(m_parent.Layer, navigable.Layer) == false, true);

			if (OnDetected != null)
				OnDetected(navigable);
		}

		// Hack to ensure that def con levels go up
		if (!DetectionSound)
		{
			Helicopter heli = otherCollider.GetComponent<Helicopter>();
			if (heli && heli.Damagable && OnDetected != null)
				OnDetected(heli);
		}
	}

	void OnTriggerExit(Collider otherCollider)
	{
		Navigable navigable = otherCollider.GetComponent<Navigable>();
		if (navigable && navigable.Damagable)
		{
			// The same detector as on enter, now losing the unit.
			navigable.Detected(m_isHelicopter, GameplayManager.IsValidTarget(m_parent.Layer, navigable.Layer) == false, false);
		}
	}
}
