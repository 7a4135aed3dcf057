using System.Collections;
using System.Collections.Generic;
using UnityEngine;

	/// <summary>
	/// Precision airstrike special weapon
	/// </summary>
	[NTExposedClass("Precision Airstrike")]
	[AddComponentMenu("ElnoTec/Components/Special Weapons/Precision Airstrike")]
	public class PrecisionAirstrike : SpecialWeapon {
		/// <summary>
		/// The distance to add/subtract from the travel to get actual effect
		/// </summary>
		const float k_passedDistance = 3.0f;

		/// <summary>
		/// The speed the aircraft flys
		/// </summary>
		[NTExposedProperty("The speed that the aircraft will fly")]
		public float Speed = 10.0f;
		/// <summary>
		/// The damage this special weapon does to the enemy
		/// </summary>
		[NTExposedProperty("The damage value of this weapon")]
		public int Damage = 1000;
		/// <summary>
		/// This number represents the radius which this special weapon damages targets and objects
		/// </summary>
		[NTExposedProperty("The radius of effect from this weapon")]
		public float Radius = 4.0f;
		/// <summary>
		/// The distance from the start point that the aircraft will start its CAS run
		/// </summary>
		[NTExposedProperty("The radius a spot is a picked to start at")]
		public float StartRadius = 15.0f;	/// <summary>
		/// The distance the aircraft will fly
		/// </summary>
		[NTExposedProperty("The distance the aircraft will fly each sortie")]
		public float TravelDistance = 30.0f;
		/// <summary>
		/// The number of flights performed (in a single task)
		/// </summary>
		[NTExposedProperty("The number of airstrikes")]
		public int Number = 2;
		/// <summary>
		/// The target effect
		/// </summary>
		[NTExposedProperty("The target effect")]
		public ParticleSystem TargetEffect;
		/// <summary>
		/// The respective cursor effect
		/// </summary>
		[NTExposedProperty("The cursor effect used by gamepads")]
		public ParticleSystem CursorEffect;
		/// <summary>
		/// The explosion effect after the bomb impacts the ground
		/// </summary>
		[NTExposedProperty("The explosion effect")]
		public GameObject ExplosionEffect;
		/// <summary>
		/// The sound of the aircraft flying
		/// </summary>
		[NTExposedProperty("The sound of the aircraft flying")]
		public AudioClip FlyingAudio;

		/// <summary>
		/// target effect queue
		/// </summary>
		readonly Queue<ParticleSystem> m_targetEffects = new Queue<ParticleSystem>();

		int m_number;
		int m_flights;
		float m_height;
		bool m_running;
		float m_distance;
		bool m_audioPlayed;
		ParticleSystem m_cursorEffect;
		ParticleSystem m_currentTargetEffect;
		AudioSource m_flyingAudioSource;
		bool m_flyingAudioPaused;
		
		protected override void Awake () {
		    SpecialWeaponDetails swp = MonoGlobalSingleton<GameState>.Instance.GetSpecialWeapon(Unit.PrecisionAirstrike);
			Damage = swp.GetInt(UnitPart.NA, UnitPartProperty.Damage);
			Radius = swp.GetFloat(UnitPart.NA, UnitPartProperty.EffectRadius);
			Number = swp.GetInt(UnitPart.NA, UnitPartProperty.Amount);
			
			base.Awake ();
		}

		protected override void Start() {
			base.Start ();
			
			// The flight height is taken from the scene placement and kept for every run.
			m_height = transform.position.y;
			// deactivate all children
			for(int i = 0; i < transform.childCount; ++i)
				transform.GetChild(i).gameObject.SetActive (false);

			// get audio source
			m_flyingAudioSource = NTAudioHelper.AddAudioSource(gameObject, FlyingAudio, false, false);
		}
		
		/// <summary>
		/// Resets the airstrike and its features
		/// </summary>
		public override void Reset() {
			base.Reset ();
			
			m_number = 0;
			m_flights = 0;
			m_running = false;
			m_audioPlayed = false;
			m_distance = 0.0f;
			// Destroys any target markers not yet flown over.
			while (m_targetEffects.Count > 0) {
				Destroy(m_targetEffects.Dequeue().gameObject);
			}
			if (m_cursorEffect)
				Destroy(m_cursorEffect.gameObject);
			
			for(int i = 0; i < transform.childCount; ++i)
				transform.GetChild(i).gameObject.SetActive (false);
		}
		
		protected override void Update() {            
			base.Update ();


			// game is paused or inactive
			if (m_paused)
				return;

        // spawn target effects
        if (TargetEffect && m_groundPosition != null && m_number < Number) {
					++m_number;
					m_targetEffects.Enqueue ((ParticleSystem)Instantiate(TargetEffect, new Vector3(m_groundPosition.Value.x, m_groundPosition.Value.y + 0.01f, m_groundPosition.Value.z), Quaternion.identity));
					m_groundPosition = null;
				}
				
				// enough targets; begin launch phases
				if (Number == m_number) {
					// already running?
					if (m_running) {
						if (! m_audioPlayed && m_flyingAudioSource) {
							m_audioPlayed = true;
							m_flyingAudioSource.Play ();
						}
						
						// m_factor scales speed, so slow motion slows the aircraft too.
						Vector3 forward = transform.forward * (Speed * m_factor * Time.deltaTime);
						transform.position += forward;
						m_distance += forward.magnitude;
						
						// passed travel distance?
						if (m_distance > TravelDistance) {
							m_running = false;
							m_distance = 0.0f;
						}
						// has the aircraft passed the impact distance --- if so explode
						else if (m_currentTargetEffect && m_distance > StartRadius + k_passedDistance) {
							Vector3 location = m_currentTargetEffect.transform.position;
							Instantiate(ExplosionEffect, new Vector3(location.x, location.y + 0.01f, location.z), Quaternion.identity);
							
							GameplayManager.Explosion(location, Radius, Damage, Unit.PrecisionAirstrike, WeaponType.Projectile, gameObject.layer);
							
							Destroy (m_currentTargetEffect.gameObject);
							m_currentTargetEffect = null;
						}
					}
					// or maybe we've done our duty; fade away
					else if (m_flights == Number) {
						Reset();
						
						if (OnFinished != null)
							OnFinished();
					}
					// next flight
					else {
						m_currentTargetEffect = m_targetEffects.Dequeue ();
						
						// turn around for next strike
						Vector3 position = m_currentTargetEffect.transform.position;
						// Measured at the flight height, so the start stays level with the aircraft.
						position.y = m_height;
						Vector3 offset = position - transform.position;
						// The aircraft starts StartRadius from the target on the side it came
						// from, so each run turns it back.
						transform.position = position + offset.normalized * StartRadius;
						// Looks at the target at its own height so it flies level.
						transform.LookAt(new Vector3(position.x, transform.position.y, position.z));
						
						for (int i = 0; i < transform.childCount; ++i)
							transform.GetChild (i).gameObject.SetActive (true);
							
						// launch!
						m_running = true;
						m_audioPlayed = false;
						
						++m_flights;
					}
					
					// done with cursor
					if (m_cursorEffect)
						Destroy (m_cursorEffect.gameObject);
				}
				
				// cursor effect
				else if (m_started && GamePad.IsJoystickPresent && CursorEffect) {
					// m_cursorPosition must have a value here or .Value throws.
					if (! m_cursorEffect)
						m_cursorEffect = (ParticleSystem)Instantiate(CursorEffect, new Vector3(m_cursorPosition.Value.x, m_cursorPosition.Value.y + 0.01f, m_cursorPosition.Value.z), Quaternion.identity);
					m_cursorEffect.transform.position = new Vector3(m_cursorPosition.Value.x, m_cursorPosition.Value.y + 0.01f, m_cursorPosition.Value.z);
				}
		}

		public override Unit GetUnitType() {
			return Unit.PrecisionAirstrike;
		}
		
		public override void Launch() {
			base.Launch ();
			// Starts StartRadius ahead of the helicopter at the stored flight height.
			Vector3 position = m_helicopter.transform.position + m_helicopter.transform.forward * StartRadius;
			position.y = m_height;
			transform.position = position;
		}
		
		public override bool IsRunning() {
			// Counts as running only once all targets are placed.
			return Number == m_number;
		}

		public override void Pause() {
			base.Pause ();
			
			m_flyingAudioPaused = m_flyingAudioSource.isPlaying;
			if (m_flyingAudioSource.isPlaying)
				m_flyingAudioSource.Pause();
		}
		public override void Resume() {
			base.Resume ();
			
			// A paused source reports isPlaying false, so the flag Pause set says what to carry on.
			if (m_flyingAudioPaused)
				m_flyingAudioSource.Play ();
			m_flyingAudioPaused = false;
		}
	}
