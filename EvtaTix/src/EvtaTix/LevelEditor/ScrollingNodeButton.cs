/*
 * A button for one scrolling-path node. It shows "End" or the side and move count, and reports its
 * stored index through the Init callback when clicked. While the pointer is over it, it draws the
 * node's objectives as an immediate-mode GUI button.
 */
using System;
using System.Collections.Generic;
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
	public class ScrollingNodeButton : MonoBehaviour
	{
		[SerializeField] private Text _pieceText;

		private int _index;

		private Action<int> _callback;
		
		private bool _drawTooltip;
		private string _objectivesToShow;

		private Rect _currentRect;

		public void Init(int index, ObjectiveScrollingNode node, Action<int> btnCallback)
		{
			_drawTooltip = false;
			_index = index;
			_callback = btnCallback;

			// The tooltip is a fixed 500 by 200 rectangle at the top-left corner of GUI space.
			_currentRect = new Rect(0, 0, 500, 200);
			
			if (node.IsEndNode)
			{
				_pieceText.text = "End";
			}
			else
			{
				_pieceText.text = node.ScrollingSide + " : " + node.ScrollingCount;
			}

			// A node without objectives leaves the tooltip text null.
			if (node.Objective == null) return;

			foreach (KeyValuePair<string, int> pair in node.Objective.Objectives)
			{
				// Each objective adds a "name : count" line. Appending starts from null, which
				// string concatenation treats as empty.
				_objectivesToShow += String.Format("{0} : {1}\n", pair.Key, pair.Value);
			}
		}

		public void OnClick()
		{
			_callback(_index);
		}

		public void OnMouseEnter()
		{
			_drawTooltip = true;
		}

		public void OnMouseExit()
		{
			_drawTooltip = false;
		}

		void OnGUI()
		{
			// OnGUI runs on every GUI event, so the flag set by the enter and exit handlers
			// decides whether the box is drawn.
			if (!_drawTooltip) return;
			GUI.Button(_currentRect, _objectivesToShow);
		}
	}
}
