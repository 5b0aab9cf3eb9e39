using EvtaTix.Store;
using I2.Loc;
using UnityEngine;

/// <summary>
/// The gold store: the gold packs with their prices. A buy goes through app-store billing; bought
/// gold closes the store with success, and an unpaid purchase or a close with cancel, for the
/// handler that opened it.
/// </summary>
public class StorePopupController : PopupController
{
    [SerializeField] private StoreItemListView _listView;

    private StorePopupEventHandler _handler;

    public void Init(StorePopupEventHandler handler, string placement)
    {
        _handler = handler;
        MetricsMap["placement"] = placement;
        foreach (BundleInfo pack in GameStoreData.Instance.GetBundlesWithTag(BundleInfo.BundleType.HardCurrency))
        {
            int index = _listView.Add(new StoreItemDescription
            {
                Title = ScriptLocalization.Get(pack.BundleId),
                Price = StoreManager.Instance.GetPrice(pack.BundleId),
                Icon = ContentManager.Instance.GetSprite(pack.BundleId),
                CurrencyPackItemId = pack.BundleId
            });
            StoreItemComponent item = _listView.GetItem(index);
            item.BuyButton.onClick.AddListener(() => OnBuy(item.CurrencyPackItemId));
        }
        base.Init();
    }

    private void OnBuy(string packId)
    {
        SetInteractablesEnabled(false);
        StoreManager.Instance.PurchaseGold(packId, (bool bought) =>
        {
            ClosePopup(() =>
            {
                if (bought)
                    _handler.StorePopupPurchaseSucceeded();
                else
                    _handler.StorePopupPurchaseCanceled();
            });
        });
    }

    public override void OnCancel()
    {
        ClosePopup(_handler.StorePopupPurchaseCanceled);
    }
}
