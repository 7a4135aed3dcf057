using UnityEngine;

/// <summary>
/// The one app-wide instance of T: the first one found in the loaded scenes, else a new GameObject
/// named after T. It is kept across scene loads; a later duplicate (a scene placing the same prefab
/// again) destroys its own GameObject. Init runs once, from Awake of the kept instance.
/// </summary>
public class MonoGlobalSingleton<T> : MonoBehaviour where T : MonoBehaviour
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

    private void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = (T)(object)this;
        }
        else if (ms_instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        Init();
    }

    protected virtual void Init() { }

    protected virtual void OnDestroy()
    {
        if (System.Object.ReferenceEquals(ms_instance, this))
        {
            ms_instance = null;
        }
    }

    protected virtual void OnApplicationQuit() { }
}
