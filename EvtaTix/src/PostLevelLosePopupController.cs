/*
 * Shown after a level is lost: it raises a Fail level event, switches the music to the defeat
 * piece and offers retry or a return to the map. Callers use the four-argument Init, which picks
 * the no-moves or out-of-moves message and stores the difficulty before chaining to the base Init
 * with region and level. Retry restarts the board, or first uses an event life or asks for a life
 * refill, depending on the session and the region.
 */
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using EvtaTix.Match.Core;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class PostLevelLosePopupController : BaseLevelPopupController {
    [SerializeField] private Button _retryButton;
    [SerializeField] private GameObject _noMoveMessage;
    [SerializeField] private GameObject _outOfMovesMessage;

    private static string LOSE_GAMEMODE_SUFFIX = "_LOSE";

    private int _difficultyId;

    public override void Init()
    {
        base.Init();
        RegisterInteractableElements(_retryButton);

        Events.Instance.Raise(new LevelEvent() {
            LevelID = _levelId,
            DifficultyID = _difficultyId,
            Type = LevelEvent.EventType.Fail,
            MovesMade = BoardManager.Instance.CurrentSession.MovesMade
        });

        float loopDuration = AudioManager.Instance.GlobalMusicPlayer.GetMusicLength(AudioIdentifier.ACCEPT_DEFEAT_M_PIECE) - Constants.CrossfadeTimeAmount;
        AudioManager.Instance.GlobalMusicPlayer.UnPauseMusic(loopDuration);
        AudioManager.Instance.GlobalMusicPlayer.Play(AudioIdentifier.ACCEPT_DEFEAT_M_PIECE, false, null, 0f, false, true);
    }

    public void Init(int regionId, int levelId, int difficultyId, bool inSolvable = false)
    {
        // Stored first because the Fail event and GetGameModeSprite read it.
        _difficultyId = difficultyId;

        // True shows the no-moves message, false the out-of-moves one; exactly one of the two is
        // active.
        if (inSolvable) {
            _noMoveMessage.SetActive(true);
            _outOfMovesMessage.SetActive(false);
        } else {
            _noMoveMessage.SetActive(false);
            _outOfMovesMessage.SetActive(true);
        }

        Init(regionId, levelId);
    }

    protected override void HandleBackSoftButton()
    {
        OnGoToMapScene();
    }

    public void OnRetry()
    {
        // Level editing skips the lives check. Event regions use the guild event's lives, and
        // other regions need regular lives before restarting.
        if (BoardManager.Instance.CurrentSession.LevelEditingEnabled) {
            ClosePopup(BoardManager.Instance.RestartBoard);
        } else if (PlayerPersistenceManager.Instance.CurrentRegion.IsEvent) {
            OnEventRetry();
        } else {
            if (PlayerPersistenceManager.Instance.HasLives) {
                ClosePopup(BoardManager.Instance.RestartBoard);
            } else {
                LifeRefillPopupController lifeRefillController = UIManager.Instance.OpenPopup<LifeRefillPopupController>();
                lifeRefillController.Init(true);
            }
        }
    }

    private void OnEventRetry()
    {
        if (GameManager.Instance.GuildManager.GetCurrentGuildEvent().CurrentLives == 0) {
            UIManager.Instance.OpenPopup<EventLifeRefillPopupController>().Init();
        } else {
            SetInteractablesEnabled(false);
            // Buttons stay disabled until the event life request answers; on failure the popup
            // closes without restarting the board.
            GameManager.Instance.GuildManager.ConsumeEventLife((bool success) => {
                SetInteractablesEnabled(true);
                if (success) {
                    ClosePopup(BoardManager.Instance.RestartBoard);
                } else {
                    ClosePopup();
                }
            });
        }
    }

    protected override Sprite GetGameModeSprite()
    {
        SingleLevelProfile levelProfile = SingletonGameObject<LevelManager>.Instance.GetLevelProfile(_levelId, _difficultyId);

        if (levelProfile == null || levelProfile.GameType == GameMode.None) {
            return null;
        }

        // The key is the upper-cased game mode name plus _LOSE.
        return ContentManager.Instance.GetSprite(levelProfile.GameType.ToString().ToUpper() + LOSE_GAMEMODE_SUFFIX);
    }
}
