/// <summary>
/// Covers the screen while a request is under way; the back button does not close it, only its
/// owner does.
/// </summary>
public class ProcessingPopupController : PopupController
{
    protected override void HandleBackSoftButton()
    {
    }
}
