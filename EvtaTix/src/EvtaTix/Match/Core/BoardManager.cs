/*
 * A singleton drives one match-three board scene. On Awake it loads the level profile, either the
 * last played level or the level editor's current level. It then builds one Board per
 * BoardProfile, spawns pooled objects through TrashMan, re-rolls random pieces so none start in a
 * match, and lays everything out under the scene object named "Board". An SKStateMachine, starting
 * in Init, is ticked from Update together with the session, and every state change is re-raised as
 * a BoardStateEvent, which starts gameplay recording. Swaps, bonuses, piece replacement, post-win
 * bonuses, hints and scrolling are public methods and coroutines for other code to call.
 * CleanUpBoardScene must undo the state, boards and listeners before SetupBoardScene runs again,
 * which is the order RestartBoard uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Prime31.StateKit;
using EvtaTix.Utilities;
using EvtaTix.Match.UI;
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using EvtaTix.LevelEditor;
using State = Prime31.StateKit.SKState<EvtaTix.Match.Core.BoardManager>;

namespace EvtaTix.Match.Core
{
	/// <summary>
	/// BoardManager Class that manages match three core mechanics.
	/// </summary>
	public class BoardManager : SingletonGameObject<BoardManager>
	{
		/// <summary>
		/// World position the board mask is moved to when LayoutBoardScene receives Portrait
		/// orientation; BoardCenterPosition reads the mask, so every later layout centres on it.
		/// </summary>
		[SerializeField]
		Vector3 _portraitCenterPosition;
		/// <summary>
		/// Mask position used for LandscapeLeft only; any other orientation value leaves the mask
		/// where it already is.
		/// </summary>
		[SerializeField]
		Vector3 _landscapeCenterPosition;

        /// <summary>
        /// For MultipleBoards this points at the board currently in play: each board passes through
        /// it while being built, it is reset to the first board, and ScrollToNextBoard advances it.
        /// </summary>
        public Board CurrentBoard { get; private set; }
		/// <summary>
		/// Created fresh in every SetupBoardScene and set to null in CleanUpBoardScene; Update
		/// forwards a tick to it every frame while the state machine exists.
		/// </summary>
		public BoardSessionManager CurrentSession { get; private set; }
		/// <summary>
		/// Recording starts when the state machine first leaves Init (see OnBoardStateEvent). It is
		/// stopped as unsuccessful during cleanup when the level was not won.
		/// </summary>
		public GameplayRecorder GameRecorder { get; private set; }
        /// <summary>
        /// Resolved in SetupBoardScene; a null result opens the error popup and stops the setup
        /// before any board is built.
        /// </summary>
        SingleLevelProfile _level;

		/// <summary>
		/// Set by a sequence event; while non-null, CheckMoves shows this move instead of one found
		/// by MatchSolver.
		/// </summary>
		BoardMoveData _customMoveHint;

		#region Public objects
		/// <summary>
		/// Replaced with a new MatchesInfo by SwapPiecesAndFindMatches whenever a swap is kept; a
		/// reverted swap leaves the previous value in place.
		/// </summary>
		public MatchesInfo CurrentMatches { get; set; }
        /// <summary>
        /// Reset to an empty list on each setup. PostWinTransformation appends to it, and
        /// CreatePendingPieces skips pieces that belong to any entry.
        /// </summary>
        public List<MatchInfo> PendingMatches { get; set; }
        public List<BoardBaseObject> CollectedPieces { get; set; }
        /// <summary>
        /// Each entry is consumed by CreatePendingPieces, which clears the list afterwards.
        /// </summary>
        public List<CreatedObjectInfo> CreatedPieces { get; set; }

        public GameObject SwappingObject1 { get; set; }
        public GameObject SwappingObject2 { get; set; }

		public Booster CurrentBooster { get; set; }

		/// <summary>
		/// Playlist for the board music. Tracks are added only while it is empty, so a restart in
		/// the same scene keeps the existing list instead of adding the tracks again.
		/// </summary>
		ShufflingList<AudioIdentifier> _boardMusic = new ShufflingList<AudioIdentifier> (AudioIdentifier.INVALID_AUDIO_ID);

		/// <summary>
		/// Cleared on every setup and set to true by ShuffleBoard when it gives up finding a layout
		/// with a legal move.
		/// </summary>
		public bool InSolvable { get; set; }

		/// <summary>
		/// All layout is computed around this point, so moving the mask in LayoutBoardScene moves
		/// where boards built afterwards are centred.
		/// </summary>
		public Vector3 BoardCenterPosition
		{
			get { return _boardMask.transform.position; }
		}
		#endregion
		/// <summary>
		/// Parent of every slot, found by name on the first LayoutCurrentBoard call. Scrolling
		/// moves this transform, and DestroyBoardObjects clears the reference so the next setup
		/// looks it up again.
		/// </summary>
		GameObject _boardObject;

		[SerializeField] BoardHUD _boardHUD;
		public BoardHUD BoardHUD
		{
			get { return _boardHUD; }
		}

		[SerializeField] GameObject _boardMask;
		/// <summary>
		/// Update does nothing while this is null. CleanUpBoardScene nulls it, so the next
		/// SetupBoardScene creates a new machine rather than reusing the old one.
		/// </summary>
		SKStateMachine<BoardManager> _stateMachine;
		/// <summary>
		/// Kept so StopCheckingForMoves can stop the running hint coroutine before
		/// StartCheckingForMoves launches a new one.
		/// </summary>
		IEnumerator _moveCheckingRoutine;
		/// <summary>
		/// Also acts as a flag: while it is null, the next StartHintGravity shows the gravity
		/// arrows at once instead of waiting one interval.
		/// </summary>
		IEnumerator _gravityHintRoutine;
		int _multiplier;
		/// <summary>
		/// Filled only for MultipleBoards and null otherwise; DestroyBoardObjects uses that null to
		/// choose between destroying one board or all of them.
		/// </summary>
		List<Board> _allBoards;

		/// <summary>
		/// These three flags are set together by SEQUENCE_ITEM_SET_CUSTOM_MOVE_HINT and cleared
		/// together by the matching clear event and by each setup.
		/// </summary>
		bool _highlightHintMovers;
		bool _highlightHintReceivers;
		bool _bypassHintingWaitDuration;

		//Init board scene
		void Awake()
		{
			// Controls and orientation handling are prepared, and the object pool is initialised,
			// before SetupBoardScene runs, because the setup spawns every slot and piece through
			// TrashMan.
			SingletonGameObject<ControlManager>.Instance.Init();
			SingletonGameObject<UIManager>.Instance.DisableAllOrientation();

			// The pool gets 0.5 only outside the level editor on low-end devices; the editor
			// always uses 1.
			if (!LevelEditorManager.IsEditMode && SingletonGameObject<GameManager>.Instance.IsLowEndDevices)
			{
				TrashMan.Instance.Init(0.5f);
			}
			else
			{
				TrashMan.Instance.Init(1f);
			}

			// Building the whole scene in Awake means Start can immediately position it for the
			// current orientation and aspect.
			SetupBoardScene ();
		}

        void Start()
        {
            // Runs after Awake has built the board, so the HUD relayout event and the mask move
            // act on a complete scene.
            LayoutBoardScene(SingletonGameObject<GameCanvas>.Instance.CurrentOrientation, Camera.main.aspect);
        }

		//Setup current session given the current level info
		void SetupBoardScene()
		{			
			// The seed is regenerated first so every random colour, shuffle and trim below comes
			// from the new session seed; OnBoardStateEvent later passes this seed to the recorder.
			RandomNumberManager.Instance.RegenerateBoardSessionSeed();
			bool inLevelEditor = false;
			bool hasSpecificGravity = false;

			InSolvable = false;

			if(LevelEditorManager.IsEditMode)
			{
				inLevelEditor = true;
			}

			if(!inLevelEditor)
			{
				LevelInfo linfo = PlayerPersistenceManager.Instance.LastPlayedLevel;
				_level = LevelManager.Instance.GetLevelProfile(linfo.LevelId, linfo.Difficulty);
			}
			else
			{
				_level = LevelManager.Instance.CurrentLevelInfo;
			}
			if(_level == null)
			{
				OnBoardSessionFailed("Level not found");
				return;
			}
			// IsOfVariation reads LevelManager's AllLevelInfos rather than _level, so the gravity
			// flag comes from the manager's current level data.
			if (IsOfVariation(BoardVariations.SPECIFIC_GRAVITY))
			{
				hasSpecificGravity = true;
			}

			// The session is initialised before any board is built because InitCurrentBoard and
			// its helpers read CurrentSession.Mode and CurrentSession.TotalPaths.
			CurrentSession = new BoardSessionManager();
			CurrentSession.Init(_level);
			CurrentSession.LevelEditingEnabled = inLevelEditor;

			GameRecorder = new GameplayRecorder();
			GameRecorder.Init();

			// Pending matches and created pieces start empty on each setup; CurrentMatches is not
			// reset here.
			PendingMatches = new List<MatchInfo> ();
			CreatedPieces = new List<CreatedObjectInfo> ();

            if (_level.BoardType == GameBoardType.SingleBoard)
			{
				// A single board uses only the first BoardProfile, with its visible area starting
				// at row 0 and column 0.
				BoardProfile bp = _level.LevelBoards[0];

				CurrentBoard = new Board(bp.RowCount, bp.ColumnCount, GameBoardType.SingleBoard, 0, 0);
				// A false result means the failure popup is already open, so the setup stops
				// before the state machine, listeners and music are set up.
				if(!InitCurrentBoard(bp))
					return;

				// SetSlotsOrders fills CurrentBoard.SlotsOrder, which ShowGravity walks group by
				// group.
				if (hasSpecificGravity)
				{
					CurrentBoard.SetSlotsOrders();
				}

			}
			else if (_level.BoardType == GameBoardType.ScrollingBoard)
			{
				BoardProfile bp = _level.LevelBoards[0];
				// A scrolling board starts its visible area at the level's minimum visible row and
				// column instead of at 0,0.
				CurrentBoard = new Board(bp.RowCount, bp.ColumnCount, _level.BoardType, _level.MinVisibleRow, _level.MinVisibleColumn);
				if(!InitCurrentBoard(bp))
					return;

				if (hasSpecificGravity)
				{
					CurrentBoard.SetSlotsOrders();
				}
			}
			else if(_level.BoardType == GameBoardType.MultipleBoards)
			{
                // Each profile is built into CurrentBoard in turn and then kept in _allBoards;
                // index i offsets that board's layout by i board distances toward NextBoardSide.
                _allBoards = new List<Board>();

                int totalBoards = _level.LevelBoards.Count;
                for(int i = 0; i < totalBoards; i++)
                {
                    BoardProfile bp = _level.LevelBoards[i];

                    CurrentBoard = new Board(bp.RowCount, bp.ColumnCount, _level.BoardType, 0, 0);
                    // Passing the index and side places board i at BoardDistance * i along that
                    // side, so all boards share the one "Board" parent side by side.
                    if(!InitCurrentBoard(bp, i, _level.NextBoardSide))
                        return;

                    if (hasSpecificGravity)
                    {
                        CurrentBoard.SetSlotsOrders();
                    }
                    _allBoards.Add(CurrentBoard);
                }
                // Play starts on the first board, so CurrentBoard is pointed back at it after the
                // loop left it on the last one.
                CurrentBoard = _allBoards[0];
                // The parent is shifted back by (boards - 1) board distances along
                // ScrollingDirection. With 3 boards and a direction whose column offset is 1 and
                // row offset 0, x moves by -2 * BoardDistance, so the last board is in view when
                // the level opens.
                _boardObject.transform.position -= new Vector3(Constants.Constants.BoardDistance*(totalBoards - 1) * GravityUtils.OffsetCol(CurrentSession.ScrollingDirection),
                                                               Constants.Constants.BoardDistance*(totalBoards - 1) * GravityUtils.OffsetRow(CurrentSession.ScrollingDirection));
			}

			// The state machine is set up only after all boards exist, because its first state
			// runs against a finished board.
			SetupStateMachine ();

			// Any custom hint left over from a previous session is cleared so hints come from
			// MatchSolver again.
			_customMoveHint = null;
			_highlightHintMovers = false;
			_highlightHintReceivers = false;
			_bypassHintingWaitDuration = false;

			// CleanUpBoardScene removes these same five listeners, which keeps a restart from
			// adding them twice.
			Events.Instance.AddListener<SessionEvent> (OnChangeSession);
			Events.Instance.AddListener<SequenceEvent> (OnSequenceEvent);
			Events.Instance.AddListener<BoardStateEvent> (OnBoardStateEvent);
			Events.Instance.AddListener<ApplicationRestartEvent>(HandleApplicationRestart);
			Events.Instance.AddListener<UIOrientationChangedEvent>(OnOrientationChanged);

			// A normal level reports a Start LevelEvent with the move budget and starts the music.
			// The editor instead reports a LevelStatEvent and may create an AI player for level
			// testing.
			if(!inLevelEditor)
			{
                Events.Instance.Raise (new LevelEvent {
                    LevelID = _level.LevelID,
				    DifficultyID = _level.DifficultyID,
                                                      Type = LevelEvent.EventType.Start,
                                                      MovesRemaining = _level.Moves
                });

                // The playlist is filled only once; the callback passed to Play chains each
                // finished track to PlayNextMusicTrack.
                if(_boardMusic.Count <= 0)
                {
                    _boardMusic.Add (
                        AudioIdentifier.BOARD_SCENE_MUSIC_01,
                        AudioIdentifier.BOARD_SCENE_MUSIC_02,
                        AudioIdentifier.BOARD_SCENE_MUSIC_04
                    );


                    SingletonGameObject<AudioManager>.Instance.GlobalMusicPlayer.SetMusicPauseEffect(false);
                    SingletonGameObject<AudioManager>.Instance.GlobalMusicPlayer.Play(_boardMusic.GetNextItem(), false, PlayNextMusicTrack);
                }
			}
			else
			{
				// Editor sessions report statistics instead of level analytics, and only the
				// editor path can create an AI player.
				Events.Instance.Raise (new LevelStatEvent {
					Type = LevelStatEvent.EventType.Start
				});

				if (SingletonGameObject<LevelTestManager>.Instance.ShouldUseAI)
				{
					SingletonGameObject<LevelTestManager>.Instance.CreateAIPlayer();
				}
			}
		}

		//Setup State Machine and initial states.
		void SetupStateMachine()
		{			
			if (_stateMachine == null)
			{
				// Init is the start state. All ten states are registered once on this machine and
				// later reached with changeState<T>.
				State initialState = new Init ();

				_stateMachine = new SKStateMachine<BoardManager> (this, initialState);

				State unstable = new Unstable ();
				_stateMachine.addState (unstable);

				State stable = new Stable ();
				_stateMachine.addState (stable);

				State matchable = new Matchable ();
				_stateMachine.addState (matchable);

				State swapping = new Swapping ();
				_stateMachine.addState (swapping);

				State boosting = new Boosting ();
				_stateMachine.addState (boosting);

				State preparation = new Preparation ();
				_stateMachine.addState (preparation);

				State matching = new Matching ();
				_stateMachine.addState (matching);

				State success = new Success ();
				_stateMachine.addState (success);

				State fail = new Fail ();
				_stateMachine.addState (fail);

				State end = new End ();
				_stateMachine.addState (end);

				// Every transition is broadcast with the previous and current state types;
				// OnBoardStateEvent listens to this to start recording.
				_stateMachine.onStateChanged += delegate
				{
					Events.Instance.Raise (new BoardStateEvent { PreviousStateType = _stateMachine.previousState.GetType (),
						CurrentStateType = _stateMachine.currentState.GetType (),
						Event = BoardStateEvent.StateEvent.STATE_CHANGED });
				};
			}
			else
			{
				// Reached only when SetupBoardScene runs while a machine still exists; the
				// existing machine is sent back to Init instead of being rebuilt.
				_stateMachine.changeState<Init>();
			}
		}

        /// <summary>
        /// In the level editor the callback runs at once; otherwise the pre-level slider popup
        /// opens after a delay and receives the callback.
        /// </summary>
        public void StartPrelevelSlider(Action onComplete)
        {
            if(LevelEditorManager.IsEditMode)
            {
                onComplete();
            }
            else
            {
                StartCoroutine(OpenPrelevelSliderAfterWait(onComplete));
            }
        }

        //After Opening Board scene wait before showing pre-level slider
        IEnumerator OpenPrelevelSliderAfterWait(Action onComplete)
		{
			// Waits one second longer than the scene wait time before opening the popup.
			yield return new WaitForSeconds (Constants.Constants.BoardSceneWaitTime + 1);
            // The popup receives the game mode, whether the level uses specific gravity, and the
            // callback it must run when it finishes.
            SingletonGameObject<UIManager>.Instance.OpenPopup<PrelevelSliderPopupController>().Init(CurrentSession.Mode, IsOfVariation(BoardVariations.SPECIFIC_GRAVITY), onComplete);
		}


        //Scroll the board
        public void StartPrelevelScrolling(Action onComplete)
		{	
			// For a scrolling board, the waypoints are built by walking TotalPaths from last to
			// first and adding each path's offset. This is the opposite sign to ScrollBoard's
			// subtraction, so the board retraces its paths from the end position that
			// LayoutCurrentBoard placed it at. Each leg lasts ScrollingDurationPerGrid times its
			// grid count, so a path of 3 grids takes three units of that duration.
			if (CurrentSession.CurrentBoardType == GameBoardType.ScrollingBoard)
			{
                List<Vector3> posList = new List<Vector3>();
                List<float> durationList = new List<float>();
				Vector3 pos = _boardObject.transform.position;

				int counter = CurrentSession.TotalPaths.Count();

				for (int i= counter-1; i>= 0; i--)
				{
					// TotalPaths is enumerated by position, so ElementAt(i) reads the i-th side
					// and grid count pair.
					KeyValuePair<Side, int> path = CurrentSession.TotalPaths.ElementAt(i);
                    pos += new Vector3(path.Value * GravityUtils.OffsetCol(path.Key), path.Value * GravityUtils.OffsetRow(path.Key));

                    posList.Add(new Vector3(pos.x, pos.y));
	                durationList.Add(Constants.Constants.ScrollingDurationPerGrid*path.Value);
				}
				// The list overload of ScrollTo is a coroutine and is started here; onComplete is
				// passed on to it.
				StartCoroutine(SingletonGameObject<VFXManager>.Instance.ScrollTo(_boardObject, posList, durationList, onComplete));
			}

			else if(CurrentSession.CurrentBoardType == GameBoardType.MultipleBoards)
			{
				// For multiple boards, one checkpoint is recorded per board distance stepped away
				// from the opposite of ScrollingDirection. The board then makes one ScrollTo move
				// to the last checkpoint, lasting ScrollingDurationPerBoard times the board count,
				// while UpdateCurrentBoardIdx watches the checkpoints to update the HUD's board
				// number.
				Side oppSide = GravityUtils.OppositeSide(CurrentSession.ScrollingDirection);
                int totalBoards = _allBoards.Count;
				Vector3 pos = _boardObject.transform.position;

                List<Vector3> posList = new List<Vector3>();

                for (int i = 0; i < totalBoards-1; i++)
				{                    
                    pos -= new Vector3(Constants.Constants.BoardDistance * GravityUtils.OffsetCol(oppSide),
                                       Constants.Constants.BoardDistance * GravityUtils.OffsetRow(oppSide));
                    posList.Add(new Vector3(pos.x, pos.y));
				}

                SingletonGameObject<VFXManager>.Instance.ScrollTo(_boardObject, pos, Constants.Constants.ScrollingDurationPerBoard*totalBoards, onComplete);
                StartCoroutine(UpdateCurrentBoardIdx(posList));
			}
		}

		//Checks if the state of the board equals T
		public bool IsBoardInState<T>() where T : SKState<BoardManager>
		{
			// The check is an exact type comparison, so a subclass of T does not count; it is
			// false before any state machine exists.
			if (_stateMachine == null)
				return false;
			if (_stateMachine.currentState.GetType () == typeof(T))
				return true;
			return false;
		}

		/// <summary>
		/// Reads the allowed boosters from LevelManager's AllLevelInfos; with no level data every
		/// booster reports inactive.
		/// </summary>
		public bool IsBoosterActive(BoosterType booster)
		{
			LevelProfile info = LevelManager.Instance.AllLevelInfos;
			if (info == null) {
				return false;
			}
			return info.AllowedBoosters.Contains (booster);
		}

		/// <summary>
		/// Tests the variation's bit in the level's bitmask: a mask of 6 with a variation value of
		/// 4 gives 6 &amp; 4 = 4, which is non-zero, so the result is true.
		/// </summary>
		public bool IsOfVariation(BoardVariations variation)
		{
			return (!((LevelManager.Instance.AllLevelInfos.BoardVariationBitmask & (uint)variation) == 0));
		}

		//The multiplier which is used to calculate score = matchscore * generic multiplier * pending match multipliers
		public int Multiplier
		{
			get
			{
				return _multiplier;
			}

			set
			{
				_multiplier = value;
			}
		}

        //Main function that receives board info and calculates the visual layout (positions, rotations) of object in respect to the specific gravity
        private void LayoutCurrentBoard(int index, Side side)
        {
            // The parent is looked up and reset to the origin only on first use; later boards of a
            // multi-board level reuse it without moving it back.
            if (_boardObject == null)
            {
                _boardObject = GameObject.Find("Board");
                _boardObject.transform.position = new Vector3(0f, 0f, 0f);
            }

            int rows = CurrentBoard.RowCount;
            int cols = CurrentBoard.ColCount;

            // Every cell with a slot gets a centred world position, and all of its layers are
            // parented to that slot, so moving a slot carries everything on it.
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    var slot = CurrentBoard.GetSlot(r, c);
                    // A cell without a slot gets no layout at all, which also skips any piece,
                    // spawner or overlay recorded there.
                    if (slot == null)
                        continue;
                    var slotObject = slot.gameObject;

                    var piece = CurrentBoard.GetPiece(r, c);
                    var spawner = CurrentBoard.GetSpawner(r, c);
                    var behindBoardPiece = CurrentBoard.GetBehindBoardPiece(r, c);
                    var aboveBoardPiece = CurrentBoard.GetAboveBoardPiece(r, c);
                    var collector = CurrentBoard.GetCollector(r, c);
                    var hiddenObject = CurrentBoard.GetHiddenObject(r, c);

                    // layout relative to _boardObject, which sits at Vector3.zero.
                    var centerPosition = new Vector3(
						                         (c - (cols - 1) * 0.5f + Constants.Constants.BoardDistance * index * GravityUtils.OffsetCol(side)),
						                         (r - (rows-1) * 0.5f + Constants.Constants.BoardDistance * index * GravityUtils.OffsetRow(side)))
                                                    + BoardCenterPosition;

                    // Slots are the only elements parented directly to the board object; the other
                    // layers below are parented to the slot.
                    LayoutElement(slotObject, centerPosition, _boardObject);

                    // A portal is rotated from the slot's gravity, with outlets turned a further
                    // 180 degrees: gravity Left gives -90 for an inlet and 90 for an outlet.
                    if (slot.Tunnel != null)
                    {
                        var portalObject = slot.Tunnel.Portal.gameObject;
                        var portalRotationOffsetZ = slot.Tunnel.IsOutlet ? 180 : 0;

                        switch (slot.Info.GravityDirection)
                        {
                            case Gravity.Up:
                                portalObject.transform.rotation = Quaternion.Euler(0, 0, 180 + portalRotationOffsetZ);
                                break;
                            case Gravity.Left:
                                portalObject.transform.rotation = Quaternion.Euler(0, 0, -90 + portalRotationOffsetZ);
                                break;
                            case Gravity.Right:
                                portalObject.transform.rotation = Quaternion.Euler(0, 0, 90 + portalRotationOffsetZ);
                                break;
                            case Gravity.Down:
                            default:
                                portalObject.transform.rotation = Quaternion.Euler(0, 0, portalRotationOffsetZ);
                                break;
                        }

                        LayoutElement(portalObject, centerPosition, _boardObject);
                    }

					//center piece in slot if the origin of piece is in that slot otherwise, center it in between two slots
                    if (piece != null && piece.Info.Row == r && piece.Info.Column == c)
                    {						
						// A piece covering several slots is laid out once, from its origin cell; a
						// 2x2 piece is moved half a slot width along +x and -y so it sits between
						// the four slots it covers.
						Vector3 piecePosition = centerPosition;
						if (piece.Info.Type == BoardPieceType.TwoByTwoImmovable)
						{
							piecePosition += new Vector3(Constants.Constants.SlotWidth / 2.0f, -Constants.Constants.SlotWidth / 2.0f);
						}
						LayoutElement(piece.gameObject, piecePosition, slotObject);
                    }

                    if (behindBoardPiece != null)
                    {
                        LayoutElement(behindBoardPiece.gameObject, centerPosition, slotObject);
                    }

                    if (aboveBoardPiece != null)
                    {
                        LayoutElement(aboveBoardPiece.gameObject, centerPosition, slotObject);
                    }

                    if (spawner != null)
                    {
                        LayoutElement(spawner.gameObject, centerPosition, slotObject);
                    }

                    if (collector != null)
                    {
                        LayoutElement(collector.gameObject, centerPosition, slotObject);
                    }

					//center hidden object in slot and then center the object in the slot
                    if (hiddenObject != null && hiddenObject.Info.Row == r && hiddenObject.Info.Column == c)
                    {
						// A hidden object of width w and height h is offset by ((w-1) * SlotWidth
						// / 2, (1-h) * SlotWidth / 2); a 2x3 object moves by half a slot in x and
						// by a full slot down in y.
						Vector3 hiddenObjectPosition = centerPosition + new Vector3((hiddenObject.Width-1) * Constants.Constants.SlotWidth / 2.0f, 
								                                                    (1-hiddenObject.Height) * Constants.Constants.SlotWidth / 2.0f);
						LayoutElement(hiddenObject.gameObject, hiddenObjectPosition, slotObject);
                    }
                }
            }

            // rotate and place all conveyor belts on top
			foreach (Conveyor conveyor in CurrentBoard.GetAllConveyorBelts())
            {
				// Conveyors are placed at the board centre under the board object and then draw
				// their own belt segments.
				LayoutElement(conveyor.gameObject, BoardCenterPosition, _boardObject);
                conveyor.DrawConveyorBelts();
            }

			//Placement of the start of scrolling board if the board is bigger than the visible area
            if(CurrentBoard.BoardType != GameBoardType.ScrollingBoard)
				return;

            // Only scrolling boards larger than the visible grid are moved. The visible area is
            // copied, run through every path to find where play ends, and used to offset the
            // parent, then restored. Example: 12 rows with 9 visible gives rowCount 3; if the
            // paths end with MinRow 3, y changes by 3/2 - 3 = -1.5. That brings the visible rows 3
            // to 11, centred at local y 1.5, to the middle.
            if(rows > Constants.Constants.VisibleBoardRowCount || cols > Constants.Constants.VisibleBoardColCount)
            {
                VisibleArea tempVisibleArea = new VisibleArea(CurrentBoard.CurrentVisibleArea);
                
                foreach(KeyValuePair<Side, int> path in CurrentSession.TotalPaths)
                {
					// MoveBoard takes the count by reference, so a local copy keeps the path's own
					// value unchanged.
					int count = path.Value;
                    CurrentBoard.MoveBoard(path.Key, ref count, false);
                }

                // An axis smaller than the visible grid contributes no offset on that axis.
                int rowCount = rows < Constants.Constants.VisibleBoardRowCount ? 0 : rows - Constants.Constants.VisibleBoardRowCount;
                int colCount = cols < Constants.Constants.VisibleBoardColCount ? 0 : cols - Constants.Constants.VisibleBoardColCount;

                _boardObject.transform.position += new Vector3(colCount/2f - CurrentBoard.CurrentVisibleArea.MinColumn, rowCount/2f - CurrentBoard.CurrentVisibleArea.MinRow);
                CurrentBoard.CurrentVisibleArea = tempVisibleArea;
            }
        }

        //Initializes the current board and attaches it to Board(the current scene)
        bool InitCurrentBoard(BoardProfile bp, int index = 0, Side side = Side.Right)
        {
			//Slot generation
			List<BoardPieceInfo> bList = new List<BoardPieceInfo> ();
			// Pieces are created in an order that matters. Coloured 1x1 pieces come first, then
			// portals and conveyors, then 2x2 pieces, then random-coloured pieces, collectible
			// trims, hidden-object trims and cages, and finally reachabilities and a fallback
			// shuffle before layout. A false return means OnBoardSessionFailed has already opened
			// the error popup.
			List<BoardPieceInfo> bListLarge = new List<BoardPieceInfo> ();
			List<CageBlocker> cageList = new List<CageBlocker>();

            int row = bp.RowCount;
            int column = bp.ColumnCount;

            // Colour weights and the spawn queue are set before any piece exists, because every
            // random colour below is drawn from BoardColorCumulativeProb.
            CurrentBoard.SetColorProb(bp.ColorWeights);
            CurrentBoard.SetSpawnQueue(bp.SpawnQueue);
            if(bp.PresetPieceSpawnPercentage != null)
            {
                // The preset spawn percentages are copied into a new dictionary rather than handed
                // over as the profile's own collection.
                CurrentBoard.SetPresetSpawnRate(bp.PresetPieceSpawnPercentage.ToDictionary(kvp => kvp.Key, kvp => kvp.Value));
            }

            // Every layer array is indexed [row, column]. Above-board pieces may be missing
            // entirely, and collectors and hidden objects are treated as absent when their arrays
            // have no elements.
            for (int r = 0; r < row; r++)
            {
                for (int c = 0; c < column; c++)
                {
                    SlotInfo si = bp.Slots [r, c];
                    BoardPieceInfo bi = bp.BoardPieces[r, c];
                    SpawnerInfo spi = bp.Spawners [r, c];
                    BehindBoardPieceInfo bbi = bp.BehindBoardPieces [r, c];
                    AboveBoardPieceInfo abi = bp.AboveBoardPieces != null ? bp.AboveBoardPieces [r, c] : null;
                    CollectorInfo ci = bp.Collectors.Length > 0 ? bp.Collectors [r, c] : null;
                    HiddenObjectInfo hi = bp.HiddenObjects.Length >0 ? bp.HiddenObjects[r,c] : null;

                    if (si == null)
                    {
                        continue;
                    }

                    // Slots alternate in a checkerboard: (0,0) and (1,1) have an even sum and use
                    // the "B" slot, while (0,1) uses the "W" slot.
                    bool blackSlot = (((r + c) % 2 == 0)? true : false);

                    //Create slot which will be used to represent empty slots
                    CreateSlot(blackSlot, si);

					//Dont ever create pieces on invisible slot
					if(si.Invisible)
						continue;

                    //Create pieces(gems, bonuses or board pieces) at mentioned slots, if pieces are 2x2 don't create them here and push them into a list that will be initialized at a later point in time
                    if (bi != null)
                    {
						//For 2x2 pieces do not create them with regular list, because there should not be any randomization for 
						// 2x2 pieces.
                        if (bi.Type == BoardPieceType.TwoByTwoImmovable || bi.Type == BoardPieceType.FilmCanisterBlocker)
                        {
                            // 2x2 immovable pieces and film canister blockers are created after
                            // the loop, with their colours as given, instead of going through the
                            // random re-roll.
                            bListLarge.Add(bi);
                        }
                        else
                        {
							//Push information of static pieces to use later after CurrentBoard.PresetStaticObjectMask is fully loaded
							if(bi.Color != BoardPieceColor.NoColor)
								CreatePiece(bi);
                            else
                            {
								// Pieces without a colour are deferred to RandomizePieces, which
								// rolls their colours once all fixed pieces are on the board.
								bList.Add(bi);                                
							}
                        }
                    }
                    //Create behind board pieces
                    if (bbi != null)
                    {
                        // Behind-board pieces, overlays, spawners, collectors and hidden objects
                        // are created on every visible slot, independent of whether a piece was
                        // given.
                        CreateBehindBoardPiece(bbi);
                    }
                    //Create above board pieces
                    if (abi != null)
                    {
                        GameObject cageObj = CreateAboveBoardPiece(abi);
                        // Cages are gathered and applied only after every piece is final, because
                        // the random pieces below can still be destroyed and re-created.
                        if(abi.Type == BoardPieceType.Cage)
                        {
                            cageList.Add(cageObj.GetComponent<CageBlocker>());
                        }
                    }
                    //Create spawners
                    if (spi != null)
                    {
                        CreateSpawner(spi);
                    }
                    //Create collectors
                    if (ci != null)
                    {
                        CreateCollector(ci);
                    }

                    if(hi != null)
                    {
                        CreateHiddenObject(hi);
                    }
                }
            }

            //Create a portal link between two slots
            foreach (PortalInfo onePortal in bp.Portals)
            {
                // Portals need both end slots, and every slot exists by this point.
                CreatePortal(onePortal);
            }

            //Create a conveyor belt on several slots
            foreach (ConveyorInfo oneConveyor in bp.ConveyorBelts)
            {
                CreateConveyorBelt(oneConveyor);
            }

			//2x2 pieces should be created after finalizing CurrentBoard.PresetStaticObjectMask to avoid colliding with already
			//registered pieces
			foreach(BoardPieceInfo largePieceInfo in bListLarge)
            {
				// Large pieces are placed after all 1x1 pieces are registered, so they are added
				// on top of the fixed layout.
				CreatePiece(largePieceInfo);
			}

			//at this point CurrentBoard.PresetStaticObjectMask is already set
			//Randomly sort and place local pieces saved in temporary bList which were not bigger than 1x1
			if(!RandomizePieces(bList))
			{
                // The popup has already been opened by RandomizePieces; the later checks are
                // skipped.
                return false;
			}

            if(!RandomizeCollectibles(bp))
            {
                return false;
            }

            if(!RandomizeHiddenObject(bp))
            {
                return false;
            }
		
			// Caging runs last so each cage holds the piece that survived re-rolls and trims.
			foreach(CageBlocker cb in cageList)
			{
				cb.CagePiece();
			}

			//After generating all pieces, calculate slot reachabilities
            CurrentBoard.CalcAllSlotsReachabilities();

			//If has no matches and no possible swap is available then shuffle the board
            if (CurrentBoard.GetAllPieces().Count > 0 &&
                    MatchSolver.GetRandomMove(CurrentBoard) == null)
            {
                // A board with pieces but no legal move is shuffled without animation; an empty
                // board skips the check. If shuffling gives up, the level cannot start and the
                // popup explains why.
                if(!ShuffleBoard(false))
                {
                    OnBoardSessionFailed("Cannot correctly init board with moves, check level settings!");
                    return false;
                }
            }

            // Layout runs last so every object created above, including shuffled pieces, gets its
            // final position.
            LayoutCurrentBoard(index, side);
            return true;
        }

        /// <summary>
        /// Invisible slots always use the "InvisibleSlot" prefab whatever their checker colour;
        /// every slot is initialised against CurrentBoard.
        /// </summary>
        GameObject CreateSlot(bool isBlack, SlotInfo info)
        {
            GameObject obj;
			if(info.Invisible)
			{
				obj = TrashMan.spawn ("InvisibleSlot");
			}
            else if(isBlack)
            {
                obj = TrashMan.spawn("EmptySlotB");
            }
            else
            {
                obj = TrashMan.spawn("EmptySlotW");
            }
            obj.GetComponent<Slot> ().Init (CurrentBoard, info);
            return obj;
        }

		//Spawn piece(gem, match bonus or static) and return Gameobject, given the piece information
        public GameObject CreatePiece(BoardPieceInfo info, bool placeholder = false)
        {
			// A NoColor piece gets a weighted random colour only for the Init call. A dual-colour
			// piece re-rolls its second colour until it differs from the first. Both colours are
			// put back afterwards, so callers such as RandomizePieces can pass the same info again
			// and get a fresh roll.
			BoardPieceColor origColor = info.Color;
			BoardPieceColor origSecondaryColor = info.SecondaryColor;
            if(info.Color == BoardPieceColor.NoColor)
            {
				info.Color = BoardPieceUtilities.SpawnRandomColor(CurrentBoard.BoardColorCumulativeProb);
                if (info.Type == BoardPieceType.DualColorMovable)
                {
                    do
                    {
                        info.SecondaryColor = BoardPieceUtilities.SpawnRandomColor(CurrentBoard.BoardColorCumulativeProb);
                    } while (info.SecondaryColor == info.Color);
                }

            }

            // The prefab is chosen by the info's name and taken from the TrashMan pool.
            GameObject obj = TrashMan.spawn (info.Name);
			obj.GetComponent<BoardBaseObject> ().Init (CurrentBoard, info, placeholder);

			//Restore for static blocker
			info.Color = origColor;
			// Without this restore, the info would keep the first rolled colour and every re-roll
			// would recreate the same colour.
			info.SecondaryColor = origSecondaryColor;

            return obj;
        }

        /// <summary>
        /// The prefab is named after the booster type. The piece is initialised as a placeholder,
        /// and null is returned when the spawned object has no BoardBaseObject. The info's colour
        /// is rolled only for Init and then restored.
        /// </summary>
        public BoardBaseObject CreateBoosterPiece(BoosterType boosterType, BoardPieceInfo info)
        {
            BoardPieceColor origColor = info.Color;
            if(info.Color == BoardPieceColor.NoColor)
            {
                info.Color = BoardPieceUtilities.SpawnRandomColor(CurrentBoard.BoardColorCumulativeProb);
            }

            GameObject obj = TrashMan.spawn (boosterType.ToString());
            BoardBaseObject boardObject = obj.GetComponent<BoardBaseObject>();
            if(boardObject != null)
            {
                boardObject.Init (CurrentBoard, info, true);
            }
            info.Color = origColor;
            return boardObject;
        }

        bool RandomizePieces(List<BoardPieceInfo> pieceInfos)
		{
			VisibleArea tempVisibleArea = new VisibleArea(CurrentBoard.CurrentVisibleArea);

			//Set visible area temporarily to full board
            if (CurrentBoard.BoardType == GameBoardType.ScrollingBoard)
            {
                // On a scrolling board the visible area is widened to the whole board while the
                // random pieces are created and checked, then put back.
                CurrentBoard.CurrentVisibleArea = new VisibleArea(0, 
                                                                  CurrentBoard.RowCount - 1,
                                                                  0,
                                                                  CurrentBoard.ColCount - 1);
            }

			foreach (BoardPieceInfo info in pieceInfos)
			{				
				BoardBaseObject bo = CreatePiece(info).GetComponent<BoardBaseObject> ();

                // A piece that forms a match is destroyed and created again with a new roll. The
                // piece whose count passes PieceRandomizeFailureCount fails the setup: with a
                // limit of 10, the 11th re-roll returns false before it is checked.
                int failCount = 0;
                //Do not create a piece that has matches 
                while(MatchSolver.GetMatches(CurrentBoard, bo) != null)
                {
                    failCount++;
                    CurrentBoard.DestroyPiece(bo, 0);
                    bo = CreatePiece(info).GetComponent<BoardBaseObject>();
                    if(failCount > Constants.Constants.PieceRandomizeFailureCount)
                    {
                        OnBoardSessionFailed("Cannot create random pieces without causing matches, check level settings.");
                        return false;
                    }
                }
			}
			//Revert temporary visible area
			if(CurrentBoard.BoardType == GameBoardType.ScrollingBoard)
				CurrentBoard.CurrentVisibleArea = tempVisibleArea;
            return true;
		}

        /// <summary>
        /// Behind-board and above-board pieces are pooled by their info name and initialised
        /// against CurrentBoard.
        /// </summary>
        GameObject CreateBehindBoardPiece(BehindBoardPieceInfo info)
        {
            GameObject obj = TrashMan.spawn (info.Name);
			obj.GetComponent<BehindBoardBaseObject> ().Init (this.CurrentBoard, info);
            return obj;
        }

        GameObject CreateAboveBoardPiece(AboveBoardPieceInfo info)
        {
            GameObject obj = TrashMan.spawn (info.Name);
			obj.GetComponent<AboveBoardBaseObject> ().Init (this.CurrentBoard, info);
            return obj;

        }

        /// <summary>
        /// A spawner on a cell whose piece is already a Collectible becomes a collectible spawner
        /// for that piece's layer. In InitCurrentBoard, a coloured piece on the cell is created
        /// before its spawner, so it is found here.
        /// </summary>
        GameObject CreateSpawner(SpawnerInfo info)
        {
            GameObject obj = TrashMan.spawn("Spawner");
            obj.GetComponent<Spawner>().Init(CurrentBoard, info);

            var piece = CurrentBoard.GetPiece(info.Row, info.Column);
            if(piece != null && piece.Info.Type.Equals(BoardPieceType.Collectible))
            {
                obj.GetComponent<Spawner>().SetAsCollectibleSpawner(piece.Info.Layer);
            }
            return obj;
        }

        /// <summary>
        /// Collectors and hidden objects are pooled by name and initialised against CurrentBoard
        /// like the other layers.
        /// </summary>
        GameObject CreateCollector(CollectorInfo info)
        {
            GameObject obj = TrashMan.spawn(info.Name);
            obj.GetComponent<Collector>().Init(CurrentBoard, info);
            return obj;
        }

        GameObject CreateHiddenObject(HiddenObjectInfo info)
        {
            GameObject obj = TrashMan.spawn(info.Name);
            obj.GetComponent<HiddenObject>().Init(CurrentBoard, info);
            return obj;
        }

        //Create the portal and set the two end points on two slots that already exist
        void CreatePortal(PortalInfo info)
        {
            // Both end slots must exist; otherwise an error is logged and no portal is made. Each
            // end gets its own pooled Portal object.
            var portalInlet = CurrentBoard.GetSlot(info.InletRow, info.InletColumn);
            var portalOutlet = CurrentBoard.GetSlot(info.OutletRow, info.OutletColumn);

            if (portalInlet == null || portalOutlet == null)
            {						
                DebugLog.LogError("No slot available for portal");
                return;
            }
            portalInlet.SetPortal(info, TrashMan.spawn(info.InletName).GetComponent<Portal>());
            portalOutlet.SetPortal(info, TrashMan.spawn(info.OutletName).GetComponent<Portal>());
        }

        //Create a conveyor belt and attach the start point to a slot and the two ends to slots which are adjacent to the start point
        void CreateConveyorBelt(ConveyorInfo info)
        {
            // The conveyor is initialised with the board and its info, which determine the slots
            // it covers.
            var conveyor = TrashMan.spawn(info.Name).GetComponent<Conveyor>();
            conveyor.Init(CurrentBoard, info);
        }

        /// <summary>
        /// Turns the piece at the bonus cell into a bonus. The old piece is marked matched, the new
        /// one is placed on the effects raycast layer and unmasked for its intro, and every
        /// creator's slot is locked for the intro's length. ResetLayerAfterWait restores the board
        /// layer and the original material afterwards. labelParam is 1 for types ordered before
        /// MatchFive and 2 otherwise.
        /// </summary>
        public void CreateBonus(BonusInfo bonusInfo, List<BoardBaseObject> creators)
        {
            GameObject slotObj = CurrentBoard.GetSlot(bonusInfo.Row, bonusInfo.Column).gameObject;
            Vector3 posVector = slotObj.transform.position;

            BoardPieceInfo bpi = new BoardPieceInfo(bonusInfo.Row, bonusInfo.Column, 1, bonusInfo.BonusType, bonusInfo.BonusColor,
                true, true, null, BoardPieceColor.RandomColor, Side.Left);
            int labelParam = (int)bonusInfo.BonusType < (int)BoardPieceType.MatchFive ? 1 : 2;
            BoardBaseObject origPiece = CurrentBoard.GetPiece(bonusInfo.Row, bonusInfo.Column);
            if (origPiece != null)
            {
                origPiece.Matched();
            }

            var newPiece = CreatePiece(bpi);
			newPiece.layer = LayerMask.NameToLayer(Constants.Constants.EffectsRaycastLayerName);
			LayoutElement(newPiece, posVector, slotObj);
            // The material is saved before the intro effects start so it can be put back once they
            // finish.
            Material origMat = newPiece.GetComponent<SpriteRenderer>().material;            
            Events.Instance.Raise (new SpriteMaskUpdateEvent { EventType = SpriteMaskUpdateEvent.Type.Unmask, SpriteTransform = newPiece.transform });

            var bonusEffect = SingletonGameObject<VFXManager>.Instance.InitBonusCreationEffect (posVector, newPiece, labelParam);
            bonusEffect.layer = LayerMask.NameToLayer(Constants.Constants.EffectsRaycastLayerName);

            float waitForSeconds = SingletonGameObject<VFXManager>.Instance.BonusIntro (newPiece);
            List<Vector3> nearbySlotLocs = new List<Vector3>();
            foreach (var cre in creators)
            {
                var ns = CurrentBoard.GetSlot(cre.Info.Row, cre.Info.Column);
                nearbySlotLocs.Add(ns.transform.position);
                ns.LockSlot(waitForSeconds);
            }
            SingletonGameObject<VFXManager>.Instance.InitSlotActivationFlash(nearbySlotLocs);
            StartCoroutine(ResetLayerAfterWait(waitForSeconds, newPiece, bonusEffect, origMat));
        }

        /// <summary>
        /// After the intro duration the piece returns to the board raycast layer with its saved
        /// material, and the effect goes back to layer 0.
        /// </summary>
        private IEnumerator ResetLayerAfterWait(float waitDuration, GameObject piece, GameObject effect,
                                                Material initialMat)
        {
            yield return new WaitForSeconds(waitDuration);
            piece.layer = LayerMask.NameToLayer(Constants.Constants.BoardRaycastLayerName);
            piece.GetComponent<SpriteRenderer>().material = initialMat;
            effect.layer = 0;
        }

        /// <summary>
        /// A pending combo uses the pooled "DelayedRainbowMatchSix" prefab and is activated through
        /// VFXManager. Otherwise a bare GameObject is built with a SpriteRenderer on the "Gems"
        /// sorting layer, an Animation and a BonusComboPiece. In both cases the object is placed at
        /// piece1's slot.
        /// </summary>
        public GameObject CreateBonusComboPiece(BoardPieceInfo piece1, BoardPieceInfo piece2, ComboMatchType comboType, 
            bool isPending = false, string contentID = null, bool placeholder = false)
        {
            GameObject bonusPieceObj;
            BonusComboPiece bonusScript;
            bool shouldActivatePiece = false;

            if (isPending)
            {
                bonusPieceObj = TrashMan.spawn("DelayedRainbowMatchSix");
                bonusScript = bonusPieceObj.GetComponent<BonusComboPiece>();
                shouldActivatePiece = true;
            }
            else
            {                
                bonusPieceObj = new GameObject();
                bonusPieceObj.AddComponent<SpriteRenderer>().sortingLayerName = "Gems";
                bonusPieceObj.AddComponent<Animation>();
                bonusScript = bonusPieceObj.AddComponent<BonusComboPiece>();
            }

            bonusScript.Init(CurrentBoard, piece1, piece2, comboType, isPending, contentID, placeholder);
            var slot = CurrentBoard.GetSlot(piece1.Row, piece1.Column);
            LayoutElement(bonusPieceObj, slot.transform.position, slot.gameObject);

            if (shouldActivatePiece)
            {
                SingletonGameObject<VFXManager>.Instance.ActivateMatchSix(bonusPieceObj);
            }

            return bonusPieceObj;
        }

        /// <summary>
        /// Returns null when the target cell has no slot. The new piece starts offset against the
        /// slot's gravity and unparented, with the slot added as its first waypoint so it moves
        /// into place.
        /// </summary>
        public GameObject SpawnPieceOnBoard(BoardPieceInfo newPieceInfo)
        {
			Slot slot = CurrentBoard.GetSlot(newPieceInfo.Row, newPieceInfo.Column);
			if (slot == null)
				return null;		

            var position = slot.transform.position;
            position = SpawnPositionOffset(slot, position);
			GameObject obj = CreatePiece (newPieceInfo);
			LayoutElement(obj, position, null);
			obj.GetComponent<BoardBaseObject> ().AddWaypoint (slot);
			return obj;
        }

        /// <summary>
        /// The start point is pushed opposite to gravity: with Down gravity, y grows by
        /// SpawnPositionOffset so the piece enters from above. Any other gravity value leaves the
        /// position unchanged.
        /// </summary>
        private Vector3 SpawnPositionOffset(Slot slot, Vector3 position)
        {
            switch (slot.Info.GravityDirection)
            {
                case Gravity.Down:
                    position.y += Constants.Constants.SpawnPositionOffset;
                    break;
                case Gravity.Up:
                    position.y -= Constants.Constants.SpawnPositionOffset;
                    break;
                case Gravity.Right:
                    position.x -= Constants.Constants.SpawnPositionOffset;
                    break;
                case Gravity.Left:
                    position.x += Constants.Constants.SpawnPositionOffset;
                    break;
            }

            return position;
        }

		//Replace piece having delayTime. The new piece will appear after delayTime
        public GameObject ReplacePiece(GameObject oldObject, BoardPieceInfo newPieceInfo, bool withAnimation = false, Vector3 animationStartPosition = new Vector3(), float visualDelay = 0)
        {
			//This will is done in a static slot
			GameObject oldParent = oldObject.transform.parent.gameObject;
			// The old object must have a parent, the slot, whose position the new piece takes. The
			// old piece is destroyed with the visual delay, while the new one is created hidden.
			// WaitToReplacePiece shows it and parents it to the slot once the delay ends.
			BoardBaseObject oldPiece = oldObject.GetComponent<BoardBaseObject>();

			//When this function is called, the old piece should be already registered in CollectedLocs
			CurrentBoard.DestroyPiece (oldPiece, visualDelay);

			GameObject newObject = CreatePiece (newPieceInfo);
			newObject.transform.position = oldParent.transform.position;
            if (withAnimation)
            {
                // With animation, the target slot stays locked for the delay plus one move
                // duration, covering the new piece's flight.
                CurrentBoard.GetSlot(newPieceInfo.Row, newPieceInfo.Column).LockSlot(visualDelay + Constants.Constants.MoveDuration);
            }
           	//Disable all rendereres until visualDelay
			Renderer[] objRenderers = newObject.GetComponentsInChildren<Renderer> ();
			foreach (Renderer renderer in objRenderers)
			{
                renderer.enabled = false;
			}

            // The caged flag is read from the destroyed old piece. The cell's above-board piece is
            // taken as its cage and re-applied to the new piece.
            if(oldPiece.IsCaged)
            {
                CageBlocker cage = CurrentBoard.GetAboveBoardPiece(newPieceInfo.Row,
                                                                   newPieceInfo.Column) as CageBlocker;
                cage.CagePiece();
            }
			StartCoroutine (WaitToReplacePiece(visualDelay, withAnimation, newObject, oldParent, objRenderers, animationStartPosition));			
			return newObject;
        }

		//Delay And Call Appear And Destroy Piece
		IEnumerator WaitToReplacePiece(float delay, bool animation, GameObject newObject, GameObject oldParent, Renderer[] objRenderers, Vector3 startPosition)
		{						
			// The slot position is read before the delay, so the new piece lands where the slot
			// was when the replacement began.
			Vector3 oldPosition = oldParent.transform.position;
            if(delay > 0)
            {
                yield return new WaitForSeconds (delay);
            }
			
			//Enable rendereres as soon as there is a match on newPiece 
			foreach (Renderer renderer in objRenderers)
			{
				renderer.enabled = true;
			}
            LayoutElement(newObject, oldPosition, oldParent);

			if (animation)
			{
				SingletonGameObject<VFXManager>.Instance.MovePieceTo (newObject, startPosition, oldPosition);
			}			
		}

        //Center and rotate a game gameobject accoding to the local direction of its parent gameobject
        public void LayoutElement(GameObject go, Vector3 position, GameObject parent, bool maskOut = true)
        {
            // A null parent detaches the object to the scene root. The world position is set after
            // parenting so it is kept as given, and only objects with a SpriteRenderer on the root
            // are sent a mask event.
            if (parent == null)
            {
                go.transform.parent = null;
            }
            else
            {
                go.transform.parent = parent.transform;
            }
            go.transform.position = position;

            if(go.GetComponent<SpriteRenderer>() && maskOut)
            {
                Events.Instance.Raise(new SpriteMaskUpdateEvent
                           {
                               EventType = SpriteMaskUpdateEvent.Type.Mask,
                               SpriteTransform = go.transform
                           });
            }
        }

        //Scroll the board towards the collectibles when they move too far from the bound
        public bool FollowCollectibles(Action onComplete = null)
        {
            // Scrolls only by the amount past the allowed offset: with MaxOffsetFromBound 2 and a
            // minimum distance of 5, the board scrolls 3 grids toward the returned side. The
            // result is ScrollBoard's result, or false when no scroll is needed.
            int maxOffset = CurrentSession.MaxOffsetFromBound;
            Side side;
            int minDistance = CurrentBoard.GetMinDistFromBound(out side);
            if (minDistance > maxOffset)
            {
                Events.Instance.Raise(new LevelEvent {
                    LevelID = CurrentSession.LevelId,
                    DifficultyID = CurrentSession.Difficulty,
                    Type = LevelEvent.EventType.FollowCollectible,
                    Score = CurrentSession.Score,
                    MovesMade = CurrentSession.MovesMade,
                    MovesRemaining = CurrentSession.Moves
                });
                return ScrollBoard(side, minDistance - maxOffset, onComplete);
            }
            return false;
        }

        /// <summary>
        /// Applies only in Collection mode. When the board holds more collectibles than the initial
        /// count, random extras are destroyed until the count matches; 7 collectibles with an
        /// initial count of 4 lose 3. Each removed collectible is replaced by a random gem that is
        /// re-rolled until it forms no match.
        /// </summary>
        bool RandomizeCollectibles(BoardProfile bp)
        {
            if(CurrentSession.Mode != GameMode.Collection)
            {
                return true;
            }
            List<BoardBaseObject> collectiblesList = new List<BoardBaseObject>();
            int collectibleCount = CurrentBoard.GetCollectibleCount(collectiblesList);
            int initialCount = bp.BoardObjectives.CollectibleInitalCount;

            if(collectibleCount <= initialCount)
            {
                return true;
            }

            collectibleCount -= initialCount;
            for (int i = 0; i < collectibleCount; i++)
            {
                // select random collectible and destroy it
                int rndIndex = RandomNumberManager.Instance.Range(0, collectiblesList.Count);
                var piece = collectiblesList[rndIndex];
                int row = piece.Info.Row;
                int col = piece.Info.Column;

                collectiblesList.RemoveAt(rndIndex);
                CurrentBoard.DestroyPiece(piece, 0);
                // The replacement is a NoColor gem, so each CreatePiece call rolls a new colour
                // from the board weights.
                var collectibleInfo = new BoardPieceInfo(row, col, 1, BoardPieceType.Gem,
                    BoardPieceColor.NoColor, true, true, null, BoardPieceColor.RandomColor, Side.Left);
                CreatePiece(collectibleInfo);

                BoardBaseObject bo = CurrentBoard.GetPiece(row, col);

                int failCount = 0;
                // Unlike RandomizePieces, the limit is checked before each re-roll, so every
                // re-created gem is tested before the method gives up.
                while (MatchSolver.GetMatches(CurrentBoard, bo) != null)
                {
                    if(failCount > Constants.Constants.PieceRandomizeFailureCount)
                    {
                        OnBoardSessionFailed("Cannot create random piece without causing matches, check level settings.");
                        return false;
                    }
                    CurrentBoard.DestroyPiece(bo, 0);
                    CreatePiece(collectibleInfo);
                    bo = CurrentBoard.GetPiece(row, col);
                    failCount++;
                }
            }
            return true;
        }

        /// <summary>
        /// Applies only in FindBehindBoard mode. Hidden objects beyond the first objective's target
        /// are removed at random, and too few fails the setup. A scrolling board repeats this for
        /// each objective path's visible area, then restores the visible area.
        /// </summary>
        bool RandomizeHiddenObject(BoardProfile bp)
        {
            if(CurrentSession.Mode != GameMode.FindBehindBoard)
            {
                return true;
            }

            if(CurrentBoard.BoardType == GameBoardType.ScrollingBoard)
            {
                var paths = _level.ScrollingPath.ObjectivePaths;
                var visibleArea = new VisibleArea(CurrentBoard.CurrentVisibleArea);

                foreach(var path in paths)
                {
                    var hiddenObjList = new List<HiddenObject>();
                    int hiddenObjCount = CurrentBoard.GetAllHiddenObjectsInVisibleArea(hiddenObjList);
                    // Only the first entry of the path's objectives is read as the target count.
                    var itr = path.Objective.Objectives.GetEnumerator();
                    itr.MoveNext();
                    int objectiveCount = itr.Current.Value;

                    // An exact count leaves nothing to trim. The end path stops the check here, and
                    // the visible area is restored below.
                    if (hiddenObjCount == objectiveCount && path.IsEndNode)
                    {
                        break;
                    }

                    // Fewer hidden objects than the target cannot be fixed by trimming, so the
                    // setup fails.
                    if (hiddenObjCount < objectiveCount)
                    {
                        OnBoardSessionFailed("Not enough hidden object to meet the level targets. Check level settings.");
                        return false;
                    }

                    hiddenObjCount -= objectiveCount;
                    for (int i = 0; i < hiddenObjCount; i++)
                    {
                        // select random hidden object and destroy it
                        int rndIndex = RandomNumberManager.Instance.Range(0, hiddenObjList.Count);
                        var hiddenObj = hiddenObjList[rndIndex];
                        hiddenObjList.RemoveAt(rndIndex);
                        CurrentBoard.DestroyHiddenObject(hiddenObj, 0);
                    }

                    // After trimming, the visible area moves along the path so the next path
                    // counts the objects in its own area.
                    if(!path.IsEndNode)
                    {
                        int moveCount = path.ScrollingCount;
                        CurrentBoard.MoveBoard(path.ScrollingSide, ref moveCount, false);
                    }
                }

                CurrentBoard.CurrentVisibleArea = visibleArea;
            }
            else
            {
                // A board that does not scroll is checked once, against every hidden object on the
                // board.
                var hiddenObjList = new List<HiddenObject>();
                int hiddenObjCount = CurrentBoard.GetAllHiddenObjects(hiddenObjList);

                var itr = bp.BoardObjectives.Objectives.GetEnumerator();
                itr.MoveNext();
                int objectiveCount = itr.Current.Value;

                if (hiddenObjCount == objectiveCount)
                {
                    return true;
                }

                if (hiddenObjCount < objectiveCount)
                {
                    OnBoardSessionFailed("Not enough hidden object to meet the level targets. Check level settings.");
                    return false;
                }

                hiddenObjCount -= objectiveCount;
                for (int i = 0; i < hiddenObjCount; i++)
                {
                    // select random hidden object and destroy it
                    int rndIndex = RandomNumberManager.Instance.Range(0, hiddenObjList.Count);
                    var hiddenObj = hiddenObjList[rndIndex];
                    hiddenObjList.RemoveAt(rndIndex);

                    CurrentBoard.DestroyHiddenObject(hiddenObj, 0);
                }
            }
            return true;
        }

        /// <summary>
        /// Moves are reset and the HUD counts down from totalCount while the same number of gems
        /// are turned into bonuses.
        /// </summary>
        public void PostWinEffects(int totalCount, Action onComplete)
        {            
			CurrentSession.ResetMoves ();
			_boardHUD.StartMoveCountdown (totalCount);
            StartCoroutine(RandomizePiecesToBonuses(totalCount, onComplete));
        }

        /// <summary>
        /// Picks up to totalCount visible gems at random, each with a trail from the move label and
        /// a transform after trailDuration, spaced by transformInterval. onComplete runs one trail
        /// duration after the last pick. With 3 gems, interval 0.2 and trail 0.5, the transforms
        /// land at 0.5, 0.7 and 0.9, and onComplete runs at 3 * 0.2 + 0.5 = 1.1.
        /// </summary>
        IEnumerator RandomizePiecesToBonuses(int totalCount, Action onComplete)
        {
            var regularPieces = CurrentBoard.FindAllVisiblePieces(BoardPieceType.Gem);
            Vector3 newPosition = _boardHUD.GetMoveLabelPosition();
            float transformInterval = Constants.Constants.PostLevelTransformInterval;
            float trailDuration = Constants.Constants.PostLevelTrailDuration;

            for (int i = 0; i < totalCount; i++)
            {
                // select random gem and replace it with bonuses
                if(regularPieces.Count == 0)
                {
                    break;
                }
                int rndIndex = RandomNumberManager.Instance.Range(0, regularPieces.Count);
                BoardBaseObject rndPiece = regularPieces[rndIndex];
                regularPieces.RemoveAt(rndIndex);
                BoardPieceType newBonusType;
                // Generic mode chooses L or T with even odds; Collection always makes T, and every
                // other mode makes L. The gem keeps its colour.
                switch (CurrentSession.Mode)
                {
                    case GameMode.Generic: 
                        newBonusType = (RandomNumberManager.Instance.GenerateFloat() < .5f) ? BoardPieceType.MatchL : BoardPieceType.MatchT; 
                        break; 

                    case GameMode.Collection: 
                        newBonusType = BoardPieceType.MatchT; 
                        break; 

                    case GameMode.FindBehindBoard: 
                    case GameMode.ClearBehindBoard: 
                    default: 
                        newBonusType = BoardPieceType.MatchL; 
                        break; 
                } 
                var newBonusInfo = new BoardPieceInfo(rndPiece.Info.Row, rndPiece.Info.Column, 
                    1, newBonusType, rndPiece.Info.Color, true, true, null, BoardPieceColor.RandomColor, Side.Left);

                SingletonGameObject<VFXManager>.Instance.InitPostLevelWinTrail(newPosition, rndPiece.transform.position);
                StartCoroutine(PostWinTransformation(rndPiece.gameObject, newBonusInfo, trailDuration)); 
                yield return new WaitForSeconds(transformInterval);
            }

            // This wait lets the last transformation, started trailDuration earlier, finish before
            // onComplete.
            yield return new WaitForSeconds(trailDuration);
            onComplete();
        }

        /// <summary>
        /// Flashes the old gem, replaces it at once, reports a SpecialBonus match with multiplier
        /// 1, shows its score, activates the bonus and queues it as a pending match.
        /// </summary>
        IEnumerator PostWinTransformation(GameObject oldObj, BoardPieceInfo newPiece, float delay = 0f)
        {
            if(delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }
            SingletonGameObject<VFXManager>.Instance.
                InitTransformationFlash(oldObj.transform.position, 0f);
            var newBonus = ReplacePiece(oldObj, newPiece);
            var newBonusPiece = newBonus.GetComponent<BoardBaseObject>();

            Events.Instance.Raise(new MatchEvent
                {
                    EventType = MatchEvent.Type.SpecialBonus,
                    Multipler = 1
                });

            // The fixed score for the event; ShowScoreEffect multiplies it by the session
            // difficulty.
            var score = MatchEvent.Scores[MatchEvent.Type.SpecialBonus];
            ShowScoreEffect(score, newPiece.Color, oldObj.transform.position);
            SingletonGameObject<VFXManager>.Instance.ActivatePiece(newBonusPiece.gameObject);
            PendingMatches.Add(new MatchInfo(newBonusPiece, true));
        }

        //This function should be called only in MatchingState
        public void CreatePendingPieces()
        {
            // Each created-piece record replaces its origin object plus Count - 1 random visible
            // regular or bonus pieces. All of them animate from the origin's position with the
            // record's delay, so a Count of 3 replaces the origin and two random pieces. Pieces
            // already destroyed or in a pending match are never chosen, and when candidates run
            // out the rest of a record is skipped.
            if(CreatedPieces.Count <= 0)
            {
                return;
            }

            var allPieces = CurrentBoard.FindAllVisiblePieces(BoardPieceUtilities.GetRegularAndBonusTypes());
            // Iterating a copy lets pieces be removed from the candidate list inside the loop.
            foreach(var piece in allPieces.ToArray())
            {
                if(piece.IsDestroyed)
                {
                    allPieces.Remove(piece);
                }
                else if(PendingMatches.Count > 0)
                {
                    foreach(var match in PendingMatches)
                    {
                        if(match.AllMatchedPieces.Contains(piece))
                        {
                            allPieces.Remove(piece);
                            break;
                        }
                    }
                }
            }

            foreach(var cPiece in CreatedPieces)
            {
                float delay = cPiece.Delay;
                int count = cPiece.Count;
                var oldObj = cPiece.OriginObj;
                Vector3 initialPosition = oldObj.transform.position;

                var info = new BoardPieceInfo(cPiece.Info);
                ReplacePiece(oldObj, info, true, initialPosition, delay);

                // Each chosen piece is removed from the candidates, so one piece is never replaced
                // twice in a call.
                for (int j = 0; j < count - 1; j++)
                {
                    if (allPieces.Count <= 0)
                    {
                        //no more pieces available
                        break;
                    }
                    int rndIndex = RandomNumberManager.Instance.Range(0, allPieces.Count);
                    var rndPiece = allPieces[rndIndex];
                    allPieces.RemoveAt(rndIndex);

                    var infoR = new BoardPieceInfo(cPiece.Info);
                    infoR.Row = rndPiece.Info.Row;
                    infoR.Column = rndPiece.Info.Column;
                    ReplacePiece(rndPiece.gameObject, infoR, true, initialPosition, delay);
                }
            }
            // Clearing makes each record take effect only once.
            CreatedPieces.Clear();
        }

        /// <summary>
        /// The machine is ticked before the session; because cleanup nulls the machine before the
        /// session, this early return also keeps the session from being ticked after cleanup.
        /// </summary>
        void Update()
        {
			if (_stateMachine == null)
				return;
			_stateMachine.update (Time.deltaTime);
			CurrentSession.Update ();
        }

        /// <summary>
        /// Reports whether the HUD's displayed values are synced.
        /// </summary>
        public bool IsHUDUpdated()
        {
            return _boardHUD.IsHUDSynced();
        }

		#region Predefined Methods for rest of the code
        public bool SwapTwoObjects(GameObject Go1, GameObject Go2, Action OnComplete, bool freeSwap = false)
        {
            // True means only that the swap coroutine started; the swap's outcome arrives through
            // OnComplete. False is returned, without calling OnComplete, when either object has no
            // BoardBaseObject or when a normal swap is between pieces that are not horizontal or
            // vertical neighbours.
            var piece1 = Go1.GetComponent<BoardBaseObject>();
            var piece2 = Go2.GetComponent<BoardBaseObject>();

            if (piece1 == null || piece2 == null)
            {
                return false;
            }

			if(!freeSwap && !MatchSolver.AreVerticalOrHorizontalNeighbors (piece1, piece2))
			{
				return false;
			}
            StartCoroutine(SwapPiecesAndFindMatches(piece1, piece2, OnComplete, freeSwap));
            return true;
        }

        /// <summary>
        /// A board-level swap is attempted first; if the board refuses, OnComplete still runs and
        /// nothing else changes. Otherwise, a special combo becomes a BonusComboPiece match, a
        /// normal swap keeps its matches or is reverted, and a free swap always keeps its
        /// positions.
        /// </summary>
        IEnumerator SwapPiecesAndFindMatches(BoardBaseObject piece1, BoardBaseObject piece2, 
                                             Action OnComplete, bool freeSwap = false)
        {			
			if (!CurrentBoard.Swap(piece1, piece2))
			{
                //Swap fail
                if (OnComplete != null)
				    OnComplete();
				yield break;
			}

            // IsTemporary is set while a swap is evaluated.
            CurrentBoard.IsTemporary = true;

			ComboMatchType comboType;
			//Get the combination matchtype if chosen pieces matches to each other
			if (MatchSolver.IsSpecialMatch (piece1, piece2, out comboType) && !freeSwap)
			{
				// Combos are not checked on a free swap, which always takes the normal match path
				// below.
				Events.Instance.Raise (new LevelEvent {
                    LevelID = CurrentSession.LevelId,
                    DifficultyID = CurrentSession.Difficulty,
				    Type = LevelEvent.EventType.ComboPlayed,
				    Score = CurrentSession.Score,
				    MovesMade = CurrentSession.MovesMade,
				    MovesRemaining = CurrentSession.Moves,
				    ComboType = comboType
			    });
                // The combo swap is recorded and a move is spent after the animation.
                GameRecorder.RecordSwap(piece1.Info.Row, piece1.Info.Column, piece2.Info.Row, piece2.Info.Column);

				//Animation of piece swapping
				yield return StartCoroutine (SingletonGameObject<VFXManager>.Instance.SwapPiece (piece1.gameObject, piece2.gameObject, false));
				CurrentSession.DecreaseMoves ();

                string contentID = null;
                bool includeSecondPiece = true;
                BoardBaseObject centerPiece;
                BoardBaseObject secondPiece;
                
                // When MatchSix is combined with another flag, the MatchSix piece is the centre.
                // The second piece joins the match only for MatchFive | MatchSix, so that pair
                // keeps includeSecondPiece true. MatchFive combined with anything but MatchSix
                // centres on the MatchFive piece and never includes the other one. Any other combo
                // centres on piece1.
                if ((comboType & ComboMatchType.MatchSix) != 0 && comboType != ComboMatchType.MatchSix)
                {
                    centerPiece = piece1.Info.Type == BoardPieceType.MatchSix ? piece1 : piece2;
                    secondPiece = centerPiece == piece1 ? piece2 : piece1;
                    contentID = BoardPieceUtilities.GetRainbowPieceID(BoardPieceType.MatchSix, BoardPieceColor.NoColor);
                    if (comboType != (ComboMatchType.MatchFive | ComboMatchType.MatchSix))
                    {
                        includeSecondPiece = false;
                    }
                }
                else if ((comboType & ComboMatchType.MatchFive) != 0 && comboType != ComboMatchType.MatchFive)
                {
                    centerPiece = piece1.Info.Type == BoardPieceType.MatchFive ? piece1 : piece2;
                    secondPiece = centerPiece == piece1 ? piece2 : piece1;
                    contentID = BoardPieceUtilities.GetRainbowPieceID(BoardPieceType.MatchFive, BoardPieceColor.NoColor);
                    includeSecondPiece = false;
                }
                else
                {
                    if (comboType == ComboMatchType.MatchFive)
                    {
                        contentID = BoardPieceUtilities.GetRainbowPieceID(BoardPieceType.MatchFive, BoardPieceColor.NoColor);
                    }
                    centerPiece = piece1;
                    secondPiece = piece2;
                }


                BonusComboPiece bonusComboPiece = CreateBonusComboPiece(centerPiece.Info, secondPiece.Info,
                    comboType, false, contentID).GetComponent<BonusComboPiece>();
				// The centre piece is removed and the combo piece takes its slot; the second piece
				// stays on the board.
				CurrentBoard.DestroyPiece (centerPiece, 0);

                //Creates a new match combo match
                CurrentMatches = new MatchesInfo ();
                MatchInfo newMatch = new MatchInfo (bonusComboPiece);

                if (includeSecondPiece) {
                    // The second piece's type is changed to Gem before it is added to the match.
                    secondPiece.Info.Type = BoardPieceType.Gem;
                    newMatch.AddHorizontalMatch (secondPiece, true);
                }

                CurrentMatches.AddMatchInfo (newMatch);
                CurrentBoard.IsTemporary = false;

                if (OnComplete != null)
				    OnComplete();
				yield break;
			}

			//No combo found so check single match
			MatchInfo createdMatches1 = MatchSolver.GetMatches (CurrentBoard, piece1);
            MatchInfo createdMatches2 = MatchSolver.GetMatches (CurrentBoard, piece2);

			// A normal swap that makes no match is undone on the board and animated back; no move
			// is spent and nothing is recorded.
			if (createdMatches1 == null && createdMatches2 == null && !freeSwap)
			{
				CurrentBoard.Swap (piece1, piece2);
				yield return StartCoroutine (SingletonGameObject<VFXManager>.Instance.SwapPiece (piece1.gameObject, piece2.gameObject, true));
			}
			else
			{
				// Only a normal swap is recorded and spends a move; a free swap plays its own
				// animation, and both then collect the matches found.
				if (!freeSwap)
                {
                    GameRecorder.RecordSwap(piece1.Info.Row, piece1.Info.Column,
                                                    piece2.Info.Row, piece2.Info.Column);

					CurrentSession.DecreaseMoves ();
					//Animation of piece swapping
					yield return StartCoroutine (SingletonGameObject<VFXManager>.Instance.SwapPiece (piece1.gameObject, piece2.gameObject, false));
				}
				else
				{
					yield return StartCoroutine (SingletonGameObject<VFXManager>.Instance.FreeSwapItem (piece1, piece2));
				}

				//Add any created match infos
                CurrentMatches = new MatchesInfo ();
				if (createdMatches1 != null)
                	CurrentMatches.AddMatchInfo (createdMatches1);
                if (createdMatches2 != null)
				    CurrentMatches.AddMatchInfo (createdMatches2);
			}		
			// The temporary flag is cleared on both the revert and the keep path before OnComplete
			// runs.
			CurrentBoard.IsTemporary = false;
            if (OnComplete != null)
			    OnComplete();
        }
		#endregion

        public bool StartPostTurnActions(Action onComplete)
		{
            bool requireWait = false;
            var allPieces = CurrentBoard.GetAllVisiblePieces();
            foreach (var piece in allPieces)
            {
                // The compound OR evaluates its right side every time, so every visible piece and
                // every belt gets its post-turn call even after one has asked to wait.
                requireWait |= piece.OnPostTurn();
            }

            var belts = CurrentBoard.GetAllConveyorBelts();
            foreach (var belt in belts)
            {
                requireWait |= belt.Move();
            }

            // onComplete runs, after PostActionWaitDuration, only when something asked to wait; on
            // false the caller must continue itself.
            if (requireWait)
            {
                StartCoroutine(DelayCall(onComplete, Constants.Constants.PostActionWaitDuration));
            }
            return requireWait;
		}

		/// <summary>
		/// Any running hint is stopped first, so only one hint routine is active.
		/// </summary>
		public void StartCheckingForMoves()
		{
			StopCheckingForMoves ();
			_moveCheckingRoutine = CheckMoves ();
			StartCoroutine (_moveCheckingRoutine);
		}

		/// <summary>
		/// Hint visuals are cleared even when no routine is running.
		/// </summary>
		public void StopCheckingForMoves()
		{
			if (_moveCheckingRoutine != null)
				StopCoroutine (_moveCheckingRoutine);
			SingletonGameObject<VFXManager>.Instance.StopHintPieces ();
		}

		/// <summary>
		/// After HintingWaitDuration, unless a sequence asked to skip the wait, it hints the custom
		/// move if one is set, or else a random legal move. With no move it shows nothing. Movers
		/// are hinted with their matching entry in MoveSides, and receivers always with
		/// Gravity.Down.
		/// </summary>
		IEnumerator CheckMoves()
		{
            if(!_bypassHintingWaitDuration)
            {
                yield return new WaitForSeconds(Constants.Constants.HintingWaitDuration);
            }
            BoardMoveData moveData;
            if (_customMoveHint == null)
            {
                moveData = MatchSolver.GetRandomMove(CurrentBoard);
            }
            else
            {
                moveData = _customMoveHint;
            }
			if (moveData == null)
			{				
				yield break;
			}
            var moverCount = moveData.Movers.Count;
            for (int i = 0; i < moverCount; i++)
			{
                SingletonGameObject<VFXManager>.Instance.HintPiece(moveData.Movers[i].gameObject, true, moveData.MoveSides[i],
                    _highlightHintMovers);
			}

            foreach(var receiver in moveData.Receivers){
                SingletonGameObject<VFXManager>.Instance.HintPiece(receiver.gameObject, false, Gravity.Down, _highlightHintReceivers);
            }
		}

		public void StartHintGravity()
		{
			if (!IsOfVariation(BoardVariations.SPECIFIC_GRAVITY))
				return;						

			// The first call after a reset shows the arrows at once. Stopping without reset keeps
			// the old routine reference, so the next start waits one interval first.
			bool immediately = false;
			StopHintGravity ();			
			if (_gravityHintRoutine == null)
			{				
				immediately = true;
			}
			_gravityHintRoutine = ShowGravity (immediately);
			StartCoroutine (_gravityHintRoutine);			
		}

		/// <summary>
		/// Does nothing on boards without specific gravity. Stopping keeps the reference unless
		/// reset is true, which controls whether the next start is immediate.
		/// </summary>
		public void StopHintGravity(bool reset = false)
		{
            if (!IsOfVariation(BoardVariations.SPECIFIC_GRAVITY))
                return;
            if (_gravityHintRoutine != null)
				StopCoroutine (_gravityHintRoutine);

			if (reset)
			{				
				_gravityHintRoutine = null;
			}
		}

        /// <summary>
        /// Loops until stopped. Slot group i is shown after i * GravityNotificationDelayPerIndex,
        /// and each cycle waits for the last group's slot before restarting. Five groups at 0.1 get
        /// delays 0 to 0.4 and a cycle wait of 0.5. Every cycle after the first also waits
        /// GravityNotificationInterval first.
        /// </summary>
        IEnumerator ShowGravity(bool immediately)
        {
            while (true)
            {
                if (!immediately)
                {
					yield return new WaitForSeconds(Constants.Constants.GravityNotificationInterval);
                }

				float delayInterval = Constants.Constants.GravityNotificationDelayPerIndex;
                var slotOrders = CurrentBoard.SlotsOrder;
                int totalCount = slotOrders.Count;
                var maxDelay = totalCount * delayInterval;

                for (int i = 0; i < totalCount; i++)
                {
                    float delay = delayInterval * i;
                    var slots = slotOrders[i];
                    foreach (var slot in slots)
                    {
                        // Invisible slots and slots outside the current visible area get no arrow.
                        if (slot.Info.Invisible || !CurrentBoard.CurrentVisibleArea.InsideVisibleArea(slot.Info.Row, slot.Info.Column))
                            continue;

                        SingletonGameObject<VFXManager>.Instance.InitGravityNotifications(slot.transform, slot.Info.GravityDirection, delay);
                    }
                }

                //Delay between board animations
                yield return new WaitForSeconds(maxDelay);
                immediately = false;
            }

        }

        /// <summary>
        /// A plain match shows its score at the average position of its matched pieces; pieces at x
        /// 1, 2 and 3 put the score at x 2. Combo, special and bonus-creating matches show it at
        /// the origin piece, and the colour always comes from the origin.
        /// </summary>
        public void ShowTotalScoreEffects(Dictionary<MatchInfo, int> scores)
        {
            foreach(var pair in scores)
            {
                var matchInfo = pair.Key;
                var val = pair.Value;
                var origin = matchInfo.Origin;
                var position = Vector3.zero;
                var color = origin.Info.Color;
                if(!matchInfo.IsComboMatch && !matchInfo.IsSpecialMatch && matchInfo.CreatedBonus == null)
                {
                    foreach(var piece in matchInfo.AllMatchedPieces)
                    {
                        // The average of the matched pieces' positions.
                        position.x += piece.transform.position.x/matchInfo.AllMatchedPieces.Count;
                        position.y += piece.transform.position.y/matchInfo.AllMatchedPieces.Count;
                    }
                }
                else
                {
                    position = origin.transform.position;
                }
                ShowScoreEffect(val, color, position);
            }
        }

        /// <summary>
        /// Nothing happens when the HUD has no item for this objective. Otherwise, after the
        /// event's delay, a spline flies from the event's origin to the item with a random value
        /// between -0.1 and 0. WaitToUpdateHUD raises the event when the spline reaches its end.
        /// </summary>
        public void InitObjectiveTween(BoardHUDUpdateEvent evt)
        {
            ObjectiveItemComponent objectiveItem = _boardHUD.GetObjectiveItem(evt.Name);
            float waitInterval = evt.Delay;
            if (objectiveItem != null)
            {
                // SpecialId, when present, names the spline; otherwise the objective name does.
                var splineId = evt.SpecialId != null ? evt.SpecialId : evt.Name;
                Func<ObjectiveSplineController> splineCall = () => SingletonGameObject<VFXManager>.Instance.
                    InitPieceObjectiveSpline(evt.OriginatedPosition, objectiveItem.transform.position,
                        RandomNumberManager.Instance.Range(-0.1f, 0.0f), splineId);

                StartCoroutine(WaitToUpdateHUD(evt, splineCall, waitInterval));
            }
        }

        public void InitCollectionTween(BoardHUDUpdateEvent evt)
        {
            var updateLabelCall = new Action(() => Events.Instance.Raise(evt));
        
            //Use HD sized sprites for collectible effects
            string spriteName = string.Format("{0}_HD", evt.Name);
			// The "_HD" variant of the collectible's sprite is used for the effect. The HUD label
			// updates through updateLabelCall, which re-raises the event, passed to the effect as
			// its callback.
			Sprite collectibleSprite = SingletonGameObject<ContentManager>.Instance.GetSprite(spriteName);

			Vector3 destination = _boardHUD.GetObjectiveItem(evt.Name).transform.position;
            Vector3 centerBoard = BoardCenterPosition;
            VFXManager vFXManager = SingletonGameObject<VFXManager>.Instance;
            GameObject collectibleEffectGoundwork = vFXManager.InitGameboardAnimationEffect(GameFeedbackTextOptions.MatchFeedback_Collectible, 
		                                                                                    updateLabelCall, 
		                                                                                    evt.OriginatedPosition,
		                                                                                    false,
		                                                                                    collectibleSprite);
            // The trail, when the effect has one, flies toward the objective item by way of the
            // board centre.
            CollectibleTrail newTrail = collectibleEffectGoundwork.GetComponentInChildren<CollectibleTrail>();
            if (newTrail != null)
            {
				newTrail.Init(destination, centerBoard);
            }
        }

        public void InitHiddenObjectTween(BoardHUDUpdateEvent evt)
        {
            //Use HD sized sprites for collectible effects
            Action HUDUpdate = () => Events.Instance.Raise(evt);
			// SpecialId names the sprite and is read first, then cleared. When the HUD update
			// later re-raises the event, it carries no SpecialId.
			Sprite hiddenObjectSprite = SingletonGameObject<ContentManager>.Instance.GetSprite(evt.SpecialId);
			Vector3 destination = _boardHUD.GetObjectiveItem(evt.Name).transform.position;
            evt.SpecialId = null;

            Action trailTween = () =>
            {
                VFXManager vFXManager = SingletonGameObject<VFXManager>.Instance;
                GameObject collectibleEffectGoundwork = vFXManager.InitGameboardAnimationEffect(GameFeedbackTextOptions.MatchFeedback_HiddenObjects, 
		                                                                                        HUDUpdate,
		                                                                                        evt.OriginatedPosition,
		                                                                                        false, 
		                                                                                        hiddenObjectSprite);
                HiddenObjectTrail newTrail = collectibleEffectGoundwork.GetComponentInChildren<HiddenObjectTrail>();
                if (newTrail != null)
                {
					newTrail.Init(destination);
                }
            };
            StartCoroutine(DelayCall(trailTween, evt.Delay));
        }

        /// <summary>
        /// Works like InitHiddenObjectTween but uses the ticket feedback effect; the trail is again
        /// a HiddenObjectTrail, and the whole effect starts after the event's delay.
        /// </summary>
        public void InitBehindBoardPieceTween(BoardHUDUpdateEvent evt)
        {
            //Use HD sized sprites for collectible effects
            Action HUDUpdate = () => Events.Instance.Raise(evt);
			Sprite behindBoardPieceSprite = SingletonGameObject<ContentManager>.Instance.GetSprite(evt.SpecialId);
			Vector3 destination = _boardHUD.GetObjectiveItem(evt.Name).transform.position;
            evt.SpecialId = null;

            Action trailTween = () =>
            {
                VFXManager vFXManager = SingletonGameObject<VFXManager>.Instance;
                GameObject collectibleEffectGoundwork = vFXManager.InitGameboardAnimationEffect(GameFeedbackTextOptions.MatchFeedback_Ticket, 
		                                                                                        HUDUpdate,
		                                                                                        evt.OriginatedPosition,
		                                                                                        false, 
		                                                                                        behindBoardPieceSprite);
                HiddenObjectTrail newTrail = collectibleEffectGoundwork.GetComponentInChildren<HiddenObjectTrail>();
                if (newTrail != null)
                {
					newTrail.Init(destination);
                }
            };
            StartCoroutine(DelayCall(trailTween, evt.Delay));
        }

        /// <summary>
        /// With a delay of zero or less, the call runs before the first yield, so it happens inside
        /// the StartCoroutine call itself.
        /// </summary>
        IEnumerator DelayCall(Action call, float delay)
        {
            if(delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            call();
        }

        /// <summary>
        /// The spline is created after the delay, a collect sound is raised under SpecialId or the
        /// name, and the HUD event is raised once the spline reports its end. The end is polled
        /// once per frame.
        /// </summary>
        IEnumerator WaitToUpdateHUD(BoardHUDUpdateEvent evt, Func<ObjectiveSplineController> splineCall, float delay)
        {
            if(delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            var splineEffect = splineCall();
            string name = evt.SpecialId != null ? evt.SpecialId : evt.Name;
            Events.Instance.Raise(new AudioEvent { Event = AudioEvent.EventType.COLLECT_PIECE_TWEEN, Name = name });
            while (!splineEffect.IsEndReached)
            {
                yield return null;
            }

            Events.Instance.Raise(evt);
        }

		public void ShowScoreEffect(int score, BoardPieceColor color, Vector3 position)
        {
            // The shown value is scaled by difficulty: a score of 50 at difficulty 2 shows "100".
            string valueText = (score * CurrentSession.Difficulty).ToString();
            // Colours that are not regular piece colours are replaced with a weighted random
            // colour so the text always has a gem colour.
            if(!BoardPieceUtilities.IsRegularColor(color))
            {
				color = BoardPieceUtilities.SpawnRandomColor(CurrentBoard.BoardColorCumulativeProb);
            }
            SingletonGameObject<VFXManager> .Instance.InitScoringTextEffect(valueText, color, position);
        }

        /// <summary>
        /// Collects the shufflable, uncaged pieces in the visible area and shuffles them by
        /// swapping. Passes repeat until the board has a legal move. A pass gives up, with
        /// InSolvable set to true, when one position cannot find a partner that avoids matches. The
        /// shuffle also gives up when the pass counter reaches BoardShuffleFailureCount. On success
        /// with animation, the pieces are animated to their new slots.
        /// </summary>
        public bool ShuffleBoard(bool withAnimation, Action OnAnimationComplete = null)
        {
            int tries = 0;
            var allObjects = new List<BoardBaseObject>();
            int minRow = CurrentBoard.CurrentVisibleArea.MinRow;
            int maxRow = CurrentBoard.CurrentVisibleArea.MaxRow;
            int minCol = CurrentBoard.CurrentVisibleArea.MinColumn;
            int maxCol = CurrentBoard.CurrentVisibleArea.MaxColumn;            
            //Get all objects
            for (int r = maxRow; r >= minRow; r--)
            {
                for (int c = maxCol; c >= minCol; c--)
                {
                    Slot se = CurrentBoard.GetSlot(r, c);
                    BoardBaseObject go = CurrentBoard.GetPiece(r, c);

                    if(se == null || 
                       go == null ||
                       !BoardPieceUtilities.IsShufflable(go.Info.Type) ||
                       go.IsCaged)
                    {                        
                        continue;
                    }
                    allObjects.Add(go);
                }
            }

            // Pieces are gathered from the last row and column down to the first; the order only
            // sets which list positions exist to swap.
            int listCounter = allObjects.Count;
            do
            {
				tries += 1;
                // The counter is checked before each pass, so with a limit of 5 only four passes
                // run and the fifth check returns false.
                if (tries == Constants.Constants.BoardShuffleFailureCount)
                {
                    InSolvable = true;
                    return false;
                }

                // Working down from the last position, each piece is swapped with a random piece
                // from positions 0 to i, as in an in-place shuffle.
                for (int i = listCounter - 1; i >= 1; i--)
                {
                    var j = 0;
                    int RandomIndex;
                    BoardBaseObject Ball1 = allObjects[i];
                    for (;;)
                    {
                        // Every rejected partner counts, and too many for one position ends the
                        // shuffle as unsolvable.
                        if (++j > Constants.Constants.PieceRandomizeFailureCount)
                        {
                            DebugLog.LogWarning("Cannot shuffle without creating matches");
                            InSolvable = true;
                            return false;
                        }
                        RandomIndex = RandomNumberManager.Instance.Range(0, i + 1);
                        BoardBaseObject Ball2 = allObjects[RandomIndex];
                        CurrentBoard.Swap(Ball1, Ball2);

                        // The swap is kept only if neither piece forms a match; otherwise it is
                        // undone and another partner is drawn.
                        if (MatchSolver.GetMatches(CurrentBoard, Ball1) != null ||
                            MatchSolver.GetMatches(CurrentBoard, Ball2) != null)
                        {
                            CurrentBoard.Swap(Ball1, Ball2);
                            continue;
                        }
                        break;
                    }
                }
            } while (MatchSolver.GetRandomMove(CurrentBoard) == null);
            
			if (!withAnimation)
			{				
				return true;
			}
            // Pieces have already moved on the board, so each is paired with the slot at its new
            // row and column for the animation.
            var pieceSlotDict = new Dictionary<BoardBaseObject, Slot>();
            for (int i = 0; i < listCounter; i++)
            {
                var piece = allObjects[i];
                if(piece == null)
                {
                    continue;
                }
                Slot slot = CurrentBoard.GetSlot(piece.Info.Row, piece.Info.Column);
                pieceSlotDict.Add(piece, slot);
            }

            SingletonGameObject<VFXManager>.Instance.InitGameboardAnimationEffect(GameFeedbackTextOptions.MatchFeedback_Shuffle, null, new Vector3(), true);
            SingletonGameObject<VFXManager>.Instance.InitShuffleWindStorm();
            StartCoroutine(SingletonGameObject<VFXManager>.Instance.ShufflePieces(pieceSlotDict, OnAnimationComplete));

            return true;
        }

        #region Scrolling Board Start
        public bool ScrollBoard(Side direction, int moveCount, Action onComplete = null)
        {
            Vector3 newPos = _boardObject.transform.position;
            int cnt = moveCount;

            // MoveBoard receives the count by reference, and the parent moves by the count it
            // leaves there. The board moves opposite to the side's offsets, so a 3-grid move along
            // a column offset of 1 shifts x by -3. The move lasts ScrollingDurationPerGrid per
            // grid, and false means the board did not move.
            if (CurrentBoard.MoveBoard(direction, ref cnt, true))
            {
                newPos.x = _boardObject.transform.position.x - cnt * GravityUtils.OffsetCol(direction);
                newPos.y = _boardObject.transform.position.y - cnt * GravityUtils.OffsetRow(direction);
                SingletonGameObject<VFXManager>.Instance.ScrollTo(_boardObject, newPos, Constants.Constants.ScrollingDurationPerGrid * cnt, onComplete);
                return true;
            }

            return false;
        }

        public bool ScrollBoardToNextObjective(Action OnComplete = null)
        {
            if (ScrollBoard(CurrentSession.ScrollingDirection, CurrentSession.ScrollingCount, OnComplete))
            {
                // New objectives are loaded only when the scroll actually started.
                CurrentSession.LoadNewObjectives();
                return true;
            }
            return false;
        }

        /// <summary>
        /// When a next board exists, it becomes current, the session loads it, and the parent
        /// scrolls one board distance against ScrollingDirection. The move lasts
        /// ScrollingDurationPerGrid * BoardDistance. On the last board, nothing happens and false
        /// is returned.
        /// </summary>
        public bool ScrollToNextBoard(Action OnComplete = null)
        {
            int currentIdx =  _allBoards.FindIndex(x => x.Equals(CurrentBoard));
            if(currentIdx < _allBoards.Count - 1)
            {                
				CurrentBoard = _allBoards[currentIdx + 1];
				CurrentSession.LoadNextBoard();

                // The HUD shows a one-based board number after the scroll ends: moving from index
                // 0 to 1 shows 2.
                OnComplete += () =>
                {
                    UpdateBoardIdx(currentIdx + 2);
                };

                var pos = _boardObject.transform.position;
                pos -= new Vector3(Constants.Constants.BoardDistance * GravityUtils.OffsetCol(CurrentSession.ScrollingDirection),
                                    Constants.Constants.BoardDistance * GravityUtils.OffsetRow(CurrentSession.ScrollingDirection));
				
                SingletonGameObject<VFXManager>.Instance.ScrollTo(_boardObject, pos,
                    Constants.Constants.ScrollingDurationPerGrid * Constants.Constants.BoardDistance , OnComplete);
                return true;
            }
            return false;
        }
        #endregion

        // cleaner solution is for each board to independently track itself, but would require much more involved refactoring for each board
        IEnumerator UpdateCurrentBoardIdx(List<Vector3> checkPoints)
        {
            // The HUD number starts at the board count and drops by one each time the moving
            // parent passes the next checkpoint. Distances are measured from where the scroll
            // began, and the check runs once per frame until the number reaches 1.
            int currentIdx = _allBoards.Count;
            UpdateBoardIdx(currentIdx);

            var startPosition = _boardObject.transform.position;
            // Checkpoint index is total minus the current index, so with three boards index 3
            // reads checkpoints[0] and index 2 reads checkpoints[1]. A single board has no
            // checkpoint to read.
            var currentCheckpoint = currentIdx > 1 ? checkPoints[_allBoards.Count - currentIdx] : startPosition;
            while(currentIdx != 1)
            {
                float distance = (_boardObject.transform.position - startPosition).magnitude;
                var checkpointDistance = (currentCheckpoint - startPosition).magnitude;
                if(distance >= checkpointDistance)
                {
                    currentIdx--;
                    UpdateBoardIdx(currentIdx);
                    if(currentIdx == 1)
                    {
                        yield break;
                    }
                    currentCheckpoint = checkPoints[_allBoards.Count - currentIdx];
                }
                yield return null;
            }
        }

        void UpdateBoardIdx(int idx)
        {
            // Numbers of zero or below are ignored.
            if(idx <= 0) return;
            Events.Instance.Raise(new BoardHUDUpdateEvent
            {
                Event = BoardHUDUpdateEvent.UpdateEvent.UPDATE_CURRENT_BOARD_IDX,
                CurrentBoardIndex = idx
            });
        }

		void DestroyBoardObjects()
		{
            // Without a board list only the single current board exists; otherwise every board is
            // destroyed and the list cleared. The parent reference is dropped so the next layout
            // finds the "Board" object again.
            if(_allBoards == null)
            {
                CurrentBoard.DestroyBoard();
            }
            else
            {
				foreach(var board in _allBoards)
				{
					board.DestroyBoard();
				}
                _allBoards = null;
            }
            _boardObject = null;
		}

        void CleanUpBoardScene()
        {
            // An unwon session is recorded as stopped without success before anything is torn
            // down.
            if(!CurrentSession.IsLevelSucceed)
            {
                GameRecorder.StopRecording(false);
            }

            // The machine is sent to End if it is not already there, then nulled so Update stops
            // ticking before the session is destroyed.
            if (_stateMachine != null && _stateMachine.currentState.GetType () != typeof(End))
            {
                _stateMachine.changeState<End> ();
            }
			// After this, boards, session, recorder, coroutines and listeners are torn down; the
			// same five listeners added in SetupBoardScene are removed.
			_stateMachine = null;
			DestroyBoardObjects();
			CurrentSession.OnDestroy();
			CurrentSession = null;
            GameRecorder.OnDestory();
            GameRecorder = null;
			StopAllCoroutines ();
            _moveCheckingRoutine = null;
            _gravityHintRoutine = null;
			Events.Instance.RemoveListener<SessionEvent> (OnChangeSession);
			Events.Instance.RemoveListener<SequenceEvent> (OnSequenceEvent);
			Events.Instance.RemoveListener<BoardStateEvent> (OnBoardStateEvent);
			Events.Instance.RemoveListener<ApplicationRestartEvent>(HandleApplicationRestart);
			Events.Instance.RemoveListener<UIOrientationChangedEvent>(OnOrientationChanged);
        }
        //Destroy and recreate current level
        public void RestartBoard()
        {
			// Everything is torn down and rebuilt from the level profile; the RestartEvent is
			// raised only after the new session exists.
			CleanUpBoardScene ();
			SetupBoardScene ();            
			Events.Instance.Raise (new RestartEvent());
        }

        //Return to Map Scene or LevelStart Scene
        public void QuitBoard()
        {
            // In the editor the board scene is cleaned up and unloaded at once. Otherwise the
            // machine goes to End, and cleanup and the map load run behind the loading screen when
            // one exists, or immediately when none does.
            if(LevelEditorManager.IsEditMode)
            {
                CleanUpBoardScene();
                // stop board music
                SingletonGameObject<AudioManager>.Instance.GlobalMusicPlayer.StopPausedMusic();
                SingletonGameObject<LevelTestManager>.Instance.Reset ();

                SingletonGameObject<AudioManager>.Instance.StopAllSounds ();

                SingletonGameObject<GameCanvas>.Instance.RemoveChild("BoardHUD");
                UnityEngine.SceneManagement.SceneManager.UnloadScene("BoardScene");
                Events.Instance.Raise (new BoardSceneUnloadedEvent());
            }
            else
            {
                if (_stateMachine != null && _stateMachine.currentState.GetType () != typeof(End))
                {
                    _stateMachine.changeState<End> ();
                }

                // This action runs once the screen has faded to black, so the cleanup and scene
                // change are hidden.
                var afterFadeToBlackCall = new Action (() => {
                    CleanUpBoardScene ();
                    // stop board music
                    SingletonGameObject<AudioManager>.Instance.GlobalMusicPlayer.StopPausedMusic();
                    SingletonGameObject<GameSceneManager> .Instance.LoadCurrentMapScene (true);
                });

                if (TransitionScreenUI.Exists)
                {
                    TransitionScreenUI.Instance.ChangeHintImage (null);
                    TransitionScreenUI.Instance.ShowLoadingScreen (afterFadeToBlackCall, 0f);
                }
                else
                {
                    CleanUpBoardScene ();
                    // stop board music
                    SingletonGameObject<AudioManager>.Instance.GlobalMusicPlayer.StopPausedMusic();
                    SingletonGameObject<GameSceneManager> .Instance.LoadCurrentMapScene (true);
                }
            }
            // Orientation is re-enabled right away on both paths, before any fade finishes.
            SingletonGameObject<UIManager>.Instance.EnableAllOrientation();
        }

        /// <summary>
        /// The difficulty is switched before the restart so the rebuilt session uses it.
        /// </summary>
        public void RestartToDifficulty(int difficulty)
        {
			SingletonGameObject<LevelManager>.Instance.SwitchDifficultyTo (difficulty);
			RestartBoard ();
		}

        /// <summary>
        /// Only flips the stats display in the level editor; outside it, nothing happens.
        /// </summary>
        public void ToggleLevelStats()
		{
			//Should be in the editor mode
			if (!LevelEditorManager.IsEditMode)
			{
				return;
			}
			SingletonGameObject<LevelTestManager>.Instance.ShowStats = !SingletonGameObject<LevelTestManager>.Instance.ShowStats;
		}

        /// <summary>
        /// Adds the event's moves to the session. A board in Fail goes back to Stable, so play can
        /// resume with the extra moves: 0 moves plus an AddMove of 5 leaves 5.
        /// </summary>
        private void OnChangeSession(SessionEvent msg)
        {
            CurrentSession.Moves += msg.AddMove;

            if(_stateMachine.currentState.GetType () == typeof(Fail))
            {
                _stateMachine.changeState<Stable> ();
            }
        }

        /// <summary>
        /// Sets or clears the custom hint and its flags; other sequence events are ignored. A set
        /// hint also skips the hint wait.
        /// </summary>
        void OnSequenceEvent(SequenceEvent msg)
        {
            switch (msg.Event)
            {
                case SequenceEvent.EventType.SEQUENCE_ITEM_SET_CUSTOM_MOVE_HINT:
                    _customMoveHint = new BoardMoveData(msg.CustomHintMoversList, msg.CustomHintMoveSidesList, msg.CustomHintReceiversList);
                    _highlightHintMovers = msg.HighlightHintMovers;
                    _highlightHintReceivers = msg.HighlightHintReceivers;
                    _bypassHintingWaitDuration = true;
                    break;
                case SequenceEvent.EventType.SEQUENCE_ITEM_CLEAR_CUSTOM_MOVE_HINT:
                    _customMoveHint = null;
                    _highlightHintMovers = false;
                    _highlightHintReceivers = false;
                    _bypassHintingWaitDuration = false;
                    break;
                default:
                    break;
            }
        }

        void OnBoardStateEvent(BoardStateEvent msg)
        {
            // Only state changes while not recording are considered, so recording starts once per
            // session.
            if (msg.Event != BoardStateEvent.StateEvent.STATE_CHANGED || GameRecorder.IsRecording())
                return;

            // Recording starts on the first transition out of Init.
            if(msg.PreviousStateType == typeof(Init))
            {
                // The version label is "Editor" in the level editor, and the session seed is
                // recorded alongside the level and difficulty ids.
                GameRecorder.StartRecording((LevelEditorManager.IsEditMode ? "Editor" : SingletonGameObject<GameManager>.Instance.ClientDisplayVersion), 
                    _level.LevelID.ToString(),
                    _level.DifficultyID.ToString(), "0", RandomNumberManager.Instance.CurrentBoardSessionSeed.ToString());
            }
        }

        /// <summary>
        /// An application restart tears the board down and stops the music with no fade.
        /// </summary>
        void HandleApplicationRestart(ApplicationRestartEvent msg)
        {
            CleanUpBoardScene();
			SingletonGameObject<AudioManager> .Instance.GlobalMusicPlayer.StopMusic (0f, true);
        }

        /// <summary>
        /// Shows an error popup with a Quit button; in the editor the button also closes the popup
        /// before quitting the board.
        /// </summary>
        void OnBoardSessionFailed(string errorMessage)
        {
            var errorPopup = SingletonGameObject<UIManager>.Instance.OpenPopup<ErrorPopupController>();
            Action buttonAction;
            if (LevelEditorManager.IsEditMode)
            {                
                buttonAction = () =>
                {
                    SingletonGameObject<UIManager>.Instance.ClosePopup(errorPopup);
                    QuitBoard();
                };
            }
            else
            {                
                buttonAction = () =>
                {
                    QuitBoard();
                };
            }
            errorPopup.Init(errorMessage, "Quit", buttonAction);
        }

        /// <summary>
        /// Returns the HUD's button object for the booster, or null when the HUD has none for that
        /// type.
        /// </summary>
        public GameObject GetBoosterButton(BoosterType type)
        {
            var boosterButton = _boardHUD.GetBoosterButtonComponent(type);
            if (boosterButton != null)
            {
                return boosterButton.gameObject;
            }

            return null;
        }
        /// <summary>
        /// Draws the next track and, if it equals the one that just finished, draws once more. Each
        /// track chains back here when it ends.
        /// </summary>
        void PlayNextMusicTrack(AudioIdentifier id)
        {
            AudioIdentifier nextAudioID = _boardMusic.GetNextItem();
            if (nextAudioID == id)
            {
                nextAudioID = _boardMusic.GetNextItem();
            }
			
			SingletonGameObject<AudioManager>.Instance.GlobalMusicPlayer.Play(nextAudioID, false, PlayNextMusicTrack);
		}

        void OnOrientationChanged(UIOrientationChangedEvent evt)
        {
			LayoutBoardScene(evt.NewOrientation, evt.NewAbsoulteRatio);
        }

        /// <summary>
        /// The HUD is told to relayout first, then the mask moves for the new orientation. A camera
        /// refresh event carries the aspect ratio.
        /// </summary>
        void LayoutBoardScene(ScreenOrientation orientation, float aspectRatio)
        {
            Events.Instance.Raise(new BoardHUDUpdateEvent
            {
                Event = BoardHUDUpdateEvent.UpdateEvent.RELAYOUT,
                Orientation = orientation
            });

            if (orientation == ScreenOrientation.LandscapeLeft)
            {
				_boardMask.transform.position = _landscapeCenterPosition;
            }
            else if (orientation == ScreenOrientation.Portrait)
            {
				_boardMask.transform.position = _portraitCenterPosition;
			}

			Events.Instance.Raise(new BoardCameraRefreshEvent{AspectRatio = aspectRatio});
        }
    }
}
