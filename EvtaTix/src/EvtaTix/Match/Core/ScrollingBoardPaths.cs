using System;
using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
	/// <summary>
	/// Base class for every scrolling board configuration.
	/// </summary>
	[Serializable]
	public class ScrollingBoardPaths
	{
		private ScrollingBoardType _type;

		// Max amount of pixels allowed for the boundaries of the board.
		private int _maxDistanceFromBound;

		// Objective nodes describing how the board scrolls as the objectives are completed.
		private List<ObjectiveScrollingNode> _objectivePaths = new List<ObjectiveScrollingNode>();

		public ScrollingBoardPaths()
		{
			ObjectivePaths = new List<ObjectiveScrollingNode>();
		}

		public ScrollingBoardPaths(ScrollingBoardPaths newPaths)
		{
            Type = newPaths.Type;
            MaxDistanceFromBound = newPaths.MaxDistanceFromBound;

            // Every node is copied so the new paths own their own nodes and objectives.
            ObjectivePaths = newPaths.ObjectivePaths.ConvertAll(node =>
            {
                return new ObjectiveScrollingNode(node);
            });
        }

		public ScrollingBoardType Type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
			}
		}

		public List<ObjectiveScrollingNode> ObjectivePaths
		{
			get
			{
				return _objectivePaths;
			}
			set
			{
				_objectivePaths = value;
			}
		}

		public int MaxDistanceFromBound
		{
			get
			{
				return _maxDistanceFromBound;
			}
			set
			{
				_maxDistanceFromBound = value;
			}
		}

		/// <summary>
		/// Type is kept; only paths and the bound are cleared.
		/// </summary>
		public void Reset()
		{
			ObjectivePaths.Clear();
			MaxDistanceFromBound = 0;
		}

		/// <summary>
		/// Json.NET ShouldSerialize hook: ObjectiveTriggered is left out of the JSON, so a missing
		/// Type on load falls back to the default.
		/// </summary>
		public bool ShouldSerializeType()
		{
			return _type != ScrollingBoardType.ObjectiveTriggered;
		}

		public bool ShouldSerializeObjectivePaths()
		{
			// An empty list is not written.
			return ObjectivePaths.Count > 0;
		}

		public bool ShouldSerializeMaxDistanceFromBound()
		{
			return MaxDistanceFromBound != 0;
		}
	}
}
