/*
 * Keeps game-wide progress for levels, helicopters, special weapons, challenges and redeemable
 * codes, with values persisted through EncryptedPlayerPrefs. Init restores the saved helicopter
 * index, indexes levels by scene name and subscribes ProcessChallenges to
 * Challenge.OnChallengeCompleted. The active challenge list is therefore rebuilt from the first
 * incomplete general challenges plus those of the active helicopter whenever a challenge completes
 * or the helicopter changes. Level records a scene's best score and time, and RedeemableCodeObject
 * shows a reward object according to a redeemed-code flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("ElnoTec/Game Manager/Game State")]
[NTExposedClass("Game State", "Single instance component holding game wide data", "DO NOT APPLY as a component use the prefab!")]
public class GameState : MonoGlobalSingleton<GameState>
{
    /// <summary>
    /// Prefs keys: one for the saved helicopter index, and a prefix that, joined with a code's ID,
    /// forms that code's flag key.
    /// </summary>
    private const string k_activeHelicopterKey = "Helicopter";
    private const string k_codeKey = "Code";

    #region Properties
    [NTExposedProperty("The amount of challenges (this is doubled General/Helicopter)")]
    public int ActiveChallengeAmount = 2;

    [NTExposedArrayProperty("The list of Levels. Scores and locked state are for debug only!")]
    public Level[] Levels;

    [NTExposedArrayProperty("All the helicopters (unit contains others as well so be careful!) .. adding helicopters must be done in code")]
    public HelicopterDetails[] Helicopters;

    [NTExposedArrayProperty("All the Special Weapons")]
    public SpecialWeaponDetails[] SpecialWeapons;

    [NTExposedArrayProperty("All the challenges in order!")]
    public Challenge[] Challenges;

    [NTExposedArrayProperty("The list of Redeemable codes (WIP)")]
    public Redeemable[] RedeemableCodes;

    public Challenge[] ActiveChallenges
    {
        get
        {
            // Returns a copy, so callers can't change the internal list; with
            // ActiveChallengeAmount 2 it holds up to four entries.
            return m_activeChallenges.ToArray();
        }
    }
    #endregion Properties

    #region Events
    /// <summary>
    /// Static handler invoked with the redeemed code's ID after its flag is saved.
    /// </summary>
    public static Action<string> OnValidCodeEntered;
    #endregion Events

    #region Fields
    private List<Challenge> m_activeChallenges;
    private Dictionary<string, Level> m_levels = new Dictionary<string, Level>();
    private int m_activeHelicopterIndex;
    #endregion Fields

    #region Initialize Methods
    protected override void Init()
    {
        // The saved index is used as stored; it must be valid for Helicopters before
        // ProcessChallenges calls GetActiveHelicopter below.
        m_activeHelicopterIndex = EncryptedPlayerPrefs.GetInt(k_activeHelicopterKey, 0);

        if (Levels.Length > 0)
        {
            // The first level is always unlocked; Dictionary.Add throws if two levels share a
            // Scene name.
            Levels[0].Locked = false;
            foreach (Level lvl in Levels)
            {
                m_levels.Add(lvl.Scene, lvl);
            }
        }

        for (int i = 0; i < Challenges.Length; i++)
        {
            var challenge = Challenges[i];
            if (!challenge.IsComplete)
            {
                break;
            }
        }

        foreach (HelicopterDetails helicopter in Helicopters)
        {
            for (int i = 0; i < helicopter.Challenges.Length; i++)
            {
                var challenge = helicopter.Challenges[i];
                if (!challenge.IsComplete)
                {
                    break;
                }
            }
        }

        // The list must exist before the subscription and the first ProcessChallenges call, which
        // clears and fills it.
        m_activeChallenges = new List<Challenge>(ActiveChallengeAmount * 2);
        Challenge.OnChallengeCompleted += ProcessChallenges;
        ProcessChallenges();
    }
    #endregion Initailize Methods

    #region Public Methods
    /// <summary>
    /// Resets every general and helicopter challenge, the weapon and helicopter values and each
    /// helicopter's skin to 0, then saves once at the end; redeemed-code flags are kept.
    /// </summary>
    public void ResetEntireGame()
    {
        foreach (Challenge challenge in Challenges)
        {
            challenge.Reset();
        }

        foreach (HelicopterDetails helicopter in Helicopters)
        {
            for (int i = 0; i < helicopter.Challenges.Length; i++)
            {
                helicopter.Challenges[i].Reset();
            }
        }

        foreach (SpecialWeaponDetails details in SpecialWeapons)
        {
            details.ResetValues();
        }

        foreach (HelicopterDetails details in Helicopters)
        {
            details.ResetValues();
        }

        foreach (HelicopterDetails details in Helicopters)
        {
            details.SetActiveSkin(0);
        }

        EncryptedPlayerPrefs.Save();
    }

    public void DebugResetEntireGame()
    {
        Debug.Log("GAME ENTIRE RESET!");

        // Zeroes each code's flag first, so the debug reset also revokes redemptions.
        foreach (Redeemable code in RedeemableCodes)
        {
            EncryptedPlayerPrefs.SetInt(k_codeKey + code.ID, 0);
        }

        ResetEntireGame();
    }

    public bool IsCodeActive(string id)
    {
        // Only a stored value of 1 counts as redeemed.
        return EncryptedPlayerPrefs.GetInt(k_codeKey + id) == 1;
    }

    public bool ProcessRedeemableCode(string entredCode)
    {
        foreach (Redeemable code in RedeemableCodes)
        {
            // string.Compare here is case-sensitive and culture-aware; the first match is flagged,
            // saved and announced, and later entries are not checked.
            if (string.Compare(code.Code, entredCode) == 0)
            {
                EncryptedPlayerPrefs.SetInt(k_codeKey + code.ID, 1);
                EncryptedPlayerPrefs.Save();

                if (OnValidCodeEntered != null)
                {
                    OnValidCodeEntered(code.ID);
                }

                return true;
            }
        }

        // No code matched, so nothing is stored.
        return false;
    }

    public void SetActiveHelicopter(int index)
    {
        m_activeHelicopterIndex = index;
        // The stored value is capped at the last helicopter index, so index 7 with five
        // helicopters saves 4.
        EncryptedPlayerPrefs.SetInt(k_activeHelicopterKey, index >= Helicopters.Length ? Helicopters.Length - 1 : index);
        ProcessChallenges();
    }

    public bool SetActiveHelicopterToNextHelicopter()
    {
        // Walks forward, wrapping from the last index to 0, until an Available helicopter is
        // found; if the walk lands back on the start (e.g. active 1 is the only available one),
        // nothing is saved and false is returned.
        var startIndex = m_activeHelicopterIndex;

        do
        {
            m_activeHelicopterIndex++;
            if (m_activeHelicopterIndex >= Helicopters.Length)
            {
                m_activeHelicopterIndex = 0;
            }

        } while (!Helicopters[m_activeHelicopterIndex].Available);

        if (startIndex == m_activeHelicopterIndex)
        {
            return false;
        }

        // Only a real change is persisted and triggers a challenge rebuild.
        EncryptedPlayerPrefs.SetInt(k_activeHelicopterKey, m_activeHelicopterIndex);
        ProcessChallenges(); // the challenges are different for other helicopters

        return true;
    }

    public HelicopterDetails GetActiveHelicopter()
    {
        return Helicopters[m_activeHelicopterIndex];
    }

    public SpecialWeaponDetails GetSpecialWeapon(Unit unit)
    {
        // Linear search by UnitType that returns null when no entry matches.
        foreach (SpecialWeaponDetails swd in SpecialWeapons)
        {
            if (swd.UnitType == unit)
            {
                return swd;
            }
        }

        return null;
    }

    public void Upgrade(Unit unit, UnitPart part, UnitPartProperty property)
    {
        // Special-weapon units upgrade only their first matching entry and ActiveHelicopter
        // upgrades the current helicopter; any other unit changes nothing, though prefs are still
        // saved.
        switch (unit)
        {
            case Unit.PredatorMissile:
            case Unit.PrecisionAirstrike:
            case Unit.Warthog:
            case Unit.Reaper:
            case Unit.Emp:
                {
                    foreach (SpecialWeaponDetails swd in SpecialWeapons)
                    {
                        if (swd.UnitType == unit)
                        {
                            swd.Upgrade(part, property);
                            break;
                        }
                    }
                    break;
                }
            case Unit.ActiveHelicopter:
                {
                    Helicopters[m_activeHelicopterIndex].Upgrade(part, property);
                    break;
                }
        }

        EncryptedPlayerPrefs.Save();
    }

    public Level GetLevel(string scene)
    {
        // Unknown scene names give null rather than throwing.
        return m_levels.ContainsKey(scene) ? m_levels[scene] : null;
    }
    #endregion Public Methods

    [System.Serializable]
    public class Redeemable
    {
        public string ID;
        public string Code;
    }

    #region Private Methods
    private void ProcessChallenges()
    {
        // Rebuilt from scratch on each call: general challenges first, then the helicopter's, each
        // capped at ActiveChallengeAmount; e.g. with amount 2 and general challenges complete,
        // incomplete, incomplete, incomplete, the second and third are taken.
        m_activeChallenges.Clear();

        //Gather up to how many challenges that can exist for the game
        int amount = 0;

        //Gather general totals
        for (int i = 0; i < Challenges.Length; i++)
        {
            var challenge = Challenges[i];
            if (!challenge.IsComplete)
            {
                m_activeChallenges.Add(challenge);
                amount++;

                if (amount >= ActiveChallengeAmount)
                {
                    break;
                }
            }
        }

        amount = 0;

        //Gather challenges unique to the helicopter
        var helicopter = GetActiveHelicopter();
        for (int i = 0; i < helicopter.Challenges.Length; i++)
        {
            var challenge = helicopter.Challenges[i];

            //Add to active if incomplete
            if (!challenge.IsComplete)
            {
                m_activeChallenges.Add(challenge);
                amount++;

                if (amount >= ActiveChallengeAmount)
                {
                    break;
                }
            }
        }

        // The chosen challenges are logged in development builds only.
        if (Debug.isDebugBuild)
        {
            foreach (var item in m_activeChallenges)
            {
                Debug.Log("Active Challenge: " + item.Title);
            }
        }
    }
    #endregion Private Methods
}

[System.Serializable]
public class Level
{
    /// <summary>
    /// Keys are these prefixes plus Scene, so each level's records are stored separately.
    /// </summary>
    private const string k_levelScoreKey = "LevelScore";
    private const string k_levelTimeKey = "LevelTime";

    public string Scene;
    public string Title;
    public string Description;
    public int BestScore;
    public bool Locked = true;
    public TimeSpan BestTime;

    public Level()
    {
        Locked = false;
        BestScore = EncryptedPlayerPrefs.GetInt(k_levelScoreKey + Scene);

        // Times are stored as int milliseconds, so runs of up to about 24 days fit.
        BestTime = TimeSpan.FromMilliseconds(EncryptedPlayerPrefs.GetInt(k_levelTimeKey + Scene, (int)TimeSpan.Zero.TotalMilliseconds));
    }

    public void Process(int score , TimeSpan time)
    {
        // The score is stored only when it beats the saved one.
        var savedScore = EncryptedPlayerPrefs.GetInt(k_levelScoreKey + Scene);

        if (score > savedScore)
        {
            EncryptedPlayerPrefs.SetInt(k_levelScoreKey + Scene, score);
        }

        var savedTime = TimeSpan.FromMilliseconds(EncryptedPlayerPrefs.GetInt(k_levelTimeKey + Scene, (int)TimeSpan.Zero.TotalMilliseconds));

        // A saved time of zero means no run yet, so any time is stored; otherwise only a faster
        // run replaces it, e.g. saved 90000 ms and an 85 s run stores 85000.
        if (savedTime == TimeSpan.Zero || savedTime > time)
        {
            EncryptedPlayerPrefs.SetInt(k_levelTimeKey + Scene, (int)time.TotalMilliseconds);
        }
    }
}

[System.Serializable]
public class RedeemableCodeObject
{
    public string ID;
    public GameObject Reward;

    public void Process()
    {
        // Reward is active only while the code with this ID is redeemed; calling this again after
        // a code is entered updates it.
        Reward.SetActive(MonoGlobalSingleton<GameState>.Instance.IsCodeActive(ID));
    }
}
