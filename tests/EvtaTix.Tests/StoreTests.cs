/*
 * Exercises purchases against the test server: booster packs paid with gold, gold packs through
 * device billing and the server's receipt check, lives regained over time and refilled with gold,
 * vehicle equipping, and a Life Lifter bought after topping up gold. The static flags
 * Billing.AppStoreBilling.PayPurchases and StoreHandler.PayReceipts set whether the device and the
 * server pay, and each test resets them in finally so other tests start unpaid. Balances are read
 * both from GameStoreData on the client and from the server's player inventory, so the two can be
 * compared.
 */
using EvtaTix.Match.Core;
using EvtaTix.Store;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class StoreTests : GameTest
{
    private static string Gold => EvtaTix.Constants.Constants.HardCurrencyItemID;

    [Fact]
    public void ABoosterPackIsBoughtWithGoldOnTheServerAndRefusedWhenGoldIsShort()
    {
        StartGame();
        GameStoreData store = GameStoreData.Instance;
        // Start-up gold of 30 arrives asynchronously, so the test waits for it before buying.
        RunUntil(() => store.GetItemBalance(Gold) == 30);
        Assert.Equal(1, store.GetItemBalance("SINGLE_BREAKER"));
        var player = Server.State.FindPlayer(GameManager.Instance.AuthManager.IdentityId);

        BoosterPurchasePopupController popup = UIManager.Instance.OpenPopup<BoosterPurchasePopupController>();
        popup.Init(BoosterType.PLUS_BREAKER);
        popup.OnPurchase();
        RunUntil(() => UIManager.Instance.PopupCount == 0);
        // 30 minus the pack's price leaves 16, so PLUS_BREAKER cost 14 gold.
        Assert.Equal(16, store.GetItemBalance(Gold));
        Assert.Equal(3, store.GetItemBalance("PLUS_BREAKER"));
        Assert.Equal(3, player.Inventory["PLUS_BREAKER"]);

        // Too little gold for the pack: the gold store opens, and nothing is asked of the server.
        popup = UIManager.Instance.OpenPopup<BoosterPurchasePopupController>();
        popup.Init(BoosterType.COLOR_BREAKER);
        popup.OnPurchase();
        // Cancelling the gold store that opened for the short balance leaves the booster popup as
        // the one open popup.
        Object.FindObjectOfType<StorePopupController>().OnCancel();
        RunUntil(() => UIManager.Instance.PopupCount == 1);
        // The server still holds 16, so no request went out.
        Assert.Equal(16, player.Inventory[Gold]);

        // The server has the last word: gold spent elsewhere makes it refuse, and the popup stays.
        popup.OnCancel();
        RunUntil(() => UIManager.Instance.PopupCount == 0);
        // Gold is zeroed only on the server, so the client still holds 16 and sends the request,
        // which the server refuses.
        player.Inventory[Gold] = 0;
        popup = UIManager.Instance.OpenPopup<BoosterPurchasePopupController>();
        popup.Init(BoosterType.SINGLE_BREAKER);
        popup.OnPurchase();
        Engine.Frames(60);
        // After the refusal the buy button is usable again, and SINGLE_BREAKER stays at the 1 it
        // started with.
        RunUntil(() => popup.GetComponentInChildren<UnityEngine.UI.Button>().interactable);
        Assert.Equal(1, UIManager.Instance.PopupCount);
        Assert.Equal(1, player.Inventory["SINGLE_BREAKER"]);
    }

    /// <summary>
    /// StoreOutcome counts the store popup's callbacks so tests can wait for each outcome.
    /// </summary>
    private sealed class StoreOutcome : StorePopupEventHandler
    {
        public int Canceled, Succeeded;
        public void StorePopupPurchaseCanceled() { Canceled++; }
        public void StorePopupPurchaseSucceeded() { Succeeded++; }
    }

    [Fact]
    public void AGoldPackThatBillingOrTheServersReceiptCheckLeavesUnpaidAddsNoGoldAndAPaidOneAddsItOnce()
    {
        StartGame();
        GameStoreData store = GameStoreData.Instance;
        RunUntil(() => store.GetItemBalance(Gold) == 30);
        var outcome = new StoreOutcome();

        UIManager.Instance.OpenPopup<StorePopupController>().Init(outcome, "test");
        Assert.Equal("0.99", Engine.Find("GameCanvas/StorePopupController/_listView/Container/DefaultItem0/_price").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(UnityEngine.EventSystems.EventSystem.SimulateClick(Engine.Find("GameCanvas/StorePopupController/_listView/Container/DefaultItem0/_buyButton")));
        // With billing unpaid, the purchase ends in a cancel and gold stays at 30.
        RunUntil(() => outcome.Canceled == 1);
        Assert.Equal(30, store.GetItemBalance(Gold));

        // Billing on the device answers paid, but the app store's check on the server pays no receipt.
        Billing.AppStoreBilling.PayPurchases = true;
        try
        {
            UIManager.Instance.OpenPopup<StorePopupController>().Init(outcome, "test");
            Assert.True(UnityEngine.EventSystems.EventSystem.SimulateClick(Engine.Find("GameCanvas/StorePopupController/_listView/Container/DefaultItem0/_buyButton")));
            RunUntil(() => outcome.Canceled == 2);
            // An unpaid receipt leaves the server's gold at 30 even though billing paid.
            Assert.Equal(30, Server.State.FindPlayer(GameManager.Instance.AuthManager.IdentityId).Inventory[Gold]);

            EvtaTix.GameServer.StoreHandler.PayReceipts = true;
            UIManager.Instance.OpenPopup<StorePopupController>().Init(outcome, "test");
            Assert.True(UnityEngine.EventSystems.EventSystem.SimulateClick(Engine.Find("GameCanvas/StorePopupController/_listView/Container/DefaultItem0/_buyButton")));
            RunUntil(() => outcome.Succeeded == 1);
        }
        finally
        {
            Billing.AppStoreBilling.PayPurchases = false;
            EvtaTix.GameServer.StoreHandler.PayReceipts = false;
        }
        // 130 = 30 + 100 from the one fully paid pack; the two earlier attempts added nothing.
        Assert.Equal(130, store.GetItemBalance(Gold));
        Assert.Equal(130, Server.State.FindPlayer(GameManager.Instance.AuthManager.IdentityId).Inventory[Gold]);
    }

    [Fact]
    public void LivesComeBackForTheTimeAwayAreSpentOnALossAndAreRefilledWithGold()
    {
        // 35 minutes away with 10 left on the 30-minute life clock: one life came back, 5 minutes to the next.
        PlayerPrefs.SetString("LAST_PLAYED_TIME", System.DateTime.UtcNow.AddMinutes(-35).Ticks.ToString());
        // Two lives were saved, and the clock string holds the time left to the next life.
        PlayerPrefs.SetString("PLAYER_LIVES", "{\"CurrentNumLives\":2}");
        EvtaTix.LocalDataCache.PlayerKeyValue.SetStringValue("CLOCK_LIVES", "00:10:00");
        StartGame();
        PlayerPersistenceManager player = PlayerPersistenceManager.Instance;
        Assert.Equal(3, player.PlayerLives.CurrentNumLives);
        string left = PlayerClockManager.GetFormattedTimeLeftForLives(player.PlayerLives.NextLifeTimeMillis);
        // Start-up takes some time, so the time left prints as 04: and not 05:.
        Assert.StartsWith("04:", left);

        // A failed level spends one life, 3 to 2.
        Events.Instance.Raise(new LevelEvent { Type = LevelEvent.EventType.Fail });
        Assert.Equal(2, player.PlayerLives.CurrentNumLives);

        RunUntil(() => GameStoreData.Instance.GetItemBalance(Gold) == 30);
        bool updated = false;
        Events.Instance.AddListener<PlayerLivesUpdatedEvent>(e => updated = true);
        player.RequestRefillAllLives();
        RunUntil(() => updated);
        Assert.True(player.HasMaxLives);
        // 30 − 18 = 12, the gold price of refilling all lives.
        Assert.Equal(18, GameStoreData.Instance.GetItemBalance(Gold));
    }

    [Fact]
    public void AnOwnedVehicleIsEquippedAndOneNotOwnedStaysLocked()
    {
        StartGame();
        // Waits until the owned CAR item is synced.
        RunUntil(() => GameStoreData.Instance.GetItemBalance("CAR") == 1);
        VehicleItemComponent car = UIManager.Instance.AddComponent<VehicleItemComponent>(GameCanvas.Instance.gameObject);
        car.Init("CAR");
        VehicleItemComponent train = UIManager.Instance.AddComponent<VehicleItemComponent>(GameCanvas.Instance.gameObject);
        train.Init("TRAIN");
        Assert.True(GameManager.Instance.DisplayInventoryManager.ItemHasTag("TRAIN", InventoryItem.Tag.VEHICLE));

        // Clicking the owned car equips it; clicking the train, which is not owned, leaves it
        // locked.
        car.OnClick();
        train.OnClick();

        Assert.Equal("CAR", PlayerPersistenceManager.Instance.PlayerProfile.EquippedVehicle);
        Assert.False(car.GetComponentInChildren<UnityEngine.UI.Button>().interactable);
        // Neither button can be pressed afterwards, and the train shows its lock.
        Assert.False(train.GetComponentInChildren<UnityEngine.UI.Button>().interactable);
        Assert.True(train.transform.Find("_vehicleLocked").gameObject.activeSelf);
    }

    [Fact]
    public void OutOfLivesTheLifeLifterIsBoughtWithGoldFromTheStoreAndItsLivesCloseTheRefill()
    {
        StartGame();
        RunUntil(() => GameStoreData.Instance.GetItemBalance(Gold) == 30);
        // Lives are set to zero so the refill popup opens with the player out of lives.
        PlayerPersistenceManager.Instance.PlayerLives.CurrentNumLives = 0;
        UIManager.Instance.OpenPopup<LifeRefillPopupController>().Init(true);
        Assert.Equal("Life Lifter: hold 3 more lives!", Object.FindObjectOfType<LifeLifterWidget>().GetComponentInChildren<UnityEngine.UI.Text>().text);
        Object.FindObjectOfType<LifeLifterWidget>().OnBuyButton();
        LifeLifterPopupController lifter = Object.FindObjectOfType<LifeLifterPopupController>();

        // 40 gold, 30 owned: the store opens, and billing leaves the purchase unpaid.
        lifter.OnConfirm();
        Object.FindObjectOfType<StorePopupController>().OnCancel();
        RunUntil(() => Object.FindObjectOfType<StorePopupController>() == null);
        // The unpaid gold purchase leaves no Life Lifter lives.
        Assert.Equal(0, PlayerPersistenceManager.Instance.PlayerLives.LifeLifterLives);

        // The second attempt reopens the store, this time with billing and the receipt both paid.
        lifter.OnConfirm();
        Billing.AppStoreBilling.PayPurchases = true;
        EvtaTix.GameServer.StoreHandler.PayReceipts = true;
        try
        {
            Assert.True(UnityEngine.EventSystems.EventSystem.SimulateClick(Engine.Find("GameCanvas/StorePopupController/_listView/Container/DefaultItem0/_buyButton")));
            RunUntil(() => Object.FindObjectOfType<LifeRefillPopupController>() == null && Object.FindObjectOfType<LifeLifterPopupController>() == null);
        }
        finally
        {
            Billing.AppStoreBilling.PayPurchases = false;
            EvtaTix.GameServer.StoreHandler.PayReceipts = false;
        }
        Assert.True(PlayerPersistenceManager.Instance.HasLifeLifter);
        Assert.Equal(3, PlayerPersistenceManager.Instance.PlayerLives.CurrentNumLives);
        // 30 + 100 − 40 = 90: the paid gold pack, less the Life Lifter's 40 gold.
        Assert.Equal(90, GameStoreData.Instance.GetItemBalance(Gold));
    }
}
