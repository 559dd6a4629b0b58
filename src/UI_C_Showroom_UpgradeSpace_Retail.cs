/*
 * Shows how many vehicles fill the company's showroom against its retail space, and sells more
 * space in steps of 6. UpdateUpgradeBar reads both numbers, sets the next target space and its
 * price, and binds the button. UpgradeShowroomRetailSpace charges that price and writes the
 * target, so it relies on the target set by the last refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_C_Showroom_UpgradeSpace_Retail : MonoBehaviour
{
    //upgrade bar

    public Text txt_SpaceValue;
    public Text txt_UpgradePrice;
    public Button btn_Upgrade;

    int VehicleCount = 0;
    int RetailSpace = 0;
    /// <summary>
    /// Stays 6 when no showroom row is found, so an upgrade then targets a space of 6.
    /// </summary>
    int NextRetailSpace = 6;

    public void UpdateUpgradeBar()
    {
        string query = "";
        // count(VSS.VID) skips null slot IDs, so a showroom with no slots yields 0 through the
        // left join.
        query += "SELECT RetailSpace,count(VSS.VID) as VehicleCount";
        query += " FROM VehicleShowroom as VS Left Join VehicleShowroomSlot as VSS ON VS.VSID=VSS.VSID";
        query += " WHERE  VS.CID =?";

        var vehicleShowroomTable = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric(query, JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID);
        int rowCount = vehicleShowroomTable.rows.Count;

        if (rowCount > 0)
        {
            VehicleCount = int.Parse(vehicleShowroomTable.rows[0]["VehicleCount"].ToString());
            RetailSpace = int.Parse(vehicleShowroomTable.rows[0]["RetailSpace"].ToString());

            txt_SpaceValue.text = VehicleCount + " / " + RetailSpace;
            // For example, a RetailSpace of 12 gives a NextRetailSpace of 18, and the price shown
            // is the one for 18.
            NextRetailSpace = RetailSpace + 6;
            var upgradePrice = GameSettings.GetShowroomUpgradePrice(NextRetailSpace);
            txt_UpgradePrice.text = "$ " + upgradePrice.ToString("N2");
        }

        // Removing the old listeners first keeps each refresh from adding another handler, which
        // would charge again on every click.
        btn_Upgrade.onClick.RemoveAllListeners();
        btn_Upgrade.onClick.AddListener(UpgradeShowroomRetailSpace);

    }

    public void UpgradeShowroomRetailSpace()
    {
        var upgradePrice = GameSettings.GetShowroomUpgradePrice(NextRetailSpace);

        // Money is taken before the update; if the update returns -1 it is refunded and the bar is
        // not refreshed.
        bool success = JaldeRexSingleton<GameController>.Instance.SelectedCompany.RemoveMoney(upgradePrice,"Upgrade Showroom (" + NextRetailSpace + ") ");
        if (success)
        {
            var queryresult = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE VehicleShowroom SET RetailSpace=? WHERE CID=?", NextRetailSpace, JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID);
            if (queryresult != -1) UpdateUpgradeBar();
            else JaldeRexSingleton<GameController>.Instance.SelectedCompany.AddMoney(upgradePrice, "Refund Upgrade Showroom (" + NextRetailSpace + ") ");
        }
    }
}
