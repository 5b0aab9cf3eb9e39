using Newtonsoft.Json;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A piece over a slot (for example a cage) that holds the piece under it until it is broken.
    /// </summary>
    public class AboveBoardPieceInfo : ObjectInfo
    {
        int _layer = 1;

        public AboveBoardPieceInfo()
        {
        }

        public AboveBoardPieceInfo(int row, int col, BoardPieceType type) : base(row, col, string.Empty)
        {
            Type = type;
        }

        public BoardPieceType Type { get; set; }

        public int Layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        /// <summary>
        /// The prefab name is the piece type, e.g. Cage.
        /// </summary>
        [JsonIgnore]
        public override string Name
        {
            get { return Type.ToString(); }
        }

        public bool ShouldSerializeLayer()
        {
            return _layer != 1;
        }
    }
}
