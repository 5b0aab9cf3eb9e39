/*
 * Defines the shared base for region markers and the single JSON schema that every marker kind is
 * read from. Parse turns a string id and a schema entry into a level, buildable or exit marker.
 * The base constructor stores the id and dependency and resolves the one-time map sequence name to
 * a SequenceEvent.PrefabEnum value.
 */
using System;
using System.Collections.Generic;
using EvtaTix.Utilities;

public abstract class RegionMarkerData {
	public enum Type {
		LevelMarker,
		BuildableMarker,
		ExitMarker
	}

	public int MarkerId { get; private set; }
	public int Order { get; set; }
	public int DependsOnMarkerId { get; private set; }
	public string ExtraMarkerPrefab { get; protected set; }
	public SequenceEvent.PrefabEnum OneTimeMapSequenceId { get; private set; }

	/// <summary>
	/// The constructor creates this list empty.
	/// </summary>
	public List<RegionMarkerData> DependentMarkers { get; private set; }

	/// <summary>
	/// One flat schema serves all marker kinds. Parse treats a zero levelId or targetRegionId, and
	/// a null or empty buildableItemName, as absent.
	/// </summary>
	public class JsonSchema {
		public string localizedNameKey;
		public string localizedDescriptionKey;
		public string localizedUnBuiltDescriptionKey;
		public int levelId;
		public string buildableItemName;
		public int targetRegionId;
		public int dependsOnMarkerId;
		public string oneTimeMapSequence;
		public string oneTimeLevelSequence;
		public int displayNumber;
		public bool triggerFlyByNotification;
		public bool isLastInMap;
		public string extraMarkerPrefab;
		public string onWinMapSequence;
	}

	protected RegionMarkerData( int markerId, int dependsOnMarkerId, string oneTimeMapSequenceName ) {
		MarkerId = markerId;
		DependsOnMarkerId = dependsOnMarkerId;

		// A null name means there is no map sequence. An unrecognized name is logged, and the
		// constructor continues without throwing.
		if ( oneTimeMapSequenceName != null ) {
			try {
				OneTimeMapSequenceId = ( SequenceEvent.PrefabEnum )Enum.Parse( typeof(SequenceEvent.PrefabEnum), oneTimeMapSequenceName );
			}
			catch ( ArgumentException ) {
				DebugLog.LogError( oneTimeMapSequenceName + " is not a member of SequenceEvent.PrefabEnum." );
			}
		}
		else {
			OneTimeMapSequenceId = SequenceEvent.PrefabEnum.NONE_SEQUENCE;
		}

		DependentMarkers = new List<RegionMarkerData>();
	}

	/// <summary>
	///  Parses data for region marker.  Must be a marker for either a level, a buildable or an exit (exclusively).
	/// </summary>
	/// <param name="_markerId"> ID for this marker within this region</param>
	/// <param name="markerNode"> JSON Node object for parsing out region marker data. </param>
	/// <returns> RegionMarkerData </returns>
	public static RegionMarkerData Parse( string _markerId, RegionMarkerData.JsonSchema markerNode ) {
		int markerId;
		// A non-numeric id is logged and yields null before the schema is examined.
		if ( !Int32.TryParse( _markerId, out markerId ) ) {
			DebugLog.LogError( "Error processing marker entry data: " + _markerId );
			return null;
		}
		
		string buildableItemName = markerNode.buildableItemName;
		int levelId = markerNode.levelId;
		int targetRegionId = markerNode.targetRegionId;


		// These two checks only log and do not stop the selection below. When all three fields are
		// absent, the method falls through to the final error and returns null.
		if ( levelId == 0 && string.IsNullOrEmpty( buildableItemName ) && targetRegionId == 0 ) {
			DebugLog.LogError( "Region marker must define one of either level or buildable, or be an exit marker" + markerId );
		}

		if ( levelId != 0 && !String.IsNullOrEmpty( buildableItemName ) ) {
			DebugLog.LogError( "Region marker must define either level or buildable (not both!) " + markerId );
		}

		// The first field that is set wins, in the order level, buildable, exit. For example,
		// levelId 4 with buildableItemName "Tower" logs the conflict but still returns a
		// LevelMarkerData. levelId 4 with targetRegionId 2 also returns a LevelMarkerData, and no
		// error is logged.
		if ( levelId != 0 ) {
			return new LevelMarkerData( markerId, markerNode );
		}

		if ( !string.IsNullOrEmpty( buildableItemName ) ) {
			return new BuildableMarkerData( markerId, markerNode );
		}

		if ( targetRegionId != 0 ) {
			return new ExitMarkerData( markerId, markerNode );
		}

		DebugLog.LogError( "Region marker data was of none of the supported types. Check syntax and required values " + markerId );
		return null;
	}
}
