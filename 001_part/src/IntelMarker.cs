/*
 * Holds an intel pickup back until every enemy in Destructibles has reported destroyed, then makes
 * it available and shows its landing zone. A helicopter entering the marker's trigger, or the
 * landing zone passing on its own enter event, raises OnPickup and marks it picked up; leaving
 * afterwards hides the landing zone. Reset returns it to Blocked.
 */
using UnityEngine;

/// <summary>
/// Class that governs the collection of the intel marker
/// </summary>
[NTExposedClass("Intel Marker", "Add a particle effect to a child to show availablility")]
[AddComponentMenu("ElnoTec/Components/Intel Marker")]
[RequireComponent(typeof(Collider))]
public class IntelMarker : MonoBehaviour
{
	public enum PickupStatus
	{
		Blocked,
		Available,
		PickedUp
	}

	private ParticleSystem m_particleSystem;	// Particle effect used to show availability

	public PickupStatus Status;

	[NTExposedArrayProperty("Enemies covering the intel that must be destroyed first")]
	public Destructible[] Destructibles;
	[NTExposedArrayProperty("Landing zone used to pickup intel")]
	public LandingZone LandingZone;
	[NTExposedProperty("Hide the mesh when the collection has been performed")]
	public bool HideOnCollection;

	/// <summary>
	/// Stays -1 until Start copies the enemy count. With an empty Destructibles array the count is
	/// 0 and DestroyedEvent never runs, so Status only changes from Blocked if it is set elsewhere.
	/// </summary>
	private int m_enemiesLeft = -1;

	public static System.Action OnPickup;

	void Awake()
	{
		foreach (Destructible enemy in Destructibles)
		{
			enemy.OnDestroyed += DestroyedEvent;
		}
		m_particleSystem = GetComponentInChildren<ParticleSystem>();
		if (m_particleSystem)
		{
			m_particleSystem.Play();
		}

		if (LandingZone)
		{
			// The landing zone's enter and exit events reach this marker's own trigger handlers,
			// so landing in the zone counts as touching the marker.
			LandingZone.OnEntered += OnTriggerEnter;
			LandingZone.OnExited += OnTriggerExit;
		}
	}

	// Use this for initialization
	void Start()
	{
		m_enemiesLeft = Destructibles.Length;
		if (LandingZone)
			LandingZone.gameObject.SetActive(false);
	}

	public void Reset()
	{
		Status = PickupStatus.Blocked;
		m_enemiesLeft = Destructibles.Length;
		if (LandingZone)
			LandingZone.gameObject.SetActive(false);
		if (m_particleSystem)
		{
			m_particleSystem.Play();
		}
		if (renderer)
		{
			renderer.enabled = true;
		}
	}

	void OnTriggerEnter(Collider otherCollider)
	{
		if (Status == PickupStatus.Available && otherCollider.GetComponent<Helicopter>())
		{
			if (OnPickup != null)
				OnPickup();

			Status = PickupStatus.PickedUp;
			if (m_particleSystem)
			{
				m_particleSystem.Stop();
			}
			if(HideOnCollection && renderer)
				renderer.enabled = false;
		}
	}

	void OnTriggerExit(Collider otherCollider)
	{
		if(Status == PickupStatus.PickedUp && LandingZone && otherCollider.GetComponent<Helicopter>())
		{
			LandingZone.gameObject.SetActive(false);
		}
	}

	private void DestroyedEvent()
	{
		m_enemiesLeft--;
		// With 3 enemies, the third destruction takes the count from 3 to 0 and unlocks the
		// marker. Any later call only drives the count negative.
		if (m_enemiesLeft == 0)
		{
			Status = PickupStatus.Available;
			if (LandingZone)
				LandingZone.gameObject.SetActive(true);
			if (m_particleSystem)
			{
				m_particleSystem.Play();
			}
		}
	}
}
