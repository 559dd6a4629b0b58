/*
 * Loads a single vehicle part row, looked up by vehicle id and part id, into plain fields. Vehicle
 * builds these parts and sums their prices and statuses.
 */
using SimpleSQL;
using UnityEngine;

[System.Serializable]
public class VehiclePart
{
    public int VPID;
    public int VID;

    public int VehiclePartTypeID;
    public double VehiclePartPrice;
    public double VehiclePartSellPrice;

    public double VehiclePartStatus;
    public double VehiclePartPressStatus;

    public bool Collected;

    public int SecondsToDetach;


    /// <summary>
    /// VID and VPID are set from the arguments before the query, so they keep those values even
    /// when no row is found. All other fields then stay at their defaults.
    /// </summary>
    public VehiclePart(int VehicleID, int VehiclePartID)
    {
        VID = VehicleID;
        VPID = VehiclePartID;

        // Unlike the Vehicle queries, this lookup uses only VID and VPID, with no company id.
        SimpleDataTable vehiclePartDataTable = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM VehicleParts WHERE VID=? and VPID=?", VID, VPID);
        int rowNumber = vehiclePartDataTable.rows.Count;
        if (rowNumber > 0)
        {
            VehiclePartTypeID = int.Parse(vehiclePartDataTable.rows[0]["VehiclePartTypeID"].ToString());
            VehiclePartPrice = double.Parse(vehiclePartDataTable.rows[0]["VehiclePartPrice"].ToString());
            VehiclePartSellPrice = double.Parse(vehiclePartDataTable.rows[0]["VehiclePartSellPrice"].ToString());
            VehiclePartStatus = double.Parse(vehiclePartDataTable.rows[0]["VehiclePartStatus"].ToString());
            VehiclePartPressStatus = double.Parse(vehiclePartDataTable.rows[0]["VehiclePartPressStatus"].ToString());
            // Each Parse throws a FormatException if the column text is not a valid number.
            SecondsToDetach = int.Parse(vehiclePartDataTable.rows[0]["SecondsToDetach"].ToString());

            // Only a stored value of exactly 1 marks the part as collected.
            if (int.Parse(vehiclePartDataTable.rows[0]["Collected"].ToString()) == 1)
            {
                Collected = true;
            }
            else
            {
                Collected = false;
            }
        }
    }
}
