using Newtonsoft.Json;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A piece under a slot (for example a jelly); each match on the slot above removes one Layer.
    /// </summary>
    public class BehindBoardPieceInfo : ObjectInfo
    {
        int _layer = 1;

        public BehindBoardPieceInfo()
        {
        }

        public BehindBoardPieceInfo(int row, int col, BoardPieceType type, int layer) : base(row, col, string.Empty)
        {
            Type = type;
            Layer = layer;
        }

        public BoardPieceType Type { get; set; }

        public int Layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        /// <summary>
        /// The prefab name is the piece type, e.g. MLayeredBehindBoardBlocker.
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
