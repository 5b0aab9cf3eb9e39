using System;
using System.Collections.Generic;
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
    /// <summary>
    /// Holds the level editor's state. IsEditMode is true while the game runs inside the editor.
    /// The toolbar offers the tools of the grid: slots, spawners and pieces; a piece's options are
    /// its colour, or its layers and whether it moves. The settings dialogs open one at a time, and
    /// the level is play-tested in BoardScene, loaded beside the editor until the board quits.
    /// </summary>
    public class LevelEditorManager : SingletonGameObject<LevelEditorManager>
    {
        public const string SlotTool = "Slot";
        public const string SpawnerTool = "Spawner";
        private const string BoardSceneName = "BoardScene";

        // Slots and spawners, then the piece types that the grid and the spawners take.
        private static readonly string[] Tools =
        {
            SlotTool, SpawnerTool, "Gem", "HMatchFour", "VMatchFour", "MatchT", "MatchL", "MatchFive",
            "MultiLayeredBlocker", "MLayeredBehindBoardBlocker", "Collectible"
        };

        public static bool IsEditMode { get; set; }

        [SerializeField] private GameObject _mainEditor;
        [SerializeField] private ToolbarController _toolbar;
        [SerializeField] private ToolbarController _pieceOptions;
        [SerializeField] private InputField _layerInput;
        [SerializeField] private Toggle _movableToggle;
        // One per DialogOption, in its order; null where the editor has no such dialog.
        [SerializeField] private GameObject[] _dialogs;
        // The board settings of each GameBoardType, in its order; they sit in the generic dialog.
        [SerializeField] private GameObject[] _boardSettings;
        [SerializeField] private Dropdown _boardTypeDropdown;

        private int _openDialog;

        public int CurrentBoardIdx { get; set; }

        /// <summary>
        /// The objectives being composed for the next scroll node of a scrolling board.
        /// </summary>
        public LevelObjective CurrentObjectives { get; } = new LevelObjective();

        /// <summary>
        /// The spawn table of a custom spawner while one is edited.
        /// </summary>
        public List<KeyValuePair<BoardPieceInfo, float>> SpawnTable { get; } = new List<KeyValuePair<BoardPieceInfo, float>>();

        public string SelectedTool { get; private set; }

        private void Awake()
        {
            IsEditMode = true;
            Events.Instance.AddListener<ToolbarOptionChangedEvent>(OnToolbarOptionChanged);
            Events.Instance.AddListener<LevelChangesEvent>(OnLevelChanges);
            Events.Instance.AddListener<BoardSceneUnloadedEvent>(OnBoardSceneUnloaded);
        }

        private void Start()
        {
            _toolbar.Init(Tools);
        }

        public override void OnDestroy()
        {
            Events.Instance.RemoveListener<ToolbarOptionChangedEvent>(OnToolbarOptionChanged);
            Events.Instance.RemoveListener<LevelChangesEvent>(OnLevelChanges);
            Events.Instance.RemoveListener<BoardSceneUnloadedEvent>(OnBoardSceneUnloaded);
            IsEditMode = false;
            base.OnDestroy();
        }

        /// <summary>
        /// The piece that the toolbar describes, or null when the tool is no piece. A gem or bonus
        /// takes the colour picked (a random one when none is), a layered piece its layers (at
        /// least one) and whether it moves.
        /// </summary>
        public BoardPieceInfo SpawnablePiecefromOptions()
        {
            BoardPieceType type;
            if (!Enum.TryParse(SelectedTool, out type))
            {
                return null;
            }

            BoardPieceInfo piece = new BoardPieceInfo(0, 0, 1, type, BoardPieceColor.RandomColor, true, true);
            if (IsColoured(type))
            {
                string colour = _pieceOptions.SelectedOption;
                piece.Color = colour != null ? (BoardPieceColor)Enum.Parse(typeof(BoardPieceColor), colour) : BoardPieceColor.NoColor;
            }
            else if (IsLayered(type))
            {
                int layer;
                piece.Layer = int.TryParse(_layerInput.text, out layer) && layer > 1 ? layer : 1;
                piece.IsMovable = _movableToggle.isOn;
            }
            return piece;
        }

        /// <summary>
        /// Shows the dialog of that DialogOption alone; the generic one shows the board settings
        /// of the level's board type. Opening the open one again redraws it.
        /// </summary>
        public void OpenDialog(int option)
        {
            _openDialog = option;
            foreach (GameObject dialog in _dialogs)
            {
                if (dialog != null)
                {
                    dialog.SetActive(false);
                }
            }

            GameBoardType boardType = SingletonGameObject<LevelManager>.Instance.CurrentLevelInfo.BoardType;
            for (int i = 0; i < _boardSettings.Length; i++)
            {
                _boardSettings[i].SetActive(i == (int)boardType);
            }
            _boardTypeDropdown.SetValueWithoutNotify((int)boardType);

            if (option >= 0 && option < _dialogs.Length && _dialogs[option] != null)
            {
                _dialogs[option].SetActive(true);
            }
        }

        /// <summary>
        /// The board type dropdown's choice: the level's boards are then edited from the first.
        /// </summary>
        public void ChangeBoardType()
        {
            SingletonGameObject<LevelManager>.Instance.CurrentLevelInfo.BoardType = (GameBoardType)_boardTypeDropdown.value;
            CurrentBoardIdx = 0;
            Events.Instance.Raise(new BoardChangesEvent());
            Events.Instance.Raise(new LevelChangesEvent());
        }

        /// <summary>
        /// Plays the level being edited; the editor is hidden until the board quits.
        /// </summary>
        public void PlayTest()
        {
            _mainEditor.SetActive(false);
            SceneManager.LoadScene(BoardSceneName, LoadSceneMode.Additive);
        }

        private void OnToolbarOptionChanged(ToolbarOptionChangedEvent msg)
        {
            if (msg.OriginatedWidget != _toolbar)
            {
                return;
            }

            SelectedTool = msg.SelectedOption;
            _pieceOptions.DestroyAllOptions();
            BoardPieceType type;
            if (!Enum.TryParse(SelectedTool, out type))
            {
                return;
            }

            if (IsColoured(type))
            {
                // Every colour but RandomColor.
                _pieceOptions.Init(Enum.GetNames(typeof(BoardPieceColor)), 1);
            }
            else if (IsLayered(type))
            {
                _pieceOptions.EnableInputs();
            }
        }

        private void OnLevelChanges(LevelChangesEvent msg)
        {
            OpenDialog(_openDialog);
        }

        private void OnBoardSceneUnloaded(BoardSceneUnloadedEvent msg)
        {
            _mainEditor.SetActive(true);
        }

        // Gems and bonuses come in colours: the types below MultiLayeredBlocker.
        private static bool IsColoured(BoardPieceType type)
        {
            return type < BoardPieceType.MultiLayeredBlocker;
        }

        private static bool IsLayered(BoardPieceType type)
        {
            return type == BoardPieceType.MultiLayeredBlocker || type == BoardPieceType.MLayeredBehindBoardBlocker;
        }
    }
}
