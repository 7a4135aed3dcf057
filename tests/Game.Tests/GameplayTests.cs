// Playing a level from its start: lifecycle, flight, weapons, flares, enemies and score.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test resets the engine, opens a scene through a PlayerHarness, drives it with typed
/// commands, and most end by checking that nothing was logged as an error.
/// </summary>
public class GameplayTests
{
    /// The first tap starts play.
    private const string Begin = "touch 640 360\nlift\nwait 1\n";
    /// Holding above the screen's centre flies north; released, the helicopter hovers about 8 units from the base.
    private const string FlyNorth = "touch 640 600\nwait 2.8\nlift\nwait 3\n";

    [Fact]
    public void MissionsFollowWithTheirMessagesRestartGoesBackAndEscapeLeaves()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
            Assert.Equal(GameStatus.Start, manager.Status);
            player.Do(Begin);
            // A 100-point hit credited to the helicopter on every target of the first mission
            // completes it.
            foreach (Destructible target in manager.Missions[0].Targets)
            {
                target.Hit(100, Unit.ActiveHelicopter, WeaponType.Projectile);
            }
            List<string> messages = new List<string>();
            // The loop polls 120 times, 0.1 seconds apart, for 12 seconds in all. A text is
            // recorded only when it differs from the last one recorded, so a message shown across
            // many polls counts once.
            for (int i = 0; i < 120; ++i)
            {
                player.Do("wait 0.1");
                GameObject label = GameObject.Find("MissionMessage/Label");
                // The label only exists while a message is up. Unity's bool conversion on the
                // found object skips polls where it is missing.
                if (label && (messages.Count == 0 || messages[messages.Count - 1] != label.GetComponent<UILabel>().text))
                {
                    messages.Add(label.GetComponent<UILabel>().text);
                }
            }
            // The expected order is the first mission's title, then its success title, then the
            // second mission's title.
            Assert.Equal(new string[] { manager.Missions[0].MissionTitle, manager.Missions[0].MissionSucceededTitle, manager.Missions[1].MissionTitle }, messages.ToArray());

            // Restart from the pause panel must reset the status, score, targets and helicopter.
            // The checks below cover each of these.
            player.Do("click PauseButton\nclick RestartButton\nwait 0.5");

            Assert.Equal(GameStatus.Start, manager.Status);
            Assert.Equal("00000", GameObject.Find("Score").GetComponent<UILabel>().text);
            Assert.True(manager.Missions[0].Targets[0].Damagable);
            Helicopter helicopter = UnityEngine.Object.FindObjectOfType<Helicopter>();
            Assert.Equal(FlyingState.Landed, helicopter.FlyingStatus);
            // The helicopter is back at exactly the base position, not just near it.
            Assert.Equal(LevelScenes.BasePosition, helicopter.transform.position);

