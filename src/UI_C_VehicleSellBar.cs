/*
 * Fills the bar's name, picture, tinted mask, price and time from the static vehicle and the
 * slot's values. Once ShowroomController's worker for the sale is handed in, the bar redraws the
 * time every frame from that shared worker, whose countdown ShowroomController.Update advances.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One vehicle of the showroom list: its picture, asking price and sale time, counting down while
/// the sale runs.
/// </summary>
public class UI_C_VehicleSellBar : MonoBehaviour
{
    public Text txt_VehicleName;
    public Image img_VehicleImage;
    public Image img_VehicleMask;
    public Text txt_SellPrice;
    public Text txt_SellTime;
    public Button btn_VehicleSettings;

    ShowroomSellWorker SellWorker;

    public void setVehicleSellBar(int VID, int ColorID, StaticVehicle SV, float SellPrice, float SecondsToSell, float SecondsToSellLeft, int Quality, string QualityName)
    {
        txt_VehicleName.text = SV.VehicleModelName;
        img_VehicleImage.sprite = SV.getVehicleImage();
        SV.updateVehicleMask(img_VehicleMask, ColorID, 0);
        txt_SellPrice.text = "$ " + SellPrice.ToString("N0");
        // A sale that has not started shows the full time. Example: 0 left and 5400 to sell shows
        // "1:30:00".
        txt_SellTime.text = GameSettings.getFormattedSeconds((int)(SecondsToSellLeft > 0 ? SecondsToSellLeft : SecondsToSell));

        // Clearing first keeps a reused bar from also raising the event for a vehicle it showed
        // before.
        btn_VehicleSettings.onClick.RemoveAllListeners();
        btn_VehicleSettings.onClick.AddListener(() => JaldeRexSingleton<ShowroomController>.Instance.On_ShowroomVehicleSettingsClicked(VID));
    }

    public void addShowroomSellWorker(ShowroomSellWorker Worker)
    {
        SellWorker = Worker;
    }

    void Update()
    {
        if (SellWorker != null)
        {
            // The cast truncates, so 59.9 seconds shows as "0:59". Once the time drops below zero,
            // getFormattedSeconds shows "0:00".
            txt_SellTime.text = GameSettings.getFormattedSeconds((int)SellWorker.SecondsToSellLeft);
        }
    }
}
