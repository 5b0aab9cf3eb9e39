/*
 * Describes one board piece's setup on top of the grid position from its base: its kind, colors,
 * layer count, whether it is matchable or movable, its film side and an optional nested piece it
 * can create. Instances come from the full constructor, the copy constructor that chains into it,
 * or the parameterless one plus setters. Each ShouldSerialize method lets Json.NET drop a property
 * still at its default, and Name builds a readable label.
 */
using System;
using Newtonsoft.Json;

namespace EvtaTix.Match.Core {
    public class BoardPieceInfo : ObjectInfo {

        BoardPieceType _type;
        BoardPieceColor _color;
        BoardPieceInfo _pieceToCreate;
        BoardPieceColor _secondaryColor;

        /// <summary>
        /// PieceToCreate is passed by reference, so the copy and the source share one nested piece
        /// object.
        /// </summary>
        public BoardPieceInfo(BoardPieceInfo info) : this(info.Row, info.Column, info.Layer, info.Type, info.Color, info.IsMatchable, info.IsMovable,
            info.PieceToCreate, info.SecondaryColor, info.FilmSide)
        {
        }

        /// <summary>
        /// These initializers are the defaults the ShouldSerialize methods test, so omitted
        /// properties read back unchanged when deserialized through the parameterless constructor.
        /// </summary>
        int _layer = 1;
        bool _isMatchable = true;
        bool _isMovable = true;
        Side _filmSide = Side.Left;

        /// <summary>
        /// Row and Column are set here, not through the base constructor, so the base name field
        /// keeps its initial value.
        /// </summary>
        public BoardPieceInfo(int row, int col, int layer, BoardPieceType newType, BoardPieceColor newColor, bool matchable, bool movable, BoardPieceInfo newPiece = null, BoardPieceColor secondaryColor = BoardPieceColor.RandomColor, Side filmSide = Side.Left) {
            Row = row;
            Column = col;
            Layer = layer;
            Type = newType;
            Color = newColor;
            IsMatchable = matchable;
            IsMovable = movable;
            PieceToCreate = newPiece;
            SecondaryColor = secondaryColor;
            FilmSide = filmSide;
        }

        public BoardPieceInfo() {
        }

        public int Layer {
	        get {return _layer;}
            set {_layer = value;}
        }

        public BoardPieceType Type {
	        get {return _type;}
            set {_type = value;}
        }

        public BoardPieceColor Color {
	        get {return _color;}
            set {_color = value;}
        }

        public bool IsMatchable {
	        get {return _isMatchable;}
            set {_isMatchable = value;}
        }

        public bool IsMovable {
	        get {return _isMovable;}
            set {_isMovable = value;}
        }

        public BoardPieceInfo PieceToCreate {
	        get {return _pieceToCreate;}
            set {_pieceToCreate = value;}
        }

        public BoardPieceColor SecondaryColor {
	        get {return _secondaryColor;}
            set {_secondaryColor = value;}
        }

        public Side FilmSide {
            get { return _filmSide; }
            set { _filmSide = value; }
        }


        /// <summary>
	    /// Nicely formatted for debugging purposes
	    /// </summary>
	    [JsonIgnore]
        public override string Name {
	        get {

                // Relies on the enum's underlying order: each type declared before
                // MultiLayeredBlocker is labelled Color.ToString() followed by Type.ToString().
                if ((int)Type < (int)BoardPieceType.MultiLayeredBlocker) {
                    return Color.ToString()  + Type.ToString();
                }
                if (Type.Equals(BoardPieceType.MultiLayeredBlocker)) {
                    string matchable = IsMatchable ? "Matchable" : "NonMatchable";
                    string movable = IsMovable ? "Movable" : "Immovable";
		            return "MLayered" + matchable + movable;
                }
                if (Type.Equals(BoardPieceType.ColorWheel)) {
		            // Layer 5 gives FiveColorWheel, and any other layer, say 4, gives
		            // SixColorWheel.
		            return (Layer == 5 ? "Five" : "Six") + Type.ToString();
                }

                return Type.ToString();
	        }
        }

	    //these ShouldSerialize functions used by JSON.Net to determine if it needs to serialize anything
		//for these properties that have default values, then, if they are equal to their defaults, ignore them
	    public bool ShouldSerializeIsMovable() {
		    // Json.NET calls ShouldSerialize plus the property name before writing it, so false
		    // omits IsMovable while it is true.
		    bool defaultIsMovable = true;
		    return !_isMovable.Equals(defaultIsMovable);
	    }

        public bool ShouldSerializeIsMatchable() {
		    bool defaultIsMatchable = true;
		    return !_isMatchable.Equals(defaultIsMatchable);
	    }

	    public bool ShouldSerializeType() {
		    return !_type.Equals(BoardPieceType.Gem);
	    }

	    public bool ShouldSerializeColor() {
		    return !_color.Equals(BoardPieceColor.RandomColor);
	    }
	
	    public bool ShouldSerializePieceToCreate() {
		    // A nested piece that is not null is serialized with these same rules.
		    return !(_pieceToCreate == null);
	    }
	
	    public bool ShouldSerializeLayer() {
		    // For example, Layer 5 is written and Layer 1 is left out.
		    return !_layer.Equals(1);
	    }

	    public bool ShouldSerializeSecondaryColor() {
		    return !_secondaryColor.Equals(BoardPieceColor.RandomColor);
	    }

	    public bool ShouldSerializeFilmSide() {
		    return !_filmSide.Equals(Side.Left);
	    }
    }
}
