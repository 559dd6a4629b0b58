using UnityEngine;

namespace Recycling_Cents
{
    /// <summary>
    /// Events of the stockroom; the stockroom raises them through these raisers.
    /// </summary>
    public class StockroomController : MonoBehaviour
    {
        public delegate void StockroomAction();
        public delegate void StockroomIntAction(int VPID);

        public static event StockroomAction OnStockroomClicked;
        public static event StockroomIntAction OnVehiclePartSellClicked;

        public void On_StockroomClicked() { OnStockroomClicked?.Invoke(); }

        public void On_VehiclePartSellClicked(int VPID) { OnVehiclePartSellClicked?.Invoke(VPID); }
    }
}
