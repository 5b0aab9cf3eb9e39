/*
 * Shows a photo of a building; tapping it takes the player to that building's marker on the map,
 * in the current region or after loading another region's map.
 */
using EvtaTix.Constants;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class PolaroidPopupController : PopupController {
#pragma warning disable 649
    [SerializeField] private Image _photo;
    [SerializeField] private Text _buildableName;
    [SerializeField] private Button _travelButton;
#pragma warning restore 649

    private static readonly string COMPLETE_SUFFIX = "_COMPLETE_LARGE";
    private int _buildableMarkerId, _regionId;

    public void Init(int markerId, int regionId, string buildableName, string contentKey)
    {
        this._buildableMarkerId = markerId;
        this._regionId = regionId;

        _buildableName.text = buildableName;
        // The sprite key is contentKey with _COMPLETE_LARGE appended.
        _photo.sprite = ContentManager.Instance.GetSprite(contentKey + COMPLETE_SUFFIX);

        Init();
    }

    /// <summary>
    /// From another region, the marker id is stored and that region's map is loaded. In the current
    /// region the camera moves to the marker, and if that call returns false the popup and the
    /// social panel stay open.
    /// </summary>
    public void OnClick()
    {
        if (PlayerPersistenceManager.Instance.CurrentRegion.DataId != _regionId) {
            PlayerPersistenceManager.Instance.MarkerId = _buildableMarkerId;
            GameSceneManager.Instance.LoadMapSceneIfAvailable(_regionId);
            ClosePopup();

            return;
        }

        bool centerDone = MapController.Instance.MoveCameraToMarkerId(_buildableMarkerId, 2f);

        if (!centerDone) {
            return;
        }

        ClosePopup();
        SocialPanelController.Instance.ClosePanel();
    }

    protected override void TransitionIn(PopupAnimationState state = PopupAnimationState.EnterPortrait)
    {
        base.TransitionIn(PopupAnimationState.PolaroidEnter);
    }

    protected override void TransitionOut(PopupAnimationState state = PopupAnimationState.ExitPortrait)
    {
        base.TransitionOut(PopupAnimationState.PolaroidExit);
    }
}
