/// <summary>
/// Fixes HighlightMapMarker's type argument to GenericMessagePopupController and adds no members of
/// its own.
/// </summary>
public class HighlightMapMarkerGeneric : HighlightMapMarker<GenericMessagePopupController>
{
}
