/// <summary>
/// Fixes ConfirmDialog's type argument to ConfirmPopupController and adds no members of its own.
/// </summary>
public class GenericConfirmDialog : ConfirmDialog<ConfirmPopupController>
{
}
