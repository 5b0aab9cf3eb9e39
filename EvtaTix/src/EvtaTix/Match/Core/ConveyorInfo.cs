using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A conveyor belt over a path of adjacent slots; after each turn every piece on it moves one
    /// slot along the path, and the piece on the last slot goes round to the first.
    /// </summary>
    public class ConveyorInfo : ObjectInfo
    {
        List<BoardCoordinates> _path = new List<BoardCoordinates>();

        public ConveyorInfo()
        {
        }

        public List<BoardCoordinates> Path
        {
            get { return _path; }
            set { _path = value; }
        }

        [JsonIgnore]
        public override string Name
        {
            get { return "Conveyor"; }
        }
    }
}
