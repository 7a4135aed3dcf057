using UnityEngine;
using System;

	/// <summary>
	/// This class will provide a heli with provisions if the heli lands here
	/// </summary>
	[NTExposedClass("Landing Zone")]
	[AddComponentMenu("ElnoTec/Components/Landing Zone")]
	[NTExposedClassRequirements( new string[] { "Collider" } )]
	[RequireComponent(typeof(Collider))]
	public class LandingZone : MonoBehaviour, IPausable {
	
		/// <summary>
		/// This will invoke when an heli lands on a land pad
		/// </summary>
		public static Action<Provision, bool> OnHelicopterLanded;
		/// <summary>
		/// This will invoke when an heli takes off from a land pad
		/// </summary>
		public static Action OnHelicopterTakenOff;
		
		/// <summary>
		/// The provisions this pad will provide to an helicopter
		/// </summary>
		[NTExposedEnumMaskProperty("The type of landing zone and what it supplies")]
		public Provision ProvisionsProvided;
		/// <summary>
		/// The speed at which supplies are delivered
		/// </summary>
		[NTExposedProperty("The speed at which supplies are delivered")]
		public float SupplySpeed = 0.5f;
		/// <summary>
		/// Effect when in use
		/// </summary>
		[NTExposedProperty("Effect when in use")]
		public GameObject InUseEffect;
		/// <summary>
		/// Effect when not in use
		/// </summary>
		[NTExposedProperty("Effect when not in use")]
		public GameObject NotInUseEffect;
		/// <summary>
		/// This flag can be set to indicate this is the base 
		/// </summary>
		[NTExposedProperty("This will set this landing zone as THE base")]
		public bool IsBase;
		
		/// <summary>
		/// The delegate that is called when the landing zone is entered
		/// </summary>
		public Action<Collider> OnEntered;
		/// <summary>
		/// The delegate called when the landing zone is exited
		/// </summary>
		public Action<Collider> OnExited;

		/// <summary>
		/// Time at which the next supply is delivered
		/// </summary>
		float m_timer = float.MaxValue;
		/// <summary>
		/// Is this gameplay paused?
		/// </summary>
		bool m_paused;
		/// <summary>
		/// The saved speed of all particle effects so we can restore after a resumption; null while
		/// not slowed
		/// </summary>
		float? m_saveEffectSpeed;
		/// <summary>
		/// Is this launch site on? 
		/// </summary>
		bool m_inuse;
		/// <summary>
		/// The helicopter we are expecting to be landing here
		/// </summary>
		Helicopter m_helicopter;
		
		// Reset needs a Helicopter in the scene; with none, m_helicopter is null and the bounds
		// check below throws.
		private void Start() {
			Reset ();
		}
		
		/// <summary>
		/// Reset the state of this zone
		/// </summary>
		public void Reset() {
			// float.MaxValue keeps Update from supplying until a trigger entry sets a real
			// deadline.
			m_timer = float.MaxValue;
			m_helicopter = FindObjectOfType<Helicopter>();
			
			// Are we already landed here from the start?
			if (collider.bounds.Contains(m_helicopter.transform.position)) {
				if (InUseEffect)
					InUseEffect.SetActive(true);
				if (NotInUseEffect)
					NotInUseEffect.SetActive(false);
					
				m_inuse = true;
			} else {
				if (InUseEffect)
					InUseEffect.SetActive(false);
				if (NotInUseEffect)
					NotInUseEffect.SetActive(true);
				
				m_inuse = false;
			}
		}
		
		private void Update() {
			// game is paused or inactive
			if (m_paused) {
				// Pushing the deadline forward by each paused frame keeps the remaining interval
				// the same after Resume, e.g. 0.3 s left before a 2 s pause is still 0.3 s left.
				m_timer += Time.deltaTime;
				return;
			}
			
			// if we are in use, provide provisions at specified interval
			if (m_inuse && Time.time > m_timer) {
				// One supply per SupplySpeed seconds; with 0.5 a landed heli gets two supplies
				// each second.
				m_timer = Time.time + SupplySpeed;
				m_helicopter.ProvideProvisions(ProvisionsProvided);
			}
		}
		
		private void OnDrawGizmos() {
			Gizmos.DrawIcon (transform.position + Vector3.up, "Landing.png", false);
		}

		#region Notification functions

		/// <summary>
		/// Event to monitor for entrance of object
		/// </summary>
		/// <param name="otherCollider"></param>
		private void OnTriggerEnter(Collider otherCollider) {
			Helicopter heli = otherCollider.GetComponent<Helicopter>();
			if (heli) {
				if (InUseEffect)
					InUseEffect.SetActive(true);
				if (NotInUseEffect)
					NotInUseEffect.SetActive(false);
					
				m_inuse = true;
				// The first supply comes one interval after landing, not on the landing frame.
				m_timer = Time.time + SupplySpeed;
				
				// The static event fires for every pad, so listeners learn which provisions and
				// whether it is the base from the arguments.
				if (OnHelicopterLanded != null)
					OnHelicopterLanded(ProvisionsProvided, IsBase);
				if (OnEntered != null)
					OnEntered(otherCollider);
			}
		}

		/// <summary>
		/// Event to monitor for exit of object
		/// </summary>
		/// <param name="otherCollider"></param>
		private void OnTriggerExit(Collider otherCollider) {
			Helicopter heli = otherCollider.GetComponent<Helicopter>();
			if (heli) {
				if (InUseEffect)
					InUseEffect.SetActive(false);
				if (NotInUseEffect)
					NotInUseEffect.SetActive(true);
				
				m_inuse = false;
				// Resets the deadline so a later landing starts a fresh interval.
				m_timer = float.MaxValue;
				
				if (OnHelicopterTakenOff != null)
					OnHelicopterTakenOff();
				if (OnExited != null)
					OnExited(otherCollider);
			}
		}
		
		#endregion

		#region IPausable implementation

		public void Pause ()
		{
			m_paused = true;
			if (InUseEffect && InUseEffect.activeSelf)
				InUseEffect.particleSystem.Pause();
			if (NotInUseEffect && NotInUseEffect.activeSelf)
				NotInUseEffect.particleSystem.Pause();
		}

		public void Resume ()
		{
			m_paused = false;
			// Restores the speed Slow saved from InUseEffect; both effects get that one value, and
			// if Slow never ran the speeds are left as they are.
			if (InUseEffect && m_saveEffectSpeed.HasValue)
				InUseEffect.particleSystem.playbackSpeed = m_saveEffectSpeed.Value;
			if (NotInUseEffect && m_saveEffectSpeed.HasValue)
				NotInUseEffect.particleSystem.playbackSpeed = m_saveEffectSpeed.Value;
			m_saveEffectSpeed = null;
			if (InUseEffect && InUseEffect.activeSelf)
				InUseEffect.particleSystem.Play();
			if (NotInUseEffect && NotInUseEffect.activeSelf)
				NotInUseEffect.particleSystem.Play();
		}

		public void Slow (float factor)
		{
			if (InUseEffect) {
				// Saved before the first scaling so Resume can undo it; only InUseEffect's speed is
				// saved.
				if (!m_saveEffectSpeed.HasValue)
					m_saveEffectSpeed = InUseEffect.particleSystem.playbackSpeed;
				InUseEffect.particleSystem.playbackSpeed *= factor;
			}
			if (NotInUseEffect)
				NotInUseEffect.particleSystem.playbackSpeed *= factor;
		}		
		
		#endregion
	}
