using UnityEngine;
using EvtaTix.Match.Core;

/// <summary>
/// Disable the scrim that blacks out the board. Useful after adding a board.
/// Prevents player from seeing boards start-up and confusing them.
/// </summary>
public class BoardScrimDisable : SequenceItem {
    /// <summary>
    /// This finishes at once. The scrim is disabled, then the item stops itself in the same call.
    /// </summary>
    protected override void Enable() {
        SingletonGameObject<ScrimController>.Instance.DisableScrim (true);
        StopSequenceItem ();
    }

    protected override void Disable() {
    }
}
