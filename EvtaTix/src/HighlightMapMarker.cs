using I2.Loc;
using UnityEngine;

/// <summary>
/// A tutorial step that brings the camera to a marker of the map and opens a message popup of type
/// T about it; the step stops when the player closes the popup.
/// </summary>
public abstract class HighlightMapMarker<T> : SequenceItemUI where T : GenericMessagePopupController
{
    [SerializeField]
    private int _markerId;

    [SerializeField]
    private string _messageTerm;

    private T _popup;

    protected override void Enable()
    {
        SingletonGameObject<MapController>.Instance.MoveCameraToMarkerId(_markerId);
        _popup = SingletonGameObject<UIManager>.Instance.OpenPopup<T>(null, true);
        _popup.Init(ScriptLocalization.Get(_messageTerm));
        Events.Instance.AddListener<PopupEvent>(OnPopupEvent);
    }

    protected override void Disable()
    {
        Events.Instance.RemoveListener<PopupEvent>(OnPopupEvent);
    }

    private void OnPopupEvent(PopupEvent evt)
    {
        if (evt.PopupController == _popup && evt.Type == PopupEvent.EventType.ClosePopup)
        {
            StopSequenceItem();
        }
    }
}
