/*
 * Carries an animator state enter or exit, with the source animator, its state info and the layer
 * index as settable payload.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class AnimatorEvent : GameEvent
{
    public enum EventType
    {
        STATE_ENTER,
        STATE_EXIT,
    }

    public EventType Event { get; set; }
    public Animator SourceAnimator { get; set; }
    public AnimatorStateInfo SourceStateInfo { get; set; }
    public int SourceLayerIndex { get; set; }
}
