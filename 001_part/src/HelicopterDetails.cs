using UnityEngine;

/**
  * @class HelicopterDetails.cs
  * 
  * This class handles the described helicopter suchas unlockability, stats and art
  */

[System.Serializable]
public class HelicopterDetails
{
	public string 				Title;					/**< The name of the helicopter */
	public string 				Description;			/**< A description of the helicopter */
	public bool 				Redeemable;				/**< If this helicopter can be redeemed*/
	public Helicopter			GameplayHelicopter;		/**< Preloaded version of the helicopter used in gameplay (link above is the preload!) */
	public MenuHelicopter 		MainMenuHelicopter;		/**< Preloaded version of the helicopter used in the main menu (link above is the preload!) */
	public Material 			HelicopterMaterial;		/**< Material of the helicopter */
	public Texture[]			HelicopterTextures;		/**< Array of different skins that the helicopter can use */
	public Challenge[]			Challenges;				/**< Array of challenges that can be completed to upgrade this helicopter */
	public float[] 				MaxSpeed;				/**< This is a master value that is the max speed that can be achieved in the final upgrade state */
	public float[] 				Acceleration;			/**< This is a master value that is the acceleration that can be achieved in the final upgrade state */
	public float[] 				Strength;				/**< This is a master value that is the strength that can be achieved in the final upgrade state */
	public int[] 				MiniGunDamage;			/**< This is a master value that is the mini gun damage that can be achieved in the final upgrade state */
	public float[] 				MiniGunAccuracy;		/**< This is a master value that is the mini gun accuracy that can be achieved in the final upgrade state */
	public int[] 				MissileDamage;			/**< This is a master value that is the missile damage that can be achieved in the final upgrade state */
	public float[] 				MissileRadius;			/**< This is a master value that is the missile radius that can be achieved in the final upgrade state */
	public int[] 				MissileCount;			/**< This is a master value that is the max missile count that can be achieved in the final upgrade state */
	public int 					MaxSpeedIndex;			/**< This is the index used to retrieve gameplay value from MaxSpeed */
	public int 					AccelerationIndex;		/**< This is the index used to retrieve gameplay value from Acceleration */
	public int 					StrengthIndex;			/**< This is the index used to retrieve gameplay value from Strength */
	public int 					MiniGunDamageIndex;		/**< This is the index used to retrieve gameplay value from MiniGunDamage */
	public int 					MiniGunAccuracyIndex;	/**< This is the index used to retrieve gameplay value from MiniGunAccuracy */
	public int 					MissileDamageIndex;		/**< This is the index used to retrieve gameplay value from MissileDamage */
	public int 					MissileRadiusIndex;		/**< This is the index used to retrieve gameplay value from MissileRadius */
	public int 					MissileCountIndex;		/**< This is the index used to retrieve gameplay value from MissileCount */
	public int 					ActiveSkin { get; protected set; }	/**< The active skin of the helicopter accessed from HelicopterArray in the Helicopters class */
	public bool					Available		/**< Returns if the helicopter is available (the player has access to it) */
	{ get { return Redeemable ? MonoGlobalSingleton<GameState>.Instance.IsCodeActive(Title + "_helicopter") : true; } }	
	/**< If it is not redeemable it is always available otherwise it is determined based on if it has been redeemed */
	
	private string				m_id = string.Empty;					/**< Unique identified created by Title */
	private const string		k_speedKey = "Speed"; 					/**< Key for retrieving MaxSpeedIndex */
	private const string 		k_accelerationKey = "Acceleration";		/**< Key for retrieving AccelerationIndex */
	private const string 		k_strengthKey = "Strength"; 			/**< Key for retrieving StrengthIndex */
	private const string 		k_minigunDamageKey = "MiniGunDamage"; 	/**< Key for retrieving MiniGunDamageIndex */
	private const string 		k_minigunAccuracyKey = "MiniGunAccuracy";/**< Key for retrieving MiniGunAccuracyIndex */
	private const string 		k_missileDamageKey = "MissileDamage";	/**< Key for retrieving MissileDamageIndex */
	private const string 		k_missileRadiusKey = "MissileRadius";	/**< Key for retrieving MissileRadiusIndex */
	private const string 		k_missileMaxKey = "MissileMax"; 		/**< Key for retrieving MissileCountIndex */
	private const string 		k_skinKey = "Skin"; 					/**< Key for retrieving the ActiveSkin */
	private bool				m_refreshed;							/**< True once refreshed on this session */
	public Unit					UnitType = Unit.NA; 					/**< The unit type for the gameplay helicopter */

	/**
	 * @brief Gets the unique identified created by Title
	 *
	 * @return string
	 * unique identifier for this helicopter
	 */
	
	private string GetId()
	{
		// The id is built once from Title and cached, so renaming Title after the first call does
		// not change the save keys.
		if(!string.IsNullOrEmpty(m_id)) return m_id;
		
		// Spaces, colons and dots become underscores, so "Mk. 2: X" gives "Mk__2__X" as the key
		// prefix.
		m_id = Title;
		m_id = m_id.Replace(' ', '_');
		m_id = m_id.Replace(':', '_');
		m_id = m_id.Replace('.', '_');
		return m_id;
	}

