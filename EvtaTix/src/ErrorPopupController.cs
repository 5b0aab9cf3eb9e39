using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an error message with one button; the button closes the popup and then runs its action.
/// </summary>
public class ErrorPopupController : PopupController
{
    [SerializeField]
    private Text _messageText;

    [SerializeField]
    private Text _buttonText;

    [SerializeField]
    private Button _button;

    private Action _buttonAction;

    public void Init(string message, string buttonLabel, Action buttonAction = null)
    {
        _messageText.text = message;
        _buttonText.text = buttonLabel;
        _buttonAction = buttonAction;
        _button.onClick.AddListener(OnButtonClicked);
        base.Init();
    }

    public void OnButtonClicked()
    {
        ClosePopup(_buttonAction);
    }

    public override void OnCancel()
    {
        OnButtonClicked();
    }
}
