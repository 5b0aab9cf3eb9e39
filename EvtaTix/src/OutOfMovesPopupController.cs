/*
 * Shows the offer to buy extra moves when a board session runs out of moves. Init raises the
 * session's out-of-moves count and uses it to pick the moves bundle. It then fills in the bundle's
 * hard-currency cost, its rewards and the player's balance, starts the countdown and music, and
 * raises an OutOfMoves level event. Continuing either buys the bundle at once or goes through the
 * store popup, which reports back through the StorePopupEventHandler methods. A finished purchase
 * resumes the music and closes the popup, while giving up opens the lose popup.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using EvtaTix;
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using EvtaTix.Match.Core;
using EvtaTix.Store;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class OutOfMovesPopupController : PopupController, StorePopupEventHandler {
    /// <summary>
    /// Countdown start in seconds; UpdateCounter shows it counting down to zero.
    /// </summary>
    private const int CONTINUE_TIME = 15;

    [SerializeField] private Button _confirmButton;
    [SerializeField] private Button _giveUpButton;

    [SerializeField] private Text _currencyAmountText;
    [SerializeField] private Text _currencyBalanceText;
    [SerializeField] private Text _timerText;

    [SerializeField] private GameObject _widgetRoot;
    [SerializeField] private GridLayoutGroup _layout;

    [SerializeField] private AudioIdentifier[] _randomLoseAudioList;

    private BundleInfo _buyableItem;
    private int _counter;

    private int _levelId;
    private int _difficultyId;

    private float _enterTime;

    public override void Init()
    {
        // Incremented before the bundle lookup, so the first time a session runs out of moves the
        // lookup sees 1, the second time 2, and so on.
        BoardManager.Instance.CurrentSession.CurrentOutOfMovesCount++;
        _counter = CONTINUE_TIME;

        _levelId = BoardManager.Instance.CurrentSession.LevelId;
        _difficultyId = BoardManager.Instance.CurrentSession.Difficulty;

        string bundleId = GameStoreUtils.GetBundleIdForMovesPack(BoardManager.Instance.CurrentSession.CurrentOutOfMovesCount);
        _buyableItem = GameStoreData.Instance.GetBundleInfo(bundleId);

        // On either early return below, the timer, buttons, widgets, music, level event and
        // base.Init are all skipped.
        if (_buyableItem == null) {
            DebugLog.LogError("Could not find buyable item for id " + bundleId);
            return;
        }

        Dictionary<string, int> costMap = GameStoreUtils.GetCostMapForBundleId(_buyableItem.BundleId);

        if (!costMap.ContainsKey(Constants.HardCurrencyItemID)) {
            DebugLog.LogError("Cost map for retry bundle must be only hard currency");
            return;
        }

        int cost = costMap[Constants.HardCurrencyItemID];
        _currencyAmountText.text = cost + "";

        Dictionary<string, int> rewardMap = GameStoreUtils.GetRewardMapForVirtualItem(_buyableItem.BundleId);

        // One booster display per reward entry: the item id picks the sprite and the value is the
        // amount shown.
        foreach (var item in rewardMap) {
            BoosterDisplayComponent component = UIManager.Instance.AddComponent<BoosterDisplayComponent>(_layout.gameObject);
            component.Init(ContentManager.Instance.GetSprite(item.Key), item.Value);
        }

        Refresh();
        StartCoroutine(UpdateCounter());

        RegisterInteractableElements(_confirmButton, _giveUpButton);

        UIManager.Instance.AddWidget<AdsWidget>(_widgetRoot).Init();

        // Kept so OnMovesPurchased can subtract the time spent in this popup from the music loop
        // length.
        _enterTime = Time.time;
        float loopEndTime = AudioManager.Instance.GlobalMusicPlayer.GetMusicLength(AudioIdentifier.LEVEL_FAIL_M_PIECE) - Constants.CrossfadeTimeAmount;

        AudioManager.Instance.GlobalMusicPlayer.Play(AudioIdentifier.OUT_OF_MOVES_M_PIECE, true, null, loopEndTime); 
        if (_randomLoseAudioList.Length > 0) {
            int randomAudioIndex = RandomNumberManager.Instance.Range(0, _randomLoseAudioList.Length);
            AudioManager.Instance.PlaySound(_randomLoseAudioList[randomAudioIndex]);
        }

        Events.Instance.Raise(new LevelEvent() {
            LevelID = _levelId,
            DifficultyID = _difficultyId,
            Type = LevelEvent.EventType.OutOfMoves,
            MovesMade = BoardManager.Instance.CurrentSession.MovesMade,
            Bundle = _buyableItem
        });

        base.Init();
    }

    protected override void TransitionIn(PopupAnimationState state = PopupAnimationState.EnterPortrait)
    {
        base.TransitionIn(PopupAnimationState.OutofMoveEnter);
    }

    protected override void TransitionOut(PopupAnimationState state = PopupAnimationState.ExitPortrait)
    {
        base.TransitionOut(PopupAnimationState.OutofMoveExit);
    }

    /// <summary>
    /// Left empty so the back key, which PopupController.Update routes here, does nothing; the
    /// player must pick continue or give up.
    /// </summary>
    protected override void HandleBackSoftButton() { }

    protected override void ClosePopup(System.Action callback = null)
    {
        base.ClosePopup(callback);
    }

    public override void Refresh()
    {
        _currencyBalanceText.text = GameStoreData.Instance.GetItemBalance(Constants.HardCurrencyItemID) + "";

        base.Refresh();
    }

    public void OnContinuePlaying()
    {
        // Buttons stay disabled until the purchase fails, the store is canceled, or a store
        // purchase still leaves too little currency.
        SetInteractablesEnabled(false);

        if (_buyableItem.CanAfford()) {
            RequestPurchaseRetryBundle();
        } else {
            StorePopupController controller = UIManager.Instance.OpenPopup<StorePopupController>(null);
            // This popup is passed as the handler, so the store calls StorePopupPurchaseSucceeded
            // or StorePopupPurchaseCanceled afterwards.
            controller.Init(this, "lowfunds_outofmoves");
        }
    }

    private void RequestPurchaseRetryBundle()
    {
        PlayerPersistenceManager.Instance.RequestBuyMovesBundle(_buyableItem.BundleId, () => OnMovesPurchased(_buyableItem), OnTransactionError);
    }

    public void OnGiveup()
    {
        // Opens the lose popup with inSolvable false, so it shows the out-of-moves message; the
        // ids come from the last played level, not from the fields stored in Init.
        ClosePopup();

        int regionId = PlayerPersistenceManager.Instance.CurrentRegion.DataId;
        LevelInfo levelInfo = PlayerPersistenceManager.Instance.LastPlayedLevel;

        PostLevelLosePopupController controller = UIManager.Instance.OpenPopup<PostLevelLosePopupController>(null);
        controller.Init(regionId, levelInfo.LevelId, levelInfo.Difficulty, false);
    }

    /// <summary>
    /// Shows CONTINUE_TIME down to 0, one value per second. With 15 it shows sixteen values and
    /// plays fifteen ticks, since the first pass is silent. It only updates the text and ends one
    /// second after 0 is shown.
    /// </summary>
    private IEnumerator UpdateCounter()
    {
        bool firstAudioTickSkipped = false;
        while (_counter >= 0) {
            if (firstAudioTickSkipped) {
                AudioManager.Instance.PlaySound(AudioIdentifier.COUNTDOWN_TICK);
            } else {
                firstAudioTickSkipped = true;
            }

            _timerText.text = _counter + "";

            _counter--;
            yield return new WaitForSeconds(1f);
        }
    }

    private void OnMovesPurchased(BundleInfo purchaseBundle)
    {
        // Remaining loop time: a 30-second track, a 2-second crossfade and 10 seconds since the
        // popup opened give 30 - 2 - 10 = 18.
        float loopDuration = AudioManager.Instance.GlobalMusicPlayer.GetMusicLength(AudioIdentifier.LEVEL_FAIL_M_PIECE) - Constants.CrossfadeTimeAmount - (Time.time - _enterTime);
        AudioManager.Instance.GlobalMusicPlayer.UnPauseMusic(loopDuration);

        ClosePopup();

        Events.Instance.Raise(new LevelEvent() {
            LevelID = _levelId,
            DifficultyID = _difficultyId,
            Type = LevelEvent.EventType.MovePurchased,
            Bundle = purchaseBundle
        });
    }

    private void OnTransactionError()
    {
        SetInteractablesEnabled(true);

        ErrorPopupController controller = UIManager.Instance.OpenPopup<ErrorPopupController>(null);
        controller.Init(ScriptLocalization.Get("UI_Purchase_Error"), "Ok", null);
    }

    public void StorePopupPurchaseCanceled()
    {
        SetInteractablesEnabled(true);
    }

    /// <summary>
    /// The balance is refreshed first so the affordability check sees the currency just bought; if
    /// the player is still short, the buttons are enabled again for another try.
    /// </summary>
    public void StorePopupPurchaseSucceeded()
    {
        Refresh();

        if (_buyableItem.CanAfford()) {
            RequestPurchaseRetryBundle();
        } else {
            SetInteractablesEnabled(true);
        }
    }
}
