/*
 * Event pairing a mask or unmask kind with a sprite transform.
 */
using System;
using UnityEngine;

public class SpriteMaskUpdateEvent : GameEvent
{
    public enum Type
    {
        Mask,
        Unmask
    }

    public Type EventType { get; set; }

    public Transform SpriteTransform { get; set; }
}
