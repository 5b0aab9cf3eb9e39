using System.Collections.Generic;
using UnityEngine;

/**
 * @brief ItemEntry and UIContentCollection define the data structure used to hold the information
 * associated to each item:
 *
 * Item ID - unique identifier associated to the item this structure is holding
 * Item Name - a readable name of the item, typically meant to be used in the user interface
 * Item Sprite - A reference to a 2D image asset (i.e. icon) that can be used to reference/represent the item
 * Audio ID - If this item represents data that may need to be associated to audio assets
 * the audio below identifies the primary asset (typically the item specific asset), the application
 * audio framework will identify what to play and when
 * Secondary Audio ID - If there is a secondary audio asset for this data, typically used for the
 * 'sound' portion of a button press
 * Model - A reference to a 3D asset model that can be used to represent this item within the application
 */

/**
  @brief The UIContentCollection object holds information for each item within the application.
 * While many of the items do not have all of the data defined this allows additional information to
 * be easily added
 */

public class UIContentCollection : ScriptableObject
{
    /// <summary>
    /// These lists are filled in the asset. All four must be non-null on both collections before
    /// Merge, since AddRange is called on each.
    /// </summary>
    public List<ItemEntry> ContentItems;
    public List<PopupController> PopupPrefabs;
    public List<WidgetController> WidgetPrefabs;
    public List<ComponentController> ComponentPrefabs;

    /// <summary>
    /// Appends the other collection's four lists in order, with no duplicate check. The source
    /// collection is left unchanged.
    /// </summary>
    public void Merge(UIContentCollection collection)
    {
        ContentItems.AddRange(collection.ContentItems);
        PopupPrefabs.AddRange(collection.PopupPrefabs);
        WidgetPrefabs.AddRange(collection.WidgetPrefabs);
        ComponentPrefabs.AddRange(collection.ComponentPrefabs);
    }
}
