/*
 * Sells the life lifter bundle for hard currency. Init shows its price and registers the buttons.
 * OnConfirm locks the buttons and either requests the purchase or, when the player can't afford
 * it, opens the store popup with this controller as its handler. After a store purchase the
 * affordability check runs again. The result arrives as events: a transaction error unlocks the
 * buttons and shows an error popup, while a lives update closes the popup if life lifter lives are
 * now above zero.
 */
using I2.Loc;
using EvtaTix.Constants;
using EvtaTix.Store;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class LifeLifterPopupController : PopupController, StorePopupEventHandler
{
	[SerializeField] private Button _buyButton;
	[SerializeField] private Button _cancelButton;
	[SerializeField] private Text _priceText;
	private BundleInfo _lifeLifterBundle;

	void StorePopupEventHandler.StorePopupPurchaseCanceled()
	{
		SetInteractablesEnabled(true);
	}

	void StorePopupEventHandler.StorePopupPurchaseSucceeded()
	{
		// Buying currency may still leave too little for the bundle. In that case the buttons are
		// unlocked rather than reopening the store.
		if (_lifeLifterBundle.CanAfford(0))
		{
			RequestBuyLifeLifterBundle();
		}
		else
		{
			SetInteractablesEnabled(true);
		}
	}

	public override void Init()
	{
		_lifeLifterBundle =
			GameStoreData.Instance.GetBundleInfo(Constants.LifeLifterBundleId);
		// Only the hard-currency entry of the bundle's cost map is shown as the price.
		var price = _lifeLifterBundle.CostMap[Constants.HardCurrencyItemID];
		_priceText.text = price.ToString();
		// Registering both buttons lets SetInteractablesEnabled lock and unlock them around a
		// purchase.
		RegisterInteractableElements(_buyButton, _cancelButton);
		base.Init();
	}

	public void OnConfirm()
	{
		// The buttons stay locked until a store-popup callback, an error or a lives update
		// releases them.
		SetInteractablesEnabled(false);
		// make sure this bundle purchase can be afforded
		if (_lifeLifterBundle.CanAfford(0))
		{
			RequestBuyLifeLifterBundle();
		}
		else
		{
			SingletonGameObject<UIManager>.Instance.OpenPopup<StorePopupController>()
				.Init(this, "lowfund_lifelifter");
		}
	}

	private void RequestBuyLifeLifterBundle()
	{
		// add listener for error case
		Events.Instance.AddListener<TransactionErrorEvent>(OnTransactionError);
		// add listener for success case
		Events.Instance.AddListener<PlayerLivesUpdatedEvent>(OnPlayerLivesUpdated);
		// make backend purchase request
		SingletonGameObject<PlayerPersistenceManager>.Instance.RequestBuyLifeLifter();
	}

	private void OnTransactionError(TransactionErrorEvent e)
	{
		SetInteractablesEnabled(true);
		SingletonGameObject<UIManager>.Instance.OpenPopup<ErrorPopupController>()
			.Init(ScriptLocalization.Get("UI_Purchase_Error"), ScriptLocalization.Get("Okay"));
	}

	private void OnPlayerLivesUpdated(PlayerLivesUpdatedEvent msg)
	{
		// remove listeners
		Events.Instance.RemoveListener<TransactionErrorEvent>(OnTransactionError);
		Events.Instance.RemoveListener<PlayerLivesUpdatedEvent>(OnPlayerLivesUpdated);
		// sanity check that life lifter purchase was successful
		if (SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerLives.LifeLifterLives >
		    0)
		{
			// A positive life lifter count is taken as proof of the purchase. Otherwise the
			// buttons are released so the player can try again.
			ClosePopup(null);
		}
		else
		{
			SetInteractablesEnabled(true);
		}
	}

	public override void OnDestroy()
	{
		// Removes both listeners in case the popup is destroyed while a purchase request is still
		// pending.
		Events.Instance.RemoveListener<TransactionErrorEvent>(OnTransactionError);
		Events.Instance.RemoveListener<PlayerLivesUpdatedEvent>(OnPlayerLivesUpdated);
		base.OnDestroy();
	}
}
