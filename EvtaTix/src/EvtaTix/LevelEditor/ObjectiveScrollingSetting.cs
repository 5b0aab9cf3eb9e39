/*
 * Builds the level's scrolling path of objective nodes and shows it as a row of buttons. OnEnable
 * takes the list held by the level's ScrollingPath, so AddNode and DeleteNode edit the level data
 * directly. Each edit is followed by DrawAllNodes, which rebuilds the buttons. A node is built
 * from the objectives gathered in the editor manager at the time it is added, and OnDisable resets
 * those objectives.
 */
using System;
using System.Collections.Generic;
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
	public class ObjectiveScrollingSetting : MonoBehaviour
	{
		[SerializeField] private Dropdown _directionDropdown;
		[SerializeField] private InputField _moveCountInput;
		[SerializeField] private GameObject _moveSettings;
		[SerializeField] private Toggle _endNodeToggle;
		[SerializeField] private Transform _scrollingPath;
		[SerializeField] private GameObject _scrollingNodePrefab;

		private List<ObjectiveScrollingNode> _path;

		private void OnEnable()
		{
			_path = SingletonGameObject<LevelManager>.Instance.CurrentLevelInfo.ScrollingPath.ObjectivePaths;
			DrawAllNodes();
		}

		public void AddNode()
		{
			LevelObjective currentObjectives = SingletonGameObject<LevelEditorManager>.Instance.CurrentObjectives;
			
			// A node is only added when at least one objective has been set.
			if (currentObjectives == null || currentObjectives.Objectives.Count == 0) return;
			
			ObjectiveScrollingNode node = new ObjectiveScrollingNode();
			node.Objective = new LevelObjective(currentObjectives);

			// An end node stores no side or count. Otherwise the direction label must match a Side
			// name for Enum.Parse to succeed.
			if (_endNodeToggle.isOn)
			{
				node.IsEndNode = true;
			}
			else
			{
				node.ScrollingSide = (Side) Enum.Parse(typeof(Side), _directionDropdown.options[_directionDropdown.value].text);
				try
				{
					node.ScrollingCount = int.Parse(_moveCountInput.text);
				}
				catch
				{
					Debug.LogError("Cannot parse the move count");
					// A move count that fails to parse is stored as 0, and the node is still
					// added.
					node.ScrollingCount = 0;
				}
			}
			
			_path.Add(node);
			DrawAllNodes();
		}

		private void DeleteNode(int index)
		{
			_path.RemoveAt(index);
			DrawAllNodes();
		}

		/// <summary>
		/// Hides the side and count inputs while the end-node toggle is on, because AddNode ignores
		/// them then.
		/// </summary>
		public void OnToggle()
		{
			if (_endNodeToggle.isOn)
			{
				_moveSettings.SetActive(false);
			}
			else
			{
				_moveSettings.SetActive(true);
			}
		}

		private void DrawAllNodes()
		{
			// Every button is re-created with its current list position, so after a removal the
			// indices passed to DeleteNode still match the list.
			foreach (Transform child in _scrollingPath) Destroy(child.gameObject);
			int i = 0;
			foreach (ObjectiveScrollingNode node in _path)
			{
				GameObject newBtn = Instantiate(_scrollingNodePrefab);
				newBtn.GetComponent<ScrollingNodeButton>().Init(i, node, DeleteNode);
				newBtn.transform.SetParent(_scrollingPath);
				i++;
			}
		}

		private void OnDisable()
		{
			SingletonGameObject<LevelEditorManager>.Instance.CurrentObjectives.Reset();
		}
	}
}
