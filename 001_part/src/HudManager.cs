/*
 * Drives the in-game HUD. It listens to static gameplay, mission, helicopter, banned-area and
 * weapon events, plus gamepad input, and turns them into label text, panel visibility, full-screen
 * Vision shader effects and camera culling changes. Mission messages go into a queue that Update
 * drains one at a time: each dialog is tweened in, held for MessageTime, tweened out, then
 * followed by a short gap, and the game-over summary waits until the queue is empty. Killstreak
 * buttons are gathered in Start and sorted by kill threshold. Each kill update redraws them and
 * picks the selection that the D-pad moves and Alt0 fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[NTExposedClass("HUD Manager")]
[AddComponentMenu("ElnoTec/Managers/HUD Manager")]
public class HudManager : MonoBehaviour, IPausable
{
    /// <summary>
    /// Name prefix that marks a killstreak button; the rest of the name is the weapon name passed
    /// to GameplayManager and used to find the matching meter.
    /// </summary>
    const string k_specialBtnKey = "SpecialButton_";
    /// <summary>
    /// Child under each killstreak button whose sprite color records the button's state (inactive,
    /// active or highlighted).
    /// </summary>
    const string k_specialWeaponSpriteKey = "Sprite (KillstreakDrone)";
    /// <summary>
    /// A meter object is named this prefix plus the weapon name, e.g. "Meter_Name" for the button
    /// "SpecialButton_Name".
    /// </summary>
    const string k_meterKey = "Meter_";
    /// <summary>
    /// Seconds to wait after a message finishes closing before the next message or the summary may
    /// appear.
    /// </summary>
    const float k_timeBetweenMessages = 0.5f;
	
	/// <summary>
	/// Background color of the selected killstreak, applied only while a joystick is present.
	/// </summary>
	[NTExposedProperty("Highlighted color")]
	public Color HightlightColor = Color.green;
	/// <summary>
	/// Background color of a killstreak that has not reached its kill threshold.
	/// </summary>
	[NTExposedProperty("Inactive color")]
	public Color InactiveColor = Color.white;
	/// <summary>
	/// Background color of an unlocked killstreak; NextSpecialWeapon and PreviousSpecialWeapon test
	/// for this exact color to decide whether a neighbour is selectable.
	/// </summary>
	[NTExposedProperty("Active color")]
	public Color ActiveColor = Color.yellow;
	[NTExposedProperty("Shader to show player has gone out of bounds")]
	public Shader OutOfBoundsShader;
	[NTExposedProperty("Noise factor associated with fullscreen effect for being out of bounds")]
	public float OutOfBoundsNoiseFactor = 0.01f;
	[NTExposedProperty("Color associated with fullscreen effect for being out of bounds")]
	public Color OutOfBoundsColor = Color.black;
    [NTExposedProperty("Shader used for night vision")]
    public Shader NightVisionShader;
    [NTExposedProperty("Noise factor associated with fullscreen effect for being night vision")]
    public float NightVisionNoiseFactor = 0.0035f;
    [NTExposedProperty("Color associated with fullscreen effect for being night vision")]
    public Color NightVisionColor = Color.black;
	
	/// <summary>
	/// Seconds a mission message stays fully shown before its tweens play in reverse.
	/// </summary>
	[NTExposedProperty("The time the messages will be displayed for")]
	public float MessageTime = 3.0f;
    [NTExposedProperty("Message title for returning to base")]
    public string ReturnToBaseMessageTitle = "Return";
    [NTExposedProperty("Message description for returning to base")]
    public string ReturnToBaseMessageDescription = "Return to base to finish";
    [NTExposedProperty("Message title after being out of bounds too long")]
    public string OutOfBoundsMessageTitle = "Failure";
	[NTExposedProperty("Message title after radio mast destroyed")]
	public string RadioMessageTitle = "Radio Tower";
    [NTExposedProperty("Message description after radio mast destroyed")]
    public string RadioMessageDescription = "Destroyed";
    [NTExposedProperty("Message title after intel package collected")]
    public string IntelMessageTitle = "Intel Package";
    [NTExposedProperty("Message description after intel package collected")]
    public string IntelMessageDescription = "Collected";
	
    /// <summary>
    /// Time of the next refresh of the mission timer label; MinValue makes the first Update refresh
    /// at once.
    /// </summary>
    float m_timeTimer = float.MinValue;
    /// <summary>
    /// Earliest time the next queued message or the summary may appear; MinValue lets the first
    /// message show immediately.
    /// </summary>
    float m_betweenMessagesTimer = float.MinValue;
    /// <summary>
    /// Pending messages in arrival order; shown one at a time by Update.
    /// </summary>
    Queue<MessageDialog> m_messages = new Queue<MessageDialog>();
    /// <summary>
    /// Particle systems on the "Environmental" layer; index i matches
    /// m_saveEnvironmentalEffectSpeeds[i].
    /// </summary>
    List<ParticleSystem> m_environmentalEffects = new List<ParticleSystem>();
    /// <summary>
    /// Sorted by ascending kill threshold after Start, so index 0 is the cheapest killstreak;
    /// m_specialWeaponIndex indexes this list.
    /// </summary>
    List<SpecialWeaponButton> m_specialWeaponButtons = new List<SpecialWeaponButton>();

    Helicopter m_helicopter;
    /// <summary>
    /// Layer removed from the HUD camera's culling mask when the helicopter crashes.
    /// </summary>
    int m_helicopterLayer;

    Camera m_mainCamera;
    Camera m_hudCamera;
    Vision m_mainCameraVision;
    Camera m_killCamera;   
    Vision m_killCameraVision;
    TimeOfDayState m_timeOfDay;
    bool m_debugKillstreaksOn = false;
    /// <summary>
    /// HUD camera mask as found in Awake; Reset restores it after a crash has cleared the
    /// helicopter layer.
    /// </summary>
    int m_originalHudCullingMask;

    /// <summary>
    /// Mission whose timer and beacon count are shown; cleared when that mission fails or succeeds.
    /// </summary>
    Mission m_currentMission = null;
    /// <summary>
    /// True from ShowMissionMessage until the closing tween finishes; while true, no further
    /// message is dequeued.
    /// </summary>
    bool m_messageDialogShown;

    GameObject m_missionMessageRoot;
    UILabel m_missionTitleLabel;
    UILabel m_missionDescLabel;
    TweenScale m_missionMessageTweenscale;
    TweenTransform m_missionMessageTweenTransform;

    GameObject m_mainPanel;
    GameObject m_pausePanel;
    GameObject m_summaryPanel;
    /// <summary>
    /// Set at game over; Update then shows the summary once every queued message has played.
    /// </summary>
    bool m_displaySummary;

    UILabel m_scoreLbl;
    /// <summary>
    /// The score label's text at startup, kept and reused as the numeric format string for the
    /// score.
    /// </summary>
    string m_scoreFormat;
    UILabel m_timeLbl;
    UILabel m_countdownLbl;
    UILabel m_beaconsLbl;
    GameObject m_autoPilotButton;
    GameObject m_bannedAreaMessage;
    GameObject m_warningIcon;

    /// <summary>
    /// Time at which the shown message starts closing; null when no message is counting down.
    /// </summary>
    float? m_messageTimer;

    /// <summary>
    /// Playback speeds saved by Pause or Slow and restored by Resume, one per environmental effect.
    /// </summary>
    float[] m_saveEnvironmentalEffectSpeeds;
    /// <summary>
    /// Index of the selected killstreak in m_specialWeaponButtons; null while none is unlocked.
    /// </summary>
    int? m_specialWeaponIndex;
    Color? m_originalColor;

    /// <summary>
    /// Title and description of one queued mission message.
    /// </summary>
    struct MessageDialog
    {
        public string Title;
        public string Description;
    }

    /// <summary>
    /// One killstreak button. Kills is the weapon's NumberOfKills threshold and the sort key, Meter
    /// may be null, and Tweener may be missing.
    /// </summary>
    struct SpecialWeaponButton
    {
        public UIButton Button;
        public UITweener Tweener;
        public UISprite Meter;
        public UISprite Background;
        public int Kills;
    }

    /// <summary>
    /// True only when Awake found a "SatelliteCamera" object and took its Camera.
    /// </summary>
    public bool HasKillCamera
    {
        get { return m_killCamera != null; }
    }

    /// <summary>
    /// Subscribes to every static event this HUD reacts to and finds its cameras, labels and panels
    /// by name. The main camera is read through Camera.main and must carry a Vision component,
    /// since the full-screen effects use it without a null check.
    /// </summary>
    void Awake()
    {
        GameplayManager.OnStateChanged += GameplayStateChangedEvent;
        GameplayManager.OnScoreUpdated += GameplayManagerScoreUpdatedEvent;
        GameplayManager.OnKillsUpdated += GameplayManagerKillsUpdatedEvent;
        BannedArea.OnBannedAreaEntered += BannedAreaEnteredEvent;
        BannedArea.OnBannedAreaExited += BannedAreaExitedEvent;
        Mission.OnMissionFailed += MissionFailedEvent;
        Mission.OnMissionSucceeded += MissionSucceededEvent;
        Mission.OnMissionStarted += MissionStartedEvent;
        Helicopter.OnLockedOnStarted += HelicopterLockedOnStartedEvent;
        Helicopter.OnLockedOnFinished += HelicopterLockedOnFinishedEvent;
        Helicopter.OnStatusChanged += HelicopterStatusChangedEvent;
        Reaper.OnPlayWeaponShader += ReaperWeaponStartedEvent;
        Reaper.OnStopWeaponShader += ReaperWeaponFinishedEvent;
		RadioTransmission.OnDestroyed += RadioTransmissionDestroyedEvent;
        IntelMarker.OnPickup += IntelMarkerPickupEvent;
        Mission.OnBeaconCollected += OnFlightBeaconCollectedEvent;

        m_mainCamera = Camera.main;
        m_mainCameraVision = m_mainCamera.GetComponent<Vision>();

        GameObject hudCamGo = GameObject.Find("HUDCamera");
        if (hudCamGo)
        {
            m_hudCamera = hudCamGo.GetComponent<Camera>();
            m_originalHudCullingMask = m_hudCamera.cullingMask;
        }

        GameObject satelliteCam = GameObject.Find("SatelliteCamera");
        if (satelliteCam)
        {
            m_killCamera = satelliteCam.GetComponent<Camera>();
            m_killCameraVision = m_killCamera.GetComponent<Vision>();
        }

        m_autoPilotButton = Find.GameObjectChildWithName(transform, "AutoPilotButton", true, true);
        if (m_autoPilotButton)
        {
            m_autoPilotButton.SetActive(false);
        }

        m_bannedAreaMessage = Find.GameObjectChildWithName(transform, "OutOfBounds", true, false);

        m_missionMessageRoot = Find.GameObjectChildWithName(transform, "MissionMessage", true, false);
        if (m_missionMessageRoot)
        {
            // The message root must have "Label" and "Description" children with UILabel
            // components.
            m_missionTitleLabel = m_missionMessageRoot.transform.FindChild("Label").GetComponent<UILabel>();
            m_missionDescLabel = m_missionMessageRoot.transform.FindChild("Description").GetComponent<UILabel>();
            m_missionMessageTweenscale = m_missionMessageRoot.GetComponent<TweenScale>();
            m_missionMessageTweenTransform = m_missionMessageRoot.GetComponent<TweenTransform>();
        }

        GameObject countDownGo = Find.GameObjectChildWithName(transform, "Countdown", true, false);
        if (countDownGo)
        {
            m_countdownLbl = countDownGo.GetComponent<UILabel>();
            m_countdownLbl.enabled = false;
        }

        // The label's startup text becomes the score format, so a label authored as "000000" would
        // show a score of 42 as "000042".
        GameObject scoreGo = GameObject.Find("Score");
        if (scoreGo)
        {
            m_scoreLbl = scoreGo.GetComponent<UILabel>();
            if (m_scoreLbl)
            {
                m_scoreFormat = m_scoreLbl.text;
            }
        }

        GameObject timeGo = GameObject.Find("Time");
        if (timeGo)
        {
            m_timeLbl = timeGo.GetComponent<UILabel>();
        }

        GameObject beaconsGo = GameObject.Find("Beacons");
        if (beaconsGo)
        {
            m_beaconsLbl = beaconsGo.GetComponent<UILabel>();
            m_beaconsLbl.enabled = false;
        }

        m_mainPanel = GameObject.Find("MainPanel");

        // GameObject.Find returns only active objects, so PausePanel and SummaryPanel must be
        // active in the scene at load. They are hidden here and shown later by Pause and
        // GameOverDisplay.
        m_pausePanel = GameObject.Find("PausePanel");
        m_pausePanel.SetActive(false);

        m_summaryPanel = GameObject.Find("SummaryPanel");
        m_summaryPanel.SetActive(false);

        GamePad.OnAlt0 += Alt0Event;
        GamePad.OnAlt1 += Alt1Event;
        GamePad.OnAlt2 += Alt2Event;
        GamePad.OnAlt3 += Alt3Event;
        GamePad.OnDPadDown += DPadDownEvent;
        GamePad.OnDPadUp += DPadUpEvent;
    }

    /// <summary>
    /// FindObjectsOfType returns only active objects, so killstreak buttons must be active at load.
    /// Every button with the prefix is hidden here, even when no weapon matches its name, and kill
    /// updates later decide which to show.
    /// </summary>
    void Start()
    {
        m_helicopter = FindObjectOfType<Helicopter>();
        m_helicopterLayer = LayerMask.NameToLayer("Helicopter");

        UIButton[] buttons = FindObjectsOfType<UIButton>();
        foreach(UIButton button in buttons)
        {
            if(button.name.StartsWith(k_specialBtnKey))
            {
                // "SpecialButton_Name" gives the weapon name "Name" and the meter "Meter_Name".
                string weaponName = button.name.Substring(k_specialBtnKey.Length);
                GameObject uiMeter = GameObject.Find(k_meterKey + weaponName);
                SpecialWeapon specialWeapon = GameplayManager.GetSpecialWeapon(weaponName);

                if (specialWeapon != null)
                {
                    UISprite meter = null;
                    if (uiMeter)
                    {
                        meter = uiMeter.GetComponent<UISprite>();
                    }

                    // Each added button must have the background child named by
                    // k_specialWeaponSpriteKey.
                    UISprite background = button.transform.Find(k_specialWeaponSpriteKey).GetComponent<UISprite>();
                    m_specialWeaponButtons.Add(new SpecialWeaponButton()
                    {
                        Button = button,
                        Kills = specialWeapon.NumberOfKills,
                        Tweener = button.gameObject.GetComponent<UITweener>(),
                        Meter = meter,
                        Background = background
                    }
                    );
                }

                // Samples the pressed color from the first button actually added; while no button
                // with a special weapon has been added, it waits for a later one.
                if (m_originalColor == null && m_specialWeaponButtons.Count > 0)
                {
                    m_originalColor = m_specialWeaponButtons[0].Button.pressed;
                }
                 
                button.gameObject.SetActive(false); 
            }
        }

        // Ascending order by threshold; the unlock and meter logic in
        // GameplayManagerKillsUpdatedEvent assumes the thresholds rise with the index.
        m_specialWeaponButtons.Sort((x, y) =>
        {
            return x.Kills.CompareTo(y.Kills);
        }
        );

        // Runs the zero-kills branch, which shows the first button in its locked state and empties
        // every meter.
        GameplayManagerKillsUpdatedEvent(0, 0); // init with starting values

        m_timeOfDay = FindObjectOfType<GameplayManager>().TimeOfDay;

        // For a layer index n the mask bit is 1 << n; OR sets it so the camera draws that layer,
        // and AND with the complement clears it.
        int nightVisionLayerIndex = LayerMask.NameToLayer("NightVision");
        if (m_timeOfDay == TimeOfDayState.Night)
        {
            ApplyFullScreenEffect(NightVisionShader, NightVisionColor, NightVisionNoiseFactor);
            // The NightVision layer is drawn only at night, on the kill camera too when there is
            // one.
            m_mainCamera.cullingMask |= (1 << nightVisionLayerIndex);
            if (m_killCamera)
            {
                m_killCamera.cullingMask |= (1 << nightVisionLayerIndex);
            }
        }
        else
        {
            m_mainCamera.cullingMask &= ~(1 << nightVisionLayerIndex);
            if (m_killCamera)
            {
                m_killCamera.cullingMask &= ~(1 << nightVisionLayerIndex);
            }
        }

        if (GameplayManager.IsTutorial)
        {
            GlowEffect glow = m_mainCamera.GetComponent<GlowEffect>();
            if (glow)
            {
                glow.enabled = true;
            }
        }

        if (m_bannedAreaMessage)
        {
            m_bannedAreaMessage.SetActive(false);
        }

        m_missionMessageRoot.SetActive(false);

        m_warningIcon = GameObject.Find("WarningIcon");
        if (m_warningIcon)
        {
            m_warningIcon.SetActive(false);
        }

        // Only child particle systems are collected, and only those on the "Environmental" layer.
        ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem system in systems)
        {
            if (system.gameObject.layer == LayerMask.NameToLayer("Environmental"))
            {
                m_environmentalEffects.Add(system);
            }
        }

        // Sized once to the number of effects found here, matching the loops in Pause, Resume and
        // Slow.
        m_saveEnvironmentalEffectSpeeds = new float[m_environmentalEffects.Count];
    }

    /// <summary>
    /// Returns the HUD to its start-of-run state: it restores the HUD camera mask, reapplies night
    /// vision, empties the message queue, clears the mission, selection and summary flag, and shows
    /// the main panel again. Killstreak buttons and the mission timer are left to later events and
    /// Update.
    /// </summary>
    public void Reset()
    {
        m_hudCamera.cullingMask = m_originalHudCullingMask;

        if (m_timeOfDay == TimeOfDayState.Night)
        {
            // Night vision is reapplied because a Reaper or banned-area effect may have replaced
            // the shader.
            ApplyFullScreenEffect(NightVisionShader, NightVisionColor, NightVisionNoiseFactor);
        }

        if (m_bannedAreaMessage)
        {
            m_bannedAreaMessage.SetActive(false);
        }

        m_missionMessageRoot.SetActive(false);
        m_messages.Clear();
        m_messageDialogShown = false;
        m_messageTimer = null;
        m_currentMission = null;

        m_specialWeaponIndex = null;

        if (m_beaconsLbl)
        {
            m_beaconsLbl.enabled = false;
        }

        if (m_warningIcon)
        {
            m_warningIcon.SetActive(false);
        }

        if (m_autoPilotButton)
        {
            m_autoPilotButton.SetActive(false);
        }

        m_displaySummary = false;
        m_mainPanel.SetActive(true);
        m_pausePanel.SetActive(false);
        m_summaryPanel.SetActive(false);
    }

    /// <summary>
    /// The events are static and hold delegates to this instance; removing every subscription made
    /// in Awake stops them from calling a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        GameplayManager.OnStateChanged -= GameplayStateChangedEvent;
        GameplayManager.OnScoreUpdated -= GameplayManagerScoreUpdatedEvent;
        GameplayManager.OnKillsUpdated -= GameplayManagerKillsUpdatedEvent;
        BannedArea.OnBannedAreaEntered -= BannedAreaEnteredEvent;
        BannedArea.OnBannedAreaExited -= BannedAreaExitedEvent;
        Mission.OnMissionFailed -= MissionFailedEvent;
        Mission.OnMissionSucceeded -= MissionSucceededEvent;
        Mission.OnMissionStarted -= MissionStartedEvent;
        Helicopter.OnLockedOnStarted -= HelicopterLockedOnStartedEvent;
        Helicopter.OnLockedOnFinished -= HelicopterLockedOnFinishedEvent;
        Helicopter.OnStatusChanged -= HelicopterStatusChangedEvent;
        Reaper.OnPlayWeaponShader -= ReaperWeaponStartedEvent;
        Reaper.OnStopWeaponShader -= ReaperWeaponFinishedEvent;
		RadioTransmission.OnDestroyed -= RadioTransmissionDestroyedEvent;
		IntelMarker.OnPickup -= IntelMarkerPickupEvent;
        Mission.OnBeaconCollected -= OnFlightBeaconCollectedEvent;

        GamePad.OnAlt0 -= Alt0Event;
        GamePad.OnAlt1 -= Alt1Event;
        GamePad.OnAlt2 -= Alt2Event;
        GamePad.OnAlt3 -= Alt3Event;
        GamePad.OnDPadDown -= DPadDownEvent;
        GamePad.OnDPadUp -= DPadUpEvent;
    }

    void Update()
    {
        // Once the display time runs out, the message tweens play in reverse. The dialog counts as
        // shown until that tween finishes and MissionMessageTweenFinishedEvent clears it, or until
        // Reset does.
        if(m_messageTimer != null && Time.time > m_messageTimer)
        {
            m_messageTimer = null;
            ReverseMissionMessage();
        }
        // At most one message is dequeued per frame, and only when none is showing and the gap
        // after the previous one has passed.
        if(m_messages.Count > 0 && !m_messageDialogShown && Time.time > m_betweenMessagesTimer)
        {
            ShowMissionMessage(m_messages.Dequeue());
        }

        // The timer label refreshes every 0.25 seconds while the current mission has a time limit;
        // otherwise it is hidden.
        if (m_currentMission != null && m_currentMission.TimeLeft != null)
        {
            if (Time.time > m_timeTimer)
            {
                m_timeTimer = Time.time + 0.25f;
                UpdateTimer((float)m_currentMission.TimeLeft);
            }
        }
        else
        {
            HideTimer();
        }

        // The summary waits until the queue is empty, no dialog is showing and the gap has passed,
        // so game-over messages play before the panels switch.
        if(m_displaySummary && m_messages.Count == 0 && !m_messageDialogShown && Time.time > m_betweenMessagesTimer)
        {
            GameOverDisplay();
        }

        // While the banned-area countdown is visible, it shows the remaining time rounded to whole
        // seconds, e.g. 4.6 shows as "5".
        if(m_countdownLbl.enabled)
        {
            m_countdownLbl.text = GameplayManager.BannedAreaTimer.ToString("0");
        }
    }

    /// <summary>
    /// The call with 100 runs before the flag is set, so it is processed; afterwards every kill
    /// update returns early and the unlocked state stays fixed.
    /// </summary>
    public void DebugKillstreaksOn()
    {
        GameplayManagerKillsUpdatedEvent(100, 100);
        m_debugKillstreaksOn = true;
    }

    void HideTimer()
    {
        if (m_timeLbl)
        {
            m_timeLbl.enabled = false;
        }
    }

    /// <summary>
    /// For 83.5 seconds the label reads "01:23:500": minutes and seconds are padded to two digits,
    /// and milliseconds use "00" as well, so they show as written, up to three digits.
    /// </summary>
    void UpdateTimer(float time)
    {
        if (m_timeLbl)
        {
            m_timeLbl.enabled = true;
        }

        TimeSpan t = TimeSpan.FromSeconds(time);

        m_timeLbl.text = t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00") + ":" + t.Milliseconds.ToString("00");
    }

    /// <summary>
    /// Redraws the killstreak buttons for a special-kill count and selects the highest unlocked
    /// one. Example with thresholds 3, 5, 8 and 4 kills: button 0 is unlocked and its meter is full
    /// at 128. Button 1 is shown but locked, with meter (4-3)/(5-3)*128 = 64. Button 2 is left
    /// locked with meter 1. Button 0 then gets SpecialWeaponReady if it was not already selected,
    /// and is selected.
    /// </summary>
    void GameplayManagerKillsUpdatedEvent(int kills, int specialKills)
    {
        if(m_debugKillstreaksOn)
        {
            return;
        }

        // A count below the first threshold clears the selection; this reads index 0, so at least
        // one button must have been added in Start.
        if(specialKills < m_specialWeaponButtons[0].Kills)
        {
            m_specialWeaponIndex = null;
        }

        // Zero kills: only the first button stays visible, shown as locked with its collider off,
        // and any other visible button is hidden with its tween rewound.
        if(specialKills == 0)
        {
            for(int i = 0; i < m_specialWeaponButtons.Count; i++)
            {
                if(i == 0)
                {
                    m_specialWeaponButtons[i].Button.collider.enabled = false;
                    m_specialWeaponButtons[i].Button.gameObject.SetActive(true);
                    if (m_specialWeaponButtons[i].Tweener)
                    {
                        m_specialWeaponButtons[i].Tweener.enabled = true;
                    }
                    m_specialWeaponButtons[i].Background.color = InactiveColor;
                }
                else if(m_specialWeaponButtons[i].Button.gameObject.activeSelf)
                {
                    if(m_specialWeaponButtons[i].Tweener)
                    {
                        m_specialWeaponButtons[i].Tweener.ResetToBeginning();
                    }
                    m_specialWeaponButtons[i].Button.gameObject.SetActive(false);
                    m_specialWeaponButtons[i].Background.color = InactiveColor;
                }

                if(m_specialWeaponButtons[i].Meter)
                {
                    Vector3 scale = m_specialWeaponButtons[i].Meter.transform.localScale;
                    // A meter y-scale of 1 is empty; 128 is full.
                    scale.y = 1;
                    m_specialWeaponButtons[i].Meter.transform.localScale = scale;
                }
            }
        }
        else
        {
            // firstInRange marks the button whose meter is the one currently filling;
            // lastKillCount is the previous button's threshold, where that meter's range starts.
            bool firstInRange = true;
            int? previouslyAvailableIndex = null;
            int lastKillCount = 0;
            for(int i = 0; i < m_specialWeaponButtons.Count; i++)
            {
                // Reached threshold: the button is shown, clickable and active; the last such
                // index is the highest unlocked one.
                if(specialKills >= m_specialWeaponButtons[i].Kills)
                {
                    previouslyAvailableIndex = i;
                    m_specialWeaponButtons[i].Button.collider.enabled = true;
                    m_specialWeaponButtons[i].Button.gameObject.SetActive(true);
                    if (m_specialWeaponButtons[i].Tweener)
                    {
                        m_specialWeaponButtons[i].Tweener.enabled = true;
                    }
                    m_specialWeaponButtons[i].Background.color = ActiveColor;
                }
                else if(previouslyAvailableIndex != null && i - 1 == previouslyAvailableIndex.Value)
                {
                    m_specialWeaponButtons[i].Button.collider.enabled = false;
                    m_specialWeaponButtons[i].Button.gameObject.SetActive(true);
                    if (m_specialWeaponButtons[i].Tweener)
                    {
                        m_specialWeaponButtons[i].Tweener.enabled = true;
                    }
                    m_specialWeaponButtons[i].Background.color = InactiveColor;
                }
                else
                {
                    
                    // Other locked buttons lose their collider and color; their visibility is not
                    // changed, so one shown earlier stays shown.
                    m_specialWeaponButtons[i].Button.collider.enabled = false;
                    m_specialWeaponButtons[i].Background.color = InactiveColor;
                }

                if(m_specialWeaponButtons[i].Meter)
                {
                    Vector3 scale = m_specialWeaponButtons[i].Meter.transform.localScale;
                    if (firstInRange || specialKills == m_specialWeaponButtons[i].Kills)
                    {
                        // Fills from the previous threshold to this one and clamps to 1..128, so
                        // an earlier, passed button shows full. At exactly 5 kills with thresholds
                        // 3 and 5, (5-3)/(5-3)*128 = 128.
                        scale.y = Mathf.Clamp((specialKills - lastKillCount) / (float)(m_specialWeaponButtons[i].Kills - lastKillCount) * 128, 1, 128);
                    }
                    else
                    {
                        scale.y = 1;
                    }
                    m_specialWeaponButtons[i].Meter.transform.localScale = scale;
                    // Only the first button whose threshold the count has not passed keeps a
                    // filling meter; every later meter drops to 1.
                    firstInRange = specialKills > m_specialWeaponButtons[i].Kills;
                }
                lastKillCount = m_specialWeaponButtons[i].Kills;
            }

            // SpecialWeaponReady fires only when the highest unlocked button differs from the
            // current selection, and the selection then jumps to it.
            if(previouslyAvailableIndex != null)
            {
                if(previouslyAvailableIndex != m_specialWeaponIndex)
                {
                    SpecialWeaponReady(m_specialWeaponButtons[previouslyAvailableIndex.Value].Button);
                }
                SelectSpecialWeapon(previouslyAvailableIndex.Value); // automatically highlight killstreak
            }
        }
    }

    void GameplayManagerScoreUpdatedEvent(int totalscore, int difference)
    {
        if(m_scoreLbl)
        {
            m_scoreLbl.text = totalscore.ToString(m_scoreFormat);
        }
    }

    /// <summary>
    /// Reacts to game state: game over queues the closing message and arms the summary, and
    /// return-to-base queues its message and reveals the autopilot button.
    /// </summary>
    void GameplayStateChangedEvent(GameStatus state)
    {
        switch (state)
        {
            case GameStatus.GameOver:
                if (m_currentMission != null)
                {
                    // The out-of-bounds title is chosen while the banned-area message is still
                    // visible; hiding it first, two lines later, would lose that check.
                    string messageTitle = m_bannedAreaMessage && m_bannedAreaMessage.activeSelf ? OutOfBoundsMessageTitle : m_currentMission.MissionFailedTitle;
                    PlayMissionMessage(messageTitle, m_currentMission.Description);
                }
                m_displaySummary = true;

                if (m_bannedAreaMessage) { m_bannedAreaMessage.SetActive(false); }
                if (m_countdownLbl) { m_countdownLbl.enabled = false; }
                break;
            case GameStatus.Playing:
                break;
            case GameStatus.ReturnToBase:
				PlayMissionMessage(ReturnToBaseMessageTitle, ReturnToBaseMessageDescription);
                if (m_autoPilotButton)
                {
                    m_autoPilotButton.SetActive(true);
                }
                break;
            case GameStatus.Start:
                break;
        }
    }

    /// <summary>
    /// Swaps to the summary panel; called from Update once the message queue has drained after game
    /// over.
    /// </summary>
    void GameOverDisplay()
    {
        m_mainPanel.SetActive(false);
        m_pausePanel.SetActive(false);
        m_summaryPanel.SetActive(true);
    }

    public void ExitGame()
    {
        GameplayManager.ExitGame();
    }

    public void ResetGame()
    {
        GameplayManager.ResetGame();
    }

    public void PauseGame()
    {
        GameplayManager.PauseGame();
    }

    /// <summary>
    /// D-pad and Alt0 input act on killstreaks only while GameplayManager reports play in progress.
    /// </summary>
    void DPadDownEvent()
    {
        if(GameplayManager.IsPlaying)
        {
            PreviousSpecialWeapon();
        }
    }

    void DPadUpEvent()
    {
        if(GameplayManager.IsPlaying)
        {
            NextSpecialWeapon();
        }
    }

    void Alt0Event()
    {
        if(GameplayManager.IsPlaying)
        {
            FireSelectedSpecialWeapon();
        }
    }

    void Alt1Event()
    {

    }

    void Alt2Event()
    {

    }

    void Alt3Event()
    {

    }

    public void FireFlares()
    {
        m_helicopter.FireFlares();
    }

    /// <summary>
    /// Takes the weapon name by dropping the prefix length, so the object's name must start with
    /// k_specialBtnKey.
    /// </summary>
    public void SpecialWeaponReady(UnityEngine.Object button)
    {
        GameplayManager.SpecialWeaponReady(button.name.Substring(k_specialBtnKey.Length));
    }

    public void FireSpecialWeapon(UnityEngine.Object button)
    {
        GameplayManager.FireSpecialWeapon(button.name.Substring(k_specialBtnKey.Length));
    }

    public void AutomaticallyReturnToBase()
    {
        GameplayManager.AutomaticallyReturnToBase();
    }

    /// <summary>
    /// The Reaper's shader replaces whatever full-screen effect is active; on finish,
    /// RemoveFullScreenEffect restores night vision or turns the effect off.
    /// </summary>
    void ReaperWeaponStartedEvent(Shader shader, Color color, float noiseFactor)
    {
        ApplyFullScreenEffect(shader, color, noiseFactor);
    }

    void ReaperWeaponFinishedEvent()
    {
        RemoveFullScreenEffect();
    }

    /// <summary>
    /// Fires nothing while no killstreak is selected.
    /// </summary>
    void FireSelectedSpecialWeapon()
    {
        if(m_specialWeaponIndex != null)
        {
            FireSpecialWeapon(m_specialWeaponButtons[m_specialWeaponIndex.Value].Button);
        }
    }

    /// <summary>
    /// Moves one step up only if that neighbour's background is exactly ActiveColor; a locked
    /// neighbour has InactiveColor, so selection never passes it.
    /// </summary>
    void NextSpecialWeapon()
    {
        if(m_specialWeaponIndex != null && m_specialWeaponIndex.Value < m_specialWeaponButtons.Count - 1)
        {
            if(m_specialWeaponButtons[m_specialWeaponIndex.Value + 1].Background.color == ActiveColor)
            {
                SelectSpecialWeapon(m_specialWeaponIndex.Value + 1);
            }
        }
    }

    /// <summary>
    /// Same rule as NextSpecialWeapon, one step down.
    /// </summary>
    void PreviousSpecialWeapon()
    {
        if (m_specialWeaponIndex != null && m_specialWeaponIndex.Value > 0)
        {
            if (m_specialWeaponButtons[m_specialWeaponIndex.Value - 1].Background.color == ActiveColor)
            {
                SelectSpecialWeapon(m_specialWeaponIndex.Value - 1);
            }
        }
    }

    /// <summary>
    /// Unhighlights the old selection only when it changes, then highlights the new one, so
    /// reselecting the same index just reapplies the highlight.
    /// </summary>
    void SelectSpecialWeapon(int newIndex)
    {
        if (m_specialWeaponIndex != null && m_specialWeaponIndex.Value != newIndex)
        {
            UnhighlightSpecialWeapon(m_specialWeaponIndex.Value);
        }
        m_specialWeaponIndex = newIndex;
        HighlightSpecialWeapon(m_specialWeaponIndex.Value);
    }

    /// <summary>
    /// Without a joystick the selected index is still tracked, but colors are not touched.
    /// </summary>
    void HighlightSpecialWeapon(int index)
    {
        if(GamePad.IsJoystickPresent)
        {
            m_specialWeaponButtons[index].Background.color = HightlightColor;
        }
    }

    void UnhighlightSpecialWeapon(int index)
    {
        if (GamePad.IsJoystickPresent)
        {
            m_specialWeaponButtons[index].Background.color = ActiveColor;
        }
    }

    /// <summary>
    /// Any mission's failure queues a message; the current mission is cleared only when it is the
    /// one that failed.
    /// </summary>
    void MissionFailedEvent(Mission mission)
    {
        if(mission == m_currentMission)
        {
            m_currentMission = null;
        }

        PlayMissionMessage(mission.MissionFailedTitle, mission.Description);
    }

    void MissionSucceededEvent(Mission mission)
    {
        if(mission == m_currentMission)
        {
            m_currentMission = null;
        }

        PlayMissionMessage(mission.MissionSucceededTitle, mission.Description);
    }

    /// <summary>
    /// Starting a mission makes it current, which turns on its timer in Update and may show its
    /// beacon count.
    /// </summary>
    void MissionStartedEvent(Mission mission)
    {
        m_currentMission = mission;
        PlayMissionMessage(mission.MissionTitle, mission.Description);
        UpdateBeaconDisplay();
    }

    void PlayMissionMessage(string title, string description)
    {
        m_messages.Enqueue(new MessageDialog() { Title = title, Description = description });
    }

    /// <summary>
    /// If the message root is missing, nothing is shown and the shown flag stays false, so Update
    /// dequeues the next message on the following frame.
    /// </summary>
    void ShowMissionMessage(MessageDialog dialog)
    {
        if(m_missionMessageRoot)
        {
            m_messageDialogShown = true;
            m_missionMessageRoot.SetActive(true);
            // Rewinding before Play(true) makes each message open from the start of its tweens
            // even if the previous close was cut short.
            ResetMissionMessage();

            if (m_missionMessageTweenscale)
            {
                m_missionMessageTweenscale.Play(true);
            }
            if (m_missionMessageTweenTransform)
            {
                m_missionMessageTweenTransform.Play(true);
            } 

            m_missionTitleLabel.text = dialog.Title;
            m_missionDescLabel.text = dialog.Description;

            m_messageTimer = Time.time + MessageTime;
        }        
    }

    /// <summary>
    /// Meant to run at the end of both the opening and closing tweens; a scale below 0.05 marks the
    /// end of the close. Only then is the dialog hidden and the gap timer started. Without a
    /// TweenScale, only Reset clears the shown flag.
    /// </summary>
    public void MissionMessageTweenFinishedEvent()
    {
        if(m_missionMessageTweenscale)
        {
            if(m_missionMessageTweenscale.scale.x < 0.05f)
            {
                m_betweenMessagesTimer = Time.time + k_timeBetweenMessages;
                m_messageDialogShown = false;
                m_missionMessageRoot.SetActive(false);
            }
        } 
    }

    /// <summary>
    /// Plays both tweens backward to close the message; skipped when the root is inactive.
    /// </summary>
    void ReverseMissionMessage()
    {
		if(m_missionMessageRoot != null && m_missionMessageRoot.activeSelf)
		{
			if (m_missionMessageTweenscale)
			{
				m_missionMessageTweenscale.Play(false);
			}
			if (m_missionMessageTweenTransform)
			{
				m_missionMessageTweenTransform.Play(false);
			}
		}
    }
	
	void ResetMissionMessage()
    {
		if(m_missionMessageRoot != null)
		{
			if (m_missionMessageTweenscale)
			{
				m_missionMessageTweenscale.ResetToBeginning();
			}
			if (m_missionMessageTweenTransform)
			{
				m_missionMessageTweenTransform.ResetToBeginning();
			}
		}
    }

    void RadioTransmissionDestroyedEvent()
    {
        PlayMissionMessage(RadioMessageTitle, RadioMessageDescription);
    }

    void IntelMarkerPickupEvent()
    {
        PlayMissionMessage(IntelMessageTitle, IntelMessageDescription);
    }

    /// <summary>
    /// The event's counts are not used; the label is rebuilt from the current mission.
    /// </summary>
    void OnFlightBeaconCollectedEvent(int collected, int total)
    {
        UpdateBeaconDisplay();
    }

    /// <summary>
    /// Shows "collected/total" only for a beacon mission, e.g. 2 of 5 beacons gives "2/5";
    /// otherwise the label is hidden. The label must exist.
    /// </summary>
    void UpdateBeaconDisplay()
    {
        if (m_currentMission == null || !m_currentMission.IsBeaconMission)
        {
            m_beaconsLbl.enabled = false;
        }
        else
        {
            m_beaconsLbl.enabled = true;
            m_beaconsLbl.text = m_currentMission.BeaconsCollected.ToString() + "/" + m_currentMission.Beacons.Length.ToString();
        }
    }

    void HelicopterLockedOnStartedEvent()
    {
        if (m_warningIcon)
        {
            m_warningIcon.SetActive(true);
        }
    }

    void HelicopterLockedOnFinishedEvent()
    {
        if (m_warningIcon)
        {
            m_warningIcon.SetActive(false);
        }
    }

    /// <summary>
    /// On crash the HUD camera stops drawing the helicopter layer; Reset puts the original mask
    /// back.
    /// </summary>
    void HelicopterStatusChangedEvent(FlyingState state)
    {
        if (state == FlyingState.Crashed || state == FlyingState.Crashing)
        {
            m_hudCamera.cullingMask &= ~(1 << m_helicopterLayer);
        }
    }

    /// <summary>
    /// The shader is pushed to the main camera's Vision and, when present, the kill camera's; both
    /// are enabled.
    /// </summary>
    void ApplyFullScreenEffect(Shader shader, Color color, float noisefactor)
    {
        m_mainCameraVision.UpdateShader(shader, color, noisefactor);
        m_mainCameraVision.enabled = true;

        if (m_killCameraVision)
        {
            m_killCameraVision.UpdateShader(shader, color, noisefactor);
            m_killCameraVision.enabled = true;
        }
    }

    /// <summary>
    /// At night, removing an effect means going back to night vision; by day only the main camera's
    /// Vision is disabled.
    /// </summary>
    void RemoveFullScreenEffect()
    {
        if (m_timeOfDay == TimeOfDayState.Night)
        {
            ApplyFullScreenEffect(NightVisionShader, NightVisionColor, NightVisionNoiseFactor);
        }
        else
        {
            m_mainCameraVision.enabled = false;
        }
    }

    /// <summary>
    /// Camera.main returns an enabled camera tagged "MainCamera", so moving the tag makes
    /// Camera.main resolve to the kill camera. The given transform's world position and rotation
    /// are written into the kill camera's local position and rotation.
    /// </summary>
    public void SwitchOnKillCamera(Transform transform)
    {
        if (!m_killCamera)
        {
            return;
        }

        m_mainCamera.enabled = false;
        m_mainCamera.tag = string.Empty;
        
        m_killCamera.transform.localPosition = transform.position;
        m_killCamera.transform.localRotation = transform.rotation;
        m_killCamera.enabled = true;
        m_killCamera.tag = "MainCamera";
    }

    /// <summary>
    /// Reads m_killCamera without a check, so call only when HasKillCamera is true.
    /// </summary>
    public void SwitchOffKillCamera()
    {
        m_mainCamera.enabled = true;
        m_mainCamera.tag = "MainCamera";
        
        m_killCamera.enabled = false;
        m_killCamera.tag = string.Empty;
    }

    /// <summary>
    /// Entering a banned area adds the out-of-bounds shader when one is set, then shows the warning
    /// and the countdown, which Update keeps refreshing.
    /// </summary>
    void BannedAreaEnteredEvent()
    {
        if (OutOfBoundsShader)
        {
            ApplyFullScreenEffect(OutOfBoundsShader, OutOfBoundsColor, OutOfBoundsNoiseFactor);
        }

        if(m_bannedAreaMessage)
        {
            m_bannedAreaMessage.SetActive(true);
        }

        if(m_countdownLbl)
        {
            m_countdownLbl.enabled = true;
            m_countdownLbl.text = GameplayManager.BannedAreaTimer.ToString("0");
        }
    }

    /// <summary>
    /// Leaving restores the normal view through RemoveFullScreenEffect and hides the warning and
    /// countdown.
    /// </summary>
    void BannedAreaExitedEvent()
    {
        RemoveFullScreenEffect();

        if (m_bannedAreaMessage)
        {
            m_bannedAreaMessage.SetActive(false);
        }

        if (m_countdownLbl)
        {
            m_countdownLbl.enabled = false;
        }
    }

    #region IPausable implementation

    /// <summary>
    /// Saves each effect's speed before pausing it so Resume can restore it, then switches to the
    /// pause panel.
    /// </summary>
    public void Pause()
    {
        for(int i = 0; i < m_environmentalEffects.Count; i++)
        {
            m_saveEnvironmentalEffectSpeeds[i] = m_environmentalEffects[i].playbackSpeed;
            m_environmentalEffects[i].Pause();
        }

        m_mainPanel.SetActive(false);
        m_pausePanel.SetActive(true);
    }

    /// <summary>
    /// Restarts each effect, then restores the speed saved by the last Pause or Slow.
    /// </summary>
    public void Resume()
    {
        for(int i = 0; i < m_environmentalEffects.Count; i++)
        {
            m_environmentalEffects[i].Play();
            m_environmentalEffects[i].playbackSpeed = m_saveEnvironmentalEffectSpeeds[i];
        }

        m_mainPanel.SetActive(true);
        m_pausePanel.SetActive(false);
    }

    /// <summary>
    /// Saves the current speed, then scales it: speed 1 with factor 0.5 becomes 0.5 and saves 1. A
    /// second call gives 0.25 and saves 0.5, so calls compound, and a later Pause overwrites these
    /// saved speeds.
    /// </summary>
    public void Slow(float factor)
    {
        for (int i = 0; i < m_environmentalEffects.Count; i++)
        {
            m_saveEnvironmentalEffectSpeeds[i] = m_environmentalEffects[i].playbackSpeed;
            m_environmentalEffects[i].playbackSpeed *= factor;
        }
    }

    #endregion
}
