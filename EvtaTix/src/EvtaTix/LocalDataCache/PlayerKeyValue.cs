using UnityEngine;

namespace EvtaTix.LocalDataCache
{
	/// <summary>
	/// String values kept per player on the device, stored in PlayerPrefs.
	/// </summary>
	public static class PlayerKeyValue
	{
		public enum Key
		{
			TutorialEventExpiration
		}

		public static bool HasDataForKey(Key key)
		{
			return PlayerPrefs.HasKey(key.ToString());
		}

		/// <summary>
		/// Null when nothing is stored under the key.
		/// </summary>
		public static string GetStringValue(Key key)
		{
			return GetStringValue(key.ToString());
		}

		public static string GetStringValue(string key)
		{
			return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : null;
		}

		public static void SetStringValue(Key key, string value)
		{
			SetStringValue(key.ToString(), value);
		}

		public static void SetStringValue(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
		}
	}
}
