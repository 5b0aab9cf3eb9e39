/*
 * Offers to refill the player's lives for hard currency or to ask friends for lives, and counts
 * down to the next life when lives are needed. Init(bool) subscribes to lives updates, shows the
 * refill price, picks the countdown or full-lives panel, and may add a life lifter widget. Whether
 * that widget exists, together with the screen orientation, decides the enter, exit and
 * orientation-change animations. The refill path follows the store flow: buy directly if
 * affordable, else open the store and check again after a purchase. The ask path requests a
 * Facebook login when needed before handing over to the friend picker in ask mode.
 */
using System.Collections;
using I2.Loc;
using EvtaTix.Constants;
using EvtaTix.Store;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class
	LifeRefillPopupController : PopupController, StorePopupEventHandler
{
	[SerializeField] private Text _timerText;
	[SerializeField] private Text _buttonPriceText;
	[SerializeField] private Button _buyButton;
	[SerializeField] private Button _requestButton;
	[SerializeField] private Button _closeButton;
	[SerializeField] private GameObject _widgetRoot;
	[SerializeField] private GameObject _fullLivesPanel;
	[SerializeField] private GameObject _countdownPanel;
	private int _refillCost;
	private BundleInfo _refillBundle;
	private LifeLifterWidget _lifeLifterWidget;

	public void Init(bool needsLives)
	{
		// This listener stays for the popup's whole life and is removed only in OnDestroy. Any
		// lives update that leaves at least one life closes the popup, not only one caused by a
		// refill here.
		Events.Instance.AddListener<PlayerLivesUpdatedEvent>(OnPlayerLivesUpdated);
		_refillBundle =
			GameStoreData.Instance.GetBundleInfo(Constants.RefillLivesBundleId);
		// The cost is kept only for the label; affordability is checked through the bundle itself.
		_refillCost = _refillBundle.CostMap[Constants.HardCurrencyItemID];
		_buttonPriceText.text = _refillCost.ToString();

		RegisterInteractableElements(_buyButton, _requestButton, _closeButton);
		InitWidget();
		if (needsLives)
		{
			_countdownPanel.SetActive(true);
			_fullLivesPanel.SetActive(false);
			// Runs only in the countdown case and refreshes every 0.1 seconds. As a Unity
			// coroutine it stops when this object is disabled or destroyed.
			StartCoroutine(UpdateRefillClock());
		}
		else
		{
			_countdownPanel.SetActive(false);
			_fullLivesPanel.SetActive(true);
		}

		base.Init();
	}

	private IEnumerator UpdateRefillClock()
	{
		while (true)
		{
			// At max lives the last shown text is kept rather than cleared.
			if (!SingletonGameObject<PlayerPersistenceManager>.Instance.HasMaxLives)
			{
				_timerText.text = PlayerClockManager.GetFormattedTimeLeftForLives(
					SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerLives
						.NextLifeTimeMillis);
			}

			yield return new WaitForSeconds(.1f);
		}
	}

	private void InitWidget()
	{
		// if the player has life lifter, there's no reason to show the life lifter widget
		bool canOfferLifeLifter =
			!SingletonGameObject<PlayerPersistenceManager>.Instance.HasLifeLifter &&
			!SingletonGameObject<GameManager>.Instance.FeatureGates.IsFeatureDisabled(
				FeatureGates.FeatureType.LIFE_LIFTER_PURCHASE);
		// A null widget is the signal that the transition and orientation methods use to choose
		// the plain portrait animations.
		if (!canOfferLifeLifter)
		{
			_lifeLifterWidget = null;
			return;
		}
		if (_currentOrientation == ScreenOrientation.Portrait)
		{
			_lifeLifterWidget =
				SingletonGameObject<UIManager>.Instance.AddWidget<LifeLifterWidget>(
					_widgetRoot);
		}
		else
		{
			// The landscape widget is stored in the same LifeLifterWidget field that the other
			// methods check.
			_lifeLifterWidget =
				SingletonGameObject<UIManager>.Instance.AddWidget<LifeLifterWidgetLandscape>(
					_widgetRoot);
		}

		_lifeLifterWidget.Init();
	}

	protected override void TransitionIn(PopupAnimationState state = PopupAnimationState.EnterPortrait)
	{
		// The requested state is ignored and derived instead, e.g. a widget in landscape gives
		// EnterLandscapeWithWidgets.
		if (_lifeLifterWidget == null)
		{
			base.TransitionIn(PopupAnimationState.EnterPortrait);
		}
		else if (_currentOrientation == ScreenOrientation.Portrait)
		{
			base.TransitionIn(PopupAnimationState.EnterPortraitWithWidgets);
		}
		else
		{
			base.TransitionIn(PopupAnimationState.EnterLandscapeWithWidgets);
		}
	}

	protected override void TransitionOut(PopupAnimationState state = PopupAnimationState.ExitPortrait)
	{
		// Picks the exit animation by the same rule as TransitionIn.
		if (_lifeLifterWidget == null)
		{
			base.TransitionOut(PopupAnimationState.ExitPortrait);
		}
		else if (_currentOrientation == ScreenOrientation.Portrait)
		{
			base.TransitionOut(PopupAnimationState.ExitPortraitWithWidgets);
		}
		else
		{
			base.TransitionOut(PopupAnimationState.ExitLandscapeWithWidgets);
		}
	}

	protected override void OnOrientationChanged()
	{
		// only make changes if there's a widget
		if (_lifeLifterWidget == null)
		{
			return;
		}
		// Moves the animator to the with-widgets state for the new orientation.
		if (_currentOrientation == ScreenOrientation.Portrait)
		{
			_animator.SetTrigger(PopupAnimationState.EnterPortraitWithWidgets.ToString());
		}
		else
		{
			_animator.SetTrigger(PopupAnimationState.EnterLandscapeWithWidgets.ToString());
		}

		// The old widget is dropped and a new one is built, so its layout matches the new
		// orientation.
		SingletonGameObject<UIManager>.Instance.RemoveWidget(_lifeLifterWidget);
		InitWidget();
	}

	public void OnConfirmRefill()
	{
		SetInteractablesEnabled(false);
		// make sure this bundle purchase can be afforded
		if (_refillBundle.CanAfford(0))
		{
			RequestRefillLivesBundle();
		}
		else
		{
			SingletonGameObject<UIManager>.Instance.OpenPopup<StorePopupController>()
				.Init(this, "lowfund_extralives");
		}
	}

	public void OnConfirmAsk()
	{
		// When not logged in, a login is requested and the popup waits for the completion event
		// instead of closing.
		if (!SingletonGameObject<GameManager>.Instance.AuthManager.IsFacebookLoggedIn)
		{
			Events.Instance.AddListener<AuthEvent>(OnLogin);
			Events.Instance.Raise(new AuthEvent
			{
				EventType = AuthEvent.Type.FBLoginRequested
			});
			return;
		}

		// OpenMFS is handed to ClosePopup as its callback.
		ClosePopup(OpenMFS);
	}

	private void OnLogin(AuthEvent msg)
	{
		// Any other auth event is ignored and keeps the listener registered. The listener is
		// removed only on completion.
		if (msg.EventType != AuthEvent.Type.FBLoginRequestComplete)
		{
			return;
		}

		Events.Instance.RemoveListener<AuthEvent>(OnLogin);
		ClosePopup(OpenMFS);
	}

	private void OpenMFS()
	{
		SingletonGameObject<UIManager>.Instance.OpenPopup<MFSController>()
			.Init(RequestType.Ask);
	}

	private void RequestRefillLivesBundle()
	{
		// The error listener is added per request, while success is detected by the lives listener
		// added in Init.
		Events.Instance.AddListener<TransactionErrorEvent>(OnTransactionError);
		SingletonGameObject<PlayerPersistenceManager>.Instance.RequestRefillAllLives();
	}

	private void OnPlayerLivesUpdated(PlayerLivesUpdatedEvent msg)
	{
		if (SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerLives.CurrentNumLives > 0)
		{
			ClosePopup(null);
		}
	}

	private void OnTransactionError(TransactionErrorEvent e)
	{
		SetInteractablesEnabled(true);
		SingletonGameObject<UIManager>.Instance.OpenPopup<ErrorPopupController>()
			.Init(ScriptLocalization.Get("UI_Purchase_Error"), ScriptLocalization.Get("Okay"));
	}

	public void StorePopupPurchaseCanceled()
	{
		SetInteractablesEnabled(true);
	}

	public void StorePopupPurchaseSucceeded()
	{
		// Buying currency may still not cover the refill. In that case the buttons are unlocked
		// instead of buying.
		if (_refillBundle.CanAfford(0))
		{
			RequestRefillLivesBundle();
		}
		else
		{
			SetInteractablesEnabled(true);
		}
	}

	public override void OnDestroy()
	{
		// Removes all three listeners, including the login listener left behind when a login never
		// completed.
		Events.Instance.RemoveListener<TransactionErrorEvent>(OnTransactionError);
		Events.Instance.RemoveListener<AuthEvent>(OnLogin);
		Events.Instance.RemoveListener<PlayerLivesUpdatedEvent>(OnPlayerLivesUpdated);
		base.OnDestroy();
	}
}
