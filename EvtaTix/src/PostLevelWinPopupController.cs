/*
 * Shown after a level is won: it sets up the difficulty stars and switches to the victory music.
 * It then sends the player back to the map, or restarts the board during level editing. The star
 * for a newly completed difficulty is kept as the active star, so its animation can be reset on
 * leaving and GetActiveStar can return it.
 */
using I2.Loc;
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using EvtaTix.Utilities;
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.UI;

public class PostLevelWinPopupController : BaseLevelRewardsPopupController {

	[SerializeField] private Text _confirmButtonText;

    private static string WIN_GAMEMODE_SUFFIX = "_WIN";
    private static string WIN_EVENT_DESC_SUFFIX = "_POST_WIN_DESC";

    StarElementComponent _activeStar;

	public override void Init()
	{
        // Cleared before base.Init; only InitDifficultyRewards sets it, and only for a first
        // completion.
        _activeStar = null;

		base.Init();

        // Replays and event levels label the confirm button Okay.
        if (PlayerPersistenceManager.Instance.LastPlayedLevel.PreviouslyCompleted || _isEventLevel) {
            _confirmButtonText.text = ScriptLocalization.Get("Okay");
        }

        float loopDuration = AudioManager.Instance.GlobalMusicPlayer.GetMusicLength(AudioIdentifier.END_GAME_VICTORY_M_PIECE) - Constants.CrossfadeTimeAmount;
        AudioManager.Instance.GlobalMusicPlayer.UnPauseMusic(loopDuration);
        AudioManager.Instance.GlobalMusicPlayer.Play(AudioIdentifier.END_GAME_VICTORY_M_PIECE, false, null, 0f, true, true);
	}

    public void OnNext()
    {
        if (BoardManager.Instance.CurrentSession.LevelEditingEnabled) {
            ClosePopup();
            BoardManager.Instance.RestartBoard();
        } else {
            if (_activeStar != null) {
                _activeStar.ResetAnimation();
            }
            OnGoToMapScene();
        }
    }

	public override void OnCancel()
	{
        if (_activeStar != null) {
            _activeStar.ResetAnimation();
        }
        PlayerPersistenceManager.Instance.LastPlayedLevel.PlayTransitionOnLevelWin = false;
		OnGoToMapScene();
	}

	protected override void InitDifficultyRewards(int difficultyCount)
	{
        LevelInfo lastPlayedLevel = PlayerPersistenceManager.Instance.LastPlayedLevel;
		// Ends as the highest difficulty completed, or 1 if none. With 3 difficulties and 1 and 2
		// completed it is 2, so star 1 plays the acquire animation, star 2 is marked new and star
		// 3 plays neither.
		int currentlyPlayedDifficulty = 1;

		bool isPreviouslyCompleted = lastPlayedLevel.PreviouslyCompleted;

		for (int i=1; i<= difficultyCount; i++) {
			if (PlayerPersistenceManager.Instance.HasPlayerCompletedLevelAtDifficulty(_levelId, i)) {
				currentlyPlayedDifficulty = i;
			}
		}

		for (int i=1; i<= difficultyCount; i++) {
            StarElementComponent starComponent = _difficultyStars[i-1];

            bool isNewFlagAcquired = i == currentlyPlayedDifficulty;
            bool playAcquireAnimation = i <= currentlyPlayedDifficulty;
            bool playWinAnimation = false;

            // On a first completion the new star plays the win animation instead of the acquire
            // one and becomes the active star.
            if (isNewFlagAcquired && !isPreviouslyCompleted) {
                _activeStar = starComponent;

                playAcquireAnimation = false;
                playWinAnimation = true;
            }

			starComponent.Init(_levelId, i, isNewFlagAcquired, playAcquireAnimation, playWinAnimation);
		}
	}

	protected override Sprite GetGameModeSprite()
	{
		if (_levelProfile == null || _levelProfile.GameType == GameMode.None) {
			return null;
		}

        return ContentManager.Instance.GetSprite(_levelProfile.GameType.ToString().ToUpper() + WIN_GAMEMODE_SUFFIX);
	}

    protected override string EventLevelTexts()
    {
        // For region 4 and display number 12 the key is EVENT_4_LEVEL_12_POST_WIN_DESC.
        return ScriptLocalization.Get(string.Format("EVENT_{0}_LEVEL_{1}{2}", _currentEvent.RegionID, _levelDisplayNumber, WIN_EVENT_DESC_SUFFIX));
    }

    public GameObject GetActiveStar()
    {
        return _activeStar != null ? _activeStar.gameObject : null;
    }
}
