/*
 * Checks the shared Events bus: listener order and duplicates, removal, dispatch by the static
 * event type, and refusal of null. With no GameTest base, each test removes the listeners it adds.
 */
using System.Collections.Generic;
using Xunit;

public class EventBusTests
{
    [Fact]
    public void ListenersRunInOrderOnceEachAndStopWhenRemoved()
    {
        var calls = new List<string>();
        Events.EventDelegate<AppEvent> first = e => calls.Add("first:" + e.EventType);
        Events.EventDelegate<AppEvent> second = e => calls.Add("second:" + e.EventType);

        Events.Instance.AddListener(first);
        Events.Instance.AddListener(second);
        // Adding first again leaves one copy, now run after second, so the calls come as second
        // then first.
        Events.Instance.AddListener(first);
        Events.Instance.Raise(new AppEvent(AppEvent.Type.Open));
        Assert.Equal(new[] { "second:Open", "first:Open" }, calls);

        calls.Clear();
        Events.Instance.RemoveListener(first);
        Events.Instance.RemoveListener(second);
        Events.Instance.Raise(new AppEvent(AppEvent.Type.Close));
        Assert.Empty(calls);
    }

    [Fact]
    public void RaisingASubclassDoesNotReachBaseListeners()
    {
        int baseCalls = 0;
        Events.EventDelegate<GameEvent> onBase = e => baseCalls++;
        Events.Instance.AddListener(onBase);
        try
        {
            var match = new MatchEvent { EventType = MatchEvent.Type.Match3 };
            Events.Instance.Raise(match);
            Assert.Equal(0, baseCalls);
            // With GameEvent given as the type argument, the event reaches base listeners; the
            // inferred MatchEvent did not.
            Events.Instance.Raise<GameEvent>(match);
            Assert.Equal(1, baseCalls);
        }
        finally
        {
            Events.Instance.RemoveListener(onBase);
        }
    }

    [Fact]
    public void RaisingNullIsRefusedEvenWithoutListeners()
    {
        Assert.Throws<System.ArgumentNullException>(() => Events.Instance.Raise<AppEvent>(null));
    }
}
