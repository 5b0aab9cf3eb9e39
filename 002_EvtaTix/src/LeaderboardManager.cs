using System.Collections.Generic;

/// <summary>
/// Friends' scores per level id, best first.
/// </summary>
public class LeaderboardManager
{
	public class LeaderboardElement
	{
		public int Score;
		public string FacebookId;
	}

	private readonly Dictionary<int, List<LeaderboardElement>> _leaderboard = new Dictionary<int, List<LeaderboardElement>>();

	public Dictionary<int, List<LeaderboardElement>> Leaderboard { get { return _leaderboard; } }
}
