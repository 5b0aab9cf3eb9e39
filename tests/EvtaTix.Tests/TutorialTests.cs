using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : GameTest
{
    [Fact]
    public void TheFirstVisitRunsTheFirstMarkersSequenceOnce()
    {
        // An empty seen-list makes every sequence count as unseen.
        PlayerPrefs.SetString("PLAYER_SEEN_SEQUENCES", "[]");
        int ends = 0;
        StartGame();
        Events.Instance.AddListener<SequenceEvent>(e => ends += e.Event == SequenceEvent.EventType.SEQUENCE_END ? 1 : 0);
        RunUntil(() => Engine.Find("GameCanvas/GenericMessagePopupController") != null);
        Assert.Equal("Welcome to Paris! Tap level 1 to start your trip.",
            Engine.Find("GameCanvas/GenericMessagePopupController/_messageText").GetComponent<Text>().text);

        Engine.PressKey(KeyCode.Escape);
        RunUntil(() => ends == 1 && Object.FindObjectOfType<GameObjectSequencer>() == null);
        Assert.Null(Engine.Find("GameCanvas/GenericMessagePopupController"));

        // The next run of the game goes straight to the map.
        PlayerPrefs.Save();
        // Saving first lets the seen sequence survive Engine.Reset.
        Engine.Reset();
        StartGame();
        RunUntil(() => MapController.Exists && Engine.Find("Markers/Level1") != null);
        // A few frames give any sequencer time to start before the test asserts there is none.
        Engine.Frames(10);
        Assert.Null(Object.FindObjectOfType<GameObjectSequencer>());
        Assert.Equal(0, UIManager.Instance.PopupCount);
    }
}
