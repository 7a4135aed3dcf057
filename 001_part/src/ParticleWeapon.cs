using UnityEngine;

/**
  * @class ParticleWeapon.cs
  * 
  * This class handles behavior for the particle weapon, it is a base class inherit from it to create your own 
  * dynamic particle weapon!
  */

[RequireComponent(typeof(ParticleSystem))]
[NTExposedClassRequirements(new string[]{"ParticleSystem"})]
[NTExposedClass("Particle Weapon")]
[AddComponentMenu("ElnoTec/Components/Particle Weapon")]
public class ParticleWeapon : Weapon 
{
	[NTExposedProperty("The damage value of this weapon")]
	public int					Damage = 1;		/**< Damage inflicted per hit */
	[NTExposedSlider(0.1f, 1, "The accuracy of this weapon will determine how many hits the target receives")]
	public float				Accuracy = 1f;	/**< Hit percantage between 0 (no hits at all) and 1 (all shots hit if they get through) */
	[NTExposedProperty("The effect played on hit")]
	public GameObject			HitEffect; 		/**< Object that is instansitated on hit (its it maybe an explosion?) */
	[NTExposedSlider(0.01f, 1, "The rate the accuracy will increase with each accurate hit in a session")]
	public float				ProgressiveAccuracy; 	/**< Handy little add on to make the weapon get more accurate to help the player (Otherwise their could be time where the player needs more time to focus on the target) */
	[NTExposedArrayProperty("Any effects that will shrink to the distance of thier target")]
	public ParticleSystem[]		DistanceEffects;    /**< Effect that will shrink to the dstance of thier target to make a more realistic spray */

	// Null when no shot is in flight; set to the time the spray reaches Range.
	private float? 				m_hitTime;			/**< Time the target is on the target (for timer reasons) */
	private float[]				m_saveEffectSpeeds; /**< If this particle weapon is paused this will save the effect speeds for resuming*/
	private ParticleSystem[]	m_effects;			/**< Any effects attatched to this little particle weapon */
	private float				m_currentAccuracy;	/**< Accuracy that is added to progressivly through a session */

	// Use this for initialization
	void Awake () 
	{
		m_effects = GetComponentsInChildren<ParticleSystem>();
		m_saveEffectSpeeds = new float[m_effects.Length];
		for (int i = 0; i < m_effects.Length; i++) 
		{
			m_saveEffectSpeeds[i] = m_effects[i].playbackSpeed;
		}
		m_currentAccuracy = Accuracy;
	}

	/**
	 * This function is called when particle weapon needs to be reset from a desstruction point etc
	 * 
	 * @return void
	 */
	public override void Reset()
	{
		base.Reset();
		m_hitTime = null;
		m_currentAccuracy = Accuracy;
	}
	
	/**
	  * This function is called every frame 
	  * 
	  * @return void
	  */
	protected override void Update () 
	{
		base.Update();
		if(m_paused)
		{
			// Pausing pushes the hit time forward so paused time does not count toward the hit.
			if(m_hitTime.HasValue) m_hitTime += Time.deltaTime;
			return;
		}
		
		if(m_hitTime.HasValue && Time.time > m_hitTime)
		{
			if(m_target != null)
			{
				// ooh aaah effect!
				if(HitEffect)
				{
					GameObject instance = (GameObject) Instantiate(HitEffect, m_target.TargetPosition, Quaternion.identity);
					instance.layer = gameObject.layer;
				}

				// accuracy test to determine successful hit or not based on the target unit and the unit that is firing them.
				if(Random.value < m_currentAccuracy)
				{
					m_target.Hit(Damage, GameplayManager.LayerMaskToUnit(gameObject.layer), WeaponType.Particle);
					
					// shrink the range distance effects (give impression the effect is travelling!)
					foreach (ParticleSystem ps in DistanceEffects)
					{
						// Lifetime scales with distance; e.g. a target 20 units away gives 2
						// seconds.
						ps.startLifetime = Vector3.Distance(transform.position, m_target.TargetPosition) * 0.1f;
					}
					
					// accuracy is progressive through the game! (help player if they have trouble focusing on a target!)
					m_currentAccuracy += ProgressiveAccuracy;
				}
				else
				{
					// reset lifetime as it hasnt been hit (start lifetime is set to 1f)
					foreach (ParticleSystem ps in DistanceEffects)
					{
						ps.startLifetime = 1f;
					}
				}
			}
			else if(m_targetPosition.HasValue)
			{
				// ooh aaah effect at the end with no target
				if(HitEffect)
				{
					GameObject instance = (GameObject) Instantiate(HitEffect, m_targetPosition.Value, Quaternion.identity);
					instance.layer = gameObject.layer;
				}
				m_targetPosition = null;
			}
			else
			{
				// Firing with no target and no position resets accuracy to the authored value.
				m_currentAccuracy = Accuracy;
			}

			// dont want to hit again!
			m_hitTime = null;
		}
	}

	/**
	* This function is called every time this particle weapon is fired 
	*
	* @return void
	*/
	
	protected override void Perform()
	{
		base.Perform();

		// perform all effects!
		foreach (ParticleSystem ps in m_effects)
		{
			ps.Play();
		}

		// determine the hit time from the range/speed
		m_hitTime = Time.time + Range / particleSystem.startSpeed;
			
		// Ammo never goes below zero; at zero this still fires.
		if(Ammo > 0) Ammo--;
	}

	/**
	 * This function is called when it is resumed from a pause event
	 * 
	 * @return void
	 */
	
	public override void Resume()
	{
		base.Resume();
		// resume all the particle speeds
		for(int i = 0; i < m_effects.Length; i ++)
		{
			// Resume restores the speeds captured in Awake, which also undoes any Slow.
			m_effects[i].playbackSpeed = m_saveEffectSpeeds[i];
		}
	}

	/**
	 * This function is called when slowed for whatever reason, reducing speeds for effects
	 * 
	 * @param factor factor to reduce by
	 * @return void
	 */
	
	public override void Slow(float factor)
	{
		base.Slow(factor);
		foreach (ParticleSystem ps in m_effects)
		{
			ps.playbackSpeed *= factor;
		}
	}
}