	/**
	 * @brief Reloads the progression details of the helicopter through saved upgrades
	 *
	 * @return void
	 */
	
	public void RefreshValues()
	{
		// Saved indices are read only once per instance (and again after ResetValues), so later
		// writes through Upgrade and SetActiveSkin keep the in-memory fields authoritative.
		if(m_refreshed)
		{
			return;
		}
		m_refreshed = true;

		string detailsId = GetId();
		// The inspector value is the fallback, so a helicopter with no save keeps its authored
		// starting index.
		MaxSpeedIndex = EncryptedPlayerPrefs.GetInt(detailsId + k_speedKey, MaxSpeedIndex);
		AccelerationIndex = EncryptedPlayerPrefs.GetInt(detailsId + k_accelerationKey, AccelerationIndex);
		StrengthIndex = EncryptedPlayerPrefs.GetInt(detailsId + k_strengthKey, StrengthIndex);
		MiniGunDamageIndex = EncryptedPlayerPrefs.GetInt(detailsId + k_minigunDamageKey, MiniGunDamageIndex);
		MiniGunAccuracyIndex = EncryptedPlayerPrefs.GetInt(detailsId + k_minigunAccuracyKey, MiniGunAccuracyIndex);
		MissileDamageIndex = EncryptedPlayerPrefs.GetInt(detailsId + k_missileDamageKey, MissileDamageIndex);
		MissileRadiusIndex = EncryptedPlayerPrefs.GetInt(detailsId + k_missileRadiusKey, MissileRadiusIndex);
		MissileCountIndex = EncryptedPlayerPrefs.GetInt(detailsId + k_missileMaxKey, MissileCountIndex);
		// The skin has no authored fallback and starts at the first texture when nothing is saved.
		ActiveSkin = EncryptedPlayerPrefs.GetInt(detailsId + k_skinKey, 0);
	}
	
	/**
	 * This function is called to reset all the helicopter stats applied to gameplay to their default setting 
	 * called through achievements when progress is made on Challenges
	 * 
	 * @return void
	 */
	
	public void ResetValues()
	{
		// The saved keys are zeroed and m_refreshed cleared, so the next read or upgrade reloads
		// the zeroed indices.
		m_refreshed = false;
		string detailsId = GetId();
		// These writes pass false and no Save call follows, unlike Upgrade.
		EncryptedPlayerPrefs.SetInt(detailsId + k_speedKey, 0, false);
		EncryptedPlayerPrefs.SetInt(detailsId + k_accelerationKey, 0, false);
		EncryptedPlayerPrefs.SetInt(detailsId + k_strengthKey, 0, false);
		EncryptedPlayerPrefs.SetInt(detailsId + k_minigunDamageKey, 0, false);
		EncryptedPlayerPrefs.SetInt(detailsId + k_minigunAccuracyKey, 0, false);
		EncryptedPlayerPrefs.SetInt(detailsId + k_missileDamageKey, 0, false);
		EncryptedPlayerPrefs.SetInt(detailsId + k_missileRadiusKey, 0, false);
		EncryptedPlayerPrefs.SetInt(detailsId + k_missileMaxKey, 0, false);
		EncryptedPlayerPrefs.SetInt(detailsId + k_skinKey, 0, false);
	}

	/**
	 * This function is used to get a float stat value from the current stat progression index
	 * 
	 * @param part pass through what part this stat is for in that needed (mini gun/missile)
	 * @param property pass through what property this is needed for (speed, accuracy, etc)
	 * @see UnitPart
	 * @see UnitPartProperty
	 * @return float
	 */
	
	public float GetFloat(UnitPart part, UnitPartProperty property)
	{
		RefreshValues();

		switch (property)
		{
		case UnitPartProperty.Speed:
			// An index past the end clamps to the last entry, so upgrades beyond the table keep
			// the final value; e.g. index 5 on a 3-entry array returns MaxSpeed[2]. An empty array
			// throws here.
			return MaxSpeedIndex >= MaxSpeed.Length ? MaxSpeed[MaxSpeed.Length-1] : MaxSpeed[MaxSpeedIndex];
		case UnitPartProperty.Acceleration:
			return AccelerationIndex >= Acceleration.Length ? Acceleration[Acceleration.Length-1] : Acceleration[AccelerationIndex];
		case UnitPartProperty.Strength:
			return StrengthIndex >= Strength.Length ? Strength[Strength.Length-1] : Strength[StrengthIndex];
		case UnitPartProperty.Accuracy:
			// Accuracy is only defined for the primary weapon; any other part falls through to 0.
			if(part == UnitPart.PrimaryWeapon) return MiniGunAccuracyIndex >= MiniGunAccuracy.Length ? MiniGunAccuracy[MiniGunAccuracy.Length-1] : MiniGunAccuracy[MiniGunAccuracyIndex];
			break;
		case UnitPartProperty.EffectRadius:
			// Effect radius is only defined for the secondary weapon; other parts return 0.
			if(part == UnitPart.SecondaryWeapon) return MissileRadiusIndex >= MissileRadius.Length ? MissileRadius[MissileRadius.Length-1] : MissileRadius[MissileRadiusIndex];
			break;
		default:
			break;
		}
		// Unmatched property and part pairs yield 0 rather than an error.
		return 0;
	}

