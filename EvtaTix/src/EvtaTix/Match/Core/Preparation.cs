/*
 * Holds the board until sequence items stop pausing preparation, then moves to Matchable. A
 * SequenceEvent pause sets a waiting flag and an unpause clears it. Each reason check changes
 * state once the flag is clear.
 */
using EvtaTix.Match.Core;
using Prime31.StateKit;
using EvtaTix.Constants;

namespace EvtaTix.Match.Core
{
    public class Preparation : SKState<BoardManager> 
    {
        private bool _waitingForPreparations = false;
        
        public override void begin()
        {
            // The flag is reset on each entry so a pause from an earlier visit cannot block this
            // one.
            _waitingForPreparations = false;
            Events.Instance.AddListener<SequenceEvent>(SequenceEventHandler);
        }
        
        public override void reason()
        {
            
            // If no pause event has arrived, the change happens on the first reason call.
            if (!_waitingForPreparations)
            {
                _machine.changeState<Matchable>();
            }
        }

        public override void update(float deltaTime)
        {
            
        }

        public override void end()
        {
            Events.Instance.RemoveListener<SequenceEvent>(SequenceEventHandler);
        }
        
        private void SequenceEventHandler (SequenceEvent msg) 
        {
            switch (msg.Event) 
            {
                case SequenceEvent.EventType.SEQUENCE_ITEM_PREPARATION_STATE_PAUSE:
                    _waitingForPreparations = true;
                    break;
                
                case SequenceEvent.EventType.SEQUENCE_ITEM_PREPARATION_STATE_UNPAUSE:
                    _waitingForPreparations = false;
                    break;
            }
        }
    }
}
