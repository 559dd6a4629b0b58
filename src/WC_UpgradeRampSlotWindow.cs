/*
 * Runs the same three-step upgrade flow as the park slot window, but for vehicle ramp slots, using
 * the VehicleRampSlots table and GameController's ramp events. A slot ID arrives through a static
 * event, the handler loads that slot's type and lays out the panel, and the buttons charge for the
 * next level, save it, redraw the panel through the same handler and report completion. State
 * shared between the calls is the stored slot ID and type, so no upgrade can target the right row
 * until the event has fired at least once.
 */
using UnityEngine;
using UnityEngine.UI; 
 
public class WC_UpgradeRampSlotWindow : WindowController
{
    /// <summary>
    /// Wired in Awake to target levels 2, 3 and 4. Only the button matching the current type is
    /// left interactable.
    /// </summary>
    public Button btn_Upgrade_1;
    public Button btn_Upgrade_2;
    public Button btn_Upgrade_3;

    public GameObject Upgrade_1_Cost_Icon;
    public GameObject Upgrade_2_Cost_Icon;
    public GameObject Upgrade_3_Cost_Icon;

    public GameObject Upgrade_1_Cost_Value;
    public GameObject Upgrade_2_Cost_Value;
    public GameObject Upgrade_3_Cost_Value;

    public GameObject Upgrade_1_Completed;
    public GameObject Upgrade_2_Completed;
    public GameObject Upgrade_3_Completed;

    /// <summary>
    /// Filled by the event handler. The ID decides which VehicleRampSlots row UpgradeToLevel
    /// updates, and it is 0 before any event.
    /// </summary>
    int CurrentVehicleRampSlotTypeID;
    int CurrentVehicleRampSlotID;

    override public void Awake()
    {
        base.Awake();

        // This is paired with the unsubscribe in OnDestroy, because a static event would otherwise
        // keep calling a destroyed window.
        GameController.OnRampSlotUpgradeClicked += GameController_OnRampSlotUpgradeClicked;

        // Clearing first leaves exactly one upgrade listener per button, even if listeners were
        // added before Awake.
        btn_Upgrade_1.onClick.RemoveAllListeners();
        btn_Upgrade_1.onClick.AddListener(() => { UpgradeToLevel(2); });

        btn_Upgrade_2.onClick.RemoveAllListeners();
        btn_Upgrade_2.onClick.AddListener(() => { UpgradeToLevel(3); });

        btn_Upgrade_3.onClick.RemoveAllListeners();
        btn_Upgrade_3.onClick.AddListener(() => { UpgradeToLevel(4); });
    }

    private void OnDestroy()
    {
        GameController.OnRampSlotUpgradeClicked -= GameController_OnRampSlotUpgradeClicked;
    }

    /// <summary>
    /// Maps each target level to its price: 1000 money for level 2, 1 diamond for level 3 and 5
    /// diamonds for level 4. A failed charge returns before any database write, and levels outside
    /// 2 to 4 are ignored.
    /// </summary>
    private void UpgradeToLevel(int NewLevel)
    {
        if (NewLevel == 2)
        {
            // For example, ramp slot 12 going to level 2 logs the reason
            // "UpgradeRampSlot12_Level2".
            if (GameController.Instance.SelectedCompany.RemoveMoney(1000, "UpgradeRampSlot" + CurrentVehicleRampSlotID + "_Level" + NewLevel))
            {
                int result = DatabaseController.Instance.dbManager.Execute("UPDATE VehicleRampSlots SET VehicleRampSlotTypeID=? WHERE VRSID=?", NewLevel, CurrentVehicleRampSlotID);

                // The refresh and the GameController notice only follow when Execute does not
                // report -1.
                if (result != -1)
                {
                    GameController_OnRampSlotUpgradeClicked(CurrentVehicleRampSlotID);
                    GameController.Instance.On_RampSlotUpgradeCompleted(CurrentVehicleRampSlotID);
                }
            }
        }
        else if (NewLevel == 3)
        {
            if (GameController.Instance.ReduceDiamond(1, "UpgradeRampSlot" + CurrentVehicleRampSlotID + "_Level" + NewLevel))
            {
                int result = DatabaseController.Instance.dbManager.Execute("UPDATE VehicleRampSlots SET VehicleRampSlotTypeID=? WHERE VRSID=?", NewLevel, CurrentVehicleRampSlotID);

                if (result != -1)
                {
                    // Redrawing through the handler reloads type 3, so step 3 becomes the only
                    // clickable button.
                    GameController_OnRampSlotUpgradeClicked(CurrentVehicleRampSlotID);
                    GameController.Instance.On_RampSlotUpgradeCompleted(CurrentVehicleRampSlotID);
                }
            }
        }
        else if (NewLevel == 4)
        {
            if (GameController.Instance.ReduceDiamond(5, "UpgradeRampSlot" + CurrentVehicleRampSlotID + "_Level" + NewLevel))
            {
                int result = DatabaseController.Instance.dbManager.Execute("UPDATE VehicleRampSlots SET VehicleRampSlotTypeID=? WHERE VRSID=?", NewLevel, CurrentVehicleRampSlotID);

                if (result != -1)
                {
                    GameController_OnRampSlotUpgradeClicked(CurrentVehicleRampSlotID);
                    GameController.Instance.On_RampSlotUpgradeCompleted(CurrentVehicleRampSlotID);
                    // After level 4 the handler skips OpenWindow because the type is above 3, so
                    // the window is closed explicitly.
                    this.CloseWindow();
                }
            }
        }
    }

