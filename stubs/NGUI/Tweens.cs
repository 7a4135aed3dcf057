// NGUI 2.x stand-in: tweens that move their value over `duration` seconds of Time.deltaTime.
using System;
using AnimationOrTween;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public delegate void OnFinished(UITweener tween);

    public OnFinished onFinished;
    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;

    float mFactor;
    float mSign = 1f;
    bool mStarted;
    float mStartTime;

    void Update()
    {
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = Time.time + delay;
        }
        if (Time.time < mStartTime)
        {
            return;
        }
        // Only Time.deltaTime is used: NGUI's tweeners can ignore the time scale and do so by
        // default, while this stub has no such switch, so a time scale of 0 halts every tween
        // here.
        mFactor += duration > 0f ? mSign * Time.deltaTime / duration : mSign;
        if (style == Style.Loop)
        {
            mFactor -= (float)Math.Floor(mFactor);
        }
        else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
            mSign = -mSign;
        }
        if (style == Style.Once && (mFactor >= 1f && mSign > 0f || mFactor <= 0f && mSign < 0f))
        {
            mFactor = Mathf.Clamp(mFactor, 0f, 1f);
            OnUpdate(mFactor);
            enabled = false;
            if (onFinished != null)
            {
                onFinished(this);
            }
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            {
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
            }
            return;
        }
        // Progress here is linear: NGUI's tweeners also shape the factor with an easing method and
        // an animation curve, which this stub lacks.
        OnUpdate(mFactor);
    }

    protected abstract void OnUpdate(float factor);

    public void Play(bool forward)
    {
        mSign = forward ? 1f : -1f;
        enabled = true;
    }

    /// Back to the first frame (factor 0), the delay to wait again.
    public void Reset()
    {
        mStarted = false;
        mFactor = 0f;
        OnUpdate(mFactor);
    }

    public void ResetToBeginning()
    {
        Reset();
    }

    public void Toggle()
    {
        mSign = -mSign;
        enabled = true;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    public Color color
    {
        get
        {
            UIWidget widget = GetComponentInChildren<UIWidget>();
            return widget != null ? widget.color : Color.white;
        }
        set
        {
            UIWidget widget = GetComponentInChildren<UIWidget>();
            if (widget != null)
            {
                widget.color = value;
            }
        }
    }

    protected override void OnUpdate(float factor)
    {
        color = Color.Lerp(from, to, factor);
    }

    /// Tweens the widget on (or under) the object from its colour now to the given one; no time means at once.
    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor tween = go.GetComponent<TweenColor>();
        if (tween == null)
        {
            tween = go.AddComponent<TweenColor>();
        }
        tween.from = tween.color;
        tween.to = color;
        tween.duration = duration;
        tween.Play(true);
        tween.Reset();
        if (duration <= 0f)
        {
            tween.color = color;
            tween.enabled = false;
        }
        return tween;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 scale
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor)
    {
        scale = Vector3.Lerp(from, to, factor);
    }
}

public class TweenTransform : UITweener
{
    public Transform from;
    public Transform to;

    protected override void OnUpdate(float factor)
    {
        if (from == null || to == null)
        {
            return;
        }
        transform.position = Vector3.Lerp(from.position, to.position, factor);
        transform.rotation = Quaternion.Lerp(from.rotation, to.rotation, factor);
        transform.localScale = Vector3.Lerp(from.localScale, to.localScale, factor);
    }
}
