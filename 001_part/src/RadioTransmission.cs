using UnityEngine;
using System;

/// <summary>
/// This class represents a radio transmission which the heli must destroy
/// </summary>
	[AddComponentMenu("ElnoTec/Components/Radio Transmission")]
	[NTExposedClass("Radio Transmission", "Add a particle effect to a child to show active")]
	public class RadioTransmission : MonoBehaviour {
		public enum RadioStatus {
			Active = 0,		// is this radio currently active
			Destroyed       // has this radio been destroyed
		};
		
		/// <summary>
		/// Reference to particle system
		/// </summary>
		ParticleSystem m_particleSystem;
		
		/// <summary>
		/// The current status of this radio transmission
		/// </summary>
		public RadioStatus Status;
		
		/// <summary>
		/// The notification that this radio transmission was destroyed
		/// </summary>
		public static Action OnDestroyed;
		
		/// <summary>
		/// Requires a Destructible on this object, or GetComponent returns null and the
		/// subscription throws.
		/// </summary>
		private void Awake() {
			// add events to the destructible
			Destructible destructible = GetComponent<Destructible>();
			destructible.OnDestroyed += DestroyedEvent;
			
			// find particle system
			m_particleSystem = GetComponentInChildren<ParticleSystem>();
		}
		
		private void Start() {
		}
		
		/// <summary>
		/// Call this to reset this object
		/// </summary>
		public void Reset() {
			Status = RadioStatus.Active;
			if (m_particleSystem)
				m_particleSystem.Play();
		}
		
		private void Update() {
		}
		
		#region Notification functions
		/// <summary>
		/// Destroyed event for processing
		/// </summary>
		private void DestroyedEvent() {
			// The static OnDestroyed has no argument, so listeners cannot tell which radio was
			// destroyed.
			Status = RadioStatus.Destroyed;
			if (m_particleSystem)
				m_particleSystem.Stop();
					
			if (OnDestroyed != null)
				OnDestroyed();
		}
		#endregion
	};
