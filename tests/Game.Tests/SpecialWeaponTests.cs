// Kill-streak special weapons, challenges and upgrades, played in the Player's Mission01 (a development build:
// keypad plus adds a kill, N destroys every enemy, K the current mission's targets, C crashes the helicopter).
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SpecialWeaponTests
{
    /// Mission01 started by the first tap, the helicopter still on the base pad.
    private static PlayerHarness Level()
    {
        PlayerHarness player = new PlayerHarness(LevelScenes.Mission1, true);
        player.Do("touch 640 360\nlift\nwait 1");
        return player;
    }

    private static string Kills(int count)
    {
        // One key KeypadPlus line per kill, each ending in a newline so more commands can follow
        // directly. Kills(2) is two such lines and Kills(0) an empty string.
        string keys = "";
        for (int i = 0; i < count; ++i)
        {
            keys += "key KeypadPlus\n";
        }
        return keys;
    }

    /// A tap on the ground point as the current camera shows it.
    private static string TapOn(Vector3 ground)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(ground);
        // Coordinates are cut to whole pixels and not clamped. The trailing newline lets further
        // commands be appended.
        return "touch " + (int)screen.x + " " + (int)screen.y + "\nlift\n";
    }

    /// Holds the pointer on the ground point until the helicopter is within reach of it, then lets it glide to a stop.
    private static void FlyTo(PlayerHarness player, Vector3 ground, float reach)
    {
        Transform helicopter = UnityEngine.Object.FindObjectOfType<Helicopter>().transform;
        string press = "touch ";
        // At most 600 steps of 0.03 seconds, about 18 seconds. Distance is measured across the
        // ground only, with the helicopter's height dropped.
        for (int frame = 0; frame < 600 && Vector3.Distance(new Vector3(helicopter.position.x, 0f, helicopter.position.z), ground) > reach; ++frame)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(ground);
            // The first step presses the pointer; later steps drag it to the point's current
            // screen position as the camera moves.
            player.Do(press + (int)screen.x + " " + (int)screen.y + "\nwait 0.03");
            press = "drag ";
        }
        // If the helicopter starts within reach, the loop never runs and only the lift and the
        // two-second glide are sent.
        player.Do("lift\nwait 2");
    }

    private static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    private static AudioSource Sound(string weapon, string clip)
    {
        foreach (AudioSource source in GameObject.Find(weapon).GetComponentsInChildren<AudioSource>())
        {
            // Takes the first child source whose clip name begins with the given name and a space,
            // so Warthog does not match a clip named WarthogEngine. Returns null when none
            // matches.
            if (source.clip.name.StartsWith(clip + " "))
            {
                return source;
            }
        }
        return null;
    }

    /// Records who destroyed what while the action runs.
    private static Dictionary<string, Unit> Destroyed(Action action)
    {
        Dictionary<string, Unit> destroyed = new Dictionary<string, Unit>();
        // Keyed by object name, so a second destruction under the same name keeps the later unit.
        Action<Destructible, Unit, WeaponType, bool> record = (destructible, unit, weapon, empd) => destroyed[destructible.name] = unit;
        Destructible.OnDestructibleDestroyed += record;
        try
        {
            action();
        }
        finally
        {
            // Unsubscribing in finally keeps the handler off the static event even when the action
            // throws, so it cannot record into a later test.
            Destructible.OnDestructibleDestroyed -= record;
        }
        return destroyed;
    }

    [Fact]
    public void TheSecondKillUnlocksThePredatorWithItsReadySound()
    {
        Engine.Reset();
        using (PlayerHarness player = Level())
        {
            AudioSource ready = Sound("Predator", "PredatorReady");
            // Before any kill the button is not found, as GameObject.Find returns only active
            // objects.
            Assert.Null(GameObject.Find("SpecialButton_Predator"));
            // After one kill the button exists but its collider is off, and the harness reports
            // the click as not clickable instead of pressing it.
            string output = player.Do(Kills(1) + "click SpecialButton_Predator\nwait 1");
            Assert.Contains("Not clickable (collider off): SpecialButton_Predator", output);
            Assert.False(ready.isPlaying);
            Assert.Equal("Main Camera", Camera.main.name);

            // The second kill enables the predator alone: the airstrike button stays disabled and
            // the warthog button is still inactive.
            player.Do(Kills(1));

            Assert.True(ready.isPlaying);
            Assert.True(GameObject.Find("SpecialButton_Predator").GetComponent<Collider>().enabled);
            Assert.False(GameObject.Find("SpecialButton_Airstrike").GetComponent<Collider>().enabled);
            Assert.Null(GameObject.Find("SpecialButton_Warthog"));
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void LaunchAfterTheKillCameraTakesTheViewAndInputUntilTheWeaponIsExitedWhichKeepsTheStreak()
    {
        Engine.Reset();
        using (PlayerHarness player = Level())
        {
            GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
            Helicopter helicopter = UnityEngine.Object.FindObjectOfType<Helicopter>();
            Camera main = Camera.main;
            // N destroys the enemies, and the three-second wait lets the kill camera finish before
            // the airstrike is launched. The touch that follows goes to the weapon, so the
            // helicopter stays landed.
            player.Do("key N\nwait 3\nclick SpecialButton_Airstrike\nwait 1\ntouch 640 200\nwait 1\nlift");

            Assert.Equal("WeaponCamera", Camera.main.name);
            Assert.False(main.enabled);
            Assert.NotNull(GameObject.Find("AirstrikeHeader"));
            Assert.Equal(manager.SlowMoFactor, GameplayManager.SlowMotionFactor);
            Assert.Equal(FlyingState.Landed, helicopter.FlyingStatus);

            // After exiting, the same touch lifts the helicopter off and the airstrike button
            // stays enabled, so leaving without firing keeps the streak.
            player.Do("click SatelliteExitButton\nwait 1\ntouch 640 200\nwait 1\nlift");

            Assert.Same(main, Camera.main);
            Assert.Null(GameObject.Find("AirstrikeHeader"));
            Assert.Null(GameplayManager.SlowMotionFactor);
            Assert.NotEqual(FlyingState.Landed, helicopter.FlyingStatus);
            Assert.True(GameObject.Find("SpecialButton_Airstrike").GetComponent<Collider>().enabled);
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void TheEmpFreezesFriendsAndFoesForItsLength()
    {
        Engine.Reset();
        using (PlayerHarness player = Level())
        {
            float length = UnityEngine.Object.FindObjectOfType<EMP>().Length;
            Destructible depot = Find<Destructible>("Depot");
            Destructible launcher = Find<Destructible>("MissileLauncher");
            // One kill is enough for the EMP. The effect is checked 0.3 seconds before its length
            // runs out and 0.3 seconds after; with a length of 5, that is at 4.7 and 5.3 seconds.
            player.Do(Kills(1) + "click SpecialButton_EMP\nwait " + (length - 0.3f));
            Assert.True(depot.Empd);
            Assert.True(launcher.Empd);

            player.Do("wait 0.6");

            Assert.False(depot.Empd);
            Assert.False(launcher.Empd);
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void PauseAndResumeCarryOnTheEmpSound()
    {
        Engine.Reset();
        using (PlayerHarness player = Level())
        {
            AudioSource electric = Sound("EMP", "Electric");
            // The sound is checked one second into a pause started 0.3 seconds after launch, and
            // again 0.2 seconds after the second P resumes play.
            player.Do(Kills(1) + "click SpecialButton_EMP\nwait 0.3\nkey P\nwait 1");
            Assert.False(electric.isPlaying);

            player.Do("key P\nwait 0.2");

            Assert.True(electric.isPlaying);
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void APredatorTapDestroysWhatIsInItsRadiusThenTheViewComesBackAndTheStreakIsCleared()
    {
        Engine.Reset();
        using (PlayerHarness player = Level())
        {
            Camera main = Camera.main;
            Destructible guard = Find<Destructible>("IntelGuard");
            player.Do(Kills(2) + "click SpecialButton_Predator\nwait 1");
            // The tap lands 2 units along negative x from the guard. Only destructions during the
            // tap and the four seconds after it are recorded.
            Dictionary<string, Unit> destroyed = Destroyed(() => player.Do(TapOn(guard.transform.position + new Vector3(-2f, 0f, 0f)) + "wait 4"));

            Assert.Equal(Unit.PredatorMissile, destroyed["IntelGuard"]);
            // Single means the guard is the only object destroyed by the strike.
            Assert.Single(destroyed);
            Assert.Same(main, Camera.main);
            Assert.Null(GameplayManager.SlowMotionFactor);
            Assert.Null(GameObject.Find("PredatorHeader"));
            // The predator button is gone and the EMP button disabled, showing the two-kill streak
            // has been spent.
            Assert.Null(GameObject.Find("SpecialButton_Predator"));
            Assert.False(GameObject.Find("SpecialButton_EMP").GetComponent<Collider>().enabled);
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void TheAirstrikeWaitsForItsTargetsThenBombsEachOnASortie()
    {
        Engine.Reset();
        using (PlayerHarness player = Level())
        {
            PrecisionAirstrike airstrike = UnityEngine.Object.FindObjectOfType<PrecisionAirstrike>();
            Destructible guard = Find<Destructible>("IntelGuard");
            Assert.Equal(2, airstrike.Number);
            // With Number at 2, tapping the guard marks one target and the airstrike does not
            // start. The second tap at (0, 0, 8) is expected to set it running at height 6.
            player.Do(Kills(3) + "click SpecialButton_Airstrike\nwait 1\n" + TapOn(guard.transform.position) + "wait 2");
            Assert.True(guard.Damagable);
            Assert.False(airstrike.IsRunning());

            player.Do(TapOn(new Vector3(0f, 0f, 8f)) + "wait 1");
            Assert.True(airstrike.IsRunning());
            Assert.Equal(6f, airstrike.transform.position.y, 3);
            Dictionary<string, Unit> destroyed = Destroyed(() => player.Do("wait 8"));

            Assert.Equal(Unit.PrecisionAirstrike, destroyed["IntelGuard"]);
            Assert.False(airstrike.IsRunning());
            Assert.Equal("Main Camera", Camera.main.name);
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void TheWarthogStrafesTheLineDrawnFromItsStartToItsEnd()
    {
        Engine.Reset();
        using (PlayerHarness player = Level())
        {
            Warthog warthog = UnityEngine.Object.FindObjectOfType<Warthog>();
            Destructible guard = Find<Destructible>("IntelGuard");
            player.Do(Kills(4) + "click SpecialButton_Warthog\nwait 1");
            // The drawn line is a touch at (0, 0, 8) held 0.5 seconds, then a drag to the guard.
            // Replace turns the second TapOn's touch into a drag and keeps its closing lift.
            string draw = TapOn(new Vector3(0f, 0f, 8f)).Replace("lift\n", "wait 0.5\n") + TapOn(guard.transform.position).Replace("touch", "drag");
            // A one-second pause and resume follows, so the strafe and its sound must carry on
            // after a pause.
            player.Do(draw + "key P\nwait 1\nkey P\nwait 0.2");
            Assert.True(warthog.IsRunning());
            Assert.True(Sound("Warthog", "Warthog").isPlaying);

            Dictionary<string, Unit> destroyed = Destroyed(() => player.Do("wait 4"));

            Assert.Equal(Unit.Warthog, destroyed["IntelGuard"]);
            // The friendly depot must keep its full health through the strafe.
            Assert.Equal(LevelPrefabs.FriendlyHealth, Find<Destructible>("Depot").Health);
            Assert.False(warthog.IsRunning());
            Assert.Equal("Main Camera", Camera.main.name);
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void TheReaperStrikesTheEnemiesInTheHelicoptersZoneOneAfterAnotherReloadTimeApart()
    {
        Engine.Reset();
        using (PlayerHarness player = Level())
        {
            Reaper reaper = UnityEngine.Object.FindObjectOfType<Reaper>();
            // The helicopter is brought within 9 ground units of (2, 0, 20.5), where its detection
            // zone must cover both the anti-aircraft gun and the missile launcher.
            FlyTo(player, new Vector3(2f, 0f, 20.5f), 9f);
            Bounds zone = UnityEngine.Object.FindObjectOfType<Helicopter>().transform.Find("DetectionZone").GetComponent<Collider>().bounds;
            Assert.True(zone.Contains(Find<Destructible>("AntiAircraftGun").TargetPosition) && zone.Contains(Find<Destructible>("MissileLauncher").TargetPosition), zone.ToString());
            List<float> strikes = new List<float>();
            // Reaper kills record their time and any other destruction records -1, which would
            // break both the count and the gap check.
            Action<Destructible, Unit, WeaponType, bool> record = (destructible, unit, weapon, empd) => strikes.Add(unit == Unit.Reaper ? Time.time : -1f);
            Destructible.OnDestructibleDestroyed += record;
            try
            {
                player.Do(Kills(5) + "click SpecialButton_Reaper\nwait 1");
                Assert.True(Camera.main.GetComponent<Vision>().enabled);
                // Five kills launch the Reaper, whose Vision effect is on while it runs. Waiting
                // one Period is expected to cover both strikes.
                player.Do("wait " + reaper.Period);
            }
            finally
            {
                Destructible.OnDestructibleDestroyed -= record;
            }

            Assert.Equal(2, strikes.Count);
            // The two strikes must be one ReloadTime apart, up to 0.5 seconds late; with a
            // ReloadTime of 2, the gap must be 2 to 2.5 seconds.
            Assert.InRange(strikes[1] - strikes[0], reaper.ReloadTime, reaper.ReloadTime + 0.5f);
            Assert.False(Camera.main.GetComponent<Vision>().enabled);
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void ACompletedChallengeUpgradesItsUnitWhenTheNextLevelStartsAndTheNextChallengeTakesItsPlace()
    {
        Engine.Reset();
        using (PlayerHarness player = Level())
        {
            // N destroys enough enemies to complete Destroy 5 enemies, and C then crashes the
            // helicopter, ending the level in game over.
            player.Do("key N\nwait 4\nkey C\nwait 6");
            Assert.Equal(GameStatus.GameOver, UnityEngine.Object.FindObjectOfType<GameplayManager>().Status);
            Assert.Contains("Challenge completed: Destroy 5 enemies", player.Logs);
            Assert.Equal(1, EncryptedPlayerPrefs.GetInt("ChallengeDestroy_5_enemies", 0));
            Assert.Contains(GameState.Instance.ActiveChallenges, challenge => challenge.Title == "Finish a Destroy mission");
            // The upgrade is not applied in the level that earned it; accuracy stays 0.6 until the
            // scene is loaded again.
            Assert.Equal(0.6f, Find<ParticleWeapon>("PrimaryWeapon").Accuracy);

            Engine.LoadScene(LevelScenes.Mission1);
            // On reload, accuracy rises to 0.7 and the predator missile does 150 damage.
            Assert.Equal(0.7f, Find<ParticleWeapon>("PrimaryWeapon").Accuracy);
            Assert.Equal(150, UnityEngine.Object.FindObjectOfType<PredatorMissile>().Damage);
            // K completes the Destroy mission's targets, which completes the challenge that took
            // the first one's place. The next load raises the missile's damage to 200.
            player.Do("touch 640 360\nlift\nwait 1\nkey K\nwait 2");
            Assert.Contains("Challenge completed: Finish a Destroy mission", player.Logs);

            Engine.LoadScene(LevelScenes.Mission1);
            Assert.Equal(200, UnityEngine.Object.FindObjectOfType<PredatorMissile>().Damage);
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void AChallengeReadsItsOwnSavedProgressInALaterSession()
    {
        Engine.Reset();
        Challenge landings = new Challenge { Title = "Land 3 times", TypeOfChallenge = ChallengeType.Landed, Period = ChallengePeriod.Total, Amount = 3 };
        // Evaluate reports 2 toward an amount of 3, which does not complete the challenge but
        // saves its progress.
        Assert.False(landings.Evaluate(ChallengeType.Landed, Unit.NA, 0, 2));

        Challenge later = new Challenge { Title = "Land 3 times", Amount = 3 };
        // A new instance with only the same title and amount reads that progress back as 2 without
        // the first object, and its percentage is 2/3.
        Assert.Equal(2, later.Progress);
        Assert.Equal(2f / 3f, later.Percentage);
    }

    [Fact]
    public void ASessionChallengeCountsEachLevelOnItsOwnWhileATotalOneAddsThemUp()
    {
        Engine.Reset();
        using (PlayerHarness player = Level())
        {
            Challenge kills = Array.Find(GameState.Instance.ActiveChallenges, challenge => challenge.Title == "Destroy 5 enemies");
            Challenge landings = Array.Find(GameState.Instance.ActiveChallenges, challenge => challenge.Title == "Land 3 times");
            Assert.Equal(ChallengePeriod.Session, kills.Period);
            Assert.Equal(ChallengePeriod.Total, landings.Period);
            // Takes off, lands back on the base with a tap on its position, then K finishes the
            // mission, so the level ends with the helicopter landed.
            player.Do("touch 640 200\nwait 3\nlift\n" + TapOn(LevelScenes.BasePosition) + "wait 5\nkey K\nwait 2");
            Assert.Equal(FlyingState.Landed, UnityEngine.Object.FindObjectOfType<Helicopter>().FlyingStatus);
            Assert.Equal(GameStatus.GameOver, UnityEngine.Object.FindObjectOfType<GameplayManager>().Status);
            int levelKills = EncryptedPlayerPrefs.GetInt("CR_TotalKills", 0);
            // This level's kills must be at least 3 and below the challenge amount, so one level
            // alone cannot complete the session challenge.
            Assert.InRange(levelKills, 3, kills.Amount - 1);
            Assert.False(landings.IsComplete);

            Engine.LoadScene(LevelScenes.Mission1);
            player.Do("touch 640 360\nlift\nwait 1\nkey K\nwait 2");

            // The saved total doubles after a second identical level, so it adds up levels. The
            // session challenge still counts one level's kills and stays incomplete, while the
            // total landing challenge is now complete.
            Assert.Equal(2 * levelKills, EncryptedPlayerPrefs.GetInt("CR_TotalKills", 0));
            Assert.False(kills.IsComplete);
            Assert.True(landings.IsComplete);
            Assert.Empty(player.Errors);
        }
    }
}
