// The host's stand-in for the scene files: the root objects of each scene that the game loads by
// name, with the components that the scene holds. Their fields are filled by the engine stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaTix.Enumerations;
using EvtaTix.Match.Core;
using EvtaTix.Store;
using EvtaTix.TransactionServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EvtaTix.Player
{
    /// <summary>
    /// Builds the root objects of a scene by name. Program sets Build as Engine.SceneBuilder, and
    /// the engine calls it with each scene that is loaded.
    /// </summary>
    public static class Scenes
    {
        public const string Startup = "Startup";
        public const string Board = "BoardScene";
        public const string Editor = "LevelEditor";

        public static void Build(string scene)
        {
            // Any name starting with "Map_" builds a map scene. A name not listed here only prints
            // a line and builds nothing.
            switch (scene)
            {
                case Startup: BuildStartup(); break;
                case string map when map.StartsWith("Map_"): BuildMap(); break;
                case Board: BuildBoard(); break;
                case Editor: BuildEditor(); break;
                default: Console.WriteLine("scene " + scene + " has no objects of its own"); break;
            }
        }

        /// <summary>
        /// The components are added in the order given, so earlier ones are on the object before
        /// later ones are added.
        /// </summary>
        private static GameObject Root(string name, params Type[] components)
        {
            var go = new GameObject(name);
            foreach (Type type in components) go.AddComponent(type);
            return go;
        }

        // A prefab instance that the scene holds: a prefab of the game's Resources.
        private static GameObject Prefab(string name)
        {
            // The name must be a GameObject in Resources. The name is reset after Instantiate,
            // which appends "(Clone)", so paths such as "LevelEditor/..." find the copy.
            GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(name));
            go.name = name;
            return go;
        }

        private static void BuildStartup()
        {
            GameObject camera = Root("Main Camera", typeof(Camera));
            // The MainCamera tag is what lets Camera.main find this camera.
            camera.tag = "MainCamera";
            Root("EventSystem", typeof(EventSystem));
            GameObject canvas = Root("GameCanvas", typeof(GameCanvas));
            new GameObject("TransitionScreenUI").transform.SetParent(canvas.transform, false);
            canvas.transform.Find("TransitionScreenUI").gameObject.AddComponent<TransitionScreenUI>();
            // The persistence and clock managers come before the transaction managers and
            // SocialManager. SocialManager starts listening for AuthEvent as soon as it wakes.
            Root("Services", typeof(DontDestroyOnLoad), typeof(PlayerPersistenceManager), typeof(PlayerClockManager),
                typeof(DeferredEventProcessor), typeof(RandomNumberManager),
                typeof(GameDataTransactionManager), typeof(PlayerTransactionManager), typeof(GuildTransactionManager), typeof(SocialManager),
                typeof(StoreManager));
            Prefab("ContentManager");
            Root("GameSceneManager", typeof(GameSceneManager));
            Root("UIManager", typeof(UIManager));
            Prefab("AudioManager");
            // GameManager is built after the services, ContentManager, UIManager and AudioManager
            // are already in the scene.
            Root("GameManager", typeof(GameManager));
        }

        // A map scene: its camera, its HUD, and one marker per marker of the region, a unit
        // apart up the map in the order of the region's data.
        private static void BuildMap()
        {
            GameObject camera = Root("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.GetComponent<Camera>().orthographic = true;
            // The orthographic camera at z = -10 looks at the markers, which sit at z = 0.
            camera.transform.position = new Vector3(0f, 0f, -10f);
            Root("LevelManager", typeof(LevelManager));
            Root("MapController", typeof(MapController));
            GameObject hud = Root("MapHUD", typeof(Canvas));
            new GameObject("FacebookButton").transform.SetParent(hud.transform, false);
            hud.transform.Find("FacebookButton").gameObject.AddComponent<FacebookConnectButton>();
            var social = new GameObject("SocialPanel");
            social.transform.SetParent(hud.transform, false);
            social.AddComponent<SocialPanelController>();
            // _tabs is looked up only after SocialPanelController has been added to the panel. The
            // default and active tab buttons get these subclasses of SocialPanelTabIconButton,
            // which show the count of quests ready to claim.
            social.transform.Find("_tabs/DefaultTabButton").gameObject.AddComponent<SocialPanelTabIconDefaultButton>();
            social.transform.Find("_tabs/ActiveTabButton").gameObject.AddComponent<SocialPanelTabIconActiveButton>();
            GameObject markers = Root("Markers");
            int index = 0;
            // The region must already be loaded in PlayerPersistenceManager, since a marker is
            // built for each of its entries in MarkerDataById.Values order.
            foreach (RegionMarkerData data in PlayerPersistenceManager.Instance.CurrentRegion.MarkerDataById.Values)
            {
                LevelMarkerData level = data as LevelMarkerData;
                // LevelMarkerData gets a LevelMarker, ExitMarkerData gets an ExitMarker, and any
                // other data gets a BuildableMarker.
                Type type = level != null ? typeof(LevelMarker) : data is ExitMarkerData ? typeof(ExitMarker) : typeof(BuildableMarker);
                // Level markers are named by display number, for example Level12. Other markers
                // take their type name without "Marker" plus the marker id, so an exit with id 3
                // becomes Exit3 and a buildable with id 7 becomes Buildable7.
                var marker = new GameObject(level != null ? "Level" + level.DisplayNumber : type.Name.Replace("Marker", "") + data.MarkerId);
                marker.transform.SetParent(markers.transform, false);
                // Markers sit one unit apart up the map: y = 0, 1, 2 and so on, in the order they
                // are read.
                marker.transform.position = new Vector3(0f, index++, 0f);
                // The renderer is added before the marker component, so the marker finds it on its
                // object.
                marker.AddComponent<SpriteRenderer>();
                ((MapMarker)marker.AddComponent(type)).MarkerId = data.MarkerId;
            }
        }

        private static void BuildBoard()
        {
            GameObject camera = Root("Board Camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.GetComponent<Camera>().orthographic = true;
            // An orthographic size of 8 shows 16 units of board from top to bottom.
            camera.GetComponent<Camera>().orthographicSize = 8f;
            camera.transform.position = new Vector3(0f, 0f, -10f);
            Root("Board");
            Root("TrashMan", typeof(TrashMan));
            Root("LevelManager", typeof(LevelManager));
            Root("ControlManager", typeof(ControlManager));
            Root("VFXManager", typeof(VFXManager));
            var celebration = new GameObject("CelebrationTextSystem");
            // The object stays inactive while WordPrefabs and GameIDs are set, so the component's
            // Awake and OnEnable run only after activation, when both lists are filled.
            celebration.SetActive(false);
            var words = celebration.AddComponent<CelebrationTextSystem>();
            words.WordPrefabs = new List<GameObject> { Resources.Load<GameObject>("CelebrationWord") };
            words.GameIDs = new[] { "TravelBlast" };
            celebration.SetActive(true);
            Root("BoardManager", typeof(BoardManager));
            // The HUD's scoreboard, where the player races the friends' scores, plays its states.
            GameObject.Find("BoardManager/_boardHUD/_socialComponent/_animator").GetComponent<Animator>().runtimeAnimatorController =
                Resources.Load<RuntimeAnimatorController>("Scoreboard");
            // The friend's marker shows once the race has an opponent (SocialScoresComponent.EnableNextOpponent).
            GameObject.Find("BoardManager/_boardHUD/_socialComponent/_friendMarker").SetActive(false);
        }

        // The level editor: its screens, and what a board played beside it (BoardScene) uses.
        private static void BuildEditor()
        {
            Root("EventSystem", typeof(EventSystem));
            Root("GameCanvas", typeof(GameCanvas));
            // Unlike Startup, this Services object has no DontDestroyOnLoad and no transaction or
            // social managers.
            Root("Services", typeof(PlayerPersistenceManager), typeof(PlayerClockManager), typeof(RandomNumberManager));
            Prefab("ContentManager");
            Root("UIManager", typeof(UIManager));
            Prefab("AudioManager");
            Root("LevelManager", typeof(LevelManager));
            Root("LevelTestManager", typeof(LevelTestManager));
            // The services that the win popup reads (the store); disabled, it starts no sign-in and no map.
            Root("GameManager", typeof(GameManager)).GetComponent<GameManager>().enabled = false;
            Transform editor = Prefab("LevelEditor").transform;
            // The dropdown paths below are relative to the LevelEditor prefab.
            const string dialogs = "MainEditor/Dialogs/";
            // Each dropdown gets its enum's names in declaration order, so option i is the i-th
            // declared name. The booster list leaves out the first BoosterType name.
            Options(editor, dialogs + "Generic/BoardType", Enum.GetNames(typeof(GameBoardType)));
            Options(editor, dialogs + "Generic/MultipleBoards/_nextBoardSideDropdown", Enum.GetNames(typeof(Side)));
            Options(editor, dialogs + "Generic/ScrollingBoard/_scrollingTypeDropdown", Enum.GetNames(typeof(ScrollingBoardType)));
            Options(editor, dialogs + "ObjectiveScrolling/_directionDropdown", Enum.GetNames(typeof(Side)));
            Options(editor, dialogs + "LevelBoosters/_boosterDropdown", Enum.GetNames(typeof(BoosterType)).Skip(1).ToArray());
            Options(editor, dialogs + "BoardVariations/_boardVariationDropdown", Enum.GetNames(typeof(BoardVariations)));
        }

        /// <summary>
        /// AddOptions appends after any options the dropdown already has. If the path or its
        /// Dropdown is missing, the Find or GetComponent result is null and the call throws.
        /// </summary>
        private static void Options(Transform root, string dropdown, string[] options)
        {
            root.Find(dropdown).GetComponent<Dropdown>().AddOptions(options.ToList());
        }
    }
}
