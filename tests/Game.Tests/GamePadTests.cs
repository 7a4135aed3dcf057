// Gamepad control from the start: the Player's `pad` commands through the demo menu, the menu, a level and its special weapons.
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GamePadTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test and calls Dispose after it, so the pad stored in
    /// GamePad is cleared both before and after each test.
    /// </summary>
    public GamePadTests()
    {
        ForgetPad();
    }

    public void Dispose()
    {
        ForgetPad();
    }

    [Fact]
    public void DemoMenuPadShowsTheControllerLabelTogglesTheMusicAndStartLaunches()
    {
        Engine.Reset();
        // The harness opens the demo menu. Before any pad is connected, the controller label is
        // expected to be off.
        using (PlayerHarness player = new PlayerHarness(FrontEndScenes.DemoMenu))
        {
            UILabel label = GameObject.Find("ControllerLabel").GetComponent<UILabel>();
            Assert.False(label.enabled);

            // A bare "pad" connects a pad and "pad X" presses X. The label turns on, and the
            // stored Sound value goes from its default of 1 to 0, so X toggles the music.
            player.Do("pad\npad X");
            Assert.True(label.enabled);
            Assert.Equal(0f, PlayerPrefs.GetFloat("Sound", 1f));
            Assert.NotNull(GameObject.Find("Toggle_Music_On"));

            // Start leaves the demo menu. Half a second is enough for the loading scene to appear
            // in the output.
            string output = player.Do("pad Start\nwait 0.5");

            Assert.Contains("Scene: DemoLoading", output);
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void PadConnectedAfterTheStartIsFoundAtTheNextCheck()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(FrontEndScenes.DemoMenu))
        {
            UILabel label = GameObject.Find("ControllerLabel").GetComponent<UILabel>();
            // The pad is connected one second in and X is pressed two seconds in. At that point
            // the game has not yet noticed the pad, so the label stays off and Sound keeps its
            // default of 1.
            player.Do("wait 1\npad\nwait 1\npad X");
            Assert.False(label.enabled);
            Assert.Equal(1f, PlayerPrefs.GetFloat("Sound", 1f));

            // Another 1.5 seconds gives the game's check time to run, and after that the same X
            // press counts.
            player.Do("wait 1.5\npad X");

            Assert.True(label.enabled);
            Assert.Equal(0f, PlayerPrefs.GetFloat("Sound", 1f));
        }
    }

    [Fact]
    public void StoredPreferenceDecidesWhetherThePadCounts()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(FrontEndScenes.DemoMenu))
        {
            player.Do("pad");
            // The pad is seen first, so only the preference changes what happens next.
            Assert.True(GamePad.IsJoystickPresent);

            // The preference is set to false and the scene is reloaded. A pad press followed by
            // four seconds, longer than the check in the test above, still leaves the label off
            // and Sound at 1.
            GamePad.Allow(false);
            Engine.LoadScene(FrontEndScenes.DemoMenu);
            player.Do("pad X\nwait 4");

            Assert.False(GameObject.Find("ControllerLabel").GetComponent<UILabel>().enabled);
            Assert.Equal(1f, PlayerPrefs.GetFloat("Sound", 1f));
        }
    }

    [Fact]
    public void MenuPadMovesBetweenScreensAndThroughTheListsSelectsAndGoesBack()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(FrontEndScenes.Menu))
        {
            // The highlight colour is read from the menu itself, so it is the same colour the
            // squares are compared against. HightlightColor is named as it stands.
            Color highlight = UnityEngine.Object.FindObjectOfType<MenuManager>().HightlightColor;
            // DPadRight opens the mission screen and DPadDown moves the highlight from the "00"
            // tutorial entry to the "01" Mission1 entry.
            player.Do("pad\npad DPadRight\npad DPadDown");
            Assert.NotNull(GameObject.Find("MissionScreen"));
            Assert.NotEqual(highlight, Square("00" + LevelScenes.Tutorial + "Button"));
            Assert.Equal(highlight, Square("01" + LevelScenes.Mission1 + "Button"));

            // Four DPadLeft presses from the mission screen reach the options screen, and two
            // DPadDown presses land the highlight on the credits button.
            player.Do("pad DPadLeft\npad DPadLeft\npad DPadLeft\npad DPadLeft\npad DPadDown\npad DPadDown");
            Assert.NotNull(GameObject.Find("OptionsScreen"));
            Assert.Equal(highlight, Square("CreditsScreenButton"));

            player.Do("pad A");
            Assert.NotNull(GameObject.Find("CreditsScreen"));

            // B goes back: the options screen returns and the credits screen is gone.
            player.Do("pad B");
            Assert.NotNull(GameObject.Find("OptionsScreen"));
            Assert.Null(GameObject.Find("CreditsScreen"));
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void LevelPadSticksFlyAndAimTriggersFireShouldersStrafe()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(FrontEndScenes.Menu))
        {
            // The same route as the menu test, followed by A on the Mission1 entry, launches the
            // level. Five seconds covers the scene load.
            string output = player.Do("pad\npad DPadRight\npad DPadDown\npad A\nwait 5");
            Assert.Contains("Scene: " + LevelScenes.Mission1, output);
            Helicopter helicopter = UnityEngine.Object.FindObjectOfType<Helicopter>();

            // Horizontal 1 held for three seconds takes off and flies toward +x. The helicopter
            // ends up facing mostly along x. The second stick (axis4 at -1) pushes the aim point
            // more than 2 units past the helicopter on x.
            player.Do("pad Horizontal 1\nwait 3\npad axis4 -1\nwait 0.2");
            Assert.Equal(GameStatus.Playing, UnityEngine.Object.FindObjectOfType<GameplayManager>().Status);
            Assert.Equal(FlyingState.Flying, helicopter.FlyingStatus);
            Assert.True(helicopter.transform.forward.x > 0.9f);
            Assert.True(helicopter.transform.position.x > 0.01f);
            Assert.True(UnityEngine.Object.FindObjectOfType<AimPoint>().transform.position.x > helicopter.transform.position.x + 2f);

            // SecondayWeapon is named as it stands. Its Ammo is read before firing so the trigger
            // can be checked to spend exactly one.
            int missiles = helicopter.SecondayWeapon.Ammo;
            Assert.False(helicopter.PrimaryWeapon.particleSystem.isPlaying);
            // LeftTrigger launches one secondary missile and RightTrigger starts the primary gun,
            // whose particle system is playing afterward.
            player.Do("pad LeftTrigger\npad RightTrigger");
            Assert.Equal(missiles - 1, helicopter.SecondayWeapon.Ammo);
            Assert.True(helicopter.PrimaryWeapon.particleSystem.isPlaying);

            // This is the sideways speed: the velocity projected on the helicopter's right axis.
            // RightShoulder must raise it by more than 0.03.
            float sideways = Vector3.Dot(helicopter.rigidbody.velocity, helicopter.transform.right);
            player.Do("pad RightShoulder");
            Assert.True(Vector3.Dot(helicopter.rigidbody.velocity, helicopter.transform.right) > sideways + 0.03f);
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void LevelPadStartPausesXRestartsAndBExits()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1))
        {
            GameplayManager manager = UnityEngine.Object.FindObjectOfType<GameplayManager>();
            // A begins play and Start pauses. The status stays Playing while the pause panel
            // replaces the main panel.
            player.Do("pad\npad A\npad Start");
            Assert.Equal(GameStatus.Playing, manager.Status);
            Assert.NotNull(GameObject.Find("PausePanel"));
            Assert.Null(GameObject.Find("MainPanel"));

            // X in the pause panel restarts the level, so the status goes back to Start and the
            // panel closes.
            player.Do("pad X");
            Assert.Equal(GameStatus.Start, manager.Status);
            Assert.Null(GameObject.Find("PausePanel"));

            // A begins the run again, Start pauses it, and B leaves for the menu within half a
            // second.
            string output = player.Do("pad A\npad Start\npad B\nwait 0.5");

            Assert.Contains("Scene: " + FrontEndScenes.Menu, output);
            Assert.Empty(player.Errors);
        }
    }

    [Fact]
    public void SpecialWeaponPadStickMovesTheCursorAFiresThereBExits()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(LevelScenes.Mission1, true))
        {
            // After this input sequence, which includes two KeypadPlus key presses and a second A,
            // the special weapon's camera is expected to be the main camera.
            player.Do("pad\npad A\nwait 1\nkey KeypadPlus\nkey KeypadPlus\nwait 0.5\npad A\nwait 1");
            Camera weaponCamera = GameObject.Find("WeaponCamera").GetComponent<Camera>();
            Assert.Equal(weaponCamera, Camera.main);

            // The stick is held right for 0.2 seconds and then released, moving the cursor more
            // than one unit along x.
            player.Do("pad Horizontal 1\nwait 0.2\npad Horizontal 0");
            Vector3 cursor = GameObject.Find("PredatorCursor(Clone)").transform.position;
            Assert.True(cursor.x > 1f);

            // A drops a target at the cursor. Its x must match the cursor's x to 2 decimal places.
            player.Do("pad A\nwait 0.1");
            Assert.Equal(cursor.x, GameObject.Find("PredatorTarget(Clone)").transform.position.x, 2);

            // B leaves the weapon view and returns to the main camera. The explosion lands where
            // the cursor was.
            player.Do("pad B\nwait 0.5");
            Assert.Equal("Main Camera", Camera.main.name);
            Assert.Equal(cursor.x, GameObject.Find("Explosion(Clone)").transform.position.x, 2);
            // The errors are joined into the failure message, so a failing run shows what was
            // logged.
            Assert.True(player.Errors.Count == 0, string.Join("\n", player.Errors));
        }
    }

    private static Color Square(string button)
    {
        // The slash path finds the child named "Sprite (Square)" under the button, and its
        // UISprite colour shows whether the button is highlighted.
        return GameObject.Find(button + "/Sprite (Square)").GetComponent<UISprite>().color;
    }

    /// GamePad keeps the pad it found in a static field for the whole process: each test starts, as the game does, without one.
    private static void ForgetPad()
    {
        // Reflection reaches the private static field. If the field were renamed, GetField would
        // return null and the constructor would throw, failing every test in the class.
        typeof(GamePad).GetField("ms_gamePad", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, GamePadType.None);
    }
}
