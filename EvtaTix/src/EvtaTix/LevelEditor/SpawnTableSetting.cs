/*
 * Shows and edits a spawn table, a list of piece and percentage pairs, as a row of queue buttons
 * under this object. A flag set by custom spawn setting events picks the table: the editor's
 * custom spawner table, or the current board's preset spawn percentages. The table is redrawn on
 * enable, on each mode switch and on board changes, but board changes are ignored while a custom
 * spawner is being edited. Adding appends one button, while deleting redraws every row so that
 * button indices match list positions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EvtaTix.Match.Core;

namespace EvtaTix.LevelEditor
{
    public class SpawnTableSetting : MonoBehaviour
    {
        [SerializeField] GameObject _queueButton;

        //I/P Field for spawn percentage
        [SerializeField] InputField _percentageInput;
        [SerializeField] Text _label;

        private LevelEditorManager _editor;
        private bool _isEditSpawner = false;


        /// <summary>
        /// Holds a reference to the source list, so Add and RemoveAt here change the editor's or
        /// the board's table directly.
        /// </summary>
        private List<KeyValuePair<BoardPieceInfo, float>> _spawnTable; //this refers the table to be edited, could be custom spawner or main spawner

        private void Awake()
        {
            _editor = SingletonGameObject<LevelEditorManager>.Instance;

            // Listeners live from Awake to OnDestroy, so events still switch mode and redraw while
            // this object is disabled.
            Events.Instance.AddListener<BoardChangesEvent>(OnBoardChanged);
            Events.Instance.AddListener<CustomSpawnSettingEvent>(OnEditSpawner);
        }

        private void OnDestroy()
        {
            Events.Instance.RemoveListener<BoardChangesEvent>(OnBoardChanged);
            Events.Instance.RemoveListener<CustomSpawnSettingEvent>(OnEditSpawner);
        }

        private void OnBoardChanged(BoardChangesEvent msg)
        {
            //if we are editing Custom spawner, no need to update
            if (_isEditSpawner)
                return;

            DrawSpawnTable();
        }

        private void OnEditSpawner(CustomSpawnSettingEvent msg)
        {
            //if msg.IsSet, then enable editing of spawn table on board based on spawner
            if (msg.IsSet)
            {
                _isEditSpawner = true;
                _label.text = "Custom Spawner\nSpawn Table: ";
                _label.color = Color.red;
            }
            else
            {
                _isEditSpawner = false;
                _label.text = "Spawn Table: ";
                _label.color = Color.black;
            }

            DrawSpawnTable();
        }

        private void OnEnable()
        {
            DrawSpawnTable();
        }

        private void DrawSpawnTable()
        {
            //Determine what table to edit - should be either CustomSpawner settings or global board settings
            if (_isEditSpawner)
            {
                _spawnTable = _editor.SpawnTable;
            }
            else
            {
                // The board is picked by the editor's current board index.
                _spawnTable = SingletonGameObject<LevelManager>.Instance.CurrentLevelInfo.LevelBoards[SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx].PresetPieceSpawnPercentage;

                // A missing list is replaced by an empty one that is stored back on the board, so
                // later adds persist with the level.
                if (_spawnTable == null)
                    _spawnTable = SingletonGameObject<LevelManager>.Instance.CurrentLevelInfo.LevelBoards[SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx].PresetPieceSpawnPercentage = new List<KeyValuePair<BoardPieceInfo, float>>();
            }

            // Destroy is deferred to the end of the frame, so the old rows and the new rows
            // briefly coexist under this transform.
            DestroyAllChildren();

            //Draw Table
            int count = _spawnTable.Count;
            for (int i = 0; i < count; i++)
            {
                KeyValuePair<BoardPieceInfo, float> item = _spawnTable[i];
                BoardPieceInfo blockInfo = item.Key;
                float qty = item.Value;
                GameObject qButton = MonoBehaviour.Instantiate(_queueButton);
                // Each row's list index is baked in for the delete callback; a value of 12.5 is
                // labelled "12.5%".
                qButton.GetComponent<QueueButton>().Init(i, blockInfo, DeletefromTable, qty.ToString() + "%");
                qButton.transform.SetParent(transform);
            }
        }

        private void DestroyAllChildren()
        {
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// This changes nothing if no spawnable piece is selected or the input text fails to parse.
        /// Any parsed number is stored as typed.
        /// </summary>
        public void AddtoTable()
        {
            BoardPieceInfo bpi = _editor.SpawnablePiecefromOptions();
            float perc = 0;

            if(bpi == null)
            {
                return;
            }
            try
            {
                perc = float.Parse(_percentageInput.text);
            }
            catch
            {
                Debug.LogError("Cannot parse percentage");
                return;
            }

            KeyValuePair<BoardPieceInfo, float> item = new KeyValuePair<BoardPieceInfo, float>(bpi, perc);
            _spawnTable.Add(item);

            // The new entry is last, so its index equals its list position without a full redraw.
            int index = _spawnTable.Count - 1;

            GameObject qButton = MonoBehaviour.Instantiate(_queueButton);
            qButton.GetComponent<QueueButton>().Init(index, bpi, DeletefromTable, perc.ToString() + "%");
            qButton.transform.SetParent(transform);
        }

        private void DeletefromTable(int index)
        {
            // RemoveAt shifts later entries down, for example deleting index 1 of three moves the
            // old index 2 to 1. The redraw reissues indices so the buttons stay aligned.
            _spawnTable.RemoveAt(index);
            DrawSpawnTable();
        }
    }
}
