using System;
using System.Collections.Generic;
using EvtaTix.TransactionServer;
using EvtaTix.Utilities;
using Newtonsoft.Json;

/// <summary>
/// Friends' scores per level id, best first, as the server last gave them; each fetch raises
/// LeaderboardUpdatedEvent for its level.
/// </summary>
public class LeaderboardManager
{
	public class LeaderboardElement
	{
		public string PlayerName;
		public int Score;
		// The friend's place on the level's leaderboard, from 1.
		public int Ordinal;
		public string FacebookId;
	}

	private readonly Dictionary<int, List<LeaderboardElement>> _leaderboard = new Dictionary<int, List<LeaderboardElement>>();

	public Dictionary<int, List<LeaderboardElement>> Leaderboard { get { return _leaderboard; } }

	/// <summary>
	/// onFetched runs once the server has answered, whether with the scores or not.
	/// </summary>
	public void FetchLeaderboard(int levelId, Action onFetched = null)
	{
		PlayerTransactionManager.Instance.FetchLeaderboard(levelId, (TransactionResult result) =>
		{
			if (result.Successful)
			{
				_leaderboard[levelId] = JsonConvert.DeserializeObject<List<LeaderboardElement>>(result.Data);
				Events.Instance.Raise(new LeaderboardUpdatedEvent(levelId));
			}
			else
			{
				DebugLog.LogWarning("Leaderboard of level " + levelId + " not fetched: " + result);
			}

			if (onFetched != null)
			{
				onFetched();
			}
		});
	}
}
