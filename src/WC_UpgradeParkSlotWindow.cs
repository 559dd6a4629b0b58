/*
 * Shows a three-step upgrade panel for one vehicle park slot and charges the player for each step.
 * A static GameController event hands in a slot ID, and the handler stores it, reads the slot's
 * current type from the database and sets which steps are done, hidden or clickable before opening
 * the window. Each button calls UpgradeToLevel with a fixed target level, which charges the
 * player, writes the new type back, reruns the same handler to redraw the panel and tells
 * GameController the upgrade finished. The handler must run before any button click, because
 * UpgradeToLevel updates the slot ID it stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class WC_UpgradeParkSlotWindow : WindowController
{
    /// <summary>
    /// Step buttons. Awake wires them to target levels 2, 3 and 4, so step N raises the slot type
    /// to N+1.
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
    /// Only the click handler sets these. The type stays 0 when no matching row is found, and the
    /// ID is the row UpgradeToLevel writes to.
    /// </summary>
    int CurrentVehicleParkSlotTypeID;
    int CurrentVehicleParkSlotID;

    override public void Awake()
    {
        base.Awake();

        // The event is static, so the matching unsubscribe in OnDestroy stops a destroyed window
        // from still receiving calls.
        GameController.OnParkSlotUpgradeClicked += GameController_OnParkSlotUpgradeClicked;

        btn_Upgrade_1.onClick.RemoveAllListeners();
        btn_Upgrade_1.onClick.AddListener(() => { UpgradeToLevel(2); });

        btn_Upgrade_2.onClick.RemoveAllListeners();
        btn_Upgrade_2.onClick.AddListener(() => { UpgradeToLevel(3); });

        btn_Upgrade_3.onClick.RemoveAllListeners();
        btn_Upgrade_3.onClick.AddListener(() => { UpgradeToLevel(4); });
    }

    private void OnDestroy()
    {
        GameController.OnParkSlotUpgradeClicked -= GameController_OnParkSlotUpgradeClicked;
    }

    /// <summary>
    /// Level 2 costs 1000 company money, level 3 costs 1 diamond and level 4 costs 5 diamonds. Any
    /// other value does nothing. The database row is written only after the charge call returns
    /// true.
    /// </summary>
    private void UpgradeToLevel(int NewLevel)
    {
        if (NewLevel == 2)
        {
            // The reason string joins the slot ID and the level, so slot 7 going to level 2 gives
            // "UpgradeParkSlot7_Level2".
            if (GameController.Instance.SelectedCompany.RemoveMoney(1000, "UpgradeParkSlot" + CurrentVehicleParkSlotID + "_Level" + NewLevel))
            {
                int result = DatabaseController.Instance.dbManager.Execute("UPDATE VehicleParkSlots SET VehicleParkSlotTypeID=? WHERE VPSID=?", NewLevel, CurrentVehicleParkSlotID);

                // The refresh and the completion notice run only when Execute does not return -1.
                if (result != -1)
                {
                    // Rerunning the handler rereads the new type, so the finished step shows as
                    // completed and the next one becomes clickable.
                    GameController_OnParkSlotUpgradeClicked(CurrentVehicleParkSlotID);
                    GameController.Instance.On_ParkSlotUpgradeCompleted(CurrentVehicleParkSlotID);
                }
            }
        }
        else if (NewLevel == 3)
        {
            if (GameController.Instance.ReduceDiamond(1, "UpgradeParkSlot" + CurrentVehicleParkSlotID + "_Level" + NewLevel))
            {
                int result = DatabaseController.Instance.dbManager.Execute("UPDATE VehicleParkSlots SET VehicleParkSlotTypeID=? WHERE VPSID=?", NewLevel, CurrentVehicleParkSlotID);

                if (result != -1)
                {
                    GameController_OnParkSlotUpgradeClicked(CurrentVehicleParkSlotID);
                    GameController.Instance.On_ParkSlotUpgradeCompleted(CurrentVehicleParkSlotID);
                }
            }
        }
        else if (NewLevel == 4)
        {
            if (GameController.Instance.ReduceDiamond(5, "UpgradeParkSlot" + CurrentVehicleParkSlotID + "_Level" + NewLevel))
            {
                int result = DatabaseController.Instance.dbManager.Execute("UPDATE VehicleParkSlots SET VehicleParkSlotTypeID=? WHERE VPSID=?", NewLevel, CurrentVehicleParkSlotID);

                if (result != -1)
                {
                    GameController_OnParkSlotUpgradeClicked(CurrentVehicleParkSlotID);
                    GameController.Instance.On_ParkSlotUpgradeCompleted(CurrentVehicleParkSlotID);
                    // Level 4 is the last step, and the refresh above sees type 4 and does not
                    // open the window, so it is closed here.
                    this.CloseWindow();
                }
            }
        }
    }

    /// <summary>
    /// Serves both the external event and the refresh after an upgrade. It first puts every widget
    /// back to visible and not completed, so a slot shown earlier leaves nothing behind, then hides
    /// and disables widgets according to the type.
    /// </summary>
    private void GameController_OnParkSlotUpgradeClicked(int VehicleParkSlotID)
    {
        CurrentVehicleParkSlotTypeID = 0;
        CurrentVehicleParkSlotID = VehicleParkSlotID;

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


        // The left join keeps the slot row even when no vehicle is parked, and only VPSTypeID is
        // read below. Because the query also filters by the selected company's ID, a slot of
        // another company returns no row.
        string cmdText = "SELECT VPSID,VPS.VID as VehicleID,VPS.VehicleParkSlotTypeID as VPSTypeID, VehicleTypeID,VehicleColorID " +
              "FROM VehicleParkSlots as VPS " +
              " LEFT JOIN Vehicles as V ON V.VID = VPS.VID " +
              "WHERE VPS.CID=? and VPS.VPSID=?";

        SimpleSQL.SimpleDataTable VehicleParkSlotRows = DatabaseController.Instance.dbManager.QueryGeneric(cmdText, GameController.Instance.SelectedCompany.CompanyDatabaseID, VehicleParkSlotID);

        if (VehicleParkSlotRows.rows.Count > 0 && VehicleParkSlotID > 0)
        {
            CurrentVehicleParkSlotTypeID = int.Parse(VehicleParkSlotRows.rows[0]["VPSTypeID"].ToString());

            // Type N marks steps 1 to N-1 completed and hides their buttons and costs, and only
            // step N stays clickable. A type outside 1 to 4 matches no branch, so all widgets stay
            // visible and keep their previous interactable states.
            if (CurrentVehicleParkSlotTypeID == 1)
            {
                btn_Upgrade_1.interactable = true;
                btn_Upgrade_2.interactable = false;
                btn_Upgrade_3.interactable = false;
            }
            else if (CurrentVehicleParkSlotTypeID == 2)
            {
                Upgrade_1_Completed.SetActive(true);
                btn_Upgrade_1.interactable = false;
                btn_Upgrade_1.gameObject.SetActive(false);

                Upgrade_1_Cost_Icon.gameObject.SetActive(false);
                Upgrade_1_Cost_Value.gameObject.SetActive(false);


                btn_Upgrade_2.interactable = true;
                btn_Upgrade_3.interactable = false;
            }
            else if (CurrentVehicleParkSlotTypeID == 3)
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
            else if (CurrentVehicleParkSlotTypeID == 4)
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


                Upgrade_3_Cost_Icon.gameObject.SetActive(false);
                Upgrade_3_Cost_Value.gameObject.SetActive(false);
            }
        }

        // Type 4 means fully upgraded, so the window is not opened. A type of 0, from a missing
        // row or an ID of 0 or less, still opens it, and a type above 4 does not.
        if (CurrentVehicleParkSlotTypeID <= 3)
        {
            this.OpenWindow();
        }
    }
}
