using System;
using System.Collections.Generic;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
    public static int GetInt(string key) { throw null; }
    public static int GetInt(string key, int defaultValue) { throw null; }
    public static string GetString(string key, string defaultValue) { throw null; }
    public static void SetInt(string key, int value) { }
    public static void SetInt(string key, int value, bool save) { } // 3rd arg: probably 'save now'
    public static void SetString(string key, string value, bool save) { }
    public static void Save() { }
}

namespace ElnoTec { } // only has to exist: 'using ElnoTec;' in NTInternalStore.cs
