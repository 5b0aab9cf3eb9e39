/*
 * Shows an end-of-game message by setting the term on its serialized Localize component, and
 * closes through the base popup.
 */
using UnityEngine;

public class EndGameMessagePopupController : PopupControllerFTUE {
    [SerializeField]
    private I2.Loc.Localize _localizedMessage;

    public void Setup(string localizationTerm) {
        // Setup does nothing when no Localize component is assigned.
        if (_localizedMessage != null) {
            _localizedMessage.SetTerm(localizationTerm);
        }
    }

    public void CloseMessagePopup(System.Action closePopupCallback) {
        ClosePopup(closePopupCallback);
    }
}
