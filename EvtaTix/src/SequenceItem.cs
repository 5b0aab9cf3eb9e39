using UnityEngine;

/// <summary>
/// One step of a tutorial sequence. The sequencer enables the step, which does its part in Enable
/// and reports its end through StopSequenceItem; the sequencer disables it before moving on.
/// </summary>
public abstract class SequenceItem : MonoBehaviour
{
    private GameObjectSequencer _sequencer;

    protected int SequenceId
    {
        get { return _sequencer.SequenceId; }
    }

    public void ItemEnable(GameObjectSequencer sequencer)
    {
        _sequencer = sequencer;
        Enable();
    }

    public void ItemDisable()
    {
        Disable();
    }

    protected abstract void Enable();

    protected abstract void Disable();

    protected void StopSequenceItem()
    {
        Events.Instance.Raise(new SequenceEvent
        {
            Event = SequenceEvent.EventType.SEQUENCE_ITEM_STOP,
            SequenceIdentifier = SequenceId,
            SequenceItem = this
        });
    }
}
