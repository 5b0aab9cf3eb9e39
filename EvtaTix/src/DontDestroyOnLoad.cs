using UnityEngine;

/// <summary>
/// Makes sure that a gameobject is not destroyed on scene load.
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour
{
    private void Awake()
    {
        // This calls the inherited Object method, and Unity applies it only to root objects.
        DontDestroyOnLoad(gameObject);
    }
}
