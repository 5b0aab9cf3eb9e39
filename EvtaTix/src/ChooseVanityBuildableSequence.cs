/*
 * Picks which of two sequence prefabs runs next, based on whether the cost bundle for the named
 * buildable can be afforded, then finishes itself.
 */
using UnityEngine;

/// <summary>
/// Used to trigger a certain sequence if it is unlockable for a city versus a buyable version.
/// </summary>
public class ChooseVanityBuildableSequence : SequenceItem {
    [SerializeField]
    private SequenceEvent.PrefabEnum _sequenceOne;
    [SerializeField]
    private SequenceEvent.PrefabEnum _sequenceTwo;
    [SerializeField]
    private string _buildableItemName;

    protected override void Enable()
    {
        SequenceEvent.PrefabEnum prefabToLoad;
        string costBundleId = EvtaTix.Store.GameStoreUtils.GetCostBundleItemIdForBuildable(_buildableItemName, 1);
        // An affordable bundle selects _sequenceTwo and anything else selects _sequenceOne; the
        // chosen enum value is sent as the sequence identifier.
        if (EvtaTix.Store.GameStoreData.Instance.GetBundleInfo(costBundleId).CanAfford(0)) {
            prefabToLoad = _sequenceTwo;
        } else {
            prefabToLoad = _sequenceOne;
        }
        Events.Instance.Raise(new SequenceEvent()
        {
            Event = SequenceEvent.EventType.SELECT_SEQUENCE,
            SequenceIdentifier = (int)prefabToLoad
        });
        // This item finishes immediately after the selection event is raised.
        StopSequenceItem();
    }

    protected override void Disable()
    {
    }
}
