/*
 * Fills a list tile from a TileViewItem record; a null item clears the picture, the name and the
 * checkmark.
 */
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

public class TileViewComponent : ListViewItem {

    [SerializeField]
    public Image Picture;

    [SerializeField]
    public Text PlayerName;

    [SerializeField]
    public Toggle Checkmark;

    public bool SetNativeSize = true;

    public void SetData(TileViewItem item) {
        if (item == null) {
            Picture.sprite = null;
            PlayerName.text = string.Empty;
            Checkmark.isOn = false;
        } else {
            Picture.sprite = item.Icon;
            PlayerName.text = item.Name;
            Checkmark.isOn = item.IsSelected;
        }

        // Native sizing happens after the sprite is assigned, and a missing sprite makes the image
        // transparent instead of a plain coloured block.
        if (SetNativeSize) {
            Picture.SetNativeSize();
        }
        Picture.color = (Picture.sprite == null) ? Color.clear : Color.white;
    }
}

/// <summary>
/// Plain serializable data for one tile: its icon, display name, identifier and selection state.
/// </summary>
[System.Serializable]
public class TileViewItem {

    [SerializeField]
    public Sprite Icon;

    [SerializeField]
    public string Name;

    [SerializeField]
    public string ID;

    [SerializeField]
    public bool IsSelected;
}
