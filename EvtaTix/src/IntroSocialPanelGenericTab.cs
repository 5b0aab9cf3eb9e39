/// <summary>
/// Fixes IntroSocialPanelTab to HUDIndicatorController and overrides the tab-selected hook with
/// nothing.
/// </summary>
public class IntroSocialPanelGenericTab : IntroSocialPanelTab<HUDIndicatorController>
{
    protected override void OnSocialPanelTabSelected()
    {
    }
}
