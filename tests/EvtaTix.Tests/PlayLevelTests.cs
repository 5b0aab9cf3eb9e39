/*
 * Plays levels through simulated touches: StartLevel clicks a map marker and waits for a matchable
 * board, Drag turns two pieces or a solver move into began, moved and ended touches, and PlayUntil
 * repeats solver moves until a condition holds. On that base the tests check swaps and scoring,
 * wins and losses, music, buying moves and lives with gold, pausing, shuffles, unsolvable boards
 * and each booster. Some tests rewrite the board from a BoardStateEvent listener.
 */
using System.Collections.Generic;
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;

public class PlayLevelTests : GameTest
{
    internal static BoardManager StartLevel(string marker)
    {
        // The click must be taken by the marker, and the board counts as started only once
        // BoardManager exists and is in its Matchable state.
        Assert.True(EventSystem.SimulateClick(Engine.Find("Markers/" + marker)));
        // The 30 passed to RunUntil raises its limit, since loading the board scene takes longer
        // than most waits.
        RunUntil(() => BoardManager.Exists && BoardManager.Instance.IsBoardInState<Matchable>(), 30);
        return BoardManager.Instance;
    }

    /// <summary>A finger dragged from one piece to another, as the player's drag action does.</summary>
    internal static void Drag(BoardBaseObject from, BoardBaseObject to)
    {
        // Touches are given in screen space, so both piece positions go through the main camera.
        Vector2 start = Camera.main.WorldToScreenPoint(from.transform.position);
        Vector2 end = Camera.main.WorldToScreenPoint(to.transform.position);
        // Each phase gets its own frame so the input code sees the began, moved and ended steps
        // one by one.
        Engine.SetTouches(new Touch { position = start, phase = TouchPhase.Began });
        Engine.Frame();
        Engine.SetTouches(new Touch { position = end, phase = TouchPhase.Moved, deltaPosition = end - start });
        Engine.Frame();
        Engine.SetTouches(new Touch { position = end, phase = TouchPhase.Ended });
        Engine.Frame();
        // Clearing the touches stops the ended touch from being read again on later frames.
        Engine.SetTouches();
    }

    /// <summary>A move of the board's solver, played through a drag.</summary>
    internal static void Drag(Board board, BoardMoveData move)
    {
        // A move with two movers swaps them; a move with one is dragged toward the neighbour on
        // its first side.
        BoardBaseObject mover = move.Movers[0];
        Drag(mover, move.Movers.Count > 1 ? move.Movers[1] : Neighbour(board, mover, move.MoveSides[0]));
    }

    /// <summary>Plays the board's own hint moves, each through a drag, until done.</summary>
    internal static void PlayUntil(BoardManager board, System.Func<bool> done)
    {
        while (!done())
        {
            // A board in Fail or Success state stops the loop here, with a message saying the
            // level ended before the condition held.
            Assert.True(board.IsBoardInState<Matchable>(), "the level ended first");
            // The move count is taken before the drag so the next wait can tell that this move was
            // spent.
            int moves = board.CurrentSession.Moves;
            Drag(board.CurrentBoard, MatchSolver.GetRandomMove(board.CurrentBoard));
            // Waits until the move is spent and the board has left swapping, matching and the
            // unstable settling, or until the condition already holds.
            RunUntil(() => board.CurrentSession.Moves != moves && !board.IsBoardInState<Swapping>() && !board.IsBoardInState<Matching>() && !board.IsBoardInState<Unstable>() || done());
            // A second wait covers cascades: the loop goes on only once the board is matchable
            // again, has failed, or the condition holds.
            RunUntil(() => done() || board.IsBoardInState<Matchable>() || board.IsBoardInState<Fail>());
        }
    }

    /// <summary>Whether the audio manager plays the clip.</summary>
    internal static bool Playing(string clip)
    {
        // Checks every AudioSource on the manager, matching the clip name exactly.
        return System.Array.Exists(AudioManager.Instance.GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == clip);
    }

