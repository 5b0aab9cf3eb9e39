using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Opens a confirm popup of type T with the message term set in the inspector and invokes
/// OnConfirmed when the player confirms.
/// </summary>
public abstract class ConfirmDialog<T> : MonoBehaviour where T : ConfirmPopupController
{
    [SerializeField]
    private string _messageTerm;

    [SerializeField]
    private UnityEvent _onConfirmed;

    public void Open()
    {
        UIManager.Instance.OpenPopup<T>(null, true).Init(_messageTerm, _onConfirmed.Invoke);
    }
}
