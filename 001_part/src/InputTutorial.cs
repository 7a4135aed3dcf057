/*
 * Ends a running tutorial when the player produces the chosen kind of input. Awake subscribes to
 * the four static InputManager events and OnDestroy removes them; without that, a static event
 * would keep calling into a destroyed object. Each handler ignores events until IsRunning is true
 * and calls Stop only when the event matches TypeOfInput.
 */
using UnityEngine;

[NTExposedClass("InputTutorial")]
[AddComponentMenu("ElnoTec/Tutorials/InputTutorial")]
public class InputTutorial : Tutorial
{
    #region Properties
    [NTExposedProperty("Input type to complete tutorial")]
    public InputType TypeOfInput = InputType.Held;
    #endregion Properties

    #region Initialize Methods
    protected override void Awake()
    {
        base.Awake();
        InputManager.OnClick += InputClickEvent;
        InputManager.OnDoubleClick += InputDoubleClickEvent;
        InputManager.OnHeld += InputHeldEvent;
        InputManager.OnHeldReleased += InputHeldReleasedEvent;
    }
    #endregion Initialize Methods

    #region Destroy Methods
    protected override void OnDestroy()
    {
        base.OnDestroy();
        InputManager.OnClick -= InputClickEvent;
        InputManager.OnDoubleClick -= InputDoubleClickEvent;
        InputManager.OnHeld -= InputHeldEvent;
        InputManager.OnHeldReleased -= InputHeldReleasedEvent;
    }
    #endregion Destroy Methods

    #region Private Methods
    private void InputClickEvent(Vector3 position)
    {
        // Input that arrives before Setup has run, including during the start delay, is ignored.
        if (!IsRunning)
        {
            return;
        }

        if (TypeOfInput == InputType.Click)
        {
            Stop();
        }
    }

    private void InputDoubleClickEvent(Vector3 position)
    {
        if (!IsRunning)
        {
            return;
        }

        if (TypeOfInput == InputType.DoubleClick)
        {
            Stop();
        }
    }

    private void InputHeldEvent()
    {
        if (!IsRunning)
        {
            return;
        }

        if (TypeOfInput == InputType.Held)
        {
            Stop();
        }
    }

    private void InputHeldReleasedEvent()
    {
        if (!IsRunning)
        {
            return;
        }

        if (TypeOfInput == InputType.HeldRelease)
        {
            Stop();
        }
    }
    #endregion Private Methods
}
