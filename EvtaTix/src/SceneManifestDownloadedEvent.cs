/// <summary>
/// Raised once the manifest of a region's map scene has been downloaded.
/// </summary>
public class SceneManifestDownloadedEvent : GameEvent {
	public SceneManifestDownloadedEvent(int regionId) {
		RegionId = regionId;
	}

	public int RegionId { get; set; }
}