    /// <summary>
    /// Called by the event and after each upgrade. It resets the slot type to 0 and makes all step
    /// widgets visible again before the query, so values from a previously shown slot do not carry
    /// over.
    /// </summary>
    private void GameController_OnRampSlotUpgradeClicked(int VehicleRampSlotID)
    {
        CurrentVehicleRampSlotTypeID = 0;
        CurrentVehicleRampSlotID = VehicleRampSlotID;

        Upgrade_1_Completed.SetActive(false);
        Upgrade_2_Completed.SetActive(false);
        Upgrade_3_Completed.SetActive(false);

        btn_Upgrade_1.gameObject.SetActive(true);
        btn_Upgrade_2.gameObject.SetActive(true);
        btn_Upgrade_3.gameObject.SetActive(true);

        Upgrade_1_Cost_Icon.gameObject.SetActive(true);
        Upgrade_2_Cost_Icon.gameObject.SetActive(true);
        Upgrade_3_Cost_Icon.gameObject.SetActive(true);

        Upgrade_1_Cost_Value.gameObject.SetActive(true);
        Upgrade_2_Cost_Value.gameObject.SetActive(true);
        Upgrade_3_Cost_Value.gameObject.SetActive(true);


        // The table is aliased VPS and its type column VPSTypeID, matching the names the park slot
        // query uses. The rows are limited to the selected company and the given VRSID.
        string cmdText = "SELECT VRSID,VPS.VID as VehicleID,VPS.VehicleRampSlotTypeID as VPSTypeID, VehicleTypeID,VehicleColorID " +
              "FROM VehicleRampSlots as VPS " +
              " LEFT JOIN Vehicles as V ON V.VID = VPS.VID " +
              "WHERE VPS.CID=? and VPS.VRSID=?";

        SimpleSQL.SimpleDataTable VehicleRampSlotRows = DatabaseController.Instance.dbManager.QueryGeneric(cmdText, GameController.Instance.SelectedCompany.CompanyDatabaseID, VehicleRampSlotID);

        // A missing row or an ID of 0 or less leaves the type at 0 and skips the layout branches.
        if (VehicleRampSlotRows.rows.Count > 0 && VehicleRampSlotID > 0)
        {
            CurrentVehicleRampSlotTypeID = int.Parse(VehicleRampSlotRows.rows[0]["VPSTypeID"].ToString());

            // With type 2, for example, step 1 is shown completed with its button and cost hidden,
            // step 2 is clickable and step 3 is not.
            if (CurrentVehicleRampSlotTypeID == 1)
            {
                btn_Upgrade_1.interactable = true;
                btn_Upgrade_2.interactable = false;
                btn_Upgrade_3.interactable = false;
            }
            else if (CurrentVehicleRampSlotTypeID == 2)
            {
                Upgrade_1_Completed.SetActive(true);
                btn_Upgrade_1.interactable = false;
                btn_Upgrade_1.gameObject.SetActive(false);

                Upgrade_1_Cost_Icon.gameObject.SetActive(false);
                Upgrade_1_Cost_Value.gameObject.SetActive(false);


                btn_Upgrade_2.interactable = true;
                btn_Upgrade_3.interactable = false;
            }
            else if (CurrentVehicleRampSlotTypeID == 3)
            {
                Upgrade_1_Completed.SetActive(true);
                Upgrade_2_Completed.SetActive(true);
                btn_Upgrade_1.interactable = false;
                btn_Upgrade_1.gameObject.SetActive(false);

                Upgrade_1_Cost_Icon.gameObject.SetActive(false);
                Upgrade_1_Cost_Value.gameObject.SetActive(false);

                btn_Upgrade_2.interactable = false;
                btn_Upgrade_2.gameObject.SetActive(false);

                Upgrade_2_Cost_Icon.gameObject.SetActive(false);
                Upgrade_2_Cost_Value.gameObject.SetActive(false);

                btn_Upgrade_3.interactable = true;
            }
            else if (CurrentVehicleRampSlotTypeID == 4)
            {
                Upgrade_1_Completed.SetActive(true);
                Upgrade_2_Completed.SetActive(true);
                Upgrade_3_Completed.SetActive(true);

                btn_Upgrade_1.interactable = false;
                btn_Upgrade_1.gameObject.SetActive(false);

                Upgrade_1_Cost_Icon.gameObject.SetActive(false);
                Upgrade_1_Cost_Value.gameObject.SetActive(false);

                btn_Upgrade_2.interactable = false;
                btn_Upgrade_2.gameObject.SetActive(false);

                Upgrade_2_Cost_Icon.gameObject.SetActive(false);
                Upgrade_2_Cost_Value.gameObject.SetActive(false);

                btn_Upgrade_3.interactable = false;
                btn_Upgrade_3.gameObject.SetActive(false);

                //When upgrades completed, hide the cost icon and value


                Upgrade_3_Cost_Icon.gameObject.SetActive(false);
                Upgrade_3_Cost_Value.gameObject.SetActive(false);
            }
        }

        // Types 0 to 3 open the window. Type 4 has nothing left to buy, and other values above 3
        // also keep it closed.
        if (CurrentVehicleRampSlotTypeID <= 3)
        {
            this.OpenWindow();
        }
    }
}
