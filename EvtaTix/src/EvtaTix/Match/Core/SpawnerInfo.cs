namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A spawner on a slot creates the pieces that fall into that slot.
    /// </summary>
    public class SpawnerInfo : ObjectInfo
    {
        public SpawnerInfo()
        {
        }

        public SpawnerInfo(int row, int col) : base(row, col, "Spawner")
        {
        }
    }
}
