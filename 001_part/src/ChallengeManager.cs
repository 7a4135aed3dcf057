/*
 * Declares two serializable enums for challenges: ChallengePeriod has Session and Total values,
 * and ChallengeType lists the kinds of challenge.
 */
using UnityEngine;

[System.Serializable]
public enum ChallengePeriod 
{
    Session,
    Total 
}

[System.Serializable]
public enum ChallengeType 
{
    Kill,
    DoubleKill,
    TripleKill,
    MultiKill,
    Travel,
    FullSpeedTravel,
    FinishingHealth,
    TimeSpent,
    MissionsStarted,
    MissionsFinished,
    IntelPickups,
    RadioTransmissions,
    TutorialsStarted,
    TutorialsFinished,
    FlaresUsed,
    FlaresHit,
    Landed,
    UnitUsed
}
