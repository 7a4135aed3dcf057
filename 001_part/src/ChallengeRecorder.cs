/*
 * Counts gameplay events during a session and, when asked, adds them to stored totals and reports
 * both to the active challenges. Start finds the helicopter and missions and hooks handlers onto
 * static events; each handler raises a counter, and kills are also queued. Update closes a
 * two-second kill window to tally double, triple and multi kills. Evaluate drains the kill queue,
 * runs each counter through ProcessChallengeType and saves once. Reset clears the session counters
 * but leaves stored totals alone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("ElnoTec/Managers/Challenge Recorder"), NTExposedClass("Challenge Recorder", "Do not use as component this is automatically placed")]
public class ChallengeRecorder : MonoBehaviour, IPausable
{
    private const float k_killTime = 2f; // two seconds to be a timed kill

    /// <summary>
    /// Prefix on every stored total key, so each counter has its own entry in the encrypted prefs.
    /// </summary>
    private const string k_challengeKey = "CR_";

    private Helicopter m_helicopter;
    private Mission[] m_missions;
    
    private bool m_paused;

    /// <summary>
    /// Deadline in game time for the current kill window; null means no window is open.
    /// </summary>
    private float? m_killTimer;

    /// <summary>
    /// Kills seen since the current window opened; they are tallied into double, triple or multi
    /// kills when the window closes.
    /// </summary>
    private int m_timedKills;

    private int m_missionsStarted;
    private int m_missionsFailed;
    private int m_missionsSucceded;

    private int m_landed;

    private int m_tutorialsStarted;
    private int m_tutorialsFinished;

    private int m_intelPickedUp;

    private int m_radioTransmissionDestroyed;
    private int m_hits;

    private int m_flares;
    private int m_flaresHit;

    private int m_empdEnemiesDestroyed;

    private int m_precisionAirstrikeKills;
    private int m_predatorMissileKills;
    private int m_warthogKills;
    private int m_reaperKills;

    private int m_helicopterMiniGunKills;
    private int m_helicopterMissileKills;
    private int m_helicopterKills;

    private int m_doubleKills;
    private int m_tripleKills;
    private int m_multiKills;

    private int m_nightVisionKills;

    private int m_empsUsed;
    private int m_precisionAirstrikeUsed;
    private int m_predatorMissileUsed;
    private int m_warthogUsed;
    private int m_reaperUsed;

    /// <summary>
    /// Each destroyed Destructible is queued so Evaluate can group kills by challenge key; Evaluate
    /// empties the queue.
    /// </summary>
    private Queue<Destructible> m_kills = new Queue<Destructible>();

    private void Start()
    {
        m_helicopter = FindObjectOfType<Helicopter>();
        m_missions = FindObjectsOfType<Mission>();

        // These events are static, so the handlers stay attached until OnDestroy removes them.
        Mission.OnMissionStarted += MissionStartedEvent;
        Mission.OnMissionSucceeded += MissionSucceededEvent;
        Mission.OnMissionFailed += MissionFailedEvent;

        LandingZone.OnHelicopterLanded += LandingZoneHelicopterLandedEvent;

        Tutorial.OnTutorialStarted += TutorialStartedEvent;
        Tutorial.OnTutorialFinished += TutorialFinishedEvent;

        IntelMarker.OnPickup += IntelPickupEvent;

        RadioTransmission.OnDestroyed += RadioTransmissionDestroyedEvent;

        Helicopter.OnHit += HelicopterHitEvent;
        Helicopter.OnFiredFlares += HelicopterFiredFlaresEvent;

        Flares.OnFlareHit += FlaresFlareHitEvent;

        Destructible.OnDestructibleDestroyed += DestructibleDestroyedEvent;

        GameplayManager.OnSpecialWeaponUsed += SpecialWeaponUsedEvent;
    }

    private void OnDestroy()
    {
        // Without this, the static events would keep calling handlers on a destroyed component.
        Mission.OnMissionStarted -= MissionStartedEvent;
        Mission.OnMissionSucceeded -= MissionSucceededEvent;
        Mission.OnMissionFailed -= MissionFailedEvent;
        
        LandingZone.OnHelicopterLanded -= LandingZoneHelicopterLandedEvent;

        Tutorial.OnTutorialStarted -= TutorialStartedEvent;
        Tutorial.OnTutorialFinished -= TutorialFinishedEvent;
        
        IntelMarker.OnPickup -= IntelPickupEvent;

        RadioTransmission.OnDestroyed -= RadioTransmissionDestroyedEvent;
        
        Helicopter.OnHit -= HelicopterHitEvent;
        Helicopter.OnFiredFlares -= HelicopterFiredFlaresEvent;
        
        Flares.OnFlareHit -= FlaresFlareHitEvent;
        
        Destructible.OnDestructibleDestroyed -= DestructibleDestroyedEvent;
        
        GameplayManager.OnSpecialWeaponUsed -= SpecialWeaponUsedEvent;
    }

    /// <summary>
    /// Only session counters and the kill queue are cleared; totals already written to prefs
    /// remain.
    /// </summary>
    public void Reset()
    {
        // other stuff
        m_killTimer = null;
        m_timedKills = 0;

        m_missionsStarted = 0;
        m_missionsFailed = 0;
        m_missionsSucceded = 0;
        
        m_landed = 0;
        
        m_tutorialsStarted = 0;
        m_tutorialsFinished = 0;
        
        m_intelPickedUp = 0;

        m_radioTransmissionDestroyed = 0;
        m_hits = 0;

        // flares and emp record
        m_flares = 0;
        m_flaresHit = 0;

        m_empdEnemiesDestroyed = 0;

        // units used
        m_empsUsed = 0;
        m_precisionAirstrikeUsed = 0;
        m_predatorMissileUsed = 0;
        m_warthogUsed = 0;
        m_reaperUsed = 0;

        // unit kills
        m_precisionAirstrikeKills = 0;
        m_predatorMissileKills = 0;
        m_warthogKills = 0;
        m_reaperKills = 0;

        // helicopter kills
        m_helicopterMiniGunKills = 0;
        m_helicopterMissileKills = 0;
        m_helicopterKills = 0;

        // end of match stats
        m_doubleKills = 0;
        m_tripleKills = 0;
        m_multiKills = 0;

        m_nightVisionKills = 0;

        m_kills.Clear();
    }

    private void Update()
    {
        if (m_paused)
        {
            // While paused, the deadline moves forward by each frame's time, so a pause does not
            // use up the kill window.
            if (m_killTimer.HasValue) m_killTimer += Time.deltaTime;
            return;
        }

        // The first kill sets the deadline and later kills do not extend it, so only kills within
        // two seconds of that first kill count together.
        if (m_killTimer.HasValue && m_killTimer.Value < Time.time)
        {
            // The tallies overlap. Four or more kills add to both multi and triple kills, three
            // add only to triple, two only to double, and one adds to none.
            if (m_timedKills > 3) m_multiKills++;
            if (m_timedKills > 2) m_tripleKills++;
            if (m_timedKills == 2) m_doubleKills++;
            
            m_killTimer = null;
            m_timedKills = 0;
        }
    }

    public void Evaluate()
    {
        Challenge[] activeChallenges = GameState.Instance.ActiveChallenges;

        // The total is read before the loop drains the queue, so it includes kills whose
        // Destructible has no challenge key.
        var totalKills = m_kills.Count;
        var kills = new Dictionary<string, int>();

        // Draining the queue means a second Evaluate sees no queued kills until more are
        // destroyed. Kills without a challenge key are left out of the per-key counts.
        while (m_kills.Count > 0)
        {
            var k = m_kills.Dequeue();

            if (string.IsNullOrEmpty(k.ChallengeKey)) continue;

            if (kills.ContainsKey(k.ChallengeKey))
            {
                kills[k.ChallengeKey]++;
            }
            else
            {
                kills.Add(k.ChallengeKey, 1);
            }
        }

        foreach (var killPair in kills)
        {
            // Each challenge key has its own stored total; a key K is stored under CR_UnitK.
            ProcessChallengeType(ref activeChallenges, ChallengeType.Kill, Unit.NA, killPair.Value, "Unit", killPair.Key);
        }

        // general kills
        ProcessChallengeType(ref activeChallenges, ChallengeType.Kill, Unit.NA, totalKills, "TotalKills");

        // multi kills
        ProcessChallengeType(ref activeChallenges, ChallengeType.DoubleKill, Unit.NA, m_doubleKills, "DoubleKills");
        ProcessChallengeType(ref activeChallenges, ChallengeType.TripleKill, Unit.NA, m_tripleKills, "TripleKills");
        ProcessChallengeType(ref activeChallenges, ChallengeType.MultiKill, Unit.NA, m_multiKills, "MultiKills");

        // unit kills
        ProcessChallengeType(ref activeChallenges, ChallengeType.Kill, Unit.PredatorMissile, m_predatorMissileKills, "PredatorKill");
        ProcessChallengeType(ref activeChallenges, ChallengeType.Kill, Unit.PrecisionAirstrike, m_precisionAirstrikeKills, "AirstrikeKill");
        ProcessChallengeType(ref activeChallenges, ChallengeType.Kill, Unit.Reaper, m_reaperKills, "ReaperKill");
        ProcessChallengeType(ref activeChallenges, ChallengeType.Kill, Unit.Warthog, m_warthogKills, "WarthogKill");
        ProcessChallengeType(ref activeChallenges, ChallengeType.Kill, Unit.Emp, m_empdEnemiesDestroyed, "EmpdKill");

        // unit used
        ProcessChallengeType(ref activeChallenges, ChallengeType.UnitUsed, Unit.Emp, m_empsUsed, "Emps");
        ProcessChallengeType(ref activeChallenges, ChallengeType.UnitUsed, Unit.PredatorMissile, m_predatorMissileUsed, "Predators");
        ProcessChallengeType(ref activeChallenges, ChallengeType.UnitUsed, Unit.PrecisionAirstrike, m_precisionAirstrikeUsed, "Airstrike");
        ProcessChallengeType(ref activeChallenges, ChallengeType.UnitUsed, Unit.Warthog, m_warthogUsed, "Warthog");
        ProcessChallengeType(ref activeChallenges, ChallengeType.UnitUsed, Unit.Reaper, m_reaperUsed, "Reaper");

        // mission stuff
        
        ProcessChallengeType(ref activeChallenges, ChallengeType.Travel, Unit.NA, (int)m_helicopter.DistanceTravelled, "Travel");
        ProcessChallengeType(ref activeChallenges, ChallengeType.FullSpeedTravel, Unit.NA, (int)m_helicopter.DistanceTravelledAtFullSpeed, "FullSpeedTravel");

        ProcessChallengeType(ref activeChallenges, ChallengeType.FinishingHealth, Unit.NA, m_helicopter.Health, "Health");

        ProcessChallengeType(ref activeChallenges, ChallengeType.TimeSpent, Unit.NA, (int)GameplayManager.PlayingTime, "PlayingTime");

        // mission types
        var missionTypes = new Dictionary<Mission.GameType, int>();
        foreach (var m in m_missions)
        {
            if (missionTypes.ContainsKey(m.GameplayType))
            {
                missionTypes[m.GameplayType]++;
            }
            else
            {
                missionTypes.Add(m.GameplayType, 1);
            }
        }
        foreach (var kp in missionTypes)
        {
            ProcessChallengeType(ref activeChallenges, ChallengeType.MissionsStarted, Unit.NA, kp.Value, "MissStart", kp.Key.ToString());
            ProcessChallengeType(ref activeChallenges, ChallengeType.MissionsFinished, Unit.NA, kp.Value, "MissFinish", kp.Key.ToString());
        }
        
        ProcessChallengeType(ref activeChallenges, ChallengeType.MissionsStarted, Unit.NA, m_missionsStarted, "MissStart");
        ProcessChallengeType(ref activeChallenges, ChallengeType.MissionsFinished, Unit.NA, m_missionsSucceded, "MissFinish");

        ProcessChallengeType(ref activeChallenges, ChallengeType.IntelPickups, Unit.NA, m_intelPickedUp, "Intel");
        ProcessChallengeType(ref activeChallenges, ChallengeType.RadioTransmissions, Unit.NA, m_radioTransmissionDestroyed, "Radio");

        // tutorial stuff
        
        ProcessChallengeType(ref activeChallenges, ChallengeType.TutorialsStarted, Unit.NA, m_tutorialsStarted, "TutStart");
        ProcessChallengeType(ref activeChallenges, ChallengeType.TutorialsFinished, Unit.NA, m_tutorialsFinished, "TutFinish");

        // other stuff
        
        ProcessChallengeType(ref activeChallenges, ChallengeType.Landed, Unit.NA, m_landed, "Landed");
        ProcessChallengeType(ref activeChallenges, ChallengeType.FlaresUsed, Unit.NA, m_flares, "Flares");
        ProcessChallengeType(ref activeChallenges, ChallengeType.FlaresHit, Unit.NA, m_flaresHit, "FlaresHit");

        // One save after all totals are set.
        EncryptedPlayerPrefs.Save();
    }

    /// <summary>
    /// Builds the prefs key, adds the session amount to the stored total, and passes both to every
    /// active challenge along with the optional key. For example, amount 3 with a stored 10 under
    /// CR_Flares gives each challenge 3 and 13, and 13 is stored back.
    /// </summary>
    private void ProcessChallengeType(ref Challenge[] activeChallenges, ChallengeType typeOfChallenge, Unit typeOfUnit, int amount, string playerPrefKey, string key = null)
    {
        // The optional key is added only when present, so MissStart alone and MissStart plus a
        // mission type name are separate totals.
        playerPrefKey = k_challengeKey + playerPrefKey + (string.IsNullOrEmpty(key) ? string.Empty : key);

        int pEntry = amount + EncryptedPlayerPrefs.GetInt(playerPrefKey, 0);

        foreach (var challenge in activeChallenges)
        {
            challenge.Evaluate(typeOfChallenge, typeOfUnit, amount, pEntry, key);
        }

        EncryptedPlayerPrefs.SetInt(playerPrefKey, pEntry, false);
    }

    private void HelicopterHitEvent(int value, int affectValue)
    {
        m_hits++;
    }

    private void HelicopterFiredFlaresEvent(Vector3 position)
    {
        m_flares++;
    }

    private void FlaresFlareHitEvent()
    {
        m_flaresHit++;
    }

    /// <summary>
    /// Units other than these five are ignored.
    /// </summary>
    private void SpecialWeaponUsedEvent(Unit unitType)
    {
        switch (unitType)
        {
            case Unit.Emp:
                m_empsUsed++;
                break;
            case Unit.PrecisionAirstrike:
                m_precisionAirstrikeUsed++;
                break;
            case Unit.PredatorMissile:
                m_predatorMissileUsed++;
                break;
            case Unit.Warthog:
                m_warthogUsed++;
                break;
            case Unit.Reaper:
                m_reaperUsed++;
                break;
        }
    }

    private void DestructibleDestroyedEvent(Destructible destructible, Unit unit, WeaponType weaponType, bool empd)
    {
        m_kills.Enqueue(destructible);

        // Only the first kill of a window sets the deadline, two seconds from now.
        if (m_killTimer == null)
        {
            m_killTimer = Time.time + k_killTime;
        }
        m_timedKills++;

        // One kill can raise several counters: the night counter, the EMP counter and the counter
        // for the unit that made the kill.
        if (GameplayManager.IsNightTime) m_nightVisionKills++;

        if (empd) m_empdEnemiesDestroyed++;
        switch (unit)
        {
            case Unit.ActiveHelicopter:
                // Helicopter kills are split by weapon: particle weapons count as minigun kills
                // and projectiles as missile kills. Every helicopter kill also raises the overall
                // helicopter count.
                if (weaponType == WeaponType.Particle) m_helicopterMiniGunKills++;
                else if (weaponType == WeaponType.Projectile) m_helicopterMissileKills++;
                m_helicopterKills++;
                break;
            case Unit.PrecisionAirstrike:
                m_precisionAirstrikeKills++;
                break;
            case Unit.PredatorMissile:
                m_predatorMissileKills++;
                break;
            case Unit.Warthog:
                m_warthogKills++;
                break;
            case Unit.Reaper:
                m_reaperKills++;
                break;
        }
    }

    private void TutorialStartedEvent(Tutorial tutorial)
    {
        m_tutorialsStarted++;
    }

    private void TutorialFinishedEvent(Tutorial tutorial)
    {
        m_tutorialsFinished++;
    }

    private void MissionStartedEvent(Mission mission)
    {
        m_missionsStarted++;
    }

    private void MissionSucceededEvent(Mission mission)
    {
        m_missionsSucceded++;
    }

    private void MissionFailedEvent(Mission mission)
    {
        m_missionsFailed++;
    }

    private void LandingZoneHelicopterLandedEvent(Provision provision, bool isBase)
    {
        m_landed++;
    }

    private void IntelPickupEvent()
    {
        m_intelPickedUp++;
    }

    private void RadioTransmissionDestroyedEvent()
    {
        m_radioTransmissionDestroyed++;
    }

    /// <summary>
    /// Pausing only freezes the kill window in Update; the event handlers still count while paused.
    /// </summary>
    public void Pause()
    {
        m_paused = true;
    }

    public void Resume()
    {
        m_paused = false;
    }

    public void Slow(float factor)
    {

    }
}
