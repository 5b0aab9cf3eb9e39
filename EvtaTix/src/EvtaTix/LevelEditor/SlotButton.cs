using System.Collections.Generic;
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
    /// <summary>
    /// One cell of the editor's grid. It shows what the board holds there: the slot (or a hole),
    /// the piece, a spawner and the piece behind the board. A click puts the editor's tool there.
    /// </summary>
    public class SlotButton : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private Text _label;

        private int _row;
        private int _col;
        private BoardProfile _board;

        public void Init(int row, int col, BoardProfile board)
        {
            _row = row;
            _col = col;
            _board = board;
            name = "Slot" + row + "_" + col;
            Draw();
        }

        /// <summary>
        /// The slot tool turns a slot into a hole, with nothing on it, and a hole into an empty slot.
        /// On a slot, the spawner tool adds or takes off a spawner, and a piece tool puts that piece
        /// in place, behind the board for a layered behind-board blocker; the same piece again takes
        /// it off.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            LevelEditorManager editor = SingletonGameObject<LevelEditorManager>.Instance;
            if (editor.SelectedTool == LevelEditorManager.SlotTool)
            {
                bool makeHole = _board.Slots[_row, _col] != null;
                _board.Slots[_row, _col] = makeHole ? null : new SlotInfo(_row, _col);
                _board.BoardPieces[_row, _col] = null;
                _board.Spawners[_row, _col] = null;
                _board.BehindBoardPieces[_row, _col] = null;
            }
            else if (_board.Slots[_row, _col] == null)
            {
                return;
            }
            else if (editor.SelectedTool == LevelEditorManager.SpawnerTool)
            {
                _board.Spawners[_row, _col] = _board.Spawners[_row, _col] == null ? new SpawnerInfo(_row, _col) : null;
            }
            else
            {
                BoardPieceInfo piece = editor.SpawnablePiecefromOptions();
                if (piece == null)
                {
                    return;
                }

                if (piece.Type == BoardPieceType.MLayeredBehindBoardBlocker)
                {
                    BehindBoardPieceInfo behind = _board.BehindBoardPieces[_row, _col];
                    _board.BehindBoardPieces[_row, _col] = behind != null && behind.Layer == piece.Layer ? null : new BehindBoardPieceInfo(_row, _col, piece.Type, piece.Layer);
                }
                else
                {
                    BoardPieceInfo old = _board.BoardPieces[_row, _col];
                    piece.Row = _row;
                    piece.Column = _col;
                    _board.BoardPieces[_row, _col] = old != null && old.Name == piece.Name && old.Layer == piece.Layer ? null : piece;
                }
            }
            Draw();
        }

        // For example "RedGem, Spawner" or "MLayeredMatchableMovable 3, MLayeredBehindBoardBlocker 2".
        private void Draw()
        {
            SlotInfo slot = _board.Slots[_row, _col];
            if (slot == null)
            {
                _label.text = "Hole";
                return;
            }

            List<string> shown = new List<string>();
            if (slot.Invisible)
            {
                shown.Add(slot.Name);
            }
            BoardPieceInfo piece = _board.BoardPieces[_row, _col];
            if (piece != null)
            {
                shown.Add(piece.Layer > 1 ? piece.Name + " " + piece.Layer : piece.Name);
            }
            if (_board.Spawners[_row, _col] != null)
            {
                shown.Add(LevelEditorManager.SpawnerTool);
            }
            BehindBoardPieceInfo behind = _board.BehindBoardPieces[_row, _col];
            if (behind != null)
            {
                shown.Add(behind.Name + " " + behind.Layer);
            }
            _label.text = string.Join(", ", shown);
        }
    }
}
