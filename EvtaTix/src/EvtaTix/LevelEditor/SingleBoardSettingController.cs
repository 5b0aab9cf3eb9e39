/*
 * Lets the editor resize the board of a single-board level. OnEnable loads the board at the editor
 * manager's CurrentBoardIdx into the row and column inputs. ApplyRowColumn replaces that board
 * with a new one of the typed size and raises BoardChangesEvent.
 */
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
    public class SingleBoardSettingController : MonoBehaviour
    {

        [SerializeField] private InputField _rowInput;
        [SerializeField] private InputField _colInput;

        private SingleLevelProfile _currentLevel;
        private BoardProfile _currentBoard;
        // Use this for initialization
        private void OnEnable () {
            _currentLevel = SingletonGameObject<LevelManager>.Instance.CurrentLevelInfo;
            _currentBoard = _currentLevel?.LevelBoards[SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx];
            // With no level loaded, the inputs keep their previous text.
            if (_currentLevel == null || _currentBoard == null) return;
            
            RefreshWidgets();
        }

        private void RefreshWidgets()
        {
            _rowInput.text = _currentBoard.RowCount.ToString();
            _colInput.text = _currentBoard.ColumnCount.ToString();
        }

        public void ApplyRowColumn()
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
                // If either field fails to parse, both become 9, and the checks below still cap
                // them at the visible size.
                r = c = 9;
            }

            // Each axis is kept between 1 and the visible count. Zero, negative or larger values
            // take the visible count, so a typed row count of -2 becomes the full visible row
            // count.
            if (r > Constants.Constants.VisibleBoardRowCount || r <= 0) r = Constants.Constants.VisibleBoardRowCount;
            if (c > Constants.Constants.VisibleBoardColCount || c <= 0) c = Constants.Constants.VisibleBoardColCount;
            BoardProfile newBoard = BoardProfile.GenerateNewBoard(r, c);
            // The board at the current index is swapped for the new one, so pieces on the old
            // board are dropped.
            _currentLevel.LevelBoards[SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx] = newBoard;
            _currentBoard = newBoard;
            Events.Instance.Raise(new BoardChangesEvent());
            RefreshWidgets();
        }
    }
}
