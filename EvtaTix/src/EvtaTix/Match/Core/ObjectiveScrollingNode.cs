using System;

namespace EvtaTix.Match.Core
{
	/// <summary>
	/// Base class for the extents of a scrolling board. This extent can be the end of a path, or just an extent.
	/// </summary>
	[Serializable]
	public class ObjectiveScrollingNode
	{
        public ObjectiveScrollingNode(ObjectiveScrollingNode newNode)
        {
            // The objective is copied through its copy constructor, so the new node does not share
            // it with the source.
            Objective = new LevelObjective(newNode.Objective);
            ScrollingSide = newNode.ScrollingSide;
            ScrollingCount = newNode.ScrollingCount;
            IsEndNode = newNode.IsEndNode;
        }

        public ObjectiveScrollingNode()
        {
            
        }

		public LevelObjective Objective
		{
            get; set;
        }

		public Side ScrollingSide
		{
            get; set;
        }

		public int ScrollingCount
		{
            get; set;
        }

		public bool IsEndNode
		{
            get; set;
        }
    }
}
