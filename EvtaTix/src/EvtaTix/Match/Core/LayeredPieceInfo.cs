using Newtonsoft.Json;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A piece over or under a slot: its type, which names its prefab, and its layers.
    /// </summary>
    public abstract class LayeredPieceInfo : ObjectInfo
    {
        int _layer = 1;

        public BoardPieceType Type { get; set; }

        public int Layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        /// <summary>
        /// The prefab name is the piece type, e.g. Cage or MLayeredBehindBoardBlocker.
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
