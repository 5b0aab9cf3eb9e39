/*
 * Builds the match HUD from the current board session and keeps it current by listening for
 * BoardHUDUpdateEvent and RestartEvent. Start reads the session's targets into a private copy,
 * builds one objective tile per target type, and sets up score, moves, level, boosters, scroll
 * indicator and layout. UpdateHUD handles each update kind: it decrements the copied target
 * counts, drives the tile, sound and burst effects, and swaps objectives when boards change. On a
 * restart, OnDestroy and Start run in sequence to tear down and rebuild against the session.
 * IsHUDSynced compares the copied counts with the session's own counts.
 */
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using EvtaTix.LevelEditor;
using EvtaTix.Match.Core;
using EvtaTix.Utilities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.Match.UI
{
    /// <summary>
    /// UI element that displays score, move left, objectives. It also allows for functionality such as pause, boosters, and a level editing mode.
    /// </summary>
    public class BoardHUD : InteractableUIElement
    {
        [SerializeField] private Text _scoreLabel;
        [SerializeField] private Text _movesLabel;
        [SerializeField] private Text _levelText;
        [SerializeField] private GridLayoutGroup _objectives;
        [SerializeField] private BoosterSetWidget _boosterSet;
        [SerializeField] private ScrollIndicatorWidget _scrollIndicator;
        [SerializeField] private Button _pauseBtn;
        [SerializeField] private GameObject _debugHUD;
        [SerializeField] private SocialScoresComponent _socialComponent;
        /// <summary>
        /// AddBoardHUDChild inserts children into this object's parent, placing them relative to
        /// its sibling index.
        /// </summary>
        [SerializeField] private GameObject _addChildrenAboveObject;
        [SerializeField] private GameObject _sunGlowObject;
        [SerializeField] private List<UILayout> _hudLayouts;

        private BoardSessionManager _session;
        /// <summary>
        /// Keyed by target ID; filled by InitObjectives and set to null by DestroyObjectives.
        /// </summary>
        private Dictionary<string, ObjectiveItemComponent> _objectiveItems;
        private Animation _moveLabelAnimation;
        /// <summary>
        /// A copy, so decrementing it never touches the session's dictionaries.
        /// </summary>
        private Dictionary<string, int> _totalTargets;
        /// <summary>
        /// Non-null only while the quit popup opened from the pause button is showing.
        /// </summary>
        private QuitLevelPopupController _quitLevelPopup;

        public GameObject DebugHUD
        {
            get { return _debugHUD; }
        }

        public GameObject ObjectivesGameObject
        {
            get { return _objectives.gameObject; }
        }


        /// <summary>
        /// ResetHUD also calls this after OnDestroy has removed both listeners, so adding them
        /// again does not register them twice.
        /// </summary>
        void Start()
        {
            InitUI();

            // Can be null when the moves label has no Animation; every use checks for this.
            _moveLabelAnimation = _movesLabel.GetComponent<Animation>();

            Events.Instance.AddListener<BoardHUDUpdateEvent>(UpdateHUD);
            Events.Instance.AddListener<RestartEvent>(ResetHUD);
        }

        private void InitUI()
        {
            if (_debugHUD != null)
                _debugHUD.SetActive(false);

            _session = SingletonGameObject<BoardManager>.Instance.CurrentSession;

            // A single board shows the level's overall targets, while multiple boards show only
            // the current board's targets.
            if(_session.CurrentBoardType != GameBoardType.MultipleBoards)
            {
                _totalTargets = new Dictionary<string, int>(_session.TotalTargets);
            }
            else
            {
                _totalTargets = new Dictionary<string, int>(_session.CurrentTargets);
            }
            
            _scoreLabel.text = "0";
            _movesLabel.text = _session.Moves.ToString();
            // In level editing mode the number shown is 0.
            _levelText.text = I2.Loc.ScriptLocalization.Get("Level") + " " + DisplayLevelNumber();

            _socialComponent.Init(_session);

            _boosterSet.Init();

            // Objective tiles are built for every level that has a game mode.
            if (_session.Mode != GameMode.None)
            {
                InitObjectives();
            }

            InitScrollIndicator();

            // Debug
            if (_session.LevelEditingEnabled)
                InitLevelEdittingMode();

            // Runs after the objective tiles exist, so the new tiles are laid out for the current
            // orientation.
            LayoutHUD(SingletonGameObject<GameCanvas>.Instance.CurrentOrientation);

            Init();
        }

        private int DisplayLevelNumber()
        {
            if (_session.LevelEditingEnabled)
                return 0;

            return SingletonGameObject<PlayerPersistenceManager>.Instance.CurrentRegion.GetDisplayNumberForLevelId(_session.LevelId);
        }

        /// <summary>
        /// Only multiple-board sessions show the indicator, which gets one entry per board.
        /// </summary>
        private void InitScrollIndicator()
        {
            if (_session.CurrentBoardType != GameBoardType.MultipleBoards)
            {
                _scrollIndicator.gameObject.SetActive(false);
                return;
            }
                
            _scrollIndicator.gameObject.SetActive(true);
            _scrollIndicator.Init(_session.TotalBoardCount);
        }

        /// <summary>
        /// At most four tiles are built: after tiles for i = 0 to 3, the fifth pass logs an error
        /// and stops. Target types left without a tile are ignored by UPDATE_TARGET_COUNT.
        /// </summary>
        private void InitObjectives()
        {
            _objectiveItems = new Dictionary<string, ObjectiveItemComponent>();

            int i = 0;
            foreach (KeyValuePair<string, int> targetIDs in _totalTargets)
            {
                if(i > 3)
                {
                    DebugLog.LogError("Found more than 4 objective types, this is not supported");
                    break;
                }

                ObjectiveItemComponent item = SingletonGameObject<UIManager>.Instance.AddComponent<ObjectiveItemComponent>(_objectives.gameObject);
                item.Init(SingletonGameObject<ContentManager>.Instance.GetSprite(targetIDs.Key), targetIDs.Value.ToString());
                _objectiveItems[targetIDs.Key] = item;
                ++i;
            }
        }

        private void InitLevelEdittingMode()
        {
            if (_debugHUD != null)
                _debugHUD.SetActive(true);
        }

        /// <summary>
        /// Besides Unity destruction, ResetHUD calls this on a live object before Start rebuilds
        /// everything.
        /// </summary>
        public override void OnDestroy()
        {   
            Events.Instance.RemoveListener<BoardHUDUpdateEvent>(UpdateHUD);
            Events.Instance.RemoveListener<RestartEvent>(ResetHUD);

            DestroyObjectives();
            _boosterSet.ButtonCleanup();
            _scrollIndicator.Reset();
            _socialComponent.Reset();
            base.OnDestroy();
        }

        /// <summary>
        /// The dictionary is cleared before the child tiles are destroyed; Unity's Destroy takes
        /// effect at the end of the frame.
        /// </summary>
        private void DestroyObjectives()
        {
            _objectiveItems = null;
            foreach (Transform child in _objectives.transform)
            {
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Each event kind is checked in turn; a Score or Moves value of -1 means there is no value
        /// to show.
        /// </summary>
        private void UpdateHUD(BoardHUDUpdateEvent msg)
        {
            if(msg.Event == BoardHUDUpdateEvent.UpdateEvent.UPDATE_SCORE && msg.Score != -1)
            {
                _scoreLabel.text = msg.Score.ToString();
            }

            if(msg.Event == BoardHUDUpdateEvent.UpdateEvent.UPDATE_MOVES && msg.Moves != -1)
            {
                _movesLabel.text = msg.Moves.ToString();

                if(_moveLabelAnimation != null && !_moveLabelAnimation.isPlaying)
                    _moveLabelAnimation.Play();
            }

            if(msg.Event == BoardHUDUpdateEvent.UpdateEvent.UPDATE_TARGET_COUNT && msg.Name != null)
            {
                // Types with no tile, or with a count already at 0, are skipped, so the count
                // never goes below 0. For example, a count of 2 shows "1" on the first hit, marks
                // the tile complete on the second, and ignores a third.
                if (!_objectiveItems.ContainsKey(msg.Name) || _totalTargets[msg.Name] <= 0)
                    return;

                int targetCount;
                if ((targetCount = --_totalTargets[msg.Name]) == 0)
                {
                    _objectiveItems[msg.Name].SetComplete();
                    SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.GOAL_ACHIEVED);
                }
                else
                {
                    _objectiveItems[msg.Name].SetCount(targetCount.ToString());
                    // The collect sound event carries the special piece ID when there is one, and
                    // otherwise the target name.
                    Events.Instance.Raise(new AudioEvent() { Event = AudioEvent.EventType.HUD_UPDATE_COLLECT_COUNT, Name = msg.SpecialId != null ? msg.SpecialId : msg.Name });
                }

                // A special ID containing the rainbow MatchFive piece ID plays the rocket burst;
                // any other hit plays the standard burst at the tile.
                if(msg.SpecialId != null && msg.SpecialId.Contains(BoardPieceUtilities.GetRainbowPieceID(BoardPieceType.MatchFive, BoardPieceColor.NoColor)))
                {
                    SingletonGameObject<VFXManager>.Instance.InitRocketHUDBurst(_objectiveItems[msg.Name].transform.position, msg.SpecialId);
                }
                else
                {
                    SingletonGameObject<VFXManager>.Instance.InitUIObjectiveBurst(_objectiveItems[msg.Name].transform.position);
                }

            }

            if(msg.Event == BoardHUDUpdateEvent.UpdateEvent.DISABLE_PAUSE_BUTTON)
            {
                // Any open quit popup is closed first, so it cannot stay open behind a disabled
                // button.
                ClosePauseMenu();
                _pauseBtn.interactable = false;
            }

            if (msg.Event == BoardHUDUpdateEvent.UpdateEvent.ENABLE_PAUSE_BUTTON)
            {
                _pauseBtn.interactable = true;
            }

            // Going forward, CurrentBoardIndex is used 1-based: indicator index-1 lights and the
            // tiles are rebuilt for the new board. Going backward, indicator index is turned off,
            // and reaching index 1 switches back to forward.
            if (msg.Event == BoardHUDUpdateEvent.UpdateEvent.UPDATE_CURRENT_BOARD_IDX)
            {
                if (_scrollIndicator.Indicators == null)
                    return;

                if (_scrollIndicator.IsForward)
                {
                    _scrollIndicator.Indicators[msg.CurrentBoardIndex - 1].SetIndicator(true);
                    RefreshObjectives();
                }
                else
                {
                    // When the index equals the indicator count it would be out of range, so
                    // nothing is done.
                    if (msg.CurrentBoardIndex == _scrollIndicator.Indicators.Count)
                        return;

                    _scrollIndicator.Indicators[msg.CurrentBoardIndex].SetIndicator(false);

                    if (msg.CurrentBoardIndex == 1)
                        _scrollIndicator.IsForward = true;                    
                }
            }

            if (msg.Event == BoardHUDUpdateEvent.UpdateEvent.RELAYOUT)
            {
                LayoutHUD(msg.Orientation);
            }
        }

        private void LayoutHUD( ScreenOrientation orientation )
        {
            for (int i = 0; i < _hudLayouts.Count; ++i)
            {
                _hudLayouts[i].OnOrientationChanged( orientation );
            }
       }

        /// <summary>
        /// Rebuilds from whatever the session now holds, including fresh targets and moves.
        /// </summary>
        private void ResetHUD(RestartEvent msg)
        {
            OnDestroy();
            Start();
        }

        /// <summary>
        /// Reloads the current board's targets into the private copy before rebuilding, so the
        /// tiles start from the session's counts.
        /// </summary>
        private void RefreshObjectives()
        {
            _totalTargets = new Dictionary<string, int>(_session.CurrentTargets);

            DestroyObjectives();
            InitObjectives();

            LayoutHUD(SingletonGameObject<GameCanvas>.Instance.CurrentOrientation);
        }

        /// <summary>
        /// Returns null for an ID that has no tile.
        /// </summary>
        public ObjectiveItemComponent GetObjectiveItem(string ID)
        {
            if(_objectiveItems.ContainsKey(ID))
            {
                return _objectiveItems[ID];
            }
            return null;
        }

        public bool IsHUDSynced()
        {
            bool isSynced = true;

            // Picks the same source as InitUI, so both sides of the comparison describe the same
            // board scope.
            Dictionary<string, int> currentTargets = _session.TotalTargets;
            if (_session.CurrentBoardType == GameBoardType.MultipleBoards)
                currentTargets = _session.CurrentTargets;

            // Only keys in the private copy are checked; for example, a HUD count of 3 against a
            // session count of 2 returns false.
            foreach (KeyValuePair<string, int> targetCountPair in _totalTargets)
            {
                if(currentTargets[targetCountPair.Key] != targetCountPair.Value)
                {
                    isSynced = false;
                    break;
                }
            }

            return isSynced;
        }

        public Vector3 GetMoveLabelPosition()
        {
            return _movesLabel.transform.position;
        }

        /// <summary>
        /// Changes only the label: from 3 it shows 2, 1 and 0, waiting PostLevelTransformInterval
        /// after each.
        /// </summary>
        public void StartMoveCountdown(int moveLeft)
        {
            StartCoroutine(CountDownWithInterval(moveLeft));
        }

        private IEnumerator CountDownWithInterval(int count)
        {
            while (count != 0)
            {
                count--;
                _movesLabel.text = count.ToString();

                if (_moveLabelAnimation != null && !_moveLabelAnimation.isPlaying)
                    _moveLabelAnimation.Play();

                yield return new WaitForSeconds(Constants.Constants.PostLevelTransformInterval);
            }
        }

        public BoosterButtonComponent GetBoosterButtonComponent(BoosterType type)
        {
            return _boosterSet.GetBoosterButtonComponent(type);
        }

        public void OnPauseBtnClicked()
        {
            // In edit mode the pause button toggles sound instead of opening a popup.
            if (LevelEditorManager.IsEditMode)
            {
                SingletonGameObject<AudioManager>.Instance.ToggleSoundOnOff();
                return;
            }

            if (_quitLevelPopup)
            {
                ClosePauseMenu();
            }
            else
            {
                // Raycasts are blocked on the button's parent while the popup is open;
                // ClosePauseMenu releases the block.
                SingletonGameObject<UIManager>.Instance.RequestRaycastBlocking(_pauseBtn.transform.parent.gameObject);

                _quitLevelPopup = SingletonGameObject<UIManager>.Instance.OpenPopup<QuitLevelPopupController>(_pauseBtn.gameObject, true);
                _quitLevelPopup.Init();
            }

        }

        private void Update()
        {
            // Traditional paradigm of Android Back button / iOS Left arrow
            // Use a KeyCode.Escape event, simulate closing of additional menu
            if (Input.GetKeyUp(KeyCode.Escape) && _pauseBtn.interactable && _quitLevelPopup == null && SingletonGameObject<UIManager>.Instance.PopupCount == 0)
            {
                OnPauseBtnClicked();
            }       
        }

        public void AddBoardHUDChild(GameObject childObject)
        {
            if (childObject == null)
                return;
            
            childObject.transform.SetParent(_addChildrenAboveObject.transform.parent, false);
            // The child goes one index before the marker, clamped at 0. With the marker at index
            // 3, the child is placed at 2 and the marker moves to 4.
            int depth = Mathf.Max(0, _addChildrenAboveObject.transform.GetSiblingIndex() - 1);
            childObject.transform.SetSiblingIndex(depth);
        }

        private void ClosePauseMenu()
        {
            if (_quitLevelPopup == null)
                return;
            
            SingletonGameObject<UIManager>.Instance.ReleaseRaycastBlocking(_pauseBtn.transform.parent.gameObject);
            // The reference is cleared after cancelling, so the next click opens a new popup
            // instead of trying to close this one.
            _quitLevelPopup.OnCancel();
            _quitLevelPopup = null;
        }

        public void TurnOnGlow()
        {
            _sunGlowObject.SetActive(true);
        }
    }
}
