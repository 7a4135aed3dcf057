// The start: Title's delay before the menu, every scene built by Player and run.
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts from Engine.Reset, then loads a scene through a PlayerHarness and checks which
/// scene is loaded afterwards.
/// </summary>
public class StartTests
{
    [Fact]
    public void TitleLoadsTheMenuOnceStartDelayHasPassed()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(FrontEndScenes.Title))
        {
            float delay = UnityEngine.Object.FindObjectOfType<TitleManager>().StartDelay;

            // Running 0.1 s short of StartDelay must still show Title, and the next 0.2 s passes
            // the delay by 0.1 s. With a 3 s delay, for example, Title is still loaded at 2.9 s
            // and Menu is loaded at 3.1 s.
            Engine.Run(delay - 0.1f);
            Assert.Equal(FrontEndScenes.Title, Engine.LoadedScene);

            Engine.Run(0.2f);
            Assert.Equal(FrontEndScenes.Menu, Engine.LoadedScene);
        }
    }

    [Theory]
    [InlineData(FrontEndScenes.Title)]
    [InlineData(FrontEndScenes.Menu)]
    [InlineData(FrontEndScenes.Loading)]
    [InlineData(FrontEndScenes.DemoLoading)]
    [InlineData(FrontEndScenes.DemoMenu)]
    [InlineData(LevelScenes.Tutorial)]
    [InlineData(LevelScenes.Mission1)]
    [InlineData(LevelScenes.Mission2)]
    public void SceneBuildsAndRunsWithoutErrors(string scene)
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(scene))
        {
            // After two seconds of play, each scene must still be the one requested, and the
            // harness must have recorded no errors.
            player.Do("wait 2");

            Assert.Equal(scene, Engine.LoadedScene);
            Assert.Empty(player.Errors);
        }
    }
}
