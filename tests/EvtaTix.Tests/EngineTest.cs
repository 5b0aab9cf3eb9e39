using System;
using System.IO;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine world with its own data folder.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string DataPath;

    protected EngineTest()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "evtatix-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("EVTATIX_DATA_PATH", DataPath);
        Environment.SetEnvironmentVariable("EVTATIX_COGNITO_POOL", Path.Combine(DataPath, "machine", "cognito-pool.json"));
        Engine.Reset();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    /// <summary>Runs the action and returns what it wrote to the console.</summary>
    protected static string CaptureConsole(Action action)
    {
        TextWriter old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try { action(); }
        finally { Console.SetOut(old); }
        return writer.ToString();
    }
}
