using UnityEngine;

/// <summary>
/// Used to pause the sequence until the board scroll has been completed.
/// </summary>
public class BoardScrollWaitItem : SequenceItem {
	protected override void Enable() {
		// The item stays active until the multi-board scroll finishes. Any other board state
		// events are ignored.
		Events.Instance.AddListener<BoardStateEvent>(BoardStateEventHandler, false);
	}

	/// <summary>
	/// The listener has to be removed here, or a later scroll would stop an item that has already
	/// finished.
	/// </summary>
	protected override void Disable() {
		Events.Instance.RemoveListener<BoardStateEvent>(BoardStateEventHandler);
	}

	private void BoardStateEventHandler(BoardStateEvent msg) {
		if(msg.Event == BoardStateEvent.StateEvent.MULTI_BOARD_DONE_SCROLLING) {
			StopSequenceItem ();
		}
	}
}
