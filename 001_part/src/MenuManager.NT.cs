/*
 * Runs a main menu built from several screen GameObjects that are found by name, switched by name
 * strings, and backed by a stack of earlier screens for gamepad back navigation. Awake finds the
 * screens, labels and tab buttons, clones one mission button per GameState level, records each
 * sprite's starting colour, and subscribes to helicopter-landing and gamepad events, which
 * OnDestroy removes again. Start selects the first mission and option, shows the helicopter screen
 * and applies the current skin. Gamepad events dispatch on m_currentScreenType, and the mission
 * and option selections are indices that are highlighted only while a joystick is present. The
 * options screen toggles SFX and music volumes stored in PlayerPrefs, resets the game, and changes
 * the active helicopter and its skin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("ElnoTec/Scripts/MenuManager")]
[NTExposedClass("MenuManager")]
public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Each enum name equals one of the screen-name constants below, so the ToString() of a popped
    /// value can be passed straight to SwitchScreen(string).
    /// </summary>
    private enum ScreenType
    {
        HelicopterScreen,
        ResetGameScreen,
        CreditsScreen,
        OptionsScreen,
        LeaderboardScreen,
        RankScreen,        
        MissionScreen,
    }

    /// <summary>
    /// PlayerPrefs key for the SFX volume; music uses NTMusic's VolumePrefName instead.
    /// </summary>
    private const string k_volumeSfxKey = "SFXSound";
    /// <summary>
    /// These names are passed to GameObject.Find in Awake and compared in SwitchScreen, so they
    /// must match the object names in the scene exactly.
    /// </summary>
    private const string k_helicopterScreen = "HelicopterScreen";
    private const string k_leaderboardScreen = "LeaderboardScreen";
    private const string k_missionScreen = "MissionScreen";
    private const string k_optionsScreen = "OptionsScreen";
    private const string k_rankScreen = "RankScreen";
    private const string k_creditsScreen = "CreditsScreen";
    private const string k_resetGameScreen = "ResetGameScreen";
    private const string k_helicopterName = "HelicopterName";

    /// <summary>
    /// The functionName that marks a UIButtonMessage as a screen tab; Awake uses it to find the
    /// five tab buttons.
    /// </summary>
    private const string k_switchScreen = "SwitchScreen";
    private const string k_launchMission = "Launch";
    /// <summary>
    /// Name of the mission button object that Awake clones once per level.
    /// </summary>
    private const string k_missionTemplate = "TemplateButton";

    /// <summary>
    /// Starts as HelicopterScreen, the first enum value, so the first SwitchScreen call in Start
    /// pushes HelicopterScreen onto m_screens.
    /// </summary>
    private ScreenType m_currentScreenType;
    /// <summary>
    /// Screen history: every SwitchScreen call without pop pushes the screen being left, and the
    /// gamepad back event pops it.
    /// </summary>
    private Stack<ScreenType> m_screens = new Stack<ScreenType>();
    /// <summary>
    /// Original sprite colours keyed by instance ID, filled once in Awake and read back to undo a
    /// highlight.
    /// </summary>
    private Dictionary<int, Color> m_uiSpriteColors = new Dictionary<int, Color>();

    private GameObject m_helicopterScreen;
    private GameObject m_leaderboardScreen;
    private GameObject m_missionScreen;
    private GameObject m_optionsScreen;
    private GameObject m_rankScreen;
    private GameObject m_creditsScreen;
    private GameObject m_resetGameScreen;
    private GameObject m_helicopterName;

    private UIButton m_helicopterScreenButton;
    private UIButton m_leaderboardScreenButton;
    private UIButton m_missionScreenButton;
    private UIButton m_optionsScreenButton;
    private UIButton m_rankScreenButton;

    private GameObject m_sfxButtonOn;
    private GameObject m_sfxButtonOff;
    private GameObject m_musicButtonOn;
    private GameObject m_musicButtonOff;

    private UILabel m_resetLabel;

    /// <summary>
    /// Set for the two seconds between ResetGame and its coroutine, so repeated presses do not
    /// reset twice.
    /// </summary>
    private bool m_gameReseting = false;
    /// <summary>
    /// Label text captured in Awake and put back once the reset confirmation ends.
    /// </summary>
    private string m_originalResetMessage;

    [NTExposedProperty("Text shown if a invalid code is entered")]
    public string InvalidCodeText = "Invalid code entered";

    [NTExposedProperty("Text shown if a valid code is entered")]
    public string ValidCodeText = "Valid code processed";

    [NTExposedProperty("Text shown once the reset button is pushed")]
    public string ResetTextConfirmation = "GAME RESET";

    #region HelicopterScreen

    /// <summary>
    /// Index into Options; NextOption and PreviousOption keep it between 0 and Options.Length - 1.
    /// </summary>
    private int m_selectedOption = 0;

    [NTExposedProperty("End point for themenu helicopter")]
    public Vector3 EndPoint = new Vector3(0, 10, 5);
    [NTExposedProperty("Highlighted color")]
    public Color HightlightColor = Color.green;

    private HelicopterDetails m_currentHelicopter;
    private MenuHelicopter m_menuHelicopterModel;
    /// <summary>
    /// True from LoadHelicopter until MenuHelicopter.OnLanded fires; while set, loading or swapping
    /// helicopters is ignored.
    /// </summary>
    private bool m_helicopterLanding = false;

    #endregion

    #region MissionScreen

    [NTExposedArrayProperty("Redeemable Objects")]
    public RedeemableCodeObject[] RedeemableObjects;
    [NTExposedArrayProperty("The options in order as they appear")]
    public GameObject[] Options;

    private UIDraggablePanel m_missionDraggablePanel;
    /// <summary>
    /// Vertical scroll step per mission; Awake replaces it with the grid's cellHeight when the
    /// panel exists.
    /// </summary>
    private float m_missionPanelSize = 235;
    /// <summary>
    /// Index into m_missionButtons, whose order follows GameState.Instance.Levels.
    /// </summary>
    private int m_selectedMission = 0;
    private GameObject m_missionButtonTemplate;
    private Transform m_missionParent;

    private UILabel m_inputLabel;
    /// <summary>
    /// Replaced in Awake by the label's own text, and shown again after an invalid code.
    /// </summary>
    private string m_defaultCodeString = "ENTER CODE";
    private UILabel m_codeStatus;
    private bool m_recievingCode = false;
    /// <summary>
    /// Characters typed while Q is held in debug builds; ProcessCode clears it.
    /// </summary>
    private string m_debugCode;

    private List<UIButton> m_missionButtons = new List<UIButton>();

    #endregion

    #region Life Cycle
    private void Awake()
    {
        // GameObject.Find returns only active objects, so every screen must be active in the scene
        // when Awake runs or its field stays null.
        m_helicopterScreen = GameObject.Find(k_helicopterScreen);
        m_leaderboardScreen = GameObject.Find(k_leaderboardScreen);
        m_missionScreen = GameObject.Find(k_missionScreen);
        m_optionsScreen = GameObject.Find(k_optionsScreen);
        m_rankScreen = GameObject.Find(k_rankScreen);
        m_creditsScreen = GameObject.Find(k_creditsScreen);
        m_resetGameScreen = GameObject.Find(k_resetGameScreen);
        m_helicopterName = GameObject.Find(k_helicopterName);
        m_missionButtonTemplate = GameObject.Find(k_missionTemplate);

        GameObject inputLabel = GameObject.Find("InputLabel");
        if (inputLabel)
        {
            m_inputLabel = inputLabel.GetComponent<UILabel>();
            m_defaultCodeString = m_inputLabel.text;
        }
        GameObject codeStatus = GameObject.Find("CodeStatus");
        if (codeStatus)
        {
            m_codeStatus = codeStatus.GetComponent<UILabel>();
        }
        GameObject resetTextLabel = GameObject.Find("ResetLabel");
        if (resetTextLabel)
        {
            m_resetLabel = resetTextLabel.GetComponent<UILabel>();
            if (m_resetLabel)
            {
                m_originalResetMessage = m_resetLabel.text;
            }
        }
        GameObject missionPanel = GameObject.Find("MissionListPanel");
        if (missionPanel)
        {
            m_missionDraggablePanel = missionPanel.GetComponent<UIDraggablePanel>();
            // Using the grid's cellHeight makes one MoveRelative scroll exactly one mission row.
            m_missionPanelSize = missionPanel.GetComponentInChildren<UIGrid>().cellHeight;
        }


        // The helicopter is loaded here so m_currentHelicopter is already set when Start calls
        // RefreshSkin.
        InitOptionsScreen();
        InitMissionsScreen();

        InitHelicopterScreen();

        UIButtonMessage[] buttons = FindObjectsOfType<UIButtonMessage>();
        foreach(UIButtonMessage button in buttons)
        {
            // Tab buttons are recognised by their SwitchScreen function name rather than by a
            // reference.
            if (!String.IsNullOrEmpty(button.functionName) && String.Compare(button.functionName, k_switchScreen) == 0)
            {
                // Drops the last six characters of the object name, e.g. "OptionsScreenButton"
                // becomes "OptionsScreen".
                string actionScreen = button.name.Substring(0, button.name.Length - 6);
                if (String.Compare(actionScreen, k_helicopterScreen) == 0)
                {
                    m_helicopterScreenButton = button.GetComponent<UIButton>();
                }
                else if (String.Compare(actionScreen, k_leaderboardScreen) == 0)
                {
                    m_leaderboardScreenButton = button.GetComponent<UIButton>();                    
                }
                else if (String.Compare(actionScreen, k_missionScreen) == 0)
                {
                    m_missionScreenButton = button.GetComponent<UIButton>();
                }
                else if (String.Compare(actionScreen, k_optionsScreen) == 0)
                {
                    m_optionsScreenButton = button.GetComponent<UIButton>();
                }
                else if (String.Compare(actionScreen, k_rankScreen) == 0)
                {
                    m_rankScreenButton = button.GetComponent<UIButton>();
                }
            }
        }

        // init different mission types
        m_missionParent = m_missionButtonTemplate.transform.parent;

        // Clones are given the template's parent, so they sit in the same grid as the template.
        int missionCount = 0;
        foreach (Level level in GameState.Instance.Levels)
        {
            // After reparenting, the local transform is reset so each clone sits at the grid
            // origin with unit scale.
            GameObject missionButton = (GameObject)Instantiate(m_missionButtonTemplate, Vector3.zero, Quaternion.identity);
            missionButton.transform.parent = m_missionParent;
            missionButton.transform.localPosition = Vector3.zero;
            missionButton.transform.localRotation = Quaternion.identity;
            missionButton.transform.localScale = Vector3.one;
            // The name encodes index and scene, e.g. index 3 and scene "City" give "03CityButton";
            // Launch strips the first 2 and last 6 characters to get the scene back, so both must
            // stay in step.
            missionButton.name = missionCount.ToString("00") + level.Scene + "Button";
            ++missionCount;

            // The template must have the children "Unlocked", "Mission Title" and
            // "Unlocked/Mission Description"; if one is missing, Transform.Find returns null and
            // .gameObject throws.
            GameObject unlocked = missionButton.transform.Find("Unlocked").gameObject;
            GameObject title = missionButton.transform.Find("Mission Title").gameObject;
            UILabel titleText = title.GetComponent<UILabel>();
            titleText.text = level.Title;
            GameObject description = unlocked.transform.Find("Mission Description").gameObject;
            UILabel descriptionText = description.GetComponent<UILabel>();
            descriptionText.text = level.Description;

            m_missionButtons.Add(missionButton.GetComponent<UIButton>());
        }
        // The template is removed after cloning so it does not show as an extra mission.
        Destroy(m_missionButtonTemplate);

        // This runs after the clones are created so their sprites get entries; unhighlighting a
        // sprite that is missing from this map throws KeyNotFoundException.
        foreach (UISprite uiSprite in FindObjectsOfType<UISprite>())
        {
            m_uiSpriteColors.Add(uiSprite.GetInstanceID(), uiSprite.color);
        }

        // A landing clears m_helicopterLanding, which allows the next helicopter swap.
        MenuHelicopter.OnLanded += HelicopterLandedEvent;

        // subscribe to gamepad input events
        GamePad.OnBack += GamePadBackEvent;
        // Alt1 acts as a second back button, and Alt0 below as a second select.
        GamePad.OnAlt1 += GamePadBackEvent;
        GamePad.OnStart += GamePadSelectEvent;
        GamePad.OnAlt0 += GamePadSelectEvent;
        GamePad.OnDPadDown += GamePadDownEvent;
        GamePad.OnDPadUp += GamePadUpEvent;
        GamePad.OnDPadLeft += GamePadLeftEvent;
        GamePad.OnDPadRight += GamePadRightEvent;
        // Connecting or disconnecting a joystick turns the mission and option highlights on or
        // off.
        GamePad.OnGamePadUpdated += GamePadUpdatedEvent;
    }

    private void Start()
    {
        // The selections are reset to index 0 first; they are highlighted only when a joystick is
        // present.
        SwapSelectedMission(0);
        SwapSelectedOption(0);
        // With pop false, the default HelicopterScreen is pushed, so the history holds one entry
        // from the start.
        SwitchScreen(k_helicopterScreen, false);
        RefreshSkin();

        // Subscribed here and removed in OnDestroy, so the static event does not keep calling into
        // a destroyed menu.
        GameState.OnValidCodeEntered += RefreshRedeemables;
        RefreshRedeemables();
    }

    private void OnDestroy()
    {
        // Removes every handler added in Awake and Start.
        GameState.OnValidCodeEntered -= RefreshRedeemables;
        MenuHelicopter.OnLanded -= HelicopterLandedEvent;

        // unsubscribe to gamepad input events
        GamePad.OnBack -= GamePadBackEvent;
        GamePad.OnAlt1 -= GamePadBackEvent;
        GamePad.OnStart -= GamePadSelectEvent;
        GamePad.OnAlt0 -= GamePadSelectEvent;
        GamePad.OnDPadDown -= GamePadDownEvent;
        GamePad.OnDPadUp -= GamePadUpEvent;
        GamePad.OnDPadLeft -= GamePadLeftEvent;
        GamePad.OnDPadRight -= GamePadRightEvent;
        GamePad.OnGamePadUpdated -= GamePadUpdatedEvent;
    }

    #endregion //end Life Cycle

    #region Event Handlers

    private void Update()
    {
        MonoGlobalSingleton<NTMusic>.Instance.Play();

        // Escape is handled first and returns, so no debug keys are read in that frame.
        if (NTInput.Escape)
        {
            Back();
            return;
        }

        if (Debug.isDebugBuild)
        {
            // Debug code entry: while Q is held, each typed character except lowercase q is
            // appended and mirrored in the label, e.g. holding Q and typing "ab7" shows "ab7".
            if (Input.GetKey(KeyCode.Q))
            {
                string inputString = Input.inputString;

                for (int i = 0; i < inputString.Length; ++i)
                {
                    char c = inputString[i];
                    if (c != 'q')
                    {
                        m_debugCode += c;
                    }
                }

                m_inputLabel.text = m_debugCode;
            }
            else if (Input.GetKeyDown(KeyCode.R))
            {
                GameState.Instance.DebugResetEntireGame();
            }

            // Releasing Q submits the buffered code if it is not empty.
            if (Input.GetKeyUp(KeyCode.Q) && !string.IsNullOrEmpty(m_debugCode))
            {
                Debug.Log("Code Entered: " + m_debugCode);
                ProcessCode(m_debugCode);
            }

            // Keypad plus and minus move the mission selection in the same way as the up and down
            // pad.
            if (Input.GetKeyDown(KeyCode.KeypadPlus))
            {
                NextLevel();
            }

            if (Input.GetKeyDown(KeyCode.KeypadMinus))
            {
                PreviousLevel();
            }
        }
    }

    /// <summary>
    /// Either result clears the buffer; a valid code shows "####" with ValidCodeText, and an
    /// invalid one restores the prompt with InvalidCodeText.
    /// </summary>
    private void ProcessCode(string code)
    {
        if (GameState.Instance.ProcessRedeemableCode(code))
        {
            m_debugCode = string.Empty;
            m_inputLabel.text = "####";
            m_codeStatus.text = ValidCodeText;
        }
        else
        {
            m_debugCode = string.Empty;
            m_inputLabel.text = m_defaultCodeString;
            m_codeStatus.text = InvalidCodeText;
        }
    }

    /// <summary>
    /// Either branch calls Process on every entry of RedeemableObjects; the optional id lets the
    /// method serve both as the OnValidCodeEntered handler and as a direct call from Start.
    /// </summary>
    private void RefreshRedeemables(string id = null)
    {
        if (String.IsNullOrEmpty(id))
        {
            // no id means refresh all
            foreach (RedeemableCodeObject redeemableObject in RedeemableObjects)
            {
                redeemableObject.Process();
            }
        }
        else
        {
            foreach (RedeemableCodeObject redeemableObject in RedeemableObjects)
            {
                redeemableObject.Process();
            }
        }
    }

    private void GamePadUpdatedEvent()
    {
        if (GamePad.IsJoystickPresent)
        {
            HighlightMission();
            HighlightOption();
        }
        else
        {
            UnhighlightMission();
            UnhighlightOption();
        }
    }

    /// <summary>
    /// Select acts only on the mission, options and reset screens; on other screens it does
    /// nothing.
    /// </summary>
    void GamePadSelectEvent()
    {
        switch (m_currentScreenType)
        {
            case ScreenType.MissionScreen:
                LaunchSelected();
                break;
            case ScreenType.OptionsScreen:
                SelectOption();
                break;
            case ScreenType.ResetGameScreen:
                ResetGame();
                break;
        }
    }

    /// <summary>
    /// The popped enum name matches a screen constant, and pop=true stops the screen being left
    /// from being pushed, e.g. Helicopter→Mission pushes Helicopter, and back shows Helicopter
    /// without growing the stack; an empty stack does nothing.
    /// </summary>
    void GamePadBackEvent()
    {
        if (m_screens.Count > 0)
        {
            SwitchScreen(m_screens.Pop().ToString(), true);
        }
    }

    /// <summary>
    /// On the mission screen, down raises the mission index via PreviousLevel; on the options
    /// screen it moves to the next option.
    /// </summary>
    void GamePadDownEvent()
    {
        switch (m_currentScreenType)
        {
            case ScreenType.MissionScreen:
                PreviousLevel();
                break;
            case ScreenType.OptionsScreen:
                NextOption();
                break;
        }
    }

    void GamePadUpEvent()
    {
        switch (m_currentScreenType)
        {
            case ScreenType.MissionScreen:
                NextLevel();
                break;
            case ScreenType.OptionsScreen:
                PreviousOption();
                break;
        }
    }

    /// <summary>
    /// Left and right walk one row, Options–Leaderboard–Rank–Helicopter–Mission, with Options at
    /// the left end and Mission at the right end; credits and reset go back to Options in either
    /// direction.
    /// </summary>
    void GamePadLeftEvent()
    {
        switch (m_currentScreenType)
        {
            case ScreenType.OptionsScreen:
                break;
            case ScreenType.ResetGameScreen:
            case ScreenType.CreditsScreen:
            case ScreenType.LeaderboardScreen:
                SwitchScreen(k_optionsScreen);
                break;
            case ScreenType.RankScreen:
                SwitchScreen(k_leaderboardScreen);
                break;
            case ScreenType.HelicopterScreen:
                SwitchScreen(k_rankScreen);
                break;
            case ScreenType.MissionScreen:
                SwitchScreen(k_helicopterScreen);
                break;
        }
    }

    void GamePadRightEvent()
    {
        switch (m_currentScreenType)
        {
            case ScreenType.OptionsScreen:
                SwitchScreen(k_leaderboardScreen);
                break;
            case ScreenType.ResetGameScreen:
            case ScreenType.CreditsScreen:
                SwitchScreen(k_optionsScreen);
                break;
            case ScreenType.LeaderboardScreen:
                SwitchScreen(k_rankScreen);
                break;
            case ScreenType.RankScreen:
                SwitchScreen(k_helicopterScreen);
                break;
            case ScreenType.HelicopterScreen:
                SwitchScreen(k_missionScreen);
                break;
            case ScreenType.MissionScreen:
                break;
        }
    }

    /// <summary>
    /// Public so UI buttons can call it too; from credits or reset it returns to options, and from
    /// any other screen it quits the application.
    /// </summary>
    public void Back()
    {
        if (m_creditsScreen.activeSelf || m_resetGameScreen.activeSelf)
        {
            SwitchScreen(k_optionsScreen);
        }
        else
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// UI callback: the button name minus its last six characters names the target screen, and the
    /// switch is recorded in the history.
    /// </summary>
    public void SwitchScreen(UnityEngine.Object button)
    {
        SwitchScreen(button.name.Substring(0, button.name.Length - 6));
    }

    /// <summary>
    /// Hides every screen and re-enables every tab, then shows the named screen and disables its
    /// tab; an unknown name leaves all screens hidden, still pushes the history, and leaves
    /// m_currentScreenType unchanged.
    /// </summary>
    private void SwitchScreen(string screen, bool pop = false)
    {
        HideAllScreens();

        if (!pop)
        {
            m_screens.Push(m_currentScreenType);
        }

        if (String.Compare(screen, k_resetGameScreen) == 0)
        {
            activateScreen(m_resetGameScreen);
            m_currentScreenType = ScreenType.ResetGameScreen;
        }
        else if (String.Compare(screen, k_creditsScreen) == 0)
        {
            activateScreen(m_creditsScreen);
            m_currentScreenType = ScreenType.CreditsScreen;
        }
        else if (String.Compare(screen, k_helicopterScreen) == 0)
        {
            activateScreen(m_helicopterScreen);
            // The helicopter name object is shown only together with the helicopter screen.
            m_helicopterName.SetActive(true);
            disableButton(m_helicopterScreenButton);
            m_currentScreenType = ScreenType.HelicopterScreen;
        }
        else if (String.Compare(screen, k_leaderboardScreen) == 0)
        {
            activateScreen(m_leaderboardScreen);
            disableButton(m_leaderboardScreenButton);
            m_currentScreenType = ScreenType.LeaderboardScreen;
        }
        else if (String.Compare(screen, k_missionScreen) == 0)
        {
            activateScreen(m_missionScreen);
            disableButton(m_missionScreenButton);
            m_currentScreenType = ScreenType.MissionScreen;
        }
        else if (String.Compare(screen, k_optionsScreen) == 0)
        {
            activateScreen(m_optionsScreen);
            disableButton(m_optionsScreenButton);
            m_currentScreenType = ScreenType.OptionsScreen;
        }
        else if (String.Compare(screen, k_rankScreen) == 0)
        {
            activateScreen(m_rankScreen);
            disableButton(m_rankScreenButton);
            m_currentScreenType = ScreenType.RankScreen;
        }
    }

    /// <summary>
    /// Reset and credits have no tab button, so only the five tab buttons are re-enabled.
    /// </summary>
    void HideAllScreens()
    {
        deactivateScreen(m_helicopterScreen);
        deactivateScreen(m_helicopterName);
        deactivateScreen(m_leaderboardScreen);
        deactivateScreen(m_missionScreen);
        deactivateScreen(m_optionsScreen);
        deactivateScreen(m_rankScreen);
        deactivateScreen(m_creditsScreen);
        deactivateScreen(m_resetGameScreen);

        enableButton(m_helicopterScreenButton);
        enableButton(m_leaderboardScreenButton);
        enableButton(m_missionScreenButton);
        enableButton(m_optionsScreenButton);
        enableButton(m_rankScreenButton);
    }


    void activateScreen(GameObject screen)
    {
        screen.SetActive(true);
    }

    /// <summary>
    /// Inactive screens are skipped; tweeners are rewound and enabled before hiding so their
    /// animations play again the next time the screen is shown.
    /// </summary>
    void deactivateScreen(GameObject screen)
    {
        if (screen.activeSelf)
        {
            UITweener[] tweeners = screen.GetComponentsInChildren<UITweener>();
            foreach (UITweener tween in tweeners)
            {
                tween.ResetToBeginning();
                tween.enabled = true;
            }

            screen.SetActive(false);
        }
    }

    /// <summary>
    /// Restores input, collider and a white tint on the tab's child sprite; a tab not found in
    /// Awake would be null here and throw.
    /// </summary>
    void enableButton(UIButton button)
    {
        button.enabled = true;
        button.collider.enabled = true;
        button.GetComponentInChildren<UISprite>().color = Color.white;
    }

    /// <summary>
    /// Every tab is tinted with the helicopter tab's disabledColor, so that one button's setting
    /// controls all tabs.
    /// </summary>
    void disableButton(UIButton button)
    {
        button.enabled = false;
        button.collider.enabled = false;
        button.GetComponentInChildren<UISprite>().color = m_helicopterScreenButton.disabledColor;
    }

    void HelicopterLandedEvent()
    {
        m_helicopterLanding = false;
    }
    #endregion //end Event Handlers

    #region HelicopterScreen

    void InitHelicopterScreen()
    {
        LoadHelicopter();
    }

    /// <summary>
    /// The flag is set before spawning and stays set until OnLanded; any current model is sent to
    /// EndPoint, and the new model comes from the active helicopter's prefab at (0,5,0).
    /// </summary>
    void LoadHelicopter()
    {
        if (m_helicopterLanding)
        {
            return;
        }
        m_helicopterLanding = true;

        if (m_menuHelicopterModel != null)
        {
            m_menuHelicopterModel.TakeOff(EndPoint);
        }

        m_currentHelicopter = GameState.Instance.GetActiveHelicopter();
        m_menuHelicopterModel = (MenuHelicopter)Instantiate(m_currentHelicopter.MainMenuHelicopter, new Vector3(0, 5, 0), Quaternion.identity);
    }

    /// <summary>
    /// A new helicopter is loaded only when GameState reports it moved to a next helicopter.
    /// </summary>
    public void SwapHelicopter()
    {
        if (m_helicopterLanding)
        {
            return;
        }

        if (GameState.Instance.SetActiveHelicopterToNextHelicopter())
        {
            LoadHelicopter();
        }
    }

    #endregion // end HelicopterScreen

    #region MissionsScreen

    void InitMissionsScreen()
    {
    }

    /// <summary>
    /// Launches the highlighted mission using the same name parsing as the button callback.
    /// </summary>
    void LaunchSelected()
    {
        UIButton button = m_missionButtons[m_selectedMission];
        Launch(button.name.Substring(2, button.name.Length - 8));
    }

    public void Launch(UnityEngine.Object button)
    {
        // For example, "03CityButton" (12 characters) gives Substring(2, 4), which is "City".
        Launch(button.name.Substring(2, button.name.Length - 8));
    }

    /// <summary>
    /// The target scene is stored on LoadingManager before the "Loading" scene is loaded.
    /// </summary>
    void Launch(string scene)
    {
        Debug.Log("Launch: "+ scene);
        LoadingManager.NextLevel = scene;
        Application.LoadLevel("Loading");
    }

    /// <summary>
    /// At index 0 nothing happens; otherwise the panel scrolls by -cellHeight and the index drops
    /// by one, e.g. from 2 to 1.
    /// </summary>
    void NextLevel()
    {
        if (m_selectedMission > 0)
        {
            m_missionDraggablePanel.MoveRelative(new Vector3(0, -m_missionPanelSize, 0));
            SwapSelectedMission(m_selectedMission - 1);
        }
    }

    /// <summary>
    /// At the last index nothing happens; otherwise the panel scrolls by +cellHeight and the index
    /// rises by one.
    /// </summary>
    void PreviousLevel()
    {
        if (m_selectedMission < (m_missionButtons.Count - 1))
        {
            m_missionDraggablePanel.MoveRelative(new Vector3(0, m_missionPanelSize, 0));
            SwapSelectedMission(m_selectedMission + 1);
        }
    }

    /// <summary>
    /// Only child sprites named "Sprite (Square)" are recoloured, back to the colour recorded in
    /// Awake.
    /// </summary>
    void UnhighlightMission()
    {
        foreach (UISprite uiSprite in m_missionButtons[m_selectedMission].GetComponentsInChildren<UISprite>())
        {
            if (string.Compare(uiSprite.name, "Sprite (Square)") == 0)
            {
                uiSprite.color = m_uiSpriteColors[uiSprite.GetInstanceID()];
            }
        }
    }

    void HighlightMission()
    {
        foreach (UISprite uiSprite in m_missionButtons[m_selectedMission].GetComponentsInChildren<UISprite>())
        {
            if (string.Compare(uiSprite.name, "Sprite (Square)") == 0)
            {
                uiSprite.color = this.HightlightColor;
            }
        }
    }

    /// <summary>
    /// The old entry is unhighlighted before the index changes; otherwise it would stay highlighted
    /// next to the new one.
    /// </summary>
    void SwapSelectedMission(int newSelection)
    {
        if (GamePad.IsJoystickPresent)
        {
            UnhighlightMission();
        }

        m_selectedMission = newSelection;

        if (GamePad.IsJoystickPresent)
        {
            HighlightMission();
        }
    }

    #endregion // end MissionScreen

    #region OptionsScreen

    /// <summary>
    /// The toggle objects are found by name, then one of each pair is shown according to the stored
    /// volume.
    /// </summary>
    void InitOptionsScreen()
    {
        m_musicButtonOn = GameObject.Find("Toggle_Music_On");
        m_musicButtonOff = GameObject.Find("Toggle_Music_Off");
        m_sfxButtonOn = GameObject.Find("Toggle_SFX_On");
        m_sfxButtonOff = GameObject.Find("Toggle_SFX_Off");

        RefreshSfxToggleButton();
        RefreshMusicToggleButton();
    }

    /// <summary>
    /// Prefers sending the option's UIButtonMessage and falls back to pressing its UIButton; an
    /// option with neither does nothing.
    /// </summary>
    void SelectOption()
    {
        UIButtonMessage button = Options[m_selectedOption].GetComponentInChildren<UIButtonMessage>();
        if (button)
        {
            button.Send();
        }
        else
        {
            UIButton uiButton = Options[m_selectedOption].GetComponentInChildren<UIButton>();

            if (uiButton)
            {
                uiButton.OnPress(true);
            }
        }
    }

    /// <summary>
    /// Clamps at the last option, e.g. with four options at index 3 it stays at 3.
    /// </summary>
    void NextOption()
    {
        int selectedOption = m_selectedOption + 1;
        if (selectedOption >= Options.Length)
        {
            selectedOption = Options.Length-1;
        }

        SwapSelectedOption(selectedOption);
    }

    void PreviousOption()
    {
        // Clamps at the first option, so index 0 stays at 0.
        int selectedOption = m_selectedOption - 1;
        if (selectedOption < 0)
        {
            selectedOption = 0;
        }

        SwapSelectedOption(selectedOption);
    }

    void UnhighlightOption()
    {
        foreach (UISprite uiSprite in Options[m_selectedOption].GetComponentsInChildren<UISprite>())
        {
            if (string.Compare(uiSprite.name, "Sprite (Square)") == 0)
            {
                uiSprite.color = m_uiSpriteColors[uiSprite.GetInstanceID()];
            }
        }
    }

    void HighlightOption()
    {
        foreach (UISprite uiSprite in Options[m_selectedOption].GetComponentsInChildren<UISprite>())
        {
            if (string.Compare(uiSprite.name, "Sprite (Square)") == 0)
            {
                uiSprite.color = this.HightlightColor;
            }
        }
    }

    void SwapSelectedOption(int newSelection)
    {
        if (GamePad.IsJoystickPresent)
        {
            UnhighlightOption();
        }

        m_selectedOption = newSelection;

        if (GamePad.IsJoystickPresent)
        {
            HighlightOption();
        }
    }

    #region Sound
    /// <summary>
    /// Above 0.9 shows "on" and below 0.1 shows "off", so a stored 0.5 shows neither; a missing key
    /// defaults to 1.0 and shows "on".
    /// </summary>
    void RefreshSfxToggleButton()
    {
        float volume = PlayerPrefs.GetFloat(k_volumeSfxKey, 1.0f);
        m_sfxButtonOn.SetActive(volume > 0.9f);
        m_sfxButtonOff.SetActive(volume < 0.1f);
    }

    void RefreshMusicToggleButton()
    {
        float volume = PlayerPrefs.GetFloat(MonoGlobalSingleton<NTMusic>.Instance.VolumePrefName, 1.0f);
        m_musicButtonOn.SetActive(volume > 0.9f);
        m_musicButtonOff.SetActive(volume < 0.1f);
    }

    /// <summary>
    /// A volume below 0.1 becomes 1 and any other becomes 0, e.g. 0.5 becomes 0; it is applied to
    /// NGUITools, the button is refreshed, then prefs are saved.
    /// </summary>
    public void SfxToggle()
    {
        float volume = PlayerPrefs.GetFloat(k_volumeSfxKey, 1.0f);
        volume = volume < 0.1f ? 1.0f : 0.0f;
        PlayerPrefs.SetFloat(k_volumeSfxKey, volume);
        NGUITools.soundVolume = volume;
        RefreshSfxToggleButton();
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Uses the same rule for music, applied through NTMusic.ChangeVolume.
    /// </summary>
    public void MusicToggle()
    {
        float volume = PlayerPrefs.GetFloat(MonoGlobalSingleton<NTMusic>.Instance.VolumePrefName, 1.0f);
        volume = volume < 0.1f ? 1.0f : 0.0f;
        PlayerPrefs.SetFloat(MonoGlobalSingleton<NTMusic>.Instance.VolumePrefName, volume);
        MonoGlobalSingleton<NTMusic>.Instance.ChangeVolume(volume);
        RefreshMusicToggleButton();
        PlayerPrefs.Save();
    }
    #endregion

    public void ActivateRedeemCodeKeyboard()
    {
    }

    /// <summary>
    /// Shows the confirmation text, reapplies the skin after the reset, and starts a coroutine that
    /// reverts the screen after two seconds.
    /// </summary>
    public void ResetGame()
    {
        if (m_gameReseting)
        {
            return;
        }

        m_gameReseting = true;
        GameState.Instance.ResetEntireGame();
        if (m_resetLabel)
        {
            m_resetLabel.text = ResetTextConfirmation;
        }
        RefreshSkin();
        StartCoroutine(ResetScreenCloseonReset());
    }

    /// <summary>
    /// Returns to options only if the reset screen is still showing, then restores the label text.
    /// </summary>
    IEnumerator ResetScreenCloseonReset()
    {
        yield return new WaitForSeconds(2.0f);
        m_gameReseting = false;
        if (m_resetGameScreen.activeSelf)
        {
            SwitchScreen(k_optionsScreen);
        }
        if (m_resetLabel)
        {
            m_resetLabel.text = m_originalResetMessage;
        }
    }

    /// <summary>
    /// The button name minus its last eleven characters must equal a texture name; the matching
    /// index becomes the active skin, and no match changes nothing.
    /// </summary>
    public void SwitchSkin(UnityEngine.Object button)
    {
        if (m_currentHelicopter == null)
        {
            return;
        }

        string newSkinName = button.name.Substring(0, button.name.Length - 11);

        for (int i = 0; i < m_currentHelicopter.HelicopterTextures.Length; ++i)
        {
            if (String.Compare(newSkinName, m_currentHelicopter.HelicopterTextures[i].name) == 0)
            {
                GameState.Instance.GetActiveHelicopter().SetActiveSkin(i);
                RefreshSkin();
                return;
            }
        }
    }

    /// <summary>
    /// Does nothing before a helicopter is loaded; otherwise it sets the active skin's texture on
    /// the helicopter material, so ActiveSkin must be a valid index into HelicopterTextures.
    /// </summary>
    void RefreshSkin()
    {
        if (m_currentHelicopter == null)
        {
            return;
        }

        int skinIndex = GameState.Instance.GetActiveHelicopter().ActiveSkin;
        m_currentHelicopter.HelicopterMaterial.mainTexture = m_currentHelicopter.HelicopterTextures[skinIndex];
    }

    #endregion
}
