/*
 * Shows the current quests as a sorted list, or a localized message when there are none. Init and
 * each refresh rebuild the list from the quest manager using a comparison. Clicking an item either
 * plays a claim animation, whose callback reports the claim and rebuilds the list, or sends the
 * player to the quest's region and marker by loading a scene or moving the map camera.
 */
using I2.Loc;
using EvtaTix.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestPanelWidget : WidgetController
{
    [SerializeField]
    private QuestItemListView _listView;

    [SerializeField]
    private GameObject _noQuestsMessage;

    [SerializeField]
    private Text _noQuestsText;

    [SerializeField]
    private string _noQuestsMessageTextID;

    public QuestPanelWidget()
    {
    }

    /// <summary>
    /// Puts claimable quests first, then higher TargetRegionId, then higher QuestType; comparing
    /// rhv to lhv makes every key descending. Example: A is claimable in region 2 and B is not
    /// claimable in region 5; the first key already puts A first, because true sorts above false.
    /// </summary>
    private int DefaultSortCurrentQuestListItems(CurrentQuest lhv, CurrentQuest rhv)
    {
        int result = rhv.CanBeClaimed.CompareTo(lhv.CanBeClaimed);
        if (result != 0)
        {
            return result;
        }
        result = rhv.TargetRegionId.CompareTo(lhv.TargetRegionId);
        if (result != 0)
        {
            return result;
        }
        return rhv.QuestType.CompareTo(lhv.QuestType);
    }

    /// <summary>
    /// Same descending region-then-QuestType order as the default sort, but ignores whether a quest
    /// can be claimed.
    /// </summary>
    private int SortCurrentQuestListItemsByRegionId(CurrentQuest lhv, CurrentQuest rhv)
    {
        int result = rhv.TargetRegionId.CompareTo(lhv.TargetRegionId);
        if (result != 0)
        {
            return result;
        }
        return rhv.QuestType.CompareTo(lhv.QuestType);
    }

    private void BuildQuestList(Comparison<CurrentQuest> comparison)
    {
        // Without a list view nothing is built, and the no-quests message is left untouched too.
        if (this._listView == null)
        {
            DebugLog.LogError("Quest panel does not reference quest list view");
            return;
        }
        // Cleared first so repeated builds do not stack duplicate items.
        this._listView.Clear();
        List<CurrentQuest> currentQuests = SingletonGameObject<GameManager>.Instance.QuestManager.GetCurrentQuests();
        currentQuests.Sort(comparison);
        if (currentQuests.Count > 0)
        {
            this._listView.gameObject.SetActive(true);
            this._noQuestsMessage.SetActive(false);
            foreach (CurrentQuest current in currentQuests)
            {
                QuestItemDescription item = new QuestItemDescription(current);
                // The title is looked up only when a key exists; the description is always looked
                // up.
                if (current.LocalizedTitleKey != null)
                {
                    item.Title = ScriptLocalization.Get(current.LocalizedTitleKey);
                }
                item.Description = ScriptLocalization.Get(current.LocalizedDescriptionKey);
                this._listView.Add(item);
            }
            this._listView.Resize();
        }
        else
        {
            // With no text id set, the message keeps whatever text it already shows.
            if (!string.IsNullOrEmpty(this._noQuestsMessageTextID))
            {
                this._noQuestsText.text = ScriptLocalization.Get(this._noQuestsMessageTextID);
            }
            this._listView.gameObject.SetActive(false);
            this._noQuestsMessage.SetActive(true);
        }
    }

    public override void Init()
    {
        // The list is built before base.Init runs.
        this.BuildQuestList(this.DefaultSortCurrentQuestListItems);
        base.Init();
    }

    private void RefreshQuestList(Comparison<CurrentQuest> comparison)
    {
        this.BuildQuestList(comparison);
        this.Refresh();
    }

    public void OnQuestListItemClicked(QuestItemComponent questItem)
    {
        CurrentQuest questData = questItem.QuestData;
        // Claimable quests animate first; the claim is reported only from the animation's
        // completion callback.
        if (questData.CanBeClaimed)
        {
            questItem.PlayClaimAnimation(this.QuestClaimAnimationCompleteCallback);
        }
        else
        {
            // Quest in another region: the marker id is stored first, then a map scene load for
            // the target region is requested.
            if (SingletonGameObject<PlayerPersistenceManager>.Instance.CurrentRegion.DataId != questData.TargetRegionId)
            {
                SingletonGameObject<PlayerPersistenceManager>.Instance.MarkerId = questData.TargetMarkerId;
                SingletonGameObject<GameSceneManager>.Instance.LoadMapSceneIfAvailable(questData.TargetRegionId);
            }
            else
            {
                // Same region: the HUD event is raised and the panel closed only when the camera
                // move returns true.
                bool movingToMarker = SingletonGameObject<MapController>.Instance.MoveCameraToMarkerId(questData.TargetMarkerId);
                if (movingToMarker)
                {
                    Events.Instance.Raise(new MapHUDEvent
                    {
                        EventType = MapHUDEvent.Type.SOCIAL_PANEL_QUEST_ITEM_SELECTED
                    });
                    SingletonGameObject<SocialPanelController>.Instance.ClosePanel();
                }
            }
        }
    }

    private void QuestClaimAnimationCompleteCallback(string questId)
    {
        // Reports the claim with two null arguments, then rebuilds with the default sort whatever
        // order was shown before.
        SingletonGameObject<PlayerPersistenceManager>.Instance.ReportClaimQuest(questId, null, null);
        RefreshQuestList(DefaultSortCurrentQuestListItems);
    }

    public void SortListByRegionId()
    {
        // Vertical scrolling is switched off before the region-sorted rebuild and is not turned
        // back on here.
        this._listView.ScrollRect.vertical = false;
        this.RefreshQuestList(this.SortCurrentQuestListItemsByRegionId);
    }

    public Transform GetQuestItemTransformInListView(CurrentQuest.Type questType)
    {
        return this._listView.GetQuestItemTransform(questType);
    }
}
