/*
 * Shows a force-touch hint over a board piece only when a board manager exists and its board is in
 * the Matchable state. The hint goes above the piece, or below it when there is no room above.
 */
using UnityEngine;

public class PieceForceTouchHandler : ForceTouchHandler {

    protected override void HandleForceTouchStart()
    {
        if(!SingletonGameObject<EvtaTix.Match.Core.BoardManager>.Exists || !SingletonGameObject<EvtaTix.Match.Core.BoardManager>.Instance.IsBoardInState<EvtaTix.Match.Core.Matchable>())
        {
            return;
        }
        base.HandleForceTouchStart();
    }

    protected override void SetHintPosition()
    {
        _hintObj.transform.position = transform.position + new Vector3(0, _hintPopupHeight, 0);
        if (_hintObj.transform.position.y + (_hintPopupHeight / 2) > (_canvasHeight / 2))
        {
            //Show below
            _hintObj.transform.position = transform.position - new Vector3(0, _hintPopupHeight, 0);
        }
        // These two horizontal checks move the hint half its width inward when either side edge
        // would leave the centred canvas.
        if (_hintObj.transform.position.x + (_hintPopupWidth / 2) > (_canvasWidth / 2))
        {
            _hintObj.transform.position = _hintObj.transform.position - new Vector3(_hintPopupWidth / 2, 0, 0);
        }
        if (_hintObj.transform.position.x - (_hintPopupWidth / 2) < (-_canvasWidth / 2))
        {
            _hintObj.transform.position = _hintObj.transform.position + new Vector3(_hintPopupWidth / 2, 0, 0);
        }
    }
}
