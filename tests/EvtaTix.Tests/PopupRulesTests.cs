/*
 * Checks UIManager's popup stack: Escape closes only the topmost popup and never the processing
 * popup, and ClosePopupsOfType removes only popups of the named type. A region id with no data is
 * refused and leaves the player in region 1, while a known id loads that region's map scene.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class PopupRulesTests : GameTest
{
    [Fact]
    public void TheBackKeyClosesOnlyTheTopPopupAndNeverTheProcessingOne()
    {
        StartGame();
        UIManager ui = UIManager.Instance;
        ProcessingPopupController processing = ui.OpenPopup<ProcessingPopupController>();
        processing.Init();
        ErrorPopupController error = ui.OpenPopup<ErrorPopupController>();
        error.Init("Oops", "OK");
        Assert.False(ui.IsPopupOnTop(processing));

        Engine.PressKey(KeyCode.Escape);
        // The wait uses Unity's overloaded null check, which turns true once the error popup's
        // object is destroyed, because closing it takes some frames.
        RunUntil(() => !error);
        Assert.Equal(1, ui.PopupCount);
        Assert.True(ui.IsPopupOnTop(processing));

        Engine.PressKey(KeyCode.Escape);
        // Three frames give the second Escape press time to act, so the count staying at one shows
        // the processing popup ignored it.
        Engine.Frames(3);
        Assert.Equal(1, ui.PopupCount);

        ui.ClosePopupsOfType<ErrorPopupController>();
        Assert.Equal(1, ui.PopupCount);
        ui.ClosePopupsOfType<ProcessingPopupController>();
        Assert.Equal(0, ui.PopupCount);
    }

    [Fact]
    public void AnUnknownRegionLeavesThePlayerWhereTheyAre()
    {
        StartGame();

        Assert.False(GameSceneManager.Instance.LoadMapSceneIfAvailable(99));
        Assert.Equal(1, PlayerPersistenceManager.Instance.CurrentRegion.DataId);

        Assert.True(GameSceneManager.Instance.LoadMapSceneIfAvailable(2));
        RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Map_R2");
        Assert.Equal(2, PlayerPersistenceManager.Instance.CurrentRegion.DataId);
    }
}
