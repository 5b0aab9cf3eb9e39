/*
 * Edits the size, visible anchor and scrolling type of a scrolling board in the loaded level.
 * OnEnable picks the board at the editor manager's CurrentBoardIdx. Each handler writes the level
 * or board data, then RefreshWidgets copies that data back into the inputs. Size and anchor
 * changes raise BoardChangesEvent. A scrolling-type change instead clears the path built for the
 * old type and raises LevelChangesEvent.
 */
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
    public class ScrollingBoardSettingController : MonoBehaviour
    {

        [SerializeField] private InputField _rowInput;
        [SerializeField] private InputField _colInput;
        
        [SerializeField] private InputField _anchorRowInput;
        [SerializeField] private InputField _anchorColInput;
        
        [SerializeField] private Dropdown _scrollingTypeDropdown;

        private SingleLevelProfile _currentLevel;
        private BoardProfile _currentBoard;
        // Use this for initialization
        private void OnEnable () {
            _currentLevel = SingletonGameObject<LevelManager>.Instance.CurrentLevelInfo;
            _currentBoard = _currentLevel?.LevelBoards[SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx];
            if (_currentLevel == null || _currentBoard == null) return;
            
            RefreshWidgets();
        }

        private void RefreshWidgets()
        {
            _rowInput.text = _currentBoard.RowCount.ToString();
            _colInput.text = _currentBoard.ColumnCount.ToString();
            // The anchor inputs show the level's first visible row and column.
            _anchorRowInput.text = _currentLevel.MinVisibleRow.ToString();
            _anchorColInput.text = _currentLevel.MinVisibleColumn.ToString();
            // The dropdown entries must follow the order of the ScrollingBoardType values, because
            // the selected index is used as the enum number.
            _scrollingTypeDropdown.value = (int)_currentLevel.ScrollingPath.Type;
        }

        public void ApplySettings()
        {
            int r, c = 0;

            try
            {
                r = int.Parse(_rowInput.text);
                c = int.Parse(_colInput.text);
            }
            catch
            {
                Debug.LogError("Cannot parse row and column number, " +
                               "please input digits only");
                // If either value fails to parse, both fall back to 10.
                r = c = 10;
            }
            
            // Only the row count changes here. When the requested size fits inside the visible
            // area on both axes, rows become 10 and columns stay, so r by c becomes 10 by c.
            if (r <= Constants.Constants.VisibleBoardRowCount && c <= Constants.Constants.VisibleBoardColCount) r = 10;
            BoardProfile newBoard = BoardProfile.GenerateNewBoard(r, c);
            // The new board replaces the current one, so pieces on the old board are not kept.
            _currentLevel.LevelBoards[SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx] = newBoard;
            _currentBoard = newBoard;
            Events.Instance.Raise(new BoardChangesEvent());
            RefreshWidgets();
        }
        
        public void OnAnchorRowColInput()
        {
            int r, c = 0;

            try
            {
                r = int.Parse(_anchorRowInput.text);
                c = int.Parse(_anchorColInput.text);
            }
            catch
            {
                Debug.LogError("Cannot parse anchor row and column number, " +
                               "please input digits only");
                // A parse failure sets both anchor values to 0, and the values are stored without
                // a range check.
                r = c = 0;
            }

            _currentLevel.MinVisibleRow = r;
            _currentLevel.MinVisibleColumn = c;
            
            Events.Instance.Raise(new BoardChangesEvent());
            RefreshWidgets();
        }

        public void OnSwitchScrollingType()
        {
            if(_scrollingTypeDropdown.value == (int) _currentLevel.ScrollingPath.Type) return;
            // The path is reset before the type changes, so nodes made for the old type are
            // discarded.
            _currentLevel.ScrollingPath.Reset();
            _currentLevel.ScrollingPath.Type = (ScrollingBoardType)_scrollingTypeDropdown.value;
            RefreshWidgets();
            // LevelChangesEvent is raised after the widgets already show the new type.
            Events.Instance.Raise(new LevelChangesEvent());
        }
    }
}
