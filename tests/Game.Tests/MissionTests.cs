// The level's missions, pause and slow motion, banned area, HUD and debug keys, played through the Player's level scenes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test wraps its harness in a using block, so Dispose destroys every root object and stops
/// the host when the test ends, even after a failed assertion.
/// </summary>
public class MissionTests
{
    /// <summary>
    /// The first tap, at the middle of the 1280 by 720 screen that Screen clamps to, then a lift
    /// and one second of play; most tests begin with it.
    /// </summary>
    private const string Start = "touch 640 360\nlift\nwait 1";

    // ------------------------------------------------------------------ one test per job
    [Fact]
    public void MissionsFollowInOrderWithTheirRaidZoneRadioAndIntel()
    {
        Engine.Reset();
        // The second argument makes a development build, which the debug key N below needs.
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1, true))
        {
            GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
            IntelMarker intel = UnityEngine.Object.FindObjectOfType<IntelMarker>();
            HudManager hud = UnityEngine.Object.FindObjectOfType<HudManager>();
            Helicopter helicopter = UnityEngine.Object.FindObjectOfType<Helicopter>();
            player.Do(Start);
            Assert.Null(GameObject.Find("Raider"));
            Assert.Null(GameObject.Find("IntelPad"));
            Hold(player, intel.transform.position, 3f);
            player.Do(Screen("touch", intel.transform.position) + "\nlift\nwait 0.5");
            Assert.Equal(FlyingState.Flying, helicopter.FlyingStatus);

            // Key N is expected to complete mission 0. Six seconds later the raider has appeared,
            // the radio is destroyed and the intel is available.
            player.Do("key N");
            List<string> shown = Messages(player, 6f);

            Assert.True(manager.Missions[0].WasSuccessful);
            Assert.NotNull(GameObject.Find("Raider"));
            Assert.Equal(RadioTransmission.RadioStatus.Destroyed, UnityEngine.Object.FindObjectOfType<RadioTransmission>().Status);
            Assert.Equal(IntelMarker.PickupStatus.Available, intel.Status);

            Hold(player, intel.transform.position, 3f);
            player.Do(Screen("touch", intel.transform.position) + "\nlift\nwait 0.5");
            Assert.Equal(FlyingState.Landing, helicopter.FlyingStatus);
            // Fifty-eight more seconds of titles are appended, so the list covers about 64 seconds
            // from key N. That is long enough for both the radio and intel titles and for mission
            // 1 to be decided.
            shown.AddRange(Messages(player, 58f));

            Assert.Equal(IntelMarker.PickupStatus.PickedUp, intel.Status);
            Assert.Contains(hud.RadioMessageTitle, shown);
            Assert.Contains(hud.IntelMessageTitle, shown);
            Assert.True(manager.Missions[1].WasSuccessful);
            Assert.Equal(GameStatus.ReturnToBase, manager.Status);
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void PauseHoldsTheLevelAndResumeCarriesOn()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            Mission mission = UnityEngine.Object.FindObjectOfType<GameplayManager>().Missions[0];
            Transform helicopter = UnityEngine.Object.FindObjectOfType<Helicopter>().transform;
            ParticleSystem padLights = LevelPrefabs.Particles(new GameObject("PadLights"), 0f);
            GameObject.Find("FieldPad").GetComponent<LandingZone>().NotInUseEffect = padLights.gameObject;
            player.Do(Start + "\ntouch 640 600\nwait 2");

            // The extra 0.1 seconds lets the pause take hold before the timer and position are
            // sampled.
            player.Do("key P\nwait 0.1");
            float timeLeft = mission.TimeLeft.Value;
            Vector3 position = helicopter.position;
            player.Do("wait 5");

            Assert.NotNull(GameObject.Find("PausePanel"));
            Assert.Null(GameObject.Find("MainPanel"));
            Assert.Equal(timeLeft, mission.TimeLeft.Value);
            Assert.Equal(position, helicopter.position);

            player.Do("click ResumeButton\nwait 1");

            Assert.Null(GameObject.Find("PausePanel"));
            // One second of play after resume must take about one second off the mission timer,
            // with 0.2 seconds of slack either way. From 290 the value must lie between 288.8 and
            // 289.2.
            Assert.InRange(mission.TimeLeft.Value, timeLeft - 1.2f, timeLeft - 0.8f);
            Assert.NotEqual(position, helicopter.position);
            Assert.Equal(1f, padLights.playbackSpeed);
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void SlowMotionSlowsTheRaidUntilTheKillCameraEnds()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
            player.Do(Start);
            Destructible[] targets = manager.Missions[0].Targets;
            // Each target of mission 0 takes 1000 damage credited to the helicopter, which should
            // complete the mission and begin the kill camera and its slow motion.
            for (int i = targets.Length - 1; i >= 0; --i)
            {
                targets[i].Hit(1000, Unit.ActiveHelicopter, WeaponType.NA);
            }
            player.Do("wait 0.1");
            Transform truck = GameObject.Find("SupplyTruck").transform;
            // Distance the supply truck covers in one game second under slow motion. After waiting
            // out the kill camera, the same measure gives the normal speed.
            float slowed = Travel(player, truck);
            player.Do("wait " + manager.KillCameraTime.ToString(CultureInfo.InvariantCulture));
            float normal = Travel(player, truck);

            Assert.Null(GameplayManager.SlowMotionFactor);
            // The ratio of the two distances must be within 0.1 of KillSlowMoFactor. With a factor
            // of 0.3, a truck covering 5 units normally should cover 1 to 2 units while slowed.
            Assert.InRange(slowed / normal, manager.KillSlowMoFactor - 0.1f, manager.KillSlowMoFactor + 0.1f);
        }
    }

    [Fact]
    public void StayingInTheBannedAreaEndsTheLevelAsAFailure()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
            player.Do(Start);
            FlyIntoTheBannedArea(player);

            Assert.NotNull(GameObject.Find("OutOfBounds"));
            // FlyIntoTheBannedArea stops once the countdown runs and requires over 3 seconds left,
            // so the whole-second label may read 4 or 3.
            Assert.Contains(GameObject.Find("Countdown").GetComponent<UILabel>().text, new[] { "3", "4" });

            // The helicopter is left in the area with the pointer lifted. Watching for
            // BannedAreaTime plus 4 seconds covers the whole countdown and the messages after it.
            List<string> shown = Messages(player, manager.BannedAreaTime + 4f);

            Assert.Equal(GameStatus.GameOver, manager.Status);
            Assert.Contains(UnityEngine.Object.FindObjectOfType<HudManager>().OutOfBoundsMessageTitle, shown);
            Assert.NotNull(GameObject.Find("SummaryPanel"));
        }
    }

    [Fact]
    public void HudShowsTheMissionTimerAndCompasses()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1, true))
        {
            UILabel timer = GameObject.Find("Time").GetComponent<UILabel>();
            player.Do(Start + "\nwait 2");

            // About three seconds after the first tap, the timer reads 04:5x and then a further
            // number, so it counts down from around five minutes.
            Assert.Matches("^04:5[0-9]:[0-9]+$", timer.text);
            // Each compass must point within 3 degrees of a fixed ground direction. The vectors
            // need not be unit length, since only the angle is compared.
            Assert.InRange(Vector3.Angle(new Vector3(4f, 0f, 17f), Heading("Compass")), 0f, 3f);
            Assert.InRange(Vector3.Angle(new Vector3(14f, 0f, 8f), Heading("IntelCompass")), 0f, 3f);
            Assert.InRange(Vector3.Angle(new Vector3(-12f, 0f, 20f), Heading("RadioCompass")), 0f, 3f);

            // After N completes mission 0, the radio compass is gone and the timer shows the next
            // mission's time, in the fifties of seconds.
            player.Do("key N\nwait 3");

            Assert.Null(GameObject.Find("AimPoint/RadioCompass"));
            Assert.StartsWith("00:5", timer.text);

            Hold(player, new Vector3(0f, 0f, 6f), 3f);
            // After moving toward (0, 0, 6) and pressing M, the main compass is expected to point
            // along negative z and the mission timer to be hidden.
            player.Do("key M\nwait 2");

            Assert.InRange(Vector3.Angle(new Vector3(0f, 0f, -1f), Heading("Compass")), 0f, 3f);
            Assert.False(timer.enabled);
        }
    }

    /// The HUD allows for a level without a kill camera (by day and at night) and for a special button without its weapon.
    [Theory]
    [InlineData(LevelScenes.Mission1, "BuildMission1", "SatelliteCamera", "NoCamera")]
    [InlineData(LevelScenes.Mission2, "BuildMission2", "SatelliteCamera", "NoCamera")]
    [InlineData(LevelScenes.Mission1, "BuildMission1", "SpecialButton_EMP", "SpecialButton_None")]
    public void HudSetsUpWithoutAnOptionalPart(string scene, string builder, string part, string rename)
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(scene))
        {
            // The level is built again with the part renamed before its scripts wake and look for it.
            MethodInfo build = typeof(LevelScenes).GetMethod(builder, BindingFlags.NonPublic | BindingFlags.Static);
            // Registering the scene again replaces its build step with one that calls the private
            // static builder by reflection and then renames the part. Invoke gets no target and no
            // arguments because the builder is static and takes none.
            Engine.RegisterScene(scene, () => { build.Invoke(null, null); GameObject.Find(part).name = rename; });
            Engine.LoadScene(scene);
            player.Do(Start);
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void DebugKeysDamageLockOnShieldMuteAndRestart()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1, true))
        {
            GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
            Helicopter helicopter = UnityEngine.Object.FindObjectOfType<Helicopter>();
            // The pointer held at 640 300 for 2.5 seconds lifts the helicopter off before the
            // debug keys are tried.
            player.Do(Start + "\ntouch 640 300\nwait 2.5\nlift\nwait 1");
            int health = helicopter.Health;

            // Shift is held only around the second D, so both D and Shift+D are tried. Together
            // with L and F they are expected to remove 11 health, show the lock-on warning and
            // spend one flare.
            player.Do("key D\nhold LeftShift\nkey D\nrelease LeftShift\nkey L\nkey F\nwait 0.1");

            Assert.Equal(health - 11, helicopter.Health);
            Assert.NotNull(GameObject.Find("WarningIcon"));
            Assert.Equal(helicopter.MaxFlareAmount - 1, helicopter.FlareAmount);

            float volume = NGUITools.soundVolume;
            // The second L clears the warning. The volume check expects a flip from v to 1 - v, so
            // a volume of 1 becomes 0. K completes mission 0's targets.
            player.Do("key L\nkey I\nkey C\nkey S\nkey K\nwait 1");

            Assert.Null(GameObject.Find("WarningIcon"));
            Assert.Equal(FlyingState.Flying, helicopter.FlyingStatus);
            Assert.Equal(1f - volume, NGUITools.soundVolume);
            Assert.True(manager.Missions[0].WasSuccessful);

            // R restarts the level in place: status back to Start, mission 0 undecided and the
            // helicopter landed.
            player.Do("key R\nwait 0.1");

            Assert.Equal(GameStatus.Start, manager.Status);
            Assert.Null(manager.Missions[0].WasSuccessful);
            Assert.Equal(FlyingState.Landed, helicopter.FlyingStatus);
            // S applies the same 1 - v flip once more, putting the static sound volume back before
            // the harness is disposed.
            player.Do("key S");
        }
    }

    // ------------------------------------------------------------------ mission rules
    [Fact]
    public void DestroyFailsWhenItsCountdownRunsOutAndEndsTheLevel()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
            // Mission 0 gets three seconds. Start plus 1.5 seconds is 2.5 seconds after the first
            // tap, still undecided, and one more second passes the limit.
            manager.Missions[0].MissionTime = 3;
            player.Do(Start + "\nwait 1.5");
            Assert.Null(manager.Missions[0].WasSuccessful);

            player.Do("wait 1");

            Assert.False(manager.Missions[0].WasSuccessful);
            Assert.Equal(GameStatus.GameOver, manager.Status);
        }
    }

    [Fact]
    public void ProtectFailsWhenTheRaidDestroysItsTarget()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
            player.Do(Start);
            // This is a release build, so mission 0's targets are destroyed by direct hits, which
            // is expected to start mission 1 and its raid.
            foreach (Destructible target in manager.Missions[0].Targets)
            {
                target.Hit(1000, Unit.ActiveHelicopter, WeaponType.NA);
            }
            player.Do("wait 30");
            Assert.Null(manager.Missions[1].WasSuccessful);

            // Between 30 and 55 seconds in, the raid destroys mission 1's first target, which
            // fails the mission and ends the level.
            player.Do("wait 25");

            Assert.Equal(Destructible.State.Destroyed, manager.Missions[1].Targets[0].Status);
            Assert.False(manager.Missions[1].WasSuccessful);
            Assert.Equal(GameStatus.GameOver, manager.Status);
        }
    }

    [Fact]
    public void ConvoysDecideTheirMissionsWhenTheyReachTheirPathEnd()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission2))
        {
            Mission[] missions = UnityEngine.Object.FindObjectOfType<GameplayManager>().Missions;
            // Mission 1 is expected to fail below. A failed mission ended the level in the tests
            // above, so it is made non-crucial before mission 2's result is read.
            missions[1].IsCrucial = false;
            player.Do(Start);
            // Both convoy missions are started directly, without waiting for the missions before
            // them.
            missions[1].StartMission();
            missions[2].StartMission();

            player.Do("wait 30");
            Assert.Null(missions[1].WasSuccessful);
            Assert.Null(missions[2].WasSuccessful);

            // Between 30 and 50 seconds both convoys reach their path ends: mission 1 is then lost
            // and mission 2 won.
            player.Do("wait 20");

            Assert.False(missions[1].WasSuccessful);
            Assert.True(missions[2].WasSuccessful);
        }
    }

    [Fact]
    public void BeaconsCountOncePerBeaconOfTheirOwnMission()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission2))
        {
            Mission[] missions = UnityEngine.Object.FindObjectOfType<GameplayManager>().Missions;
            UILabel count = GameObject.Find("Beacons").GetComponent<UILabel>();
            FlightBeacon first = missions[0].Beacons[0];
            player.Do(Start);
            // Collecting the first beacon shows 1/2, counted against mission 0's two beacons.
            Fly(player, first.transform.position, () => first.Status == FlightBeacon.BeaconStatus.Collected);
            Assert.Equal("1/2", count.text);
            // Flying six units away and back onto the same beacon must leave the count at 1/2, so
            // a beacon counts only once.
            Fly(player, first.transform.position + new Vector3(0f, 0f, -6f), () => !Near(first.transform.position, 3f));
            Fly(player, first.transform.position, () => Near(first.transform.position, 0.5f));
            player.Do("wait 0.2");
            Assert.Equal("1/2", count.text);

            Fly(player, missions[0].Beacons[1].transform.position, () => missions[0].WasSuccessful == true);
            // Starting mission 3 switches the label to that mission's own beacons: three, none
            // collected yet.
            missions[3].StartMission();
            player.Do("wait 0.1");
            Assert.Equal("0/3", count.text);

            foreach (FlightBeacon beacon in missions[3].Beacons)
            {
                // Each beacon is flown to until it reports Collected. The lambda captures the loop
                // variable, which C# makes new on every pass.
                Fly(player, beacon.transform.position, () => beacon.Status == FlightBeacon.BeaconStatus.Collected);
            }

            Assert.True(missions[3].WasSuccessful);
            Assert.Equal(3, missions[3].BeaconsCollected);
        }
    }

    [Fact]
    public void PauseHoldsTheBannedAreaCountdownAndLeavingInTimeStopsIt()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
            player.Do(Start);
            FlyIntoTheBannedArea(player);
            float timeLeft = GameplayManager.BannedAreaTimer;

            player.Do("key P\nwait 5\nkey P");
            Assert.Equal(GameStatus.Playing, manager.Status);
            // Five paused seconds may take at most 0.2 seconds off the countdown, allowing for the
            // frames on either side of the pause.
            Assert.InRange(GameplayManager.BannedAreaTimer, timeLeft - 0.2f, timeLeft);

            // Holding toward (0, 0, -15) for 3 seconds is expected to carry the helicopter out of
            // the area. The countdown is then reset to 0 and its warning removed.
            Hold(player, new Vector3(0f, 0f, -15f), 3f);
            player.Do("wait 5");

            Assert.Equal(0f, GameplayManager.BannedAreaTimer);
            Assert.Null(GameObject.Find("OutOfBounds"));
            Assert.Equal(GameStatus.Playing, manager.Status);
        }
    }

    [Fact]
    public void DebugKeysDoNothingInAReleaseBuild()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
            int health = UnityEngine.Object.FindObjectOfType<Helicopter>().Health;

            // Without the development build flag, D, N, M and R must leave health, mission 0 and
            // the game status unchanged.
            player.Do(Start + "\nkey D\nkey N\nkey M\nkey R\nwait 1");

            Assert.Equal(health, UnityEngine.Object.FindObjectOfType<Helicopter>().Health);
            Assert.Null(manager.Missions[0].WasSuccessful);
            Assert.Equal(GameStatus.Playing, manager.Status);
        }
    }

    // ------------------------------------------------------------------ helpers
    /// Holds the pointer over a ground point, following it on screen as the camera moves.
    private static void Hold(PlayerHarness player, Vector3 point, float seconds)
    {
        // The point is flattened to the ground plane, y = 0, so the pointer aims at where the
        // ground is.
        point.y = 0f;
        player.Do(Screen("touch", point));
        // After the first touch, the pointer is dragged onto the point's current screen position
        // every 0.1 seconds, since the camera moves. Three seconds gives about 30 drags.
        for (float time = 0f; time < seconds; time += 0.1f)
        {
            player.Do(Screen("drag", point) + "\nwait 0.1");
        }
        player.Do("lift");
    }

    /// Flies toward a point in short legs, as a player steers, until done (at most 30 legs).
    private static void Fly(PlayerHarness player, Vector3 point, Func<bool> done)
    {
        Transform helicopter = UnityEngine.Object.FindObjectOfType<Helicopter>().transform;
        // Each leg aims at most 4 units ahead of the helicopter and holds for one second. A point
        // 10 units away is aimed 4 units ahead, then again from wherever the helicopter got to.
        // done is checked before each leg, so a goal already met costs none.
        for (int leg = 0; leg < 30 && !done(); ++leg)
        {
            Vector3 step = point - helicopter.position;
            step.y = 0f;
            Hold(player, helicopter.position + step.normalized * Math.Min(step.magnitude, 4f), 1f);
        }
        // Thirty legs without reaching the goal fail the test here.
        Assert.True(done());
    }

    /// Whether the helicopter is within a distance of a point, across the ground.
    private static bool Near(Vector3 point, float distance)
    {
        Vector3 offset = UnityEngine.Object.FindObjectOfType<Helicopter>().transform.position - point;
        offset.y = 0f;
        // The comparison is strict, so a distance exactly equal to the limit is not near.
        return offset.magnitude < distance;
    }

    private static string Screen(string command, Vector3 point)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(point);
        // Screen coordinates are clamped into 1..1279 and 1..719 and rounded to whole pixels, so a
        // point off screen still gives a usable command. A projection at (1500, -20) becomes 1279
        // 1. InvariantCulture keeps the number format fixed.
        return String.Format(CultureInfo.InvariantCulture, "{0} {1:0} {2:0}", command, Mathf.Clamp(screen.x, 1f, 1279f), Mathf.Clamp(screen.y, 1f, 719f));
    }

    /// From the base straight back into the banned area (it starts 25 units behind), in short legs.
    private static void FlyIntoTheBannedArea(PlayerHarness player)
    {
        // Aims 40 units behind and stops at the first check after the countdown starts.
        Fly(player, new Vector3(0f, 0f, -40f), () => GameplayManager.BannedAreaTimer > 0f);
        // Over 3 seconds must remain, so callers still have time to read the warning or to pause.
        Assert.True(GameplayManager.BannedAreaTimer > 3f);
    }

    /// How far an object moves in one second.
    private static float Travel(PlayerHarness player, Transform unit)
    {
        Vector3 start = unit.position;
        // One game second; under slow motion the unit covers less ground in it.
        player.Do("wait 1");
        return Vector3.Distance(start, unit.position);
    }

    [Fact]
    public void IntelWithoutALandingZoneIsFreedByItsGuardAndReset()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            player.Do(Start);
            // The object is built inactive and activated only once its trigger collider,
            // IntelMarker and guard list are set. Unity delays Awake and OnEnable on an inactive
            // object until activation.
            GameObject cache = new GameObject("Cache");
            cache.SetActive(false);
            cache.AddComponent<BoxCollider>().isTrigger = true;
            IntelMarker intel = cache.AddComponent<IntelMarker>();
            intel.Destructibles = new Destructible[] { GameObject.Find("IntelGuard").GetComponent<Destructible>() };
            cache.SetActive(true);
            player.Do("wait 0.1");

            // Destroying the only guard with 100 projectile damage makes the intel available even
            // though no landing zone exists. Reset must put it back to Blocked.
            intel.Destructibles[0].Hit(100, Unit.ActiveHelicopter, WeaponType.Projectile);
            Assert.Equal(IntelMarker.PickupStatus.Available, intel.Status);
            intel.Reset();

            Assert.Equal(IntelMarker.PickupStatus.Blocked, intel.Status);
            Assert.Empty(player.Errors);
        }
    }

    /// Runs the level for some seconds and returns the mission message titles shown, in order.
    private static List<string> Messages(PlayerHarness player, float seconds)
    {
        List<string> shown = new List<string>();
        for (float time = 0f; time < seconds; time += 0.1f)
        {
            player.Do("wait 0.1");
            GameObject label = GameObject.Find("MissionMessage/Label");
            string title = label ? label.GetComponent<UILabel>().text : null;
            // A missing label counts as no title, through Unity's bool test on the found object. A
            // title is added only when it differs from the last one added: A, A, none, A, B gives
            // A, B, while A, B, A keeps all three.
            if (title != null && (shown.Count == 0 || shown[shown.Count - 1] != title))
            {
                shown.Add(title);
            }
        }
        return shown;
    }

    /// A compass lies flat, so its up vector is the way it points.
    private static Vector3 Heading(string compass)
    {
        return GameObject.Find("AimPoint/" + compass).transform.up;
    }
}
