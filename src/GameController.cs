/*
 * Loads the static game data in Awake, then in Start opens the company chosen in PlayerPrefs and
 * announces it. Diamonds live in PlayerPrefs rather than the database, and the rewarded-video path
 * adds them through AdvertisingController. Repair, bonus-item and delete operations write straight
 * to the save database through DatabaseController. Static events can be subscribed without an
 * instance, while the diagnostic events belong to the singleton. Each On_ raiser only invokes its
 * event. On quit, the exit events run before PlayerPrefs is saved.
 */
using System.Linq;
using LitJson;
using SimpleSQL;
using UnityEngine;

/// <summary>
/// The game's hub: static data, the selected company, diamonds, and the events the windows and
/// panels listen to. Each event has a public raiser On_&lt;name&gt; for the part of the game that
/// causes it.
/// </summary>
public class GameController : JaldeRexSingleton<GameController>
{
    public delegate void GameControllerAction();
    public delegate void GameControllerIntAction(int IntValue);
    public delegate void GameControllerIntIntAction(int IntValue1, int IntValue2);
    public delegate void GameControllerIntFloatAction(int IntValue, float FloatValue);
    public delegate void GameControllerRampAction(int IntValue1, int IntValue2, UI_C_VehicleRampSlot VRS, UI_C_RampDiagnosticController DiagnosticController);

    public static event GameControllerAction OnPreparingExitGame;
    public static event GameControllerAction OnGameQuit;
    public static event GameControllerAction OnSwatTeamCall;
    public static event GameControllerAction OnVehicleAllPartsCollected;
    public static event GameControllerRampAction OnRampVehicleClicked;
    public static event GameControllerIntAction OnVehicleDetachingStarted;
    public static event GameControllerIntAction OnMiscellaneousItemsFoundWarningShow;
    public static event GameControllerIntIntAction OnVehiclePartSell;
    public static event GameControllerIntAction OnAllVehiclePartSell;
    public static event GameControllerIntAction OnCompanyDeleteConfirmClicked;
    public static event GameControllerIntAction OnDiagnosticScannerBuyClicked;
    public static event GameControllerIntAction OnRampSlotUpgradeClicked;
    public static event GameControllerIntAction OnParkSlotUpgradeClicked;
    public static event GameControllerIntAction OnRampSlotUpgradeCompleted;
    public static event GameControllerIntAction OnParkSlotUpgradeCompleted;

    /// <summary>
    /// Instance events: listeners need the singleton instance to subscribe.
    /// </summary>
    public event GameControllerIntAction OnDiagnosticScannerSelected;
    public event GameControllerIntIntAction OnDiagnosticScannerBuyed;
    public event GameControllerIntIntAction OnDiagnosticScannerCountChange;
    public event GameControllerIntFloatAction OnDiagnosticStarted;
    public event GameControllerIntAction OnDiagnosticResultCalculated;
    public event GameControllerIntFloatAction OnDiagnosticTimeReduced;

    public StaticData staticData;

    /// <summary>
    /// Null until Start runs.
    /// </summary>
    public Company SelectedCompany;

    public override void Awake()
    {
        base.Awake();
        staticData = JsonMapper.ToObject<StaticData>(Resources.Load<TextAsset>("StaticData").text);
    }

    void Start()
    {
        // Defaults to company ID 1 when none was chosen. LoadCompanyData then raises
        // Company.OnCompanyDataLoaded, which AbsenceTimer uses to start its absence count.
        SelectedCompany = new Company(PlayerPrefs.GetInt("SelectedCompany", 1));
        SelectedCompany.LoadCompanyData();
    }

    public StaticVehicle getStaticVehicleData(int VehicleTypeID)
    {
        // Returns the first vehicle with that type ID, or the default value when none matches.
        return staticData.StaticVehicleList.Find(x => x.VehicleTypeID == VehicleTypeID);
    }

    //Diamonds are the player's, not the company's: they are bought in the store.
    public bool ReduceDiamond(int Amount, string Reason)
    {
        // Stored under the Diamonds key, 0 when never set; an amount above the balance changes
        // nothing and returns false.
        int diamonds = PlayerPrefs.GetInt("Diamonds", 0);
        if (Amount > diamonds)
        {
            return false;
        }
        PlayerPrefs.SetInt("Diamonds", diamonds - Amount);
        Debug.Log("Diamonds -" + Amount + " " + Reason + " = " + (diamonds - Amount));
        return true;
    }

