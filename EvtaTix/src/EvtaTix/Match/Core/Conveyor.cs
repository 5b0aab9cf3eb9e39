using System.Collections.Generic;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A conveyor belt over a path of slots; after each turn it moves every piece on it one slot
    /// along the path, the piece on the last slot going round to the first.
    /// </summary>
    public class Conveyor : MonoBehaviour
    {
        Board _board;
        readonly List<GameObject> _segments = new List<GameObject>();

        public ConveyorInfo Info { get; private set; }

        public void Init(Board board, ConveyorInfo info)
        {
            _board = board;
            Info = info;
            board.RegisterConveyor(this);
        }

        /// <summary>
        /// Puts one belt segment on each slot of the path.
        /// </summary>
        public void DrawConveyorBelts()
        {
            foreach (GameObject segment in _segments)
            {
                Destroy(segment);
            }
            _segments.Clear();

            for (int i = 0; i < Info.Path.Count; i++)
            {
                Slot slot = _board.GetSlot(Info.Path[i].row, Info.Path[i].column);
                if (slot == null)
                {
                    continue;
                }
                GameObject segment = new GameObject("ConveyorSegment" + i);
                segment.transform.SetParent(transform, false);
                segment.transform.position = slot.transform.position;
                _segments.Add(segment);
            }
        }

        /// <summary>
        /// True when at least one piece moved.
        /// </summary>
        public bool Move()
        {
            return _board.MoveAlongPath(Info.Path);
        }
    }
}
