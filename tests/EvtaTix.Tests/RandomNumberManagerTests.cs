/*
 * Tests RandomNumberManager: re-seeding the board session with a saved seed replays the same eight
 * draws, and a manager used before its first frame returns zero from both Range and GenerateFloat
 * and logs a timestamped error.
 */
using System.Collections.Generic;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class RandomNumberManagerTests : EngineTest
{
    private static List<int> Draw(RandomNumberManager manager)
    {
        var numbers = new List<int>();
        for (int i = 0; i < 8; i++)
        {
            numbers.Add(manager.Range(0, 1000, true));
        }
        return numbers;
    }

    [Fact]
    public void BoardSessionSeedReplaysTheSameNumbers()
    {
        var manager = new GameObject("RandomNumberManager").AddComponent<RandomNumberManager>();
        // One frame lets the component initialise its generators; the second test skips it on
        // purpose.
        Engine.Frame();

        uint seed = manager.RegenerateBoardSessionSeed(false, 0);
        List<int> first = Draw(manager);
        // A draw with false between the two sequences shows such calls do not disturb the board
        // session replay.
        manager.Range(0, 1000, false);
        manager.RegenerateBoardSessionSeed(true, seed);

        Assert.Equal(seed, manager.CurrentBoardSessionSeed);
        Assert.Equal(first, Draw(manager));
        // Every draw lies in 0 to 999, so the upper bound of 1000 is exclusive.
        Assert.All(first, n => Assert.InRange(n, 0, 999));
    }

    [Fact]
    public void UninitialisedManagerReturnsZeroAndLogsATimedError()
    {
        var manager = new GameObject("RandomNumberManager").AddComponent<RandomNumberManager>();
        float value = 1f;
        string output = CaptureConsole(() =>
        {
            DebugLog.Init(true);
            Assert.Equal(0, manager.Range(5, 10, true));
            value = manager.GenerateFloat(false);
            DebugLog.Init(false);
        });

        Assert.Equal(0f, value);
        // The error line carries a time of the form hh:mm:ss and a fraction.
        Assert.Matches(@"\[error\] \d\d:\d\d:\d\d\.\d+: Random number generators not initialized", output);
    }
}
