using System;
using System.Collections.Generic;
using UnityEngine;

// app-wide (persistent) singleton: GameState, NTAdvertising, NTAnalytics, NTInternalStore, NTLeaderboards,
// NTLocalNotification, NTMusic, NTPlatformServices, NTReview, NTStats, (missing) NTStore
public class MonoGlobalSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get { throw null; } }
    protected virtual void Init() { }
    protected virtual void OnDestroy() { }
    protected virtual void OnApplicationQuit() { }
}
