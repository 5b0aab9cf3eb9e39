using System;
using Newtonsoft.Json;

namespace EvtaTix.Match.Core { 
    /// <summary>
    /// Hidden object covering a Width by Height block of cells from Row, Column; Name is derived
    /// from its shape, so nothing is stored in the base name.
    /// </summary>
    public class HiddenObjectInfo : ObjectInfo {
	    private int _width = 1;
	    private int _height = 1;
	    private int _type = 1;

	    public HiddenObjectInfo() { }

	    public HiddenObjectInfo(int row, int col, int width, int height, int type) : base(row, col, string.Empty) {
		    Width = width;
		    Height = height;
		    Type = type;
	    }

	    /// <summary>
	    /// Copy constructor; a copy serializes the same as the source because all fields are plain
	    /// ints.
	    /// </summary>
	    public HiddenObjectInfo(HiddenObjectInfo info) : this(info.Row, info.Column, info.Width, info.Height, info.Type) { }

	    public int Width {
		    get { return _width; }
		    set { _width = value;}
	    }

	    public int Height {
		    get { return _height; }
		    set { _height = value;}
	    }

	    public int Type {
		    get { return _type; }
		    set { _type = value; }
	    }

	    [JsonIgnore]
	    public override string Name
	    {
		    get {
			    // Shape decides the name, e.g. 2x2 gives SquareHiddenObject, 1x3
			    // VerticalHiddenObject and 3x1 HorizontalHiddenObject.
			    if (Width == Height)
			    {
				    return "SquareHiddenObject";
			    }
			    else if(Width < Height)
			    {
				    return "VerticalHiddenObject";
			    }
			    return "HorizontalHiddenObject";
		    }
	    }

	    //these ShouldSerialize functions used by JSON.Net to determine if it needs to serialize anything
		//for these properties that have default values, then, if they are equal to their defaults, ignore them
	    public bool ShouldSerializeWidth()
	    {
		    // Each default here must match its field initializer, or a value of 1 would be dropped
		    // on save and come back wrong on load.
		    return !Width.Equals(1);
	    }

	    public bool ShouldSerializeHeight() {
		    return !Height.Equals (1);
	    }

	    public bool ShouldSerializeType() {
		    return !Type.Equals (1);
	    }

    }
}
