/*
 * Turns left mouse button or touch input into game events. Presses and releases raise down and up
 * events at once, while a short timer decides afterwards whether a press was a click, a double
 * click or a hold. Position is tracked only inside a horizontal band of the screen, and the P or
 * Pause key raises a pause event.
 */
using UnityEngine;

public class InputManager : MonoSingleton<InputManager>
{

    protected override void Init()
    {
        _mCount = 0;
    }

    /// <summary>
    /// Presses counted since the current timing window opened: 1 at the deadline means a click, and
    /// more means a double click.
    /// </summary>
    private int _mCount = 0;
    /// <summary>
    /// Deadline of the current timing window, set by the first press and cleared once it passes;
    /// null means no window is open.
    /// </summary>
    private float? _mLastdown;
    private bool _mHeld;
    private const float _KClickTime = 0.3f;
    private const float _KTouchTime = 0.1f;
    private const float _KDeadZone = 0.1f;

    public static System.Action<Vector3> OnClick;
    public static System.Action<Vector3> OnDoubleClick;
    public static System.Action OnHeld;
    public static System.Action OnHeldReleased;
    public static System.Action OnDown;
    public static System.Action OnUp;
    public static System.Action OnPause;

    static Vector3 _msLastPosition;


    /// <summary>
    /// Screen fractions from 0 to 1; a held pointer whose x falls outside them is ignored for that
    /// whole frame.
    /// </summary>
    public float LeftXPlayableArea = 0.0f;
    public float RightXPlayableArea = 1.0f;
    public bool AllowKeyBoardFlight = false;

    public static bool Down { get; protected set; }

    public static Vector3 Position
    {
        get { return _msLastPosition; }
    }

    public void Reset()
    {
        _mCount = 0;
    }


    void Update()
    {
        if (Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Pause))
        {
            if (OnPause != null)
                OnPause();
        }

        if (Input.GetMouseButton(0))
        {
            Vector3 tempPos = Input.mousePosition;

            // Example: on an 800 pixel wide screen with LeftXPlayableArea 0.25, x 150 gives
            // 0.1875, so Update returns here before any press, release or timer handling.
            if (tempPos.x / Screen.width < LeftXPlayableArea
                || tempPos.x / Screen.width > RightXPlayableArea)
            {
                return;
            }
            else
            {
                _msLastPosition = tempPos;
            }


            // While the left button is held, Space or a right-button press raises OnClick at once,
            // without waiting for the timer.
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(1))
            {
                if (OnClick != null)
                    OnClick.Invoke(_msLastPosition);
            }
        }

        // Handle native touch events
        if (Input.GetMouseButtonDown(0))
        {
            Down = true;
            _mCount++;

            if (!_mLastdown.HasValue)
            {
                // Only the first press opens the window; later presses inside it just raise the
                // count. Example: presses at 1.0 and 1.2 give deadline 1.3 and count 2.
                _mLastdown = Time.time + _KClickTime;
            }

            if (OnDown != null)
                OnDown();
        }
        else if (Input.GetMouseButtonUp(0))
        {

            Down = false;

            // OnHeldReleased fires only for a press that the timer reported as held.
            if (_mHeld)
            {

                _mHeld = false;

                if (OnHeldReleased != null)
                    OnHeldReleased();
            }

            if (OnUp != null)
                OnUp();
        }


        if (_mLastdown.HasValue)
        {
            // Resolved on the first frame after the deadline: a button still down means a hold,
            // which fires once per window because the window then closes.
            if (Time.time > _mLastdown.Value)
            {
                if (Input.GetMouseButton(0))
                {
                    _mHeld = true;

                    if (OnHeld != null)
                        OnHeld();
                }
                else if (_mCount == 1)
                {
                    if (OnClick != null)
                        OnClick.Invoke(_msLastPosition);
                }
                else if (_mCount > 1)
                {
                    if (OnDoubleClick != null)
                        OnDoubleClick.Invoke(_msLastPosition);
                }

                _mLastdown = null;
                _mCount = 0;
            }
        }




        if (AllowKeyBoardFlight)
        {
        }
    }
}
