using UnityEngine;

/// <summary>
/// The instance of T in the current scene: the first one woken or found, else a new GameObject named
/// after T. It goes with its scene, so the next scene gets its own. Init runs once, from Awake.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = (T)FindObjectOfType(typeof(T));
                if (s_instance == null)
                {
                    s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return s_instance;
        }
    }

    public static bool Exists
    {
        get { return s_instance != null || FindObjectOfType(typeof(T)) != null; }
    }

    private void Awake()
    {
        if (s_instance == null)
        {
            s_instance = (T)(object)this;
        }
        Init();
    }

    protected virtual void Init() { }

    private void OnDestroy()
    {
        if (System.Object.ReferenceEquals(s_instance, this))
        {
            s_instance = null;
        }
    }
}
