using UnityEngine;
using System.Collections.Generic;

public static class NTDebug
{
    /// <summary>
    /// The log callback of development builds: errors and exceptions go to analytics as an event named
    /// after the log type, with the message and stack trace.
    /// </summary>
    public static void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception)
        {
            Dictionary<string, string> eventParameters = new Dictionary<string, string>();
            eventParameters.Add("Message", logString);
            eventParameters.Add("StackTrace", stackTrace);
            MonoGlobalSingleton<NTAnalytics>.Instance.LogEvent(type.ToString(), eventParameters);
        }
    }
}
