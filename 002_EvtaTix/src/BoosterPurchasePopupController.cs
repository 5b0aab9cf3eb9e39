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
public class BoosterPurchasePopupController : PopupController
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
    /// otherwise, or when the server refuses, the popup stays open.
    /// </summary>
    public void OnPurchase()
    {
        if (!GameStoreData.Instance.CanAffordBundle(_bundleId))
        {
            DebugLog.LogWarning("Cannot afford booster pack " + _bundleId);
            return;
        }

        SetInteractablesEnabled(false);
        PlayerPersistenceManager.Instance.RequestBundle(_bundleId, () => ClosePopup(), () => SetInteractablesEnabled(true));
    }
}
