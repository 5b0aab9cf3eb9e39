using UnityEngine;

/// <summary>
/// Gives access to the one live component of type T. Instance finds it and caches it but never
/// creates one, so callers can test it against null.
/// </summary>
public abstract class SingletonGameObject<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    public static bool Exists
    {
        get { return Instance != null; }
    }

    public virtual void OnDestroy()
    {
        // Only the cached instance clears the cache; a duplicate being destroyed leaves it alone.
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
