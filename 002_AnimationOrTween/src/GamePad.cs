/*
 * Polls one game pad on each physics step and passes its state on through static delegates, so any
 * script can react without a reference to this component. Awake loads whether pad input is
 * allowed, and Start puts the scene into its non-pad UI and can hook up logging handlers. Each
 * FixedUpdate first looks for a connected pad, then reads both sticks into the static MoveStick
 * and LookStick, raises the stick delegates and then the button delegates. The allowed flag, the
 * detected pad type and the stick values are static, so every instance shares them. Inputs are
 * mapped only for the XBox360 type, so an Unknown pad is detected and shows the pad UI but reads
 * as centred sticks and released buttons.
 */
using UnityEngine;

[AddComponentMenu("ElnoTec/Input/Game Pad")]
[NTExposedClass("Game Pad", "Hooks up game pad input")]
public class GamePad : MonoBehaviour
{
	[System.Serializable]
	public class GamePadUIElement
	{
		public GamePadInputType ButtonType;

		public UISprite SpriteToChange;
	}

	/// <summary>
	/// Raised after each detection pass that finds a named joystick. Allow also raises it on every
	/// call, whether or not the value changed.
	/// </summary>
	public static System.Action OnGamePadUpdated;

	public static System.Action OnBack;

	public static System.Action OnStart;

	/// <summary>
	/// Like OnBack, OnStart, OnAlt0 to OnAlt3, the D-pad and the analog-click delegates, these fire
	/// once per press, on the step GetButtonResult reports a new press.
	/// </summary>
	public static System.Action OnRightTrigger;
	public static System.Action OnLeftTrigger;

	/// <summary>
	/// Raised on every FixedUpdate step while the input is held, through GetButtonDownResult. Only
	/// the triggers and shoulders have this held form.
	/// </summary>
	public static System.Action OnRightTriggerDown;
	public static System.Action OnLeftTriggerDown;

	public static System.Action OnRightShoulder;
	public static System.Action OnLeftShoulder;

	public static System.Action OnRightShoulderDown;
	public static System.Action OnLeftShoulderDown;

	public static System.Action OnRightAnalog;
	public static System.Action OnLeftAnalog;

	/// <summary>
	/// FixedUpdate raises OnAlt0 to OnAlt3 for the A, B, X and Y buttons, in that order.
	/// </summary>
	public static System.Action OnAlt0;
	public static System.Action OnAlt1;
	public static System.Action OnAlt2;
	public static System.Action OnAlt3;

	public static System.Action OnDPadRight;
	public static System.Action OnDPadLeft;
	public static System.Action OnDPadUp;
	public static System.Action OnDPadDown;

	/// <summary>
	/// Raised only on steps where the stick is outside the dead zone, with the same value that is
	/// stored in MoveStick or LookStick.
	/// </summary>
	public static System.Action<Vector2> OnMoveStick;
	public static System.Action<Vector2> OnLookStick;

	[NTExposedArrayProperty("Elements listed here will be converted to the approiate images for their platform")]
	public GamePadUIElement[] UIElements;

	[NTExposedArrayProperty("Elements listed here will be hidden when using a controller")]
	public GameObject[] NonGamePadUI;

	[NTExposedArrayProperty("Elements listed here will be shown when using a controller")]
	public GameObject[] GamePadUI;

	/// <summary>
	/// When false, detection stops once a pad has been found. When true, detection repeats every
	/// k_checkingTime seconds for as long as the component runs.
	/// </summary>
	[NTExposedProperty("Sets whether to check for gamepads in update loop")]
	public bool CheckGamePadConnection = false;

	[NTExposedProperty("Will print out each time a controller button action occurs")]
	public bool DebugButtonsOn = false;

	[NTExposedProperty("Will print out each time a controller stick action occurs")]
	public bool DebugSticksOn = false;

	[NTExposedProperty("Sets whether to process the move stick")]
	public bool UseMoveStick = true;

	[NTExposedProperty("Sets whether to process the look stick")]
	public bool UseLookStick = true;

	/// <summary>
	/// Unknown pads count as present. Turning input off with Allow makes this false without
	/// clearing the detected type.
	/// </summary>
	public static bool IsJoystickPresent
	{
		get
		{
			return ms_allowed && ms_gamePad != GamePadType.None;
		}
	}

