/*
 * Ends the whole sequence when the current board session's difficulty is above the configured
 * maximum; a difficulty equal to the maximum lets the sequence continue to its next item.
 */
using UnityEngine;

public class CheckBoardSessionDifficulty : SequenceItem {

    [SerializeField]
    private int _maxDifficultyLevel;

    protected override void Enable()
    {
        if(SingletonGameObject<EvtaTix.Match.Core.BoardManager>.Instance.CurrentSession.Difficulty > _maxDifficultyLevel)
        {
            Events.Instance.Raise(new SequenceEvent()
            {
                Event = SequenceEvent.EventType.SEQUENCE_TERMINATE,
                SequenceIdentifier = SequenceId
            });
        }
        else
        {
            StopSequenceItem();
        }
    }

    protected override void Disable()
    {
    }
}