    public void AddDiamond(int Amount, string Reason)
    {
        int diamonds = PlayerPrefs.GetInt("Diamonds", 0) + Amount;
        // Written to PlayerPrefs without a PlayerPrefs.Save here; the quit handler saves it.
        PlayerPrefs.SetInt("Diamonds", diamonds);
        Debug.Log("Diamonds +" + Amount + " " + Reason + " = " + diamonds);
    }

    public void WatchMovieClicked()
    {
        // The reward amount is fixed by AdvertisingController when the video starts and is added
        // only once the video has finished.
        JaldeRexSingleton<AdvertisingController>.Instance.ShowRewardedVideo(reward => AddDiamond(reward, "Rewarded video"));
    }

    /// <summary>
    /// Submits every material the diagnostic asked for that is still missing and pays the repair
    /// energy; the part is then whole. Short of stock or energy, nothing changes.
    /// </summary>
    public void RepairVehiclePart(int VPID)
    {
        int CID = SelectedCompany.CompanyDatabaseID;
        // Returns one row per material the diagnostic asked for, with the count still missing and
        // the company's stock; the LEFT JOIN with ifnull counts a material the company never had
        // as 0.
        SimpleDataTable materials = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT DR.ID, MaterialID, NeedCount, NeedCount - SubmitCount as Missing, ifnull(ItemCount, 0) as ItemCount FROM DiagnosticResults as DR LEFT JOIN MiscellaneousItems as MI ON MI.ItemID = DR.MaterialID and MI.CID = DR.CID WHERE DR.CID=? and DR.VPID=?", CID, VPID);
        int neededEnergy = 0;
        bool enoughMaterials = true;
        foreach (SimpleDataRow row in materials.rows)
        {
            // Energy is charged on the full NeedCount, submitted units included: NeedCount 3 of a
            // material needing 2 energy each, plus NeedCount 1 of one needing 5, costs 11. First
            // throws if a MaterialID is absent from the static list.
            neededEnergy += int.Parse(row["NeedCount"].ToString()) * staticData.StaticMiscellaneousItemList.First(x => x.ItemID == int.Parse(row["MaterialID"].ToString())).NeededEnergyToRepair;
            if (int.Parse(row["Missing"].ToString()) > int.Parse(row["ItemCount"].ToString()))
            {
                enoughMaterials = false;
            }
        }

        // Materials are checked first, so energy is taken only when every material is in stock,
        // and RemoveEnergy itself refuses when energy is short. A part with no diagnostic rows
        // costs 0 energy and goes straight through.
        if (!enoughMaterials || !SelectedCompany.RemoveEnergy(neededEnergy))
        {
            JaldeRexSingleton<SoundController>.Instance.PlaySound_Wrong();
            return;
        }

        // Only rows still missing units are written: with ItemCount 4 and Missing 2, stock drops
        // to 2 and SubmitCount is set to NeedCount.
        foreach (SimpleDataRow row in materials.rows)
        {
            int missing = int.Parse(row["Missing"].ToString());
            if (missing > 0)
            {
                int itemID = int.Parse(row["MaterialID"].ToString());
                int newCount = int.Parse(row["ItemCount"].ToString()) - missing;
                JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE MiscellaneousItems SET ItemCount=? WHERE CID=? and ItemID=?", newCount, CID, itemID);
                JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE DiagnosticResults SET SubmitCount=NeedCount WHERE ID=?", row["ID"]);
                SelectedCompany.On_MiscellaneousItemCountChange(itemID, newCount);
            }
        }
        // Status 1 marks the part repaired; after that, listeners of the company's
        // OnVehiclePartRepaired are told.
        JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE VehicleParts SET VehiclePartStatus=1 WHERE VPID=?", VPID);
        SelectedCompany.On_VehiclePartRepaired(VPID);
    }

    /// <summary>
    /// Stores one bonus item for the vehicle; ItemID 0 draws a random item, an illegal one only
    /// when IllegalItem is set.
    /// </summary>
    public void InsertMiscellaneousItem(int VID, bool IllegalItem, int ItemID)
    {
        if (ItemID == 0)
        {
            // Filtering on equality means an IllegalItem of false draws only legal items.
            var candidates = staticData.StaticMiscellaneousItemList.Where(x => x.IllegalItem == IllegalItem).ToList();
            // Random.Range with int bounds excludes the upper one, so any index from 0 to Count-1
            // can come up.
            ItemID = candidates[Random.Range(0, candidates.Count)].ItemID;
        }
        // The bonus row is keyed by the selected company, not by any parameter.
        JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("INSERT INTO MiscellaneousItemsVehicleInfo (CID,VID,ItemID) VALUES (?, ?, ?)", SelectedCompany.CompanyDatabaseID, VID, ItemID);
    }

