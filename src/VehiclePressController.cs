using UnityEngine;

/// <summary>
/// Events of the vehicle press; the press itself raises them through these raisers.
/// </summary>
public class VehiclePressController : MonoBehaviour
{
    public delegate void VehiclePressAction();
    public delegate void VehiclePressIntAction(int VID);

    public static event VehiclePressAction OnVehiclePressClicked;
    public static event VehiclePressAction OnAddToQueeClicked;
    public static event VehiclePressIntAction OnVehiclePartAddedToQuee;

    public void On_VehiclePressClicked() { OnVehiclePressClicked?.Invoke(); }

    public void On_AddToQueeClicked() { OnAddToQueeClicked?.Invoke(); }

    public void On_VehiclePartAddedToQuee(int VID) { OnVehiclePartAddedToQuee?.Invoke(VID); }
}
