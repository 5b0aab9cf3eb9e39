using EvtaTix.Store;

/// <summary>
/// The tags of the items that the game shows (displayable, vehicle...). GameManager holds one. The
/// store catalogue that gives items their tags is not in the build, so no item has a tag.
/// </summary>
public class DisplayInventoryManager
{
    public bool ItemHasTag(string itemId, InventoryItem.Tag tag)
    {
        return false;
    }
}
