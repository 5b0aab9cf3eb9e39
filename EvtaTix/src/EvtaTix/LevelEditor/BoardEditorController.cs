/*
 * Builds a grid of slot buttons that mirrors the rows and columns of the board being edited, and
 * rebuilds it on enable and whenever a BoardChangesEvent arrives. The level comes from
 * LevelManager and the board index from LevelEditorManager, so both singletons must be ready
 * before this object is enabled.
 */
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
    [RequireComponent(typeof(GridLayoutGroup))]
    public class BoardEditorController : MonoBehaviour
    {
        [SerializeField]
        private GameObject _slotButton;
        private GridLayoutGroup _layout;
        private int _rowCount;
        private int _colCount;
        private BoardProfile _currentBoard;
        private SingleLevelProfile _currentLevel;

        private void Awake()
        {
            _layout = GetComponent<GridLayoutGroup>();
            // The subscription lasts from Awake to OnDestroy, so board changes rebuild the grid
            // even while this object is disabled.
            Events.Instance.AddListener<BoardChangesEvent>(OnBoardChanges);
        }

        private void OnDestroy()
        {
            Events.Instance.RemoveListener<BoardChangesEvent>(OnBoardChanges);
        }

        private void OnEnable()
        {
            RefreshBoard();
        }

        private void RefreshBoard()
        {
            _currentLevel = SingletonGameObject<LevelManager>.Instance.CurrentLevelInfo;
            _currentBoard = _currentLevel.LevelBoards[SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx];

            _rowCount = _currentBoard.RowCount;
            _colCount = _currentBoard.ColumnCount;

            // Only cell size counts toward the rect size: 5 columns of 80-unit cells give a width
            // of 400.
            var width = _colCount * (int)_layout.cellSize.x;
            var height = _rowCount * (int)_layout.cellSize.y;

            var rect = transform as RectTransform;
            rect.sizeDelta = new Vector2(width, height);

            // Old buttons are removed before new ones are made, so a smaller board leaves no stale
            // slots.
            DestroyAllChildren();
            for (var row = 0; row < _rowCount; row++)
            {
                for (var col = 0; col < _colCount; col++)
                {
                    var button = Instantiate(_slotButton);
                    button.GetComponent<SlotButton>().Init(row, col, _currentBoard);
                    // Buttons are parented in row-major order (row 0 col 0, row 0 col 1, ...), and
                    // the layout group places them by that child order.
                    button.transform.SetParent(transform);
                }
            }
        }

        private void DestroyAllChildren()
        {
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }
        }

        private void OnBoardChanges(BoardChangesEvent msg)
        {
            RefreshBoard();
        }
    }
}
