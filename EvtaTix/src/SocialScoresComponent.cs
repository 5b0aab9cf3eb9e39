/*
 * Drives the in-game scoreboard that shows the next rival score to beat and animates passing it.
 * Init builds a list of landmark and friend scores, or a placeholder friend when anonymous, sorts
 * it highest first and pops the lowest as the first target. Each score update either plays a
 * moving animation or, once the score exceeds the target, pops the next unbeaten rival and plays
 * the passing and target-in animations. Animator steps are chained through one-shot AnimatorEvent
 * listeners, and _isPassing blocks score handling until a passing chain finishes.
 */
using EvtaTix;
using EvtaTix.Match.Core;
using System.Collections.Generic;
using UnityEngine;

public class SocialScoresComponent : MonoBehaviour
{
    [SerializeField]
    private BalloonScoreMarker _playerMarker;

    [SerializeField]
    private BalloonScoreMarker _friendMarker;

    [SerializeField]
    private List<ScoreMarker> _landmarks;

    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private ScrollingBar _scrollingbar;

    /// <summary>
    /// Score gain per update above which the fast moving animation plays instead of the normal one.
    /// </summary>
    [SerializeField]
    private int _fastMovingThreshold;

    /// <summary>
    /// True when no social data is used; friend rivals then show as anonymous markers.
    /// </summary>
    private bool _isAnonymous;

    /// <summary>
    /// Set while a passing animation chain runs; score updates are ignored until it clears.
    /// </summary>
    private bool _isPassing;

    private BoardSessionManager _currentSession;

    /// <summary>
    /// Remaining rivals, highest score first, so the lowest unbeaten one is at the end.
    /// </summary>
    private List<SocialScoreData> _opponentsScoreData;

    /// <summary>
    /// Rival currently shown as the target; null before the first target arrives or after the last
    /// one is passed.
    /// </summary>
    private SocialScoreData _nextOpponent;

    /// <summary>
    /// Last score handled, used both for the per-update gain and to skip rivals already beaten.
    /// </summary>
    private int _previousScore;

    /// <summary>
    /// Resets all state and subscribes UpdateScores last, so it must run before score events are
    /// expected.
    /// </summary>
    public void Init(BoardSessionManager boardSession)
    {
        _currentSession = boardSession;
        _opponentsScoreData = new List<SocialScoreData>();
        _isPassing = false;
        _nextOpponent = null;
        _previousScore = 0;

        _scrollingbar.Speed = 0;

        // Social data is skipped in the level editor, without a Facebook login or id, and in event
        // regions.
        if (_currentSession.LevelEditingEnabled ||
            !GameManager.Instance.AuthManager.IsFacebookLoggedIn ||
            string.IsNullOrEmpty(SocialManager.Instance.FacebookId) ||
            PlayerPersistenceManager.Instance.CurrentRegion.IsEvent)
        {
            _isAnonymous = true;
            _playerMarker.Init(true, null, 0, null);
        }
        else
        {
            _isAnonymous = false;
            // The player marker is only initialized once the texture callback fires.
            SocialManager.Instance.GetFriendTexture(SocialManager.Instance.FacebookId,
                texture =>
                {
                    Sprite playerPicture = Sprite.Create(
                            texture,
                            new Rect(
                                0.0F,
                                0.0F,
                                texture.width,
                                texture.height),
                                new Vector2(
                                    0.5F,
                                    0.5F));

                    _playerMarker.Init(false, playerPicture, 0, VehicleUtilities.GetIcon(PlayerPersistenceManager.Instance.PlayerProfile.EquippedVehicle));
                });
        }

        LoadSocialData();

        RefreshBallons();

        Events.Instance.AddListener<BoardHUDUpdateEvent>(UpdateScores, false);
    }

