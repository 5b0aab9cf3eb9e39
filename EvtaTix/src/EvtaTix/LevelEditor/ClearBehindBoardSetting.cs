/*
 * Edits the JELLY_BLOCKER target count. Scrolling boards use the editor's shared objectives, and
 * other board types use the current board's own. The input field shows the stored count and writes
 * typed values back. CountAllLayers fills the target with the summed layers of layered
 * behind-board blockers.
 */
using System;
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
    public class ClearBehindBoardSetting : MonoBehaviour
    {
        [SerializeField]
        private InputField _targetInput;

        private BoardProfile _currentBoard;
        private LevelObjective _currentObjective;

        private void OnEnable()
        {
            var currLevel = SingletonGameObject<LevelManager>.Instance.CurrentLevelInfo;
            _currentBoard = currLevel.LevelBoards[SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx];
            if (currLevel.BoardType == GameBoardType.ScrollingBoard)
            {
                _currentObjective = SingletonGameObject<LevelEditorManager>.Instance.CurrentObjectives;
            }
            else
            {
                _currentObjective = _currentBoard.BoardObjectives;
            }
            DrawUI();
        }

        private void DrawUI()
        {
            // A missing key is added as 0, which writes it into the objective so the read below
            // and later assignments always find it.
            if(!_currentObjective.Objectives.ContainsKey("JELLY_BLOCKER"))
                _currentObjective.Objectives.Add("JELLY_BLOCKER", 0);

            _targetInput.text = _currentObjective.Objectives["JELLY_BLOCKER"].ToString();
        }


        public void OnInputEnd()
        {
            var numLayers = 0;
            // Any parse failure (empty text, non-digits, overflow) logs an error and stores 0,
            // which DrawUI then shows.
            try
            {
                numLayers = int.Parse(_targetInput.text);
            }
            catch
            {
                Debug.LogError("Cannot parse target");
                numLayers = 0;
            }
            _currentObjective.Objectives["JELLY_BLOCKER"] = numLayers;
            DrawUI();
        }

        public void CountAllLayers()
        {
            var totalCount = 0;
            // Null slots and other piece types are skipped: blockers with layers 2 and 3 give a
            // total of 5.
            foreach (var behindPiece in _currentBoard.BehindBoardPieces)
            {
                if (behindPiece == null || behindPiece.Type != BoardPieceType.MLayeredBehindBoardBlocker) continue;
                totalCount += behindPiece.Layer;
            }
            _targetInput.text = totalCount.ToString();
            // The sum goes through the same store-and-redraw path as typed input.
            OnInputEnd();
        }
    }
}
