using UnityEngine;

	/// <summary>
	/// EMP that will disable all weapons for a set period of time---no frills special weapon
	/// </summary>
	[AddComponentMenu("ElnoTec/Components/Special Weapons/EMP")]
	[NTExposedClass("EMP")]
	public class EMP : SpecialWeapon {
		
		/// <summary>
		/// The effect of the target placement on the terrain
		/// </summary>
		[NTExposedProperty("The target effect")]
		public ParticleSystem TargetEffect;		
		/// <summary>
		/// How long the weapons stay disabled
		/// </summary>
		[NTExposedProperty("The target effect")]
		public float Length = 6.0f;
		/// <summary>
		/// The sound of the emp
		/// </summary>
		[NTExposedProperty("The sound of the electricity")]
		public AudioClip ElectricAudio;
		/// <summary>
		/// Reference to the particle system
		/// </summary>
		ParticleSystem m_particleSystem;
		/// <summary>
		/// Audio Source
		/// </summary>
		AudioSource m_audioSource;
		/// <summary>
		/// Was the sound paused by Pause (so Resume carries it on)?
		/// </summary>
		bool m_audioPaused;
		
		protected override void Awake ()
		{
		    // The configured duration from GameState replaces the Inspector value; base.Awake runs
		    // after.
		    SpecialWeaponDetails swp = MonoGlobalSingleton<GameState>.Instance.GetSpecialWeapon(Unit.Emp);
			Length = swp.GetFloat(UnitPart.NA, UnitPartProperty.TimeLength);
			
			base.Awake ();
		}

		protected override void Start() {
			base.Start ();
			
			// get audio source
			m_audioSource = NTAudioHelper.AddAudioSource(gameObject, ElectricAudio, false, false);
		}
		
		protected override void Update() {
			base.Update ();

			// game is paused or inactive
			if (m_paused)
				return;
		}
		
		/// <summary>
		/// Special weapon we are dealing with
		/// </summary>
		/// <returns></returns>
		public override Unit GetUnitType() {
			return Unit.Emp;
		}
		
		/// <summary>
		/// Launch the special weapon at the location we've retreived from targeting mode
		/// </summary>
		public override void Launch() {
			
			base.Launch ();
			
			// display the target effect?
			if (TargetEffect) {
				Vector3 position = m_helicopter.transform.position;
				// The effect is placed on the ground below the helicopter, not at its height.
				position.y = HeightAtPoint(position);
				m_particleSystem = (ParticleSystem)Instantiate(TargetEffect, position, Quaternion.identity);
				if (m_audioSource && ! m_audioSource.isPlaying)
					m_audioSource.Play();
			}
			
			// notify game system that we have assigned an EMP special weapon
			GameplayManager.EmpFired(Length);
			
			// notify we are finished 
			if (OnFinished != null)
				OnFinished();
		}

		/// <summary>
		/// Is this special weapon still in action?
		/// </summary>
		/// <returns></returns>
		public override bool IsRunning() {
			return true;
		}
		
		/// <summary>
		/// Pause this weapon
		/// </summary>
		public override void Pause() {
			base.Pause ();
			
			// m_audioSource is set in Start; a Pause before Start throws.
			m_audioPaused = m_audioSource.isPlaying;
			if (m_audioSource.isPlaying)
				m_audioSource.Pause();
			if (m_particleSystem && m_particleSystem.isPlaying)
				m_particleSystem.Pause();
		}
		/// <summary>
		/// Resume this weapon
		/// </summary>
		public override void Resume() {
			base.Resume ();
			
			// A paused source reports isPlaying false, so the flag Pause set says what to carry on.
			if (m_audioPaused)
				m_audioSource.Play();
			m_audioPaused = false;
			if (m_particleSystem)
				m_particleSystem.Play();
		}
	}
