using EvtaTix.LevelEditor;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the popups shown at the end of a level: the level's number on its region's map, the
/// picture of its game mode and the friends' leaderboard of the level (its landscape layout when
/// the screen is landscape).
/// </summary>
public abstract class BaseLevelPopupController : PopupController
{
    [SerializeField] private Text _levelText;
    [SerializeField] private Image _gameModeImage;
    [SerializeField] private GameObject _leaderboardRoot;

    protected int _levelId;
    protected int _levelDisplayNumber;

    public override void Init()
    {
        _levelText.text = ScriptLocalization.Get("Level") + " " + _levelDisplayNumber;
        _gameModeImage.sprite = GetGameModeSprite();
        LeaderboardWidget leaderboard = _currentOrientation == ScreenOrientation.Portrait
            ? SingletonGameObject<UIManager>.Instance.AddWidget<LeaderboardWidget>(_leaderboardRoot)
            : SingletonGameObject<UIManager>.Instance.AddWidget<LeaderboardWidgetLandscape>(_leaderboardRoot);
        leaderboard.Init(_levelId);
        base.Init();
    }

    /// <summary>
    /// Shows the level as numbered on the map of the player's current region, which is regionId.
    /// Edited levels have no region display number, so the label reads level 0.
    /// </summary>
    public void Init(int regionId, int levelId)
    {
        _levelId = levelId;
        _levelDisplayNumber = LevelEditorManager.IsEditMode ? 0 : PlayerPersistenceManager.Instance.CurrentRegion.GetDisplayNumberForLevelId(levelId);
        Init();
    }

    protected abstract Sprite GetGameModeSprite();
}