    /// <summary>Whether the music player plays a clip whose name starts so, audibly.</summary>
    private static bool MusicPlaying(string clip)
    {
        // Matches by name prefix and needs a volume above zero, so a source faded to silence does
        // not count as playing.
        return System.Array.Exists(AudioManager.Instance.GlobalMusicPlayer.GetComponents<AudioSource>(), s => s.isPlaying && s.volume > 0f && s.clip.name.StartsWith(clip));
    }

    private static BoardBaseObject Neighbour(Board board, BoardBaseObject piece, Gravity side)
    {
        // Offsets the piece's row and column by the side's direction; callers treat a null piece
        // as no neighbour past the edge.
        return board.GetPiece(piece.Info.Row + GravityUtils.OffsetRow(side), piece.Info.Column + GravityUtils.OffsetCol(side));
    }

    [Fact]
    public void AMarkerStartsItsLevelWhereAMatchScoresAndSpendsAMoveAndANonMatchSwapsBack()
    {
        StartGame();
        BoardManager board = StartLevel("Level1");
        BoardSessionManager session = board.CurrentSession;
        Assert.Equal(101, session.LevelId);
        int moves = session.Moves;
        int swaps = 0;
        // Counts each entry into the Swapping state, so one non-matching drag gives exactly one.
        Events.Instance.AddListener<BoardStateEvent>(e => swaps += e.CurrentStateType == typeof(Swapping) ? 1 : 0);

        // A swap that makes no match: the pieces go back and no move is spent.
        BoardBaseObject first = null, second = null;
        // Tries each visible piece against its right neighbour by swapping the board model,
        // testing both cells for a match and swapping back, and keeps the first pair that makes no
        // match.
        foreach (BoardBaseObject piece in board.CurrentBoard.GetAllVisiblePieces())
        {
            BoardBaseObject right = Neighbour(board.CurrentBoard, piece, Gravity.Right);
            // Swap returns false for a pair that cannot be swapped, and that pair is skipped.
            if (right == null || !board.CurrentBoard.Swap(piece, right)) continue;
            bool matches = MatchSolver.GetMatches(board.CurrentBoard, piece) != null || MatchSolver.GetMatches(board.CurrentBoard, right) != null;
            board.CurrentBoard.Swap(piece, right);
            if (!matches) { first = piece; second = right; break; }
        }
        int column = first.Info.Column;
        Drag(first, second);
        RunUntil(() => swaps == 1 && board.IsBoardInState<Matchable>());
        // The first piece is back in its column, the swap was undone, and neither a move nor any
        // score was spent.
        Assert.Equal(column, first.Info.Column);
        Assert.Equal(moves, session.Moves);
        Assert.Equal(0, session.Score);

        Drag(board.CurrentBoard, MatchSolver.GetRandomMove(board.CurrentBoard));
        // Waits for exactly one move to be spent; the board may end in Success if that match
        // already wins the level.
        RunUntil(() => session.Moves == moves - 1 && (board.IsBoardInState<Matchable>() || board.IsBoardInState<Success>()));
        Assert.True(session.Score > 0);
        // The HUD's score label must show the session score as plain digits.
        Assert.Equal(session.Score.ToString(), Engine.Find("BoardManager/_boardHUD/_scoreLabel").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void AWonLevelShowsItsStarsAndNextReturnsToTheMapWithTheLevelCompleted()
    {
        StartGame();
        // A fixed seed gives the same board each run.
        RandomNumberManager.Instance.Init(true, 7, 7);
        BoardManager board = StartLevel("Level1");
        board.CurrentSession.Moves = 40; // room enough to win, whatever the board deals

        // Plays solver moves until the win popup appears, failing if the level is lost first.
        PlayUntil(board, () => Object.FindObjectOfType<PostLevelWinPopupController>() != null);

        Assert.True(PlayerPersistenceManager.Instance.HasPlayerCompletedLevelAtDifficulty(101, 1));
        // Completing level 101 at difficulty 1 takes gold from 30 to 32.
        RunUntil(() => EvtaTix.Store.GameStoreData.Instance.GetItemBalance("GOLD") == 32); // LEVEL_REWARD_101_1
        // The popup shows Star1 with its On1 child and Star2 with its Locked2 child.
        Assert.NotNull(Engine.Find("GameCanvas/PostLevelWinPopupController/Star1/On1"));
        Assert.NotNull(Engine.Find("GameCanvas/PostLevelWinPopupController/Star2/Locked2"));
        Assert.Equal("Next", Engine.Find("GameCanvas/PostLevelWinPopupController/ConfirmText").GetComponent<UnityEngine.UI.Text>().text);
        Object.FindObjectOfType<PostLevelWinPopupController>().OnNext();
        RunUntil(() => SceneManager.GetActiveScene().name == "Map_R1" && Engine.Find("Markers/Level2") != null);
        // After the win, Level2 shows no locked suffix while Level3 still does.
        Assert.Equal("2", Engine.Find("Markers/Level2/_label").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("3 (locked)", Engine.Find("Markers/Level3/_label").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void ABoardPlaysItsMusicAndAMetObjectivePlaysTheGoalSound()
    {
        StartGame();
        RandomNumberManager.Instance.Init(true, 7, 7);
        BoardManager board = StartLevel("Level1");
        AudioSource music = AudioManager.Instance.GlobalMusicPlayer.GetComponent<AudioSource>();
        // The board's music must be playing and audible, not just started at zero volume.
        Assert.True(music.isPlaying && music.volume > 0f);
        Assert.StartsWith("BOARD_SCENE_MUSIC_", music.clip.name);

        board.CurrentSession.Moves = 40;
        // The test passes once the goal sound plays; PlayUntil fails it if the level ends first.
        PlayUntil(board, () => Playing("GOAL_ACHIEVED"));
    }

    [Fact]
    public void ACollectionLevelKeepsItsInitialCollectiblesAndTheSurplusBecomesGems()
    {
        StartGame();
        // Setting the last played level and loading the board scene starts level 104 without going
        // through a map marker.
        PlayerPersistenceManager.Instance.LastPlayedLevel.LevelId = 104;
        GameSceneManager.Instance.LoadBoardScene();
        RunUntil(() => BoardManager.Exists && BoardManager.Instance.IsBoardInState<Matchable>(), 30);

        Board board = BoardManager.Instance.CurrentBoard;
        // An empty list is passed as the pieces to leave out, so all collectibles on the board are
        // counted.
        Assert.Equal(2, board.GetCollectibleCount(new List<BoardBaseObject>()));
        // Every gem must have a concrete colour, not RandomColor; other piece types are mapped to
        // Red so they pass.
        Assert.All(board.GetAllPieces(), piece => Assert.NotEqual(BoardPieceColor.RandomColor, piece.Info.Type == BoardPieceType.Gem ? piece.Info.Color : BoardPieceColor.Red));
    }

    [Fact]
    public void OutOfMovesBuysMovesWithGoldAndAGiveUpSpendsALifeThatARetryNeeds()
    {
        BoardManager board = StartLevel(106, 1);
        EvtaTix.Store.GameStoreData store = EvtaTix.Store.GameStoreData.Instance;
        // Gold is awaited at 30 so the later balances are counted from a known start.
        RunUntil(() => store.GetItemBalance("GOLD") == 30);
        PlayerLives lives = PlayerPersistenceManager.Instance.PlayerLives;

        // One move left means the next played move runs out and opens the out-of-moves popup.
        board.CurrentSession.Moves = 1;
        PlayUntil(board, () => Object.FindObjectOfType<OutOfMovesPopupController>() != null);
        Object.FindObjectOfType<OutOfMovesPopupController>().OnContinuePlaying();
        // Continuing gives 5 moves and takes gold from 30 to 21, a cost of 9.
        RunUntil(() => board.CurrentSession.Moves == 5 && board.IsBoardInState<Matchable>());
        Assert.Equal(21, store.GetItemBalance("GOLD")); // FIVE_MOVES_1
        // The out-of-moves music piece must end before the second run-out, or the next wait could
        // see it still playing from this one.
        RunUntil(() => !MusicPlaying("OUT_OF_MOVES_M_PIECE"));

        board.CurrentSession.Moves = 1;
        lives.CurrentNumLives = 1;
        PlayUntil(board, () => Object.FindObjectOfType<OutOfMovesPopupController>() != null);
        // A late give-up: the out-of-moves piece has handed back to the board music.
        RunUntil(() => MusicPlaying("OUT_OF_MOVES_M_PIECE"));
        RunUntil(() => !MusicPlaying("OUT_OF_MOVES_M_PIECE"));
        Object.FindObjectOfType<OutOfMovesPopupController>().OnGiveup();
        RunUntil(() => Object.FindObjectOfType<PostLevelLosePopupController>() != null);
        // Giving up spends the only life, leaving 0.
        Assert.Equal(0, lives.CurrentNumLives);

        // No life left: the retry asks for lives first, here bought with gold.
        Object.FindObjectOfType<PostLevelLosePopupController>().OnRetry();
        // With no lives the retry opens the life refill popup instead of restarting; confirming it
        // buys lives with gold.
        Object.FindObjectOfType<LifeRefillPopupController>().OnConfirmRefill();
        RunUntil(() => Object.FindObjectOfType<LifeRefillPopupController>() == null);
        Assert.Equal(5, lives.CurrentNumLives);
        // The refill sets lives to 5 and takes gold from 21 to 9, a cost of 12.
        Assert.Equal(9, store.GetItemBalance("GOLD"));

        Object.FindObjectOfType<PostLevelLosePopupController>().OnRetry();
        // The retried board starts again with the level's 25 moves and no popup left open.
        RunUntil(() => BoardManager.Instance.IsBoardInState<Matchable>() && BoardManager.Instance.CurrentSession.Moves == 25);
        Assert.Equal(0, UIManager.Instance.PopupCount);
        RunUntil(() => !MusicPlaying("ACCEPT_DEFEAT_M_PIECE"));
        // Once the defeat piece ends, the board music must be back for the new board.
        Assert.True(MusicPlaying("BOARD_SCENE_MUSIC_"), "no board music on the retried board");
    }

    [Fact]
    public void ThePauseMenuHoldsTheBoardAndQuitsToTheMapWithNoBlockerLeft()
    {
        BoardManager board = StartLevel(101);
        EvtaTix.Match.UI.BoardHUD hud = Object.FindObjectOfType<EvtaTix.Match.UI.BoardHUD>();
        int moves = board.CurrentSession.Moves;

        hud.OnPauseBtnClicked();
        // Pausing puts a raycast blocker over the UI.
        Assert.NotNull(Engine.Find("UIManager/_raycastBlocker"));
        Drag(board.CurrentBoard, MatchSolver.GetRandomMove(board.CurrentBoard));
        // 60 frames give a drag made during the pause time to be played; the move count must not
        // change.
        Engine.Frames(60);
        Assert.Equal(moves, board.CurrentSession.Moves);
        Object.FindObjectOfType<QuitLevelPopupController>().OnResume();
        // Resuming removes the blocker over frames.
        RunUntil(() => Engine.Find("UIManager/_raycastBlocker") == null);

        hud.OnPauseBtnClicked();
        Object.FindObjectOfType<QuitLevelPopupController>().OnQuit();
        RunUntil(() => SceneManager.GetActiveScene().name == "Map_R1" && Engine.Find("Markers/Level1") != null);
        // Quitting to the map must leave no blocker behind.
        Assert.Null(Engine.Find("UIManager/_raycastBlocker"));
    }

    /// <summary>Changes the board once the player's move has settled, before the board looks for the next move.</summary>
    private static void WhenTheMoveSettles(System.Action<Board> change)
    {
        bool changed = false;
        Events.Instance.AddListener<BoardStateEvent>(e =>
        {
            // Only the first entry into Unstable with no pending matches runs the change, so later
            // cascades and moves leave the board as it is.
            if (changed || e.CurrentStateType != typeof(Unstable) || BoardManager.Instance.CurrentMatches != null) return;
            changed = true;
            change(BoardManager.Instance.CurrentBoard);
        });
    }

    [Fact]
    public void ABoardLeftWithNoMoveIsShuffledIntoOneWithAMove()
    {
        BoardManager board = StartLevel(101);
        int moves = board.CurrentSession.Moves;
        // Stays null until the change has run, which the wait below relies on.
        Dictionary<BoardBaseObject, (int, int)> cells = null;
        WhenTheMoveSettles(pieces =>
        {
            // Diagonal stripes of three colours: no match and no move.
            BoardPieceColor[] colors = { BoardPieceColor.Blue, BoardPieceColor.Red, BoardPieceColor.Yellow };
            cells = new Dictionary<BoardBaseObject, (int, int)>();
            foreach (BoardBaseObject piece in pieces.GetAllVisiblePieces())
            {
                piece.Info.Type = BoardPieceType.Gem;
                // Colour is (row + column) mod 3, so each diagonal has one colour: cells (0,0),
                // (0,1) and (1,1) get blue, red and yellow.
                piece.Info.Color = colors[(piece.Info.Row + piece.Info.Column) % 3];
                cells[piece] = (piece.Info.Row, piece.Info.Column);
            }
            // The rewritten board must have no move before the shuffle runs.
            Assert.Null(MatchSolver.GetRandomMove(pieces));
        });

        Drag(board.CurrentBoard, MatchSolver.GetRandomMove(board.CurrentBoard));
        // Waits until the change has run and the board is matchable again after it.
        RunUntil(() => cells != null && board.IsBoardInState<Matchable>());
        Assert.NotNull(MatchSolver.GetRandomMove(board.CurrentBoard));
        // At least one piece has left its cell, so the pieces were moved.
        Assert.Contains(cells, cell => (cell.Key.Info.Row, cell.Key.Info.Column) != cell.Value);
        // No piece was destroyed, so the shuffle only moved them.
        Assert.All(cells.Keys, piece => Assert.False(piece.IsDestroyed));
        // The shuffle costs no move; only the played move was spent.
        Assert.Equal(moves - 1, board.CurrentSession.Moves);
    }

    [Theory]
    [InlineData(7u)] // no shuffle leaves a move
    [InlineData(12u)] // the corner piece finds no cell where it makes no match
    public void ABoardWithNoMoveThatNoShuffleCanMakeLosesTheLevel(uint seed)
    {
        BoardManager board = StartLevel(106);
        int moves = board.CurrentSession.Moves;
        WhenTheMoveSettles(pieces =>
        {
            // Green but every third diagonal, caged blue; in the corner a free blue piece with caged
            // neighbours: no move, and green in the corner makes a line.
            foreach (BoardBaseObject piece in pieces.GetAllVisiblePieces())
            {
                int diagonal = piece.Info.Row + piece.Info.Column;
                piece.Info.Type = BoardPieceType.Gem;
                piece.Info.Color = diagonal % 3 == 0 ? BoardPieceColor.Blue : BoardPieceColor.Green;
                // Diagonal 0 is the free blue corner; diagonal 1 holds its caged green neighbours,
                // and diagonals 3, 6 and so on hold caged blue.
                piece.IsCaged = diagonal == 1 || diagonal % 3 == 0 && diagonal > 0;
            }
            // The seed is set after the rewrite, so the shuffle that follows draws from a known
            // sequence.
            RandomNumberManager.Instance.Init(true, seed, seed);
        });

        Drag(board.CurrentBoard, MatchSolver.GetRandomMove(board.CurrentBoard));
        RunUntil(() => Object.FindObjectOfType<PostLevelLosePopupController>() != null);
        // The lose popup follows because the board flags itself as unsolvable, not because moves
        // ran out: only one move was spent.
        Assert.True(board.InSolvable);
        Assert.Equal(moves - 1, board.CurrentSession.Moves);
    }

    [Theory]
    [InlineData(BoosterType.SINGLE_BREAKER)]
    [InlineData(BoosterType.ROW_BREAKER)]
    [InlineData(BoosterType.COLUMN_BREAKER)]
    [InlineData(BoosterType.PLUS_BREAKER)]
    [InlineData(BoosterType.COLOR_BREAKER)]
    [InlineData(BoosterType.FREE_SWAP)]
    public void EachBoosterSelectedOnTheHUDActsOnTheTouchedPiecesAndIsSpentOnce(BoosterType type)
    {
        BoardManager board = StartLevel(106);
        EvtaTix.Store.GameStoreData store = EvtaTix.Store.GameStoreData.Instance;
        string item = type.ToString();
        RunUntil(() => store.GetItemBalance("GOLD") == 30);
        BoosterButtonComponent button = System.Array.Find(Object.FindObjectsOfType<BoosterButtonComponent>(), b => b.BoosterButtonType == type);
        // A booster not owned is bought first through its purchase popup, which gives 3.
        if (store.GetItemBalance(item) == 0)
        {
            button.OnBoosterButtonPressed();
            Object.FindObjectOfType<BoosterPurchasePopupController>().OnPurchase();
            // Waits for the purchase popup to close so it does not catch the touches below.
            RunUntil(() => store.GetItemBalance(item) == 3 && UIManager.Instance.PopupCount == 0);
        }
        int owned = store.GetItemBalance(item);

        Board pieces = board.CurrentBoard;
        BoardBaseObject target = pieces.GetPiece(3, 3);
        List<BoardBaseObject> all = pieces.GetAllVisiblePieces();
        // The free swap's second piece: one of the target's colour, away from it, so the swap makes no match.
        BoardBaseObject other = all.Find(p => p.Info.Color == target.Info.Color && p.Info.Row != 3 && p.Info.Column != 3);
        // The world positions of the pieces each booster should remove: the target, row 3, column
        // 3, both, or every piece of the target's colour. A free swap removes none and gives an
        // empty set.
        List<Vector3> hit = all.FindAll(p =>
            type == BoosterType.SINGLE_BREAKER ? p == target :
            type == BoosterType.ROW_BREAKER ? p.Info.Row == 3 :
            type == BoosterType.COLUMN_BREAKER ? p.Info.Column == 3 :
            type == BoosterType.PLUS_BREAKER ? p.Info.Row == 3 || p.Info.Column == 3 :
            type == BoosterType.COLOR_BREAKER && p.Info.Color == target.Info.Color).ConvertAll(p => p.transform.position);
        (int, int) targetCell = (3, 3), otherCell = (other.Info.Row, other.Info.Column);
        // Where pieces left the board until the booster was done: the cascades come after.
        var hitAt = new HashSet<Vector3>();
        bool executed = false;
        // Removals after BOOSTER_EXECUTED come from cascades and are not recorded.
        Events.Instance.AddListener<CollectEvent>(e => { if (!executed) hitAt.Add(e.Position); });
        Events.Instance.AddListener<BoosterEvent>(e => executed |= e.Event == BoosterEvent.EventType.BOOSTER_EXECUTED);

        button.OnBoosterButtonPressed();
        // A drag that starts and ends on the same piece acts as a tap that picks the booster's
        // target.
        Drag(target, target);
        if (type == BoosterType.FREE_SWAP) Drag(other, other);
        // Compared right after the touches, so the booster must have removed its pieces within the
        // drag's frames.
        Assert.Equal(new HashSet<Vector3>(hit), hitAt);
        RunUntil(() => store.GetItemBalance(item) == owned - 1 && board.IsBoardInState<Matchable>());
        if (type == BoosterType.FREE_SWAP)
        {
            // The free swap exchanged the two pieces' cells.
            Assert.Equal(otherCell, (target.Info.Row, target.Info.Column));
            Assert.Equal(targetCell, (other.Info.Row, other.Info.Column));
        }
        // The server's stored inventory must also drop by one.
        RunUntil(() => Server.State.FindPlayer(GameManager.Instance.AuthManager.IdentityId).Inventory[item] == owned - 1);
        // The level still has its full 25 moves, as on a fresh start in the retry test, so a
        // booster spends no move.
        Assert.Equal(25, board.CurrentSession.Moves);
    }
}
