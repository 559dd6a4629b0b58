/*
 * Rebuilds the showroom's vehicle sell list for the selected company each time UpdateVehicleList
 * runs. It clears the bars already in the container, queries the company's showroom slots joined
 * with vehicle and part data, and creates one sell bar prefab per returned row. Each bar is filled
 * from its row plus the static data for its vehicle type, then linked to the ShowroomController
 * sell worker for the same vehicle when one exists.
 */
using System.Linq;
using UnityEngine;

public class UI_C_Showroom_Tab_Vehicles : MonoBehaviour
{
    public GameObject prefab_VehicleSellBar;

    public Transform VehicleList_Container;

    public void UpdateVehicleList()
    {
        // Clearing first stops repeated calls from stacking duplicate bars; Unity's Destroy is
        // deferred to the end of the frame, so the old children linger until then.
        foreach (Transform go in VehicleList_Container)
        {
            Destroy(go.gameObject);
        }
        string query = "";
        // VehiclePrice sums part prices per vehicle; the group by VSS.VID keeps one row per showroom
        // vehicle, with parts or without.
        query += "SELECT V.VID, VehicleTypeID, VehicleColorID, VSSID, SellPrice, SecondsToSell, SecondsToSellLeft, SUM(VehiclePartPrice) as VehiclePrice";
        query += " FROM VehicleShowroomSlot as VSS";
        query += " Left Join Vehicles as V ON VSS.VID = V.VID";
        query += " Left Join VehicleParts as VP ON VSS.VID = VP.VID ";
        // The ? is bound to the selected company's database ID; because the filter is on V.CID, a
        // slot whose vehicle is missing from the left join has a null CID and is dropped.
        query += " WHERE V.CID = ? group by VSS.VID";
        var showroomSlotsTable = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric(query,
           JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID);

        int rowCount = showroomSlotsTable.rows.Count;
        for (int i = 0; i < rowCount; i++)
        {
            GameObject vsbGo = Instantiate(prefab_VehicleSellBar, VehicleList_Container);
            UI_C_VehicleSellBar vehicleSellBar = vsbGo.GetComponent<UI_C_VehicleSellBar>();

            // These three columns are parsed with no null check, unlike the price and timing
            // columns below, which stay at 0 when null.
            var VID = int.Parse(showroomSlotsTable.rows[i]["VID"].ToString());
            var VehicleTypeID = int.Parse(showroomSlotsTable.rows[i]["VehicleTypeID"].ToString());
            var VehicleColorID = int.Parse(showroomSlotsTable.rows[i]["VehicleColorID"].ToString());
            var SellPrice = 0f;
            if (showroomSlotsTable.rows[i]["SellPrice"] != null)
                SellPrice = float.Parse(showroomSlotsTable.rows[i]["SellPrice"].ToString());

            var SecondsToSell = 0f;
            if (showroomSlotsTable.rows[i]["SecondsToSell"] != null)
                SecondsToSell = float.Parse(showroomSlotsTable.rows[i]["SecondsToSell"].ToString());

            var SecondsToSellLeft = 0f;
            if (showroomSlotsTable.rows[i]["SecondsToSellLeft"] != null)
                SecondsToSellLeft = float.Parse(showroomSlotsTable.rows[i]["SecondsToSellLeft"].ToString());


            int Quality = 0;
            string QualityName = string.Empty;

            StaticVehicle staticVehicle = JaldeRexSingleton<GameController>.Instance.getStaticVehicleData(VehicleTypeID);

            vehicleSellBar.setVehicleSellBar(
                VID,
                VehicleColorID,
                staticVehicle,
                SellPrice,
                SecondsToSell,
                SecondsToSellLeft,
                Quality,
                QualityName
            );

            // FirstOrDefault yields the first worker for this vehicle, or null when none is
            // selling it, in which case the bar gets no worker.
            ShowroomSellWorker sellWorker = JaldeRexSingleton<ShowroomController>
                .Instance
                .SellWorkers
                .FirstOrDefault(x => x.VehicleID == VID);
            if (sellWorker != null)
            {
                vehicleSellBar.addShowroomSellWorker(sellWorker);
            }

        }
    }
}
