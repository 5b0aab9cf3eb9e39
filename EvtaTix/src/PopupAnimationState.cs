/// <summary>
/// Popup animator states; each name is also the trigger that enters it.
/// </summary>
public enum PopupAnimationState
{
    Init,
    EnterPortrait,
    ExitPortrait,
    EnterPortraitWithWidgets,
    ExitPortraitWithWidgets,
    EnterLandscapeWithWidgets,
    ExitLandscapeWithWidgets,
    OutofMoveEnter,
    OutofMoveExit,
    PolaroidEnter,
    PolaroidExit,
}
