/*
 * Holds a designer-set list of notifications and hands each one to OnNotificationAdded when the
 * app pauses or quits; scheduling is left to subscribers. A stored "NotificationsOn" flag turns
 * the handout off when TurnOff sets it to 0. OnExternalNotificationClicked maps a clicked
 * notification back to its entry by title and raises OnNotificationClicked.
 */
using UnityEngine;

using System;

[AddComponentMenu("ElnoTec/System/Local Notifications")]
[NTExposedClass("Local Notifications")]
public class NTLocalNotification : MonoGlobalSingleton<NTLocalNotification> 
{

	const string k_notificationsOnKey = "NotificationsOn";

	public enum RecurrenceType
	{
		None,
		Daily,
		Weekly,
		Monthly,
		EndOfMonth,
		Yearly
	}
	
	[Serializable]
	public class NTNotification
	{
		public string Id;
		public string Title;
		public string Contentxt;
		public DateTime BeginTime;
        public DateTime ExpirationTime;
        public RecurrenceType Recurrence;
        public string NavigationUri;
    }

	[NTExposedArrayProperty("All the notifications to launch on closing the game")]
	public NTNotification[] Notifications;

	//Custom evenets
	public Action<NTNotification> OnNotificationAdded;
    public Action<NTNotification> OnNotificationClicked;

    protected override void Init ()
	{
	}

    private void OnApplicationPause()
    {
        ScheduleNotifications();
    }

    protected override void OnApplicationQuit()
	{
		base.OnApplicationQuit();
        ScheduleNotifications();
    }


    void ScheduleNotifications()
    {
        // A missing flag reads as 1, so notifications are on until TurnOff explicitly stores 0.
        if (EncryptedPlayerPrefs.GetInt(k_notificationsOnKey, 1) == 0 || Notifications == null)
            return;

        foreach (NTNotification notification in Notifications)
        {
            if (OnNotificationAdded != null)
            {
                OnNotificationAdded(notification);
            }
        }
	}


	void TurnOff()
    {
        EncryptedPlayerPrefs.SetInt(k_notificationsOnKey, 0, true);
    }

    void TurnOn()
    {
        EncryptedPlayerPrefs.SetInt(k_notificationsOnKey, 1, true);
	}

    public void OnExternalNotificationClicked(string title)
    {
        foreach (NTNotification notification in Notifications)
        {
            // Only the first entry whose Title equals the given one (case-sensitive) is reported.
            // When nothing matches, nothing is raised.
            if (string.Compare(notification.Title, title) == 0)
            {
                if (OnNotificationClicked != null)
                    OnNotificationClicked(notification);

                return;
            }
        }
    }


}
