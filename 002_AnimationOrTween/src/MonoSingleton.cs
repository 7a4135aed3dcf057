using System;
using System.Collections.Generic;
using UnityEngine;

// scene-local singleton: InputManager, NTTutorialManager
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get { throw null; } }
    public static bool Exists { get { throw null; } }
    protected virtual void Init() { }
}
