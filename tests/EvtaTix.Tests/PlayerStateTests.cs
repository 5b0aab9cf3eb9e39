/*
 * Checks player state that outlives a run and the store's pricing rules. It covers progress and
 * the sound setting surviving an engine reset, an item shortfall priced in gold at the cheapest
 * bundle rate, and a request made before sign-in.
 */
using System.Collections.Generic;
using EvtaTix.Enumerations;
using EvtaTix.Match.Core;
using EvtaTix.Store;
using EvtaTix.TransactionServer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class PlayerStateTests : GameTest
{
    [Fact]
    public void ProgressAndSettingsAreKeptPerDifficultyAcrossRuns()
    {
        StartGame();
        PlayerPersistenceManager player = PlayerPersistenceManager.Instance;
        Assert.False(player.HasPlayerMadeAnyProgress());
        Assert.Equal(101, player.LastPlayedLevel.LevelId);

        player.ReportLevelCompleted(101, 2);
        player.SoundDisabled = true;
        // Prefs are saved before the reset so the next run reads them back.
        PlayerPrefs.Save();
        Engine.Reset();
        StartGame();
        player = PlayerPersistenceManager.Instance;

        Assert.True(player.HasPlayerMadeAnyProgress());
        Assert.True(player.HasPlayerCompletedLevelAtDifficulty(101, 2));
        // Completion is kept per difficulty, so difficulty 2 does not count as difficulty 1.
        Assert.False(player.HasPlayerCompletedLevelAtDifficulty(101, 1));
        Assert.False(player.HasPlayerCompletedLevel(102));
        Assert.True(player.SoundDisabled);
        // The saved sound setting pauses the audio listener on the next run.
        Assert.True(AudioListener.pause);
    }

    [Fact]
    public void ShortfallsAreBoughtWithHardCurrencyAtTheCheapestRate()
    {
        StartGame();
        GameStoreData store = GameStoreData.Instance;
        string gold = EvtaTix.Constants.Constants.HardCurrencyItemID;
        store.RegisterItem(gold);
        store.RegisterItem("TICKET");
        store.RegisterBundle(new BundleInfo("TICKETS_SMALL", BundleInfo.BundleType.Default, new Dictionary<string, int> { { gold, 10 } }, new Dictionary<string, int> { { "TICKET", 3 } }));
        store.RegisterBundle(new BundleInfo("TICKETS_BIG", BundleInfo.BundleType.Default, new Dictionary<string, int> { { gold, 25 } }, new Dictionary<string, int> { { "TICKET", 10 } }));
        store.RegisterBundle(new BundleInfo("RIDE", BundleInfo.BundleType.Default, new Dictionary<string, int> { { "TICKET", 5 } }, new Dictionary<string, int>()));
        store.SetItemBalance("TICKET", 1);
        store.SetItemBalance(gold, 20);

        // Four tickets are short, 5 needed with 1 owned, and the big bundle's rate of 25 gold for
        // 10 tickets prices them at 10. The small bundle's 10 for 3 costs more per ticket.
        Assert.Equal(10, StoreManager.Instance.GetHardCurrencyEquivalenceForItem("TICKET", 4));
        // An item that no bundle gives has no price and returns int.MaxValue.
        Assert.Equal(int.MaxValue, StoreManager.Instance.GetHardCurrencyEquivalenceForItem("UNSOLD", 1));
        // 9 gold falls short of the 10 that the ticket shortfall costs, and 10 covers it.
        Assert.False(store.CanAffordBundle("RIDE", 9));
        Assert.True(store.ApplyBundle("RIDE", 10));

        Assert.Equal(0, store.GetItemBalance("TICKET"));
        // The ride used the one ticket and the bought ones, leaving 0 tickets and 10 of the 20
        // gold.
        Assert.Equal(10, store.GetItemBalance(gold));
    }

    [Fact]
    public void RequestsWaitForAnIdentity()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(EvtaTix.Player.Scenes.Startup);
        Engine.Frame();
        Assert.False(GameManager.Instance.AuthManager.Authenticated);
        TransactionResult result = null;

        // Sent while not yet signed in; the callback stores any answer.
        PlayerTransactionManager.Instance.SendFacebookData("Alex", "1", new List<string>(), r => result = r);
        RunUntil(() => GameManager.Instance.AuthManager.Authenticated);
        Engine.Frames(30);

        // No answer has come for the earlier request even 30 frames after sign-in.
        Assert.Null(result);
    }
}
