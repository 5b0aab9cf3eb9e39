using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Pieces that an object creator puts on the board: Info replaces OriginObj, and Count - 1 more
    /// copies replace random pieces, all after Delay.
    /// </summary>
    public class CreatedObjectInfo
    {
        public CreatedObjectInfo(GameObject originObj, BoardPieceInfo info, int count, float delay)
        {
            OriginObj = originObj;
            Info = info;
            Count = count;
            Delay = delay;
        }

        public GameObject OriginObj { get; set; }

        public BoardPieceInfo Info { get; set; }

        public int Count { get; set; }

        public float Delay { get; set; }
    }
}