    /// <summary>
    /// Deletes the company's row and every row of every table that carries its CID.
    /// </summary>
    public void DeleteCompany(int CID)
    {
        SimpleDataTable tables = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT m.name FROM sqlite_master as m JOIN pragma_table_info(m.name) as p WHERE m.type='table' and p.name='CID'");
        foreach (SimpleDataRow table in tables.rows)
        {
            // The table name comes from the schema and is concatenated, since SQL parameters can't
            // name tables; the CID is passed as a parameter. Neither SelectedCompany nor the
            // SelectedCompany preference is touched.
            JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("DELETE FROM " + table["name"] + " WHERE CID=?", CID);
        }
    }

    void OnApplicationQuit()
    {
        // Exit preparation runs first, so listeners such as AbsenceTimer write their values before
        // PlayerPrefs is saved.
        On_PreparingExitGame();
        On_GameQuit();
        PlayerPrefs.Save();
    }

    public void BuyDiagnosticScannerClicked(int ScannerID)
    {
        // Only forwards the click as OnDiagnosticScannerBuyClicked.
        On_DiagnosticScannerBuyClicked(ScannerID);
    }

    /// <summary>
    /// Each raiser invokes its event with ?., so an event without listeners does nothing.
    /// </summary>
    public void On_PreparingExitGame() { OnPreparingExitGame?.Invoke(); }

    public void On_GameQuit() { OnGameQuit?.Invoke(); }

    public void On_SwatTeamCall() { OnSwatTeamCall?.Invoke(); }

    public void On_VehicleAllPartsCollected() { OnVehicleAllPartsCollected?.Invoke(); }

    public void On_RampVehicleClicked(int VRSID, int VID, UI_C_VehicleRampSlot VRS, UI_C_RampDiagnosticController DiagnosticController)
    {
        OnRampVehicleClicked?.Invoke(VRSID, VID, VRS, DiagnosticController);
    }

    public void On_VehicleDetachingStarted(int VID) { OnVehicleDetachingStarted?.Invoke(VID); }

    public void On_MiscellaneousItemsFoundWarningShow(int VID) { OnMiscellaneousItemsFoundWarningShow?.Invoke(VID); }

    public void On_VehiclePartSell(int VPID, int VID) { OnVehiclePartSell?.Invoke(VPID, VID); }

    public void On_AllVehiclePartSell(int VID) { OnAllVehiclePartSell?.Invoke(VID); }

    public void On_CompanyDeleteConfirmClicked(int CID) { OnCompanyDeleteConfirmClicked?.Invoke(CID); }

    public void On_DiagnosticScannerBuyClicked(int ScannerID) { OnDiagnosticScannerBuyClicked?.Invoke(ScannerID); }

    public void On_RampSlotUpgradeClicked(int VRSID) { OnRampSlotUpgradeClicked?.Invoke(VRSID); }

    public void On_ParkSlotUpgradeClicked(int VPSID) { OnParkSlotUpgradeClicked?.Invoke(VPSID); }

    public void On_RampSlotUpgradeCompleted(int VRSID) { OnRampSlotUpgradeCompleted?.Invoke(VRSID); }

    public void On_ParkSlotUpgradeCompleted(int VPSID) { OnParkSlotUpgradeCompleted?.Invoke(VPSID); }

    public void On_DiagnosticScannerSelected(int ScannerID) { OnDiagnosticScannerSelected?.Invoke(ScannerID); }

    public void On_DiagnosticScannerBuyed(int ScannerID, int NewCount) { OnDiagnosticScannerBuyed?.Invoke(ScannerID, NewCount); }

    public void On_DiagnosticScannerCountChange(int ScannerID, int NewCount) { OnDiagnosticScannerCountChange?.Invoke(ScannerID, NewCount); }

    public void On_DiagnosticStarted(int VID, float Seconds) { OnDiagnosticStarted?.Invoke(VID, Seconds); }

    public void On_DiagnosticResultCalculated(int VID) { OnDiagnosticResultCalculated?.Invoke(VID); }

    public void On_DiagnosticTimeReduced(int VID, float Seconds) { OnDiagnosticTimeReduced?.Invoke(VID, Seconds); }
}
