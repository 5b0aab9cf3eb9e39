/*
 * Shows a localized force-touch hint for a booster button and disables the booster buttons while
 * the hint is open. SetBoosterType chooses the hint text key that the base class looks up when the
 * popup opens. The overridden start and end hooks run the base popup logic first, then raise HUD
 * events to disable or re-enable the buttons.
 */
using EvtaTix.Match.Core;
using UnityEngine;

public class BoosterForceTouchHandler : ForceTouchHandler {

    private static readonly string BOOSTER_PREFIX = "3D_Booster_";

    public void SetBoosterType(BoosterType type)
    {
        // Each booster maps to a prefixed key such as 3D_Booster_RowBreaker; SINGLE_BREAKER and
        // any unlisted value share the SingleBreaker key.
        switch (type)
        {
            case BoosterType.COLOR_BREAKER:
                _hintTextKey = BOOSTER_PREFIX + "ColorBreaker";
                break;
            case BoosterType.ROW_BREAKER:
                _hintTextKey = BOOSTER_PREFIX + "RowBreaker";
                break;
            case BoosterType.COLUMN_BREAKER:
                _hintTextKey = BOOSTER_PREFIX + "ColumnBreaker";
                break;
            case BoosterType.PLUS_BREAKER:
                _hintTextKey = BOOSTER_PREFIX + "PlusBreaker";
                break;
            case BoosterType.FREE_SWAP:
                _hintTextKey = BOOSTER_PREFIX + "FreeSwap";
                break;
            case BoosterType.SINGLE_BREAKER:
            default:
                _hintTextKey = BOOSTER_PREFIX + "SingleBreaker";
                break;
        }
    }

    protected override void HandleForceTouchStart()
    {
        base.HandleForceTouchStart();
        Events.Instance.Raise(new BoardHUDUpdateEvent()
        {
            Event = BoardHUDUpdateEvent.UpdateEvent.DISABLE_BOOSTER_BUTTONS
        });
    }
    protected override void HandleForceTouchEnd()
    {
        base.HandleForceTouchEnd();
        Events.Instance.Raise(new BoardHUDUpdateEvent()
        {
            Event = BoardHUDUpdateEvent.UpdateEvent.ENABLE_BOOSTER_BUTTONS
        });
    }

    protected override void SetHintPosition()
    {
        var orientation = SingletonGameObject<GameCanvas>.Instance.CurrentOrientation;
        // The base class calls this only after the hint parent and canvas sizes are set; canvas
        // positions run from minus to plus half the canvas size.
        if (orientation == ScreenOrientation.LandscapeLeft)
        {
            //Show on bottom
            _hintObj.transform.position = transform.position + new Vector3(-_hintPopupWidth, 0, 0);
            // If the popup's top edge would pass the top of the canvas, it is lowered by half its
            // height.
            if(_hintObj.transform.position.y + (_hintPopupHeight / 2) > (_canvasHeight/2))
            {
                _hintObj.transform.position = _hintObj.transform.position - new Vector3(0, _hintPopupHeight / 2, 0);
            }
        }
        else
        {
            //Show above
            _hintObj.transform.position = transform.position + new Vector3(0, _hintPopupHeight, 0);
            // The hint moves left by half its width when its right edge would leave the canvas;
            // with a canvas width of 10 and x at 3.5, 3.5 + 2.25 > 5, so x becomes 1.25.
            if(_hintObj.transform.position.x + (_hintPopupWidth / 2) > (_canvasWidth/2))
            {
                _hintObj.transform.position = _hintObj.transform.position - new Vector3(_hintPopupWidth / 2, 0, 0);
            }
        }
    }
}
