using EvtaTix.LevelEditor;
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the popups that show a level's rewards: one star card per difficulty, and for a level
/// of a guild event the event's text.
/// </summary>
public abstract class BaseLevelRewardsPopupController : BaseLevelPopupController
{
    [SerializeField] protected StarElementComponent[] _difficultyStars;
    [SerializeField] private Text _eventLevelText;

    protected bool _isEventLevel;
    protected SingleLevelProfile _levelProfile;

    // The guild event of an event level.
    protected GuildEvent _currentEvent;

    public override void Init()
    {
        // Read before the star cards, which look up each difficulty's profile.
        _levelProfile = SingletonGameObject<LevelManager>.Instance.CurrentLevelInfo;
        // An edited level belongs to no region, so to no event.
        _isEventLevel = !LevelEditorManager.IsEditMode && PlayerPersistenceManager.Instance.CurrentRegion.IsEvent;
        _currentEvent = _isEventLevel ? SingletonGameObject<GameManager>.Instance.GuildManager.GetCurrentGuildEvent() : null;

        if (_currentEvent != null) {
            _eventLevelText.text = EventLevelTexts();
        }
        InitDifficultyRewards(_difficultyStars.Length);
        base.Init();
    }

    protected abstract void InitDifficultyRewards(int difficultyCount);

    protected abstract string EventLevelTexts();
}
