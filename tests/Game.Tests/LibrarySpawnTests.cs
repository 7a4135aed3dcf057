/*
 * Tests the spawning library against an in-memory engine. SpawnScene registers and loads an
 * "Arena" scene with two spawn points at x = -10 and x = 10, a goal nav point at z = 100, a raider
 * prefab and a SpawnController, and lets each test add its waves and levels while the scene
 * builds. After loading, it hooks the controller's events so that created spawnables, spawn
 * positions and reached levels collect in one shared Spawns record. Tests then advance simulated
 * time with Engine.Run or Engine.Frame and count raiders by status through Roaming.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LibrarySpawnTests
{
    /// <summary>
    /// One frame at 30 fps, used as a single tick that lets scene start-up run before a test
    /// subscribes to events or checks anything.
    /// </summary>
    const float FrameTime = 1f / 30f;

    /// <summary>
    /// Compares by distance rather than equality, because positions that moved over many ticks pick
    /// up float error; the default tolerance is 1e-3.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + " but was " + actual);
    }

    /// A roaming enemy that heads for the scene's nav point.
    class Raider : SpawnableAI
    {
        /// <summary>
        /// Looks up the scene's NavPoint on every call; in SpawnScene that is the goal at z = 100,
        /// so raiders travel along +z.
        /// </summary>
        protected override Transform GetDestination()
        {
            return ((NavPoint)FindObjectOfType(typeof(NavPoint))).transform;
        }
    }

    /// <summary>
    /// Shared between SpawnScene, the test's setUp callback and the test body. Controller, Prefab
    /// and Points are set while the scene builds, Waves by SimpleWave, and Created, SpawnedAt and
    /// Levels by event handlers.
    /// </summary>
    class Spawns
    {
        public SpawnController Controller;
        public Raider Prefab;
        public List<SpawnWave> Waves = new List<SpawnWave>();
        public SpawnPoint[] Points;
        public List<Spawnable> Created = new List<Spawnable>();
        public List<Vector3> SpawnedAt = new List<Vector3>();
        public List<int> Levels = new List<int>();
    }

    /// Two spawn points, a nav point, a raider prefab; the test adds the waves and levels.
    static Spawns SpawnScene(Action<Spawns> setUp)
    {
        Engine.Reset();
        Spawns spawns = new Spawns();
        // The builder runs inside LoadScene below. setUp is called last, after the points, prefab
        // and controller exist, so the levels are in place before loading finishes.
        Engine.RegisterScene("Arena", () =>
        {
            GameObject prefab = Engine.Asset(new GameObject("Raider"));
            spawns.Prefab = prefab.AddComponent<Raider>();
            prefab.GetComponent<Rigidbody>().isKinematic = true;
            new GameObject("Goal").AddComponent<NavPoint>().transform.position = new Vector3(0f, 0f, 100f);
            spawns.Points = new SpawnPoint[2];
            for (int i = 0; i < 2; ++i)
            {
                spawns.Points[i] = new GameObject("Spawn" + i).AddComponent<SpawnPoint>();
                // Point 0 is at x = -10 and point 1 at x = 10; tests tell which point was used by
                // comparing SpawnedAt positions.
                spawns.Points[i].transform.position = new Vector3(i == 0 ? -10f : 10f, 0f, 0f);
            }
            spawns.Controller = new GameObject("Spawner").AddComponent<SpawnController>();
            setUp(spawns);
        });
        Engine.LoadScene("Arena");
        // Handlers are attached after LoadScene, so any instance created before this point is
        // missing from Created. Each new spawnable gets its own OnSpawned handler, so a depot
        // instance that is reused adds a SpawnedAt entry every time it spawns.
        spawns.Controller.OnSpawnableInstantiated += s =>
        {
            spawns.Created.Add(s);
            s.OnSpawned += (spawned, point) => spawns.SpawnedAt.Add(point);
        };
        spawns.Controller.OnNewLevelReached += level => spawns.Levels.Add(level);
        return spawns;
    }

    /// <summary>
    /// Fills every slot with the same prefab. Delays keep the component defaults unless the caller
    /// sets them.
    /// </summary>
    static SpawnSimpleWave SimpleWave(Spawns spawns, string name, int count, params SpawnPoint[] points)
    {
        SpawnSimpleWave wave = new GameObject(name).AddComponent<SpawnSimpleWave>();
        wave.SpawnPoints = points;
        wave.SpawningObjects = new Spawnable[count];
        for (int i = 0; i < count; ++i)
        {
            wave.SpawningObjects[i] = spawns.Prefab;
        }
        spawns.Waves.Add(wave);
        return wave;
    }

    static SpawnController.Level Level(SpawnController.ActivationType activation, int valueNeeded, params SpawnWave[] waves)
    {
        SpawnController.Level level = new SpawnController.Level();
        level.Waves = waves;
        level.ActivationType = activation;
        level.ValueNeeded = valueNeeded;
        // The tests treat 50 as the share of a wave that must be back in the depot before the next
        // wave starts: one of three returned (33%) starts nothing, and two of three (67%) starts
        // the second wave.
        level.NextWaveStart = 50;
        return level;
    }

    /// <summary>
    /// Counts only raiders whose status is Roaming, so depot and not-yet-spawned instances are left
    /// out.
    /// </summary>
    static List<Raider> Roaming()
    {
        List<Raider> roaming = new List<Raider>();
        foreach (Raider raider in UnityEngine.Object.FindObjectsOfType<Raider>())
        {
            if (raider.SpawnStatus == SpawnableAI.SpawnableStatus.Roaming)
            {
                roaming.Add(raider);
            }
        }
        return roaming;
    }

    [Fact]
    public void WavesSpawnOneRaiderPerDelayAndTheNextWaveStartsWhenHalfHaveReturned()
    {
        Spawns spawns = SpawnScene(s =>
        {
            SpawnSimpleWave first = SimpleWave(s, "First", 3, s.Points[0]);
            first.WaveDelay = 1f;
            first.SpawnDelay = 0.5f;
            SpawnSimpleWave second = SimpleWave(s, "Second", 3, s.Points[1]);
            second.SpawnDelay = 0.5f;
            s.Controller.Levels = new[] { Level(SpawnController.ActivationType.Score, 0, first, second) };
        });
        // With no Resume call, two seconds pass and nothing spawns.
        Engine.Run(2f, 0.1f);
        Assert.Empty(Roaming());

        spawns.Controller.Resume();
        // WaveDelay 1 and SpawnDelay 0.5 give spawns at about 1.0, 1.5 and 2.0 seconds after
        // Resume. Traced: none by 0.95 s, one by 1.15 s, two by 1.7 s, and all three by 3.7 s.
        Engine.Run(0.95f, 0.1f);
        Assert.Empty(Roaming());
        Engine.Run(0.2f, 0.1f);
        Assert.Single(Roaming());
        Engine.Run(0.55f, 0.1f);
        Assert.Equal(2, Roaming().Count);
        Engine.Run(2f, 0.1f);
        List<Raider> first = Roaming();
        Assert.Equal(3, first.Count);
        Assert.Equal(new[] { new Vector3(-10f, 0f, 0f), new Vector3(-10f, 0f, 0f), new Vector3(-10f, 0f, 0f) }, spawns.SpawnedAt);
        foreach (Raider raider in first)
        {
            // z above 1 shows each raider moved toward the goal, and the name shows instances keep
            // the prefab's name unchanged.
            Assert.True(raider.transform.position.z > 1f);
            Assert.Equal("Raider", raider.name);
        }

        // One of three returned is below the 50 threshold, so a full second passes with no new
        // wave.
        first[0].ReturnToDepot();
        Engine.Run(1f, 0.1f);
        Assert.Equal(2, Roaming().Count);
        first[1].ReturnToDepot();
        // ReturnToDepot deactivates the raider within the same call, before any further tick.
        Assert.False(first[1].gameObject.activeSelf);
        Engine.Run(2f, 0.1f);

        // The second wave reuses the two returned raiders and creates one new one. That gives 1 +
        // 3 = 4 roaming and 3 + 1 = 4 created. The sixth spawn, at index 5, is the second wave's
        // third, at x = 10.
        List<Raider> now = Roaming();
        Assert.Equal(4, now.Count);
        Assert.Contains(first[0], now);
        Assert.Contains(first[1], now);
        Assert.Equal(new Vector3(10f, 0f, 0f), spawns.SpawnedAt[5]);
        Assert.Equal(4, spawns.Created.Count);
        Assert.Equal(4, spawns.Controller.CreatedSpawnables.Count);
    }

    [Fact]
    public void GroupWaveSpawnsARowOfEachGroupPerTickAndEndsATickAfterTheLast()
    {
        // Captured outside the builder so the finish event can be subscribed after the scene has
        // loaded.
        SpawnGroupWave wave = null;
        Spawns spawns = SpawnScene(s =>
        {
            wave = new GameObject("Pincer").AddComponent<SpawnGroupWave>();
            wave.SpawnDelay = 1f;
            SpawnGroupWave.SpawningGroup left = new SpawnGroupWave.SpawningGroup();
            left.SpawnPoints = new[] { s.Points[0] };
            left.SpawningObjects = new Spawnable[] { s.Prefab, s.Prefab };
            SpawnGroupWave.SpawningGroup right = new SpawnGroupWave.SpawningGroup();
            right.SpawnPoints = new[] { s.Points[1] };
            right.SpawningObjects = new Spawnable[] { s.Prefab };
            wave.SpawningGroups = new[] { left, right };
            SpawnController.Level level = Level(SpawnController.ActivationType.Score, 0, wave);
            level.AmountOfWaves = 1;
            s.Controller.Levels = new[] { level };
        });
        int finished = 0;
        Engine.Frame(FrameTime);
        wave.OnFinshedWave += w => finished++;
        spawns.Controller.Resume();

        // The first row spawns at once: left's first raider and right's only raider, recorded in
        // group order (-10 before 10).
        Engine.Frame(0.1f);
        Engine.Frame(0.1f);
        Assert.Equal(2, Roaming().Count);
        Assert.Equal(new[] { new Vector3(-10f, 0f, 0f), new Vector3(10f, 0f, 0f) }, spawns.SpawnedAt);
        // After one SpawnDelay the second row holds only left's second raider, because right has
        // none left.
        Engine.Run(1.05f, 0.1f);
        Assert.Equal(3, Roaming().Count);
        Assert.Equal(new Vector3(-10f, 0f, 0f), spawns.SpawnedAt[2]);
        Assert.Equal(0, finished);
        // The wave reports finished one SpawnDelay after its last spawn, not at that spawn.
        Engine.Run(1.05f, 0.1f);
        Assert.Equal(1, finished);

        foreach (Raider raider in Roaming())
        {
            raider.ReturnToDepot();
        }
        // AmountOfWaves 1 means no further wave refills the scene. PercentageReturned then reads
        // 1, a fraction rather than the 0–100 scale of NextWaveStart.
        Engine.Run(3f, 0.1f);
        Assert.Empty(Roaming());
        Assert.Equal(1f, wave.PercentageReturned);
    }

    [Fact]
    public void ScoreAndCountJumpToTheHighestLevelTheyReachOfTheirKind()
    {
        Spawns spawns = SpawnScene(s =>
        {
            SpawnSimpleWave[] waves = new SpawnSimpleWave[4];
            for (int i = 0; i < 4; ++i)
            {
                waves[i] = SimpleWave(s, "Wave" + i, 1, s.Points[i % 2]);
            }
            // Levels by index: 0 needs score 50, 1 needs score 100, 2 needs count 5, and 3 needs
            // score 300.
            s.Controller.Levels = new[]
            {
                Level(SpawnController.ActivationType.Score, 50, waves[0]),
                Level(SpawnController.ActivationType.Score, 100, waves[1]),
                Level(SpawnController.ActivationType.Count, 5, waves[2]),
                Level(SpawnController.ActivationType.Score, 300, waves[3]),
            };
        });
        spawns.Controller.Resume();
        // The score starts below 50, so no level is active and nothing spawns.
        Engine.Run(1f, 0.1f);
        Assert.Empty(Roaming());

        // A score of 120 meets both score levels 0 and 1. Only the highest, 1, is reported, and
        // its single wave spawns at point 1 (x = 10).
        spawns.Controller.ScoreReached(120);
        Engine.Run(0.5f, 0.1f);
        Assert.Equal(new[] { 1 }, spawns.Levels);
        Assert.Equal(new[] { new Vector3(10f, 0f, 0f) }, spawns.SpawnedAt);

        // A score of 150 stays at level 1, and a count of 2 is below 5. A score of 350 reaches
        // level 3. A count of 9 meets level 2, but that is below the current level, so no event
        // fires, leaving [1, 3].
        spawns.Controller.ScoreReached(150);
        spawns.Controller.CountReached(2);
        spawns.Controller.ScoreReached(350);
        spawns.Controller.CountReached(9);
        Assert.Equal(new[] { 1, 3 }, spawns.Levels);
    }

    [Fact]
    public void ALevelLimitedToOneWaveStartsNoOtherWhenItsSpawnablesReturn()
    {
        Spawns spawns = SpawnScene(s =>
        {
            SpawnSimpleWave first = SimpleWave(s, "First", 1, s.Points[0]);
            SpawnSimpleWave second = SimpleWave(s, "Second", 1, s.Points[1]);
            SpawnController.Level level = Level(SpawnController.ActivationType.Score, 0, first, second);
            level.AmountOfWaves = 1;
            s.Controller.Levels = new[] { level };
        });
        spawns.Controller.Resume();
        // The only raider returns (100%, above 50), yet the second wave never starts because the
        // level allows one wave.
        Engine.Run(0.5f, 0.1f);
        Roaming()[0].ReturnToDepot();
        Engine.Run(2f, 0.1f);

        Assert.Empty(Roaming());
    }

    [Fact]
    public void PreloadedSpawnablesWaitInTheDepotAndAreUsedFirst()
    {
        Spawns spawns = SpawnScene(s =>
        {
            SpawnSimpleWave wave = SimpleWave(s, "First", 2, s.Points[0]);
            wave.SpawnDelay = 0.1f;
            s.Controller.Levels = new[] { Level(SpawnController.ActivationType.Score, 0, wave) };
            SpawnController.PreloadSpawnable preload = new SpawnController.PreloadSpawnable();
            preload.Spawnable = s.Prefab;
            preload.Amount = 2;
            s.Controller.PreloadSpawnables = new[] { preload };
        });
        // One frame after loading, the two preloaded instances exist but none are roaming.
        Engine.Frame(FrameTime);
        Assert.Equal(2, spawns.Controller.CreatedSpawnables.Count);
        Assert.Empty(Roaming());

        spawns.Controller.Resume();
        // The wave of two draws both preloaded instances, so the created count stays at 2.
        Engine.Run(1f, 0.1f);
        Assert.Equal(2, Roaming().Count);
        Assert.Equal(2, spawns.Controller.CreatedSpawnables.Count);
    }

    [Fact]
    public void APausedWaveHoldsItsDelayAndSpawnsAfterResuming()
    {
        SpawnSimpleWave wave = null;
        Spawns spawns = SpawnScene(s =>
        {
            wave = SimpleWave(s, "First", 1, s.Points[0]);
            wave.WaveDelay = 1f;
            s.Controller.Levels = new[] { Level(SpawnController.ActivationType.Score, 0, wave) };
        });
        spawns.Controller.Resume();
        // 0.5 s runs before the pause and 0.4 s after it, 0.9 s in total, short of WaveDelay 1.
        // Another 0.3 s reaches 1.2 s and spawns the raider, so the 2 s paused do not count.
        Engine.Run(0.5f, 0.1f);
        wave.Pause();
        Engine.Run(2f, 0.1f);
        wave.Resume();
        Engine.Run(0.4f, 0.1f);
        Assert.Empty(Roaming());
        Engine.Run(0.3f, 0.1f);
        Assert.Single(Roaming());
    }

    [Fact]
    public void ALevelWithoutWavesFailsAtStart()
    {
        List<string> errors = new List<string>();
        SpawnScene(s => s.Controller.Levels = new[] { Level(SpawnController.ActivationType.Score, 0) });
        // Registered after SpawnScene, so only messages logged during the first frame are
        // collected.
        Application.RegisterLogCallback((condition, stack, type) => errors.Add(condition));
        Engine.Frame(FrameTime);

        Assert.Contains("Exception: Level 0 specified without waveindices!", errors);
    }

    [Fact]
    public void RaiderRoamsToItsNavPointStopsWhilePausedAndGoesBackWhenReturned()
    {
        Spawns spawns = SpawnScene(s =>
        {
            // An empty level list keeps the controller from spawning anything, so the test drives
            // the raider by hand.
            s.Controller.Levels = new SpawnController.Level[0];
        });
        Raider raider = (Raider)spawns.Controller.RetrieveFromDepot(spawns.Prefab);
        raider.gameObject.SetActive(true);
        raider.Spawn(new Vector3(0f, 0f, 10f));
        // Ten 0.1 s ticks move the raider from z = 10 to about 13.5, so it travels about 3.5 units
        // per second toward the goal.
        Engine.Run(1f, 0.1f);
        Near(new Vector3(0f, 0f, 13.5f), raider.transform.position, 0.05f);

        raider.Pause();
        Engine.Run(1f, 0.1f);
        Near(new Vector3(0f, 0f, 13.5f), raider.transform.position, 0.05f);
        raider.Resume();
        Engine.Run(1f, 0.1f);
        // While paused it holds 13.5; after resuming, another second adds 3.5 and reaches 17.
        Near(new Vector3(0f, 0f, 17f), raider.transform.position, 0.05f);

        raider.ReturnToDepot();
        // Once returned, it is NotSpawned, inactive, back at the z = 10 spawn position, and it is
        // the same instance the depot hands out next.
        Engine.Run(1f, 0.1f);
        Assert.Equal(SpawnableAI.SpawnableStatus.NotSpawned, raider.SpawnStatus);
        Assert.False(raider.gameObject.activeSelf);
        Near(new Vector3(0f, 0f, 10f), raider.transform.position);
        Assert.Same(raider, spawns.Controller.RetrieveFromDepot(spawns.Prefab));
    }
}
