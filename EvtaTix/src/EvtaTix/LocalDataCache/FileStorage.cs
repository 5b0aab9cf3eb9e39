using System;
using System.IO;
using EvtaTix.Utilities;
using UnityEngine;

namespace EvtaTix.LocalDataCache
{
	/// <summary>
	/// Text files kept on the device. A relative name is taken under Application.persistentDataPath;
	/// VersionableDataManager already passes full paths below it.
	/// </summary>
	public static class FileStorage
	{
		/// <summary>
		/// The file's text, or null when there is none or it cannot be read.
		/// </summary>
		public static string TryGetCachedData(string name)
		{
			string path = GetPath(name);
			if (!File.Exists(path))
			{
				return null;
			}

			try
			{
				return File.ReadAllText(path);
			}
			catch (Exception e)
			{
				DebugLog.LogWarning("Could not read cached file " + path + ": " + e.Message);
				return null;
			}
		}

		/// <summary>
		/// Writes the text in place of any earlier file, creating the folder if needed.
		/// </summary>
		public static void SaveDataToCache(string name, string data)
		{
			string path = GetPath(name);
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, data);
			}
			catch (Exception e)
			{
				DebugLog.LogError("Could not write cached file " + path + ": " + e.Message);
			}
		}

		private static string GetPath(string name)
		{
			return Path.IsPathRooted(name) ? name : Path.Combine(Application.persistentDataPath, name);
		}
	}
}
