using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Sits on a slot and creates the pieces that fall into it. A collectible spawner also drops
    /// collectibles while the level needs more of them on the board.
    /// </summary>
    public class Spawner : MonoBehaviour
    {
        public SpawnerInfo Info { get; private set; }

        public bool IsCollectibleSpawner { get; private set; }

        /// <summary>
        /// Layer of the collectibles it creates.
        /// </summary>
        public int CollectibleLayer { get; private set; }

        public void Init(Board board, SpawnerInfo info)
        {
            Info = info;
            IsCollectibleSpawner = false;
            CollectibleLayer = 1;
            board.RegisterSpawner(this);
        }

        public void SetAsCollectibleSpawner(int layer)
        {
            IsCollectibleSpawner = true;
            CollectibleLayer = layer;
        }
    }
}
