/*
 * Holds a player's name, Facebook data, FTUE steps, login counters and equipped vehicle. The
 * constructor sets all of them, and UpdateLastLoginTime later refreshes the card number, login-day
 * count and last login time together.
 */
using System;
using System.Collections.Generic;

public class PlayerProfile {

	public PlayerProfile(string playerName, string facebookId, int currentCardNumber, int daysLoggedIn,
	                     long lastLoginTimeInMillis, string vehicle) {
		Name = playerName;

		FacebookId = facebookId;
		// Both lists start empty; callers fill them in place because the private setters stop the
		// reference being replaced.
		FacebookFriends = new List<string>();

		FTUESteps = new List<string>();
		
		CurrentCardNumber = currentCardNumber;
		DaysLoggedIn = daysLoggedIn;
		// A zero or negative millisecond value means no recorded login, so for example 0 yields
		// DateTime.MinValue rather than the epoch.
		if (lastLoginTimeInMillis > 0) {
			LastLoginTime = PlayerClockManager.DateTimeFromMillisFromEpoch(lastLoginTimeInMillis);
		} else {
			LastLoginTime = DateTime.MinValue;
		}

		EquippedVehicle = vehicle;
	}

	public string Name { get; set; }

	public string FacebookId { get; set; }
	public List<string> FacebookFriends { get; private set; }

	public List<string> FTUESteps { get; private set; }

	public int DaysLoggedIn { get; private set; }

	public int CurrentCardNumber { get; private set; }

	public DateTime LastLoginTime { get; private set; }
	public string EquippedVehicle { get; private set; }

	public void UpdateLastLoginTime(int currentCardNumber, int daysLoggedIn, long lastLoginTimeInMillis) {
		CurrentCardNumber = currentCardNumber;
		DaysLoggedIn = daysLoggedIn;

		LastLoginTime = PlayerClockManager.DateTimeFromMillisFromEpoch(lastLoginTimeInMillis);
	}

}
