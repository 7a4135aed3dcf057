/*
 * Keeps one global set of play counters, stored through EncryptedPlayerPrefs under the k_ keys and
 * sent to NTAnalytics as levels start, complete and fail. Init raises both the start and init
 * counts, while coming back from a pause raises only the start count; one launch followed by two
 * returns from the background gives AppStarts 3 and AppInits 1. Writes pass false as their last
 * argument, and only ResetStats and SaveExtraStats call Save. Extra stats are named counters
 * stored under "Stats" plus the name and cached in a dictionary that Init creates, so every
 * extra-stat method needs Init to have run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

[AddComponentMenu("ElnoTec/System/Stats")]
[NTExposedClass("Stats", "Single instance component recording stats", "DO NOT APPLY")]
public class NTStats : MonoGlobalSingleton<NTStats>  {
    private const string    k_appStartsKey              = "AppStarts";
    private const string    k_appInitsKey               = "AppInits";
    private const string    k_levelsStartedKey          = "LevelStarted";
    private const string    k_levelsCompletedKey        = "LevelCompleted";
    private const string    k_levelsFailedKey           = "LevelFailed";
    private const string    k_lastLevelPlayedKey        = "LastLevelPlayed";
    private const string    k_lastPurchaseAppStartsKey  = "LastPurchaseAppStarts";
    private const string    k_lastPurchaseAppInitsKey   = "LastPurchaseAppInits";
    private const string    k_statsKey                  = "Stats";

    private int m_appStarts;
    private int m_appInits;
    private int m_levelStarts;
    private int m_levelCompletions;
    private int m_levelFailures;
    private int m_lastPurchaseInits;
    private int m_lastPurchaseStarts;

    private string m_lastLevelPlayed = string.Empty;

    private Dictionary<string, int> m_extraStats;

    public bool FirstTimeAppLaunched {
        // True only when Init found no stored init count, since 0 + 1 gives 1.
        get { return m_appInits == 1; }
    }

    public int AppStarts {
        get { return m_appStarts; }
    }

    public int AppInits {
        get { return m_appInits; }
    }

    public int LevelsStarted {
        get { return m_levelStarts; }
    }

    public int LevelsCompleted {
        get { return m_levelCompletions; }
    }

    public int LevelsFailed {
        get { return m_levelFailures; }
    }

    public string LastLevelPlayed {
        get { return m_lastLevelPlayed; }
    }

    public int LastPurchaseStarts {
        get { return m_lastPurchaseStarts; }
    }

    public int LastPurchaseInits {
        get { return m_lastPurchaseInits; }
    }

    protected override void Init() {

        // The stored count is raised by one and written straight back; on a first launch GetInt
        // returns 0, giving 1.
        m_appStarts = EncryptedPlayerPrefs.GetInt(k_appStartsKey, 0) + 1;
        EncryptedPlayerPrefs.SetInt(k_appStartsKey, m_appStarts, false);

        m_appInits = EncryptedPlayerPrefs.GetInt(k_appInitsKey, 0) + 1;
        EncryptedPlayerPrefs.SetInt(k_appInitsKey, m_appInits, false);

        m_levelStarts       = EncryptedPlayerPrefs.GetInt(k_levelsStartedKey, 0);
        m_levelCompletions  = EncryptedPlayerPrefs.GetInt(k_levelsCompletedKey, 0);
        m_levelFailures     = EncryptedPlayerPrefs.GetInt(k_levelsFailedKey, 0);

        m_lastLevelPlayed   = EncryptedPlayerPrefs.GetString(k_lastLevelPlayedKey, string.Empty);

        m_lastPurchaseStarts = EncryptedPlayerPrefs.GetInt(k_lastPurchaseAppStartsKey, 0);
        m_lastPurchaseInits  = EncryptedPlayerPrefs.GetInt(k_lastPurchaseAppInitsKey, 0);

        m_extraStats = new Dictionary<string, int>();
    }

    public void ResetStats() {
        m_appStarts = 0;
        m_appInits  = 0;

        m_levelStarts       = 0;
        m_levelCompletions  = 0;
        m_levelFailures     = 0;

        m_lastPurchaseInits = 0;
        m_lastPurchaseStarts = 0;

        m_lastLevelPlayed = string.Empty;

        EncryptedPlayerPrefs.SetInt(k_appStartsKey, 0, false);
        EncryptedPlayerPrefs.SetInt(k_levelsStartedKey, 0, false);
        EncryptedPlayerPrefs.SetInt(k_levelsCompletedKey, 0, false);
        EncryptedPlayerPrefs.SetInt(k_levelsFailedKey, 0, false);
        EncryptedPlayerPrefs.SetString(k_lastLevelPlayedKey, string.Empty, false);
        EncryptedPlayerPrefs.SetInt(k_lastPurchaseAppStartsKey, 0, false);
        EncryptedPlayerPrefs.SetInt(k_lastPurchaseAppInitsKey, 0, false);

        // ResetExtraStats zeroes only keys that are already cached, and Save then persists all of
        // these writes together.
        ResetExtraStats();

        EncryptedPlayerPrefs.Save();

        Debug.Log("RESET STATS");
    }

    private void OnApplicationPause(bool paused) {
        if (!paused) {
            // Unity calls this with false when the app comes back. The stored count is read again
            // instead of the field, so after a ResetStats during the run the count restarts from
            // 1.
            m_appStarts = EncryptedPlayerPrefs.GetInt(k_appStartsKey, 0) + 1;
            EncryptedPlayerPrefs.SetInt(k_appStartsKey, m_appStarts, false);
        }
    }

    public void StartingLevel(string scenename) {
        m_levelStarts++;
        EncryptedPlayerPrefs.SetInt(k_levelsStartedKey, m_levelStarts, false);

        // Only StartingLevel updates the last level played; completing or failing a level leaves
        // it unchanged.
        m_lastLevelPlayed = scenename;
        EncryptedPlayerPrefs.SetString(k_lastLevelPlayedKey, scenename, false);

        Dictionary<string, string> paramMap = new Dictionary<string, string>();
        paramMap.Add("SceneName", scenename);
        // The prefs key constant doubles as the analytics event name.
        NTAnalytics.Instance.LogEvent(k_levelsStartedKey, paramMap);
    }

    public void CompletingLevel(string scenename, int score = -1) {
        m_levelCompletions++;
        EncryptedPlayerPrefs.SetInt(k_levelsCompletedKey, m_levelCompletions, false);

        Dictionary<string, string> paramMap = new Dictionary<string, string>();
        paramMap.Add("SceneName", scenename);

        // The default of -1 means no score, so any score of 0 or more is sent.
        if (score > -1) {
            paramMap.Add("Score", score.ToString());
        }

        NTAnalytics.Instance.LogEvent(k_levelsCompletedKey, paramMap);

        NTReview.Instance.Check();
    }

    public void FailingLevel(string scenename) {
        m_levelFailures++;
        EncryptedPlayerPrefs.SetInt(k_levelsFailedKey, m_levelFailures, false);

        Dictionary<string, string> paramMap = new Dictionary<string, string>();
        paramMap.Add("SceneName", scenename);

        NTAnalytics.Instance.LogEvent(k_levelsFailedKey, paramMap);
    }

    public void PurchaseMade() {
        // Records the counters as they are now; with AppStarts 4 and AppInits 2 it stores 4 and 2.
        m_lastPurchaseStarts = AppStarts;
        m_lastPurchaseInits = AppInits;
        EncryptedPlayerPrefs.SetInt(k_lastPurchaseAppStartsKey, AppStarts, false);
        EncryptedPlayerPrefs.SetInt(k_lastPurchaseAppInitsKey, AppInits, false);
    }

    public void SetupExtraStats(string[] statKeys, int defaultValue = 0) {
        foreach (string sk in statKeys) {
            // Dictionary.Add throws on a key that is already cached, whether from an earlier setup
            // or from GetExtraStat, so each key can be set up only once.
            int val = EncryptedPlayerPrefs.GetInt(k_statsKey + sk, defaultValue);
            m_extraStats.Add(sk, val);
        }
    }

    public void ResetExtraStats() {
        // Keys that were never cached keep their stored values; a zeroed key reads back 0 when it
        // is next loaded.
        foreach (KeyValuePair<string, int> pair in m_extraStats) {
            EncryptedPlayerPrefs.SetInt(k_statsKey + pair.Key, 0, false);
        }
        m_extraStats.Clear();
    }

    public int GetExtraStat(string key, int defaultvalue) {
        int val = 0;

        // defaultvalue is used only the first time a key is loaded and has no stored value; after
        // that the cached number is returned.
        if (!m_extraStats.ContainsKey(key)) {
            val = EncryptedPlayerPrefs.GetInt(k_statsKey + key, defaultvalue);
            m_extraStats.Add(key, val);
        } else {
            val = m_extraStats[key];
        }

        return val;
    }

    public void PrintExtraStats() {
        StringBuilder builder = new StringBuilder();
        builder.Append("Stats Print Out:\n");

        foreach (KeyValuePair<string, int> pair in m_extraStats) {
            builder.Append("- ");
            builder.Append(pair.Key);
            builder.Append(": ");
            builder.Append(pair.Value.ToString());
            builder.Append("\n");
        }

        Debug.Log(builder.ToString());
    }

    public void SetExtraStat(string key, int value, bool save = false) {
        // A new key is written to prefs at once. A cached key changes only in memory unless save
        // is true or SaveExtraStats runs.
        if (!m_extraStats.ContainsKey(key)) {
            EncryptedPlayerPrefs.SetInt(k_statsKey + key, value, false);
            m_extraStats.Add(key, value);
        } else {
            m_extraStats[key] = value;
        }

        if (save) {
            EncryptedPlayerPrefs.SetInt(k_statsKey + key, value, false);
        }
    }

    /// <summary>
    /// A key not loaded yet starts at its stored value plus the increment.
    /// </summary>
    public void IncrementExtraStat(string key, int value = 1, bool save = false) {
        // With 5 stored and an increment of 2, the key is cached and written as 7; an already
        // cached key grows only in memory.
        if (!m_extraStats.ContainsKey(key)) {
            value += EncryptedPlayerPrefs.GetInt(k_statsKey + key, 0);
            EncryptedPlayerPrefs.SetInt(k_statsKey + key, value, false);
            m_extraStats.Add(key, value);
        } else {
            m_extraStats[key] += value;
        }

        if (save) {
            EncryptedPlayerPrefs.SetInt(k_statsKey + key, m_extraStats[key], false);
        }
    }

    public void SaveExtraStats() {
        // Every cached stat is written, then Save persists all pending writes.
        foreach (KeyValuePair<string, int> pair in m_extraStats) {
            EncryptedPlayerPrefs.SetInt(k_statsKey + pair.Key, pair.Value, false);
        }

        EncryptedPlayerPrefs.Save();
    }
}
