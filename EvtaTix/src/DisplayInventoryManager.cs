using System.Collections.Generic;
using EvtaTix.Store;

/// <summary>
/// The tags of the items that the game shows (displayable, vehicle...), from the store catalogue.
/// GameManager holds one.
/// </summary>
public class DisplayInventoryManager
{
    private readonly Dictionary<string, List<InventoryItem.Tag>> _tagsByItemId = new Dictionary<string, List<InventoryItem.Tag>>();

    public void SetTags(string itemId, List<InventoryItem.Tag> tags)
    {
        _tagsByItemId[itemId.ToUpper()] = tags;
    }

    public bool ItemHasTag(string itemId, InventoryItem.Tag tag)
    {
        List<InventoryItem.Tag> tags;
        return _tagsByItemId.TryGetValue(itemId.ToUpper(), out tags) && tags.Contains(tag);
    }
}
