/*
 * Holds one Inspector reference to a vehicle showroom panel GameObject.
 */
using UnityEngine;

public class UI_C_VehicleOnRampPanel_SendToVehicleShowroom : MonoBehaviour
{
    public GameObject VehicleShowroom_Panel;
}
