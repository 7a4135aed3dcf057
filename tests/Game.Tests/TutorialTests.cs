// Tutorials: the library's sequencing (NTTutorialManager, NTTutorial) and the game's tutorial level.
using System;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    /// <summary>
    /// Builds a library tutorial with a child panel at zero scale and a disabled 0.25 s TweenScale
    /// from zero. The test reads whether the tutorial is showing from the panel's scale alone.
    /// </summary>
    static NTTutorial LibraryTutorial(string name, float delayBegin, string finishCondition)
    {
        NTTutorial tutorial = new GameObject(name).AddComponent<NTTutorial>();
        tutorial.DelayBegin = delayBegin;
        tutorial.FinishCondition = finishCondition;
        GameObject panel = new GameObject(name + "Panel");
        panel.transform.parent = tutorial.transform;
        panel.transform.localScale = Vector3.zero;
        TweenScale tween = panel.AddComponent<TweenScale>();
        tween.from = Vector3.zero;
        tween.duration = 0.25f;
        tween.enabled = false;
        return tutorial;
    }

    [Fact]
    public void TutorialManagerPlaysItsTutorialsInOrderUntilEachConditionIsMet()
    {
        Engine.Reset();
        NTTutorial fly = null, fire = null;
        Engine.RegisterScene("Level", () =>
        {
            fly = LibraryTutorial("Fly", 1f, "Flew");
            fire = LibraryTutorial("Fire", 0.5f, "Fired");
            new GameObject("Tutorials").AddComponent<NTTutorialManager>().Tutorials = new NTTutorial[] { fly, fire };
        });
        int allFinished = 0;
        Action finished = () => allFinished++;
        // OnAllTutorialsFinished is static, so the finally block removes the handler to keep it
        // from counting events in other tests.
        NTTutorialManager.OnAllTutorialsFinished += finished;
        try
        {
            Engine.LoadScene("Level");
            Transform flyPanel = fly.transform.GetChild(0), firePanel = fire.transform.GetChild(0);

            // Fly waits 1 s, so its panel is still zero at 0.9 s. "Fired" arrives while Fly is
            // current and must not end it. By 1.4 s the panel has fully scaled to one.
            Engine.Run(0.9f);
            Assert.Equal(Vector3.zero, flyPanel.localScale);
            NTTutorialManager.ConditionMet("Fired");
            Engine.Run(0.5f);
            Assert.Equal(Vector3.one, flyPanel.localScale);

            // Meeting "Flew" shrinks Fly's panel back to zero within 0.4 s, while Fire, with its
            // 0.5 s delay, has not shown yet. By 0.9 s after "Flew", Fire's panel is at full
            // scale.
            NTTutorialManager.ConditionMet("Flew");
            Engine.Run(0.4f);
            Assert.Equal(Vector3.zero, flyPanel.localScale);
            Assert.Equal(Vector3.zero, firePanel.localScale);
            Engine.Run(0.5f);
            Assert.Equal(Vector3.one, firePanel.localScale);

            // Meeting the last condition takes effect at once, with no frames run: both tutorial
            // objects are deactivated and the finished event fires exactly once.
            NTTutorialManager.ConditionMet("Fired");
            Assert.False(fly.gameObject.activeSelf);
            Assert.False(fire.gameObject.activeSelf);
            Assert.Equal(1, allFinished);
        }
        finally
        {
            NTTutorialManager.OnAllTutorialsFinished -= finished;
        }
    }

    /// <summary>
    /// Gives a named object's screen position as integer "x y", in the form the harness's touch
    /// command takes.
    /// </summary>
    static string OnScreen(string name)
    {
        Vector3 point = Camera.main.WorldToScreenPoint(GameObject.Find(name).transform.position);
        return (int)point.x + " " + (int)point.y;
    }

    static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    [Fact]
    public void TutorialLevelTeachesFlyingAndShootingThenCountsItsTutorials()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Tutorial))
        {
            Assert.True(GameplayManager.IsTutorial);
            // The first tap is at 640 360. Half a second later the camera glow is on but the fly
            // hint is not, and the hint appears after another 0.5 s.
            player.Do("touch 640 360\nlift\nwait 0.5");
            Assert.True(Camera.main.GetComponent<GlowEffect>().enabled);
            Assert.False(Find<UILabel>("FlyHint").enabled);
            player.Do("wait 0.5");
            Assert.True(Find<UILabel>("FlyHint").enabled);

            AimPointHelper aim = Find<AimPointHelper>("AimPoint");
            Renderer circle = Find<MeshRenderer>("AimingCircle");
            // Before any touch, the aiming circle uses NotTouchingMaterial and its effect plays.
            // Holding on FlyHere switches the circle to MovingMaterial.
            Assert.Same(aim.NotTouchingMaterial, circle.sharedMaterial);
            Assert.True(aim.NotTouchingEffect.isPlaying);
            player.Do("touch " + OnScreen("FlyHere") + "\nwait 1");
            Assert.Same(aim.MovingMaterial, circle.sharedMaterial);
            // After 2.5 s more of holding, a lift and 2 s of waiting, the target tutorial must be
            // running and the not-touching look must be off.
            player.Do("wait 2.5\nlift\nwait 2");
            Assert.True(Find<TargetTutorial>("TrainingTarget").IsRunning);
            Assert.NotSame(aim.NotTouchingMaterial, circle.sharedMaterial);
            Assert.False(aim.NotTouchingEffect.isPlaying);
            // After tapping the target, 30 s on autopilot must finish the level. Both missions
            // must have succeeded, the summary panel must be shown and the main panel must be
            // gone.
            player.Do("touch " + OnScreen("TrainingTarget") + "\nlift\nwait 3");
            player.Do("click AutoPilotButton\nwait 30");

            Assert.True(Find<Mission>("LearnToFly").WasSuccessful);
            Assert.True(Find<Mission>("LearnToShoot").WasSuccessful);
            Assert.Equal(GameStatus.GameOver, Find<GameplayManager>("GameplayManager").Status);
            Assert.NotNull(GameObject.Find("SummaryPanel"));
            Assert.Null(GameObject.Find("MainPanel"));
            // Both tutorials are counted as started and as finished. 0 is only the default when a
            // key is unset.
            Assert.Equal(2, EncryptedPlayerPrefs.GetInt("CR_TutStart", 0));
            Assert.Equal(2, EncryptedPlayerPrefs.GetInt("CR_TutFinish", 0));
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void InputTutorialEndsOnlyOnTheInputItWaitsFor()
    {
        // inputs and kinds are paired by index: inputs[k] is the gesture that should end a
        // tutorial waiting for kinds[k].
        string[] inputs = { "touch 640 500\nlift\nwait 0.5", "touch 640 500\nlift\ntouch 640 500\nlift\nwait 0.5", "touch 640 500\nwait 0.5", "lift\nwait 0.1" };
        InputType[] kinds = { InputType.Click, InputType.DoubleClick, InputType.Held, InputType.HeldRelease };
        for (int kind = 0; kind < kinds.Length; ++kind)
        {
            Engine.Reset();
            using (PlayerHarness player = new PlayerHarness(LevelScenes.Tutorial))
            {
                InputTutorial tutorial = Find<InputTutorial>("FlyTutorial");
                tutorial.TypeOfInput = kinds[kind];
                player.Do("touch 640 360\nlift\nwait 1");
                // Every earlier gesture is played first and must leave the tutorial running. For
                // Held (k = 2), for example, a click and then a double click are tried.
                // HeldRelease's lone "lift" relies on the finger that inputs[2] left down.
                for (int input = 0; input < kind; ++input)
                {
                    player.Do(inputs[input]);
                }
                Assert.True(tutorial.IsRunning, kinds[kind].ToString());
                Assert.True(Find<UILabel>("FlyHint").enabled);
                Assert.NotNull(GameObject.Find("FlyHere"));

                // The matching gesture must end the tutorial, hide the hint and remove the FlyHere
                // marker.
                player.Do(inputs[kind]);

                Assert.False(tutorial.IsRunning, kinds[kind].ToString());
                Assert.False(Find<UILabel>("FlyHint").enabled);
                Assert.Null(GameObject.Find("FlyHere"));
                Assert.Empty(player.Errors);
            }
        }
    }

    [Fact]
    public void TargetTutorialRunsFromDetectionUntilItsTargetIsDestroyed()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Tutorial))
        {
            Destructible target = Find<Destructible>("TrainingTarget");
            TargetTutorial tutorial = target.GetComponent<TargetTutorial>();
            // Flying completes LearnToFly, while LearnToShoot is still null (undecided) and the
            // target tutorial has not begun.
            player.Do("touch 640 360\nlift\nwait 1\ntouch 640 500\nwait 0.5\nlift");
            Assert.True(Find<Mission>("LearnToFly").WasSuccessful);
            Assert.Null(Find<Mission>("LearnToShoot").WasSuccessful);
            Assert.False(tutorial.IsRunning);

            // Detection starts the tutorial and shows its hint. It also sets the static
            // SlowMotionFactor to the manager's SlowMoFactor, which returns to null after
            // SlowMotionTime.
            target.Detected(true, false);
            player.Do("wait 0.5");
            Assert.True(tutorial.IsRunning);
            Assert.True(Find<UILabel>("TargetHint").enabled);
            Assert.Equal(Find<GameplayManager>("GameplayManager").SlowMoFactor, GameplayManager.SlowMotionFactor);
            player.Do("wait " + tutorial.SlowMotionTime);
            Assert.Null(GameplayManager.SlowMotionFactor);

            // A hit equal to the target's full Health destroys it. A detection after that must not
            // start the tutorial again.
            target.Hit(target.Health, Unit.ActiveHelicopter, WeaponType.Projectile);
            target.Detected(true, false);
            player.Do("wait 0.5");

            Assert.Equal(Destructible.State.Destroyed, target.Status);
            Assert.False(tutorial.IsRunning);
            Assert.False(Find<UILabel>("TargetHint").enabled);
            Assert.True(Find<Mission>("LearnToShoot").WasSuccessful);
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void RestartHidesTheRunningTutorial()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Tutorial))
        {
            // Restarting from the pause menu while the fly tutorial is showing must stop it and
            // hide both its hint and the FlyHere marker.
            player.Do("touch 640 360\nlift\nwait 1\nclick PauseButton\nclick RestartButton");

            Assert.False(Find<InputTutorial>("FlyTutorial").IsRunning);
            Assert.False(Find<UILabel>("FlyHint").enabled);
            Assert.Null(GameObject.Find("FlyHere"));
            Assert.Empty(player.Errors);
        }
    }
}
