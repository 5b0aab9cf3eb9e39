/// <summary>
/// The fun fact widget laid out for landscape.
/// </summary>
public class FunFactWidgetLandscape : FunFactWidget
{
}
