using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using EvtaTix.GameServer;
using EvtaTix.Match.Core;
using EvtaTix.Player;
using Facebook.Unity;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

/// <summary>
/// Runs the game as the player does, against the server stand-in started in this process on a
/// free loopback port. Each test gets a fresh event bus and a Facebook SDK that is not set up yet,
/// as a new start of the program would.
/// </summary>
public abstract class GameTest : EngineTest
{
    protected static Server Server = StartServer(0);

    protected static Server StartServer(int port)
    {
        var server = new Server(Path.Combine(AppContext.BaseDirectory, "Resources"));
        server.Start(port);
        return server;
    }

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("EVTATIX_SERVER_URL", Server.BaseUrl);
        typeof(Events).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, Activator.CreateInstance(typeof(Events), true));
        typeof(FB).GetProperty("IsInitialized").SetValue(null, false);
        typeof(AccessToken).GetProperty("CurrentAccessToken").SetValue(null, null);
        Engine.SceneBuilder = Scenes.Build;
        // A player who has seen the first map's welcome sequence; TutorialTests plays it.
        UnityEngine.PlayerPrefs.SetString("PLAYER_SEEN_SEQUENCES", "[1]");
    }

    /// <summary>Starts the program and runs it until the first map scene is up.</summary>
    protected void StartGame()
    {
        SceneManager.LoadScene(Scenes.Startup);
        RunUntil(() => SceneManager.GetActiveScene().name == "Map_R1");
    }

    /// <summary>Starts the program and opens a level's board on a seeded board session.</summary>
    protected BoardManager StartLevel(int levelId, int difficulty = 1)
    {
        StartGame();
        RandomNumberManager.Instance.Init(true, 7, 7);
        PlayerPersistenceManager.Instance.LastPlayedLevel.LevelId = levelId;
        PlayerPersistenceManager.Instance.LastPlayedLevel.Difficulty = difficulty;
        GameSceneManager.Instance.LoadBoardScene();
        RunUntil(() => BoardManager.Exists && BoardManager.Instance.IsBoardInState<Matchable>(), 30);
        return BoardManager.Instance;
    }

    /// <summary>Logs in to Facebook, as the game's login buttons do, and waits until it is done.</summary>
    protected static void LogIn()
    {
        bool loggedIn = false;
        Events.Instance.AddListener<AuthEvent>(e => loggedIn |= e.EventType == AuthEvent.Type.FBLoginRequestComplete);
        Events.Instance.Raise(new AuthEvent { EventType = AuthEvent.Type.FBLoginRequested });
        RunUntil(() => loggedIn);
    }

    /// <summary>Runs frames, in about real time for the server's answers, until done.</summary>
    protected static void RunUntil(Func<bool> done, double seconds = 20)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds) throw new TimeoutException("the game did not get there in time");
            Engine.Frame();
            Thread.Sleep(2);
        }
    }
}
