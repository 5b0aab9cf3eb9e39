/*
 * Loads versioned game data sets, keyed by integer id, for a subclass that supplies the names,
 * paths and parsing. LoadLatestData fetches a remote hashes file that maps each id to a version
 * hash. Each id is then taken from the bundled Resources file if its hash matches, or from the
 * on-disk cache if that hash matches. Otherwise it is queued as pending and fetched remotely,
 * trying the experiment-suffixed file first. Loaded text waits in _rawDataById and is parsed only
 * on the first GetDataById. HandleDataLoaded fires once no ids are pending, so SetExperiment must
 * be called before loading to affect which files are used.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using EvtaTix;
using EvtaTix.LocalDataCache;
using EvtaTix.TransactionServer;
using EvtaTix.Utilities;
using UnityEngine;
using System.Security.Cryptography;
using System.IO;

public abstract class VersionableDataManager<DataType> where DataType : IVersionableData, new() {
	protected bool VerboseLog = false;

	private string DataTypeName {
		get { return typeof(DataType).Name; }
	}

	protected void DebugLogIfVerbose(string log) {
		if (VerboseLog)
			DebugLog.Log(log);
	}

	/// <summary>
	/// Returning false, or leaving the object null, makes ParseData log an error and give back
	/// default(DataType) without storing it.
	/// </summary>
	protected abstract bool ParseDataIntoObject(string data, ref DataType dataObjectToFill);
	/// <summary>
	/// Invoked from CheckAllDataLoaded each time it runs and finds no pending ids.
	/// </summary>
	protected abstract void HandleDataLoaded();

	protected abstract string GetDataName();

	protected abstract string GetDataPath();

	// Loaded data
	Dictionary<int, DataType> _dataById = new Dictionary<int, DataType>();

	// Raw byte line data (as read from cache or TS)
	private class CachedFileJsonSchema {
		public string version;
		public string data;
	}

	/// <summary>
	/// An id holds an entry here until GetDataById parses it, then moves to _dataById, so it
	/// normally sits in only one of the two maps.
	/// </summary>
	private Dictionary<int, CachedFileJsonSchema> _rawDataById = new Dictionary<int, CachedFileJsonSchema>();
	// Raw pending data
	Dictionary<int, string> _pendingDataVersionById = new Dictionary<int, string>();
	// experiment key for this data
	Dictionary<int, string> _experimentSuffixById = new Dictionary<int, string>();

	protected VersionableDataManager() {
	}

	/// <summary>
	/// Clears loaded, raw and pending data but keeps the experiment suffixes, so experiments set
	/// earlier still shape the file names used in this load.
	/// </summary>
	public void LoadLatestData() {
		_dataById = new Dictionary<int, DataType>();
		_rawDataById = new Dictionary<int, CachedFileJsonSchema>();
		_pendingDataVersionById = new Dictionary<int, string>();
		FetchRemoteVersionData();
	}

	public void SetExperiment(int id, string experiment) {
		DebugLogIfVerbose("SetExperiment " + DataTypeName + ":" + id + ":" + experiment);
		// The suffix is stored with a leading underscore. SetExperiment(3, "B") stores "_B", so
		// the data file for id 3 becomes the base name followed by "3_B".
		_experimentSuffixById[id] = "_" + experiment;
	}

	private string GetExperimentSuffixForID(int id) {
		if (_experimentSuffixById == null) {
			DebugLog.LogError("Experiment data should be fetched before getting suffix");
			return string.Empty;
		}

		if (_experimentSuffixById.ContainsKey(id)) {
			DebugLogIfVerbose("Found experiment for id: " + DataTypeName + " " + id + _experimentSuffixById[id]);
			return _experimentSuffixById[id];
		}

		return string.Empty;
	}

	// Used to check for non-bundled, newest version data
	protected void FetchRemoteVersionData() {
		GameDataTransactionManager.Instance.FetchRemoteFile(GetVersionDataFilename(), FileExtension, OnVersionDataLoaded);
	}

	private string CalculateMD5ForFile(string filePath) {
		using (MD5 md5 = MD5.Create()) {
			using (FileStream stream = File.OpenRead(filePath)) {
				return Convert.ToBase64String(md5.ComputeHash(stream));
			}
		}
	}

	// Get Data

	public DataType GetDataById(int dataId) {
		DataType dataObj = default(DataType);

		// Parsing is lazy: the first request for an id parses its raw text, and later requests are
		// served from _dataById.
		if (!_dataById.TryGetValue(dataId, out dataObj)) {
			CachedFileJsonSchema cachedFileJsonSchema;
			if (_rawDataById.TryGetValue(dataId, out cachedFileJsonSchema)) {
				dataObj = ParseData(dataId, cachedFileJsonSchema.version, cachedFileJsonSchema.data);
				_rawDataById.Remove(dataId);
			}
		}

		// Null here means the id was never loaded or its parse failed; a failed parse has already
		// removed the raw entry, so it is not retried.
		if (dataObj == null)
			DebugLog.LogError("Attempting to get inexistent data with id: " + DataTypeName + " " + dataId);

		return dataObj;
	}

	/// <summary>
	/// Only parsed ids count, so an id that is loaded but not yet requested through GetDataById
	/// reports false.
	/// </summary>
	public bool DataExists(int dataId) {
		return _dataById.ContainsKey(dataId);
	}

	public List<int> GetAllDataIds() {
		return new List<int>(_dataById.Keys);
	}

	public List<int> GetAllRawDataIds() {
		return new List<int>(_rawDataById.Keys);
	}

	public int GetDataCount() {
		return _dataById.Count;
	}

	void OnVersionDataLoaded(EvtaTix.TransactionServer.TransactionResult result) {
		if (!result.Successful) {
			DebugLog.LogError("Error fetching remote version data: " + GetVersionDataFilename() + " error: " + result.ToString());
			// Stops without loading anything, so pending stays empty but HandleDataLoaded is not
			// called.
			Events.Instance.Raise(new TransactionErrorEvent(result.ToString()));
			return;
		}

		ParseVersionData(result.Data);
	}

	// Iterate thru json file counts and version ids. For each, request the raw file data
	void ParseVersionData(string inputJson) {
		if (string.IsNullOrEmpty(inputJson)) {
			DebugLog.LogError("Empty version data");
			return;
		}

		DebugLogIfVerbose("Received Version Data: " + inputJson);

		// The hashes file maps each data id to its current version hash.
		var serverVersionHashesById = JsonConvert.DeserializeObject<Dictionary<int, string>>(inputJson);

		var bundledVersionFile = Resources.Load(GetBundledVersionDataFilename()) as TextAsset;
		if (bundledVersionFile == null) {
			DebugLog.LogError("Could not check bundled version file: " + GetBundledVersionDataFilename());
			return;
		}

		var bundledVersionHashesById = JsonConvert.DeserializeObject<Dictionary<int, string>>(bundledVersionFile.text);

		// In the editor the bundled hash list stands in for the server's, so every listed id
		// matches its bundled hash.
		if (Application.isEditor) {
			serverVersionHashesById = bundledVersionHashesById;
		}

		foreach (var versionByIdKv in serverVersionHashesById) {
			var dataId = versionByIdKv.Key;
			var serverVersionHash = versionByIdKv.Value;
			// check bundled data if it has an older version
			var bundleVersionHash = string.Empty;
			// An id missing from the bundle keeps an empty hash, so it skips the bundle and goes
			// to the cache check.
			if (bundledVersionHashesById.ContainsKey(versionByIdKv.Key)) {
				bundleVersionHash = bundledVersionHashesById[versionByIdKv.Key];
			}

			//If version has not changed use bundled data
			if (bundleVersionHash == serverVersionHash) {
				// The bundled file name carries the experiment suffix, so a bundled copy is used
				// only if one exists for the current experiment. If none is found, the code falls
				// through to the cache.
				var bundledDataResource = Resources.Load(GetBundledDataFilename(dataId)) as TextAsset;
				if (bundledDataResource != null) {
					DebugLogIfVerbose(DataTypeName + " found local bundled file for versionable Id " + dataId + " " + bundleVersionHash);
					OnDataLoaded(dataId, bundledDataResource.text, bundleVersionHash, false);
					continue;
				}
			}

			DebugLogIfVerbose(DataTypeName + " bundled version does not exist or too old " + dataId + " " + bundleVersionHash);
			//Check Cache
			var cachedDataStr = FileStorage.TryGetCachedData(GetCachedDataFilename(dataId));
			if (!string.IsNullOrEmpty(cachedDataStr)) {
				DebugLogIfVerbose(DataTypeName + " Found local cache for data Id " + dataId);

				// A cache file is the JSON form of CachedFileJsonSchema, holding the version hash
				// next to the data text.
				var cachedDataJsonSchema = JsonConvert.DeserializeObject<CachedFileJsonSchema>(cachedDataStr);

				var cachedVersionHash = cachedDataJsonSchema.version;

				if (cachedVersionHash == serverVersionHash) {
					OnDataLoaded(dataId, cachedDataJsonSchema.data, cachedVersionHash, false);
					continue;
				}
				else {
					DebugLogIfVerbose(DataTypeName + " data cached is old version. Remote fetch versionable data with id: " + dataId + " cachedVersion: " +
									  cachedVersionHash + " newVersion: " + serverVersionHash);
				}
			}
			else {
				DebugLogIfVerbose("Not found cached file: " + GetCachedDataFilename(dataId));
			}

			// No bundled or cache - will need to fetch remote
			_pendingDataVersionById[dataId] = serverVersionHash;
		}

		// The keys are copied first because each finished fetch removes its id from
		// _pendingDataVersionById.
		var pendingDataIds = new List<int>(_pendingDataVersionById.Keys);
		for (int i = 0; i < pendingDataIds.Count; i++) {
			var dataId = pendingDataIds[i];
			// dataId and requestedVersion are locals of this pass, so each callback keeps its own
			// id and version.
			string requestedVersion = _pendingDataVersionById[dataId];
			// Because it is not cached, it will try to fetch the experiment if there is one
			var filenameForCurrentExperiment = GetDataFilenameForCurrentExperiment(dataId);
			DebugLogIfVerbose("Requesting data:" + filenameForCurrentExperiment + " " + requestedVersion);
			GameDataTransactionManager.Instance.FetchRemoteFile(filenameForCurrentExperiment, FileExtension,
				(transactionResult) => OnDataLoaded(dataId, requestedVersion, transactionResult));
		}

		//incase we're not fetching any remote files
		CheckAllDataLoaded();
	}

	void OnDataLoaded(int requestedId, string requestedVersion, EvtaTix.TransactionServer.TransactionResult result, bool isFallback = false) {
		if (!result.Successful) {
			// Experiment is likely not uploaded for this platform. We fall back to non-experiment file
			if (result.StatusCode == 403 && !isFallback && _experimentSuffixById.ContainsKey(requestedId)) {
				var filename = GetDataFilename(requestedId); //fallback to data without experiment
				GameDataTransactionManager.Instance.FetchRemoteFile(filename, FileExtension, (transactionResult) => OnDataLoaded(requestedId, requestedVersion, transactionResult, true));
			}
			else {
				DebugLog.LogError("Error fetching versionable data: " + requestedId + " " + result.StatusCode + " " + result.Data);
				Events.Instance.Raise(new TransactionErrorEvent());
			}

			return;
		}

		DebugLogIfVerbose("Data loaded:" + DataTypeName + " " + result.StatusCode + " " + requestedId + " " + requestedVersion + " exp:" +
						  GetExperimentSuffixForID(requestedId) + " " + result.Data);
		// Remotely fetched text is saved to the cache with the version requested from the hashes
		// file.
		OnDataLoaded(requestedId, result.Data, requestedVersion, true);
		CheckAllDataLoaded();
	}

	void OnDataLoaded(int dataId, string jsonInput, string requestedDataVersion, bool saveToCache) {
		// The id leaves the pending set even when the text is empty, so an empty file still counts
		// as finished for CheckAllDataLoaded.
		if (_pendingDataVersionById.ContainsKey(dataId)) {
			_pendingDataVersionById.Remove(dataId);
		}

		if (string.IsNullOrEmpty(jsonInput)) {
			DebugLog.LogWarning("Empty versionable data: " + dataId);
			return;
		}

		var versionToUse = requestedDataVersion;

		// New data loaded (or using version passed) so we need to cache it
		var data = new CachedFileJsonSchema();
	
		data.version = versionToUse;
		data.data = jsonInput;

		if (_rawDataById.ContainsKey(dataId)) {
			DebugLog.LogWarning("Duplicate registering of data: " + dataId + " " + GetDataName());
		}

		// A duplicate id replaces the earlier raw entry after the warning.
		_rawDataById[dataId] = data;
		// Bundle and cache loads pass saveToCache false, so only remote data with a non-empty
		// version is written to disk.
		if (!string.IsNullOrEmpty(versionToUse) && saveToCache) {
			var dataToSave = JsonConvert.SerializeObject(data);
			DebugLogIfVerbose("Saving cached data to file: " + GetCachedDataFilename(dataId) + " " + dataToSave);
			//new data received
			FileStorage.SaveDataToCache(GetCachedDataFilename(dataId), dataToSave);
		}
	}

	DataType ParseData(int dataId, string version, string jsonInput) {
		DebugLogIfVerbose(DataTypeName + " processing versionable:version " + dataId + ":" + version + " " + jsonInput);

		// DataId and Version are set before ParseDataIntoObject runs, so the subclass can read
		// them while parsing.
		DataType dataObj = new DataType();
		dataObj.DataId = dataId;
		dataObj.Version = version;
		bool parseSuccessful = ParseDataIntoObject(jsonInput, ref dataObj);
		if (!parseSuccessful || dataObj == null) {
			DebugLog.LogError("Failed to parse data object: " + dataId + " " + GetDataName() + " " + jsonInput);
			dataObj = default(DataType);
			return dataObj;
		}

		_dataById[dataId] = dataObj;
		return dataObj;
	}

	void CheckAllDataLoaded() {
		var allReady = _pendingDataVersionById.Count == 0;
		if (allReady) {
			//dispatch loaded
			HandleDataLoaded();
		}
	}


	// Filename generation

	protected string GetDataFilenameBase() {
		return GetDataPath() + GetDataName();
	}

	protected string GetCacheDataFilenameBase() {
		// Cache files live under this folder inside the persistent data path, apart from the
		// remote and Resources paths built by GetDataFilenameBase.
		return "/GameCaching/" + GetDataName();
	}

	protected string GetVersionDataFilename() {
		// For a path "Data/" and name "Levels" this gives "Data/LevelsHashes". The same name is
		// used for the remote fetch and for the Resources lookup.
		return GetDataFilenameBase() + VersionFileSuffix;
	}

	protected string GetBundledVersionDataFilename() {
		return GetVersionDataFilename();
	}

	protected string GetDataFilename(int dataId) {
		return GetDataFilenameBase() + dataId;
	}

	protected string GetDataFilenameForCurrentExperiment(int dataId) {
		return GetDataFilename(dataId) + GetExperimentSuffixForID(dataId);
	}

	protected string GetBundledDataFilename(int dataId) {
		return GetDataFilenameForCurrentExperiment(dataId);
	}

	string GetCachedDataFilename(int dataId) {
		// For id 5 with experiment "B" this is the persistent data path, then "/GameCaching/", the
		// data name, "5_B" and ".bytes". Each experiment therefore gets its own cache file.
		return Application.persistentDataPath + GetCacheDataFilenameBase() + dataId + GetExperimentSuffixForID(dataId) + "." + FileExtension;
	}

	string FileExtension {
		get { return "bytes"; }
	}

	string VersionFileSuffix {
		get { return "Hashes"; }
	}
}
