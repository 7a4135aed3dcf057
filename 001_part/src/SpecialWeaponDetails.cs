/*
 * Holds per-level stat tables for one special weapon, plus the current level index of each stat,
 * saved in player prefs under keys made from the unit's name. For example, a Reaper unit stores
 * its damage level under "ReaperDamage". Getters and Upgrade load the saved indices lazily on
 * first use. Getters clamp an index past the end to the last entry, and Upgrade raises one index
 * and saves it.
 */
using System;
using UnityEngine;

[Serializable]
public class SpecialWeaponDetails
{
    private const string k_damageKey = "Damage";
    private const string k_radiusKey = "Radius";
    private const string k_countKey = "Count";
    private const string k_timeKey = "Time";

    private bool m_refreshed;
    
    public string Title;
    public string Description;

    public Unit UnitType;

    /// <summary>
    /// Each array holds one value per upgrade level, indexed by the matching Index field; that
    /// field's set value is the default when nothing is saved.
    /// </summary>
    public int[] Damage;
    public float[] Radius;
    public float[] TimeLength;
    public int[] Count;

    public int DamageIndex;
    public int RadiusIndex;
    public int TimeLengthIndex;
    public int CountIndex;

    //**********************************
    // Public Methods
    //**********************************    
    public void RefreshValues()
    {
        // Saved levels load only once per instance (again after ResetValues); later reads use the
        // cached indices.
        if (m_refreshed)
        {
            return;
        }

        m_refreshed = true;

        var id = UnitType.ToString();

        // A saved value replaces the field; with no saved value, the field's current value is
        // kept.
        DamageIndex = EncryptedPlayerPrefs.GetInt(id + k_damageKey, DamageIndex);
        RadiusIndex = EncryptedPlayerPrefs.GetInt(id + k_radiusKey, RadiusIndex);
        TimeLengthIndex = EncryptedPlayerPrefs.GetInt(id + k_timeKey, TimeLengthIndex);
        CountIndex = EncryptedPlayerPrefs.GetInt(id + k_countKey, CountIndex);
    }

    public void ResetValues()
    {
        var id = UnitType.ToString();

        // This writes level 0 and clears the refreshed flag, so the next read or upgrade reloads
        // the zeroed indices.
        m_refreshed = false;

        EncryptedPlayerPrefs.SetInt(id + k_damageKey, 0);
        EncryptedPlayerPrefs.SetInt(id + k_radiusKey, 0);
        EncryptedPlayerPrefs.SetInt(id + k_timeKey, 0);
        EncryptedPlayerPrefs.SetInt(id + k_countKey, 0);
    }

    public float GetFloat(UnitPart part, UnitPartProperty property)
    {
        RefreshValues();

        switch (property)
        {
            case UnitPartProperty.EffectRadius:
                // An index past the end returns the top level. Example: Radius {2, 3, 4} with
                // RadiusIndex 5 gives 4. The part argument is not used by either getter.
                return RadiusIndex >= Radius.Length ? Radius[Radius.Length - 1] : Radius[RadiusIndex];
            case UnitPartProperty.TimeLength:
                return TimeLengthIndex >= TimeLength.Length ? TimeLength[TimeLength.Length - 1] : TimeLength[TimeLengthIndex];
            default:
                return 0f;
        }
    }

    public int GetInt(UnitPart part, UnitPartProperty property)
    {
        RefreshValues();

        switch (property)
        {
            case UnitPartProperty.Damage:
                return DamageIndex >= Damage.Length ? Damage[Damage.Length - 1] : Damage[DamageIndex];
            case UnitPartProperty.Amount:
                return CountIndex >= Count.Length ? Count[Count.Length - 1] : Count[CountIndex];
            default:
                // Properties with no table here return 0 rather than failing.
                return 0;
        }
    }

    public void Upgrade(UnitPart part, UnitPartProperty property)
    {
        RefreshValues();

        var id = UnitType.ToString();

        switch (property)
        {
            case UnitPartProperty.Damage:
                // The index is raised first and the new value is saved, so levels can go past the
                // array length and the getters then clamp them; unmatched properties change
                // nothing.
                EncryptedPlayerPrefs.SetInt(id + k_damageKey, ++DamageIndex);
                break;
            case UnitPartProperty.EffectRadius:
                EncryptedPlayerPrefs.SetInt(id + k_radiusKey, ++RadiusIndex);
                break;
            case UnitPartProperty.TimeLength:
                EncryptedPlayerPrefs.SetInt(id + k_timeKey, ++TimeLengthIndex);
                break;
            case UnitPartProperty.Amount:
                EncryptedPlayerPrefs.SetInt(id + k_countKey, ++CountIndex);
                break;
        }
    }
}
