using UnityEngine;

/// <summary>
/// Look-ups of a vehicle's art by its item id.
/// </summary>
public static class VehicleUtilities
{
	/// <summary>
	/// The small picture of the vehicle, content key "&lt;vehicle id&gt;_ICON".
	/// </summary>
	public static Sprite GetIcon(string vehicleId)
	{
		return SingletonGameObject<ContentManager>.Instance.GetSprite(vehicleId + "_ICON");
	}

	/// <summary>
	/// The vehicle's full picture, content key "&lt;vehicle id&gt;".
	/// </summary>
	public static Sprite GetSprite(string vehicleId)
	{
		return SingletonGameObject<ContentManager>.Instance.GetSprite(vehicleId);
	}
}
