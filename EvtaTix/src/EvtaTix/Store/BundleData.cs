using System.Collections.Generic;

namespace EvtaTix.Store {
	/// <summary>
	/// A bundle as the server sends it with a mail: the items it gives.
	/// </summary>
	public class BundleData {
		public Dictionary<string, int> reward;
	}
}
