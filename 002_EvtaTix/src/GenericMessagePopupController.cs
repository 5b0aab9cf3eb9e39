using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a message that the player dismisses with its button or the back button.
/// </summary>
public class GenericMessagePopupController : PopupController
{
    [SerializeField]
    private Text _messageText;

    [SerializeField]
    private Button _okButton;

    public void Init(string message)
    {
        _messageText.text = message;
        _okButton.onClick.AddListener(OnCancel);
        base.Init();
    }
}
