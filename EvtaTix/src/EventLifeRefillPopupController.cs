/*
 * Sells the guild event life refill for gold. Init reads the refill bundle, shows its gold price
 * and listens for lives updates and transaction errors until OnDestroy. Confirming asks
 * GuildManager for the bundle, or opens the store with this popup as its handler when the player
 * can't afford it. Any lives update closes the popup; a transaction error re-enables the button
 * and shows an error.
 */
using EvtaTix.Constants;
using EvtaTix.Store;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers full event lives for gold when a guild event level is lost with none left; with too
/// little gold the store opens first. Full lives close it.
/// </summary>
public class EventLifeRefillPopupController : PopupController, StorePopupEventHandler
{
    [SerializeField] private Text _priceText;
    [SerializeField] private Button _buyButton;

    private BundleInfo _refillBundle;

    public override void Init()
    {
        _refillBundle = GameStoreData.Instance.GetBundleInfo(Constants.RefillEventLivesBundleId);
        _priceText.text = _refillBundle.CostMap[Constants.HardCurrencyItemID].ToString();
        Events.Instance.AddListener<GuildLivesUpdatedEvent>(OnLivesUpdated);
        Events.Instance.AddListener<TransactionErrorEvent>(OnTransactionError);
        RegisterInteractableElements(_buyButton);
        base.Init();
    }

    public void OnConfirmRefill()
    {
        // The button stays disabled until an outcome arrives: a lives update closes the popup,
        // while an error, a cancelled store or still too little gold re-enables it.
        SetInteractablesEnabled(false);
        if (_refillBundle.CanAfford(0))
        {
            GameManager.Instance.GuildManager.RequestRefillLivesBundle();
        }
        else
        {
            UIManager.Instance.OpenPopup<StorePopupController>().Init(this, "lowfund_eventlives");
        }
    }

    private void OnLivesUpdated(GuildLivesUpdatedEvent msg)
    {
        ClosePopup();
    }

    private void OnTransactionError(TransactionErrorEvent msg)
    {
        SetInteractablesEnabled(true);
        UIManager.Instance.OpenPopup<ErrorPopupController>().Init(ScriptLocalization.Get("UI_Purchase_Error"), ScriptLocalization.Get("Okay"));
    }

    public void StorePopupPurchaseCanceled()
    {
        SetInteractablesEnabled(true);
    }

    public void StorePopupPurchaseSucceeded()
    {
        // Gold bought in the store may still fall short of the refill, so affordability is checked
        // again.
        if (_refillBundle.CanAfford(0))
        {
            GameManager.Instance.GuildManager.RequestRefillLivesBundle();
        }
        else
        {
            SetInteractablesEnabled(true);
        }
    }

    public override void OnDestroy()
    {
        Events.Instance.RemoveListener<GuildLivesUpdatedEvent>(OnLivesUpdated);
        Events.Instance.RemoveListener<TransactionErrorEvent>(OnTransactionError);
        base.OnDestroy();
    }
}
