/*
 * Builds the level kind of region marker from its JSON schema entry. It passes the marker id,
 * dependency and map-sequence name to the base constructor, then turns the two level-specific
 * sequence names into SequenceEvent.PrefabEnum values.
 */
using System;
using EvtaTix.Utilities;

public class LevelMarkerData : RegionMarkerData {
	public int LevelId { get; private set; }

	public int DisplayNumber { get; private set; }

	public bool TriggersFlyByNotification { get; private set; }

	public SequenceEvent.PrefabEnum OneTimeLevelSequenceId { get; private set; }
	public SequenceEvent.PrefabEnum OnWinMapSequenceId { get; private set; }

	public LevelMarkerData( int markerId, RegionMarkerData.JsonSchema markerNode )
		: base( markerId, markerNode.dependsOnMarkerId, markerNode.oneTimeMapSequence ) {
		LevelId = markerNode.levelId;
		DisplayNumber = markerNode.displayNumber;
		TriggersFlyByNotification = markerNode.triggerFlyByNotification;
		ExtraMarkerPrefab = markerNode.extraMarkerPrefab;
		// A null name means there is no sequence and maps to NONE_SEQUENCE. A name that Enum.Parse
		// rejects (the match is case-sensitive) is logged, and construction carries on without
		// throwing.
		if ( markerNode.oneTimeLevelSequence != null ) {
			try {
				OneTimeLevelSequenceId =
					( SequenceEvent.PrefabEnum )Enum.Parse( typeof( SequenceEvent.PrefabEnum ),
						markerNode.oneTimeLevelSequence );
			}
			catch ( ArgumentException ) {
				DebugLog.LogError( markerNode.oneTimeLevelSequence + " is not a member of SequenceEvent.PrefabEnum." );
			}
		}
		else {
			OneTimeLevelSequenceId = SequenceEvent.PrefabEnum.NONE_SEQUENCE;
		}

		// Uses the same null and unknown-name handling as the one-time level sequence above.
		if ( markerNode.onWinMapSequence != null ) {
			try {
				OnWinMapSequenceId =
					( SequenceEvent.PrefabEnum )Enum.Parse( typeof( SequenceEvent.PrefabEnum ),
						markerNode.onWinMapSequence );
			}
			catch ( ArgumentException ) {
				DebugLog.LogError( markerNode.onWinMapSequence + " is not a member of SequenceEvent.PrefabEnum." );
			}
		}
		else {
			OnWinMapSequenceId = SequenceEvent.PrefabEnum.NONE_SEQUENCE;
		}
	}
}
