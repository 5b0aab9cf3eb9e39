using EvtaTix.Constants;
using EvtaTix.Match.Core;
using EvtaTix.Match.UI;
using EvtaTix.Store;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers a pack of a booster the player has none of, for hard currency.
/// </summary>
public class BoosterPurchasePopupController : PopupController, StorePopupEventHandler
{
    [SerializeField] private BoosterImageComponent _boosterImage;
    [SerializeField] private Text _costText;
    [SerializeField] private Button _purchaseButton;

    private string _bundleId;

    public BoosterType Booster { get; private set; }

    public void Init(BoosterType type)
    {
        Booster = type;
        _bundleId = GameStoreUtils.GetBundleIdForBoosterPack(type);
        _boosterImage.SetImage(type);

        int cost;
        _costText.text = GameStoreUtils.GetCostMapForBundleId(_bundleId).TryGetValue(Constants.HardCurrencyItemID, out cost) ? cost.ToString() : string.Empty;
        RegisterInteractableElements(_purchaseButton);
        base.Init();
    }

    /// <summary>
    /// Buys the pack on the server when the player can afford it and closes once it is bought;
    /// short of gold it opens the gold store. When the server refuses, the popup stays open.
    /// </summary>
    public void OnPurchase()
    {
        SetInteractablesEnabled(false);
        if (!GameStoreData.Instance.CanAffordBundle(_bundleId))
        {
            SingletonGameObject<UIManager>.Instance.OpenPopup<StorePopupController>().Init(this, "lowfund_booster");
            return;
        }

        PlayerPersistenceManager.Instance.RequestBundle(_bundleId, () => ClosePopup(), () => SetInteractablesEnabled(true));
    }

    public void StorePopupPurchaseCanceled()
    {
        SetInteractablesEnabled(true);
    }

    /// <summary>
    /// Gold bought in the store may still be short of the pack, so it is checked again.
    /// </summary>
    public void StorePopupPurchaseSucceeded()
    {
        if (GameStoreData.Instance.CanAffordBundle(_bundleId))
        {
            OnPurchase();
        }
        else
        {
            SetInteractablesEnabled(true);
        }
    }
}
