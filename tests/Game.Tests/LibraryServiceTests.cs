/*
 * Tests for the singleton services: music, stats, analytics, leaderboards and achievements, local
 * notifications, the review prompt, the trial flag and two kinds of buttons. AnalyticsRecorder
 * catches what NTAnalytics passes to its static hooks, and Place adds the prefab so a scene has an
 * analytics instance. Launches.Start builds a fresh one-scene app and runs one frame, and a second
 * Start inside WithPrefsFile acts as a relaunch that reads back what the first run saved. Pauses,
 * resumes and quits go through Engine.Pause and Application.Quit, while clicks go through
 * SendMessage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// What NTAnalytics hands to an SDK binding through its static hooks.
internal sealed class AnalyticsRecorder
{
    /// <summary>
    /// Sessions, Events and Parameters grow in the order the hooks fire, so tests compare whole
    /// sequences.
    /// </summary>
    public readonly List<string> Sessions = new List<string>();
    public readonly List<string> Events = new List<string>();
    public readonly List<Dictionary<string, string>> Parameters = new List<Dictionary<string, string>>();

    public AnalyticsRecorder()
    {
        // Each hook is a static, so a new recorder takes over from any earlier one.
        NTAnalytics.OnStartSession = key => Sessions.Add("start " + key);
        NTAnalytics.OnEndSession = () => Sessions.Add("end");
        NTAnalytics.OnLogEvent = (name, isTimed, parameters) =>
        {
            Events.Add(name);
            Parameters.Add(parameters);
        };
        // Ending a timed event adds an "end <name>" entry to Events and nothing to Parameters.
        NTAnalytics.OnEndTimedEvent = name => Events.Add("end " + name);
    }

    /// The analytics prefab with its keys, as a scene places it.
    public static NTAnalytics Place()
    {
        NTAnalytics analytics = new GameObject("NTAnalytics").AddComponent<NTAnalytics>();
        // Both keys are set so a test can tell from the session which one a build chose.
        analytics.FlurryApiKey = "ReleaseKey";
        analytics.FlurryDebugApiKey = "DebugKey";
        return analytics;
    }

    public Dictionary<string, string> Last(string eventName)
    {
        // Looks up Parameters at the position of the last matching name in Events; with no such
        // event the index is -1 and the lookup throws.
        return Parameters[Events.LastIndexOf(eventName)];
    }
}

internal static class Launches
{
    /// Runs with prefs kept in a file, so a later Engine.Reset() is a relaunch that reads them back.
    public static void WithPrefsFile(Action run)
    {
        // A fresh file per run keeps tests from reading each other's prefs.
        Engine.PrefsFile = Path.Combine(Path.GetTempPath(), "LibraryTests-" + Guid.NewGuid() + ".prefs");
        try
        {
            run();
        }
        finally
        {
            // Runs even when an assertion fails, so the file is deleted and later tests go back to
            // having no prefs file.
            File.Delete(Engine.PrefsFile);
            Engine.PrefsFile = null;
        }
    }

    /// The application quits and the host writes the prefs, as Player does at exit.
    public static void Quit()
    {
        // Quitting first lets quit handlers write their prefs before Save puts them on disk.
        Application.Quit();
        PlayerPrefs.Save();
    }

    public static void Start(Action build)
    {
        // Reset drops the old scene and objects, so a second Start after a Quit is a relaunch.
        Engine.Reset();
        Engine.RegisterScene("Title", build);
        Engine.LoadScene("Title");
        // One short frame runs Start on everything the scene built.
        Engine.Frame(0.02f);
    }

    public static void Click(Component target)
    {
        // No error if the target has no OnClick handler.
        target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }
}

public class LibraryServiceTests
{
    // ------------------------------------------------------------------ music
    static NTMusic PlaceMusic(float volume)
    {
        NTMusic music = new GameObject("NTMusic").AddComponent<NTMusic>();
        music.MusicClip = new AudioClip();
        // Volume is the music's own level; the Sound pref is kept apart from it.
        music.Volume = volume;
        return music;
    }

    [Fact]
    public void MusicPlaysAtTheSavedVolumeAndAudioToggleStepsIt()
    {
        NTMusic music = null;
        AudioToggle toggle = null;
        UISprite icon = null;
        Launches.Start(() =>
        {
            PlayerPrefs.SetFloat("Sound", 1f);
            music = PlaceMusic(0.5f);
            toggle = new GameObject("MusicToggle").AddComponent<AudioToggle>();
            toggle.Sprites = new string[] { "Mute", "Low", "High", "Full" };
            icon = new GameObject("Icon").AddComponent<UISprite>();
            icon.transform.parent = toggle.transform;
        });
        AudioSource source = music.GetComponent<AudioSource>();

        music.Play();

        // With Sound at 1 the source plays at the music's Volume of 0.5, and the icon shows the
        // last of the four sprites.
        Assert.True(source.isPlaying);
        Assert.True(source.loop);
        Assert.Equal(0.5f, source.volume);
        Assert.Equal("Full", icon.spriteName);
        string[] sprites = new string[4];
        float[] volumes = new float[4];
        // Each click steps one sprite down and wraps from Mute back to Full.
        for (int i = 0; i < 4; ++i)
        {
            Launches.Click(toggle);
            sprites[i] = icon.spriteName;
            volumes[i] = source.volume;
        }
        Assert.Equal(new string[] { "High", "Low", "Mute", "Full" }, sprites);
        // High and Full both expect 0.5, the music's own Volume, while Low expects 1/3 and Mute 0.
        Assert.Equal(new float[] { 0.5f, 1f / 3f, 0f, 0.5f }, volumes, (a, b) => Math.Abs(a - b) < 1e-4f);
        // After a full cycle the saved Sound level is back at 1.
        Assert.Equal(1f, PlayerPrefs.GetFloat("Sound", -1f));
    }

    [Fact]
    public void FadeOutLowersTheVolumeThenStopsAndRestoresTheSavedOne()
    {
        NTMusic music = null;
        Launches.Start(() =>
        {
            PlayerPrefs.SetFloat("Sound", 0.6f);
            music = PlaceMusic(1f);
        });
        AudioSource source = music.GetComponent<AudioSource>();
        music.Play();

        music.FadeOut();
        Engine.Run(1f, 0.1f);
        // Changing the volume mid-fade must not disturb it: the source still reads 0.4.
        music.ChangeVolume(1f);

        Assert.True(music.IsFading);
        // Falling from the saved 0.6 to 0.4 in one second is 0.2 a second, so the fade reaches
        // silence by 3 s, inside the 3.5 s run.
        Assert.Equal(0.4f, source.volume, 3);
        Engine.Run(2.5f, 0.1f);
        Assert.False(music.IsFading);
        Assert.False(music.IsPlaying);
        Assert.False(source.isPlaying);
        // Once stopped, the source goes back to the saved Sound level rather than to
        // ChangeVolume's 1.
        Assert.Equal(0.6f, source.volume);
    }

    [Fact]
    public void TheUsersOwnMusicStopsAndHoldsOffPlayback()
    {
        NTMusic music = null;
        Launches.Start(() => music = PlaceMusic(1f));
        music.Play();

        music.UsersOwnMusicPlaying = true;
        // One frame lets the music notice the flag and stop; after that Play is refused.
        Engine.Frame(0.02f);
        music.Play();

        Assert.False(music.IsPlaying);
        Assert.False(music.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void MusicIsKeptAcrossScenesWithTheOnlyListener()
    {
        NTMusic music = null;
        Launches.Start(() => music = PlaceMusic(1f));
        music.Play();
        Engine.RegisterScene("Level", () =>
        {
            new GameObject("Main Camera").AddComponent<AudioListener>();
            // The new scene brings its own listener and a second music object, and both must give
            // way.
            PlaceMusic(1f);
        });

        Engine.LoadScene("Level");
        Engine.Frame(0.02f);

        // The first instance survives the load and keeps playing.
        Assert.Same(music, NTMusic.Instance);
        Assert.True(music.IsPlaying);
        AudioListener listener = Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioListener>());
        // Only one AudioListener may remain, and it must be the one on the music object.
        Assert.Same(music.gameObject, listener.gameObject);
    }

    // ------------------------------------------------------------------ stats
    static NTStats LaunchStats()
    {
        // Returns the instance the scene just made; a second call is a relaunch.
        Launches.Start(() => new GameObject("NTStats").AddComponent<NTStats>());
        return NTStats.Instance;
    }

    [Fact]
    public void StatsCountLaunchesAndLevelsAndKeepThem()
    {
        Launches.WithPrefsFile(() =>
        {
            NTStats stats = LaunchStats();
            // No prefs yet, so this is the first launch.
            Assert.True(stats.FirstTimeAppLaunched);
            // A pause then resume counts as another app start.
            Engine.Pause(true);
            Engine.Pause(false);
            stats.StartingLevel("Level1");
            stats.FailingLevel("Level1");
            stats.StartingLevel("Level2");
            stats.CompletingLevel("Level2");
            Launches.Quit();

            stats = LaunchStats();

            Assert.False(stats.FirstTimeAppLaunched);
            // Two launches make 2 inits; those two plus the resume make 3 starts.
            Assert.Equal(2, stats.AppInits);
            Assert.Equal(3, stats.AppStarts);
            Assert.Equal(2, stats.LevelsStarted);
            Assert.Equal(1, stats.LevelsCompleted);
            Assert.Equal(1, stats.LevelsFailed);
            Assert.Equal("Level2", stats.LastLevelPlayed);
        });
    }

    [Fact]
    public void LevelEventsNameTheSceneAndAScoreOnlyWhenGiven()
    {
        AnalyticsRecorder analytics = new AnalyticsRecorder();
        Launches.Start(() =>
        {
            AnalyticsRecorder.Place();
            new GameObject("NTStats").AddComponent<NTStats>();
        });

        NTStats.Instance.CompletingLevel("Level1", 900);
        // With no score given, only SceneName is sent.
        NTStats.Instance.CompletingLevel("Level2");

        // Scores are sent as text.
        Assert.Equal("900", analytics.Parameters[0]["Score"]);
        Assert.Equal(new Dictionary<string, string> { { "SceneName", "Level2" } }, analytics.Parameters[1]);
    }

    [Fact]
    public void ExtraStatsAreKeptUntilResetStats()
    {
        Launches.WithPrefsFile(() =>
        {
            NTStats stats = LaunchStats();
            // Kills starts at 5, and 2 more makes 7.
            stats.SetupExtraStats(new string[] { "Kills" }, 5);
            stats.IncrementExtraStat("Kills", 2);
            // Deaths and Wins were never set up yet are still kept.
            stats.SetExtraStat("Deaths", 4);
            stats.IncrementExtraStat("Wins", 3);
            // Saved without a Quit, so the relaunch reads these values.
            stats.SaveExtraStats();

            stats = LaunchStats();
            // Set up again without a start value, Kills keeps its saved 7 rather than being reset.
            stats.SetupExtraStats(new string[] { "Kills", "Deaths" });
            // The increment defaults to 1, so Wins goes from 3 to 4.
            stats.IncrementExtraStat("Wins");
            Assert.Equal(7, stats.GetExtraStat("Kills", 0));
            Assert.Equal(4, stats.GetExtraStat("Deaths", 0));
            Assert.Equal(4, stats.GetExtraStat("Wins", 0));

            stats.ResetStats();
            Assert.Equal(0, stats.GetExtraStat("Kills", 0));
            stats.SaveExtraStats();
            stats = LaunchStats();
            // A default of 5 comes back as 0, so the reset zero was saved rather than the entry
            // being removed.
            Assert.Equal(0, stats.GetExtraStat("Kills", 5));
            // ResetStats also cleared the start count, so only the latest launch is counted.
            Assert.Equal(1, stats.AppStarts);
        });
    }

    // ------------------------------------------------------------------ analytics
    [Fact]
    public void AnalyticsSessionsFollowTheAppAndEventsCarryTheirParameters()
    {
        AnalyticsRecorder analytics = new AnalyticsRecorder();
        Launches.Start(() => AnalyticsRecorder.Place());

        NTAnalytics.Instance.LogEvent("MenuOpened", true, new Dictionary<string, string> { { "Screen", "Hangar" } });
        NTAnalytics.Instance.EndTimedEvent("MenuOpened");
        // A release build does not send log errors as events, so this adds nothing.
        Debug.LogError("release builds send no log events");
        Engine.Pause(true);
        Engine.Pause(false);
        Application.Quit();

        // A session starts at launch and at each resume, and ends at each pause and at the quit.
        Assert.Equal(new string[] { "start ReleaseKey", "end", "start ReleaseKey", "end" }, analytics.Sessions);
        Assert.Equal(new string[] { "MenuOpened", "end MenuOpened" }, analytics.Events);
        Assert.Equal("Hangar", analytics.Parameters[0]["Screen"]);
    }

    [Fact]
    public void DevelopmentBuildsUseTheDebugKeyAndSendErrorsAsEvents()
    {
        AnalyticsRecorder analytics = new AnalyticsRecorder();
        Engine.Reset();
        // Set before the scene loads, so the analytics picks the debug key when it starts.
        Engine.DebugBuild = true;
        Engine.RegisterScene("Title", () => AnalyticsRecorder.Place());
        Engine.LoadScene("Title");

        // Only errors are forwarded, as an Error event carrying the message.
        Debug.Log("not an error");
        Debug.LogError("Missing texture");

        Assert.Equal(new string[] { "start DebugKey" }, analytics.Sessions);
        Assert.Equal(new string[] { "Error" }, analytics.Events);
        Assert.Equal("Missing texture", analytics.Parameters[0]["Message"]);
    }

    [Fact]
    public void WithoutAKeyNothingIsForwarded()
    {
        AnalyticsRecorder analytics = new AnalyticsRecorder();
        // The prefab is placed without keys.
        Launches.Start(() => new GameObject("NTAnalytics").AddComponent<NTAnalytics>());

        NTAnalytics.Instance.LogEvent("MenuOpened");
        // Even a resume opens no session without a key.
        Engine.Pause(false);

        Assert.Empty(analytics.Events);
        Assert.Empty(analytics.Sessions);
    }

    // ------------------------------------------------------------------ leaderboards and achievements
    static void LaunchPlatformServices()
    {
        Launches.Start(() =>
        {
            AnalyticsRecorder.Place();
            NTPlatformServices services = new GameObject("NTPlatformServices").AddComponent<NTPlatformServices>();
            // Ace has a service id and Pilot has none.
            services.Achievements = new NTPlatformServices.NTAchievement[]
            {
                new NTPlatformServices.NTAchievement { InternalId = "Ace", ServiceId = "CgkIace" },
                new NTPlatformServices.NTAchievement { InternalId = "Pilot" },
            };
            services.Leaderboards = new NTPlatformServices.NTLeaderboard[] { new NTPlatformServices.NTLeaderboard { InternalId = "Level1" } };
        });
    }

    [Fact]
    public void AchievementsOnlyRiseTillResetAndAreAnnouncedOnceAndKept()
    {
        Launches.WithPrefsFile(() =>
        {
            AnalyticsRecorder analytics = new AnalyticsRecorder();
            LaunchPlatformServices();
            NTPlatformServices services = NTPlatformServices.Instance;
            List<string> achieved = new List<string>();
            services.OnAchievementAchieved += name => achieved.Add(name);

            // Progress is a percentage: 3 of 4 is 75.
            services.AchievementProgressed("Ace", 3, 4);
            Assert.Equal(75, services.GetAchievementProgress("Ace"));
            // Progress is not capped at 100: 75 + 30 gives 105.
            services.AchievementIncrement("Ace", 30);
            // Progress already passed 100, yet the achievement is announced only once.
            services.AchievementCompleted("Ace");
            services.SetLeaderboardScore("Level1", 42);

            Assert.Equal(new string[] { "Ace" }, achieved);
            Assert.Equal("Ace", analytics.Last("AchievementCompleted")["Achievement"]);
            // A relaunch reads progress and scores back from the prefs file without a Quit.
            LaunchPlatformServices();
            Assert.True(NTPlatformServices.Instance.IsAchievementAchieved("Ace"));
            // Completing did not lower the progress to 100; 105 is kept.
            Assert.Equal(105, NTPlatformServices.Instance.GetAchievementProgress("Ace"));
            Assert.False(NTPlatformServices.Instance.IsAchievementAchieved("Pilot"));
            Assert.Equal(42, NTPlatformServices.Instance.GetLeaderboardScore("Level1"));

            // Reset is the one way progress goes down, and it too is kept across a relaunch.
            NTPlatformServices.Instance.AchievementReset("Ace");
            LaunchPlatformServices();
            Assert.Equal(0, NTPlatformServices.Instance.GetAchievementProgress("Ace"));
        });
    }

    // ------------------------------------------------------------------ local notifications
    [Fact]
    public void NotificationsAreHandedOnAtPauseResumeAndQuitAndAClickIsReported()
    {
        Launches.Start(() =>
        {
            NTLocalNotification notifications = new GameObject("NTLocalNotification").AddComponent<NTLocalNotification>();
            notifications.Notifications = new NTLocalNotification.NTNotification[]
            {
                new NTLocalNotification.NTNotification { Id = "comeback", Title = "Come back" },
                new NTLocalNotification.NTNotification { Id = "newlevel", Title = "New level" },
            };
        });
        List<string> added = new List<string>();
        List<string> clicked = new List<string>();
        NTLocalNotification.Instance.OnNotificationAdded += notification => added.Add(notification.Id);
        NTLocalNotification.Instance.OnNotificationClicked += notification => clicked.Add(notification.Id);

        // A pause, a resume and the quit each hand over both notifications: three times two makes
        // six.
        Engine.Pause(true);
        Engine.Pause(false);
        // The click names the notification by its title, and the reported one is its id.
        NTLocalNotification.Instance.SendMessage("OnExternalNotificationClicked", "New level", SendMessageOptions.DontRequireReceiver);
        Application.Quit();

        Assert.Equal(new string[] { "comeback", "newlevel", "comeback", "newlevel", "comeback", "newlevel" }, added);
        Assert.Equal(new string[] { "newlevel" }, clicked);
    }

    // ------------------------------------------------------------------ review prompt
    static List<string> LaunchReview(Action<NTReview> setUp)
    {
        List<string> dialogs = new List<string>();
        // Static hook, so each LaunchReview catches the dialogs of its own launch.
        NTReview.OnLaunchedReview = (title, message, storeLink) => dialogs.Add(title + "|" + message + "|" + storeLink);
        Launches.Start(() =>
        {
            new GameObject("NTStats").AddComponent<NTStats>();
            NTReview review = new GameObject("NTReview").AddComponent<NTReview>();
            review.Title = "Enjoying the game?";
            review.Message = "Please rate it";
            review.StoreLink = "http://store.example/game";
            // setUp runs while the scene is built, before the review checks its condition at
            // start.
            setUp(review);
        });
        return dialogs;
    }

    [Fact]
    public void ReviewIsAskedOnceEnoughLevelsAreCompletedUntilReviewed()
    {
        List<string> dialogs = LaunchReview(review =>
        {
            review.Condition = NTReview.ReviewCondition.LevelsCompleted;
            review.ConditionCount = 2;
        });
        bool reviewed = false;
        NTReview.Instance.OnReviewed += () => reviewed = true;

        NTStats.Instance.CompletingLevel("Level1");
        Assert.Empty(dialogs);
        // The second completed level meets the count of 2 and shows the dialog.
        NTStats.Instance.CompletingLevel("Level2");
        // Once reviewed, neither another level nor Launch shows it again.
        NTReview.Instance.Reviewed();
        NTStats.Instance.CompletingLevel("Level3");
        NTReview.Instance.Launch();

        Assert.Equal(new string[] { "Enjoying the game?|Please rate it|http://store.example/game" }, dialogs);
        Assert.True(reviewed);
    }

    [Fact]
    public void ReviewNeedsATitleAndAConditionItCanCount()
    {
        List<string> dialogs = LaunchReview(review => review.Condition = NTReview.ReviewCondition.Other);
        // Other is a condition the review cannot count, so nothing is shown.
        NTReview.Instance.Check();
        NTReview.Instance.Condition = NTReview.ReviewCondition.AppStarts;
        NTReview.Instance.ConditionCount = 1;
        NTReview.Instance.Title = string.Empty;
        // AppStarts 1 is met, but with no title neither Check nor Launch shows anything.
        NTReview.Instance.Check();
        NTReview.Instance.Launch();
        Assert.Empty(dialogs);

        NTReview.Instance.Title = "Rate us";
        NTReview.Instance.Check();

        Assert.Single(dialogs);
    }

    [Fact]
    public void AskLaterSwitchesToTheRepeatConditionAndASecondOneStopsAsking()
    {
        List<string> dialogs = LaunchReview(review =>
        {
            review.Condition = NTReview.ReviewCondition.AppStarts;
            review.ConditionCount = 1;
            review.RepeatCondition = NTReview.ReviewCondition.AppStarts;
            review.RepeatConditionCount = 2;
        });

        // The first condition is already met at launch; asking later moves to the repeat
        // condition, which a plain Check does not yet meet.
        NTReview.Instance.AskLater();
        NTReview.Instance.Check();
        Assert.Empty(dialogs);
        // A resume adds one app start, enough for the repeat condition.
        Engine.Pause(true);
        Engine.Pause(false);
        NTReview.Instance.Check();
        Assert.Single(dialogs);
        // A second ask-later stops all asking, Launch included.
        NTReview.Instance.AskLater();
        NTReview.Instance.Check();
        NTReview.Instance.Launch();

        Assert.Single(dialogs);
    }

    [Fact]
    public void LaunchForcesTheDialogUntilDeclined()
    {
        List<string> dialogs = LaunchReview(review => review.Condition = NTReview.ReviewCondition.None);

        NTReview.Instance.Launch();
        // Launch shows the dialog whatever the condition; declining stops later ones.
        NTReview.Instance.Declined();
        NTReview.Instance.Launch();

        Assert.Single(dialogs);
    }

    // ------------------------------------------------------------------ trial flag
    [Fact]
    public void TrialFlagIsOffAndRaisesOnlyOnAChange()
    {
        Engine.Reset();
        // The flag starts off.
        Assert.False(NTTrial.Instance.TrialModeOn);
        int changes = 0;
        Action changed = () => changes++;
        NTTrial.Instance.OnTrialModeStatusChanged += changed;
        try
        {
            NTTrial.Instance.TrialModeOn = false;
            NTTrial.Instance.TrialModeOn = true;
            NTTrial.Instance.TrialModeOn = true;
            NTTrial.Instance.TrialModeOn = false;

            // Only the two real changes, off to on and on to off, raise the event.
            Assert.Equal(2, changes);
        }
        finally
        {
            // Runs even if an assertion fails, so the shared instance is left off with no handler
            // from this test.
            NTTrial.Instance.TrialModeOn = false;
            NTTrial.Instance.OnTrialModeStatusChanged -= changed;
        }
    }

    // ------------------------------------------------------------------ web and scene buttons
    [Fact]
    public void WebButtonOpensThePlatformsPageOnlyWhenReachable()
    {
        AnalyticsRecorder analytics = new AnalyticsRecorder();
        WebButton button = null;
        Launches.Start(() =>
        {
            AnalyticsRecorder.Place();
            button = new GameObject("Homepage").AddComponent<WebButton>();
            button.URL = "http://studio.example";
            // The entry for the running platform replaces URL; the Android one only applies there.
            button.PlatformKeyValues = new WebButton.PlatformKeyValue[]
            {
                new WebButton.PlatformKeyValue { Platform = RuntimePlatform.Android, Value = "http://play.example/game" },
                new WebButton.PlatformKeyValue { Platform = Application.platform, Value = "http://studio.example/desktop" },
            };
        });
        List<string> opened = new List<string>();
        List<string> told = new List<string>();
        // OpenURL calls show up in the log, which is how the test sees a page opening.
        Application.RegisterLogCallback((message, stackTrace, type) => opened.Add(message));
        WebInterface.OnShowWebPage = url => told.Add(url);

        Launches.Click(button);
        Engine.Reachability = NetworkReachability.NotReachable;
        // Unreachable, the page is not opened, but the hook is still told of the URL on both
        // clicks.
        Launches.Click(button);
        // Clears the static hook so later tests do not reach this list.
        WebInterface.OnShowWebPage = null;

        Assert.Equal(new string[] { "OpenURL: http://studio.example/desktop" }, opened.FindAll(line => line.StartsWith("OpenURL")));
        Assert.Equal(2, told.Count);
        // The button is named by its scene and its object name, joined with an underscore.
        Assert.Equal("Title_Homepage", analytics.Last("WebButtonPressed")["Button"]);
    }

    [Fact]
    public void SceneButtonLoadsItsSceneWhileEnabled()
    {
        AnalyticsRecorder analytics = new AnalyticsRecorder();
        SceneButton button = null;
        Launches.Start(() =>
        {
            AnalyticsRecorder.Place();
            button = new GameObject("Play").AddComponent<SceneButton>();
            button.Scene = "Hangar";
            button.RecordEvent = true;
        });
        // The target scene must be registered for the load to happen.
        Engine.RegisterScene("Hangar", () => { });
        int clicks = 0;
        button.OnClicked += clicked => clicks++;

        button.enabled = false;
        // A disabled button neither loads its scene nor counts a click.
        Launches.Click(button);
        Engine.Frame(0.02f);
        Assert.Equal("Title", Engine.LoadedScene);
        button.enabled = true;
        Launches.Click(button);
        // The load happens during a frame, so one is run before checking.
        Engine.Frame(0.02f);

        Assert.Equal("Hangar", Engine.LoadedScene);
        Assert.Equal(1, clicks);
        Assert.Equal("Hangar", analytics.Last("SceneButtonPressed")["SceneTarget"]);
    }
}
