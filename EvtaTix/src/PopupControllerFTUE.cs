/// <summary>
/// A popup of a tutorial step. Only its step closes it, so the back button leaves it open.
/// </summary>
public abstract class PopupControllerFTUE : PopupController
{
    protected override void HandleBackSoftButton()
    {
    }
}
