/*
 * Holds Inspector references for a repair panel, its scroll content and a bar prefab.
 */
using UnityEngine;

public class UI_C_VehicleOnRampPanel_Repair : MonoBehaviour
{
    public GameObject Repair_Panel;
    public GameObject Repair_ScrollView;
    public Transform Repair_ScrollView_Content;

    public GameObject prefab_RepairBar_VehiclePart;
}
