/*
 * Shows the spawn queue of the editor's current board as one button per queued piece, parented
 * under this object. The buttons are rebuilt from the board on enable and on every
 * BoardChangesEvent, and the board is looked up again by the editor's current board index each
 * time. Adding a piece appends one button without a rebuild. Deleting a piece rebuilds the list so
 * each button's index matches its piece's position. AddToQueue needs a draw to have set the
 * current board first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using EvtaTix.Match.Core;

namespace EvtaTix.LevelEditor
{
    public class SpawneQueueScrollViewController : MonoBehaviour
    {
        [SerializeField]
        private GameObject _queueButton;
        private LevelEditorManager _editor;
        private BoardProfile _currentBoard;

        // Use this for initialization
        void Awake()
        {
            _editor = SingletonGameObject<LevelEditorManager>.Instance;

            // The listener is added in Awake and removed only in OnDestroy, so the view keeps
            // redrawing on board changes even while it is disabled.
            Events.Instance.AddListener<BoardChangesEvent>(OnBoardChanged);
        }

        private void OnDestroy()
        {
            Events.Instance.RemoveListener<BoardChangesEvent>(OnBoardChanged);
        }

        private void OnEnable()
        {
            DrawSpawnQueue();
        }

        public void AddToQueue()
        {
            BoardPieceInfo info = _editor.SpawnablePiecefromOptions();
            if (info == null)
            {
                return;
            }
            
            _currentBoard.SpawnQueue.Add(info);

            // The new piece is last, so its index is the old count: a queue of 3 grows to 4 and
            // the new button gets index 3.
            int idx = _currentBoard.SpawnQueue.Count - 1;
            GameObject btn = Instantiate(_queueButton);
            btn.GetComponent<QueueButton>().Init(idx, info, DeletefromQueue);
            btn.transform.SetParent(transform);
        }

        private void DeletefromQueue(int index)
        {
            // The rebuild renumbers the later buttons. After deleting index 1 of 4, the piece that
            // was at 2 moves to 1, and a button still holding 2 would remove the wrong piece.
            _currentBoard.SpawnQueue.RemoveAt(index);

            DrawSpawnQueue();
        }

        private void OnBoardChanged(BoardChangesEvent msg)
        {
            DrawSpawnQueue();
        }

        private void DrawSpawnQueue()
        {
            DestroyAllChildren();

            _currentBoard = SingletonGameObject<LevelManager>.Instance.CurrentLevelInfo.LevelBoards[SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx];
            List<BoardPieceInfo> queue = _currentBoard.SpawnQueue;
            if (queue == null || queue.Count == 0)
            {
                // An empty or missing queue is replaced with a fresh list so that AddToQueue can
                // append to it.
                _currentBoard.SpawnQueue = new List<BoardPieceInfo>();

                return;
            }

            int count = queue.Count;
            for (int i = 0; i < count; ++i)
            {
                BoardPieceInfo piece = queue[i];
                GameObject btn = Instantiate(_queueButton);
                btn.GetComponent<QueueButton>().Init(i, piece, DeletefromQueue);
                btn.transform.SetParent(transform);
            }
        }

        private void DestroyAllChildren()
        {
            foreach (Transform child in transform)
            {
                // Destroy takes effect at the end of the frame, so the children can be destroyed
                // while the transform is being iterated.
                Destroy(child.gameObject);
            }
        }
    }
}
