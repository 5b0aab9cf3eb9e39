using Newtonsoft.Json;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Links two slots: a piece that leaves the inlet slot in its gravity direction comes out of the
    /// outlet slot.
    /// </summary>
    public class PortalInfo
    {
        public PortalInfo()
        {
        }

        public PortalInfo(int inletRow, int inletColumn, int outletRow, int outletColumn)
        {
            InletRow = inletRow;
            InletColumn = inletColumn;
            OutletRow = outletRow;
            OutletColumn = outletColumn;
        }

        public int InletRow { get; set; }

        public int InletColumn { get; set; }

        public int OutletRow { get; set; }

        public int OutletColumn { get; set; }

        [JsonIgnore]
        public string InletName
        {
            get { return "PortalInlet"; }
        }

        [JsonIgnore]
        public string OutletName
        {
            get { return "PortalOutlet"; }
        }
    }
}
