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
        RunUntil(() => store.GetItemBalance(Gold) == 30);
        Assert.Equal(1, store.GetItemBalance("SINGLE_BREAKER"));
        var player = Server.State.FindPlayer(GameManager.Instance.AuthManager.IdentityId);

        BoosterPurchasePopupController popup = UIManager.Instance.OpenPopup<BoosterPurchasePopupController>();
        popup.Init(BoosterType.PLUS_BREAKER);
        popup.OnPurchase();
        RunUntil(() => UIManager.Instance.PopupCount == 0);
        Assert.Equal(16, store.GetItemBalance(Gold));
        Assert.Equal(3, store.GetItemBalance("PLUS_BREAKER"));
        Assert.Equal(3, player.Inventory["PLUS_BREAKER"]);

        // Too little gold for the pack: the popup stays open and nothing is asked of the server.
        popup = UIManager.Instance.OpenPopup<BoosterPurchasePopupController>();
        popup.Init(BoosterType.COLOR_BREAKER);
        popup.OnPurchase();
        Engine.Frames(30);
        Assert.Equal(1, UIManager.Instance.PopupCount);
        Assert.Equal(16, player.Inventory[Gold]);

        // The server has the last word: gold spent elsewhere makes it refuse, and the popup stays.
        popup.OnCancel();
        RunUntil(() => UIManager.Instance.PopupCount == 0);
        player.Inventory[Gold] = 0;
        popup = UIManager.Instance.OpenPopup<BoosterPurchasePopupController>();
        popup.Init(BoosterType.SINGLE_BREAKER);
        popup.OnPurchase();
        Engine.Frames(60);
        RunUntil(() => popup.GetComponentInChildren<UnityEngine.UI.Button>().interactable);
        Assert.Equal(1, UIManager.Instance.PopupCount);
        Assert.Equal(1, player.Inventory["SINGLE_BREAKER"]);
    }
}