            Assert.Contains("Scene: Menu", player.Do("key Escape\nwait 0.5"));
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void RestartingWhileMissionMessagesAreShownOrQueuedShowsOnlyTheNewRunsMessage()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1, true))
        {
            GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
            // The new run starts after the restart. The label must show the first mission's title,
            // not a message left over or queued from the earlier run.
            player.Do(Begin + "key N\nwait 4\nclick PauseButton\nclick RestartButton\nwait 0.5\n" + Begin);
            Assert.Equal(manager.Missions[0].MissionTitle, GameObject.Find("MissionMessage/Label").GetComponent<UILabel>().text);
        }
    }

    [Fact]
    public void HoldingTakesOffAndFliesTowardThePointAndReleasingStops()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            Helicopter helicopter = UnityEngine.Object.FindObjectOfType<Helicopter>();
            // Holding the pointer above centre for one second leaves the helicopter still taking
            // off.
            player.Do(Begin + "touch 640 600\nwait 1");
            Assert.Equal(FlyingState.TakingOff, helicopter.FlyingStatus);

            player.Do("wait 3");

            Assert.Equal(FlyingState.Flying, helicopter.FlyingStatus);
            // Three seconds later it is flying north: z is past 10 and speed is over 8. The aim
            // point sits further north than the helicopter.
            Assert.True(helicopter.transform.position.z > 10f && helicopter.CurrentSpeed > 8f, helicopter.transform.position + " " + helicopter.CurrentSpeed);
            Assert.True(UnityEngine.Object.FindObjectOfType<AimPoint>().transform.position.z > helicopter.transform.position.z);

            // Releasing the pointer brings the speed below 1 within three seconds.
            player.Do("lift\nwait 3");

            Assert.True(helicopter.CurrentSpeed < 1f, helicopter.CurrentSpeed.ToString());
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void HoveringOverAPadLandsThereAndItHandsOutItsProvisions()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            Helicopter helicopter = UnityEngine.Object.FindObjectOfType<Helicopter>();
            // The tap below centre fires a missile at the ground, leaving 3 missiles. The hit of
            // 10 lowers health, so the pad has both health and a missile to give back.
            player.Do(Begin + FlyNorth + "touch 640 500\nlift\nwait 1");
            helicopter.Hit(10, Unit.NA, WeaponType.Particle);
            Assert.Equal(3, helicopter.SecondayWeapon.Ammo);

            // The pointer is held over the base for 3.5 seconds and the helicopter is still
            // flying. One more second of hovering there starts the landing.
            player.Do("touch " + Over("Base"));
            Follow(player, "Base", 3.5f);
            Assert.Equal(FlyingState.Flying, helicopter.FlyingStatus);
            Follow(player, "Base", 1f);
            Assert.Equal(FlyingState.Landing, helicopter.FlyingStatus);

            // Landing and refuelling take up to 12 seconds. Afterward ammo is back to 4 and health
            // is over 90.
            player.Do("lift\nwait 12");

            Assert.Equal(FlyingState.Landed, helicopter.FlyingStatus);
            Assert.Equal(4, helicopter.SecondayWeapon.Ammo);
            Assert.True(helicopter.Health > 90, helicopter.Health.ToString());
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void TappingAnEnemyFiresAMissileAtItAndTappingTheGroundFiresAtThePoint()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            Destructible bunker = GameObject.Find("Bunker").GetComponent<Destructible>();
            player.Do(Begin + FlyNorth);
            // A tap over the bunker launches a missile locked on it, and 0.4 seconds is enough for
            // it to exist.
            player.Do("touch " + Over("Bunker") + "\nlift\nwait 0.4");
            Assert.Same(bunker, UnityEngine.Object.FindObjectOfType<Projectile>().Target);

            player.Do("wait 4");

            // The bunker's destruction is worth 100, shown in the five-digit score.
            Assert.Equal(Destructible.State.Destroyed, bunker.Status);
            Assert.Equal("00100", GameObject.Find("Score").GetComponent<UILabel>().text);

            // A tap on open ground gives a missile with no target, flying toward the tapped point:
            // north of z 8 and not far west.
            player.Do("touch 640 500\nlift\nwait 0.4");

            Projectile missile = UnityEngine.Object.FindObjectOfType<Projectile>();
            Assert.Null(missile.Target);
            Assert.True(missile.transform.position.z > 8f && missile.transform.position.x > -1f, missile.transform.position.ToString());
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void MissilesFlyAtFullSpeedAfterLeavingALevelDuringItsKillCamera()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            player.Do(Begin);
            // The bunker is destroyed and the level is left with Escape while the kill camera
            // runs. Mission01 is then reached again through the menu buttons, with 6 seconds for
            // the load, and a missile is fired.
            GameObject.Find("Bunker").GetComponent<Destructible>().Hit(100, Unit.ActiveHelicopter, WeaponType.Projectile);
            player.Do("key Escape\nwait 1\nclick MissionScreenButton\nwait 1\nclick 01Mission01Button\nwait 6\n" + Begin + FlyNorth + "touch 640 500\nlift\nwait 0.4");
            Projectile missile = UnityEngine.Object.FindObjectOfType<Projectile>();
            Vector3 start = missile.transform.position;

            player.Do("wait 0.2");

            // In 0.2 seconds a missile must cover over 0.15 × Speed, which is 75% of full speed.
            // For a Speed of 20, that is more than 3 units, so slow motion from the earlier kill
            // camera must not linger.
            Assert.True(Vector3.Distance(start, missile.transform.position) > missile.Speed * 0.15f, missile.transform.position.ToString());
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void HoldingOverAnEnemyLocksTheGunOnIt()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            Destructible gun = GameObject.Find("AntiAircraftGun").GetComponent<Destructible>();
            player.Do(Begin + FlyNorth);
            player.Do("touch " + Over("AntiAircraftGun"));
            // The pointer stays on the gun for six seconds. This should bring its health under 15
            // and credit the damage to the helicopter.
            Follow(player, "AntiAircraftGun", 6f);

            Assert.True(gun.Health < 15, gun.Health.ToString());
            Assert.Equal(Unit.ActiveHelicopter, gun.KillerUnit);
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void EnemyMissilesLockOnWithTheWarningAndHitTheHelicopter()
    {
        Engine.Reset();
        int heaviest = 0;
        // Only the largest damage value, the handler's second argument, is kept.
        Action<int, int> record = (raw, damage) => heaviest = Math.Max(heaviest, damage);
        Helicopter.OnHit += record;
        try
        {
            using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
            {
                // After the northward hover, another 1.6 seconds holding north brings the
                // helicopter into the enemy missiles' reach. The poll then waits up to 80 × 0.1 =
                // 8 seconds for the warning icon.
                player.Do(Begin + FlyNorth + "touch 640 600\nwait 1.6\nlift");
                bool warned = false;
                for (int i = 0; i < 80 && !warned; ++i)
                {
                    warned = GameObject.Find("WarningIcon") != null;
                    player.Do("wait 0.1");
                }
                Assert.True(warned);

                player.Do("wait 2");

                // Two seconds after the warning, the icon is gone and at least one hit of 10 or
                // more has landed.
                Assert.Null(GameObject.Find("WarningIcon"));
                Assert.True(heaviest >= 10, heaviest.ToString());
                Assert.Empty(player.Errors);
            }
        }
        finally
        {
            // OnHit is static, so the handler is removed even if an assertion fails. Otherwise it
            // would keep firing in later tests.
            Helicopter.OnHit -= record;
        }
    }

    [Fact]
    public void AnEnemyMissileThatRunsOutOfRangeReleasesItsLock()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            Helicopter helicopter = UnityEngine.Object.FindObjectOfType<Helicopter>();
            player.Do(Begin);
            // The launcher's munition is spawned by hand at (40, 6, 0) and locked on the
            // helicopter, which is still at the base.
            Projectile munition = GameObject.Find("MissileLauncher").GetComponentInChildren<ProjectileWeapon>().Munition;
            Projectile missile = UnityEngine.Object.Instantiate(munition, new Vector3(40f, 6f, 0f), Quaternion.identity) as Projectile;
            missile.Target = helicopter;
            player.Do("wait 1");
            Assert.NotNull(GameObject.Find("WarningIcon"));

            player.Do("wait 5");

            // After five more seconds the missile has been destroyed, so Unity's bool conversion
            // on it is false, and the warning icon is cleared with it.
            Assert.False(missile);
            Assert.Null(GameObject.Find("WarningIcon"));
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void AMissileTouchingTwoCollidersExplodesOnce()
    {
        Engine.Reset();
        int explosions = 0;
        Action count = () => ++explosions;
        Projectile.OnExplode += count;
        try
        {
            using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
            {
                player.Do(Begin);
                // The cast with as yields null if the secondary weapon is not a ProjectileWeapon,
                // and reading Munition would then throw.
                Projectile munition = (UnityEngine.Object.FindObjectOfType<Helicopter>().SecondayWeapon as ProjectileWeapon).Munition;
                // The intel marker's trigger box stands on the ground.
                UnityEngine.Object.Instantiate(munition, GameObject.Find("Intel").transform.position + Vector3.up * 0.1f, Quaternion.identity);

                // In half a second the missile touches both the trigger box and the ground, and
                // only one explosion may count.
                player.Do("wait 0.5");

                Assert.Equal(1, explosions);
                Assert.Empty(player.Errors);
            }
        }
        finally
        {
            Projectile.OnExplode -= count;
        }
    }

    [Fact]
    public void EachFlareFiredUsesOneAndAPadGivesThemBack()
    {
        Engine.Reset();
        int fired = 0;
        Action<Vector3> count = position => ++fired;
        Helicopter.OnFiredFlares += count;
        try
        {
            using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
            {
                Helicopter helicopter = UnityEngine.Object.FindObjectOfType<Helicopter>();
                // Three clicks half a second apart fire three flares, and a Flares object is in
                // the scene.
                player.Do(Begin + FlyNorth + "click FlaresButton\nwait 0.5\nclick FlaresButton\nwait 0.5\nclick FlaresButton");
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<Flares>());

                // With the flares used up, the fourth click fires nothing, so the count stays at 3
                // and the amount at 0.
                player.Do("wait 0.5\nclick FlaresButton");

                Assert.Equal(3, fired);
                Assert.Equal(0, helicopter.FlareAmount);

                // Landing on the field pad for up to 14 seconds refills the flares to their
                // maximum.
                player.Do("touch " + Over("FieldPad") + "\nlift\nwait 14");

                Assert.Equal(FlyingState.Landed, helicopter.FlyingStatus);
                Assert.Equal(helicopter.MaxFlareAmount, helicopter.FlareAmount);
                Assert.Empty(player.Errors);
            }
        }
        finally
        {
            Helicopter.OnFiredFlares -= count;
        }
    }

    [Fact]
    public void AnEnemyKillScoresAndItsKillCameraRunsInSlowMotion()
    {
        Engine.Reset();
        int kills = 0;
        Action<int, int> record = (total, special) => kills = total;
        GameplayManager.OnKillsUpdated += record;
        try
        {
            using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
            {
                GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
                Transform helicopter = UnityEngine.Object.FindObjectOfType<Helicopter>().transform;
                // The bunker is destroyed while the pointer has been held north for a second. The
                // release comes 0.1 seconds later, under the kill camera.
                player.Do(Begin + "touch 640 600\nwait 1");
                GameObject.Find("Bunker").GetComponent<Destructible>().Hit(100, Unit.ActiveHelicopter, WeaponType.Projectile);
                player.Do("wait 0.1\nlift");

                Assert.Equal("00100", GameObject.Find("Score").GetComponent<UILabel>().text);
                Assert.Equal(1, kills);
                // During the kill camera, the satellite camera is the main camera and the
                // slow-motion factor equals the manager's setting.
                Assert.Equal("SatelliteCamera", Camera.main.name);
                Assert.Equal(manager.KillSlowMoFactor, GameplayManager.SlowMotionFactor);

                // The invariant culture writes the seconds with a dot under any locale. For a
                // KillCameraTime of 2, the command is "wait 2.2".
                player.Do("wait " + (manager.KillCameraTime + 0.2f).ToString(CultureInfo.InvariantCulture));

                Assert.Equal("Main Camera", Camera.main.name);
                // After the kill camera the factor is null, not 1, so nothing is slowed.
                Assert.Null(GameplayManager.SlowMotionFactor);

                // The hold let go under the kill camera does not steer north once input is back.
                player.Do("wait 6");
                Assert.True(helicopter.position.z < 30f, helicopter.position.ToString());
                Assert.Empty(player.Errors);
            }
        }
        finally
        {
            GameplayManager.OnKillsUpdated -= record;
        }
    }

    [Fact]
    public void TheRaidDrivesItsRouteAttacksTheDepotAndAKillShakesItsNeighbour()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
            player.Do(Begin);
            // Completing the first mission sends the raid. 25 seconds is enough for the truck to
            // reach its path's end and for the depot to be damaged.
            foreach (Destructible target in manager.Missions[0].Targets)
            {
                target.Hit(100, Unit.ActiveHelicopter, WeaponType.Projectile);
            }
            player.Do("wait 25");

            Navigable truck = GameObject.Find("SupplyTruck").GetComponent<Navigable>();
            Assert.True(truck.PathEndReached, truck.transform.position.ToString());
            Assert.True(GameObject.Find("Depot").GetComponent<Destructible>().Health < LevelPrefabs.FriendlyHealth);

            // Killing the raider must also cost the nearby truck exactly one health point.
            GameObject.Find("Raider").GetComponent<Destructible>().Hit(100, Unit.ActiveHelicopter, WeaponType.Projectile);

            Assert.Equal(LevelPrefabs.UnitHealth - 1, truck.Health);

            // Switching the truck's action to Retreat and reporting a detection sends it west past
            // x -11 within two seconds.
            truck.TypeOfAction = Navigable.ActionType.Retreat;
            truck.Detected(false, false);
            player.Do("wait 2");

            Assert.True(truck.transform.position.x < -11f, truck.transform.position.ToString());
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void AVehicleThatActsOnDetectionOrTargetingFreezesWhenDetected()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            Raid(player);
            Navigable truck = GameObject.Find("SupplyTruck").GetComponent<Navigable>();
            // With the Freeze action on detection and targeting, a detection must stop the truck
            // on the spot for the next second.
            truck.TypeOfAction = Navigable.ActionType.Freeze;
            truck.TypeOfOnAction = Navigable.ActionOnType.DetectionAndTargeted;
            truck.Detected(false, false);
            Vector3 position = truck.transform.position;

            player.Do("wait 1");

            Assert.Equal(position, truck.transform.position);
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void AChaserWithoutNavigationIsAimedAtWhereItDrivesTo()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            Attacker raider = Raid(player);
            // With no navigation, the raider is placed at (-13, 0, -8). After three seconds it has
            // moved east past x -12, and its TargetPosition is within 0.1 of where it stands.
            raider.TypeOfNavigation = Navigable.NavigationType.None;
            raider.transform.position = new Vector3(-13f, 0f, -8f);

            player.Do("wait 3");

            Assert.True(raider.transform.position.x > -12f, raider.transform.position.ToString());
            Assert.True(Vector3.Distance(raider.TargetPosition, raider.transform.position) < 0.1f, raider.TargetPosition.ToString());
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void AnAttackerWithAPresetEnemyAndNoDetectionZoneEngagesIt()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            player.Do(Begin);
            GameObject gun = GameObject.Find("AntiAircraftGun");
            // The gun is deactivated before copying so the clone starts inactive and does not run
            // before it is set up. The original is then reactivated.
            gun.SetActive(false);
            GameObject sentry = UnityEngine.Object.Instantiate(gun, new Vector3(-6f, 0f, -4f), Quaternion.identity) as GameObject;
            gun.SetActive(true);
            // Destroy takes effect at the end of the frame. The 0.1-second wait lets the detection
            // zone go and the enemy be set before the sentry is activated.
            UnityEngine.Object.Destroy(sentry.transform.Find("DetectionZone").gameObject);
            sentry.GetComponent<Attacker>().CurrentEnemy = GameObject.Find("Depot");
            player.Do("wait 0.1");
            sentry.SetActive(true);

            player.Do("wait 2");

            Transform turret = sentry.GetComponent<Attacker>().Turret;
            // Two seconds after activation, the sentry's turret is expected to point along -z
            // within one degree.
            Assert.True(Vector3.Angle(turret.forward, -Vector3.forward) < 1f, turret.forward.ToString());
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void AnAttackerResetToAPlaceStandsThere()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            Attacker gun = GameObject.Find("AntiAircraftGun").GetComponent<Attacker>();

            // Reset places the gun at the given point and turns it to 90° about y. The angle is
            // compared to 3 decimals.
            gun.Reset(new Vector3(6f, 0f, 15f), Quaternion.Euler(0f, 90f, 0f));

            Assert.Equal(new Vector3(6f, 0f, 15f), gun.transform.position);
            Assert.Equal(90f, gun.transform.rotation.eulerAngles.y, 3);
        }
    }

    /// Ends the first mission without a kill camera, so the raid of the second sets off; hands back its raider.
    private static Attacker Raid(PlayerHarness player)
    {
        // The targets are hit as Unit.NA, not the helicopter, so no kill camera starts. Two
        // seconds let the second mission's raid begin before the raider is returned.
        player.Do(Begin);
        foreach (Destructible target in UnityEngine.Object.FindObjectOfType<GameplayManager>().Missions[0].Targets)
        {
            target.Hit(100, Unit.NA, WeaponType.Projectile);
        }
        player.Do("wait 2");
        return GameObject.Find("Raider").GetComponent<Attacker>();
    }

    [Fact]
    public void LosingAFriendlyCostsItsScoreOnlyWhenNegativeScoringIsAllowed()
    {
        Engine.Reset();
        int score = 0;
        // The handler keeps the running total, its first argument.
        Action<int, int> record = (total, change) => score = total;
        GameplayManager.OnScoreUpdated += record;
        try
        {
            using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
            {
                GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
                Destructible depot = GameObject.Find("Depot").GetComponent<Destructible>();
                player.Do(Begin);
                // With default settings, the lost depot leaves the total at 0.
                depot.Hit(100, Unit.NA, WeaponType.Projectile);
                Assert.Equal(0, score);

                player.Do("click PauseButton\nclick RestartButton\nwait 0.5");
                // The same depot object is hit again after the restart has reset it. With negative
                // scoring allowed, the total drops by its Score.
                manager.AllowNegativeScoring = true;
                player.Do(Begin);
                depot.Hit(100, Unit.NA, WeaponType.Projectile);

                Assert.Equal(-depot.Score, score);
                Assert.Empty(player.Errors);
            }
        }
        finally
        {
            GameplayManager.OnScoreUpdated -= record;
        }
    }

    [Fact]
    public void RestartRemovesTheMissilesInFlight()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            // A tap just below the northward hover fires a HornetMissile that is still in flight
            // 0.4 seconds later.
            player.Do(Begin + FlyNorth + "touch 640 560\nlift\nwait 0.4");
            Assert.NotNull(GameObject.Find("HornetMissile(Clone)"));

            // Restart clears the missile within 0.1 seconds.
            player.Do("click PauseButton\nclick RestartButton\nwait 0.1");

            Assert.Null(GameObject.Find("HornetMissile(Clone)"));
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void ATapInAFrameOfSeveralFixedStepsIsOneClick()
    {
        Engine.Reset();
        int clicks = 0, doubleClicks = 0;
        Action<Vector3> click = position => ++clicks, doubleClick = position => ++doubleClicks;
        InputManager.OnClick += click;
        InputManager.OnDoubleClick += doubleClick;
        try
        {
            using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
            {
                // The engine is driven directly. Press and release each happen in one 0.05-second
                // frame that can hold several fixed steps, and the half second afterward leaves
                // time for a double click to be counted.
                Engine.PointerDown(new Vector2(640f, 360f));
                Engine.Frame(0.05f);
                Engine.PointerUp();
                Engine.Frame(0.05f);
                Engine.Run(0.5f);

                Assert.Equal(1, clicks);
                Assert.Equal(0, doubleClicks);
                Assert.Empty(player.Errors);
            }
        }
        finally
        {
            InputManager.OnClick -= click;
            InputManager.OnDoubleClick -= doubleClick;
        }
    }

    [Fact]
    public void RestartPutsOutAUnitLeftOnFire()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            Destructible bunker = GameObject.Find("Bunker").GetComponent<Destructible>();
            player.Do(Begin);
            // A 5-point hit damages the bunker without destroying it and leaves smoke attached to
            // it. Restart must remove that smoke.
            bunker.Hit(5, Unit.ActiveHelicopter, WeaponType.Projectile);
            Assert.NotNull(bunker.transform.Find("Smoke(Clone)"));

            player.Do("click PauseButton\nclick RestartButton\nwait 0.5");

            Assert.Null(bunker.transform.Find("Smoke(Clone)"));
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void AnExplodedPartCanBeHitAgainAfterAReset()
    {
        // A bare barrel with a collider, a rigidbody and an upward force is enough to test the
        // part on its own.
        ExplosionComponent part = TestScene.Build("Parts", () =>
        {
            GameObject barrel = new GameObject("Barrel");
            barrel.AddComponent<BoxCollider>();
            barrel.AddComponent<Rigidbody>();
            ExplosionComponent component = barrel.AddComponent<ExplosionComponent>();
            component.Force = Vector3.up;
            return component;
        });
        // Six seconds after the explosion the part's collider is off.
        part.Explode();
        Engine.Run(6f);
        Assert.False(part.collider.enabled);

        // Reset must turn the collider back on so the part can be hit again.
        part.Reset();

        Assert.True(part.collider.enabled);
    }

    [Fact]
    public void ACrashEndsTheLevelWithTheSummaryAndKeepsItsBestScore()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
            Helicopter helicopter = UnityEngine.Object.FindObjectOfType<Helicopter>();
            // Three seconds of northward flight get the helicopter airborne. The bunker kill
            // scores 100 before the 100-point hit on the helicopter, which does not end the game
            // at once.
            player.Do(Begin + "touch 640 600\nwait 3\nlift");
            GameObject.Find("Bunker").GetComponent<Destructible>().Hit(100, Unit.ActiveHelicopter, WeaponType.Projectile);
            helicopter.Hit(100, Unit.NA, WeaponType.Projectile);
            Assert.Equal(GameStatus.Playing, manager.Status);

            // Within eight seconds the helicopter has crashed, the game is over, the summary
            // shows, and 100 is stored as the level's score.
            player.Do("wait 8");

            Assert.Equal(FlyingState.Crashed, helicopter.FlyingStatus);
            Assert.Equal(GameStatus.GameOver, manager.Status);
            Assert.NotNull(GameObject.Find("SummaryPanel"));
            Assert.Equal(100, EncryptedPlayerPrefs.GetInt("LevelScore" + LevelScenes.Mission1));
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void ARunOverThreeAndAHalfMinutesIsKeptAsTheBestTimeUntilAFasterOne()
    {
        Engine.Reset();
        // Process stores a 4-minute run as 240000 ms. The slower 5-minute run that follows leaves
        // that time in place.
        Level level = new Level { Scene = LevelScenes.Mission1 };
        level.Process(0, TimeSpan.FromMinutes(4));
        level.Process(0, TimeSpan.FromMinutes(5));
        Assert.Equal(240000, EncryptedPlayerPrefs.GetInt("LevelTime" + LevelScenes.Mission1)); // milliseconds
    }

    /// The screen point (as typed) half a unit above an object.
    private static string Over(string name)
    {
        // The point half a unit above the object is projected into screen pixels.
        Vector3 point = Camera.main.WorldToScreenPoint(GameObject.Find(name).transform.position + Vector3.up * 0.5f);
        // The coordinates are rounded to whole pixels and joined by a space in the invariant
        // culture. For example, (640.4, 512.6) becomes "640 513".
        return String.Format(CultureInfo.InvariantCulture, "{0:0} {1:0}", point.x, point.y);
    }

    /// Keeps the held pointer over an object while the camera follows the helicopter.
    private static void Follow(PlayerHarness player, string name, float seconds)
    {
        // One drag is sent per fixed step of the span, so each one re-aims at the object as the
        // camera moves. With a FixedStep of 0.02 and one second, that is 50 drags.
        for (float time = 0f; time < seconds; time += Engine.FixedStep)
        {
            player.Do("drag " + Over(name));
        }
    }
}
