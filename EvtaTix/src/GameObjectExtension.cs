/*
 * Despawns game objects through TrashMan, immediately or after a delay, and does nothing when no
 * TrashMan instance exists.
 */
using UnityEngine;

public static class GameObjectExtension
{
    public static void Destroy(this GameObject go)
    {
        if (!TrashMan.Instance)
            return;

        TrashMan.despawn(go);
    }

    public static void Destroy(this GameObject go, float delay)
    {
        if (!TrashMan.Instance)
            return;

        TrashMan.despawnAfterDelay(go, delay);
    }
}
