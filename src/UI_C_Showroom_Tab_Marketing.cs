/*
 * A Unity component whose marketing data update method has an empty body.
 */
using UnityEngine;

public class UI_C_Showroom_Tab_Marketing : MonoBehaviour
{
    public void UpdateMarketinData()
    {

    }
}
