/*
 * Shows one vehicle entry with its image, localized name and an equipped, locked or price-tag
 * state, and equips the vehicle on click unless it is marked purchasable. Init(vehicleId) sets the
 * state and subscribes to player profile updates, each of which rebuilds it; OnDestroy
 * unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class VehicleItemComponent : ComponentController
{
    [SerializeField]
    private Image _vehicleImage;

    [SerializeField]
    private Text _vehicleName;

    [SerializeField]
    private GameObject _vehicleEquippedObj;

    [SerializeField]
    private GameObject _vehicleLocked;

    [SerializeField]
    private GameObject _vehiclePriceTagObj;

    [SerializeField]
    private Text _vehiclePrice;

    [SerializeField]
    private Button _btn;

    private bool _isPurchasable;
    private string _vehicleId;

    public string VehicleId { get { return _vehicleId; } }

    /// <summary>
    /// Left empty because setup needs a vehicle id, which the other overload supplies.
    /// </summary>
    public override void Init()
    {
    }

    public void Init(string vehicleId)
    {
        _vehicleId = vehicleId;
        SetState();
        // Each profile update re-runs SetState on this item until it is destroyed.
        Events.Instance.AddListener<PlayerProfileUpdatedEvent>(OnPlayerProfileUpdated);
    }

    /// <summary>
    /// Items marked purchasable ignore clicks; otherwise the vehicle is equipped through the
    /// persistence manager.
    /// </summary>
    public void OnClick()
    {
        if (_isPurchasable)
        {
            return;
        }

        SingletonGameObject<PlayerPersistenceManager>.Instance.EquipVehicle(_vehicleId);
    }

    private void SetState()
    {
        // Clears every indicator first, so a rebuild after a profile update keeps nothing from the
        // previous state. An owned but unequipped vehicle keeps this default, with the button
        // enabled and no indicator shown.
        ResetComponent();

        _vehicleImage.sprite = VehicleUtilities.GetSprite(_vehicleId);
        _vehicleName.text = VehicleUtilities.GetLocalizedName(_vehicleId);

        bool isOwned = VehicleUtilities.IsOwned(_vehicleId);
        bool isEquipped = VehicleUtilities.IsEquipped(_vehicleId);
        string price = null;

        // Owned && Equipped
        // Owned && !Equipped
        // !Owned && Price != null
        // !Owned && Price == null

        if (isOwned && !isEquipped)
        {
            // Vehicle is purchased but not equipped
            return;
        }
        else if (isOwned && isEquipped)
        {
            // Vehicle is equipped
            _btn.interactable = false;
            _vehicleEquippedObj.SetActive(true);
        }
        else if (!isOwned && price == null)
        {
            // Vehicle cannot be purchased by the app
            _btn.interactable = false;
            _vehicleLocked.SetActive(true);
        }
        else if (!isOwned && price != null)
        {
            // Vehicle is purchasable
            _vehiclePriceTagObj.SetActive(true);
            _vehiclePrice.text = price;
            _isPurchasable = true;
        }
    }

    private void OnPlayerProfileUpdated(PlayerProfileUpdatedEvent evt)
    {
        SetState();
    }

    private void ResetComponent()
    {
        _btn.interactable = true;
        _vehicleEquippedObj.SetActive(false);
        _vehiclePriceTagObj.SetActive(false);
        _vehicleLocked.SetActive(false);
        _isPurchasable = false;
    }

    private void OnDestroy()
    {
        Events.Instance.RemoveListener<PlayerProfileUpdatedEvent>(OnPlayerProfileUpdated);
    }
}
