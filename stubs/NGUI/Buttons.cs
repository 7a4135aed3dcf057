// NGUI 2.x stand-in: interaction scripts that answer the OnHover/OnPress/OnClick/OnDrag messages sent to widgets.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public GameObject tweenTarget;
    public Color hover = Color.white;
    public Color pressed = Color.grey;
    public float duration = 0.2f;

    protected bool mStarted;
    protected bool mHighlighted;
    Color mColor = Color.white;

    public Color defaultColor
    {
        get
        {
            Start();
            return mColor;
        }
        set { mColor = value; }
    }

    void Awake()
    {
        if (tweenTarget == null)
        {
            tweenTarget = gameObject;
        }
    }

    void Start()
    {
        if (!mStarted)
        {
            mStarted = true;
            Init();
        }
    }

    /// Takes the target widget's colour as the colour the button returns to.
    protected void Init()
    {
        if (tweenTarget == null)
        {
            tweenTarget = gameObject;
        }
        UIWidget widget = tweenTarget.GetComponentInChildren<UIWidget>();
        if (widget != null)
        {
            mColor = widget.color;
        }
    }

    protected virtual void OnEnable()
    {
        if (mStarted && tweenTarget != null)
        {
            mHighlighted = false;
            TweenColor.Begin(tweenTarget, 0f, mColor);
        }
    }

    /// A disabled button stops its colour tween, so a colour set after disabling it stays.
    protected virtual void OnDisable()
    {
        if (mStarted && tweenTarget != null)
        {
            TweenColor tween = tweenTarget.GetComponent<TweenColor>();
            if (tween != null)
            {
                tween.enabled = false;
            }
        }
    }

    public virtual void OnHover(bool isOver)
    {
        if (enabled)
        {
            Start();
            TweenColor.Begin(tweenTarget, duration, isOver ? hover : mColor);
            mHighlighted = isOver;
        }
    }

    public virtual void OnPress(bool isPressed)
    {
        if (enabled)
        {
            Start();
            TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : (mHighlighted ? hover : mColor));
        }
    }
}

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren;

    void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick)
        {
            Send();
        }
    }

    void OnPress(bool isPressed)
    {
        if (enabled && (trigger == Trigger.OnPress || trigger == (isPressed ? Trigger.OnPressTrue : Trigger.OnPressFalse)))
        {
            Send();
        }
    }

    /// Calls functionName, with this button's GameObject as argument, on the target (and its children if asked).
    public void Send()
    {
        if (string.IsNullOrEmpty(functionName))
        {
            return;
        }
        GameObject receiver = target != null ? target : gameObject;
        if (!includeChildren)
        {
            receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
            return;
        }
        foreach (Transform child in receiver.GetComponentsInChildren<Transform>())
        {
            child.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}

/// <summary>
/// Unlike NGUI's UICheckbox, this stub draws no check sprite, sends no message to an event receiver
/// and keeps no radio group, so onStateChange is the only thing told of a change.
/// </summary>
public class UICheckbox : MonoBehaviour
{
    public delegate void OnStateChange(bool state);

    public OnStateChange onStateChange;

    bool mChecked;

    public bool isChecked
    {
        get { return mChecked; }
        set
        {
            if (mChecked != value)
            {
                mChecked = value;
                if (onStateChange != null)
                {
                    onStateChange(value);
                }
            }
        }
    }

    void OnClick()
    {
        if (enabled)
        {
            isChecked = !isChecked;
        }
    }
}

/// <summary>
/// Unlike NGUI's UIPopupList, this stub answers no click and opens no list, so the selection
/// changes only when code sets it.
/// </summary>
public class UIPopupList : MonoBehaviour
{
    public List<string> items = new List<string>();
    public GameObject eventReceiver;
    public string functionName = "OnSelectionChange";

    string mSelection;

    /// Setting a new value sends functionName(value) to the eventReceiver.
    public string selection
    {
        get { return mSelection; }
        set
        {
            if (mSelection != value)
            {
                mSelection = value;
                if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                {
                    eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}

/// Moves the target (its own transform by default) by the pointer's drag, one local unit per pixel.
public class UIDragObject : MonoBehaviour
{
    public Transform target;

    void OnDrag(Vector2 delta)
    {
        Transform moved = target != null ? target : transform;
        moved.localPosition = moved.localPosition + (Vector3)delta;
    }
}
