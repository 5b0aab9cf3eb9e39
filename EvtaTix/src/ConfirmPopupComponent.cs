/*
 * Holds the inspector-assigned parts of a confirmation popup and exposes them as read-only
 * properties: the container for child content, the localized message, the confirm button and its
 * localized label, and the enter and exit animation states. It has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class ConfirmPopupComponent : MonoBehaviour
{
    #region INSPECTOR FIELDS

    [SerializeField]
    private Transform _parentForChildren;

    [SerializeField]
    private Localize _localizedMessage;

    [SerializeField]
    private Button _confirmButton;

    [SerializeField]
    private Localize _localizedButton;

    /// <summary>
    /// The enter and exit states default to portrait, and a prefab can override either one in the
    /// inspector.
    /// </summary>
    [SerializeField]
    private PopupAnimationState _popupAnimationEnter = PopupAnimationState.EnterPortrait;

    [SerializeField]
    private PopupAnimationState _popupAnimationExit = PopupAnimationState.ExitPortrait;

    #endregion

    public Transform ParentForChildren            { get { return _parentForChildren; } }
    public Localize  LocalizedMessage             { get { return _localizedMessage; } }
    public Button    ConfirmButton                { get { return _confirmButton; } }
    public Localize  LocalizedButton              { get { return _localizedButton; } }
    public PopupAnimationState AnimationEnterState{ get { return _popupAnimationEnter; } }
    public PopupAnimationState AnimationExitState {get { return _popupAnimationExit; } }
}
