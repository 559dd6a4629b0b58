using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The institute building in the town: a click on it opens the institute.
/// </summary>
public class UI_Institute : MonoBehaviour
{
    public Button BuildingButton;

    void Awake()
    {
        BuildingButton.onClick.AddListener(() => JaldeRexSingleton<InstituteController>.Instance.On_InstituteClicked());
    }
}
