/*
 * Runs the diagnostic step for the vehicle on one ramp slot. A scan costs energy and one scanner
 * from stock, and its countdown runs in a coroutine. When the countdown ends, the damage on each
 * repairable part becomes random repair-material needs stored in DiagnosticResults. The
 * DiagnosticRunning row for the company and CurrentVehicleID is the shared state:
 * StartingDiagnostic inserts it, OnRampDataLoaded and the absence handler resume from its stored
 * time, the save, pause and quit paths write the remaining seconds back, and
 * CalculateDiagnosticResults deletes it. Each path that starts a timer first stops all coroutines
 * on this component, so one countdown runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleSQL;

public class UI_C_RampDiagnosticController : MonoBehaviour
{
    /// <summary>
    /// Seconds left on the running countdown. The coroutine rewrites it every frame, and the save
    /// paths write it to the database only while it is above zero.
    /// </summary>
    public float CurrentRunningDiagnosticDurationLeft;
    /// <summary>
    /// Scanner used by the next start and recorded in each result row. It is set by the
    /// GameController selection event or from a resumed DiagnosticRunning row.
    /// </summary>
    public StaticDiagnosticScanner SelectedDiagnosticScanner;
    
    /// <summary>
    /// Static data for CurrentVehicleTypeID. Its AvailableAfterLevel scales the scan duration in
    /// StartingDiagnostic.
    /// </summary>
    public StaticVehicle SV;
    
    /// <summary>
    /// Stored as VRSID in the DiagnosticRunning row and used in the speed-up label.
    /// </summary>
    public int CurrentRampSlotID;
    public int CurrentVehicleID;
    public int CurrentVehicleTypeID;
  

    /// <summary>
    /// Subscribes to scanner selection on the GameController instance and to the static game-quit
    /// and absence-timer events.
    /// </summary>
    void Awake()
    {
        //eventleri gameccontrollera abone ediyoruz
        JaldeRexSingleton<GameController>.Instance.OnDiagnosticScannerSelected += GameController_OnDiagnosticScannerSelected;
        GameController.OnGameQuit += GameController_OnGameQuit;
        AbsenceTimer.OnAbsenceTimerCalculated += AbsenceTimer_OnAbsenceTimerCalculated;
    }


    //Teshis cihazı seçili haldeyse o anki secili diagnostics scannerı buluyoruz
    private void GameController_OnDiagnosticScannerSelected(int DiagnosticScannerID)
    {
        // Looks up the static scanner by ID. The result replaces any scanner taken from a resumed
        // running row.
        SelectedDiagnosticScanner = JaldeRexSingleton<GameController>.Instance.staticData.StaticDiagnosticScannerList.Find(x => x.DiagnosticScannerID == DiagnosticScannerID);
    }

    //seçili ramptaki aracın Idsini yazdırıyoruz
    public void OnRampDataLoaded(int VehicleID)
    {
        // Reloading the same vehicle does nothing, so a running countdown is not restarted.
        // Because the field starts at 0, a VehicleID of 0 is also ignored on the first load.
        if (CurrentVehicleID != VehicleID)
        {
            CurrentVehicleID = VehicleID;

            //aracın tipini çekiyoruz her araç için o selectSQL metoduna yazılan komutu gönderir ve çalıştırır
            SimpleDataTable AracTipTablosu = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT VehicleTypeID FROM Vehicles where CID=? and VID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, CurrentVehicleID);  
            int ReaderCount1 = AracTipTablosu.rows.Count;  //arac table rowunu ölçüyoruz
            // With no Vehicles row, CurrentVehicleTypeID and SV keep the previous vehicle's
            // values.
            if (ReaderCount1 > 0)
            {
                CurrentVehicleTypeID = int.Parse((AracTipTablosu.rows[0]["VehicleTypeID"]).ToString()); //arac tipini değiştirip int olarak alıyoruz
                SV = JaldeRexSingleton<GameController>.Instance.getStaticVehicleData(CurrentVehicleTypeID);
            }

            SimpleDataTable TeshisCihazıCalısıyorTablosu = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM DiagnosticRunning where CID=? and VID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, CurrentVehicleID);
            int ReaderCount2 = TeshisCihazıCalısıyorTablosu.rows.Count;
            // A stored running row means a scan was in progress. Its saved seconds become the
            // countdown, its scanner becomes the selected one, and GameController is told as if
            // the scan had just started.
            if (ReaderCount2 > 0)
            {
                CurrentRunningDiagnosticDurationLeft = float.Parse((TeshisCihazıCalısıyorTablosu.rows[0]["DiagnosticDurationLeft"]).ToString());
                int DiagnosticScannerID = int.Parse((TeshisCihazıCalısıyorTablosu.rows[0]["DiagnosticScannerID"]).ToString());
                //Teshis cihazı seçili haldeyse o anki secili diagnose sannerı buluyoruz
                SelectedDiagnosticScanner = JaldeRexSingleton<GameController>.Instance.staticData.StaticDiagnosticScannerList.Find(x => x.DiagnosticScannerID == DiagnosticScannerID);

                // Stopping first keeps a single countdown running on this component.
                StopAllCoroutines();
                StartCoroutine(UpdateDiagnosticTimer(CurrentRunningDiagnosticDurationLeft));

                JaldeRexSingleton<GameController>.Instance.On_DiagnosticStarted(CurrentVehicleID, CurrentRunningDiagnosticDurationLeft);
            }
        }
    
    }

    /// <summary>
    /// Starts a scan only when a scanner with a positive ID is selected and the vehicle has no
    /// DiagnosticRunning row. Energy is taken first. Each later failure (no stock row, zero stock,
    /// failed update or failed insert) gives the energy back and plays the error sound. A failed
    /// energy charge does nothing at all.
    /// </summary>
    public void StartingDiagnostic()
    {
        if (SelectedDiagnosticScanner.DiagnosticScannerID > 0)
        {
           
            SimpleDataTable DiagnosticCalisiyor = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM DiagnosticRunning WHERE CID=? and VID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, CurrentVehicleID);
            if (DiagnosticCalisiyor.rows.Count <= 0)
            {
                //teshis cihazı enerjisi yocmu diye bakıp dusuruyoruz
                if (JaldeRexSingleton<GameController>.Instance.SelectedCompany.RemoveEnergy(SelectedDiagnosticScanner.Diagnostic_Cost_Energy))
                {

                    //Teshis cihazı sayısını azaltıyoruz
                    SimpleDataTable TeshisCihazVarmı = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM DiagnosticScanner WHERE CID=? and DiagnosticID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SelectedDiagnosticScanner.DiagnosticScannerID);
                    int selectCount = TeshisCihazVarmı.rows.Count;
                    if (selectCount > 0) //teshis cihazı var
                    {
                        int diagnosticCount = int.Parse(TeshisCihazVarmı.rows[0]["DiagnosticCount"].ToString());  //teshis cihazı sayısı
                        if (diagnosticCount > 0)
                        {
                            // Stock drops by one per scan, e.g. 3 scanners become 2 before the
                            // UPDATE writes the new count.
                            diagnosticCount--;

                            // teshis cihazı sayısını eksiltme sayısını databasede işliyoruz
                            int EksilttilmisDiagnosticCount = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE DiagnosticScanner SET DiagnosticCount=? WHERE CID=? and DiagnosticID=?", diagnosticCount, JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SelectedDiagnosticScanner.DiagnosticScannerID);

                            // Throughout this class, an Execute result of -1 is treated as failure
                            // and any other value as success.
                            if (EksilttilmisDiagnosticCount != -1)
                            {
                                //eksiltilme başarılı ise Diagnostic baslatılırcaktır
                                float DiagnosticDuration = SelectedDiagnosticScanner.Diagnostic_Duration * SV.AvailableAfterLevel;
                                // Duration is the scanner's duration times the vehicle's
                                // AvailableAfterLevel, e.g. 60 × 3 = 180 seconds. It is stored as
                                // DiagnosticDurationLeft so that a later load can resume it.
                                int ReaderCount = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("INSERT INTO DiagnosticRunning (CID,VID,VRSID,DiagnosticScannerID,DiagnosticDurationLeft) VALUES (?, ?, ?, ?, ?)", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, CurrentVehicleID, CurrentRampSlotID, SelectedDiagnosticScanner.DiagnosticScannerID, DiagnosticDuration);
                                if (ReaderCount != -1) // teshis calısıyor tablosuna kaydedilir 
                                {
                                    JaldeRexSingleton<GameController>.Instance.On_DiagnosticStarted(CurrentVehicleID, DiagnosticDuration);
                                    JaldeRexSingleton<SoundController>.Instance.PlaySound_Diagnostic_Start();
                                    StopAllCoroutines();
                                    StartCoroutine(UpdateDiagnosticTimer(DiagnosticDuration));
                                }
                                else
                                {
                                    //eger diagnostic işlememiz gerceklemezse
                                    JaldeRexSingleton<GameController>.Instance.SelectedCompany.AddEnergy(SelectedDiagnosticScanner.Diagnostic_Cost_Energy, false);
                                    //ERROR
                                    JaldeRexSingleton<SoundController>.Instance.PlaySound_Wrong();
                                }
                            }
                            else
                            {
                                //eklitilme işlemi yapılmaz ise teshis işlemi baslatılmaz
                                JaldeRexSingleton<GameController>.Instance.SelectedCompany.AddEnergy(SelectedDiagnosticScanner.Diagnostic_Cost_Energy, false);
                                //ERROR
                                JaldeRexSingleton<SoundController>.Instance.PlaySound_Wrong();
                            }
                        }
                        else
                        {
                            JaldeRexSingleton<GameController>.Instance.SelectedCompany.AddEnergy(SelectedDiagnosticScanner.Diagnostic_Cost_Energy, false);
                            //ERROR
                            JaldeRexSingleton<SoundController>.Instance.PlaySound_Wrong();
                        }
                    }
                    else
                    {
                        JaldeRexSingleton<GameController>.Instance.SelectedCompany.AddEnergy(SelectedDiagnosticScanner.Diagnostic_Cost_Energy, false);
                        //ERROR
                        JaldeRexSingleton<SoundController>.Instance.PlaySound_Wrong();
                    }
                }
            }
        }
        
    }
    
    
    /// <summary>
    /// Counts waitTime down by frame time and publishes the remainder in
    /// CurrentRunningDiagnosticDurationLeft. A waitTime of zero or less skips the loop and
    /// completes at once. On completion, results are calculated only if the running row still
    /// exists and the vehicle has no DiagnosticResults rows yet, so a vehicle that already has
    /// results gets no second set.
    /// </summary>
    private IEnumerator UpdateDiagnosticTimer(float waitTime)
    {
      
        float timeElapsed = 0;
        while (timeElapsed < waitTime)
        {
            timeElapsed += Time.deltaTime;
            // This goes slightly negative on the last frame, e.g. waitTime 2 with 2.01 s elapsed
            // leaves −0.01. The save paths skip such a value because they require it to be above
            // zero.
            float secondsLeft = waitTime - timeElapsed;
            CurrentRunningDiagnosticDurationLeft = secondsLeft;
            
            yield return null;
        }

        //Diagnostic tamamlanmıssa
        SimpleDataTable TeshisCihazıCalısıyorT = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM DiagnosticRunning where CID=? and VID=?",JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, CurrentVehicleID);
        int Count = TeshisCihazıCalısıyorT.rows.Count;
        if (Count > 0)
        {
            SimpleDataTable DiagnosticTableSelect = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM DiagnosticResults where CID=? and VID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, CurrentVehicleID);
            int diag_count = DiagnosticTableSelect.rows.Count;

            // diagnstic sonuçu için 
            if (diag_count <= 0)
            {
                // The running row's ID ties the join in CalculateDiagnosticResults to this
                // vehicle's parts.
                int id_diag = int.Parse((TeshisCihazıCalısıyorT.rows[0]["ID"]).ToString());
                CalculateDiagnosticResults(id_diag);
            }
               
               
        }

        // This also stops any other coroutine on this component.
        StopAllCoroutines();
    }

    //teshis sonucları hesaplanıyor
    private void CalculateDiagnosticResults(int DiagnosticID)
    {
        //Tesıhıs ve arac tanımlamalrı mevcut mu diye baranıya bakıp ekliyoruz
        SimpleDataTable DiagnosticYada_Arac_Tanimlamas_Table = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT VPID,VehicleTypeID,VehiclePartTypeID,VehiclePartStatus   FROM DiagnosticRunning as DR  LEFT JOIN Vehicles as V ON V.VID=DR.VID LEFT JOIN VehicleParts as VP ON V.VID=VP.VID  where DR.ID=?", DiagnosticID);
        // The join yields one row per part of the scanned vehicle, with the part's ID, vehicle
        // type, part type and status.
        int Diag_soncuları_count = DiagnosticYada_Arac_Tanimlamas_Table.rows.Count;
        if (Diag_soncuları_count > 0)
        {
            for (int i = 0; i < Diag_soncuları_count; i++)
            {
                int VPID          = int.Parse((DiagnosticYada_Arac_Tanimlamas_Table.rows[i]["VPID"]).ToString());
                int VehicleTypeID = int.Parse((DiagnosticYada_Arac_Tanimlamas_Table.rows[i]["VehicleTypeID"]).ToString());
                int VehiclePartTypeID = int.Parse((DiagnosticYada_Arac_Tanimlamas_Table.rows[i]["VehiclePartTypeID"]).ToString());
                float Hasar = float.Parse((DiagnosticYada_Arac_Tanimlamas_Table.rows[i]["VehiclePartStatus"]).ToString());
             
                //aracın statik bilgilerini çektik
                StaticVehicle SV = JaldeRexSingleton<GameController>.Instance.getStaticVehicleData(VehicleTypeID);

                // Picks the matching part type from the vehicle's static part list.
                StaticVehiclePart SVP = SV.VehicleParts.Where(x => x.VehiclePartTypeID == VehiclePartTypeID).FirstOrDefault(); //staticvehiclepartı çektik

                // Parts that are not repairable get no result rows.
                if (SVP.Repairable)
                {
                    List<int> MaterialIDList = new List<int>();

                    // The number of draws falls as the status rises: ≥0.95 gives 1, ≥0.8 gives 2,
                    // ≥0.7 gives 3, and anything lower stays at 4. E.g. a status of 0.85 gives 2
                    // draws.
                    int NeededMaterialCount = 4;
                    if (Hasar >= 0.95f)
                    {
                        NeededMaterialCount = 1;
                    }
                    else if (Hasar >= 0.8f)
                    {
                        NeededMaterialCount = 2;
                    }
                    else if(Hasar >= 0.7f)
                    {
                        NeededMaterialCount = 3;
                    }
                    else if (Hasar >= 0.5f)
                    {
                        NeededMaterialCount = 4;
                    }

                    for (int j = 0; j < NeededMaterialCount; j++)
                    {
                        // Unity's integer Random.Range excludes its maximum, so any index in the
                        // material list can be picked. A repeated pick of a material is skipped,
                        // so a part can end up with fewer materials than draws.
                        int MaterialIndex = UnityEngine.Random.Range(0, SVP.RepairMaterials.Count);
                        StaticRepairMaterial STM_RM = SVP.RepairMaterials[MaterialIndex];

                        if (!MaterialIDList.Contains(STM_RM.NeededMiscellaneousItemID))
                        {
                            // The maximum is also excluded here: with NeedCount_Min 2 and
                            // NeedCount_Max 5, the need is 2, 3 or 4.
                            int RandomCount = UnityEngine.Random.Range(STM_RM.NeedCount_Min, STM_RM.NeedCount_Max);  //random aralıktaki eleman miktarı random.range ile alıyoruz

                            //teshis sonuclarını kaydediyoruz
                            int DiagnosticResultAddCount = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("INSERT INTO DiagnosticResults (CID,VID,VPID,MaterialID,DiagnosticScannerID,NeedCount,SubmitCount) VALUES (?, ?, ?, ?, ?, ?, 0)", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, CurrentVehicleID, VPID, STM_RM.NeededMiscellaneousItemID, SelectedDiagnosticScanner.DiagnosticScannerID, RandomCount);

                            // A material is marked as used only after its insert succeeds, so a
                            // failed insert leaves it open to a later draw.
                            if (DiagnosticResultAddCount != -1)
                            {
                                MaterialIDList.Add(STM_RM.NeededMiscellaneousItemID);
                            }
                        }

                    }

                }
            }

            //diagnostic tamamlandıgı için diagnostic runningden siliyoruz databaseden
            int DiagnosticResult = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("DELETE FROM DiagnosticRunning WHERE ID=?", DiagnosticID);
            // The running row is deleted whatever the inserts returned. The result event fires
            // only on a successful delete, while the completion sound plays either way.
            if (DiagnosticResult != -1)
            {
                //teshis sonuçları hesaplandıktan sonra arayüzde bu teshis cihazılarını baktıgına bakmaksızın göstermemiz gerekiyor
                //event-> gamecontroller 
                JaldeRexSingleton<GameController>.Instance.On_DiagnosticResultCalculated(CurrentVehicleID);

            }

            JaldeRexSingleton<SoundController>.Instance.PlaySound_Diagnostic_Completed();
        }

    }

    /// <summary>
    /// Applies the time that passed while the player was away. It reads the stored seconds,
    /// subtracts IntValue and restarts the countdown, e.g. 300 stored minus 120 leaves 180. If
    /// IntValue is at least the stored time, the coroutine skips its loop and completion runs at
    /// once.
    /// </summary>
    public void AbsenceTimer_OnAbsenceTimerCalculated(int IntValue)
    {
        SimpleDataTable TeshisCihazıCalışıyorT = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM DiagnosticRunning where CID=? and VID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, CurrentVehicleID);
        int Count = TeshisCihazıCalışıyorT.rows.Count;
        if (Count > 0)
        {
            CurrentRunningDiagnosticDurationLeft = float.Parse((TeshisCihazıCalışıyorT.rows[0]["DiagnosticDurationLeft"]).ToString());
            CurrentRunningDiagnosticDurationLeft -= IntValue;

            StopAllCoroutines();
            StartCoroutine(UpdateDiagnosticTimer(CurrentRunningDiagnosticDurationLeft));
        }
    }

    //Tesıs cihazı databasede güncelliyor
    public void SaveRunningDiagnosticDurationLeft()
    {
        // Writes the in-memory remainder back to the running row. The null checks skip the write
        // when the database controller or its manager is absent.
        if (CurrentRunningDiagnosticDurationLeft > 0)
        {
            if (JaldeRexSingleton<DatabaseController>.Instance != null)
            {
                if (JaldeRexSingleton<DatabaseController>.Instance.dbManager != null)
                {
                    JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE DiagnosticRunning SET DiagnosticDurationLeft=? WHERE CID=? and VID=?", CurrentRunningDiagnosticDurationLeft, JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, CurrentVehicleID);
                }
            }

        }
    }

    //game appdan cıkmayadurdurunca
    void OnApplicationPause(bool pause)
    {
        // Only pausing saves; resuming leaves the countdown as it was.
        if (pause)
        {
            if (CurrentRunningDiagnosticDurationLeft > 0)
            {
                if (JaldeRexSingleton<DatabaseController>.Instance != null)
                {
                    if (JaldeRexSingleton<DatabaseController>.Instance.dbManager != null)
                    {
                        JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE DiagnosticRunning SET DiagnosticDurationLeft=? WHERE CID=? and VID=?", CurrentRunningDiagnosticDurationLeft, JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, CurrentVehicleID);
                    }
                }
                 
                    
            }

        }

    }

    //game appdan cıkınca
    private void GameController_OnGameQuit()
    {
        // The countdown stops before the save, so the saved value is the one reached at quit.
        StopAllCoroutines();

        if (CurrentRunningDiagnosticDurationLeft > 0)
        {
            if (JaldeRexSingleton<DatabaseController>.Instance != null)
            {
                if (JaldeRexSingleton<DatabaseController>.Instance.dbManager != null)
                {
                    JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE DiagnosticRunning SET DiagnosticDurationLeft=? WHERE CID=? and VID=?", CurrentRunningDiagnosticDurationLeft, JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, CurrentVehicleID);
                }
            }
        }
       
        
    }
    public void ReduceTimerClicked()
    {

        // ReduceDiamond takes the diamond cost along with a label naming the ramp and vehicle. The
        // timer is shortened only when that succeeds.
        if (JaldeRexSingleton<GameController>.Instance.ReduceDiamond(GameSettings.SpeedUpValue_DiamondCost, "Ramp:" + CurrentRampSlotID + " VehicleID:" + CurrentVehicleID + " DiagnosticSpeedUP "))
        {
            // Cuts the remainder by SpeedUpValue_ReducePercent, e.g. 200 s with 0.5 gives 100 s.
            // The new value is not written to DiagnosticRunning here. It reaches the database
            // through the save, pause or quit paths.
            float NewDiagnosticCountdown = CurrentRunningDiagnosticDurationLeft - (CurrentRunningDiagnosticDurationLeft * GameSettings.SpeedUpValue_ReducePercent);
            StopAllCoroutines();
            StartCoroutine(UpdateDiagnosticTimer(NewDiagnosticCountdown));

            JaldeRexSingleton<SoundController>.Instance.PlaySound_InvitationRewardRecived();
            JaldeRexSingleton<GameController>.Instance.On_DiagnosticTimeReduced(CurrentVehicleID, NewDiagnosticCountdown);
        }
    }

     
}
