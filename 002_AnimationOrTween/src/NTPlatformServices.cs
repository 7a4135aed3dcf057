/*
 * Tracks achievement progress and leaderboard scores in EncryptedPlayerPrefs and mirrors them into
 * dictionaries built from the designer arrays during Init. Achievements use a 0–100 scale. Every
 * progress setter goes through ReportProgress, which only raises stored values unless resetting,
 * and fires OnAchievementAchieved plus an analytics event when a value reaches 100. Leaderboard
 * scores are stored as given through ReportScore. Authenticate and the cloud methods have empty
 * bodies, and CloudGetInt returns null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnitySocial = UnityEngine.SocialPlatforms;

[AddComponentMenu("ElnoTec/System/Platform Services")]
[NTExposedClass("Platform Services", "Single instance component dealing with game and cloud services", "DO NOT APPLY as a component use the prefab")]
public class NTPlatformServices : MonoGlobalSingleton<NTPlatformServices>
{

    const string k_achievementKey = "Achievement";
    const string k_achievementLastSetKey = "AchievementLastSet";
	const string k_achievementCompletedKey = "AchievementCompleted";
	/// <summary>
	/// Common scale for all achievements: 100 or more counts as achieved, whatever units the caller
	/// counts in.
	/// </summary>
	const int k_maxValue = 100;

	const string k_leaderboardsKey = "Leaderboards";

    const string k_autheticateRequestMadeKey = "NTPlatformServicesAuthenticate";
    const string k_autheticateCancelledKey = "NTPlatformServicesAuthenticateCancelled";

	/// <summary>
	/// InternalId is the name game code passes in, and ServiceId falls back to it when blank. Only
	/// the first three fields are serialized; the rest are filled at run time, CurrentValue from
	/// saved prefs.
	/// </summary>
	[Serializable]
	public class NTAchievement
	{
		public string InternalId;
		public string ServiceId;
		public bool IsIncremental;

		//Client side info
		[NonSerialized]
		public string Title;
		[NonSerialized]
		public string UnAchievedDescription;
		[NonSerialized]
		public string AchievedDescription;
		[NonSerialized]
		public int CurrentValue;
		[NonSerialized]
		public int Points;
		[NonSerialized]
		public bool Hidden;
		
	}
	/// <summary>
	/// Keyed by InternalId. m_serviceIdLookup maps ServiceId back to InternalId. Dictionary.Add
	/// throws during Init on duplicate ids.
	/// </summary>
	Dictionary<string, NTAchievement> m_achievements = new Dictionary<string, NTAchievement>();
	Dictionary<string, string> m_serviceIdLookup = new Dictionary<string, string>();

	[NTExposedArrayProperty("Achievements used in the game")]
	public NTAchievement[] Achievements;

	public Action<string> OnAchievementAchieved;

	
	[Serializable]
	public class NTLeaderboard
	{
		public string InternalId;
        public string ServiceId;
        
		//Client side info
        [NonSerialized]
        public string Title;
        [NonSerialized]
        public int CurrentValue;
    }

    Dictionary<string, NTLeaderboard> m_leaderboards = new Dictionary<string, NTLeaderboard>();
    Dictionary<string, string> m_leaderboardServiceIdLookup = new Dictionary<string, string>();

    [NTExposedArrayProperty("Leaderboards used in the game")]
    public NTLeaderboard[] Leaderboards;

    bool m_online = false;
	
	[NTExposedProperty("Service Id (Currently only on Google Play!)")]
	public string ServiceId = string.Empty;

    [NTExposedProperty("Title to the message box for Google Play Services")]
    public string GooglePlayTitle = "Google Play Games";

    [NTExposedProperty("Message in the message box for Google Play Services")]
    public string GooglePlayMessage = "Earn in-game achievements and compare your scores with Google+";
		
    
	public Action<String> OnCloudKeyChanged;
     
    public bool CloudHasBeenUsed
    {
        get;
        protected set;
    }


	protected void InitAchievements()
	{
		if (Achievements == null || Achievements.Length == 0)
			return;
		
		foreach(NTAchievement achievement in Achievements)
		{
			// Reads the same key ReportProgress writes, so progress survives restarts.
			achievement.CurrentValue = EncryptedPlayerPrefs.GetInt(k_achievementKey+achievement.InternalId);
			
			if(string.IsNullOrEmpty(achievement.ServiceId))
			{
				achievement.ServiceId = achievement.InternalId;
			}
			
			m_achievements.Add(achievement.InternalId, achievement);
			// Two achievements with the same ServiceId collide here. This includes a blank
			// ServiceId that fell back to an InternalId another entry already uses as its
			// ServiceId.
			m_serviceIdLookup.Add(achievement.ServiceId, achievement.InternalId);
			
		}
	}
	
	public bool LaunchAchievementUIForPlatform()
    {

        // Returns true only when already online. Otherwise it requests a forced Authenticate and
        // returns false, so the caller should not show the UI.
        if (m_online)
        {
            return true;
        }
        else
        {
            Authenticate(true);
            return false;
        }
    }

    public bool IsAchievementAchieved(string name)
    {
    	// Names not registered through Achievements always count as not achieved.
    	return m_achievements.ContainsKey(name)?m_achievements[name].CurrentValue >= k_maxValue  :false;
    }

    public int GetAchievementProgress(string name)
    {
        return m_achievements.ContainsKey(name) ? m_achievements[name].CurrentValue : 0;
    }

    public void AchievementCompleted(string name)
    {
        ReportProgress(name, k_maxValue);
    }

    /// <summary>
    /// Called on complete too
    /// </summary>
    /// <param name="name"></param>
    /// <param name="value"></param>
    public void AchievementProgressed(string name, int value, int target = 100)
    {
		// Need to create a internal number from the values you used
        if (value > 0)
        {
            // Rescales to 0–100 with integer division, which truncates: value 7 with target 9
            // gives 700 / 9 = 77. Zero or negative values pass through unscaled. A target of 0
            // with a positive value throws DivideByZeroException.
            value = (value * k_maxValue) / target;
        }
        ReportProgress(name, value);
    }

    public void AchievementIncrement(string name, int value=1)
    {
        if(m_achievements.ContainsKey(name))
		{
			// Adds to the cached CurrentValue, so unregistered names are ignored here, unlike the
			// other setters, which save any name.
			int currentValue = m_achievements[name].CurrentValue;
			currentValue += value;
        	ReportProgress(name, currentValue);
		}
    }

    /// <summary>
    /// The only call that lowers progress: ReportProgress otherwise ignores any value not above the
    /// stored one.
    /// </summary>
    public void AchievementReset(string name)
    {
        ReportProgress(name, 0, true);
    }

    public void AchievementsReset(string[] acheievments)
    {
        foreach (string acheievment in acheievments)
        {
            ReportProgress(acheievment, 0, true);
        }
    }

    void ReportProgress(string name, int value, bool reset = false)
    {

        // The comparison uses the saved value, not the dictionary, so names missing from
        // Achievements are still tracked in prefs.
        int achievedValue = EncryptedPlayerPrefs.GetInt(k_achievementKey + name); //before

        // Example: stored 40 and new 70 gives a diff of 30, and 70 is saved. Stored 40 and new 30
        // is ignored. Once 100 is stored, every call is ignored until a reset.
        int diffValue = value - achievedValue;

        // Progress only moves upward and an achieved entry is frozen, except for a reset; repeated
        // values stop here.
        if (!reset && (diffValue <= 0 || achievedValue >= k_maxValue))
            return;

        // Fires when progress reaches 100. After a reset to 0, reaching 100 again fires again. A
        // reset straight to the value already stored does not fire.
        if (value >= k_maxValue && achievedValue != value)
        {

            if (OnAchievementAchieved != null)
                OnAchievementAchieved(name);

            Dictionary<string, string> keyvalue = new Dictionary<string, string>();

            keyvalue.Add(k_achievementKey, name);
            // Logs "AchievementCompleted" with the achievement name under the key "Achievement".
            NTAnalytics.Instance.LogEvent(k_achievementCompletedKey, keyvalue);

        }

        EncryptedPlayerPrefs.SetInt(k_achievementKey + name, value);
        // The int cast keeps only the low 32 bits of the tick count.
        EncryptedPlayerPrefs.SetInt(k_achievementLastSetKey + name, (int)System.DateTime.Now.Ticks);
        EncryptedPlayerPrefs.Save();

        NTAchievement achievement = null;
        if (m_achievements.ContainsKey(name))
        {
            achievement = m_achievements[name];
            // Updates the cache so the getters see the new value without rereading prefs.
            achievement.CurrentValue = value;
        }

        if (m_online && achievement !=null )
        {
        }
    }

    /// <summary>
    /// Follows the same pattern as InitAchievements, under the "Leaderboards" key prefix. That
    /// prefix differs from the "Leaderboard" prefix NTLeaderboards uses, so the two keep separate
    /// values.
    /// </summary>
    protected void InitLeaderboards()
	{
		if (Leaderboards == null || Leaderboards.Length == 0)
			return;
		
		
		foreach(NTLeaderboard leaderboard in Leaderboards)
		{
			leaderboard.CurrentValue = EncryptedPlayerPrefs.GetInt(k_leaderboardsKey+leaderboard.InternalId);
			
			if(string.IsNullOrEmpty(leaderboard.ServiceId))
			{
				leaderboard.ServiceId = leaderboard.InternalId;
			}
			
			m_leaderboards.Add(leaderboard.InternalId, leaderboard);
			m_leaderboardServiceIdLookup.Add(leaderboard.ServiceId, leaderboard.InternalId);
			
		}
	}
	
	public bool LaunchLeaderboardUIForPlatform()
    {
		if (m_online) 
        {
            return true;
        }
        else
        {
            Authenticate(true);
            return false;
        }
	}
	
	public int GetLeaderboardScore(string name)
	{
		return m_leaderboards.ContainsKey(name)? m_leaderboards[name].CurrentValue:0;
	}
	
	public void SetLeaderboardScore (string level, int score)
	{
		ReportScore(level, score);
	}
	
    void ReportScore(string name, int value)
    {
		// Any score overwrites the stored one, lower or higher. Names not in Leaderboards are
		// still saved but not cached, so GetLeaderboardScore returns 0 for them.
		EncryptedPlayerPrefs.SetInt(k_leaderboardsKey+name, value);
        EncryptedPlayerPrefs.Save();
       
       NTLeaderboard leaderboard = null;
       if(m_leaderboards.ContainsKey(name))
       {
			leaderboard = m_leaderboards[name];
			leaderboard.CurrentValue = value;
       }
       
       
		if(m_online && leaderboard!=null)
        {


        }
	}
	
	/// <summary>
	/// Getters work only for entries registered here; unregistered names return defaults.
	/// </summary>
	protected override void Init ()
	{
		CloudHasBeenUsed = false;
		
		InitAchievements();
		InitLeaderboards();
	}
	
    public void Authenticate(bool force = false)
    {
      
    }
    
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
    public void ClearCloud()
    {

    }

    public void CloudSetInt(string key, int value)
    {

    }

    public int? CloudGetInt(string key)
    {
  		
        // Returns null for every key, so callers must treat null as "no cloud value".
        return null;
    }

}
