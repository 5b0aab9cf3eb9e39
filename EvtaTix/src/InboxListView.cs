/*
 * Hands each list entry to its row component's SetData, which does all rendering.
 */
using UIWidgets;

public class InboxListView : UIListViewCustom<InboxItemComponent, InboxItemDescription>
{
    protected override void SetData(InboxItemComponent component, InboxItemDescription item)
    {
        component.SetData(item);
    }
}
