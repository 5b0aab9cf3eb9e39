/*
 * Board HUD update event: the Event property names the kind of update, and the public fields carry
 * the values that go with it.
 */
using UnityEngine;
using EvtaTix.Match;

public class BoardHUDUpdateEvent : GameEvent
{
	// Data Members
	public int Score = -1;
	public int Moves = -1;
	public string Name;
	public float Delay;
	public string SpecialId;
	public Vector3 OriginatedPosition = Vector3.zero;

	public ScreenOrientation Orientation;

	/// <summary>
	/// Starts at -1, as Score and Moves do, until a sender assigns a board index.
	/// </summary>
	public int CurrentBoardIndex = -1;

	// Properties
	public UpdateEvent Event { get; set; }

	public enum UpdateEvent {
		UPDATE_SCORE,
		UPDATE_MOVES,
		UPDATE_TARGET_COUNT,
		ENABLE_BOOSTER_BUTTONS,
		DISABLE_BOOSTER_BUTTONS,
		ENABLE_PAUSE_BUTTON,
		DISABLE_PAUSE_BUTTON,
        UPDATE_CURRENT_BOARD_IDX,
		RELAYOUT,
	}
}
