/*
 * Loads one vehicle of the currently selected company from the Vehicles table, then fills its part
 * list from VehicleParts and totals the parts' prices and statuses. The constructor reads the row
 * first, then calls LoadVehicleParts, then CalculateVehicleBuyPrice. That order matters because
 * the totals loop over the list that LoadVehicleParts has just filled. If no row matches, every
 * field except VID keeps its default and no parts are loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SimpleSQL;
using UnityEngine;

[Serializable]
public class Vehicle
{
    public int VID;
    public int VehicleTypeID;
    public int VehicleColorID;
    public int PartsRemoved;
    public double VehicleSellPrice;
    public double AutomaticSellCountdown;
    public double VehicleBuyPrice;
    public double VehicleStatus;
    public int ParkSlotID;
    public int RampSlotID;
    public DateTime CreateTime;
    public DateTime LastUpdate;
    public bool DetachRunning;
    public bool AutomaticSell;

    public StaticVehicle StaticVehicleData;
    public List<VehiclePart> VehicleParts = new List<VehiclePart>();

    public Vehicle(int VehicleDBID)
    {
        VID = VehicleDBID;
        // The query filters on both the selected company's database id and VID, so a VID that
        // belongs to another company returns no rows.
        SimpleDataTable vehicleTable = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM Vehicles WHERE CID=? and VID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, VID);
        int rowNumber = vehicleTable.rows.Count;

        if (rowNumber > 0)
        {
            VehicleTypeID = int.Parse(vehicleTable.rows[0]["VehicleTypeID"].ToString());
            StaticVehicleData = JaldeRexSingleton<GameController>.Instance.getStaticVehicleData(VehicleTypeID);

            VehicleColorID = int.Parse(vehicleTable.rows[0]["VehicleColorID"].ToString());

            // The flag columns hold integers: only exactly 1 gives true, and any other number
            // gives false.
            if (int.Parse(vehicleTable.rows[0]["DetachStarted"].ToString()) == 1)
            {
                DetachRunning = true;
            }
            else
            {
                DetachRunning = false;
            }

            if (int.Parse(vehicleTable.rows[0]["AutomaticSell"].ToString()) == 1)
            {
                AutomaticSell = true;
            }
            else
            {
                AutomaticSell = false;
            }

            PartsRemoved = int.Parse(vehicleTable.rows[0]["PartsRemoved"].ToString());
            AutomaticSellCountdown = double.Parse(vehicleTable.rows[0]["AutomaticSellCountdown"].ToString());
            // The format puts the day before the month and uses 24-hour time without seconds. Text
            // in any other shape makes ParseExact throw a FormatException.
            CreateTime = DateTime.ParseExact(vehicleTable.rows[0]["CreateTime"].ToString(), "yyyy.d.M - H:mm", CultureInfo.InvariantCulture);
            LastUpdate = DateTime.ParseExact(vehicleTable.rows[0]["LastUpdate"].ToString(), "yyyy.d.M - H:mm", CultureInfo.InvariantCulture);

            // This must run before the price calculation, which only sums what is already in
            // VehicleParts.
            LoadVehicleParts();
            CalculateVehicleBuyPrice();
        }
    }

    /// <summary>
    /// Clearing the list first lets this be called again without adding the same parts twice.
    /// </summary>
    public void LoadVehicleParts()
    {
        SimpleDataTable vehiclePartTable = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM VehicleParts WHERE CID=? and VID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, VID);
        int rowNumber = vehiclePartTable.rows.Count;
        VehicleParts.Clear();

        for (int i = 0; i < rowNumber; i++)
        {
            int VPID = int.Parse(vehiclePartTable.rows[i]["VPID"].ToString());
            VehiclePart vehiclePart = new VehiclePart(VID, VPID);
            if (vehiclePart.VPID == VPID)
            {
                VehicleParts.Add(vehiclePart);
            }
        }
    }

    /// <summary>
    /// The result is a sum, not an average. For example, parts priced 100 and 250 with statuses 0.8
    /// and 0.5 give VehicleBuyPrice 350 and VehicleStatus 1.3, and an empty list gives 0 for both.
    /// </summary>
    private void CalculateVehicleBuyPrice()
    {
        VehicleBuyPrice = 0;
        VehicleStatus = 0;

        foreach (VehiclePart part in VehicleParts)
        {
            VehicleBuyPrice = VehicleBuyPrice + part.VehiclePartPrice;
            VehicleStatus = VehicleStatus + part.VehiclePartStatus;
        }
    }
}
