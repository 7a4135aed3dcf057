using UnityEngine;

/// <summary>
/// The instance of T in the current scene: the first one woken or found, else a new GameObject named
/// after T. It goes with its scene, so the next scene gets its own. Init runs once, from Awake.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T ms_instance;

    public static T Instance
    {
        get
        {
            if (ms_instance == null)
            {
                ms_instance = (T)FindObjectOfType(typeof(T));
                if (ms_instance == null)
                {
                    ms_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return ms_instance;
        }
    }

    public static bool Exists
    {
        get { return ms_instance != null || FindObjectOfType(typeof(T)) != null; }
    }

    private void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = (T)(object)this;
        }
        Init();
    }

    protected virtual void Init() { }

    private void OnDestroy()
    {
        if (System.Object.ReferenceEquals(ms_instance, this))
        {
            ms_instance = null;
        }
    }
}
