using System;
using UnityEngine;

/// <summary>
/// A message with a confirm button, laid out by its ConfirmPopupComponent; confirming closes the
/// popup and then runs the confirm action, cancelling runs the cancel action.
/// </summary>
public class ConfirmPopupController : PopupController
{
    [SerializeField]
    private ConfirmPopupComponent _component;

    private Action _onConfirm;
    private Action _onCancel;

    public void Init(string message, Action onConfirm, Action onCancel = null)
    {
        _component.LocalizedMessage.SetTerm(message);
        _onConfirm = onConfirm;
        _onCancel = onCancel;
        _component.ConfirmButton.onClick.AddListener(OnConfirm);
        base.Init();
    }

    public void OnConfirm()
    {
        ClosePopup(_onConfirm);
    }

    public override void OnCancel()
    {
        ClosePopup(_onCancel);
    }

    protected override void TransitionIn(PopupAnimationState state = PopupAnimationState.EnterPortrait)
    {
        base.TransitionIn(_component.AnimationEnterState);
    }

    protected override void TransitionOut(PopupAnimationState state = PopupAnimationState.ExitPortrait)
    {
        base.TransitionOut(_component.AnimationExitState);
    }
}
