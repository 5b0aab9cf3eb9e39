/*
 * Plays a list of prefabs in order, one step at a time. Begin resets state and instantiates the
 * first enabled prefab, then enables and counts every SequenceItem on that instance. Each
 * SEQUENCE_ITEM_STOP with this sequence id lowers the count; at zero the instance is disabled and
 * destroyed, and the next enabled prefab takes its place. When the list runs out,
 * SEQUENCE_TERMINATE arrives or the object is destroyed, End removes the listener, raises
 * SEQUENCE_END and can destroy this object. The flags _destroyingSequenceItems, _terminating and
 * _sequenceEnded keep re-entrant calls from tearing down twice.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using EvtaTix.Utilities;
using UnityEngine;

public class GameObjectSequencer : MonoBehaviour
{
	/// <summary>
	/// One entry of the inspector list; entries that are not enabled are skipped without being
	/// instantiated.
	/// </summary>
	[Serializable]
	private struct SequenceItemInfo
	{
		public GameObject sequenceItemPrefab;
		public bool isEnabled;
	}

	[SerializeField]
	private Transform _sequenceItemParent;

	[SerializeField]
	private SequenceItemInfo[] _sequenceItemList;

	[SerializeField]
	private bool _selfDeleteWhenDone = true;

	private GameObject _currentSequenceItemGameObject;
	private List<SequenceItem> _currentSequenceItems;

	/// <summary>
	/// Time.time of the last analytic, used to give each step's duration.
	/// </summary>
	private float _previousAnalyticTime;
	/// <summary>
	/// The last item index and sequence id reported, so SendFteAnalytic reports each step once.
	/// </summary>
	private int _previousItemIndex;
	private int _previousSequenceId;

	/// <summary>
	/// Number of enabled items still expected to send SEQUENCE_ITEM_STOP for the current step.
	/// </summary>
	private int _sequenceItemsEnabledCount;

	private int _currentItemIndex;
	private int _sequenceId;
	private int _runCount;
	private int _analyticStepCount;
	private bool _sequenceEnded;
	private bool _destroyingSequenceItems;
	private bool _terminating;
	private bool _queueTerminate;
	private bool _skipUI;
	private bool _dontDestroyOnLoad;
	
	/// <summary>
	/// Looked up on every access; only reached when neither a parent nor dontDestroyOnLoad is set.
	/// </summary>
	private Canvas Canvas
	{
		get { return SingletonGameObject<GameCanvas>.Instance.GetComponent<Canvas>(); }
	}

	public int RunCount
	{
		get { return _runCount; }
	}
	
	public int SequenceId
	{
		get { return _sequenceId; }
	}
	
	/// <summary>
	/// An explicit parent wins. With dontDestroyOnLoad and no parent it returns null, so the
	/// instance stays a root object, which DontDestroyOnLoad needs. Otherwise it falls back to the
	/// canvas.
	/// </summary>
	private Transform GetParentTransform()
	{
		if (_sequenceItemParent != null)
		{
			return _sequenceItemParent;
		}
		else if (_dontDestroyOnLoad)
		{
			return null;
		}
		else
		{
			// it's a very bad idea for this to ever default, but fine for testing
			return Canvas.transform;
		}

	}

	/// <summary>
	/// Read only by EnableSequenceItems, so it affects steps enabled after the call; Begin resets
	/// it to false.
	/// </summary>
	public void SkipUI(bool skip)
	{
		_skipUI = skip;
	}
	
	/// <summary>
	/// Throws when no entry is enabled. SEQUENCE_BEGIN is raised before this object starts
	/// listening, and the items are enabled last, once the listener is in place, so their stop
	/// events are counted.
	/// </summary>
	public void Begin(int sequenceId, int runCount, bool dontDestroyOnLoad)
	{
		_currentSequenceItemGameObject = null;
		_currentSequenceItems = null;
		_previousAnalyticTime = Time.time;

		_sequenceItemsEnabledCount = 0;
		
		// Starting at -1 lets SelectNextSequenceItem land on the first enabled entry and lets the
		// first step's analytic pass the duplicate check.
		_currentItemIndex = _previousItemIndex = -1;
		_sequenceId = sequenceId;
		_runCount = runCount;
		_analyticStepCount = 0;

		_sequenceEnded = false;
		_destroyingSequenceItems = false;
		_terminating = false;
		_queueTerminate = false;
		_skipUI = false;
		_dontDestroyOnLoad = dontDestroyOnLoad;
		_previousSequenceId = 0;
		
		bool success = SelectNextSequenceItem();
		if (success==false)
		{
			string exceptionstr = "ERROR: Sequence list empty.";
			
			DebugLog.LogError(exceptionstr);
			throw new Exception(exceptionstr);
		}
		
		// Let owner react to start
		Events.Instance.Raise<SequenceEvent>(new SequenceEvent
		{
			Event = SequenceEvent.EventType.SEQUENCE_BEGIN
		});
		
		// Listen for events coming back from SequenceItem
		Events.Instance.AddListener<SequenceEvent>(OnSequenceEvent);

		EnableSequenceItems();
	}

	/// <summary>
	/// Runs only once per Begin because of _sequenceEnded.
	/// </summary>
	private void End()
	{
		if (_sequenceEnded == true)
			return;

		_sequenceEnded = true;

		// Remove event listener
		Events.Instance.RemoveListener<SequenceEvent>(OnSequenceEvent);

		Events.Instance.Raise<SequenceEvent>(new SequenceEvent
		{
			Event = SequenceEvent.EventType.SEQUENCE_END
		});

		if (_selfDeleteWhenDone == true)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Destroying the object in the middle of a sequence still tears down the current step and
	/// raises SEQUENCE_END.
	/// </summary>
	private void OnDestroy()
	{
		TerminateSequence();
	}

	/// <summary>
	/// A terminate request that arrives while a step is being torn down is queued, and
	/// DestroyCurrentSequenceItem runs it when the teardown finishes.
	/// </summary>
	private void TerminateSequence()
	{
		if (_terminating)
		{
			return;
		}

		if (_destroyingSequenceItems == true)
		{
			_queueTerminate = true;
			return;
		}

		_terminating = true;
		
		// we clean everything up and go!
		DestroyCurrentSequenceItem();
		End();
	}

	/// <summary>
	/// Items are counted before they are enabled because ItemEnable may stop or terminate at once.
	/// The loop quits if the list or index changes under it. Example: three items, one of them a
	/// skippable UI item with skipUI set, leave a count of 2, so two stop events advance the step.
	/// If every item is skipped, the count is 0 and the sequence advances at once.
	/// </summary>
	private void EnableSequenceItems()
	{
		if (_currentSequenceItems == null)
			return;

		int itemCount = _currentSequenceItems.Count;
		int currentItemIndex = _currentItemIndex;
		_sequenceItemsEnabledCount = itemCount;

		for (int index = 0; index < itemCount; index++)
		{
			// Something probably changed in the loop, bail on enabling all sequence items
			if (_currentSequenceItems == null || currentItemIndex != _currentItemIndex)
				break;

			// if sequence item is actually going to enable its game object, increment the living count
			if (_skipUI && _currentSequenceItems[index] as SequenceItemUI != null && ((SequenceItemUI) _currentSequenceItems[index]).Skippable)
			{
				_sequenceItemsEnabledCount--;
			}
			else
			{
				_currentSequenceItems[index].ItemEnable(this);
			}
		}

		// If _sequenceItemsEnabledCount is <= 0, we don't have anything to wait for before advancing.
		if (_sequenceItemsEnabledCount <= 0)
		{
			AdvanceSequence();
		}
	}

	private void DisableSequenceItems()
	{
		if (_currentSequenceItems == null)
			return;

		foreach (SequenceItem sequenceItem in _currentSequenceItems)
		{
			if (sequenceItem != null)
				sequenceItem.ItemDisable();
		}
	}

	/// <summary>
	/// The ended check catches a terminate queued during the teardown, which ends the sequence
	/// before a new item is chosen.
	/// </summary>
	private void AdvanceSequence()
	{
		// Kill previous sequence item
		DestroyCurrentSequenceItem();

		if (_sequenceEnded == true)
			return;

		// Select next sequence item
		bool success = SelectNextSequenceItem();

		// If no item was found, end sequence
		if (success == false)
		{
			End();
			return;
		}

		// Enable sequence items
		EnableSequenceItems();
	}

	/// <summary>
	/// Items get ItemDisable before their GameObject is destroyed, and the guard flag turns nested
	/// calls from those callbacks into no-ops.
	/// </summary>
	private void DestroyCurrentSequenceItem()
	{
		if (_destroyingSequenceItems == true || _currentSequenceItems == null)
			return;
		
		_destroyingSequenceItems = true;

		// Allow current items to disable
		DisableSequenceItems();

		// Bail Out
		Destroy(_currentSequenceItemGameObject);
		_currentSequenceItemGameObject = null;
		_currentSequenceItems = null;
		_sequenceItemsEnabledCount = 0;

		_destroyingSequenceItems = false;

		// do we have an outstanding teardown request?
		if (_queueTerminate)
		{
			_queueTerminate = false;
			TerminateSequence();
		}
	}

	/// <summary>
	/// Steps past entries that are not enabled and returns false once past the end. Throws for an
	/// enabled entry with no prefab or a failed instantiation. DontDestroyOnLoad is applied before
	/// parenting.
	/// </summary>
	private bool SelectNextSequenceItem()
	{
		_currentItemIndex++;

		// get to either the end or an enabled item
		while (_currentItemIndex < _sequenceItemList.Length)
		{
			SequenceItemInfo itemInfo = _sequenceItemList[_currentItemIndex];
			if (itemInfo.isEnabled == true)
			{
				break;
			}
			
			_currentItemIndex++;
		}
		
		// reached the end of the list
		if (_currentItemIndex >= _sequenceItemList.Length)
		{
			return false;
		}

		if (_sequenceItemList[_currentItemIndex].sequenceItemPrefab == null)
		{
			string exceptionString = "Null sequence item encountered.";

			DebugLog.LogError(exceptionString);
			throw new Exception(exceptionString);
		}

		GameObject currentSequenceItemPrefab = _sequenceItemList[_currentItemIndex].sequenceItemPrefab;

		_currentSequenceItemGameObject = Instantiate(currentSequenceItemPrefab);

		if (_currentSequenceItemGameObject == null)
		{
			string exceptionString = "Unable to Instantiate gameObject: " + _sequenceItemList[_currentItemIndex].sequenceItemPrefab.name;

			DebugLog.LogError(exceptionString);
			throw new Exception(exceptionString);
		}

		if (_dontDestroyOnLoad == true)
		{
			DontDestroyOnLoad(_currentSequenceItemGameObject);
		}
		
		Transform parent = GetParentTransform();
		if (parent != null)
		{
			_currentSequenceItemGameObject.transform.SetParent(parent, false);
		}

		_currentSequenceItems = _currentSequenceItemGameObject.GetComponents<SequenceItem>().ToList();
		if (_currentSequenceItems == null)
		{
			string exceptionString = "Unable to get the SequenceItem component for gameObject: " + _currentSequenceItemGameObject.name;
		
			DebugLog.LogError(exceptionString);
			throw new Exception(exceptionString);
		}

		SendFteAnalytic(false /*completed*/, false /*skipped*/, currentSequenceItemPrefab.name);

		return true;
	}

	/// <summary>
	/// Events for other sequence ids are ignored, so several sequencers can share the event bus.
	/// </summary>
	private void OnSequenceEvent(SequenceEvent msg)
	{
		if (msg.SequenceIdentifier != _sequenceId)
			return;

		switch (msg.Event)
		{
			case SequenceEvent.EventType.SEQUENCE_ITEM_STOP:
				_sequenceItemsEnabledCount -= 1;

				if (_sequenceItemsEnabledCount <= 0)
				{
					// A negative count means more stops arrived than items were enabled; it is
					// logged and the step still advances.
					if (_sequenceItemsEnabledCount < 0)
					{
						DebugLog.LogError("_sequenceItemsEnabledCount is less than zero.");
					}
					AdvanceSequence();
				}
				break;

			case SequenceEvent.EventType.SEQUENCE_TERMINATE:
				TerminateSequence();
				break;
		}
	}
	/// <summary>
	/// The duration is whole seconds, truncated: a last report at 10.2 and now 13.9 give 3. counter
	/// is the list index, which also counts skipped entries, and sequence_name is the id cast to
	/// SequenceEvent.PrefabEnum.
	/// </summary>
	void SendFteAnalytic(bool completed, bool skipped, string prefabName)
	{

		// this shouldn't happen, but just in case,
		// don't send analytics step if we don't have anything
		// new to report
		if (_sequenceId == _previousSequenceId && _currentItemIndex == _previousItemIndex)
			return;

		_previousSequenceId = _sequenceId;
		_previousItemIndex = _currentItemIndex;

		float now = Time.time;
		
		++_analyticStepCount;

		Dictionary<string, object> eventParams = AnalyticsManager.BuildCommonMetricsDictionary();

		eventParams["counter"] = _currentItemIndex;
		eventParams["sequence_name"] = ((SequenceEvent.PrefabEnum) _sequenceId).ToString();
		eventParams["prefab_name"] = prefabName;

		AnalyticsManager.TrackFteFlow(_sequenceId, completed, skipped, (int) (now - _previousAnalyticTime), eventParams);

		_previousAnalyticTime = now;
	}
}
