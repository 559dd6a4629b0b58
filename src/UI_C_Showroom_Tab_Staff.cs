/*
 * A Unity component whose staff list update method has an empty body.
 */
using UnityEngine;

public class UI_C_Showroom_Tab_Staff : MonoBehaviour
{
    public void UpdateStaffList()
    {

    }
}
