/*
 * A Unity component whose staff upgrade bar update has an empty body.
 */
using UnityEngine;

public class UI_C_Showroom_UpgradeSpace_Staff : MonoBehaviour
{
    public void UpdateUpgradeBar()
    {

    }
}
