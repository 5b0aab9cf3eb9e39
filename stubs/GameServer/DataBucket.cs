// Stand-in for the game's server and data bucket: the bucket's files, read from the game's Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace EvtaTix.GameServer
{
	/// <summary>
	/// Serves the files under the remote folders of the Resources dir (Regions/), as the client asks
	/// for them: "Regions/Region3.bytes" is the file Regions/Region3 with any text-asset extension
	/// (.bytes, .json, .txt, .csv; the game's bundled copies are loaded by name without extension).
	/// "&lt;folder&gt;/&lt;Name&gt;Hashes" is never read from disk: it is computed from the files served at
	/// that moment, {"&lt;id&gt;":"&lt;hash&gt;"} for each "&lt;Name&gt;&lt;id&gt;" (experiment files
	/// "&lt;Name&gt;&lt;id&gt;_&lt;exp&gt;" are served but not listed), where the hash is the Base64 of the MD5 of
	/// the file's bytes, as VersionableDataManager.CalculateMD5ForFile computes it. Replace changes
	/// what is served (in memory only; the folder on disk is never written).
	/// </summary>
	public sealed class DataBucket
	{
		public static readonly string[] TextExtensions = { ".bytes", ".json", ".txt", ".csv" };
		private const string HashesSuffix = "Hashes";

		/// <summary>Top folders of Resources that the game fetches remotely.</summary>
		public readonly List<string> Folders = new List<string> { "Regions" };

		private readonly string _root;
		private readonly Dictionary<string, byte[]> _replaced = new Dictionary<string, byte[]>(StringComparer.Ordinal);

		public DataBucket(string resourcesDir)
		{
			_root = Path.GetFullPath(resourcesDir);
		}

		public string Root => _root;

		/// <summary>"Regions/Region3.bytes" -> "Regions/Region3"; null when the name is not in the bucket's folders.</summary>
		public string ToKey(string file)
		{
			var segments = file.Split('/');
			if (segments.Length < 2 || !Folders.Contains(segments[0]))
				return null;
			return file.Substring(0, file.Length - Path.GetExtension(file).Length);
		}

		public static bool IsHashesKey(string key) => key.EndsWith(HashesSuffix, StringComparison.Ordinal);

		/// <summary>The content served for this key, or null when the bucket has no such object.</summary>
		public byte[] Read(string key)
		{
			if (IsHashesKey(key))
				return System.Text.Encoding.UTF8.GetBytes(ComputeHashes(key));
			if (_replaced.TryGetValue(key, out var content))
				return content;
			var path = FindOnDisk(key);
			return path == null ? null : File.ReadAllBytes(path);
		}

		public void Replace(string key, byte[] content)
		{
			_replaced[key] = content;
		}

		public static string Hash(byte[] content)
		{
			using (var md5 = MD5.Create())
			{
				return Convert.ToBase64String(md5.ComputeHash(content));
			}
		}

		/// <summary>JSON {"id":"hash"} of every "&lt;Name&gt;&lt;id&gt;" served beside the hashes key, ids ascending.</summary>
		public string ComputeHashes(string hashesKey)
		{
			var baseKey = hashesKey.Substring(0, hashesKey.Length - HashesSuffix.Length);
			var folder = baseKey.Substring(0, baseKey.LastIndexOf('/') + 1);
			var pattern = new Regex("^" + Regex.Escape(baseKey) + "([0-9]+)$");
			var hashes = new SortedDictionary<int, string>();
			foreach (var key in ServedKeys(folder))
			{
				var m = pattern.Match(key);
				if (!m.Success || !int.TryParse(m.Groups[1].Value, out var id))
					continue;
				hashes[id] = Hash(Read(key));
			}
			return JsonConvert.SerializeObject(hashes.ToDictionary(kv => kv.Key.ToString(), kv => kv.Value));
		}

		/// <summary>Keys of the objects served directly in the folder (e.g. "Regions/").</summary>
		public IEnumerable<string> ServedKeys(string folder)
		{
			var keys = new HashSet<string>(StringComparer.Ordinal);
			var dir = Path.Combine(_root, folder);
			if (Directory.Exists(dir))
			{
				foreach (var path in Directory.GetFiles(dir))
				{
					if (TextExtensions.Contains(Path.GetExtension(path).ToLowerInvariant()))
						keys.Add(folder + Path.GetFileNameWithoutExtension(path));
				}
			}
			foreach (var key in _replaced.Keys)
			{
				if (key.StartsWith(folder, StringComparison.Ordinal) && key.IndexOf('/', folder.Length) < 0)
					keys.Add(key);
			}
			keys.RemoveWhere(IsHashesKey);
			return keys.OrderBy(k => k, StringComparer.Ordinal).ToList();
		}

		private string FindOnDisk(string key)
		{
			foreach (var ext in TextExtensions)
			{
				var path = Path.Combine(_root, key + ext);
				if (File.Exists(path))
					return path;
			}
			return null;
		}
	}
}
