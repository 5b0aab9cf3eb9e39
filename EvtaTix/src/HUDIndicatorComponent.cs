/*
 * Gives read-only access to the inspector-assigned parts of a HUD indicator: a banner, a localized
 * header, message and exit label, an indicator object, a dialog box and an exit button. Every
 * member is a getter over a serialized field, and the component has no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Component for displaying an indicator.
/// </summary>
public class HUDIndicatorComponent : MonoBehaviour
{
    #region INSPECTOR FIELDS

    [SerializeField]
    private GameObject _banner;

    [SerializeField]
    private Localize _localizedHeader;

    [SerializeField]
    private Localize _localizedMessage;

    [SerializeField]
    private GameObject _indicator;

    [SerializeField]
    private GameObject _dialogBox;

    [SerializeField]
    private Button _exitButton;

    [SerializeField]
    private Localize _localizedExitString;

    #endregion

    #region PUBLIC PROPERTIES

    public GameObject Banner { get { return _banner; } }
    public Localize  LocalizedHeader { get { return _localizedHeader; } }
    public Localize LocalizedMessage { get { return _localizedMessage; } }
    public GameObject Indicator{ get { return _indicator; } }
    public GameObject DialogBox { get { return _dialogBox; } }
    public Button ExitButton { get { return _exitButton; } }
    public Localize LocalizedExitString { get { return _localizedExitString; } }

    #endregion
}
