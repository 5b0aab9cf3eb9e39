/// <summary>
/// The confirm popup that the guild screens open for role changes.
/// </summary>
public class ConfirmationPopupController : ConfirmPopupController
{
}
