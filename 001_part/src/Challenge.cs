/*
 * Tracks one player challenge whose completion flag and progress count are stored in
 * EncryptedPlayerPrefs, under keys made of a constant prefix plus an id built from Title. Evaluate
 * receives an event's type, unit, per-round amount and running total, and filters out non-matching
 * events first. Period then picks which amount is compared with the target Amount. Reaching the
 * target stores the flag, raises OnChallengeCompleted and applies the reward upgrade through
 * GameState; falling short stores that amount as progress.
 */
using System;
using UnityEngine;

[Serializable]
public class Challenge
{
    private const string k_challengeKey = "Challenge";
    private const string k_challengeProgressKey = "ChallProg";
    private string m_id = string.Empty;
    /// <summary>
    /// Null until the first read of IsComplete, then cached, so later external changes to the
    /// stored flag are not seen.
    /// </summary>
    private bool? m_complete;
    public string Title;
    public string Description;
    public ChallengePeriod Period;
    public ChallengeType TypeOfChallenge;
    public string Key;
    public Unit TypeOfUnit = Unit.NA;
    public int Amount = 1;
    public UnitPart PartRewarded;
    public UnitPartProperty PropertyRewarded;
    public Unit UnitRewarded = Unit.ActiveHelicopter;

    public static Action OnChallengeCompleted;

    public float Percentage
    {
        get
        {
            SetId();

            // Stored progress divided by the target, e.g. progress 3 with Amount 5 gives 0.6.
            return (float)EncryptedPlayerPrefs.GetInt(k_challengeProgressKey + m_id, 0) / (float)Amount;
        }
    }

    public int Progress
    {
        get
        {
            SetId();

            return EncryptedPlayerPrefs.GetInt(k_challengeProgressKey + m_id, 0);
        }
    }

    public bool IsComplete
    {
        get
        {
            SetId();

            if (!m_complete.HasValue)
            {
                m_complete = EncryptedPlayerPrefs.GetInt(k_challengeKey + m_id, 0) == 1;
            }

            return m_complete.Value;
        }
    }

    /// <summary>
    /// Builds the id once, on first use, and reuses it afterwards, so a later change to Title does
    /// not change the storage keys.
    /// </summary>
    private void SetId()
    {
        if (!string.IsNullOrEmpty(m_id))
        {
            return;
        }

        // Spaces, colons and dots become underscores, e.g. "Win: Lvl 2." becomes "Win__Lvl_2_".
        m_id = Title;
        m_id = m_id.Replace(' ', '_');
        m_id = m_id.Replace(':', '_');
        m_id = m_id.Replace('.', '_');
    }

    public void Reset()
    {
        SetId();

        // Only the completion flag is cleared; the stored progress value is left as it was.
        m_complete = false;

        EncryptedPlayerPrefs.SetInt(k_challengeKey + m_id, 0, false);
    }

    /// <summary>
    /// Evaluates the challenge.
    /// </summary>
    /// <param name="typeOfChallenge">Type of challenge.</param>
    /// <param name="typeOfUnit">Type of unit.</param>
    /// <param name="amount">Amount in round (per game).</param>
    /// <param name="totalAmount">Total amount - increments connected to Total type challenges.</param>
    /// <param name="key">Key to see if a challenges should be evaluated.</param>
    public bool Evaluate(ChallengeType typeOfChallenge, Unit typeOfUnit, int amount, int totalAmount, string key = null)
    {
        if (IsComplete)
        {
            return false;
        }
        if (typeOfChallenge != TypeOfChallenge)
        {
            return false;
        }
        // The unit filter applies only when TypeOfUnit is neither NA nor the enum's zero value;
        // otherwise any unit matches.
        if (TypeOfUnit != Unit.NA && TypeOfUnit != 0 && typeOfUnit != TypeOfUnit)
        {
            return false;
        }
        // Either both keys are empty, or both are present and compare equal; a key on only one
        // side rejects the event.
        if (!string.IsNullOrEmpty(Key))
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }
            if (string.Compare(key, Key) != 0)
            {
                return false;
            }
        }
        else if (!string.IsNullOrEmpty(key))
        {
            return false;
        }

        SetId();

        // Session challenges test the single-round amount; Total challenges test the accumulated
        // total.
        if (Period == ChallengePeriod.Session)
        {
            if (amount >= Amount)
            {
                m_complete = true;
                EncryptedPlayerPrefs.SetInt(k_challengeKey + m_id, 1, false);
                EncryptedPlayerPrefs.Save();

                if (OnChallengeCompleted != null)
                {
                    OnChallengeCompleted();
                }

                Debug.Log("Challenge completed: " + Title);

                MonoGlobalSingleton<GameState>.Instance.Upgrade(UnitRewarded, PartRewarded, PropertyRewarded);

                return true;
            }
            else
            {
                // Progress is overwritten rather than added to, so it shows the latest amount, not
                // the best one.
                EncryptedPlayerPrefs.SetInt(k_challengeProgressKey + m_id, (int)amount, false);
                EncryptedPlayerPrefs.Save();
            }
        }
        else if (Period == ChallengePeriod.Total)
        {
            if (totalAmount >= Amount)
            {
                m_complete = true;
                EncryptedPlayerPrefs.SetInt(k_challengeKey + m_id, 1, false);
                EncryptedPlayerPrefs.Save();

                if (OnChallengeCompleted != null)
                {
                    OnChallengeCompleted();
                }

                Debug.Log("Challenge completed: " + Title);

                MonoGlobalSingleton<GameState>.Instance.Upgrade(UnitRewarded, PartRewarded, PropertyRewarded);

                return true;
            }
            else
            {
                EncryptedPlayerPrefs.SetInt(k_challengeProgressKey + m_id, (int)totalAmount, false);
                EncryptedPlayerPrefs.Save();
            }
        }

        return false;
    }
}
