using EvtaTix.Store;
using I2.Loc;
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

	public static Sprite GetSprite(string vehicleId)
	{
		return SingletonGameObject<ContentManager>.Instance.GetSprite(vehicleId);
	}

	/// <summary>
	/// Term "Vehicle_&lt;vehicle id&gt;_Name".
	/// </summary>
	public static string GetLocalizedName(string vehicleId)
	{
		return ScriptLocalization.Get("Vehicle_" + vehicleId + "_Name");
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