	/// <summary>
	/// FixedUpdate stops updating these while input is disallowed or no pad is known. GetMove and
	/// GetLook also stop when they have nothing to feed. In those cases the values keep whatever
	/// they last held.
	/// </summary>
	public static Vector2 MoveStick{get; protected set;}
	public static Vector2 LookStick{get; protected set;}

	/// <summary>
	/// Starts true, and only Awake and Allow write it. Both keep it in step with the value stored
	/// under k_gamepadOption.
	/// </summary>
	private static bool ms_allowed = true;
	private const string k_gamepadOption = "AllowGamePad";

	private const string k_horizontal = "Horizontal";

	private const string k_vertical = "Vertical";

	/// <summary>
	/// These are looked up by name through Unity's Input Manager, so the project's input settings
	/// must define axes and buttons with exactly these names.
	/// </summary>
	private const string k_axis3 = "axis3";
	private const string k_axis4 = "axis4";
	private const string k_axis5 = "axis5";
	private const string k_axis6 = "axis6";
	private const string k_axis7 = "axis7";

	private const string k_joy0 = "joy0";
	private const string k_joy1 = "joy1";
	private const string k_joy2 = "joy2";
	private const string k_joy3 = "joy3";
	private const string k_joy4 = "joy4";
	private const string k_joy5 = "joy5";
	private const string k_joy6 = "joy6";
	private const string k_joy7 = "joy7";
	private const string k_joy8 = "joy8";
	private const string k_joy9 = "joy9";

	/// <summary>
	/// A stick counts as moved when either of its axes goes past ±0.1, as traced in GetMove.
	/// </summary>
	private const float k_deadZone = 0.1f;

	/// <summary>
	/// Axis-driven buttons (the triggers and the D-pad) count as pressed only past ±0.9, so a
	/// trigger half pulled to 0.5 reads as released.
	/// </summary>
	private const float k_fullPress = 0.9f;

	private const float k_checkingTime = 3f;

	private const string k_xboxControllerAImage = "Xbox_A_Controller";
	private const string k_xboxControllerBImage = "Xbox_B_Controller";

	/// <summary>
	/// Null until the first detection attempt, so the first FixedUpdate checks at once. After that
	/// it holds the Time.time after which the next check may run.
	/// </summary>
	private float? m_checkTimer;

	/// <summary>
	/// None until CheckController finds a named joystick. The shown code only ever sets it to
	/// XBox360 or Unknown and never puts it back to None.
	/// </summary>
	private static GamePadType ms_gamePad;

	/// <summary>
	/// Previous-step held flags for AxisPressed, one for each axis direction. The plain field
	/// tracks the positive direction and the N field the negative one, so the two ends of one axis
	/// track separately.
	/// </summary>
	private bool m_axis3, m_axis4, m_axis5, m_axis6, m_axis7;
	private bool m_axis3N, m_axis4N, m_axis5N, m_axis6N, m_axis7N;
	
	private void Awake()
	{
		// The stored preference decides (on by default); Allow changes it.
		ms_allowed = EncryptedPlayerPrefs.GetInt(k_gamepadOption, 1) == 1;
    }

	/// <summary>
	/// The scene starts with NonGamePadUI shown and GamePadUI hidden until CheckController finds a
	/// pad.
	/// </summary>
	private void Start()
	{
		HideGamePadUI();

		// The logging handlers join the same static delegates that game code uses. A delegate with
		// a subscriber is non-null, so turning these on also makes the Process methods read inputs
		// they would otherwise skip.
		if (DebugButtonsOn)
		{
			OnGamePadUpdated += ControllerFoundEvent;
			OnBack += BackEvent;
			OnStart += StartEvent;
			OnRightTrigger += RightTriggerEvent;
			OnLeftTrigger += LeftTriggerEvent;
			OnRightShoulder += RightShoulderEvent;
			OnLeftShoulder += LeftShoulderEvent;
			OnRightAnalog += RightAnalogEvent;
			OnLeftAnalog += LeftAnalogEvent;
			OnAlt0 += Alt0Event;
			OnAlt1 += Alt1Event;
			OnAlt2 += Alt2Event;
			OnAlt3 += Alt3Event;
			OnDPadRight += DPadRightEvent;
			OnDPadLeft += DPadLeftEvent;
			OnDPadUp += DPadUpEvent;
			OnDPadDown += DPadDownEvent;
		}
		if (DebugSticksOn)
		{
			OnMoveStick += MoveStickEvent;
			OnLookStick += LookStickEvent;
		}
	}
	
