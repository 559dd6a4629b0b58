/*
 * Drives the institute window, where the player spends diamonds or money to learn diagnostic
 * scanners and raise skill levels, and each purchase waits on a countdown. A purchase inserts one
 * pending row into CompanySkillUpdate. UpdateVisualData finds that row and swaps the learnable
 * lists for a running-update panel. The UpdateSkillTimer coroutine counts the row down, promotes
 * it into CompanySkill or DiagnosticScanner, deletes it and refreshes the view. The remaining
 * seconds live in one shared field, which is written back to the pending row on close, pause,
 * speed-up and game exit, and reduced by offline time from the absence event. CurrentCompanyID
 * must be set by the company-loaded event before any query matches rows.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class WC_InstituteWindowController : WindowController
{
    /// <summary>
    /// Prefab cloned for every scanner and skill row. Its children are looked up by path, so the
    /// names "CostBackground", "SkillCompleted", "img_Skill", "txt_SkillName", "txt_SkillLevel" and
    /// "btn_StartLearningSkill" must exist in it.
    /// </summary>
    public GameObject prefab_RepairingSkillBar;
    public GameObject IntituteSubPageMenu;
    public GameObject IntituteSubPages;
    public GameObject SkillRunningUpdateContainer;
    public GameObject SkillRunningSpeedUpPanel;

    public Transform SV_Container_DiagnosticTools;
    public Transform SV_Container_Engine;
    public Transform SV_Container_Battery;
    public Transform SV_Container_Rims;
    public Transform SV_Container_Brakes;
    public Transform SV_Container_Windows;
    public Transform SV_Container_Body;
    public Sprite IconMoney;
    public Sprite IconDiamond;

    public Text txt_SkillUpdateTimer;
    public Text txt_SpeedUpValue;
    public Text txt_SpeedUpTimer;
    public Text txt_UpdateName;
    public Text txt_ReduceValue;
    public Image img_SkillImage;

    /// <summary>
    /// Pairs each tab menu item with its page and label. Awake wires the menu buttons from this
    /// list, and InstituteController_OnOpenSkillLearnTabClicked picks an entry by PageIndex, so
    /// each index used there needs exactly one matching entry or First() throws.
    /// </summary>
    public List<InstituteSubPageMenu> SubPageData = new List<InstituteSubPageMenu>();

    /// <summary>
    /// Shows the page whose GameObject is the same reference as GO, colours its menu label yellow,
    /// and hides and whitens every other entry. If GO matches no entry, every page ends up hidden.
    /// </summary>
    public void OpenIntituteSubPage(GameObject GO)
    {
        foreach( var item in SubPageData)
        {
            if (item.SubPage == GO)
            {
                item.SubPage.SetActive(true);
                item.txt_SubPageMenuItemName.color = Color.yellow;
                
                
            }
            else
            {
                item.SubPage.SetActive(false);
                item.txt_SubPageMenuItemName.color = Color.white;
            }
              
        }
    }

    /// <summary>
    /// Company whose rows every query filters on. It stays 0 until Company_OnCompanyDataLoaded
    /// runs, and the exit save is skipped while it is 0.
    /// </summary>
    private int CurrentCompanyID = 0;
    /// <summary>
    /// Id of the skill or scanner whose pending update is counting down. For scanners it holds
    /// DiagnosticScannerID, and for skills it holds SkillID.
    /// </summary>
    private int CurrentRunningSkillID = 0;
    /// <summary>
    /// 0 marks a diagnostic scanner and values above 0 mark a skill category. The save statements
    /// include it in their WHERE clause, so it has to match the pending row's value or the update
    /// touches no row.
    /// </summary>
    private int CurrentRunningSkillCategoryID = 0;

    /// <summary>
    /// Seconds left on the running update. The coroutine rewrites it every frame, and every save
    /// path persists this in-memory value instead of rereading the table.
    /// </summary>
    private float CurrentRunningSkillUpdateDurationLeft;
    public Button btn_ReduceSkillTime;
    /// <summary>
    /// The five handlers are static events, so each one is removed again in OnDestroy; otherwise
    /// the events would keep calling a destroyed window.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        InstituteController.OnInstituteClicked += InstituteController_OnInstituteClicked;
        Company.OnCompanyDataLoaded += Company_OnCompanyDataLoaded;
        AbsenceTimer.OnAbsenceTimerCalculated += AbsenceTimer_OnAbsenceTimerCalculated;
        InstituteController.OnOpenSkillLearnTabClicked += InstituteController_OnOpenSkillLearnTabClicked;
        GameController.OnPreparingExitGame += GameController_OnPreparingExitGame;

        foreach (var item in SubPageData)
        {
            
            // Clearing first stops repeated Awake calls from stacking several listeners on the
            // same button. Each lambda captures its own loop item, so each button opens its own
            // page.
            item.SubPageMenuItem.GetComponent<Button>().onClick.RemoveAllListeners();
            item.SubPageMenuItem.GetComponent<Button>().onClick.AddListener(()=>
            {
                OpenIntituteSubPage(item.SubPage);
            });
        }
    }

    private void OnDestroy()
    {
        InstituteController.OnInstituteClicked -= InstituteController_OnInstituteClicked;
        Company.OnCompanyDataLoaded -= Company_OnCompanyDataLoaded;
        AbsenceTimer.OnAbsenceTimerCalculated -= AbsenceTimer_OnAbsenceTimerCalculated;
        InstituteController.OnOpenSkillLearnTabClicked -= InstituteController_OnOpenSkillLearnTabClicked;
        GameController.OnPreparingExitGame -= GameController_OnPreparingExitGame;
    }

    /// <summary>
    /// Writes the remaining seconds back into the pending row so the countdown resumes from there
    /// on the next launch.
    /// </summary>
    private void GameController_OnPreparingExitGame()
    {
        if (CurrentCompanyID > 0)
        {
            JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE CompanySkillUpdate SET DurationLeft=? WHERE CID=? and SkillID=? and SkillCategoryID=?", CurrentRunningSkillUpdateDurationLeft, CurrentCompanyID, CurrentRunningSkillID, CurrentRunningSkillCategoryID);
        }
    }

    /// <summary>
    /// Opens the window and, only when no update is counting down, selects the sub page for the
    /// skill. The page index is SkillID modulo 7, with a remainder of 0 mapped to 6. For example,
    /// SkillID 9 gives page 2 and SkillID 14 gives page 6.
    /// </summary>
    private void InstituteController_OnOpenSkillLearnTabClicked(int SkillID)
    {
        OpenWindow();
        //Check if running:
        if (CurrentRunningSkillUpdateDurationLeft <= 0)
        {
            int PIndex = 0;
            if (SkillID % 7 == 0)
            {
                PIndex = 6;
            }
            else
            {
                PIndex = SkillID % 7;
            }
            // Clicks the menu button through its onClick event instead of calling
            // OpenIntituteSubPage directly, so the same listener that Awake added runs.
            SubPageData.Where(x => x.PageIndex == PIndex).First().SubPageMenuItem.GetComponent<Button>().onClick.Invoke();
        }
    }

    /// <summary>
    /// Saves the remaining seconds only while a countdown is active. The null checks skip the save
    /// when the database singleton or its manager is missing.
    /// </summary>
    public override void CloseWindow()
    {
        if (CurrentRunningSkillUpdateDurationLeft > 0)
        {
            if(JaldeRexSingleton<DatabaseController>.Instance!=null&& JaldeRexSingleton<DatabaseController>.Instance.dbManager!=null)
            JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE CompanySkillUpdate SET DurationLeft=? WHERE CID=? and SkillID=? and SkillCategoryID=?", CurrentRunningSkillUpdateDurationLeft, CurrentCompanyID, CurrentRunningSkillID, CurrentRunningSkillCategoryID);
        }
        base.CloseWindow();
    }

    /// <summary>
    /// Persists progress when the app is paused. This is gated on a running skill id instead of on
    /// the remaining time, so a row with 0 seconds left can also be written.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (CurrentRunningSkillID > 0)
            {
                if (JaldeRexSingleton<DatabaseController>.Instance != null && JaldeRexSingleton<DatabaseController>.Instance.dbManager != null)
                    JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE CompanySkillUpdate SET DurationLeft=? WHERE CID=? and SkillID=? and SkillCategoryID=?", CurrentRunningSkillUpdateDurationLeft, CurrentCompanyID, CurrentRunningSkillID, CurrentRunningSkillCategoryID);
            }
        }
    }
    
    /// <summary>
    /// Charges GameSettings.SpeedUpValue_DiamondCost diamonds and cuts that share of the remaining
    /// time. If ReduceDiamond returns false, nothing changes.
    /// </summary>
    private void ReduceTimerClicked()
    {
        if (JaldeRexSingleton<GameController>.Instance.ReduceDiamond(GameSettings.SpeedUpValue_DiamondCost, "Skill " + CurrentRunningSkillID + " SpeedUP "))
        {
            // Removes a fraction of what is left, not of the full duration. For example, with 600
            // seconds left and a reduce percent of 0.25, 600 - 150 leaves 450.
            CurrentRunningSkillUpdateDurationLeft = CurrentRunningSkillUpdateDurationLeft - (CurrentRunningSkillUpdateDurationLeft * GameSettings.SpeedUpValue_ReducePercent);
            JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE CompanySkillUpdate SET DurationLeft=? WHERE CID=? and SkillID=? and SkillCategoryID=?", CurrentRunningSkillUpdateDurationLeft, CurrentCompanyID, CurrentRunningSkillID, CurrentRunningSkillCategoryID);
            // The running coroutine holds its own start value and elapsed time, so it is stopped
            // and restarted with the new remaining time. Otherwise it would keep counting from the
            // old value.
            StopAllCoroutines();
            StartCoroutine(UpdateSkillTimer(CurrentRunningSkillUpdateDurationLeft, CurrentRunningSkillID, CurrentRunningSkillCategoryID));

            //Play Sound:
            JaldeRexSingleton<SoundController>.Instance.PlaySound_InvitationRewardRecived();
        }
    }

    /// <summary>
    /// Applies the offline time reported by the absence timer to the pending update. Only the first
    /// CompanySkillUpdate row of the company is used.
    /// </summary>
    private void AbsenceTimer_OnAbsenceTimerCalculated(int IntValue)
    {
        SimpleSQL.SimpleDataTable SDT1 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM CompanySkillUpdate where CID=?", CurrentCompanyID);
        int Count = SDT1.rows.Count;
        if (Count > 0)
        {
            // Starts from the persisted DurationLeft, not the in-memory value, because the
            // in-memory value is not yet set after a fresh load.
            CurrentRunningSkillUpdateDurationLeft = float.Parse(SDT1.rows[0]["DurationLeft"].ToString());
            var SkillID = int.Parse(SDT1.rows[0]["SkillID"].ToString());
            CurrentRunningSkillID = SkillID;
            CurrentRunningSkillCategoryID = int.Parse(SDT1.rows[0]["SkillCategoryID"].ToString());
            // IntValue is subtracted as seconds. For example, 300 stored and 500 absent gives
            // -200, which is clamped to 0. The restarted coroutine then skips its wait and
            // completes the update on the next frame.
            CurrentRunningSkillUpdateDurationLeft = CurrentRunningSkillUpdateDurationLeft - IntValue;
            if (CurrentRunningSkillUpdateDurationLeft < 0)
            {
                CurrentRunningSkillUpdateDurationLeft = 0;
            }
            else
            {
                // Applies the same panel thresholds as the coroutine. Below 60 seconds the panel
                // hides, at 61 or more it shows, and between 60 and 61 it keeps its current state.
                if (Container.activeInHierarchy)
                {
                    if (SkillRunningSpeedUpPanel.activeInHierarchy && CurrentRunningSkillUpdateDurationLeft < 60)
                    {
                        SkillRunningSpeedUpPanel.gameObject.SetActive(false);
                    }
                    else if (!SkillRunningSpeedUpPanel.activeInHierarchy && CurrentRunningSkillUpdateDurationLeft >= 61)
                    {
                        SkillRunningSpeedUpPanel.gameObject.SetActive(true);
                    }

                }

            }
            
            // Replaces any countdown still running from before the absence with one that starts at
            // the reduced time.
            StopAllCoroutines();
            StartCoroutine(UpdateSkillTimer(CurrentRunningSkillUpdateDurationLeft,SkillID, CurrentRunningSkillCategoryID));
        }
    }

    /// <summary>
    /// Caches the selected company's database id, which every later query uses. It also fills the
    /// speed-up cost and percent labels and binds the speed-up button once per load.
    /// </summary>
    private void Company_OnCompanyDataLoaded(int IntValue)
    {
        CurrentCompanyID = JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID;

        txt_SpeedUpValue.text = GameSettings.SpeedUpValue_DiamondCost.ToString("N0");
        // The "P0" format shows the percent as a whole number, so a fraction such as 0.25 is shown
        // as 25 percent next to the translated "ReducePercent" text.
        txt_ReduceValue.text = LocalizationManager.GetTranslation("ReducePercent") +" "+ GameSettings.SpeedUpValue_ReducePercent.ToString("P0");
        // Clearing before adding keeps repeated company loads from charging the player several
        // times per click.
        btn_ReduceSkillTime.onClick.RemoveAllListeners();
        btn_ReduceSkillTime.onClick.AddListener(ReduceTimerClicked);
    }

    private void InstituteController_OnInstituteClicked()
    {
        OpenWindow();
    }


    /// <summary>
    /// Forces a full rebuild of the lists on every open by marking the cached rows stale before
    /// redrawing.
    /// </summary>
    public override void OpenWindow()
    {
        base.OpenWindow();
        DataUptodate = false;
        UpdateVisualData();
    }

    /// <summary>
    /// Starts learning a diagnostic scanner, but only if the company does not own it yet. If
    /// Learn_Cost_Diamond is above 0 the scanner costs diamonds; otherwise it costs
    /// Learn_Cost_Money.
    /// </summary>
    void UpdateSkill(StaticDiagnosticScanner SkillItem)
    {
        // Category 0 marks this pending update as a scanner. The save statements and the
        // completion branch in UpdateSkillTimer rely on this value.
        CurrentRunningSkillCategoryID = 0;
        SimpleSQL.SimpleDataTable SDT1 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM DiagnosticScanner where CID=? and DiagnosticID=?", CurrentCompanyID, SkillItem.DiagnosticScannerID);
        int Count = SDT1.rows.Count;
        if (Count <= 0)
        {
            if (SkillItem.Learn_Cost_Diamond > 0)
            {
                if (JaldeRexSingleton<GameController>.Instance.ReduceDiamond(SkillItem.Learn_Cost_Diamond, "Learn " + SkillItem.DiagnosticScannerName))
                {
                    // Inserts the pending row at level 1 with category 0, and DurationLeft starts
                    // at the full Learn_Duration. A result of -1 is treated as a failed insert,
                    // and the charge is refunded.
                    var result = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("INSERT INTO CompanySkillUpdate (CID,SkillID,SkillLevel,UpdateDuration,DurationLeft,SkillCategoryID) VALUES (?, ?, 1, ?, ?, 0)", CurrentCompanyID, SkillItem.DiagnosticScannerID, SkillItem.Learn_Duration, SkillItem.Learn_Duration);
                    if (result == -1)
                    {
                        //Refund
                        JaldeRexSingleton<GameController>.Instance.AddDiamond(SkillItem.Learn_Cost_Diamond, "Refund Learn " + SkillItem.DiagnosticScannerName + " ");
                        StopAllCoroutines();
                        StartCoroutine(UpdateSkillTimer(SkillItem.Learn_Duration, 1, 0));
                    }
                    else
                    {
                        // On success the training runs and the lists are marked stale.
                        // UpdateVisualData then finds the new row and switches to the running view.
                        CurrentRunningSkillID = SkillItem.DiagnosticScannerID;
                        CurrentRunningSkillUpdateDurationLeft = SkillItem.Learn_Duration;
                        DataUptodate = false;
                    }
                    // Redraws in both outcomes. After a successful insert, the pending row makes
                    // the view switch to the running panel and start the countdown.
                    UpdateVisualData();
                }
            }
            else
            {
                // RemoveMoney returning false means the charge did not go through, so no row is
                // inserted and the view is left unchanged.
                if (JaldeRexSingleton<GameController>.Instance.SelectedCompany.RemoveMoney(SkillItem.Learn_Cost_Money, "Learn " + SkillItem.DiagnosticScannerName))
                {
                    var result = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("INSERT INTO CompanySkillUpdate (CID,SkillID,SkillLevel,UpdateDuration,DurationLeft,SkillCategoryID) VALUES (?, ?, 1, ?, ?, 0)", CurrentCompanyID, SkillItem.DiagnosticScannerID, SkillItem.Learn_Duration, SkillItem.Learn_Duration);
                    if (result == -1)
                    {
                        //Refund
                        JaldeRexSingleton<GameController>.Instance.SelectedCompany.AddMoney(SkillItem.Learn_Cost_Money, "Refund Learn " + SkillItem.DiagnosticScannerName + " ");
                        StopAllCoroutines();
                        StartCoroutine(UpdateSkillTimer(SkillItem.Learn_Duration, 1, 0));
                    }
                    else
                    {
                        CurrentRunningSkillID = SkillItem.DiagnosticScannerID;
                        CurrentRunningSkillUpdateDurationLeft = SkillItem.Learn_Duration;
                        DataUptodate = false;
                    }
                    UpdateVisualData();
                }
            }
        }

    }


    /// <summary>
    /// Buys the next level of a skill. The current level is read from CompanySkill, and a missing
    /// row counts as level 0.
    /// </summary>
    void UpdateSkill(StaticSkill SkillItem)
    {
        //First read current skill level
        SimpleSQL.SimpleDataTable SDT1 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM CompanySkill where CID=? and SkillID=?", CurrentCompanyID, SkillItem.SkillID);
        // Only the first CompanySkill row of the company and skill is read.
        int Count = SDT1.rows.Count;
        var CurrentSkillLevel = 0;
        if (Count > 0)
        {
            CurrentSkillLevel = int.Parse(SDT1.rows[0]["SkillLevel"].ToString());
        }

        // For example, a stored level of 2 makes the code look up the level data entry with Level
        // 3.
        var NextLevelID = CurrentSkillLevel + 1;
        var SkillInformation = SkillItem.skillLevelDataList.Find((x) => x.Level == NextLevelID);
        // The category is set before the payment check, so it changes even when the purchase is
        // then declined.
        CurrentRunningSkillCategoryID = SkillItem.SkillCategoryID;
        // A null entry means no further level exists, so a maxed skill costs nothing and nothing
        // is inserted.
        if (SkillInformation != null)
        {
            // If the level's Diamond cost is above 0 it is charged in diamonds; otherwise its
            // Money cost is charged.
            if (SkillInformation.Diamond > 0)
            {
                if (JaldeRexSingleton<GameController>.Instance.ReduceDiamond(SkillInformation.Diamond, "UpdateSkill " + SkillItem.SkillName + " " + NextLevelID))
                {
                    var result = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("INSERT INTO CompanySkillUpdate (CID,SkillID,SkillLevel,UpdateDuration,DurationLeft,SkillCategoryID) VALUES (?, ?, ?, ?, ?, ?)", CurrentCompanyID, SkillItem.SkillID, NextLevelID, SkillInformation.Duration, SkillInformation.Duration, SkillItem.SkillCategoryID);
                    if (result == -1)
                    {
                        //Refund
                        JaldeRexSingleton<GameController>.Instance.AddDiamond(SkillInformation.Diamond, "Refund UpdateSkill " + SkillItem.SkillName + " " + NextLevelID);
                        StopAllCoroutines();
                        StartCoroutine(UpdateSkillTimer(SkillInformation.Duration, NextLevelID, CurrentRunningSkillCategoryID));
                    }
                    else
                    {
                        CurrentRunningSkillID = SkillItem.SkillID;
                        CurrentRunningSkillUpdateDurationLeft = SkillInformation.Duration;
                        DataUptodate = false;
                    }
                    UpdateVisualData();
                }
            }
            else
            {
                if (JaldeRexSingleton<GameController>.Instance.SelectedCompany.RemoveMoney(SkillInformation.Money, "UpdateSkill " + SkillItem.SkillName + " " + NextLevelID))
                {
                    var result = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("INSERT INTO CompanySkillUpdate (CID,SkillID,SkillLevel,UpdateDuration,DurationLeft,SkillCategoryID) VALUES (?, ?, ?, ?, ?, ?)", CurrentCompanyID, SkillItem.SkillID, NextLevelID, SkillInformation.Duration, SkillInformation.Duration, SkillItem.SkillCategoryID);
                    if (result == -1)
                    {
                        //Refund
                        JaldeRexSingleton<GameController>.Instance.SelectedCompany.AddMoney(SkillInformation.Money, "Refund UpdateSkill " + SkillItem.SkillName + " " + NextLevelID);
                        StopAllCoroutines();
                        StartCoroutine(UpdateSkillTimer(SkillInformation.Duration, NextLevelID, CurrentRunningSkillCategoryID));
                    }
                    else
                    {
                        CurrentRunningSkillID = SkillItem.SkillID;
                        CurrentRunningSkillUpdateDurationLeft = SkillInformation.Duration;
                        DataUptodate = false;
                    }
                    UpdateVisualData();
                }
            }
        }
    }

    /// <summary>
    /// Counts waitTime down frame by frame, then turns the pending row into a finished skill level
    /// or an owned scanner, deletes the row and redraws. SkillCategoryID picks which table is
    /// written.
    /// </summary>
    IEnumerator UpdateSkillTimer(float waitTime, int SkillID,int SkillCategoryID)
    {
        // UpdateVisualData reads this flag to decide whether the in-memory remaining time is
        // fresher than the value stored in the database.
        CR_running = true;
        float timeElapsed = 0;
        // A waitTime of 0 or less skips the countdown and completes after a single frame.
        if (waitTime > 0)
        {
            // Time.deltaTime accumulates in real frame time. For example, with a waitTime of 10 at
            // 60 frames per second, the loop runs about 600 frames.
            while (timeElapsed < waitTime)
            {
                timeElapsed += Time.deltaTime;
                float secondsLeft = waitTime - timeElapsed;
                CurrentRunningSkillUpdateDurationLeft = secondsLeft;
                // The speed-up label shows how many seconds the speed-up would remove, which is
                // the remaining time times the reduce percent.
                if (CurrentRunningSkillUpdateDurationLeft >= 61)
                {
                    txt_SpeedUpTimer.text = LocalizationManager.GetTranslation("ReduceTime")+" " + GameSettings.getFormattedSeconds((int)(CurrentRunningSkillUpdateDurationLeft * GameSettings.SpeedUpValue_ReducePercent));
                }

                // The speed-up panel is only toggled while the window's container is shown. A
                // hidden window leaves the panel as it was.
                if (Container.activeInHierarchy)
                {
                    if (SkillRunningSpeedUpPanel.activeInHierarchy && CurrentRunningSkillUpdateDurationLeft < 60)
                    {
                        SkillRunningSpeedUpPanel.gameObject.SetActive(false);
                    }
                    else if (!SkillRunningSpeedUpPanel.activeInHierarchy && CurrentRunningSkillUpdateDurationLeft >= 61)
                    {
                        SkillRunningSpeedUpPanel.gameObject.SetActive(true);
                    }
                    
                }
                // The cast to int truncates, so 59.9 seconds is shown as 59.
                txt_SkillUpdateTimer.text = GameSettings.getFormattedSeconds((int)CurrentRunningSkillUpdateDurationLeft);
                yield return null;
            }
        }
        else
        {
            // Clears the shared value so the save paths write 0 for an update that is already
            // complete.
            CurrentRunningSkillUpdateDurationLeft = 0;
            yield return null;
        }

        // The row is looked up by company and skill id only. Its stored SkillLevel is the level
        // this update grants.
        SimpleSQL.SimpleDataTable SDT1 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM CompanySkillUpdate where CID=? and SkillID=?", CurrentCompanyID, SkillID);
        int Count = SDT1.rows.Count;
        if (Count > 0)
        {
            CurrentRunningSkillCategoryID = int.Parse(SDT1.rows[0]["SkillCategoryID"].ToString());
            // Categories above 0 are skills and go into CompanySkill. Category 0 falls through to
            // DiagnosticScanner ownership.
            if (SkillCategoryID > 0)
            {
                SimpleSQL.SimpleDataTable SDT2 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM CompanySkill where CID=? and SkillID=?", CurrentCompanyID, SkillID);
                int Count2 = SDT2.rows.Count;
                // The new level comes from the pending row in SDT1, not from SDT2, because the
                // pending row holds the level that was bought.
                var CurrentSkillLevel = int.Parse(SDT1.rows[0]["SkillLevel"].ToString());
                if (Count2 > 0)
                {

                    // An existing skill row is raised to the bought level. If there is no row yet,
                    // one is inserted at level 1, which matches a first purchase.
                    JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE CompanySkill SET SkillLevel=? WHERE CID=? and SkillID=?", CurrentSkillLevel, CurrentCompanyID, SkillID);
                    DataUptodate = false;
                }
                else
                {
                    JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("INSERT INTO CompanySkill (CID,SkillID,SkillLevel) VALUES (?, ?, 1)", CurrentCompanyID, SkillID);
                    DataUptodate = false;
                }
            }
            else
            {
                // Ownership is only inserted if missing, so completing the same scanner twice does
                // not add a duplicate row.
                SimpleSQL.SimpleDataTable SDT2 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM DiagnosticScanner where CID=? and DiagnosticID=?", CurrentCompanyID, SkillID);
                int Count2 = SDT2.rows.Count;
                if (Count2 <= 0)
                {
                    JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("INSERT INTO DiagnosticScanner (CID,DiagnosticID) VALUES (?, ?)", CurrentCompanyID, SkillID);
                    DataUptodate = false;
                }
            }
            // Removes the pending row by its ID so that UpdateVisualData sees no running update
            // and shows the lists again.
            JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("DELETE FROM CompanySkillUpdate WHERE ID=?", int.Parse(SDT1.rows[0]["ID"].ToString()));
        }

        // Stopping every coroutine here also stops this one at its next yield, and
        // UpdateVisualData may then start a fresh countdown if another pending row exists.
        StopAllCoroutines();
        UpdateVisualData();
        CR_running = false;
    }


    /// <summary>
    /// Moves rows whose name ends in the digit 1 to the end of the container, so rows that are
    /// still learnable or locked come first and owned ones come last.
    /// </summary>
    IEnumerator ReOrderTransformChildList(Transform Container)
    {
        // The short wait lets Destroy finish removing the old bars, which happens at the end of
        // the frame, before the children are counted.
        yield return new WaitForSeconds(0.05f);
        int ChildCount = Container.childCount;
        var CurrentChild = 0;
        for (int i = 0; i < ChildCount; i++)
        {
            var child = Container.GetChild(CurrentChild);
            // Only the last character of the name is parsed. Scanner bars end in "_1" when owned
            // and "_0" otherwise, so the parse reads that flag.
            var MaxSkillLevel = int.Parse(child.gameObject.name[child.gameObject.name.Length - 1].ToString());
            // A moved child shifts the next child into the same index, so the index only advances
            // when a child stays. For example, [A_1, B_0, C_1] becomes [B_0, A_1, C_1].
            if (MaxSkillLevel == 1)
            {
                child.SetAsLastSibling();
            }
            else
            {
                CurrentChild = CurrentChild + 1;
            }
        }
    }

    /// <summary>
    /// True while a countdown coroutine is running, including the frame in which it finishes.
    /// </summary>
    bool CR_running = false;
    /// <summary>
    /// False means the lists must be rebuilt. A completed or newly started update sets it to false,
    /// and a finished rebuild sets it back to true.
    /// </summary>
    bool DataUptodate = false;
    /// <summary>
    /// Shows either the running-update panel, when the company has a pending row, or the learnable
    /// lists. It also restarts the countdown from the best known remaining time.
    /// </summary>
    void UpdateVisualData()
    {
        // Only one pending row is handled; when several exist, the first row returned drives the
        // panel and the countdown.
        SimpleSQL.SimpleDataTable SDT1 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM CompanySkillUpdate where CID=?", CurrentCompanyID);
        int Count = SDT1.rows.Count;
        if (Count > 0)
        {
            SkillRunningUpdateContainer.SetActive(true);
            IntituteSubPageMenu.SetActive(false);
            IntituteSubPages.SetActive(false);
            CurrentRunningSkillCategoryID = int.Parse(SDT1.rows[0]["SkillCategoryID"].ToString());
            var SkillID = int.Parse(SDT1.rows[0]["SkillID"].ToString());
            var SkillLevel = int.Parse(SDT1.rows[0]["SkillLevel"].ToString());
            // While a countdown runs, the in-memory value is newer than the value stored in the
            // database, so it is kept. Otherwise the stored value is loaded.
            if (!CR_running)
                CurrentRunningSkillUpdateDurationLeft = float.Parse(SDT1.rows[0]["DurationLeft"].ToString());
            
            CurrentRunningSkillID = SkillID;

            // Restarting here means each redraw replaces the countdown instead of running a second
            // one next to it.
            StopAllCoroutines();
            StartCoroutine(UpdateSkillTimer(CurrentRunningSkillUpdateDurationLeft, SkillID, CurrentRunningSkillCategoryID));

            // Category 0 or below is looked up in the scanner list, and anything above 0 in the
            // skill list, matching how the pending row was inserted.
            if (CurrentRunningSkillCategoryID <= 0)
            {
                //Diagnostic Tool:
                var SSI = JaldeRexSingleton<GameController>.Instance.staticData.StaticDiagnosticScannerList.Find((x) => x.DiagnosticScannerID == SkillID);
                txt_UpdateName.text = SSI.DiagnosticScannerName;
                img_SkillImage.sprite = SSI.DiagnosticScannerImage;
            }
            else
            {
                var SSI = JaldeRexSingleton<GameController>.Instance.staticData.StaticSkillList.Find((x) => x.SkillID == SkillID);
                txt_UpdateName.text = SSI.SkillName + " Level: " + SkillLevel;
                img_SkillImage.sprite = SSI.SkillImage;
            }
            
        }
        else
        {
            // With no pending row the menu and pages come back, and the lists are only rebuilt
            // when DataUptodate is false.
            txt_UpdateName.text = string.Empty;
            SkillRunningUpdateContainer.SetActive(false);
            IntituteSubPageMenu.SetActive(true);
            IntituteSubPages.SetActive(true);

            // A rebuild destroys and re-creates every bar and runs one or more database queries
            // per bar, which is why it is cached behind this flag.
            if (!DataUptodate)
            {
                //Clear Repairing List
                foreach (Transform child in SV_Container_DiagnosticTools)
                {
                    Destroy(child.gameObject);
                }

                //Fill Repairing List
                foreach (StaticDiagnosticScanner SkillItem in JaldeRexSingleton<GameController>.Instance.staticData.StaticDiagnosticScannerList)
                {
                    var tmp_SkillBar = Instantiate(prefab_RepairingSkillBar, SV_Container_DiagnosticTools);
                    // The name is given an ownership suffix further down.
                    // ReOrderTransformChildList reads the last character of that suffix.
                    tmp_SkillBar.name = "SkillBar_0_" + SkillItem.DiagnosticScannerID;
                    tmp_SkillBar.transform.Find("CostBackground").gameObject.SetActive(true);
                    RectTransform _RectTransform = tmp_SkillBar.GetComponent<RectTransform>();
                    // Rows start at height 100 with the cost strip visible. Owned or maxed rows
                    // shrink to 80 and hide the cost strip.
                    _RectTransform.sizeDelta = new Vector2(0, 100);
                    GameObject completed = tmp_SkillBar.transform.Find("SkillCompleted").gameObject;
                    completed.SetActive(false);
                    Image img_iconSkill = tmp_SkillBar.transform.Find("img_Skill").GetComponent<Image>();
                    img_iconSkill.sprite = SkillItem.DiagnosticScannerImage;
                    Image img_SkillCostIcon = tmp_SkillBar.transform.Find("CostBackground/img_SkillCost").GetComponent<Image>();
                    Text txt_SkillDuration = tmp_SkillBar.transform.Find("CostBackground/txt_SkillDuartionValue").GetComponent<Text>();
                    Text txt_SkillCost = tmp_SkillBar.transform.Find("CostBackground/txt_SkillCostValue").GetComponent<Text>();
                    Text txt_SkillName = tmp_SkillBar.transform.Find("txt_SkillName").GetComponent<Text>();
                    Text txt_SkillLevel = tmp_SkillBar.transform.Find("txt_SkillLevel").GetComponent<Text>();
                    Button Btn_Update = tmp_SkillBar.transform.Find("btn_StartLearningSkill").GetComponent<Button>();
                    Btn_Update.gameObject.SetActive(true);
                    Text txt_UpdateText = tmp_SkillBar.transform.Find("btn_StartLearningSkill/txt_UpgradeText").GetComponent<Text>();

                    txt_SkillName.text = SkillItem.DiagnosticScannerName;

                    //Check is its allredy unloced
                    SimpleSQL.SimpleDataTable SDT2 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM DiagnosticScanner where CID=? and DiagnosticID=?", CurrentCompanyID, SkillItem.DiagnosticScannerID);
                    // Any ownership row marks the scanner as learned, so the bar shows the
                    // completed mark and no button.
                    int Count2 = SDT2.rows.Count;
                    if (Count2 > 0)
                    {
                        Btn_Update.interactable = false;
                        _RectTransform.sizeDelta = new Vector2(0, 80);
                        tmp_SkillBar.transform.Find("CostBackground").gameObject.SetActive(false);
                        Btn_Update.gameObject.SetActive(false);
                        completed.SetActive(true);
                        txt_SkillLevel.gameObject.SetActive(false);
                        // The suffix 1 makes the reorder coroutine move this bar to the end of the
                        // list.
                        tmp_SkillBar.name = "SkillBar_0_" + SkillItem.DiagnosticScannerID + "_1";
                    }
                    else
                    {

                        txt_UpdateText.text = LocalizationManager.GetTranslation("Learn");
                        txt_SkillLevel.gameObject.SetActive(false);

                        //Check if needed skills are available
                        var NeededRequirementsAvailable = true;
                        // Every listed prerequisite scanner must be owned. A single missing
                        // prerequisite hides the button and the cost, without showing the
                        // completed mark.
                        if (SkillItem.NeededSkillList.Count >= 1)
                        {
                            foreach (var NeededSkillItem in SkillItem.NeededSkillList)
                            {
                                SimpleSQL.SimpleDataTable SDT3 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM DiagnosticScanner where CID=? and DiagnosticID=?", CurrentCompanyID, NeededSkillItem.NeededSkillID);
                                int Count3 = SDT3.rows.Count;

                                if (Count3 <= 0)
                                {
                                    NeededRequirementsAvailable = false;
                                }
                            }
                        }

                        // The button is only bound when prerequisites are met, so a locked bar has
                        // no click action at all.
                        if (NeededRequirementsAvailable)
                        {

                            // The same rule as UpdateSkill decides the currency shown: a positive
                            // diamond cost shows diamonds, and otherwise the money cost is shown
                            // with two decimals.
                            if (SkillItem.Learn_Cost_Diamond > 0)
                            {
                                txt_SkillCost.text = SkillItem.Learn_Cost_Diamond.ToString("N0");
                                img_SkillCostIcon.sprite = IconDiamond;
                            }
                            else
                            {
                                txt_SkillCost.text = SkillItem.Learn_Cost_Money.ToString("N2");
                                img_SkillCostIcon.sprite = IconMoney;
                            }

                            txt_SkillDuration.text = GameSettings.getFormattedSeconds(SkillItem.Learn_Duration);
                            Btn_Update.onClick.RemoveAllListeners();
                            Btn_Update.onClick.AddListener(() =>
                            {
                                UpdateSkill(SkillItem);
                            });
                        }
                        else
                        {
                            Btn_Update.gameObject.SetActive(false);
                            completed.SetActive(false);
                            tmp_SkillBar.transform.Find("CostBackground").gameObject.SetActive(false);
                        }
                        // The suffix 0 keeps unowned bars, whether learnable or locked, ahead of
                        // owned ones after the reorder.
                        tmp_SkillBar.name = "SkillBar_0_" + SkillItem.DiagnosticScannerID + "_0";
                    }
                }

                // Runs after the 0.05 second delay, so it reorders the scanner container once all
                // bars of this rebuild are in place.
                StartCoroutine(ReOrderTransformChildList(SV_Container_DiagnosticTools));

                //Clear Engine List
                foreach (Transform child in SV_Container_Engine)
                {
                    Destroy(child.gameObject);
                }

                //Clear Battery List
                foreach (Transform child in SV_Container_Battery)
                {
                    Destroy(child.gameObject);
                }

                //Clear Rims List
                foreach (Transform child in SV_Container_Rims)
                {
                    Destroy(child.gameObject);
                }

                //Clear Brakes List
                foreach (Transform child in SV_Container_Brakes)
                {
                    Destroy(child.gameObject);
                }

                //Clear Windows List
                foreach (Transform child in SV_Container_Windows)
                {
                    Destroy(child.gameObject);
                }

                //Clear Body List
                foreach (Transform child in SV_Container_Body)
                {
                    Destroy(child.gameObject);
                }

                // Skill bars are created under the scanner container and then moved to their
                // category container below.
                foreach (StaticSkill SkillItem in JaldeRexSingleton<GameController>.Instance.staticData.StaticSkillList)
                {

                    var tmp_SkillBar = Instantiate(prefab_RepairingSkillBar, SV_Container_DiagnosticTools);
                    // The name ends in the skill id. The reorder coroutine only scans the scanner
                    // container, so it only sees these bars if their category is not one of the
                    // reparented ones.
                    tmp_SkillBar.name = "SkillBar_" + SkillItem.SkillCategoryID+ "_" + SkillItem.SkillID;
                    tmp_SkillBar.transform.Find("CostBackground").gameObject.SetActive(true);
                    RectTransform _RectTransform = tmp_SkillBar.GetComponent<RectTransform>();
                    _RectTransform.sizeDelta = new Vector2(0, 100);
                    GameObject completed = tmp_SkillBar.transform.Find("SkillCompleted").gameObject;
                    completed.SetActive(false);
                    Image img_iconSkill = tmp_SkillBar.transform.Find("img_Skill").GetComponent<Image>();
                    img_iconSkill.sprite = SkillItem.SkillImage;
                    Image img_SkillCostIcon = tmp_SkillBar.transform.Find("CostBackground/img_SkillCost").GetComponent<Image>();
                    Text txt_SkillDuration = tmp_SkillBar.transform.Find("CostBackground/txt_SkillDuartionValue").GetComponent<Text>();
                    Text txt_SkillCost = tmp_SkillBar.transform.Find("CostBackground/txt_SkillCostValue").GetComponent<Text>();
                    Text txt_SkillName = tmp_SkillBar.transform.Find("txt_SkillName").GetComponent<Text>();
                    Text txt_SkillLevel = tmp_SkillBar.transform.Find("txt_SkillLevel").GetComponent<Text>();
                    Button Btn_Update = tmp_SkillBar.transform.Find("btn_StartLearningSkill").GetComponent<Button>();
                    Btn_Update.gameObject.SetActive(true);
                    Text txt_UpdateText = tmp_SkillBar.transform.Find("btn_StartLearningSkill/txt_UpgradeText").GetComponent<Text>();

                    txt_SkillName.text = SkillItem.SkillName;

                    // A missing CompanySkill row counts as level 0, which makes level 1 the next
                    // level.
                    SimpleSQL.SimpleDataTable SDT2 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM CompanySkill where CID=? and SkillID=?", CurrentCompanyID, SkillItem.SkillID);
                    int Count2 = SDT2.rows.Count;
                    var SkillLevel = 0;
                    if (Count2 > 0)
                    {
                        SkillLevel = int.Parse(SDT2.rows[0]["SkillLevel"].ToString());
                    }

                    // For example, a stored level 2 shows "2" on the level label and looks up the
                    // level data for Level 3 to fill the cost and duration.
                    var NextLevelID = SkillLevel + 1;
                    txt_SkillLevel.text = SkillLevel.ToString("N0");
                    var SkillInformation = SkillItem.skillLevelDataList.Find((x) => x.Level == NextLevelID);
                    // A null entry means the skill is at its last level, so the bar turns into the
                    // completed layout.
                    if (SkillInformation != null)
                    {
                        if (SkillInformation.Diamond > 0)
                        {
                            txt_SkillCost.text = SkillInformation.Diamond.ToString("N0");
                            img_SkillCostIcon.sprite = IconDiamond;
                        }
                        else
                        {
                            txt_SkillCost.text = SkillInformation.Money.ToString("N2");
                            img_SkillCostIcon.sprite = IconMoney;
                        }
                        txt_SkillDuration.text = GameSettings.getFormattedSeconds(SkillInformation.Duration);
                    }
                    else
                    {
                        // Same collapsed completed layout as for an owned scanner.
                        _RectTransform.sizeDelta = new Vector2(0, 80);
                        tmp_SkillBar.transform.Find("CostBackground").gameObject.SetActive(false);
                        Btn_Update.gameObject.SetActive(false);
                        completed.SetActive(true);
                    }

                    // Skills with more than one level entry show the level progress. A skill with a
                    // single entry is a single learn whose button is disabled once level 1 is reached.
                    if (SkillItem.skillLevelDataList.Count > 1)
                    {
                        // A next level of 1 means nothing has been learned yet, so the level label
                        // is hidden and the button just says "Learn".
                        if (NextLevelID == 1)
                        {
                            txt_UpdateText.text = LocalizationManager.GetTranslation("Learn");
                            txt_SkillLevel.gameObject.SetActive(false);
                        }
                        else
                        {
                            txt_UpdateText.text = LocalizationManager.GetTranslation("Learn")+ " -> Level: " + NextLevelID.ToString("N0");
                            txt_SkillLevel.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        txt_SkillLevel.gameObject.SetActive(false);
                        // Level 1 counts as learned for a single-entry skill, and the button stays
                        // visible but cannot be clicked.
                        if (SkillLevel == 1)
                        {
                            Btn_Update.interactable = false;
                        }
                        else
                        {
                            txt_UpdateText.text = LocalizationManager.GetTranslation("Learn");
                        }

                    }

                    Btn_Update.onClick.RemoveAllListeners();
                    Btn_Update.onClick.AddListener(() =>
                    {
                        UpdateSkill(SkillItem);
                    });

                    // The button is disabled if any prerequisite skill is missing or below its
                    // required level. For example, a needed level of 3 with a stored level of 2
                    // disables it.
                    if (SkillItem.NeededSkillList.Count > 0)
                    {
                        foreach (var NeededSkillItem in SkillItem.NeededSkillList)
                        {
                            SimpleSQL.SimpleDataTable SDT3 = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM CompanySkill where CID=? and SkillID=?", CurrentCompanyID, NeededSkillItem.NeededSkillID);
                            int Count3 = SDT3.rows.Count;

                            // A prerequisite without a CompanySkill row is treated as unmet.
                            if (Count3 > 0)
                            {
                                var NeededSkillLevel = int.Parse(SDT3.rows[0]["SkillLevel"].ToString());
                                if (NeededSkillLevel < NeededSkillItem.NeededSkillLevel)
                                {
                                    Btn_Update.interactable = false;
                                }
                            }
                            else
                            {
                                Btn_Update.interactable = false;
                            }
                        }
                    }


                    // Categories 1 to 5 and 7 each have their own container. A bar with any other
                    // category stays under the scanner container.
                    if (SkillItem.SkillCategoryID == 1)
                    {
                        tmp_SkillBar.transform.SetParent(SV_Container_Engine);
                    }
                    else if (SkillItem.SkillCategoryID == 2)
                    {
                        tmp_SkillBar.transform.SetParent(SV_Container_Battery);
                    }
                    else if (SkillItem.SkillCategoryID == 3)
                    {
                        tmp_SkillBar.transform.SetParent(SV_Container_Rims);
                    }
                    else if (SkillItem.SkillCategoryID == 4)
                    {
                        tmp_SkillBar.transform.SetParent(SV_Container_Brakes);
                    }
                    else if (SkillItem.SkillCategoryID == 5)
                    {
                        tmp_SkillBar.transform.SetParent(SV_Container_Windows);
                    }
                    else if (SkillItem.SkillCategoryID == 7)
                    {
                        tmp_SkillBar.transform.SetParent(SV_Container_Body);
                    }
                }
                // Marks the rebuilt lists as current, so later redraws without a state change skip
                // the destroy and rebuild.
                DataUptodate = true;
            }


        }
    }
}
