using UnityEngine;

/// <summary>
/// The store for progress, purchases and stats, kept in PlayerPrefs under the same keys (no cipher).
/// A true save argument, and the two-argument SetInt, write the prefs at once.
/// </summary>
public static class EncryptedPlayerPrefs
{
    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key, 0);
    }

    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        SetInt(key, value, true);
    }

    public static void SetInt(string key, int value, bool save)
    {
        PlayerPrefs.SetInt(key, value);
        if (save)
        {
            Save();
        }
    }

    public static void SetString(string key, string value, bool save)
    {
        PlayerPrefs.SetString(key, value);
        if (save)
        {
            Save();
        }
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}

namespace ElnoTec { }