	/// <summary>
	/// The debug flags are read again here, so they must keep the values they had at Start.
	/// Otherwise the logging handlers stay attached to the static delegates after this object is
	/// gone.
	/// </summary>
	private void OnDestroy()
	{
		if (DebugButtonsOn)
		{
			OnGamePadUpdated -= ControllerFoundEvent;
			OnBack -= BackEvent;
			OnStart -= StartEvent;
			OnRightTrigger -= RightTriggerEvent;
			OnLeftTrigger -= LeftTriggerEvent;
			OnRightShoulder -= RightShoulderEvent;
			OnLeftShoulder -= LeftShoulderEvent;
			OnRightAnalog -= RightAnalogEvent;
			OnLeftAnalog -= LeftAnalogEvent;
			OnAlt0 -= Alt0Event;
			OnAlt1 -= Alt1Event;
			OnAlt2 -= Alt2Event;
			OnAlt3 -= Alt3Event;
			OnDPadRight -= DPadRightEvent;
			OnDPadLeft -= DPadLeftEvent;
			OnDPadUp -= DPadUpEvent;
			OnDPadDown -= DPadDownEvent;
		}
		if (DebugSticksOn)
		{
			OnMoveStick -= MoveStickEvent;
			OnLookStick -= LookStickEvent;
		}
	}
	
	private void FixedUpdate()
	{
        // While input is disallowed nothing is read or raised, and the detected pad type is kept
        // for when Allow turns input back on.
        if (!ms_allowed)
        {
            return;
        }

		// Looks for a pad until one is found (or every few seconds when asked to keep checking).
		if ((ms_gamePad == GamePadType.None || CheckGamePadConnection) && (m_checkTimer == null || Time.time > m_checkTimer.Value))
		{
			// For example, a check at Time.time 10.0 means the next one may run only after 13.0.
			m_checkTimer = Time.time + k_checkingTime;
			CheckController();
		}

		if (ms_gamePad == GamePadType.None)
		{
			return;
		}

		// Sticks are read before they are raised, so OnMoveStick handlers and code that reads
		// MoveStick see this step's value. Buttons follow in a fixed order, so Back handlers run
		// before Start handlers within one step.
		GetMove();
		GetLook();
		ProcessMove();
		ProcessLook();

		ProcessGamePadButton(OnBack, GamePadInputType.Back);
		ProcessGamePadButton(OnStart, GamePadInputType.Start);
		ProcessGamePadButton(OnAlt0, GamePadInputType.A);
		ProcessGamePadButton(OnAlt1, GamePadInputType.B);
		ProcessGamePadButton(OnAlt2, GamePadInputType.X);
		ProcessGamePadButton(OnAlt3, GamePadInputType.Y);
		ProcessGamePadButton(OnRightTrigger, GamePadInputType.RightTrigger);
		ProcessGamePadButton(OnLeftTrigger, GamePadInputType.LeftTrigger);
		ProcessGamePadButton(OnRightShoulder, GamePadInputType.RightShoulder);
		ProcessGamePadButton(OnLeftShoulder, GamePadInputType.LeftShoulder);
		ProcessGamePadButton(OnRightAnalog, GamePadInputType.RightAnalog);
		ProcessGamePadButton(OnLeftAnalog, GamePadInputType.LeftAnalog);
		ProcessGamePadButton(OnDPadUp, GamePadInputType.DPadUp);
		ProcessGamePadButton(OnDPadDown, GamePadInputType.DPadDown);
		ProcessGamePadButton(OnDPadLeft, GamePadInputType.DPadLeft);
		ProcessGamePadButton(OnDPadRight, GamePadInputType.DPadRight);

		// The held forms read the same inputs as OnRightTrigger and the others, but without edge
		// detection. On the step a trigger is first pulled, both forms fire.
		ProcessGamePadButtonDown(OnRightTriggerDown, GamePadInputType.RightTrigger);
		ProcessGamePadButtonDown(OnLeftTriggerDown, GamePadInputType.LeftTrigger);
		ProcessGamePadButtonDown(OnRightShoulderDown, GamePadInputType.RightShoulder);
		ProcessGamePadButtonDown(OnLeftShoulderDown, GamePadInputType.LeftShoulder);
    }
	
