using System;
using System.Collections.Generic;
using UnityEngine;

public static class NTDebug
{
    public static void HandleLog(string logString, string stackTrace, LogType type) { }
}
