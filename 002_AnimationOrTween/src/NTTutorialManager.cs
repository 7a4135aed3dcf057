/*
 * Runs the Tutorials array one at a time in array order. Reset queues them and takes the first as
 * current, and Update plays it after its DelayBegin. ConditionMet with the current tutorial's
 * FinishCondition finishes it and moves to the next. After the last one all tutorials are
 * deactivated and OnAllTutorialsFinished is raised.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[NTExposedClass("Tutorial Manager", "If you have tutorials you must have a manager to manage them")]
[AddComponentMenu("ElnoTec/Tutorials/Tutorial Manager")]
public class NTTutorialManager : MonoSingleton<NTTutorialManager>
{

    NTTutorial m_currentTutorial;
    Queue<NTTutorial> m_tutorials;

    [NTExposedArrayProperty("The tutorials in the order that they should appear")]
    public NTTutorial[] Tutorials;

    float? m_timer = null;

    public static System.Action OnAllTutorialsFinished = null;

	protected override void Init()
	{
        Reset();
	}

    public void Reset()
    {
        foreach (var tut in Tutorials)
            tut.Reset();

        if (m_currentTutorial)
            m_currentTutorial = null;

        m_timer = null;

        if (Tutorials != null && Tutorials.Length > 0)
        {
            foreach (var tut in Tutorials)
                tut.gameObject.SetActive(true);

            if (m_tutorials != null)
                m_tutorials.Clear();

            // Rebuilding the queue from the array makes Reset restart the sequence from the first
            // tutorial.
            m_tutorials = new Queue<NTTutorial>(Tutorials);
            if (m_tutorials.Count > 0)
                m_currentTutorial = m_tutorials.Dequeue();
        }
    }

    void Update()
    {
        if (m_currentTutorial == null)
            return;

        // The delay starts on the first Update after a tutorial becomes current: with DelayBegin 2
        // set at time 10, Play is called on the first frame after 12.
        if (m_timer == null)
            m_timer = Time.time + m_currentTutorial.DelayBegin;

        if (m_timer != null && Time.time > m_timer.Value)
        {
            // Pushing the timer to float.MaxValue keeps Play from being called again on later
            // frames.
            m_timer = float.MaxValue;
            m_currentTutorial.Play();
        }
    }

    public void DisableTutorials()
    {
        if (Tutorials != null && Tutorials.Length > 0)
        {
            foreach (var tut in Tutorials)
                tut.gameObject.SetActive(false);
        }
    }

	public static void ConditionMet(string condition)
	{
		// Nothing is forwarded unless MonoSingleton reports an existing manager.
		if (MonoSingleton<NTTutorialManager>.Exists)
			MonoSingleton<NTTutorialManager>.Instance.TestConditionMet(condition);
	}

    void TestConditionMet(string condition)
    {
        if (Tutorials == null || Tutorials.Length == 0)
            return;

        if (m_currentTutorial != null && string.Compare(m_currentTutorial.FinishCondition, condition) == 0)
        {
            m_currentTutorial.Finish();
            if (m_tutorials.Count > 0)
            {
                m_currentTutorial = m_tutorials.Dequeue();
                // The next tutorial's timer is set here, so Update does not restart its delay.
                m_timer = Time.time + m_currentTutorial.DelayBegin;
            }
            else
            {
                m_currentTutorial = null;
                foreach (var tut in Tutorials)
                    tut.gameObject.SetActive(false);

                if (OnAllTutorialsFinished != null)
                    OnAllTutorialsFinished();
            }                
        }
    }
}
