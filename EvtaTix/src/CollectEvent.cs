/*
 * Data-only event with a name, world position, delay and special id.
 */
using UnityEngine;

public class CollectEvent : GameEvent
{
    public string Name { get; set; }

    public Vector3 Position { get; set; }

    public float Delay { get; set; }

    public string SpecialId { get; set; }
}
