/// <summary>
/// The player's lives: how many are left, the extra lives a Life Lifter gives, and when the next
/// life comes, in the server's epoch milliseconds.
/// </summary>
public class PlayerLives
{
    public int CurrentNumLives { get; set; }

    public int LifeLifterLives { get; set; }

    public long NextLifeTimeMillis { get; set; }
}