	/**
	 * This function is used to get a integer stat value from the current stat progression index
	 * 
	 * @param part pass through what part this stat is for in that needed (mini gun/missile)
	 * @param property pass through what property this is needed for (speed, accuracy, etc)
	 * @see UnitPart
	 * @see UnitPartProperty
	 * @return int
	 */
	
	public int GetInt(UnitPart part, UnitPartProperty property)
	{
		RefreshValues();
		
		switch (property)
		{
		case UnitPartProperty.Damage:
			// Damage reads a different table per part, using the same clamp to the last entry.
			if(part == UnitPart.PrimaryWeapon) return MiniGunDamageIndex >= MiniGunDamage.Length ? MiniGunDamage[MiniGunDamage.Length-1] : MiniGunDamage[MiniGunDamageIndex];
			else if (part == UnitPart.SecondaryWeapon) return MissileDamageIndex >= MissileDamage.Length ? MissileDamage[MissileDamage.Length-1] : MissileDamage[MissileDamageIndex];
			break;
		case UnitPartProperty.Amount:
			// Only the secondary weapon has an amount; other parts return 0.
			if(part == UnitPart.SecondaryWeapon) return MissileCountIndex >= MissileCount.Length ? MissileCount[MissileCount.Length-1] : MissileCount[MissileCountIndex];
			break;
		default:
			break;
		}
		return 0;
	}

	/**
	 * This function is used to apply a stat upgrade to the active helicopter progression
	 * 
	 * @param part pass through what part this stat is for in that needed (mini gun/missile)
	 * @param property pass through what property this is needed for (speed, accuracy, etc)
	 * @see UnitPart
	 * @see UnitPartProperty
	 * @see Achievements
	 * @return void
	 */
	
	public void Upgrade(UnitPart part, UnitPartProperty property)
	{
		// Refresh first so the increment builds on saved progress instead of the authored value.
		RefreshValues();
		string detailsId = GetId();
		
		switch (property)
		{
		case UnitPartProperty.Speed:
			// Indices grow without an upper bound; reads clamp them to the last table entry.
			MaxSpeedIndex ++;
			EncryptedPlayerPrefs.SetInt(detailsId + k_speedKey, MaxSpeedIndex, false);
			break;
		case UnitPartProperty.Acceleration:
			AccelerationIndex++;
			EncryptedPlayerPrefs.SetInt(detailsId + k_accelerationKey, AccelerationIndex, false);
			break;
		case UnitPartProperty.Strength:
			StrengthIndex++;
			EncryptedPlayerPrefs.SetInt(detailsId + k_strengthKey, StrengthIndex, false);
			break;
		case UnitPartProperty.Damage:
			if(part == UnitPart.PrimaryWeapon)
			{
				MiniGunDamageIndex ++;
				EncryptedPlayerPrefs.SetInt(detailsId + k_minigunDamageKey, MiniGunDamageIndex, false);
			}
			else if (part == UnitPart.SecondaryWeapon)
			{
				MissileDamageIndex ++;
				EncryptedPlayerPrefs.SetInt(detailsId + k_missileDamageKey, MissileDamageIndex, false);
			}
			break;
		case UnitPartProperty.Accuracy:
			if(part == UnitPart.PrimaryWeapon)
			{
				MiniGunAccuracyIndex ++;
				EncryptedPlayerPrefs.SetInt(detailsId + k_minigunAccuracyKey, MiniGunAccuracyIndex, false);
			}
			break;
		case UnitPartProperty.EffectRadius:
			if(part == UnitPart.SecondaryWeapon)
			{
				MissileRadiusIndex ++;
				EncryptedPlayerPrefs.SetInt(detailsId + k_missileRadiusKey, MissileRadiusIndex, false);
			}
			break;
		case UnitPartProperty.Amount:
			if(part == UnitPart.SecondaryWeapon)
			{
				MissileCountIndex ++;
				EncryptedPlayerPrefs.SetInt(detailsId + k_missileMaxKey, MissileCountIndex, false);
			}
			break;
		default:
			break;
		}

		// A single Save persists whichever key was written; unmatched cases still save.
		EncryptedPlayerPrefs.Save();
	}

	/**
	 * This function is used to set the active texture skin to be used for this helicopter
	 * 
	 * @param index index of where the active skin is within the HelicopterTextures possibility tree
	 * @return void
	 */
	
	public void SetActiveSkin(int index)
	{
		// The index is not checked against HelicopterTextures, and no Save is called here.
		ActiveSkin = index;
		string detailsId = GetId();
		EncryptedPlayerPrefs.SetInt(detailsId + k_skinKey, ActiveSkin, false);
	}
}
