/// <summary>
/// Holds a level's maximum score and difficulty with an event id; values are set by the public
/// constructor, private setters block outside changes, and the parameterless constructor is
/// private.
/// </summary>
public class LevelScore {

    private LevelScore() {

    }

    public LevelScore(int levelId, int maxScore, int maxDifficulty, string eventId) {
        LevelId = levelId;
        MaxScore = maxScore;
        MaxDifficulty = maxDifficulty;
        EventId = eventId;
    }

    public int LevelId { get; private set; }

    public int MaxScore { get; private set; }

    public int MaxDifficulty { get; private set; }

    public string EventId { get; private set; }

}
