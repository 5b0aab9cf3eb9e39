using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup that shows a message, opened by HighlightMapMarker.
/// </summary>
public class GenericMessagePopupController : PopupController
{
    [SerializeField]
    private Text _messageText;

    public void Init(string message)
    {
        base.Init();
        _messageText.text = message;
    }
}
