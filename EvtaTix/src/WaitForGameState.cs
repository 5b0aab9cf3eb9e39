/*
 * Keeps a sequence step running until the match board changes into a chosen state. Enable
 * subscribes to board events, each STATE_CHANGED is checked against the core type mapped from the
 * serialized enum, and Disable unsubscribes.
 */
using UnityEngine;

public class WaitForGameState : SequenceItem {

  enum State { Unstable, Stable, Matchable, Swapping, Boosting, Preparation, Matching, Success, Fail, End };

  #region Unity

  [SerializeField]
  private State StateToWaitFor;
  #endregion

  private void BoardStateEventHandler(BoardStateEvent msg)
  {
    // Compares by exact type, so a state class derived from the target does not match.
    if (msg.Event == BoardStateEvent.StateEvent.STATE_CHANGED && msg.CurrentStateType == GetType(StateToWaitFor))
    {
      StopSequenceItem();
    }
  }

  private System.Type GetType(State state)
  {
    // Each enum member maps to the same-named class in EvtaTix.Match.Core, so a new member needs
    // its own case here.
    switch (state)
    {
      case State.Unstable:
        return typeof(EvtaTix.Match.Core.Unstable);
      case State.Stable:
        return typeof(EvtaTix.Match.Core.Stable);
      case State.Matchable:
        return typeof(EvtaTix.Match.Core.Matchable);
      case State.Swapping:
        return typeof(EvtaTix.Match.Core.Swapping);
      case State.Boosting:
        return typeof(EvtaTix.Match.Core.Boosting);
      case State.Preparation:
        return typeof(EvtaTix.Match.Core.Preparation);
      case State.Matching:
        return typeof(EvtaTix.Match.Core.Matching);
      case State.Success:
        return typeof(EvtaTix.Match.Core.Success);
      case State.Fail:
        return typeof(EvtaTix.Match.Core.Fail);
      case State.End:
        return typeof(EvtaTix.Match.Core.End);
    }
    // Reached only for a value outside the enum's members, such as a cast integer like (State)10.
    EvtaTix.Utilities.DebugLog.LogError("Unknown State: " + state.ToString());
    return null;
  }

  #region Unity

  protected override void Enable()
  {
    Events.Instance.AddListener<BoardStateEvent>(BoardStateEventHandler);
  }

  protected override void Disable()
  {
    Events.Instance.RemoveListener<BoardStateEvent>(BoardStateEventHandler);
  }

  #endregion
}
