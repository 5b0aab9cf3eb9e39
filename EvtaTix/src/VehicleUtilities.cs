using EvtaTix.Store;
using UnityEngine;

/// <summary>
/// Look-ups of a vehicle by its item id: its art, its name, whether the player owns it and rides
/// it.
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
	/// The vehicle's name, from its content entry.
	/// </summary>
	public static string GetLocalizedName(string vehicleId)
	{
		return SingletonGameObject<ContentManager>.Instance.GetLocalizedName(vehicleId);
	}

	/// <summary>
	/// The vehicle's full picture, content key "&lt;vehicle id&gt;".
	/// </summary>
	public static Sprite GetSprite(string vehicleId)
	{
		return SingletonGameObject<ContentManager>.Instance.GetSprite(vehicleId);
	}

	public static bool IsOwned(string vehicleId)
	{
		return GameStoreData.Instance.GetItemBalance(vehicleId) > 0;
	}

	public static bool IsEquipped(string vehicleId)
	{
		return SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerProfile.EquippedVehicle == vehicleId;
	}
}
