/*
 * Removes its own game object as soon as the component wakes.
 */
using UnityEngine;

public class SelfDestructOnAwake : MonoBehaviour
{
    private void Awake()
    {
        Destroy( gameObject );
    }
}
