using UnityEngine;

/// <summary>
/// A ramp slot of the garage. The slot itself lies outside these scripts; here it is only the type
/// that GameController.OnRampVehicleClicked passes.
/// </summary>
public class UI_C_VehicleRampSlot : MonoBehaviour
{
}
