using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Finds the game's content by item id in the ItemEntry lists of its UIContentCollections. Ids match
/// whatever their case. An id without an entry, or an entry without a sprite, gives the fallback
/// sprite.
/// </summary>
public class ContentManager : SingletonGameObject<ContentManager>
{
    [SerializeField]
    private List<UIContentCollection> _contentCollections = null;
    [SerializeField]
    private Sprite _fallbackSprite = null;

    private Dictionary<string, ItemEntry> _itemsById;

    public Sprite GetSprite(string itemId)
    {
        bool fallback;
        return GetSprite(itemId, out fallback);
    }

    /// <summary>
    /// The item's sprite; fallback is true when the fallback sprite was returned instead.
    /// </summary>
    public Sprite GetSprite(string itemId, out bool fallback)
    {
        ItemEntry entry = GetEntry(itemId);
        fallback = entry == null || entry.ItemSprite == null;
        return fallback ? _fallbackSprite : entry.ItemSprite;
    }

    /// <summary>
    /// The item's name, localized; the id itself when the item has no entry or no name.
    /// </summary>
    public string GetLocalizedName(string itemId)
    {
        ItemEntry entry = GetEntry(itemId);
        if (entry == null || string.IsNullOrEmpty(entry.ItemName))
            return itemId;

        string localizedName = ScriptLocalization.Get(entry.ItemName);
        return string.IsNullOrEmpty(localizedName) ? entry.ItemName : localizedName;
    }

    private ItemEntry GetEntry(string itemId)
    {
        if (string.IsNullOrEmpty(itemId))
            return null;

        // Built on first use. For an id listed twice the first entry wins.
        if (_itemsById == null)
        {
            _itemsById = new Dictionary<string, ItemEntry>(StringComparer.OrdinalIgnoreCase);
            if (_contentCollections != null)
            {
                foreach (UIContentCollection collection in _contentCollections)
                {
                    if (collection == null || collection.ContentItems == null)
                        continue;

                    foreach (ItemEntry entry in collection.ContentItems)
                    {
                        if (entry != null && !string.IsNullOrEmpty(entry.ItemID) && !_itemsById.ContainsKey(entry.ItemID))
                            _itemsById.Add(entry.ItemID, entry);
                    }
                }
            }
        }

        ItemEntry found;
        return _itemsById.TryGetValue(itemId, out found) ? found : null;
    }
}
