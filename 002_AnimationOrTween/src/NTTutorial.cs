/*
 * Drives one tutorial step through its UITweener components, moving through None, Playing and
 * Finished. Play works only from None and enables and resets every tween. Finish works only from
 * Playing and toggles the tweens. Reset undoes either and returns to None. A completed tween is
 * disabled by OnTweenFinished, which lets Finish tell running tweens from completed ones.
 */
using UnityEngine;

[NTExposedClass("Tutorial")]
[AddComponentMenu("ElnoTec/Tutorials/Tutorial")]
public class NTTutorial : MonoBehaviour
{
    UITweener[] m_tweens = null;

    enum State
    {
        None,
        Playing,
        Finished
    }

    State m_status;

    [NTExposedProperty("Delay before tutorial begins")]
    public float DelayBegin;

    [NTExposedProperty("The condition named used to signal the end of a condition. (Get from coder!)")]
    public string FinishCondition;

    public virtual void Awake()
    {
    }

    public virtual void Start()
    {
        // GetComponentsInChildren also returns tweens on this object itself.
        m_tweens = GetComponentsInChildren<UITweener>();
        if (m_tweens != null &&  m_tweens.Length > 0)
        {
            foreach(UITweener tween in m_tweens)
                tween.onFinished += OnTweenFinished;
        }
    }

    public virtual void Reset()
    {
        if (m_tweens != null && m_tweens.Length > 0)
        {
            foreach (UITweener tween in m_tweens)
            {
                if (m_status == State.Playing)
                    tween.Reset();
                else if (m_status == State.Finished)
                {
                    tween.Toggle();
                    tween.Reset();
                }

                tween.enabled = false;
            }
        }
        m_status = State.None;
    }

    void OnTweenFinished(UITweener tween)
    {
        Debug.Log("Tween Fin: " + name);
        tween.enabled = false;           
    }

    // Update is called once per frame
    void Update()
    {                
    }

    public virtual void Play()
    {
        if (m_status != State.None)
            return;

        Debug.Log("Playing: " + name);
        if (m_tweens != null && m_tweens.Length > 0)
        {
            foreach (UITweener tween in m_tweens)
            {
                tween.enabled = true;
                tween.Reset();
            }
        }

        m_status = State.Playing;
    }

    public virtual void Finish()
    {
        if (m_status != State.Playing)
            return;

        Debug.Log("Finished: " + name);
        if (m_tweens != null && m_tweens.Length > 0)
        {
            foreach (UITweener tween in m_tweens)
            {
                // Tweens still enabled have not completed, so they are reset before toggling;
                // completed ones were already disabled by OnTweenFinished and are only toggled.
                if (tween.enabled)
                {
                    tween.Reset();
                    tween.Toggle();
                    tween.enabled = false;
                }
                else
                    tween.Toggle();
            }
        }

        m_status = State.Finished;
    }
  
}