	/// <summary>
	/// Scans Unity's joystick names. Any non-empty name means a pad is connected, the two listed
	/// names choose the XBox360 mapping, and other names fall back to Unknown. An empty list or
	/// all-empty names only reschedule the check and leave ms_gamePad unchanged.
	/// </summary>
	private void CheckController()
	{
		string[] names = Input.GetJoystickNames();
		if (names == null || names.Length == 0)
		{
			m_checkTimer = Time.time + k_checkingTime;
			return;
		}

		bool found = false;
		foreach (string str in names)
		{
			if (!string.IsNullOrEmpty(str)) 
			{		
				found = true;
			}

			// string.Compare with two arguments is case-sensitive, so only these exact spellings
			// choose the XBox360 mapping. Breaking out here still leaves found set, because this
			// name is itself non-empty.
			if (string.Compare(str, "Controller (XBOX360 GAMEPAD)") == 0 ||
				string.Compare(str, "Controller (XBOX 360 For Windows)") == 0)
			{
				ms_gamePad = GamePadType.XBox360;
				break;
			}
		}

		if (!found) // no controller found
		{
			m_checkTimer = Time.time + k_checkingTime;
			return;
		}

		// This only moves the type up from None. A pad already typed XBox360 stays XBox360 even if
		// a later check sees only other names, while Unknown can still become XBox360.
		if (ms_gamePad == GamePadType.None) 
		{
			// this is the case where we are supporting unknown controllers
			ms_gamePad = GamePadType.Unknown;
		}
		
		// This runs on every successful check. With CheckGamePadConnection on, subscribers and the
		// UI switch below repeat every k_checkingTime seconds while a pad stays connected.
		if (OnGamePadUpdated != null) 
		{
			OnGamePadUpdated();
		}

		ShowGamePadUI();
		SwitchSprites();
	}

	/// <summary>
	/// Returns early only when nothing listens and UseMoveStick is also off. Dead-zone trace:
	/// (0.05, 0.5) keeps both raw values because y passes 0.1, while (0.05, -0.08) becomes zero.
	/// The small x is not zeroed on its own.
	/// </summary>
	private void GetMove()
	{
		if (OnMoveStick == null && !UseMoveStick) 
		{
			return;
		}

		float x = 0f;
		float y = 0f;

		switch (ms_gamePad) 
		{
		case GamePadType.XBox360 :
			x = Input.GetAxis(k_horizontal);
			y = Input.GetAxis(k_vertical);
			break;
		}

		if (x > k_deadZone || x < -k_deadZone || y > k_deadZone || y < -k_deadZone) 
		{
			MoveStick = new Vector2(x, y);
		}
		else
		{
			MoveStick = Vector2.zero;
		}
    }

    /// <summary>
    /// Raised only for a non-zero value, so subscribers get no call when the stick returns to
    /// centre. Read MoveStick to see that.
    /// </summary>
    private void ProcessMove()
    {
        if (OnMoveStick != null && MoveStick != Vector2.zero)
        {
            OnMoveStick(MoveStick);
        }
    }

    /// <summary>
    /// Uses the same gating and dead zone as GetMove, but x is the negated axis4, so a raw axis4 of
    /// 0.6 becomes -0.6.
    /// </summary>
    private void GetLook()
	{
		if (OnLookStick == null && !UseLookStick)
		{
			return;
		}

		float x = 0f;
		float y = 0f;
		
		switch (ms_gamePad) 
		{
		case GamePadType.XBox360 :
			x = - Input.GetAxis(k_axis4);
			y = Input.GetAxis(k_axis5);
			break;
		}
		
		if (x > k_deadZone || x < -k_deadZone || y > k_deadZone || y < -k_deadZone) 
		{
			LookStick = new Vector2(x, y);
		}
		else
		{
			LookStick = Vector2.zero;
		}
	}

	private void ProcessLook()
	{
		if (OnLookStick != null && LookStick != Vector2.zero)
		{
			OnLookStick(LookStick);
		}
	}

	/// <summary>
	/// Reading is skipped when nobody listens. AxisDown keeps no state, so nothing is lost by the
	/// skip.
	/// </summary>
	private void ProcessGamePadButtonDown(System.Action action, GamePadInputType type)
	{
		if (action == null)
		{
			return;
		}

		if (GetButtonDownResult(type))
		{
			action();
		}
	}


