using UIWidgets;

/// <summary>
/// The friend picker's tile list: each TileViewItem fills its TileViewComponent.
/// </summary>
public class TileView : TileView<TileViewComponent, TileViewItem>
{
    protected override void SetData(TileViewComponent component, TileViewItem item)
    {
        component.SetData(item);
    }
}
