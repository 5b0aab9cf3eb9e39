using System.Collections.Generic;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// One cell of the board. A locked slot neither takes in nor lets out a piece until its lock
    /// runs out.
    /// </summary>
    public class Slot : MonoBehaviour
    {
        float _lockedUntil;
        readonly List<BoardBaseObject> _visitors = new List<BoardBaseObject>();

        public SlotInfo Info { get; private set; }

        /// <summary>
        /// The portal end on this slot, or null.
        /// </summary>
        public Tunnel Tunnel { get; private set; }

        public bool IsLocked
        {
            get { return Time.time < _lockedUntil; }
        }

        /// <summary>
        /// Whether falling pieces can reach the slot from a spawner (set by the board).
        /// </summary>
        public bool IsReachable { get; set; }

        /// <summary>
        /// The pieces that have entered the slot since the visitors were last cleared.
        /// </summary>
        public List<BoardBaseObject> Visitors
        {
            get { return _visitors; }
        }

        public void Init(Board board, SlotInfo info)
        {
            Info = info;
            Tunnel = null;
            _lockedUntil = 0f;
            _visitors.Clear();
            board.RegisterSlot(this);
        }

        /// <summary>
        /// Locks the slot for that many seconds from now; a longer lock already running is kept.
        /// </summary>
        public void LockSlot(float seconds)
        {
            _lockedUntil = Mathf.Max(_lockedUntil, Time.time + seconds);
        }

        public void SetPortal(PortalInfo info, Portal portal)
        {
            bool isOutlet = Info.Row == info.OutletRow && Info.Column == info.OutletColumn;
            Tunnel = new Tunnel(portal, info, isOutlet);
        }
    }
}
