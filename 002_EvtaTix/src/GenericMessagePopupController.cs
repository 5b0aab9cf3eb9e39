/// <summary>
/// A popup that shows a message, opened by HighlightMapMarker.
/// </summary>
public class GenericMessagePopupController : PopupController
{
}
