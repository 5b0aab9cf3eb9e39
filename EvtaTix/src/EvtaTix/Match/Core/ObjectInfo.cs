/*
 * Abstract base holding a grid position and a name, all excluded from Json.NET serialization;
 * subclasses can override Name to compute it from their own values.
 */
namespace EvtaTix.Match.Core {

	public abstract class ObjectInfo {
        private string _name = "BaseObject";

	    public ObjectInfo() { }
        
	    public ObjectInfo(int row, int col, string name) {
            Row = row;
            Column = col;
            Name = name;
	    }

	    [Newtonsoft.Json.JsonIgnore]
        public int Row { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public int Column { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public virtual string Name {
            get {return _name;}
            protected set {_name = value;}
        }
	   
    }
}
