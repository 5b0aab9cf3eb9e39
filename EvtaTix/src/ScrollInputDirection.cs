/// <summary>
/// Which way a flippable page is swiped: up and down in portrait, sideways in landscape.
/// </summary>
public enum ScrollInputDirection
{
    Vertical,
    Horizontal,
}