	/// <summary>
	/// Level reading for the held delegates: buttons come through Input.GetButton and axis buttons
	/// through AxisDown, so the result is true on every step the input is held. Any pad type other
	/// than XBox360, and any input type not listed, returns false.
	/// </summary>
	private bool GetButtonDownResult(GamePadInputType type)
	{
		switch (ms_gamePad) 
		{
		case GamePadType.XBox360 :
			switch (type) 
			{	
			case GamePadInputType.A:
				return Input.GetButton(k_joy0);
			case GamePadInputType.B:
				return Input.GetButton(k_joy1);
			case GamePadInputType.X:
				return Input.GetButton(k_joy2);
			case GamePadInputType.Y:
				return Input.GetButton(k_joy3);

			case GamePadInputType.Back:
				return Input.GetButton(k_joy6);
			case GamePadInputType.Start:
				return Input.GetButton(k_joy7);

			// The D-pad comes from axes. Axis7 below -0.9 is Up and above 0.9 is Down, while axis6
			// below -0.9 is Right and above 0.9 is Left.
			case GamePadInputType.DPadUp:
				return AxisDown(k_axis7, ref m_axis7N, true);
			case GamePadInputType.DPadDown:
				return AxisDown(k_axis7, ref m_axis7, false);
			case GamePadInputType.DPadLeft:
				return AxisDown(k_axis6, ref m_axis6, false);
			case GamePadInputType.DPadRight:
				return AxisDown(k_axis6, ref m_axis6N, true);
				
			// Both triggers share axis3: past +0.9 is the right trigger and past -0.9 the left, so
			// the two can never read as held on the same step.
			case GamePadInputType.RightTrigger:
				return AxisDown(k_axis3, ref m_axis3, false);
			case GamePadInputType.RightShoulder:
				return Input.GetButton(k_joy5);
				
			case GamePadInputType.LeftTrigger:
				return AxisDown(k_axis3, ref m_axis3N, true);
			case GamePadInputType.LeftShoulder:
				return Input.GetButton(k_joy4);
				
			case GamePadInputType.LeftAnalog:
				return Input.GetButton(k_joy8);
			case GamePadInputType.RightAnalog:
				return Input.GetButton(k_joy9);
			}
			break;
		}
		
		return false;
	}

	/// <summary>
	/// Skipping when nothing listens also skips AxisPressed, so its previous-state flag keeps the
	/// value from the last read. A press that started while the delegate had no subscriber is
	/// judged against that old flag.
	/// </summary>
	private void ProcessGamePadButton(System.Action action, GamePadInputType type)
	{
		if (action == null)
		{
			return;
		}
		
		if (GetButtonResult(type))
		{
			action();
		}
	}

	/// <summary>
	/// Edge reading for the once-per-press delegates: Input.GetButtonDown for buttons and
	/// AxisPressed for axis-driven ones.
	/// </summary>
	private bool GetButtonResult(GamePadInputType type)
	{
		switch (ms_gamePad) 
		{
		case GamePadType.XBox360 :
			switch (type) 
			{	
			case GamePadInputType.A:
				return Input.GetButtonDown(k_joy0);
			case GamePadInputType.B:
				return Input.GetButtonDown(k_joy1);
			case GamePadInputType.X:
				return Input.GetButtonDown(k_joy2);
			case GamePadInputType.Y:
				return Input.GetButtonDown(k_joy3);
				
			case GamePadInputType.Back:
				return Input.GetButtonDown(k_joy6);
			case GamePadInputType.Start:
				return Input.GetButtonDown(k_joy7);
				
			case GamePadInputType.DPadUp:
				return AxisPressed(k_axis7, ref m_axis7N, true);
			case GamePadInputType.DPadDown:
				return AxisPressed(k_axis7, ref m_axis7, false);
			case GamePadInputType.DPadLeft:
				return AxisPressed(k_axis6, ref m_axis6, false);
			case GamePadInputType.DPadRight:
				return AxisPressed(k_axis6, ref m_axis6N, true);
				
			case GamePadInputType.RightTrigger:
				return AxisPressed(k_axis3, ref m_axis3, false);
			case GamePadInputType.RightShoulder:
				return Input.GetButtonDown(k_joy5);
				
			case GamePadInputType.LeftTrigger:
				return AxisPressed(k_axis3, ref m_axis3N, true);
			case GamePadInputType.LeftShoulder:
				return Input.GetButtonDown(k_joy4);
				
			case GamePadInputType.LeftAnalog:
				return Input.GetButtonDown(k_joy8);
			case GamePadInputType.RightAnalog:
				return Input.GetButtonDown(k_joy9);
			}
			break;
		}
		
		return false;
	}

