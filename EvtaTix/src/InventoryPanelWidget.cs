using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scrapbook of the social panel: its pages (TrophyTab) under a header that names the region
/// shown.
/// </summary>
public class InventoryPanelWidget : WidgetController
{
    [SerializeField]
    private Text _header;

    public void SetHeader(string header)
    {
        _header.text = header;
    }
}
