using UnityEngine;

/// <summary>
/// The indicator that a tutorial step shows over the HUD; its banner, message and arrow are the
/// HUDIndicatorComponent of its object.
/// </summary>
[RequireComponent(typeof(HUDIndicatorComponent))]
public class HUDIndicatorController : MonoBehaviour
{
}