	/// <summary>
	/// Turns an axis into a press edge using the caller's flag. Trace for axis3, positive
	/// direction: 0.95 with the flag false returns true and sets the flag, and 0.95 again returns
	/// false. Then 0.5 clears the flag and returns false, so the next pull past 0.9 fires again.
	/// Each flag must serve one direction only.
	/// </summary>
	private bool AxisPressed(string key, ref bool rPrevious, bool negative)
	{
		bool current = negative ? Input.GetAxis(key) < -k_fullPress : Input.GetAxis(key) > k_fullPress;
		if (!current)
		{
			rPrevious = false;
		}
		bool result = current && !rPrevious;
		rPrevious = current;
		return result;
	}

	/// <summary>
	/// A stateless threshold test at ±0.9, true on every step the axis stays past it.
	/// </summary>
	private bool AxisDown(string key, ref bool rPrevious, bool negative)
	{
		return negative ? Input.GetAxis(key) < -k_fullPress : Input.GetAxis(key) > k_fullPress;
	}

	/// <summary>
	/// Shows every NonGamePadUI object and hides every GamePadUI object, and ShowGamePadUI does the
	/// reverse. This class calls it only from Start, so losing the pad later does not switch the UI
	/// back.
	/// </summary>
	private void HideGamePadUI()
	{
		foreach (GameObject gameObject in NonGamePadUI) 
		{
			if (! gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}
		}
		
		foreach (GameObject gameObject in GamePadUI) 
		{
			if (gameObject.activeSelf)
			{
				gameObject.SetActive(false);
			}
		}
	}

	private void ShowGamePadUI()
	{
		foreach (GameObject gameObject in NonGamePadUI) 
		{
			if (gameObject.activeSelf)
			{
				gameObject.SetActive(false);
			}
		}
		
		foreach (GameObject gameObject in GamePadUI) 
		{
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}
		}
	}

	private void SwitchSprites()
	{
	}

	#region Debug

	private void ControllerFoundEvent()
	{
		Debug.Log("Controller ControllerFoundEvent");
	}

	private void BackEvent()
	{
		Debug.Log("Controller BackEvent");
	}

	private void StartEvent()
	{
		Debug.Log("Controller StartEvent");
	}

	private void RightTriggerEvent()
	{
		Debug.Log("Controller RightTriggerEvent");
	}

	private void LeftTriggerEvent()
	{
		Debug.Log("Controller LeftTriggerEvent");
	}

	private void RightShoulderEvent()
	{
		Debug.Log("Controller RightShoulderEvent");
	}

	private void LeftShoulderEvent()
	{
		Debug.Log("Controller LeftShoulderEvent");
	}

	private void RightAnalogEvent()
	{
		Debug.Log("Controller RightAnalogEvent");
	}

	private void LeftAnalogEvent()
	{
		Debug.Log("Controller LeftAnalogEvent");
	}

	private void Alt0Event()
	{
		Debug.Log("Controller Alt0Event");
	}

	private void Alt1Event()
	{
		Debug.Log("Controller Alt1Event");
	}

	private void Alt2Event()
	{
		Debug.Log("Controller Alt2Event");
	}
	
	private void Alt3Event()
	{
		Debug.Log("Controller Alt3Event");
	}

	private void MoveStickEvent(Vector2 position)
	{
		Debug.Log("Controller MoveStickEvent " + position);
	}
	
	private void LookStickEvent(Vector2 position)
	{
		Debug.Log("Controller LookStickEvent " + position);
	}

	private void DPadRightEvent()
	{
		Debug.Log("Controller DPadRightEvent");
	}
	
	private void DPadLeftEvent()
	{
		Debug.Log("Controller DPadLeftEvent");
	}
	
	private void DPadUpEvent()
	{
		Debug.Log("Controller DPadUpEvent");
	}
	
	private void DPadDownEvent()
	{
		Debug.Log("Controller DPadDownEvent");
	}
	#endregion

	/// <summary>
	/// Static, so it works with or without an instance. It stores the choice under k_gamepadOption
	/// and always raises OnGamePadUpdated. Turning input off leaves the UI and the detected type as
	/// they are, and FixedUpdate simply stops polling.
	/// </summary>
	public static void Allow(bool allowed)
	{
		ms_allowed = allowed;
        EncryptedPlayerPrefs.SetInt(k_gamepadOption, ms_allowed ? 1 : 0);

        if (OnGamePadUpdated != null)
        {
            OnGamePadUpdated();
        }
    }
}
