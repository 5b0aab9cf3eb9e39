/*
 * Renders one quest card in a list. SetData first destroys any cost and reward children left from
 * a previous quest. It then fills the title, description, icon, banner and button labels, and
 * spawns reward and cost entries under two grid layouts. The card's Animator drives two flows
 * through the shared AnimatorEvent bus. After SetData sets ResetAlpha, the exit of the reset-alpha
 * state clears that flag and re-enables the buttons. After PlayClaimAnimation, the exit of the
 * reset-scale state passes the quest id to the stored callback, and each flow unsubscribes
 * OnAnimatorEvent when its own state exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using EvtaTix.Constants;
using EvtaTix.Store;
using EvtaTix.Utilities;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

public class QuestItemComponent : ListViewItem {
    [SerializeField] UnityEngine.UI.Image _icon;
    [SerializeField] Text _title;
    [SerializeField] BetterOutline _titleOutline;
    [SerializeField] Text _description;
    [SerializeField] Text _timeRemainingText;
    [SerializeField] Progressbar _progress;
    [SerializeField] Text _buttonGoText;
    /// <summary>
    /// Swapped by EnableProgressBar: index 0 shows together with the progress bar and index 1 shows
    /// without it, so the array needs at least two entries.
    /// </summary>
    [SerializeField] Image[] _backingProgress;
    [SerializeField] GridLayoutGroup _costGridLayout;
    [SerializeField] GridLayoutGroup _rewardGridLayout;
    [SerializeField] Image _banner;
    [SerializeField] GameObject _bannerSash;
    [SerializeField] Text _bannerSashText;
    [SerializeField] Button _buttonGo;
    [SerializeField] Button _buttonBuild;
    /// <summary>
    /// Per-type banner sprite and title outline colour; SetBanner uses the first entry whose type
    /// matches the quest.
    /// </summary>
    [SerializeField] QuestTypeImages[] _questTypeImages;
    /// <summary>
    /// Fetched in OnEnable, so SetData and PlayClaimAnimation expect the card to have been enabled
    /// first.
    /// </summary>
    Animator _animator;
    static readonly string GO_BUTTON_KEY = "Btn_Go";
    static readonly string CLAIM_BUTTON_KEY = "Btn_Claim";
    static readonly string BONUS_KEY = "Quests_Vanity_Bonus";
    static readonly string ANIMATOR_BOOL_PARAM_RESET_ALPHA = "ResetAlpha";
    static readonly string ANIMATOR_TRIGGER_PARAM_FADE_OUT = "FadeOut";
    static readonly string ANIMATOR_STATE_RESET_ALPHA = "ResetCard_Alpha";
    static readonly string ANIMATOR_STATE_RESET_SCALE = "ResetCard_Scale";
    CurrentQuest _questData;
    /// <summary>
    /// Set by PlayClaimAnimation; OnAnimatorEvent only waits for the reset-scale exit while this is
    /// non-null.
    /// </summary>
    Action<string> _animationCompleteCallback;
    /// <summary>
    /// Reward entries from the latest PopulateRewards, in reward-map order, which
    /// PlayClaimAnimation uses to stagger them.
    /// </summary>
    List<QuestRewardDisplayComponent> _rewardComponents = new List<QuestRewardDisplayComponent>();

    public CurrentQuest QuestData {
        get {
            return _questData;
        }
    }

    /// <summary>
    /// Returns the parent of the Go label, which QuestItemListView hands out when searching by
    /// quest type.
    /// </summary>
    public Transform GetButtonTransform() {
        return _buttonGoText.transform.parent;
    }

    public void EnableButtons() {
        _buttonGo.interactable = true;
        _buttonBuild.interactable = true;
    }

    protected override void OnEnable() {
        _animator = gameObject.GetComponent<Animator>();
        base.OnEnable();
    }

    /// <summary>
    /// Dropping the AnimatorEvent handler here keeps the event bus from calling into a destroyed
    /// card.
    /// </summary>
    protected override void OnDestroy() {
        DestroyLayoutChildren();

        Events.Instance.RemoveListener<AnimatorEvent>(OnAnimatorEvent);
        base.OnDestroy();
    }

    /// <summary>
    /// With a null item, the card still loses its old children and progress bar, gets blank text
    /// and no icon, and returns before touching quest data.
    /// </summary>
    public void SetData(QuestItemDescription item) {
        // Runs first so entries from the quest this recycled card showed before are gone before
        // new ones are added.
        DestroyLayoutChildren();
        // Hidden by default; only PopulateLevelBracketCost and PopulateBuildableCost with a
        // nonzero total show it again.
        EnableProgressBar(enable: false);

        if (item == null) {
            _title.text = string.Empty;
            _description.text = string.Empty;
            _icon.sprite = null;
            return;
        }

        _questData = item.QuestData;
        if (_questData == null) {
            DebugLog.LogError("Quest data for quest item entry is null");
        }

        // Replaces the region-name token in the title with this quest's region name.
        SetText(_title, item.Title.Replace(Constants.REGION_NAME_TOKEN, item.QuestData.QuestRegionName));
        SetText(_description, item.Description);
        _icon.sprite = ContentManager.Instance.GetSprite(QuestData.QuestIcon);

        if (_questData.QuestType == CurrentQuest.Type.VanityBuildable) {
            _bannerSashText.text = ScriptLocalization.Get(BONUS_KEY);
            _bannerSash.SetActive(value: true);
            _bannerSashText.gameObject.SetActive(value: true);
        } else {
            _bannerSash.SetActive(value: false);
            _bannerSashText.gameObject.SetActive(value: false);
        }

        // A claimable quest gets the claim label and no countdown text; otherwise the Go label and
        // the countdown.
        if (QuestData.CanBeClaimed) {
            _buttonGoText.text = ScriptLocalization.Get(CLAIM_BUTTON_KEY);
            _timeRemainingText.gameObject.SetActive(value: false);
        } else {
            _buttonGoText.text = ScriptLocalization.Get(GO_BUTTON_KEY);
            _timeRemainingText.gameObject.SetActive(value: true);
        }

        // Resets to Go so PopulateBuildableCost, which runs later, can swap in Build; reversing
        // the order would lose that swap.
        _buttonGo.gameObject.SetActive(value: true);
        _buttonBuild.gameObject.SetActive(value: false);

        SetBanner();
        PopulateRewards();
        PopulateCost();

        // Subscribed before raising the flag; the handler clears the flag and re-enables the
        // buttons when the reset-alpha state exits.
        Events.Instance.AddListener<AnimatorEvent>(OnAnimatorEvent);
        _animator.SetBool(ANIMATOR_BOOL_PARAM_RESET_ALPHA, value: true);
    }

    /// <summary>
    /// Rewards start one after another. For example, three rewards with a delta of 0.1 start at 0,
    /// 0.1 and 0.2, leaving delay at 0.3, so the fade triggers at 0.3 plus
    /// QuestItemComponentClaimAnimDelay.
    /// </summary>
    public void PlayClaimAnimation(Action<string> animCompleteCallback) {
        var delay = 0.0f;
        foreach (var rewardComponent in _rewardComponents) {
            rewardComponent.PlayClaimAnimation(delay);
            delay += Constants.QuestRewardItemAnimationDelta;
        }

        _animationCompleteCallback = animCompleteCallback;
        Events.Instance.AddListener<AnimatorEvent>(OnAnimatorEvent);

        StartCoroutine(FadeOutQuest(delay + Constants.QuestItemComponentClaimAnimDelay));
    }

    /// <summary>
    /// The null check skips the trigger when no Animator was cached or it has since been destroyed.
    /// </summary>
    IEnumerator FadeOutQuest(float delay) {
        yield return new WaitForSeconds(delay);
        if (_animator != null) {
            _animator.SetTrigger(ANIMATOR_TRIGGER_PARAM_FADE_OUT);
        }
    }

    void OnAnimatorEvent(AnimatorEvent msg) {
        // The bus also carries events from other animators, so only state exits from this card's
        // own Animator are handled.
        if (msg.SourceAnimator == _animator && msg.Event == AnimatorEvent.EventType.STATE_EXIT) {
            if (msg.SourceStateInfo.IsName(ANIMATOR_STATE_RESET_ALPHA)) {
                _animator.SetBool(ANIMATOR_BOOL_PARAM_RESET_ALPHA, value: false);
                Events.Instance.RemoveListener<AnimatorEvent>(OnAnimatorEvent);

                EnableButtons();
            } else if (_animationCompleteCallback != null) {
                if (msg.SourceStateInfo.IsName(ANIMATOR_STATE_RESET_SCALE)) {
                    Events.Instance.RemoveListener<AnimatorEvent>(OnAnimatorEvent);
                    _animationCompleteCallback(QuestData.QuestId);
                }
            }
        }
    }

    /// <summary>
    /// Destroy removes objects at the end of the frame, so the loops can enumerate the transforms
    /// while queuing them.
    /// </summary>
    void DestroyLayoutChildren() {
        foreach (Transform child in _costGridLayout.transform) {
            Destroy(child.gameObject);
        }
        foreach (Transform child in _rewardGridLayout.transform) {
            Destroy(child.gameObject);
        }
    }

    void EnableProgressBar(bool enable, int progressValue = 0) {
        if (enable) {
            _progress.Value = progressValue;

            _progress.gameObject.SetActive(value: true);
            _backingProgress[0].gameObject.SetActive(value: true);
            _backingProgress[1].gameObject.SetActive(value: false);
        } else {
            _progress.gameObject.SetActive(value: false);
            _backingProgress[0].gameObject.SetActive(value: false);
            _backingProgress[1].gameObject.SetActive(value: true);
        }
    }

    /// <summary>
    /// A null value hides the Text object, while an empty string still shows it.
    /// </summary>
    void SetText(Text textObj, string textValue) {
        if (textValue != null) {
            textObj.text = textValue;
            textObj.gameObject.SetActive(value: true);
        } else {
            textObj.gameObject.SetActive(value: false);
        }
    }

    /// <summary>
    /// When no entry matches, the banner and outline keep whatever they last showed.
    /// </summary>
    void SetBanner() {
        foreach (QuestTypeImages data in _questTypeImages) {
            if (data._type == QuestData.QuestType) {
                _banner.sprite = data._bannerSprite;
                _titleOutline.effectColor = data._outlineColor;

                return;
            }
        }
    }

    /// <summary>
    /// The list is cleared here because DestroyLayoutChildren has already queued the old objects.
    /// Each reward-map entry becomes one display, with its sprite looked up by item id and its
    /// count from the value; a quest without a RewardBundleId gets none.
    /// </summary>
    void PopulateRewards() {
        _rewardComponents.Clear();

        if (QuestData.RewardBundleId != null) {
            Dictionary<string, int> rewardMap = GameStoreUtils.GetRewardMapForVirtualItem(QuestData.RewardBundleId);

            foreach (KeyValuePair<string, int> entry in rewardMap) {
                QuestRewardDisplayComponent rewardComponent = UIManager.Instance.AddComponent<QuestRewardDisplayComponent>(_rewardGridLayout.gameObject);
                rewardComponent.Init(ContentManager.Instance.GetSprite(entry.Key), entry.Value);
                _rewardComponents.Add(rewardComponent);
            }
        }
    }

    /// <summary>
    /// Quest types other than the three listed only log an error, leaving the cost grid empty and
    /// the progress bar hidden.
    /// </summary>
    void PopulateCost() {
        switch (QuestData.QuestType) {
            case CurrentQuest.Type.LevelBracket:
                PopulateLevelBracketCost();
                break;
            case CurrentQuest.Type.VanityBuildable:
            case CurrentQuest.Type.ProgressionBuildable:
                PopulateBuildableCost();
                break;
            default:
                DebugLog.LogError("Unhandled quest type: " + QuestData.QuestType);
                break;
        }
    }

    /// <summary>
    /// Shows the bar at Progess and one cost entry pairing the quest icon with completed and total
    /// counts.
    /// </summary>
    void PopulateLevelBracketCost() {
        EnableProgressBar(enable: true, progressValue: QuestData.Progess);

        QuestCostComponent costComponent = UIManager.Instance.AddComponent<QuestCostComponent>(_costGridLayout.gameObject);
        costComponent.Init(QuestData.QuestIcon, QuestData._progressCompletedCount, QuestData._progressTotalCount, false);
    }

    /// <summary>
    /// Walks each marker's buildable and its cost bundle, adding one cost entry per cost item.
    /// Markers without a buildable name are skipped, and a null marker list leaves the Go button
    /// and no costs.
    /// </summary>
    void PopulateBuildableCost() {
        List<int> markerIds = QuestData.GetBuildableMarkerIds();
        if (markerIds == null) {
            return;
        }

        // Floats, so that the percentage below is not computed by integer division.
        float containingBalance = 0;
        float totalCost = 0;
        bool hasFullRequiredResources = true;

        foreach (int markerId in markerIds) {
            string buildableItemName = QuestData.GetBuildableItemName(markerId);
            if (buildableItemName == null) {
                continue;
            }

            string bundleId = GameStoreUtils.GetCostBundleItemIdForBuildable(buildableItemName, 1);
            Dictionary<string, int> costMap = GameStoreUtils.GetCostMapForBundleId(bundleId);
            foreach (KeyValuePair<string, int> entry in costMap) {
                string itemId = entry.Key;
                int requiredCost = entry.Value;

                InventoryItem inventoryItem = GameStoreData.Instance.GetItem(itemId);
                if (inventoryItem == null) {
                    DebugLog.LogError("Could not find cost item with id " + itemId);
                    continue;
                }

                // Once claimable, every cost item displays as fully held.
                int displayBalance = QuestData.CanBeClaimed ? requiredCost : inventoryItem.Balance;

                // Capping each item at its requirement stops surplus of one item from covering
                // another. For example, wood needing 10 with 25 held plus stone needing 10 with 0
                // held gives 10 of 20, which is 50% and not 125%.
                containingBalance += Math.Min(displayBalance, requiredCost);
                totalCost += requiredCost;

                QuestCostComponent costComponent = UIManager.Instance.AddComponent<QuestCostComponent>(_costGridLayout.gameObject);
                costComponent.Init(inventoryItem.ItemId, displayBalance, requiredCost, false);
            }

            // A marker whose buildable already has a positive balance, or whose bundle fails
            // CanAfford(0), stops the Build button from replacing Go.
            if (GameStoreData.Instance.GetItemBalance(buildableItemName) > 0 || !GameStoreData.Instance.GetBundleInfo(bundleId).CanAfford(0)) {
                hasFullRequiredResources = false;
            }
        }

        // With no cost items, the bar stays hidden as SetData left it.
        if (totalCost != 0) {
            // The cast truncates, so 7 of 9 gives 77.
            var progress = (int)(containingBalance / totalCost * 100);
            EnableProgressBar(enable: true, progressValue: Math.Min(progress, 100));
        }

        if (hasFullRequiredResources) {
            _buttonGo.gameObject.SetActive(value: false);
            _buttonBuild.gameObject.SetActive(value: true);
        }
    }

    [Serializable]
    private class QuestTypeImages {
        public CurrentQuest.Type _type = CurrentQuest.Type.LevelBracket;
        public Sprite _bannerSprite;
        public Color _outlineColor = Color.black;
    }
}

[Serializable]
public class QuestItemDescription {
    public QuestItemDescription(CurrentQuest questData) {
        QuestData = questData;
    }

    public UnityEngine.Sprite Icon { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public CurrentQuest QuestData { get; private set; }

    /// <summary>
    /// Hashing and equality both use Description only, so two quests with the same description
    /// compare equal.
    /// </summary>
    public override int GetHashCode() {
        return Description.GetHashCode();
    }

    public override bool Equals(object obj) {
        var x = obj as QuestItemDescription;
        if (x == null) {
            return false;
        }

        return Description == x.Description;
    }
}

public class QuestItemListView : UIListViewCustom<QuestItemComponent, QuestItemDescription> {
    protected override void SetData(QuestItemComponent component, QuestItemDescription item) {
        component.SetData(item);
    }

    /// <summary>
    /// Scans indexes up to DataSource.Count and returns the Go button parent of the first card
    /// whose quest type matches, or null when none does.
    /// </summary>
    public Transform GetQuestItemTransform(CurrentQuest.Type questType) {
        int count = DataSource.Count;
        for (var i = 0; i < count; i++) {
            var component = GetItem(i);
            if (component.QuestData.QuestType == questType) {
                return component.GetButtonTransform();
            }
        }

        return null;
    }
}
