using Newtonsoft.Json;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// One cell of the board. An invisible slot holds nothing and pieces never enter it. Pieces in
    /// the slot fall in its GravityDirection.
    /// </summary>
    public class SlotInfo : ObjectInfo
    {
        public SlotInfo()
        {
        }

        public SlotInfo(int row, int col, bool invisible = false, Gravity gravity = Gravity.Down) : base(row, col, string.Empty)
        {
            Invisible = invisible;
            GravityDirection = gravity;
        }

        public bool Invisible { get; set; }

        public Gravity GravityDirection { get; set; }

        [JsonIgnore]
        public override string Name
        {
            get { return Invisible ? "InvisibleSlot" : "Slot"; }
        }

        public bool ShouldSerializeInvisible()
        {
            return Invisible;
        }

        public bool ShouldSerializeGravityDirection()
        {
            return GravityDirection != Gravity.Down;
        }
    }
}
