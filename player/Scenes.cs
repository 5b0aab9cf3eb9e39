// The host's stand-in for the scene files: the root objects of each scene that the game loads by
// name, with the components that the scene holds. Their fields are filled by the engine stand-in.
using System;
using System.Collections.Generic;
using EvtaTix.Match.Core;
using EvtaTix.Store;
using EvtaTix.TransactionServer;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EvtaTix.Player
{
    public static class Scenes
    {
        public const string Startup = "Startup";
        public const string Board = "BoardScene";

        public static void Build(string scene)
        {
            switch (scene)
            {
                case Startup: BuildStartup(); break;
                case string map when map.StartsWith("Map_"): BuildMap(); break;
                case Board: BuildBoard(); break;
                default: Console.WriteLine("scene " + scene + " has no objects of its own"); break;
            }
        }

        private static GameObject Root(string name, params Type[] components)
        {
            var go = new GameObject(name);
            foreach (Type type in components) go.AddComponent(type);
            return go;
        }

        private static void BuildStartup()
        {
            GameObject camera = Root("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            Root("EventSystem", typeof(EventSystem));
            GameObject canvas = Root("GameCanvas", typeof(GameCanvas));
            new GameObject("TransitionScreenUI").transform.SetParent(canvas.transform, false);
            canvas.transform.Find("TransitionScreenUI").gameObject.AddComponent<TransitionScreenUI>();
            Root("Services", typeof(DontDestroyOnLoad), typeof(PlayerPersistenceManager), typeof(PlayerClockManager),
                typeof(DeferredEventProcessor), typeof(RandomNumberManager), typeof(ContentManager),
                typeof(GameDataTransactionManager), typeof(PlayerTransactionManager), typeof(SocialManager), typeof(StoreManager));
            Root("GameSceneManager", typeof(GameSceneManager));
            Root("UIManager", typeof(UIManager));
            Root("AudioManager", typeof(DontDestroyOnLoad), typeof(AudioManager));
            Root("GameManager", typeof(GameManager));
        }

        // A map scene's HUD and its level markers; the rest of the map is not built yet.
        private static void BuildMap()
        {
            GameObject hud = Root("MapHUD", typeof(Canvas));
            new GameObject("FacebookButton").transform.SetParent(hud.transform, false);
            hud.transform.Find("FacebookButton").gameObject.AddComponent<FacebookConnectButton>();
            GameObject markers = Root("Markers");
            foreach (LevelMarkerData data in PlayerPersistenceManager.Instance.CurrentRegion.GetAllLevelMarkerData())
            {
                var marker = new GameObject("Level" + data.DisplayNumber);
                marker.transform.SetParent(markers.transform, false);
                marker.AddComponent<LevelMarker>().MarkerId = data.MarkerId;
            }
        }

        private static void BuildBoard()
        {
            GameObject camera = Root("Board Camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.GetComponent<Camera>().orthographic = true;
            camera.GetComponent<Camera>().orthographicSize = 8f;
            camera.transform.position = new Vector3(0f, 0f, -10f);
            Root("Board");
            Root("TrashMan", typeof(TrashMan));
            Root("LevelManager", typeof(LevelManager));
            Root("ControlManager", typeof(ControlManager));
            Root("VFXManager", typeof(VFXManager));
            var celebration = new GameObject("CelebrationTextSystem");
            celebration.SetActive(false);
            var words = celebration.AddComponent<CelebrationTextSystem>();
            words.WordPrefabs = new List<GameObject> { Resources.Load<GameObject>("CelebrationWord") };
            words.GameIDs = new[] { "TravelBlast" };
            celebration.SetActive(true);
            Root("BoardManager", typeof(BoardManager));
        }
    }
}
