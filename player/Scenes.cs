// The host's stand-in for the scene files: the root objects of each scene that the game loads by
// name, with the components that the scene holds. Their fields are filled by the engine stand-in.
using System;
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

        public static void Build(string scene)
        {
            switch (scene)
            {
                case Startup: BuildStartup(); break;
                case string map when map.StartsWith("Map_"): BuildMap(); break;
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

        // A map scene's HUD; the map itself (markers, panels) is not built yet.
        private static void BuildMap()
        {
            GameObject hud = Root("MapHUD", typeof(Canvas));
            new GameObject("FacebookButton").transform.SetParent(hud.transform, false);
            hud.transform.Find("FacebookButton").gameObject.AddComponent<FacebookConnectButton>();
        }
    }
}
