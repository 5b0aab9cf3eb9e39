/// <summary>
/// Mutable holder pairing marker and level ids with a difficulty and three freely settable flags.
/// </summary>
public class LevelInfo
{
    public LevelInfo() { }

    public int MarkerId { get; set; }

    public int LevelId { get; set; }

    public int Difficulty { get; set; }

    public bool PlayTransitionOnLevelWin { get; set; }

    public bool PreviouslyCompleted { get; set; }

    public bool Success { get; set; }
}
