/*
 * Edits the board list of the level loaded in the level manager. OnEnable picks the board at the
 * editor manager's CurrentBoardIdx, and the public handlers add, delete, resize or switch boards,
 * or set the level's NextBoardSide. Each handler changes the shared level data first, then calls
 * RefreshWidgets to rebuild the inputs and dropdowns from that data. DeleteCurrentBoard,
 * ApplySettings and ChangeBoard also raise BoardChangesEvent before refreshing. The handlers read
 * _currentLevel without a null check, so they expect OnEnable to have found a level.
 */
using System;
using System.Collections.Generic;
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
	public class MultipleBoardSettingController : MonoBehaviour
	{
		//variables
		[SerializeField] private InputField _rowInput;
		[SerializeField] private InputField _colInput;
		[SerializeField] private Dropdown _nextBoardSideDropdown;
		[SerializeField] private Dropdown _boardIdxSelectDropdown;

		private SingleLevelProfile _currentLevel;
		private BoardProfile _currentBoard;
		// Use this for initialization
		private void OnEnable ()
		{
			_currentLevel = SingletonGameObject<LevelManager>.Instance.CurrentLevelInfo;
			// The null-conditional access leaves the board null when no level is loaded, and the
			// early return then keeps RefreshWidgets from reading either field.
			_currentBoard = _currentLevel?.LevelBoards[SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx];
			if (_currentLevel == null || _currentBoard == null) return;
			
			RefreshWidgets();
		}

		private void RefreshWidgets()
		{
			_rowInput.text = _currentBoard.RowCount.ToString();
			_colInput.text = _currentBoard.ColumnCount.ToString();

			// The board dropdown is rebuilt on every refresh, so its options always run from 0 to
			// LevelBoards.Count - 1 and reflect any board added or removed since the last refresh.
			_boardIdxSelectDropdown.ClearOptions();
			List<Dropdown.OptionData> optionsList = new List<Dropdown.OptionData>();
			int optionCount = _currentLevel.LevelBoards.Count;
			for (int i = 0; i < optionCount; i++)
			{
				Dropdown.OptionData data = new Dropdown.OptionData(i.ToString());
				optionsList.Add(data);
			}
			
			_boardIdxSelectDropdown.AddOptions(optionsList);
			
			_boardIdxSelectDropdown.value = SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx;

			// The side dropdown is matched by option text, so its labels must be spelled exactly
			// as the Side enum names. If none match, the selection is left as it was.
			foreach (Dropdown.OptionData option in _nextBoardSideDropdown.options)
			{
				if (option.text.Equals(_currentLevel.NextBoardSide.ToString()))
				{
					_nextBoardSideDropdown.value = _nextBoardSideDropdown.options.IndexOf(option);
					break;
				}
			}
		}

		public void AddNewBoard()
		{
			// A new board takes the full visible size and is appended last. The current index does
			// not move, so the same board stays selected.
			_currentLevel.LevelBoards.Add(BoardProfile.GenerateNewBoard(Constants.Constants.VisibleBoardRowCount, Constants.Constants.VisibleBoardColCount));
			RefreshWidgets();
		}

		public void DeleteCurrentBoard()
		{
			// Refusing to remove the last board keeps the list non-empty, so index 0 below is
			// always valid.
			if (_currentLevel.LevelBoards.Count == 1) return;
			
			_currentLevel.LevelBoards.RemoveAt(SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx);
			SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx = 0;
			// The inputs and the grid show the board left.
			_currentBoard = _currentLevel.LevelBoards[0];
			Events.Instance.Raise(new BoardChangesEvent());
			RefreshWidgets();
		}

		public void ApplySettings()
		{
			// If either number fails to parse, both fall back to 9 before the range checks, so a
			// valid row value is dropped along with a bad column.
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
				r = c = 9;
			}

			// Out-of-range values are replaced by the maximum rather than rejected: a row count of
			// 0, or of the visible count plus one, becomes the visible row count.
			if (r > Constants.Constants.VisibleBoardRowCount || r <= 0) r = Constants.Constants.VisibleBoardRowCount;
			if (c > Constants.Constants.VisibleBoardColCount || c <= 0) c = Constants.Constants.VisibleBoardColCount;
			BoardProfile newBoard = BoardProfile.GenerateNewBoard(r, c);
			// The board at the current index is replaced by a freshly generated one, so pieces
			// placed on the old board are not carried over.
			_currentLevel.LevelBoards[SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx] = newBoard;
			_currentBoard = newBoard;
			Events.Instance.Raise(new BoardChangesEvent());
			RefreshWidgets();
		}

		public void ChangeBoard()
		{
			int newIdx = _boardIdxSelectDropdown.value;
			// Choosing the entry that is already selected returns before any event is raised.
			if (SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx == newIdx) return;
			
			SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx = newIdx;
			_currentBoard = _currentLevel.LevelBoards[newIdx];
			Events.Instance.Raise(new BoardChangesEvent());
			RefreshWidgets();
		}

		public void ChangeSide()
		{
			// The selected label is parsed back into Side, and Enum.Parse throws if the label
			// names no Side value.
			string text = _nextBoardSideDropdown.options[_nextBoardSideDropdown.value].text;

			if (_currentLevel.NextBoardSide.ToString() == text) return;
			
			_currentLevel.NextBoardSide = (Side)System.Enum.Parse(typeof(Side), text);
			RefreshWidgets();
		}
	}
}
