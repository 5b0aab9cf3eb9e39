/*
 * Checks start-up and app-wide behaviour: sign-in and region loading that end on the region 1 map,
 * an offline notice whose retry works once the server is back, a scene canvas merging into the
 * persistent GameCanvas, the loading screen during a quick map-to-board switch, sound toggling,
 * and orientation changes reaching open popups. Tests observe through events on Events.Instance,
 * the game's singletons, and objects found by hierarchy path.
 */
using System.Collections.Generic;
using EvtaTix.Enumerations;
using EvtaTix.Match.Core;
using EvtaTix.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

public class StartupTests : GameTest
{
    [Fact]
    public void StartUpSignsInLoadsTheRegionsAndOpensTheMap()
    {
        var auth = new List<AuthEvent>();
        bool started = false;
        // Listeners are added before StartGame so events raised during start-up are recorded.
        Events.Instance.AddListener<AuthEvent>(e => auth.Add(e));
        Events.Instance.AddListener<StartupCompleteEvent>(e => started = true);

        StartGame();

        Assert.True(started);
        string identity = GameManager.Instance.AuthManager.IdentityId;
        Assert.StartsWith("us-east-1:", identity);
        // The Cognito completion event carries the same identity the AuthManager holds.
        Assert.Contains(auth, e => e.EventType == AuthEvent.Type.CognitoAuthComplete && e.Info == identity);
        Assert.Equal(GameSceneManager.SceneType.Map, GameSceneManager.Instance.CurrentSceneType);
        Assert.Equal(1, PlayerPersistenceManager.Instance.CurrentRegion.DataId);
        Assert.NotNull(GameManager.Instance.RegionDataManager.GetDataById(2));
    }

    [Fact]
    public void WithoutTheServerAnOfflineNoticeRetriesTheDownload()
    {
        int port = Server.Port;
        // Stopping the server before loading Startup makes the first download fail.
        Server.Stop();
        try
        {
            SceneManager.LoadScene(Scenes.Startup);
            RunUntil(() => Object.FindObjectOfType<OfflineNoticePopupController>() != null);
            // Thirty more frames show the notice stays a single popup and is not stacked again.
            Engine.Frames(30);
            Assert.Equal(1, UIManager.Instance.PopupCount);
        }
        finally
        {
            // The server comes back before OnRetry so the retry can reach it.
            Server = StartServer(port);
        }

        Engine.Find("GameCanvas/OfflineNoticePopupController").SendMessage("OnRetry");
        RunUntil(() => SceneManager.GetActiveScene().name == "Map_R1");

        Assert.Equal(0, UIManager.Instance.PopupCount);
    }

    [Fact]
    public void ASceneCanvasMergesIntoThePersistentCanvasUnderTheScrim()
    {
        StartGame();
        GameCanvas persistent = GameCanvas.Instance;
        Transform scrim = persistent.transform.Find("scrim");
        var sceneCanvas = new GameObject("MapCanvas");
        new GameObject("MapHUD").transform.SetParent(sceneCanvas.transform, false);

        // The new GameCanvas meets the one that persists: after a frame the new object is
        // destroyed, its MapHUD child moves under the persistent canvas, and the scrim stays the
        // last child, drawn above the rest.
        sceneCanvas.AddComponent<GameCanvas>();
        Engine.Frame();

        // The == comparison uses Unity's overloaded equality, which reports a destroyed object as
        // null.
        Assert.True(sceneCanvas == null);
        Assert.Same(persistent, GameCanvas.Instance);
        Transform hud = persistent.transform.Find("MapHUD");
        Assert.NotNull(hud);
        Transform last = persistent.transform.GetChild(persistent.transform.childCount - 1);
        Assert.Same(scrim, last);
    }

    [Fact]
    public void ALevelOpenedWhileTheMapsLoadingScreenFadesOutLoadsBehindTheScreenShownAgain()
    {
        StartGame();
        // Ten frames in, the map's loading screen is still up.
        Engine.Frames(10);
        Assert.True(TransitionScreenUI.Instance.IsLoading);
        var loading = Engine.Find("GameCanvas/TransitionScreenUI/_loadingText").GetComponent<UnityEngine.UI.Text>();

        GameSceneManager.Instance.LoadBoardScene();
        float shownOverMap = 0f;
        // The loading text's alpha is sampled every frame while the map scene is active; the last
        // sample before the board exists must be fully opaque.
        RunUntil(() =>
        {
            if (SceneManager.GetActiveScene().name == "Map_R1") shownOverMap = loading.color.a;
            return BoardManager.Exists;
        });

        // The screen hid, then showed again fully before the map went.
        Assert.Equal(1f, shownOverMap);
        RunUntil(() => !TransitionScreenUI.Instance.IsLoading);
        // Once loading ends the text component is disabled.
        Assert.False(loading.enabled);
    }

    [Fact]
    public void TurningSoundOffRaisesTheEventAndStopsPlayingSounds()
    {
        StartGame();
        AudioManager audio = AudioManager.Instance;
        var audioEvents = new List<AudioEvent.EventType>();
        Events.Instance.AddListener<AudioEvent>(e => audioEvents.Add(e.Event));

        audio.PlaySound(AudioIdentifier.POPUP_OPEN);
        AudioSource source = audio.GetComponent<AudioSource>();
        Assert.True(source.isPlaying);

        PlayerPersistenceManager.Instance.SoundDisabled = true;

        Assert.Equal(new[] { AudioEvent.EventType.SOUND_DISABLED }, audioEvents);
        Assert.False(source.isPlaying);
        Assert.True(AudioListener.pause);
        audio.PlaySound(AudioIdentifier.POPUP_OPEN);
        // A sound requested while disabled does not start the source.
        Assert.False(source.isPlaying);

        PlayerPersistenceManager.Instance.SoundDisabled = false;
        Assert.Equal(AudioEvent.EventType.SOUND_ENABLED, audioEvents[1]);
        Assert.False(AudioListener.pause);
    }

    [Fact]
    public void TurningTheScreenSwitchesOrientationForOpenPopups()
    {
        StartGame();
        var popup = UIManager.Instance.OpenPopup<ErrorPopupController>();
        var changes = new List<ScreenOrientation>();
        Events.Instance.AddListener<UIOrientationChangedEvent>(e => changes.Add(e.NewOrientation));
        Assert.Equal(ScreenOrientation.Portrait, GameCanvas.Instance.CurrentOrientation);

        // 1920 by 1080 is wider than tall, so the canvas turns to LandscapeLeft, and 1920 / 1080 =
        // 1.78 gives the 16:9 ratio.
        Engine.SetScreenSize(1920, 1080);
        Engine.Frame();

        Assert.Equal(new[] { ScreenOrientation.LandscapeLeft }, changes);
        Assert.Equal(ScreenOrientation.LandscapeLeft, GameCanvas.Instance.CurrentOrientation);
        Assert.Equal(AspectRatio.SixteenByNine, GameCanvas.Instance.CurrentRatio);
        Assert.Equal(ScreenOrientation.LandscapeLeft, OrientationOf(popup));
    }

    /// <summary>
    /// Reads the popup's private _currentOrientation field by reflection.
    /// </summary>
    private static ScreenOrientation OrientationOf(PopupController popup)
    {
        return (ScreenOrientation)typeof(PopupController)
            .GetField("_currentOrientation", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(popup);
    }
}