    private void LoadSocialData()
    {
        foreach (ScoreMarker landmarketMarker in _landmarks)
        {
            _opponentsScoreData.Add(new SocialScoreData(landmarketMarker.Score, true, null, landmarketMarker.MarkerObject));
        }

        // When not anonymous but the leaderboard has no entry for this level, the same 5000
        // placeholder friend is used.
        if (_isAnonymous == false && GameManager.Instance.LeaderboardManager.Leaderboard.ContainsKey(_currentSession.LevelId))
        {
            List<LeaderboardManager.LeaderboardElement> friendsList = GameManager.Instance.LeaderboardManager.Leaderboard[_currentSession.LevelId];

            foreach (LeaderboardManager.LeaderboardElement entry in friendsList)
            {
                _opponentsScoreData.Add(new SocialScoreData(entry, _friendMarker.gameObject));
            }
        }
        else
        {
            _opponentsScoreData.Add(new SocialScoreData(5000, false, null, _friendMarker.gameObject));
        }

        _opponentsScoreData.Sort();
    }

    /// <summary>
    /// Pops rivals from the end of the list until one scores above _previousScore. With remaining
    /// scores 8000, 5000 and 2000 and a _previousScore of 3000, 2000 is discarded and 5000 becomes
    /// the target; an empty list yields null.
    /// </summary>
    private void RefreshBallons()
    {
        SocialScoreData currentOpponent = _nextOpponent;
        SocialScoreData nextOpponent = null;

        do
        {
            int iCount = _opponentsScoreData.Count;
            if (iCount == 0)
            {
                nextOpponent = null;
                break;
            }

            nextOpponent = _opponentsScoreData[iCount - 1];

            _opponentsScoreData.Remove(nextOpponent);
        }
        while (_previousScore >= nextOpponent.Score);

        // Transit next opponent
        Passing(currentOpponent, nextOpponent);
    }

    /// <summary>
    /// Hides all markers and stops listening for scores; Init must run again to reuse the
    /// component.
    /// </summary>
    public void Reset()
    {
        Events.Instance.RemoveListener<BoardHUDUpdateEvent>(UpdateScores);

        foreach (ScoreMarker landmarketMarker in _landmarks)
        {
            landmarketMarker.MarkerObject.SetActive(false);
        }

        _friendMarker.gameObject.SetActive(false);
        _animator.Play(ScoreboardAnimatorState.Idle.ToString());
    }

    private void UpdateScores(BoardHUDUpdateEvent evt)
    {
        // Returning before _previousScore changes means points gained during a pass count toward
        // the next update's gain.
        if (evt.Event != BoardHUDUpdateEvent.UpdateEvent.UPDATE_SCORE || _isPassing)
        {
            return;
        }

        int iScoreDiff = evt.Score - _previousScore;
        _previousScore = evt.Score;

        // Passing needs a score strictly above the target; an equal score only moves.
        if (_nextOpponent != null && evt.Score > _nextOpponent.Score)
        {
            // We pass an opponent, refresh balloons
            RefreshBallons();
        }
        else
        {
            Moving(iScoreDiff);
        }
    }

    /// <summary>
    /// Landmarks keep their own marker objects, while friend rivals share _friendMarker, which is
    /// re-initialized with the score and, unless anonymous, the picture.
    /// </summary>
    private void EnableNextOpponent()
    {
        _nextOpponent.MarkerObject.SetActive(true);

        if (_nextOpponent.IsLandmark)
        {
            return;
        }

        if (_isAnonymous)
        {
            _friendMarker.Init(true, null, _nextOpponent.Score, null);
        }
        else
        {
            _friendMarker.Init(false, _nextOpponent.PlayerPicture, _nextOpponent.Score, null);
        }
    }

    private void Moving(int scoreDiff)
    {
        // A zero or negative gain plays no animation.
        if (scoreDiff <= 0)
        {
            return;
        }

        ScoreboardAnimatorState stateToPlay = (scoreDiff > _fastMovingThreshold) ? ScoreboardAnimatorState.FastMoving : ScoreboardAnimatorState.Moving;
        GotoAnimatorState(stateToPlay);
    }

