/*
 * Shows a building the player owns, with its localized title, its large completed photo and a
 * fun-fact widget holding its description. Callers use Init(BuildableMarkerData), which stores the
 * data and then runs the parameterless Init. The widget type and the enter and exit animations
 * follow the screen orientation and are rebuilt when it changes.
 */
using I2.Loc;
using EvtaTix;
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class OwnedBuildablePopupController : PopupController {
#pragma warning disable 649
    [SerializeField] private Button _closeButton;
    [SerializeField] private Text _titleText;
    [SerializeField] private Image _photo;
    [SerializeField] private GameObject _widgetRoot;
#pragma warning restore 649

    private static readonly string COMPLETE_SUFFIX = "_COMPLETE_LARGE";

    private FunFactWidget _funFactWidget;
    private BuildableMarkerData _buildableMarkerData;

    public override void Init()
    {
        RegisterInteractableElements(_closeButton);
        _titleText.text = ScriptLocalization.Get(_buildableMarkerData.LocalizedNameKey);

        // The sprite key is the item name plus the suffix, so an item named Tower loads
        // Tower_COMPLETE_LARGE.
        _photo.sprite = ContentManager.Instance.GetSprite(_buildableMarkerData.BuildableItemName + COMPLETE_SUFFIX);

        InitFunFactWidget();

        base.Init();
    }

    private void InitFunFactWidget()
    {
        // Portrait and landscape use different widget types; both are filled with the same
        // localized description.
        if (_currentOrientation == ScreenOrientation.Portrait) {
            _funFactWidget = UIManager.Instance.AddWidget<FunFactWidget>(_widgetRoot);
        } else {
            _funFactWidget = UIManager.Instance.AddWidget<FunFactWidgetLandscape>(_widgetRoot);
        }

        _funFactWidget.Init(ScriptLocalization.Get(_buildableMarkerData.LocalizedDescriptionKey));
    }


    /// <summary>
    /// This must be the entry point, because the parameterless Init reads _buildableMarkerData
    /// without a null check. Null data is logged and setup is skipped.
    /// </summary>
    public void Init(BuildableMarkerData buildableMarkerData)
    {
        _buildableMarkerData = buildableMarkerData;

        if (_buildableMarkerData == null) {
            DebugLog.LogError("No buildableMarkerData in OwnedBuildablePopupController");
            return;
        }

        Init();
    }

    protected override void TransitionIn(PopupAnimationState state = PopupAnimationState.EnterPortrait)
    {
        if (_currentOrientation == ScreenOrientation.Portrait) {
            base.TransitionIn(PopupAnimationState.EnterPortraitWithWidgets);
        } else {
            base.TransitionIn(PopupAnimationState.EnterLandscapeWithWidgets);
        }
    }

    protected override void TransitionOut(PopupAnimationState state = PopupAnimationState.ExitPortrait)
    {
        if (_currentOrientation == ScreenOrientation.Portrait) {
            base.TransitionOut(PopupAnimationState.ExitPortraitWithWidgets);
        } else {
            base.TransitionOut(PopupAnimationState.ExitLandscapeWithWidgets);
        }
    }

    /// <summary>
    /// Replays the enter trigger for the new orientation, then removes the old widget and adds one
    /// of the matching type with the same description.
    /// </summary>
    protected override void OnOrientationChanged()
    {
        if (_currentOrientation == ScreenOrientation.Portrait) {
            _animator.SetTrigger(PopupAnimationState.EnterPortraitWithWidgets.ToString());
        } else {
            _animator.SetTrigger(PopupAnimationState.EnterLandscapeWithWidgets.ToString());
        }

        UIManager.Instance.RemoveWidget(_funFactWidget);
        InitFunFactWidget();
    }
}
