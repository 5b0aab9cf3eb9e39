/*
 * Shows the game-mode hint for a level marker while the marker is enabled, and blocks sequence
 * input while the hint is open. SetEnabled stores the level whose profile supplies the mode name
 * at touch start. SetDisabled only prevents new hints.
 */
using EvtaTix.Match.Core;
using UnityEngine;

public class LevelMarkerForceTouchHandler : ForceTouchHandler {

    private bool _levelMarkerEnabled = false;
    private int _levelId;
    private static readonly string GAME_MODE_KEY_PREFIX = "GAME_MODE_";

    public void SetEnabled(int levelId) {
        _levelMarkerEnabled = true;
        _levelId = levelId;
    }

    public void SetDisabled() {
        _levelMarkerEnabled = false;
    }

    protected override void HandleForceTouchStart()
    {
        // Returning before the base call leaves _isStarted false, so the matching touch end does
        // nothing, including raising the unblock event.
        if (!_levelMarkerEnabled)
        {
            return;
        }
        SingleLevelProfile statsProfile = SingletonGameObject<LevelManager>.Instance.GetLevelProfile(_levelId);
        // The key is the prefix followed by the upper-cased GameMode name of the level's game
        // type.
        _hintTextKey = GAME_MODE_KEY_PREFIX + System.Enum.GetName(typeof(GameMode), statsProfile.GameType).ToUpper();
        Events.Instance.Raise(new SequenceEvent()
        {
            Event = SequenceEvent.EventType.SEQUENCE_ITEM_BLOCK_INPUT
        });
        base.HandleForceTouchStart();
    }

    protected override void HandleForceTouchEnd() {
        // A hint that this handler started is ended even if the marker was disabled meanwhile.
        if (!_isStarted)
        {
            return;
        }
        Events.Instance.Raise(new SequenceEvent()
        {
            Event = SequenceEvent.EventType.SEQUENCE_ITEM_UNBLOCK_INPUT
        });
        base.HandleForceTouchEnd();
    }

    protected override void SetHintPosition()
    {
        Vector3 markerPos = Camera.main.WorldToViewportPoint(transform.position);
        // Viewport coordinates from 0 to 1 become canvas-centred units, with the hint one popup
        // height above the marker; with a canvas height of 8 and viewport y of 0.8, y is 2.4 + 2.5
        // = 4.9.
        Vector3 viewPortPosition = new Vector3(_canvasWidth * (markerPos.x - 0.5f), _canvasHeight * (markerPos.y - 0.5f) + _hintPopupHeight, 0);
        if(viewPortPosition.y + (_hintPopupHeight/2) > (_canvasHeight/2))
        {
            // In that example the top edge, 4.9 + 1.25, passes 4, so subtracting two heights puts
            // the hint one height below the marker, at -0.1.
            viewPortPosition -= new Vector3(0, (2 * _hintPopupHeight), 0);
        }
        if(viewPortPosition.x + (_hintPopupWidth/2) > (_canvasWidth/2))
        {
            viewPortPosition -= new Vector3((_hintPopupWidth/2), 0, 0);
        }
        if (viewPortPosition.x - (_hintPopupWidth / 2) < (-_canvasWidth / 2))
        {
            viewPortPosition += new Vector3((_hintPopupWidth / 2), 0, 0);
        }

        _hintObj.transform.position = viewPortPosition;
    }
}
