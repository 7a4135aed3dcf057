/*
 * Lazily created shared instance holding a trial-mode flag and two events. One is raised when the
 * flag actually changes; the other is raised by PurchaseFullGame for subscribers to carry out the
 * purchase.
 */
using UnityEngine;
using System;

public class NTTrial
{
    static NTTrial ms_instance;
    bool m_trialModeOn;

    public Action OnTrialModeStatusChanged;
    public Action OnPurchaseFullGame;

    public NTTrial()
    {
    }

    public static NTTrial Instance
    {
        get
        {
            if (ms_instance == null)
                ms_instance = new NTTrial();
            return ms_instance;
        }
    }

    public bool TrialModeOn
    {
        get
        {
            return m_trialModeOn;
        }
        set
        {
            // Assigning the current value again raises nothing.
            if (m_trialModeOn != value)
            {
                m_trialModeOn = value;
                if (OnTrialModeStatusChanged != null)
                    OnTrialModeStatusChanged();
            }
        }        
    }

    public void PurchaseFullGame()
    {
        if (OnPurchaseFullGame != null)
            OnPurchaseFullGame();
    }
}
