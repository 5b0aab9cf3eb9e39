/*
 * Store list items: StoreItemListView passes each StoreItemDescription to a StoreItemComponent.
 * The component shows the icon, title and price and keeps the currency pack id for later reads.
 */
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

public class StoreItemComponent : ListViewItem {
    [SerializeField] Image _icon;
    [SerializeField] Text _title;
    [SerializeField] Text _price;
    [SerializeField] Button _buyButton;

    public Image Icon {
        get {
            return _icon;
        }
    }

    public Text Title {
        get {
            return _title;
        }
    }

    public Text Price {
        get {
            return _price;
        }
    }

    /// <summary>
    /// Set only by SetData with a non-null item, so a card cleared with null keeps its last id.
    /// </summary>
    public string CurrencyPackItemId { get; private set; }

    public Button BuyButton {
        get {
            return _buyButton;
        }
        set {
            _buyButton = value;
        }
    }

    /// <summary>
    /// A null item blanks title and price but leaves the icon and CurrencyPackItemId as they were.
    /// </summary>
    public void SetData(StoreItemDescription item) {
        if (item == null) {
            _title.text = string.Empty;
            _price.text = string.Empty;
            return;
        }

        _title.text = item.Title;
        _price.text = string.Format("{0:N2}", item.Price);
        _icon.sprite = item.Icon;
        CurrencyPackItemId = item.CurrencyPackItemId;
    }
}

/// <summary>
/// Equality compares Title only. GetHashCode needs Title to be non-null.
/// </summary>
[System.Serializable]
public class StoreItemDescription {
    public Sprite Icon { get; set; }
    public string Title { get; set; }
    public string Price { get; set; }
    public string CurrencyPackItemId { get; set; }

    public override int GetHashCode() {
        return Title.GetHashCode();
    }

    public override bool Equals(object obj) {
        var x = obj as StoreItemDescription;
        if (x == null) {
            return false;
        }

        return Title == x.Title;
    }
}

public class StoreItemListView : UIListViewCustom<StoreItemComponent, StoreItemDescription> {
    protected override void SetData(StoreItemComponent component, StoreItemDescription item) {
        component.SetData(item);
    }
}
