using UnityEngine;

/// <summary>
/// A tutorial step that shows UI. A sequencer told to skip the UI leaves out the skippable ones.
/// </summary>
public abstract class SequenceItemUI : SequenceItem
{
    [SerializeField]
    private bool _skippable;

    public bool Skippable
    {
        get { return _skippable; }
    }
}
