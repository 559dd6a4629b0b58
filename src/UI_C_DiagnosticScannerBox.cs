/*
 * Fills one diagnostic scanner card and keeps its buttons in step with the company's stock.
 * UpdateData shows name, energy cost, duration and count, then picks a state from SkillLearned. It
 * shows select when stock is above zero and buy when it is zero. An unlearned card shows learn
 * when every needed skill has a database row, or is hidden otherwise. One shared handler is then
 * subscribed to the buy and count-change events to redraw select or buy for the matching scanner
 * ID, and OnDestroy removes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_C_DiagnosticScannerBox : MonoBehaviour
{
    public Text txt_DiagnosticScannerName;
    public Text txt_DiagnosticScannerCount;
    public Image img_DiagnosticScannerImage;
    public Text txt_EnergyCost;
    public Text txt_Duration;

    public Button btn_SelectDiagnosticScanner;
    public Button btn_BuyDiagnosticScanner;
    public Button btn_LearnDiagnosticScanner;

    /// <summary>
    /// Read by UpdateData only, so the caller sets it before each update.
    /// </summary>
    public bool SkillLearned;

    /// <summary>
    /// Set by UpdateData before the event handler is attached, so the handler always has a scanner
    /// to compare.
    /// </summary>
    StaticDiagnosticScanner DiagnosticScanner;

    //***
    //Aktualizace dat
    //***
    public void UpdateData(StaticDiagnosticScanner SDS, int VehicleLevel, int EquipmentCount)
    {
        DiagnosticScanner = SDS;

        txt_DiagnosticScannerName.text = SDS.DiagnosticScannerName;
        txt_EnergyCost.text = SDS.Diagnostic_Cost_Energy.ToString("N0");
        // Duration scales with vehicle level. For example, a 30-second scanner on a level 3
        // vehicle shows the formatting of 90 seconds.
        txt_Duration.text = GameSettings.getFormattedSeconds(SDS.Diagnostic_Duration * VehicleLevel);
        txt_DiagnosticScannerCount.text = EquipmentCount.ToString("N0");
        img_DiagnosticScannerImage.sprite = SDS.DiagnosticScannerImage;

        if (SkillLearned)
        {
            btn_LearnDiagnosticScanner.gameObject.SetActive(false);
            if (EquipmentCount > 0)
            {
                btn_SelectDiagnosticScanner.gameObject.SetActive(true);
                // Clearing runtime listeners first keeps one select action per button however many
                // times the card is updated.
                btn_SelectDiagnosticScanner.onClick.RemoveAllListeners();
                btn_SelectDiagnosticScanner.onClick.AddListener(() => {
                    JaldeRexSingleton<GameController>.Instance.On_DiagnosticScannerSelected(SDS.DiagnosticScannerID);
                });
                txt_DiagnosticScannerCount.gameObject.SetActive(true);
                btn_BuyDiagnosticScanner.gameObject.SetActive(false);
            }
            else
            {
                btn_BuyDiagnosticScanner.gameObject.SetActive(true);
                btn_BuyDiagnosticScanner.onClick.RemoveAllListeners();
                btn_BuyDiagnosticScanner.onClick.AddListener(() => {
                    JaldeRexSingleton<GameController>.Instance.BuyDiagnosticScannerClicked(SDS.DiagnosticScannerID);
                });

                btn_SelectDiagnosticScanner.gameObject.SetActive(false);
                txt_DiagnosticScannerCount.gameObject.SetActive(false);
            }

        }
        else
        {
            //Kontrola, zda jsou naučeny všechny potřebné skilly
            bool CanLearn = true;

            // An empty needed-skill list leaves CanLearn true, so the learn button shows.
            if (SDS.NeededSkillList.Count >= 1)
            {
                foreach (NeededSkill NS in SDS.NeededSkillList)
                {

                    // A needed skill counts as learned when the company has any DiagnosticScanner
                    // row with that skill's ID. One missing skill is enough to block learning.
                    SimpleSQL.SimpleDataTable SDT = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM DiagnosticScanner where CID=? and DiagnosticID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, NS.NeededSkillID);
                    int SkillCount = SDT.rows.Count;

                    if (SkillCount <= 0)
                    {
                        CanLearn = false;
                    }
                }
            }

            if (CanLearn)
            {
                btn_LearnDiagnosticScanner.gameObject.SetActive(true);
                btn_LearnDiagnosticScanner.onClick.RemoveAllListeners();
                btn_LearnDiagnosticScanner.onClick.AddListener(() =>
                {
                    // UI_Institute is looked up at click time, and the click is forwarded to its
                    // BuildingButton.
                    FindObjectOfType<UI_Institute>().BuildingButton.onClick.Invoke();
                });

                btn_BuyDiagnosticScanner.gameObject.SetActive(false);
                btn_SelectDiagnosticScanner.gameObject.SetActive(false);
                txt_DiagnosticScannerCount.gameObject.SetActive(false);
            }
            else
            {
                // Unmet skills hide the whole card, yet the event handlers below are still
                // attached.
                gameObject.SetActive(false);
            }


        }
        // Buying and count changes both go to one handler, which redraws the stock and buttons.
        // Removed first so a card updated again holds one subscription of each.
        JaldeRexSingleton<GameController>.Instance.OnDiagnosticScannerBuyed -= Instance_OnDiagnosticScannerCountChange;
        JaldeRexSingleton<GameController>.Instance.OnDiagnosticScannerCountChange -= Instance_OnDiagnosticScannerCountChange;
        JaldeRexSingleton<GameController>.Instance.OnDiagnosticScannerBuyed += Instance_OnDiagnosticScannerCountChange;
        JaldeRexSingleton<GameController>.Instance.OnDiagnosticScannerCountChange += Instance_OnDiagnosticScannerCountChange;
    }

    private void Instance_OnDiagnosticScannerCountChange(int DScannerID, int EquipmentCount)
    {


        // The buy and count events are shared by every card, so each card acts only on its own
        // scanner ID.
        if (DiagnosticScanner.DiagnosticScannerID == DScannerID)
        {
            txt_DiagnosticScannerCount.text = EquipmentCount.ToString("N0");
            if (EquipmentCount > 0)
            {
                btn_SelectDiagnosticScanner.gameObject.SetActive(true);
                btn_SelectDiagnosticScanner.onClick.RemoveAllListeners();
                btn_SelectDiagnosticScanner.onClick.AddListener(() => {
                    // Uses the field rather than UpdateData's argument, so the action follows the
                    // scanner set by the latest update.
                    JaldeRexSingleton<GameController>.Instance.On_DiagnosticScannerSelected(DiagnosticScanner.DiagnosticScannerID);
                });
                txt_DiagnosticScannerCount.gameObject.SetActive(true);
                btn_BuyDiagnosticScanner.gameObject.SetActive(false);
            }
            else
            {

                btn_BuyDiagnosticScanner.gameObject.SetActive(true);
                btn_BuyDiagnosticScanner.onClick.RemoveAllListeners();
                btn_BuyDiagnosticScanner.onClick.AddListener(() => {
                    JaldeRexSingleton<GameController>.Instance.BuyDiagnosticScannerClicked(DiagnosticScanner.DiagnosticScannerID);
                });

                btn_SelectDiagnosticScanner.gameObject.SetActive(false);
                txt_DiagnosticScannerCount.gameObject.SetActive(false);
            }
        }
    }

    private void OnDestroy()
    {
        // Skipped when Instance returns null. Otherwise the controller's events would keep
        // delegates referencing this destroyed card.
        if (JaldeRexSingleton<GameController>.Instance != null)
        {
            JaldeRexSingleton<GameController>.Instance.OnDiagnosticScannerBuyed -= Instance_OnDiagnosticScannerCountChange;
            JaldeRexSingleton<GameController>.Instance.OnDiagnosticScannerCountChange -= Instance_OnDiagnosticScannerCountChange;
        }
    }
}
