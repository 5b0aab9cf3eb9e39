/// <summary>
/// The last light of the HUD's board indicator: it stands for the last board.
/// </summary>
public class FinalIndicatorComponent : ScrollIndicatorComponent
{
}
