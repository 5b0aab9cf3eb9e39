/// <summary>
/// Data that VersionableDataManager loads per id; it sets both values before parsing the content.
/// </summary>
public interface IVersionableData {
	int DataId { get; set; }

	/// <summary>
	/// Hash of the file the data was parsed from, as listed in the hashes file.
	/// </summary>
	string Version { get; set; }
}
