// The level scenes as the player meets them: start, tutorial lessons, special weapons, return to base and summary.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelSceneTests
{
    [Fact]
    public void FirstClickStartsPlayAndTheFirstMission()
    {
        Engine.Reset();
        List<Mission> started = new List<Mission>();
        Action<Mission> record = mission => started.Add(mission);
        Mission.OnMissionStarted += record;
        try
        {
            using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
            {
                GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
                player.Do("wait 1");
                Assert.Equal(GameStatus.Start, manager.Status);
                Assert.Empty(started);

                player.Do("touch 640 360\nlift\nwait 1");

                Assert.Equal(GameStatus.Playing, manager.Status);
                Assert.Contains(manager.Missions[0], started);
                Assert.DoesNotContain(manager.Missions[1], started);
                Assert.Equal(manager.Missions[0].MissionTitle, GameObject.Find("MissionMessage/Label").GetComponent<UILabel>().text);
                Assert.Empty(player.Errors);
            }
        }
        finally
        {
            Mission.OnMissionStarted -= record;
        }
    }

    [Fact]
    public void HoldingFinishesTheFlyingLessonAndTakesOff()
    {
        Engine.Reset();
        List<Mission> succeeded = new List<Mission>();
        Action<Mission> record = mission => succeeded.Add(mission);
        Mission.OnMissionSucceeded += record;
        try
        {
            using (PlayerHarness player = new PlayerHarness(LevelScenes.Tutorial))
            {
                GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
                player.Do("touch 640 360\nlift\nwait 1");
                Assert.DoesNotContain(manager.Missions[0], succeeded);

                player.Do("touch 640 600\nwait 1\nlift");

                Assert.Contains(manager.Missions[0], succeeded);
                Assert.DoesNotContain(manager.Missions[1], succeeded);
                Assert.NotEqual(FlyingState.Landed, UnityEngine.Object.FindObjectOfType<Helicopter>().FlyingStatus);
                Assert.Empty(player.Errors);
            }
        }
        finally
        {
            Mission.OnMissionSucceeded -= record;
        }
    }

    [Fact]
    public void FirstKillUnlocksTheEmpThatFreezesTheEnemies()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1, true))
        {
            player.Do("touch 640 360\nlift\nwait 1");
            Assert.Null(GameObject.Find("SpecialButton_Predator"));

            string output = player.Do("key KeypadPlus\nwait 0.5\nclick SpecialButton_EMP\nwait 0.5");

            Assert.DoesNotContain("Not clickable", output);
            Assert.True(GameObject.Find("Bunker").GetComponent<Destructible>().Empd);
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void AutopilotLandingAtBaseAfterTheLastMissionShowsTheSummary()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1, true))
        {
            GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
            player.Do("touch 640 360\nlift\nwait 1\nkey M\nwait 1\nkey M\nwait 1");
            Assert.Equal(GameStatus.ReturnToBase, manager.Status);

            player.Do("touch 640 360\nwait 2\nlift\nclick AutoPilotButton\nwait 20");

            Assert.Equal(GameStatus.GameOver, manager.Status);
            Assert.NotNull(GameObject.Find("SummaryPanel"));
            Assert.Null(GameObject.Find("MainPanel"));
            Assert.True(player.Errors.Count == 0, string.Join("\n", player.Errors));
        }
    }
}
