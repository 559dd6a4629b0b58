/*
 * Runs the showroom's sales as a countdown per vehicle, restored from the database and saved back
 * to it. When a company's data loads, its unfinished sales are read from VehicleShowroomSlot into
 * SellWorkers. Update then counts each one down by the frame time. A sale that reaches zero goes
 * to SellVehicle, which pays the company, gives it the vehicle's items and deletes the vehicle's
 * rows. On exit, the time left on each running sale is written back. The sell bars hold the same
 * worker objects, so the countdown and any diamond speed-up show in them directly.
 */
using System.Collections.Generic;
using SimpleSQL;
using UnityEngine;

/// <summary>
/// Runs the showroom's sales: one ShowroomSellWorker per vehicle on sale counts down, and a
/// finished sale pays its price, hands over the vehicle's bonus items and removes the vehicle.
/// </summary>
public class ShowroomController : JaldeRexSingleton<ShowroomController>
{
    public delegate void ShowroomIntAction(int VID);

    public static event ShowroomIntAction OnShowroomVehicleSettingsClicked;
    public static event ShowroomIntAction OnShowroomVehicleSettingsUpdated;

    /// <summary>
    /// These are the running sales. A worker leaves the list only in SellVehicle or on the next
    /// company load.
    /// </summary>
    public List<ShowroomSellWorker> SellWorkers = new List<ShowroomSellWorker>();

    public override void Awake()
    {
        base.Awake();
        Company.OnCompanyDataLoaded += Company_OnCompanyDataLoaded;
        GameController.OnPreparingExitGame += GameController_OnPreparingExitGame;
    }

    void Company_OnCompanyDataLoaded(int CID)
    {
        // Clearing first drops the previous company's sales, so they neither keep counting nor pay
        // the newly loaded company.
        SellWorkers.Clear();
        // Only rows with time still left are restored. A slot saved at zero or below is not loaded
        // here, so it is never paid by this class.
        SimpleDataTable sales = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT VID,SecondsToSell,SecondsToSellLeft FROM VehicleShowroomSlot WHERE CID=? and SecondsToSellLeft > 0", CID);
        foreach (SimpleDataRow row in sales.rows)
        {
            SellWorkers.Add(new ShowroomSellWorker
            {
                VehicleID = int.Parse(row["VID"].ToString()),
                SecondsToSell = float.Parse(row["SecondsToSell"].ToString()),
                SecondsToSellLeft = float.Parse(row["SecondsToSellLeft"].ToString())
            });
        }
    }

    void Update()
    {
        // The loop runs over a copy because SellVehicle removes the worker from SellWorkers, and
        // changing the list while iterating it would throw.
        foreach (ShowroomSellWorker worker in SellWorkers.ToArray())
        {
            worker.SecondsToSellLeft -= Time.deltaTime;
            // Example: with 0.3 seconds left and a frame of 0.5, the time becomes -0.2 and the
            // vehicle sells in that frame. Removal in SellVehicle keeps it from being sold twice.
            if (worker.SecondsToSellLeft <= 0)
            {
                SellVehicle(worker);
            }
        }
    }

    void SellVehicle(ShowroomSellWorker worker)
    {
        SellWorkers.Remove(worker);
        SimpleSQLManager db = JaldeRexSingleton<DatabaseController>.Instance.dbManager;
        Company company = JaldeRexSingleton<GameController>.Instance.SelectedCompany;
        // The price is read before the slot row is deleted further down. If there is no slot row,
        // no money is paid, but the items are still handed over and the vehicle is still deleted.
        SimpleDataTable slot = db.QueryGeneric("SELECT SellPrice FROM VehicleShowroomSlot WHERE VID=?", worker.VehicleID);
        if (slot.rows.Count > 0)
        {
            company.AddMoney(double.Parse(slot.rows[0]["SellPrice"].ToString()), "Vehicle " + worker.VehicleID + " sold");
        }
        foreach (SimpleDataRow item in db.QueryGeneric("SELECT ItemID FROM MiscellaneousItemsVehicleInfo WHERE VID=?", worker.VehicleID).rows)
        {
            // This is a SQLite upsert and needs a unique index on (CID, ItemID). The first copy of
            // an item inserts a count of 1, and each further row for that item raises the count by
            // one.
            db.Execute("INSERT INTO MiscellaneousItems (CID,ItemID,ItemCount) VALUES (?, ?, 1) ON CONFLICT(CID,ItemID) DO UPDATE SET ItemCount=ItemCount+1", company.CompanyDatabaseID, item["ItemID"]);
        }
        // After these deletes the vehicle has no rows left, so neither a reload nor the exit save
        // can bring the sale back.
        db.Execute("DELETE FROM MiscellaneousItemsVehicleInfo WHERE VID=?", worker.VehicleID);
        db.Execute("DELETE FROM VehicleParts WHERE VID=?", worker.VehicleID);
        db.Execute("DELETE FROM VehicleShowroomSlot WHERE VID=?", worker.VehicleID);
        db.Execute("DELETE FROM Vehicles WHERE VID=?", worker.VehicleID);
    }

    void GameController_OnPreparingExitGame()
    {
        // Only SecondsToSellLeft is saved. Finished sales are already out of the list and their
        // slot rows are gone.
        foreach (ShowroomSellWorker worker in SellWorkers)
        {
            JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE VehicleShowroomSlot SET SecondsToSellLeft=? WHERE VID=?", worker.SecondsToSellLeft, worker.VehicleID);
        }
    }

    /// <summary>
    /// Diamonds cut the time left of a running sale by SpeedUpValue_ReducePercent.
    /// </summary>
    public void ReduceTimerClicked(ShowroomSellWorker worker)
    {
        // The time is cut only when ReduceDiamond returns true, and the sound plays only then.
        if (JaldeRexSingleton<GameController>.Instance.ReduceDiamond(GameSettings.SpeedUpValue_DiamondCost, "Showroom VehicleID:" + worker.VehicleID + " SellSpeedUP "))
        {
            // Example: 600 seconds left becomes 300, and a second speed-up makes it 150. Halving
            // never reaches zero by itself, so Update still finishes the sale.
            worker.SecondsToSellLeft -= worker.SecondsToSellLeft * GameSettings.SpeedUpValue_ReducePercent;
            JaldeRexSingleton<SoundController>.Instance.PlaySound_InvitationRewardRecived();
        }
    }

    public void On_ShowroomVehicleSettingsClicked(int VID) { OnShowroomVehicleSettingsClicked?.Invoke(VID); }

    public void On_ShowroomVehicleSettingsUpdated(int VID) { OnShowroomVehicleSettingsUpdated?.Invoke(VID); }
}
