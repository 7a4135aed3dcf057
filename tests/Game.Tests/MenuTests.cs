// The front end from the start: title music, loading screens, demo menu, menu screens, helicopters, missions, options, reset and codes.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MenuTests
{
    private static readonly string[] ms_screens = { "HelicopterScreen", "MissionScreen", "OptionsScreen", "LeaderboardScreen", "RankScreen", "CreditsScreen", "ResetGameScreen" };

    /// The menu's screens, found while the scene is still awake (MenuManager hides them on its first frame).
    private static List<GameObject> FindScreens()
    {
        // The lookup keeps ms_screens order, so Shown always lists names in that order.
        return new List<GameObject>(Array.ConvertAll(ms_screens, GameObject.Find));
    }

    private static string Shown(List<GameObject> screens)
    {
        // Only active screens are joined, with commas between them. A result that is a single name
        // therefore means exactly one screen is shown, and no screens gives an empty string.
        return String.Join(",", screens.FindAll(screen => screen.activeSelf).ConvertAll(screen => screen.name));
    }

    private static AudioSource MusicSource()
    {
        return NTMusic.Instance.GetComponent<AudioSource>();
    }

    [Fact]
    public void TitleMusicPlaysFromTheSecondLaunch()
    {
        // Both launches run inside one WithPrefsFile call, so prefs saved by the first launch are
        // still there after Engine.Reset for the second.
        Launches.WithPrefsFile(() =>
        {
            Engine.Reset();
            using (PlayerHarness player = new PlayerHarness(FrontEndScenes.Title))
            {
                player.Do("wait 1");
                Assert.False(NTMusic.Instance.IsPlaying);
                // Quit ends the first launch before the second one starts.
                Launches.Quit();
            }

            Engine.Reset();
            using (PlayerHarness player = new PlayerHarness(FrontEndScenes.Title))
            {
                player.Do("wait 1");
                Assert.True(NTMusic.Instance.IsPlaying);
            }
        });
    }

    [Fact]
    public void LoadingPlaysItsOwnMusicAtTheMusicSettingThenLoadsTheMenu()
    {
        Engine.Reset();
        LoadingManager.NextLevel = null;
        using (PlayerHarness player = new PlayerHarness(FrontEndScenes.Loading))
        {
            NTMusic.Instance.Play();
            // The music volume pref is set to 0 before the first wait. The loading screen's own
            // source then starts at volume 0, and NTMusic is stopped.
            PlayerPrefs.SetFloat(NTMusic.Instance.VolumePrefName, 0f);

            player.Do("wait 0.5");
            AudioSource music = UnityEngine.Object.FindObjectOfType<LoadingManager>().GetComponent<AudioSource>();
            Assert.False(NTMusic.Instance.IsPlaying);
            Assert.True(music.isPlaying);
            Assert.Equal(0f, music.volume);

            player.Do("wait 3");
            // At 3.5 s the loading scene is still up. By 4.5 s the menu has loaded.
            Assert.Equal(FrontEndScenes.Loading, Engine.LoadedScene);
            player.Do("wait 1");
            Assert.Equal(FrontEndScenes.Menu, Engine.LoadedScene);
        }
    }

    [Fact]
    public void DemoLaunchGoesThroughDemoLoadingWhileTheMusicFades()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(FrontEndScenes.DemoMenu))
        {
            // The target level is read before the click, while the demo menu scene is still
            // loaded.
            string level = UnityEngine.Object.FindObjectOfType<DemoMenuManager>().SceneToLoad;
            player.Do("wait 0.5");
            Assert.True(NTMusic.Instance.IsPlaying);

            player.Do("click LaunchButton\nwait 0.5");
            Assert.Equal(FrontEndScenes.DemoLoading, Engine.LoadedScene);
            Assert.True(NTMusic.Instance.IsFading);
            // Half a second after the click, the fade has started but has not finished, so the
            // volume lies between 0.5 and 0.95.
            Assert.InRange(MusicSource().volume, 0.5f, 0.95f);

            player.Do("wait 4");
            Assert.Equal(level, Engine.LoadedScene);
        }
    }

    [Fact]
    public void DemoMusicToggleSwitchesMusicAndSfxOffAndKeepsThemThenEscapeQuits()
    {
        Launches.WithPrefsFile(() =>
        {
            Engine.Reset();
            using (PlayerHarness player = new PlayerHarness(FrontEndScenes.DemoMenu))
            {
                player.Do("wait 0.5\nclick Toggle_Music_Off");
                // The default of -1 separates a missing key from a stored 0. Turning music off
                // also stores 0 for the SFX volume.
                Assert.Equal(0f, PlayerPrefs.GetFloat(NTMusic.Instance.VolumePrefName, -1f));
                Assert.Equal(0f, PlayerPrefs.GetFloat("SFXSound", -1f));
                Assert.Equal(0f, NGUITools.soundVolume);
                Assert.Equal(0f, MusicSource().volume);
            }

            Engine.Reset();
            using (PlayerHarness player = new PlayerHarness(FrontEndScenes.DemoMenu))
            {
                // On the next launch, the shown toggle is the On one, matching the stored off
                // state. Escape from the demo menu then requests quit.
                string output = player.Do("wait 0.5\nshow\nkey Escape");
                Assert.Contains("Toggle_Music_On", output);
                Assert.DoesNotContain("Toggle_Music_Off", output);
                Assert.Equal(0f, MusicSource().volume);
                Assert.True(Engine.QuitRequested);
            }
        });
    }

    [Fact]
    public void TabsSwitchScreensAndGreyTheShownTab()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(FrontEndScenes.Menu))
        {
            // The screens must be found before the first wait. MenuManager hides them on its first
            // frame, and GameObject.Find only finds active objects.
            List<GameObject> screens = FindScreens();
            UIButton helicopterTab = GameObject.Find("HelicopterScreenButton").GetComponent<UIButton>();
            UIButton missionTab = GameObject.Find("MissionScreenButton").GetComponent<UIButton>();

            player.Do("wait 0.5\nclick MissionScreenButton");

            Assert.Equal("MissionScreen", Shown(screens));
            // The shown screen's tab has its UIButton disabled and its sprite set to the disabled
            // colour. The harness reports a click on it as "Not clickable".
            Assert.False(missionTab.enabled);
            Assert.Equal(helicopterTab.disabledColor, missionTab.GetComponentInChildren<UISprite>().color);
            Assert.Contains("Not clickable", player.Do("click MissionScreenButton"));
            Assert.True(helicopterTab.enabled);
            Assert.Equal(Color.white, helicopterTab.GetComponentInChildren<UISprite>().color);
        }
    }

    [Fact]
    public void EscapeLeavesCreditsForOptionsAndQuitsAtTheRoot()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(FrontEndScenes.Menu))
        {
            List<GameObject> screens = FindScreens();

            // Credits is opened from Options, so the first Escape returns to Options without
            // quitting.
            player.Do("wait 0.5\nclick OptionsScreenButton\nclick CreditsScreenButton\nkey Escape");
            Assert.Equal("OptionsScreen", Shown(screens));
            Assert.False(Engine.QuitRequested);

            // A second Escape, from Options, requests quit instead of going back further.
            player.Do("key Escape");
            Assert.True(Engine.QuitRequested);
        }
    }

    /// The named gap: the history held a screen type that named no screen, so going back to the reset screen showed nothing.
    [Fact]
    public void GamePadBackWalksTheHistoryBackThroughTheResetScreen()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(FrontEndScenes.Menu))
        {
            List<GameObject> screens = FindScreens();
            // The Back button's move to Options is itself a history entry. That is why the first
            // OnBack below returns to the reset screen.
            player.Do("wait 0.5\nclick OptionsScreenButton\nclick ResetGameScreenButton\nclick BackButton");
            Assert.Equal("OptionsScreen", Shown(screens));

            List<string> walk = new List<string>();
            // Each OnBack steps one entry back, retracing the visits in reverse order down to the
            // starting HelicopterScreen.
            for (int i = 0; i < 3; ++i)
            {
                GamePad.OnBack();
                walk.Add(Shown(screens));
            }

            Assert.Equal(new string[] { "ResetGameScreen", "OptionsScreen", "HelicopterScreen" }, walk);
        }
    }

    [Fact]
    public void SwapSkipsTheLockedHelicopterUntilRedeemedThenTheNewOneLandsWithItsSkin()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(FrontEndScenes.Menu))
        {
            // Only the first helicopter is available, so the swap keeps it active and leaves a
            // single model in the scene.
            player.Do("wait 3\nclick SwapHelicopterButton");
            MenuHelicopter first = UnityEngine.Object.FindObjectOfType<MenuHelicopter>();
            Assert.Single(UnityEngine.Object.FindObjectsOfType<MenuHelicopter>());
            Assert.Same(GameState.Instance.Helicopters[0], GameState.Instance.GetActiveHelicopter());

            GameState.Instance.ProcessRedeemableCode(Globals.SecondHelicopterCode);
            player.Do("click SwapHelicopterButton\nwait 4");

            // UnityEngine.Object converts to false once destroyed, which shows the old model was
            // removed.
            Assert.False(first);
            HelicopterDetails viper = GameState.Instance.GetActiveHelicopter();
            MenuHelicopter model = UnityEngine.Object.FindObjectOfType<MenuHelicopter>();
            // Instantiate adds "(Clone)" to a copy's name, so this matches the new helicopter's
            // menu prefab.
            Assert.Equal(viper.MainMenuHelicopter.name + "(Clone)", model.name);
            Assert.True(model.transform.position.y < 0f);
            // The active helicopter's index, 1, is saved under "Helicopter".
            Assert.Equal(1, EncryptedPlayerPrefs.GetInt("Helicopter"));

            player.Do("click Desert_SkinButton");
            Assert.Equal("Desert", viper.HelicopterMaterial.mainTexture.name);
            Assert.Equal(1, EncryptedPlayerPrefs.GetInt(Globals.SecondHelicopter + "Skin"));
        }
    }

    [Fact]
    public void MissionListHasOneButtonPerLevelAndLaunchGoesThroughLoading()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(FrontEndScenes.Menu))
        {
            string output = player.Do("wait 0.5\nclick MissionScreenButton\nshow");
            Level[] levels = GameState.Instance.Levels;
            for (int i = 0; i < levels.Length; ++i)
            {
                // Each level's button is named with its two-digit index, its scene and "Button",
                // and its description appears as quoted text. The template the buttons are made
                // from is not listed.
                Assert.Contains(i.ToString("00") + levels[i].Scene + "Button", output);
                Assert.Contains("\"" + levels[i].Description + "\"", output);
            }
            Assert.DoesNotContain("TemplateButton", output);

            // Launching a mission loads the loading scene at once. The mission itself has loaded
            // 4.5 s later.
            player.Do("click 02" + LevelScenes.Mission2 + "Button");
            Assert.Equal(FrontEndScenes.Loading, Engine.LoadedScene);
            player.Do("wait 4.5");
            Assert.Equal(LevelScenes.Mission2, Engine.LoadedScene);
        }
    }

    [Fact]
    public void OptionsTogglesSwitchMusicAndSfxApartAndKeepThemAfterARestart()
    {
        Launches.WithPrefsFile(() =>
        {
            Engine.Reset();
            using (PlayerHarness player = new PlayerHarness(FrontEndScenes.Menu))
            {
                // Music and sound effects are switched off separately here, unlike the demo menu's
                // single toggle.
                player.Do("wait 0.5\nclick OptionsScreenButton\nclick Toggle_SFX_On\nclick Toggle_Music_On");
                Assert.Equal(0f, NGUITools.soundVolume);
                Assert.Equal(0f, MusicSource().volume);
            }

            Engine.Reset();
            using (PlayerHarness player = new PlayerHarness(FrontEndScenes.Menu))
            {
                string output = player.Do("wait 0.5\nclick OptionsScreenButton\nshow");
                Assert.Contains("Toggle_Music_Off", output);
                Assert.Contains("Toggle_SFX_Off", output);
                Assert.DoesNotContain("_On ", output);
                Assert.Equal(0f, MusicSource().volume);
                Assert.Equal(0f, NGUITools.soundVolume);

                // Turning music back on restores its volume to 1, while the SFX volume stays at 0.
                output = player.Do("click Toggle_Music_Off\nshow");
                Assert.Contains("Toggle_Music_On", output);
                Assert.Equal(1f, MusicSource().volume);
                Assert.Equal(0f, NGUITools.soundVolume);
            }
        });
    }

    [Fact]
    public void ResetClearsUpgradesSkinsAndChallengesThenReturnsToOptions()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(FrontEndScenes.Menu))
        {
            List<GameObject> screens = FindScreens();
            UILabel label = GameObject.Find("ResetLabel").GetComponent<UILabel>();
            string question = label.text;
            HelicopterDetails hornet = GameState.Instance.GetActiveHelicopter();
            Challenge landings = Array.Find(GameState.Instance.Challenges, challenge => challenge.TypeOfChallenge == ChallengeType.Landed);
            player.Do("wait 0.5\nclick Arctic_SkinButton");
            // The Landed challenge is made to complete, and the EMP's TimeLength is raised from
            // level 0 to level 1. This gives the reset something to undo.
            Assert.True(landings.Evaluate(ChallengeType.Landed, Unit.NA, 0, landings.Amount));
            Assert.Equal(1, EncryptedPlayerPrefs.GetInt(hornet.Title + "MissileMax"));
            SpecialWeaponDetails emp = GameState.Instance.SpecialWeapons[0];
            GameState.Instance.Upgrade(Unit.Emp, UnitPart.NA, UnitPartProperty.TimeLength);
            Assert.Equal(emp.TimeLength[1], emp.GetFloat(UnitPart.NA, UnitPartProperty.TimeLength));

            player.Do("click OptionsScreenButton\nclick ResetGameScreenButton\nclick ResetButton");
            Assert.Equal(UnityEngine.Object.FindObjectOfType<MenuManager>().ResetTextConfirmation, label.text);
            Assert.False(landings.IsComplete);
            Assert.Equal(0, EncryptedPlayerPrefs.GetInt(hornet.Title + "MissileMax"));
            Assert.Equal(hornet.MissileCount[0], hornet.GetInt(UnitPart.SecondaryWeapon, UnitPartProperty.Amount));
            Assert.Equal(emp.TimeLength[0], emp.GetFloat(UnitPart.NA, UnitPartProperty.TimeLength));
            Assert.Equal(0, EncryptedPlayerPrefs.GetInt(hornet.Title + "Skin"));
            // After the reset, the hornet's skin index is 0 and its texture is the first entry in
            // Globals.Skins.
            Assert.Equal(Globals.Skins[0], hornet.HelicopterMaterial.mainTexture.name);
            Assert.Equal("ResetGameScreen", Shown(screens));

            // The reset screen stays up with the confirmation text, and within 2 s it returns to
            // Options with the original question.
            player.Do("wait 2");
            Assert.Equal("OptionsScreen", Shown(screens));
            Assert.Equal(question, label.text);
        }
    }

    [Fact]
    public void RedeemedCodeIsSavedShowsItsRewardAndUnlocksTheHelicopter()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(FrontEndScenes.Menu, true))
        {
            // The reward objects are found before the first wait, while they are still active,
            // because GameObject.Find returns only active objects.
            GameObject reward = GameObject.Find("HelicopterReward");
            GameObject bonus = GameObject.Find("BonusReward");

            // The code is typed while Q is held. The shown output then has the input masked as
            // "####" and the valid-code message.
            string output = player.Do("wait 0.5\nclick OptionsScreenButton\nhold Q\ntype " + Globals.SecondHelicopterCode + "\nrelease Q\nshow");

            Assert.Contains("\"####\"", output);
            Assert.Contains("\"Valid code processed\"", output);
            Assert.True(reward.activeSelf);
            Assert.False(bonus.activeSelf);
            // The redeemed code is saved under "Code", the helicopter's name and "_helicopter",
            // and only the helicopter reward is shown.
            Assert.Equal(1, EncryptedPlayerPrefs.GetInt("Code" + Globals.SecondHelicopter + "_helicopter"));
            Assert.True(GameState.Instance.Helicopters[1].Available);
        }
    }

    [Fact]
    public void WrongCodeShowsTheInvalidTextAndUnlocksNothing()
    {
        Engine.Reset();
        using (PlayerHarness player = new PlayerHarness(FrontEndScenes.Menu, true))
        {
            GameObject reward = GameObject.Find("HelicopterReward");

            string output = player.Do("wait 0.5\nclick OptionsScreenButton\nhold Q\ntype VIPER2012\nrelease Q\nshow");

            Assert.Contains("\"Invalid code entered\"", output);
            // After an invalid code, the entry field shows "ENTER CODE" again, and neither the
            // reward nor the helicopter unlocks.
            Assert.Contains("\"ENTER CODE\"", output);
            Assert.False(reward.activeSelf);
            Assert.False(GameState.Instance.Helicopters[1].Available);
        }
    }
}
