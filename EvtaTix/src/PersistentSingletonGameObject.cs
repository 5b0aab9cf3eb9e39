/*
 * Base for singleton components whose game objects survive scene loads, flagged during Awake.
 */
using UnityEngine;

public abstract class PersistentSingletonGameObject<T> : SingletonGameObject<T> where T : MonoBehaviour
{
    protected PersistentSingletonGameObject()
    {
        
    }
    
    public virtual void Awake()
    {
        DontDestroyOnLoad( gameObject );
    }
}
