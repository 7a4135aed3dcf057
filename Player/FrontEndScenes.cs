// The front-end scenes (Title, Menu, Loading, DemoLoading, DemoMenu): the objects and inspector values their scripts look up.
using System;
using UnityEngine;

/// <summary>
/// Builds each front-end scene in code: Register hands one builder per name to Engine, and each
/// builder creates the scene's objects, components and button wiring from scratch.
/// </summary>
public static class FrontEndScenes
{
    public const string Title = "Title";
    public const string Menu = "Menu";
    public const string Loading = "Loading";
    public const string DemoLoading = "DemoLoading";
    public const string DemoMenu = "DemoMenu";

    /// <summary>
    /// Must run before any of these scenes is loaded; the names passed are the public constants
    /// above.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene(Title, BuildTitle);
        Engine.RegisterScene(Menu, BuildMenu);
        Engine.RegisterScene(Loading, BuildLoading);
        Engine.RegisterScene(DemoLoading, BuildDemoLoading);
        Engine.RegisterScene(DemoMenu, BuildDemoMenu);
    }

    private static void BuildTitle()
    {
        // The title scene places music and stats but no GameState, unlike the menu, which uses
        // Globals.Place.
        Globals.PlaceMusic();
        Globals.PlaceStats();
        Make("TitleManager", null).AddComponent<TitleManager>();
        Label("TitleLabel", null, "HELICOPTER STRIKE");
    }

    private static void BuildLoading()
    {
        BuildLoadingScreen(Globals.Clip("InGameMusic"));
    }

    private static void BuildDemoLoading()
    {
        BuildLoadingScreen(null);
    }

    /// Loading has its own music clip; DemoLoading has none, so NTMusic fades out there.
    private static void BuildLoadingScreen(AudioClip music)
    {
        Globals.PlaceMusic();
        // The scene to stream comes from LoadingManager.NextLevel, falling back to Menu when that
        // is null or empty; the meter and the status label below both use this same name.
        string next = String.IsNullOrEmpty(LoadingManager.NextLevel) ? Menu : LoadingManager.NextLevel;

        LoadingManager manager = Make("LoadingManager", null).AddComponent<LoadingManager>();
        manager.InGameMusicClip = music;
        // The skip label is handed to the manager, while the LOADING label is left unreferenced.
        manager.TapToSkipLabel = Label("TapToSkipLabel", null, "TAP TO SKIP");
        Label("LoadingLabel", null, "LOADING");

        GameObject meter = Make("ProgressMeter", null);
        meter.AddComponent<UISprite>();
        StreamingProgressMeter progress = meter.AddComponent<StreamingProgressMeter>();
        progress.SceneName = next;
        progress.Backgrounds = new GameObject[0];

        // An empty text label that StreamUpdate is attached to.
        StreamUpdate status = Label("StreamStatus", null, "").gameObject.AddComponent<StreamUpdate>();
        status.scene = next;
    }

    private static void BuildDemoMenu()
    {
        Globals.PlaceMusic();
        GameObject manager = Make("DemoMenuManager", null);
        // The demo menu's launch always leads to the first mission.
        manager.AddComponent<DemoMenuManager>().SceneToLoad = LevelScenes.Mission1;
        PlaceGamePad();

        Label("TitleLabel", null, "HELICOPTER STRIKE DEMO");
        // Every button sends its named method to the DemoMenuManager object, so Launch and
        // MusicToggle have to exist there; both music toggles call the same method.
        Button("LaunchButton", null, manager, "Launch", "PLAY");
        Button("Toggle_Music_On", null, manager, "MusicToggle", "MUSIC ON");
        Button("Toggle_Music_Off", null, manager, "MusicToggle", "MUSIC OFF");
        Label("ControllerLabel", null, "CONTROLLER CONNECTED");
    }

    private static void BuildMenu()
    {
        Globals.Place();
        GameObject managerObject = Make("MenuManager", null);
        MenuManager manager = managerObject.AddComponent<MenuManager>();
        PlaceGamePad();

        Transform root = Make("UI Root", null).transform;
        Transform tabs = Make("Tabs", root).transform;
        // Each tab button is named after its screen plus Button and labelled with the screen name
        // minus its six-letter Screen suffix, e.g. HelicopterScreen gives HelicopterScreenButton
        // labelled HELICOPTER; they all call SwitchScreen on the manager.
        foreach (string screen in new string[] { "HelicopterScreen", "MissionScreen", "OptionsScreen", "LeaderboardScreen", "RankScreen" })
        {
            Button(screen + "Button", tabs, managerObject, "SwitchScreen", screen.Substring(0, screen.Length - 6).ToUpper());
        }
        Button("BackButton", root, managerObject, "Back", "BACK");
        Label("HelicopterName", root, "HELICOPTER");

        Transform helicopterScreen = Make("HelicopterScreen", root).transform;
        Button("SwapHelicopterButton", helicopterScreen, managerObject, "SwapHelicopter", "NEXT HELICOPTER");
        // One button per entry of Globals.Skins, in the same order as the texture list each
        // helicopter builds from that array.
        foreach (string skin in Globals.Skins)
        {
            // MenuManager.SwitchSkin cuts an 11-character suffix from the button name to get the texture name.
            Button(skin + "_SkinButton", helicopterScreen, managerObject, "SwitchSkin", skin.ToUpper());
        }

        Transform missionScreen = Make("MissionScreen", root).transform;
        GameObject missionList = Make("MissionListPanel", missionScreen);
        missionList.AddComponent<UIDraggablePanel>();
        GameObject grid = Make("Grid", missionList.transform);
        // Rows of the mission list are laid out 235 units apart.
        grid.AddComponent<UIGrid>().cellHeight = 235f;
        // Built with no text: its Mission Title label and the Unlocked child holding Mission
        // Description are added below.
        GameObject template = Button("TemplateButton", grid.transform, managerObject, "Launch", null);
        Label("Mission Title", template.transform, "MISSION");
        Label("Mission Description", Make("Unlocked", template.transform).transform, "DESCRIPTION");

        Transform optionsScreen = Make("OptionsScreen", root).transform;
        GameObject music = Make("MusicOption", optionsScreen);
        Button("Toggle_Music_On", music.transform, managerObject, "MusicToggle", "MUSIC ON");
        Button("Toggle_Music_Off", music.transform, managerObject, "MusicToggle", "MUSIC OFF");
        GameObject sfx = Make("SfxOption", optionsScreen);
        Button("Toggle_SFX_On", sfx.transform, managerObject, "SfxToggle", "SFX ON");
        Button("Toggle_SFX_Off", sfx.transform, managerObject, "SfxToggle", "SFX OFF");
        // Credits and reset are kept in variables because they go into manager.Options below; the
        // code button gets its ENTER CODE label as a separate InputLabel child.
        GameObject credits = Button("CreditsScreenButton", optionsScreen, managerObject, "SwitchScreen", "CREDITS");
        GameObject reset = Button("ResetGameScreenButton", optionsScreen, managerObject, "SwitchScreen", "RESET GAME");
        GameObject code = Button("RedeemCodeButton", optionsScreen, managerObject, "ActivateRedeemCodeKeyboard", null);
        Label("InputLabel", code.transform, "ENTER CODE");
        Label("CodeStatus", optionsScreen, "");
        // Shows SecondHelicopter upper-cased, e.g. VIPER UNLOCKED.
        GameObject helicopterReward = Label("HelicopterReward", optionsScreen, Globals.SecondHelicopter.ToUpper() + " UNLOCKED").gameObject;
        GameObject bonusReward = Label("BonusReward", optionsScreen, "GOLD SKIN UNLOCKED").gameObject;
        // The manager receives these in this order: music, SFX, credits, reset.
        manager.Options = new GameObject[] { music, sfx, credits, reset };
        // These IDs, Viper_helicopter and GoldSkin, are the same ones Globals gives the GameState
        // redeemable codes.
        manager.RedeemableObjects = new RedeemableCodeObject[]
        {
            Reward(Globals.SecondHelicopter + "_helicopter", helicopterReward),
            Reward(Globals.BonusCodeId, bonusReward),
        };

        Label("LeaderboardLabel", Make("LeaderboardScreen", root).transform, "LEADERBOARD");
        Label("RankLabel", Make("RankScreen", root).transform, "RANK");
        Label("CreditsLabel", Make("CreditsScreen", root).transform, "CREDITS");
        Transform resetScreen = Make("ResetGameScreen", root).transform;
        Label("ResetLabel", resetScreen, "RESET ALL PROGRESS?");
        Button("ResetButton", resetScreen, managerObject, "ResetGame", "RESET");
    }

    /// The GamePad component with its (empty) UI lists.
    private static void PlaceGamePad()
    {
        // Shared by the demo menu and the main menu; the lists are set empty, not left null.
        GamePad pad = Make("GamePad", null).AddComponent<GamePad>();
        pad.UIElements = new GamePad.GamePadUIElement[0];
        pad.NonGamePadUI = new GameObject[0];
        pad.GamePadUI = new GameObject[0];
    }

    private static RedeemableCodeObject Reward(string id, GameObject reward)
    {
        RedeemableCodeObject redeemable = new RedeemableCodeObject();
        redeemable.ID = id;
        redeemable.Reward = reward;
        return redeemable;
    }

    /// <summary>
    /// A null parent leaves the object at the scene root.
    /// </summary>
    private static GameObject Make(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent;
        }
        return go;
    }

    private static UILabel Label(string name, Transform parent, string text)
    {
        UILabel label = Make(name, parent).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    /// An NGUI button: a collider to be hit, UIButton, a UIButtonMessage calling the target, a sprite and a label.
    private static GameObject Button(string name, Transform parent, GameObject target, string function, string text)
    {
        GameObject button = Make(name, parent);
        button.AddComponent<BoxCollider>();
        button.AddComponent<UIButton>();
        UIButtonMessage message = button.AddComponent<UIButtonMessage>();
        message.target = target;
        message.functionName = function;
        Make("Sprite (Square)", button.transform).AddComponent<UISprite>();
        // A null text adds no Label child, which lets TemplateButton and RedeemCodeButton carry
        // their own labels instead.
        if (text != null)
        {
            Label("Label", button.transform, text);
        }
        return button;
    }
}
