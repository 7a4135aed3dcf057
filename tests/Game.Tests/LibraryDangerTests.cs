/*
 * Tests for the dangers that catch and kill an IKillable, each built with one scene helper and
 * driven frame by frame through the Engine test host. DangerScene places a danger with a trigger
 * box and a victim far from it and runs one 0.1 s frame. Enter and Leave then move the victim into
 * or out of the box and run one more frame. Most timings use 0.1 s frames, and configured delays
 * often end in .05 so that a threshold falls between two frames rather than on one. Victim records
 * the calls a danger makes on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LibraryDangerTests
{
    /// <summary>
    /// Passes when the straight-line distance between the two points is under the tolerance
    /// (default 0.001), and prints both vectors on failure.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + " but was " + actual);
    }

    /// Something a danger can kill: it records what the danger does to it.
    class Victim : MonoBehaviour, IKillable
    {
        /// <summary>
        /// Keeps every call in order as "dying &lt;id&gt;" or "killed &lt;id&gt;", so tests can
        /// compare the exact sequence a danger produced.
        /// </summary>
        public List<string> Calls = new List<string>();
        public Vector3 Pulled;

        public void StartDying(string deathId)
        {
            Calls.Add("dying " + deathId);
        }

        /// <summary>
        /// Reports every kill as done, so the tests only see what a danger does after a kill that
        /// went through.
        /// </summary>
        public bool Kill(string deathId)
        {
            Calls.Add("killed " + deathId);
            return true;
        }

        public void Influence(Vector3 influence)
        {
            // Adds up every influence, so Pulled is the total pull over the whole hold rather than
            // the last push.
            Pulled += influence;
        }
    }

    /// A danger of type T with a trigger box at the given place, and a victim far away.
    static T DangerScene<T>(Vector3 at, out Victim victim, Action<T> setUp = null) where T : Danger
    {
        // Clears the earlier test's scenes and objects, so each test builds its own.
        Engine.Reset();
        T danger = null;
        Victim made = null;
        Engine.RegisterScene("Field", () =>
        {
            GameObject go = new GameObject("Danger");
            go.transform.position = at;
            go.AddComponent<BoxCollider>().isTrigger = true;
            danger = go.AddComponent<T>();
            GameObject target = new GameObject("Horse");
            // Far enough from any danger the tests place that nothing touches until Enter moves
            // it.
            target.transform.position = new Vector3(100f, 0f, 100f);
            target.AddComponent<BoxCollider>();
            // In Unity a trigger only reports contact when one of the two colliders has a
            // Rigidbody; being kinematic, it stays where the test puts it.
            target.AddComponent<Rigidbody>().isKinematic = true;
            made = target.AddComponent<Victim>();
            // Runs while the scene is built, before the first frame, so the danger's Start already
            // sees the configured fields.
            if (setUp != null)
            {
                setUp(danger);
            }
        });
        Engine.LoadScene("Field");
        victim = made;
        // Lets Start run before the test acts; this 0.1 s also counts toward any timer that starts
        // at Start.
        Engine.Frame(0.1f);
        return danger;
    }

    static void Enter(Victim victim, Vector3 at)
    {
        // Moving the victim onto the danger takes effect on the next frame, which also advances
        // the danger's timers by 0.1 s.
        victim.transform.position = at;
        Engine.Frame(0.1f);
    }

    static void Leave(Victim victim)
    {
        // Puts the victim back where it started, out of reach.
        victim.transform.position = new Vector3(100f, 0f, 100f);
        Engine.Frame(0.1f);
    }

    [Fact]
    public void DangerHoldsAVictimForItsDelayThenKillsItWithItsEffects()
    {
        Victim victim;
        List<string> events = new List<string>();
        Danger danger = DangerScene<Danger>(new Vector3(5f, 3f, 2f), out victim, d =>
        {
            d.KillDelay = 0.5f;
            d.DeathId = "Crush";
            d.AttackEffect = Engine.Asset(new GameObject("Dust"));
            d.KillingEffect = Engine.Asset(new GameObject("Blood"));
        });
        danger.OnKilling += (d, k) => events.Add("killing " + ((Victim)k).name);
        danger.OnKilled += (d, k) => events.Add("killed " + ((Victim)k).name);

        // The contact frame brings StartDying and OnKilling at once, while the kill itself waits
        // for KillDelay.
        Enter(victim, new Vector3(5f, 3f, 2f));
        Assert.Equal(new[] { "dying Crush" }, victim.Calls);
        Assert.Equal(new[] { "killing Horse" }, events);
        Assert.True(danger.Killing);
        // The danger sits at height 3; the test expects the attack effect at height 1, and below
        // the blood at 1.5.
        Near(new Vector3(5f, 1f, 2f), GameObject.Find("Dust(Clone)").transform.position);
        Assert.Null(GameObject.Find("Blood(Clone)"));

        // Four more 0.1 s frames make 0.4 s of a 0.5 s delay, so no kill yet; the fifth frame
        // reaches 0.5 s and kills.
        Engine.Run(0.4f, 0.1f);
        Assert.Single(victim.Calls);
        Engine.Frame(0.1f);
        Assert.Equal(new[] { "dying Crush", "killed Crush" }, victim.Calls);
        Assert.Equal(new[] { "killing Horse", "killed Horse" }, events);
        Near(new Vector3(5f, 1.5f, 2f), GameObject.Find("Blood(Clone)").transform.position);
        // Killing still reads true on the kill frame and clears only on the frame after.
        Engine.Frame(0.1f);
        Assert.False(danger.Killing);
    }

    [Fact]
    public void DangerWithoutDelayKillsOnContact()
    {
        Victim victim;
        Danger danger = DangerScene<Danger>(Vector3.zero, out victim, d => d.KillingEffect = Engine.Asset(new GameObject("Blood")));

        Enter(victim, Vector3.zero);

        // Without a delay there is no StartDying call, only one Kill on the contact frame.
        Assert.Equal(new[] { "killed " }, victim.Calls);
        Assert.False(danger.Killing);
        Assert.NotNull(GameObject.Find("Blood(Clone)"));
    }

    [Fact]
    public void PausedDangerKillsOnlyAfterTheRestOfItsDelayOnceResumed()
    {
        Victim victim;
        Danger danger = DangerScene<Danger>(Vector3.zero, out victim, d => d.KillDelay = 0.5f);

        Enter(victim, Vector3.zero);
        // 0.2 s of the 0.5 s delay passes before the pause; the paused second must not count, so
        // 0.2 s after Resume makes 0.4 s and the next frame ends it.
        Engine.Run(0.2f, 0.1f);
        danger.Pause();
        Engine.Run(1f, 0.1f);
        danger.Resume();
        Engine.Run(0.2f, 0.1f);
        Assert.Single(victim.Calls);
        Assert.True(danger.Killing);

        Engine.Frame(0.1f);
        Assert.Equal(2, victim.Calls.Count);
    }

    [Fact]
    public void DangersFailAtStartWithoutTheirColliderOrPath()
    {
        Engine.Reset();
        List<string> errors = new List<string>();
        Engine.RegisterScene("Field", () =>
        {
            new GameObject("Pit").AddComponent<Danger>();
            GameObject saw = new GameObject("Saw");
            saw.AddComponent<BoxCollider>();
            saw.AddComponent<PathedDanger>();
        });
        Engine.LoadScene("Field");
        // The hook goes in after loading and before the first frame, because the missing collider
        // and path are expected to be reported when Start runs then.
        Application.RegisterLogCallback((condition, stack, type) => errors.Add(condition));
        Engine.Frame(0.1f);

        Assert.Contains("Exception: Collider needed for Pit", errors);
        Assert.Contains("Exception: Pathed danger needs a path: Saw", errors);
    }

    [Fact]
    public void InfluenceDangerPullsItsHeldVictimUntilTheKill()
    {
        Victim victim;
        DangerScene<InfluenceDanger>(Vector3.zero, out victim, d =>
        {
            d.KillDelay = 0.5f;
            d.Influence = new Vector3(0f, 0f, -1f);
            d.Speed = 2f;
        });

        Enter(victim, Vector3.zero);
        Engine.Run(1f, 0.1f);

        Assert.Equal(2, victim.Calls.Count);
        // The allowed error of 0.21 covers one 0.1 s frame of pull at Speed 2 (2 × 0.1 = 0.2)
        // either way.
        Near(new Vector3(0f, 0f, -1f), victim.Pulled, 0.21f);
    }

    [Fact]
    public void MovementDangerRunsItsDistanceReturnsAndWaitsBetweenRunsHeldByPause()
    {
        Victim victim;
        MovementDanger danger = DangerScene<MovementDanger>(Vector3.zero, out victim, d =>
        {
            d.Direction = new Vector3(0f, 0f, 2f);
            d.Speed = 3f;
            d.Distance = 2.9f;
            d.InitialDelay = 1.05f;
            d.DelayBetween = 2.05f;
        });

        // Positions step 0.6 per frame (Speed 3 × Direction length 2 × 0.1 s). After 1.05 s of
        // delay, four steps give 2.4; a fifth would pass Distance 2.9, so the next frame finds the
        // danger back at the start.
        Engine.Run(1.4f, 0.1f);
        Near(new Vector3(0f, 0f, 2.4f), danger.transform.position);
        Engine.Frame(0.1f);
        Near(Vector3.zero, danger.transform.position);

        // The paused second must not count toward DelayBetween 2.05: 21 unpaused frames (2.1 s)
        // pass it, so 20 frames keep it home and the 21st moves it one 0.6 step.
        danger.Pause();
        Engine.Run(1f, 0.1f);
        danger.Resume();
        Engine.Run(2f, 0.1f);
        Near(Vector3.zero, danger.transform.position);
        Engine.Frame(0.1f);
        Near(new Vector3(0f, 0f, 0.6f), danger.transform.position);

        // Reset sends it home and restarts InitialDelay, so 1 s (under 1.05) keeps it still.
        danger.Reset();
        Engine.Run(1f, 0.1f);
        Near(Vector3.zero, danger.transform.position);
    }

    [Fact]
    public void PathedDangerFollowsItsPathWaitsAtTheEndAndStartsOver()
    {
        Victim victim;
        PathedDanger danger = DangerScene<PathedDanger>(Vector3.zero, out victim, d =>
        {
            NTPath path = new GameObject("Track").AddComponent<NTPath>();
            path.Points = new[] { Vector3.zero, new Vector3(10f, 0f, 0f), new Vector3(10f, 0f, 10f) };
            d.Path = path;
            d.Speed = 5f;
            d.EndDelay = 1f;
        });

        Engine.Run(1.05f, 0.1f);
        // The danger is expected still on the first point a little over a second in.
        Near(Vector3.zero, danger.transform.position);
        Engine.Run(1f, 0.1f);
        Assert.Equal(0f, danger.transform.position.z, 3);
        Assert.True(danger.transform.position.x > 3f);

        // The second leg runs along z, so by now it is expected past z = 5 and within 2 of the
        // last point.
        Engine.Run(3f, 0.1f);
        Vector3 end = danger.transform.position;
        Assert.True(Vector3.Distance(new Vector3(10f, 0f, 10f), end) < 2f);
        Assert.True(end.z > 5f);
        // Within EndDelay the danger stays put at the end.
        Engine.Run(0.5f, 0.1f);
        Near(end, danger.transform.position);

        Engine.Run(2f, 0.1f);
        // After the wait it is expected well back toward the start (more than 4 units closer to
        // the origin than the end was).
        Assert.True(Vector3.Distance(Vector3.zero, danger.transform.position) < Vector3.Distance(Vector3.zero, end) - 4f);
    }

    [Fact]
    public void PathedDangerThatPausesWhileKillingStandsStillForTheHold()
    {
        Victim victim;
        PathedDanger danger = DangerScene<PathedDanger>(Vector3.zero, out victim, d =>
        {
            NTPath path = new GameObject("Track").AddComponent<NTPath>();
            path.Points = new[] { Vector3.zero, new Vector3(20f, 0f, 0f) };
            d.Path = path;
            d.Speed = 5f;
            d.KillDelay = 1f;
            d.PauseIfKilling = true;
        });
        Engine.Run(1f, 0.1f);
        Vector3 caught = danger.transform.position;
        Assert.True(caught.x > 1f);

        // The victim is placed where the danger now is, so the hold begins where it was caught.
        Enter(victim, caught);
        Vector3 held = danger.transform.position;
        Engine.Run(0.8f, 0.1f);
        Near(held, danger.transform.position);
        // With KillDelay 1, 0.8 s is still inside the hold; after 0.5 s more the kill is done and
        // the danger has moved on by over 1 unit at Speed 5.
        Engine.Run(0.5f, 0.1f);
        Assert.Equal(2, victim.Calls.Count);
        Assert.True(danger.transform.position.x > held.x + 1f);
    }

    [Fact]
    public void TimedDangerKillsOnlyWhileActiveAndPlaysItsClipsAsItSwitches()
    {
        Victim victim;
        TimedDanger danger = DangerScene<TimedDanger>(Vector3.zero, out victim, d =>
        {
            d.gameObject.AddComponent<Animation>();
            d.TimeActive = 1.05f;
            d.TimeBetweenUse = 2.05f;
            d.ActiveAnim = "Bite";
            d.InactiveAnim = "Rest";
        });
        Animation clips = danger.GetComponent<Animation>();

        // It starts active for 1.05 s, so Rest plays only once that time has passed.
        Engine.Run(1f, 0.1f);
        Assert.False(clips.IsPlaying("Rest"));
        Engine.Run(0.2f, 0.1f);
        Assert.True(clips.IsPlaying("Rest"));

        // Touching while inactive must not catch the victim.
        Enter(victim, Vector3.zero);
        Leave(victim);
        Assert.Empty(victim.Calls);

        danger.Pause();
        // The paused second does not count toward TimeBetweenUse, so 1.5 s after Resume it is
        // still resting and 0.5 s later it bites again.
        Engine.Run(1f, 0.1f);
        danger.Resume();
        Engine.Run(1.5f, 0.1f);
        Assert.True(clips.IsPlaying("Rest"));
        Engine.Run(0.5f, 0.1f);
        Assert.True(clips.IsPlaying("Bite"));

        Enter(victim, Vector3.zero);
        // Now active, contact kills at once (no KillDelay), making one recorded call.
        Assert.Single(victim.Calls);
    }
}
