/*
 * Decides when to raise OnLaunchedReview, which a subscriber turns into a review prompt, using
 * persisted flags and counts from NTStats. The first prompt waits for Condition and
 * ConditionCount. After AskLater has been called once, RepeatCondition and RepeatConditionCount
 * apply instead. A second AskLater, Reviewed or Declined stops both Check and Launch for good.
 * Subscribers report the user's answer back through those three methods.
 */
using UnityEngine;
using System;

[NTExposedClass("Review", "Single instance component interfacing with review state", "DO NOT APPLY as a component use the prefab")]
[AddComponentMenu("ElnoTec/System/Review")]
public class NTReview : MonoGlobalSingleton<NTReview>
{
    public enum ReviewCondition
    {
        None,
        AppStarts,
        LevelsCompleted,
        Other
    }

    const string k_askedKey = "ReviewRequested";
    const string k_declinedKey = "ReviewDeclined";
    const string k_askedLaterKey = "RepeatReviewAsked";
    const string k_reviewedKey = "Reviewed";

    [NTExposedProperty("Title of the review dialog")]
    public string Title = string.Empty;

    [NTExposedArrayProperty("Message of the review dialog")]
    public string Message = string.Empty;

    [NTExposedArrayProperty("Link to this app in the store (iOS Only)")]
    public string StoreLink = string.Empty;

    [NTExposedArrayProperty("The condition that must be met to launch the review dialog")]
    public ReviewCondition Condition;

    [NTExposedArrayProperty("The condition count that must be achieved")]
    public int ConditionCount = 3;

     [NTExposedArrayProperty("If the first conidition is \"ask later\" then this condition must be met to launch the review dialog")]
    public ReviewCondition RepeatCondition;

    [NTExposedArrayProperty("The repeat condition count that must be achieved")]
    public int RepeatConditionCount = 6;

    /// <summary>
    /// Static, so handlers are shared across instances. They receive the title, message and store
    /// link in that order.
    /// </summary>
    public static Action<string, string, string> OnLaunchedReview;
    public Action OnReviewed;

    protected override void Init()
    {
    }

    protected override void OnDestroy()
    {
    }

    public void Check()
    {
        // Only the first condition decides whether checking happens at all: None, Other or an
        // empty Title stops it even when RepeatCondition is set.
        if (string.IsNullOrEmpty(Title) || Condition == ReviewCondition.None || Condition == ReviewCondition.Other)
            return;

        bool declined = EncryptedPlayerPrefs.GetInt(k_declinedKey, 0) == 1;
        bool askedLater = EncryptedPlayerPrefs.GetInt(k_askedLaterKey, 0) == 1;
        bool reviewed = EncryptedPlayerPrefs.GetInt(k_reviewedKey, 0) == 1;

        if (reviewed || declined || askedLater)
            return;

        ReviewCondition condition = Condition;
        int conditionCount = ConditionCount;
        // Set by the first AskLater. With the defaults, the prompt comes at 3 starts or levels
        // and, after "ask later", at 6.
        if (EncryptedPlayerPrefs.GetInt(k_askedKey, 0) == 1)
        {
            condition = RepeatCondition;
            conditionCount = RepeatConditionCount;
        }

        // A RepeatCondition of None or Other matches no case, so no repeat prompt is raised.
        switch (condition)
        {
            case ReviewCondition.AppStarts:
                if (NTStats.Instance.AppStarts >= conditionCount)
                {
                    LaunchReview();
                }
                break;
            case ReviewCondition.LevelsCompleted:
                if (NTStats.Instance.LevelsCompleted >= conditionCount)
                {
                    LaunchReview();
                }
                break;
        }

    }

    public void Launch()
    {
        // Force Launch
        bool declined = EncryptedPlayerPrefs.GetInt(k_declinedKey, 0) == 1;
        bool askedLater = EncryptedPlayerPrefs.GetInt(k_askedLaterKey, 0) == 1;
        bool reviewed = EncryptedPlayerPrefs.GetInt(k_reviewedKey, 0) == 1;

        // Ignores the condition and count, but still respects the stored flags and an empty Title.
        if (string.IsNullOrEmpty(Title) || reviewed || declined || askedLater)
            return;

        LaunchReview();
    }

    void LaunchReview()
    {

        if (OnLaunchedReview != null)
            OnLaunchedReview(Title, Message, StoreLink);

    }

    public void Reviewed()
    { 
        EncryptedPlayerPrefs.SetInt(k_reviewedKey, 1);
        EncryptedPlayerPrefs.Save();
        if (OnReviewed != null)
            OnReviewed();

    }

    public void Declined()
    {
        EncryptedPlayerPrefs.SetInt(k_declinedKey, 1);
        EncryptedPlayerPrefs.Save();
    }

    public void AskLater()
    {
        // The first call only records that the user was asked. The second sets k_askedLaterKey,
        // which blocks every later prompt.
        if (EncryptedPlayerPrefs.GetInt(k_askedKey, 0) == 1)
        {
            EncryptedPlayerPrefs.SetInt(k_askedLaterKey, 1);
        }
        EncryptedPlayerPrefs.SetInt(k_askedKey, 1);
        EncryptedPlayerPrefs.Save();
    }

}
