using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// An object hidden under the board, Width by Height slots from its top left slot (Info.Row,
    /// Info.Column) rightwards and downwards. It is found, and counts for the objectives, once no
    /// behind-board piece covers any of its slots.
    /// </summary>
    public class HiddenObject : MonoBehaviour
    {
        [SerializeField]
        string _objectiveID = "HIDDEN_OBJECT";

        Board _board;

        public HiddenObjectInfo Info { get; private set; }

        public int Width
        {
            get { return Info.Width; }
        }

        public int Height
        {
            get { return Info.Height; }
        }

        public bool IsFound { get; private set; }

        public void Init(Board board, HiddenObjectInfo info)
        {
            _board = board;
            Info = info;
            IsFound = false;
            board.RegisterHiddenObject(this);
        }

        /// <summary>
        /// Called when a behind-board piece over it goes; reports the object when nothing covers it
        /// any more.
        /// </summary>
        public void CheckFound(float delay)
        {
            if (IsFound)
            {
                return;
            }

            for (int r = Info.Row; r > Info.Row - Height; r--)
            {
                for (int c = Info.Column; c < Info.Column + Width; c++)
                {
                    if (_board.GetBehindBoardPiece(r, c) != null)
                    {
                        return;
                    }
                }
            }

            IsFound = true;
            Events.Instance.Raise(new CollectEvent
            {
                Name = string.IsNullOrEmpty(_objectiveID) ? "HIDDEN_OBJECT" : _objectiveID,
                SpecialId = Info.Name,
                Position = transform.position,
                Delay = delay
            });
            _board.DestroyHiddenObject(this, delay);
        }
    }
}