    /// <summary>
    /// Handles four cases: nothing to show, the first target arriving, the last target passed, and
    /// one target replaced by the next. TargetIn waits for the state's enter event before showing
    /// the marker, so the marker appears with its animation.
    /// </summary>
    private void Passing(SocialScoreData current, SocialScoreData next)
    {
        if (current == null && next == null)
        {
            // No opponent, return
            return;
        }

        if (current == null && next != null)
        {
            // No opponent now, passing the first opponent
            _nextOpponent = next;

            System.Action onStateStarts = () =>
            {
                EnableNextOpponent();
            };

            GotoAnimatorState(ScoreboardAnimatorState.TargetIn, null, onStateStarts);
        }
        else if (current != null && next == null)
        {
            // Last opponent passed
            _isPassing = true;

            // Landmarks use a different passing animation from friends.
            ScoreboardAnimatorState stateToPlay = current.IsLandmark ? ScoreboardAnimatorState.PassingLand : ScoreboardAnimatorState.Passing;
            GotoAnimatorState(stateToPlay, () =>
            {
                current.MarkerObject.SetActive(false);
                _nextOpponent = null;
                _isPassing = false;
            });
        }
        else
        {
            // Passing current opponent
            _isPassing = true;

            ScoreboardAnimatorState stateToPlay = current.IsLandmark ? ScoreboardAnimatorState.PassingLand : ScoreboardAnimatorState.Passing;

            // The next target is swapped in only after the passing state exits, and _isPassing
            // clears only when TargetIn then starts.
            GotoAnimatorState(stateToPlay, () =>
            {
                current.MarkerObject.SetActive(false);
                _nextOpponent = next;

                System.Action onStateStarts = () =>
                {
                    EnableNextOpponent();

                    _isPassing = false;
                };

                GotoAnimatorState(ScoreboardAnimatorState.TargetIn, null, onStateStarts);
            });
        }
    }

    private bool IsAnimatorInState(ScoreboardAnimatorState state)
    {
        if (_animator.GetCurrentAnimatorStateInfo(0).IsName(state.ToString()))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// From Idle the state is reached through its trigger; from any other state it is cross-faded
    /// with a 0.2 normalized transition. Callbacks are registered after the change is requested and
    /// match the state by name.
    /// </summary>
    private void GotoAnimatorState(ScoreboardAnimatorState state, System.Action onStateEnds = null, System.Action onStateStarts = null)
    {
        if (IsAnimatorInState(ScoreboardAnimatorState.Idle))
        {
            _animator.SetTrigger(state.ToString());
        }
        else
        {
            _animator.CrossFade(state.ToString(), 0.2f);
        }

        if (onStateEnds != null)
        {
            WaitUntilStateEnds(state, onStateEnds);
        }

        if (onStateStarts != null)
        {
            WaitUntilStateStarts(state, onStateStarts);
        }
    }

    private void WaitUntilStateEnds(ScoreboardAnimatorState state, System.Action callback)
    {
        // The delegate is declared before it is assigned so the lambda can remove itself after the
        // first matching exit event.
        Events.EventDelegate<AnimatorEvent> evtListener = null;
        evtListener = evt =>
        {
            if (evt.SourceAnimator != _animator ||
                evt.Event != AnimatorEvent.EventType.STATE_EXIT ||
                !evt.SourceStateInfo.IsName(state.ToString()))
            {
                return;
            }

            Events.Instance.RemoveListener<AnimatorEvent>(evtListener);
            callback();
        };

        Events.Instance.AddListener<AnimatorEvent>(evtListener, false);
    }

    private void WaitUntilStateStarts(ScoreboardAnimatorState state, System.Action callback)
    {
        // Same one-shot pattern as WaitUntilStateEnds, but fires on the state's enter event.
        Events.EventDelegate<AnimatorEvent> evtListener = null;
        evtListener = evt =>
        {
            if (evt.SourceAnimator != _animator ||
                evt.Event != AnimatorEvent.EventType.STATE_ENTER ||
                !evt.SourceStateInfo.IsName(state.ToString()))
            {
                return;
            }

            Events.Instance.RemoveListener<AnimatorEvent>(evtListener);
            callback();
        };

        Events.Instance.AddListener<AnimatorEvent>(evtListener, false);
    }
}
