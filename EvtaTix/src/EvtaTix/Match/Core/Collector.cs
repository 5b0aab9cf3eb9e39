using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Sits on a slot; a collectible that comes to rest on it is collected.
    /// </summary>
    public class Collector : MonoBehaviour
    {
        public CollectorInfo Info { get; private set; }

        public void Init(Board board, CollectorInfo info)
        {
            Info = info;
            board.RegisterCollector(this);
        }
    }
}
