using Newtonsoft.Json;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A collector on a slot takes in the collectibles that reach it.
    /// </summary>
    public class CollectorInfo : ObjectInfo
    {
        public CollectorInfo()
        {
        }

        public CollectorInfo(int row, int col) : base(row, col, string.Empty)
        {
        }

        [JsonIgnore]
        public override string Name
        {
            get { return "Collector"; }
        }
    }
}
