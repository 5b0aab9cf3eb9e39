/// <summary>
/// Groups data-change events. Some are payload-free signals; others carry the id of the changed
/// item, set through their constructor.
/// </summary>
public class RegionDataUpdatedEvent : GameEvent
{
}

public class RegionDataHighestUnlockRegionEvent : GameEvent
{
    public RegionDataHighestUnlockRegionEvent(int regionId)
    {
        HighestUnlockedRegionID = regionId;
    }

    public int HighestUnlockedRegionID  { get; set; }
}

public class LevelDataUpdatedEvent : GameEvent
{
}

public class LeaderboardUpdatedEvent : GameEvent
{
    public LeaderboardUpdatedEvent(int levelId)
    {
        LevelId = levelId;
    }

    /// <summary>
    /// The setter is private, so the level id is fixed once the event is constructed.
    /// </summary>
    public int LevelId { get; private set; }
}

public class GeneratorUpdatedEvent : GameEvent
{
    public GeneratorUpdatedEvent(string generatorId)
    {
        GeneratorId = generatorId;
    }

    public string GeneratorId { get; private set; }
}

public class QuestDataUpdatedEvent : GameEvent
{
}

public class QuestCompletedEvent : GameEvent
{
    public QuestCompletedEvent(string questId)
    {
        this.QuestID = questId;
    }

    public string QuestID { get; set; }
}

/// <summary>
/// Has only the default constructor, so QuestID must be set with an object initializer and stays
/// null otherwise.
/// </summary>
public class QuestClaimedEvent : GameEvent
{

    public string QuestID { get; set; }
}

public class BuildableBuiltEvent : GameEvent
{
    /// <summary>
    /// Region comes first, then marker; swapping the two ints still compiles.
    /// </summary>
    public BuildableBuiltEvent(int region, int marker)
    {
        RegionID = region;
        MarkerID = marker;
    }

    public int RegionID { get; set; }

    public int MarkerID { get; set; }
}
