/**
 * @brief This class defines an data structure that holds all the information 
 * that describes an item
 */

using System;
using EvtaTix.Enumerations;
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

[Serializable]
public class ItemEntry
{
    /// <summary>
    /// Merge appends entries as they are, so the same ItemID can appear more than once after
    /// merging.
    /// </summary>
    public string ItemID;                           //!< Unique Item Identifier
    public string ItemName;                         //!< Readable Item Name

    /// <summary>
    /// Any of these references can be left unset in the asset, so readers must expect null.
    /// </summary>
    public Sprite ItemSprite;                       //!< 2D Image
    public AudioIdentifier AudioID;                 //!< Primary Audio
    public AudioIdentifier SecondaryAudioID;        //!< Secondary Audio
    public GameObject Model;                        //!< 3D Model
}
