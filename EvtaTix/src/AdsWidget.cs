/// <summary>
/// Stand-in for the ad service's offer widget (ads are not rebuilt here): it shows no ad, and the
/// popup around it goes on as without one.
/// </summary>
public class AdsWidget : WidgetController
{
}
