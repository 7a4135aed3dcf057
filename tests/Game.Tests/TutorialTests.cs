// Tutorials: the library's sequencing (NTTutorialManager, NTTutorial) and the game's tutorial level.
using System;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    static NTTutorial LibraryTutorial(string name, float delayBegin, string finishCondition)
    {
        NTTutorial tutorial = new GameObject(name).AddComponent<NTTutorial>();
        tutorial.DelayBegin = delayBegin;
        tutorial.FinishCondition = finishCondition;
        GameObject panel = new GameObject(name + "Panel");
        panel.transform.parent = tutorial.transform;
        panel.transform.localScale = Vector3.zero;
        TweenScale tween = panel.AddComponent<TweenScale>();
        tween.from = Vector3.zero;
        tween.duration = 0.25f;
        tween.enabled = false;
        return tutorial;
    }

    [Fact]
    public void TutorialManagerPlaysItsTutorialsInOrderUntilEachConditionIsMet()
    {
        Engine.Reset();
        NTTutorial fly = null, fire = null;
        Engine.RegisterScene("Level", () =>
        {
            fly = LibraryTutorial("Fly", 1f, "Flew");
            fire = LibraryTutorial("Fire", 0.5f, "Fired");
            new GameObject("Tutorials").AddComponent<NTTutorialManager>().Tutorials = new NTTutorial[] { fly, fire };
        });
        int allFinished = 0;
        Action finished = () => allFinished++;
        NTTutorialManager.OnAllTutorialsFinished += finished;
        try
        {
            Engine.LoadScene("Level");
            Transform flyPanel = fly.transform.GetChild(0), firePanel = fire.transform.GetChild(0);

            Engine.Run(0.9f);
            Assert.Equal(Vector3.zero, flyPanel.localScale);
            NTTutorialManager.ConditionMet("Fired");
            Engine.Run(0.5f);
            Assert.Equal(Vector3.one, flyPanel.localScale);

            NTTutorialManager.ConditionMet("Flew");
            Engine.Run(0.4f);
            Assert.Equal(Vector3.zero, flyPanel.localScale);
            Assert.Equal(Vector3.zero, firePanel.localScale);
            Engine.Run(0.5f);
            Assert.Equal(Vector3.one, firePanel.localScale);

            NTTutorialManager.ConditionMet("Fired");
            Assert.False(fly.gameObject.activeSelf);
            Assert.False(fire.gameObject.activeSelf);
            Assert.Equal(1, allFinished);
        }
        finally
        {
            NTTutorialManager.OnAllTutorialsFinished -= finished;
        }
    }
}
