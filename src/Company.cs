/*
 * Holds one company's ID, name, money and energy, read once from its Companys row, and writes each
 * money or energy change straight back to that row. The Remove methods refuse an amount larger
 * than what is held and then change nothing. Energy changes raise the instance's
 * OnCompanyEnergyChanged, while money changes are only logged. LoadCompanyData announces the
 * loaded ID through a static event, and the other On_ methods let outside code raise the remaining
 * events.
 */
using UnityEngine;

/// <summary>
/// The player's company, read from its Companys row. Money and energy changes are written to the
/// row at once.
/// </summary>
public class Company
{
    public delegate void CompanyIntAction(int IntValue);
    public delegate void CompanyIntIntAction(int IntValue1, int IntValue2);

    /// <summary>
    /// Static, unlike the other events, so it can be subscribed before any Company exists.
    /// </summary>
    public static event CompanyIntAction OnCompanyDataLoaded;

    public event CompanyIntAction OnCompanyEnergyChanged;
    public event CompanyIntAction OnVehiclePartRepaired;
    public event CompanyIntIntAction OnMiscellaneousItemCountChange;

    public int CompanyDatabaseID;
    public string CompanyName;
    public double CompanyMoney;
    public int CompanyEnergy;

    public Company(int CID)
    {
        SimpleSQL.SimpleDataTable dt = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM Companys WHERE CID=?", CID);
        // With no matching row, every field keeps its default: ID 0, a null name, and zero money
        // and energy.
        if (dt.rows.Count > 0)
        {
            CompanyDatabaseID = int.Parse(dt.rows[0]["CID"].ToString());
            CompanyName = dt.rows[0]["Name"].ToString();
            CompanyMoney = double.Parse(dt.rows[0]["Money"].ToString());
            CompanyEnergy = int.Parse(dt.rows[0]["Energy"].ToString());
        }
    }

    public void LoadCompanyData()
    {
        OnCompanyDataLoaded?.Invoke(CompanyDatabaseID);
    }

    public bool RemoveMoney(double Amount, string Reason)
    {
        // An amount equal to the balance is allowed and leaves 0; a larger one changes nothing.
        if (Amount > CompanyMoney)
        {
            return false;
        }
        // With 1000 money, RemoveMoney(250, "Repair") stores 750 and logs "Money -250 Repair = "
        // followed by 750 in N2 format.
        SetMoney(CompanyMoney - Amount, "-" + Amount + " " + Reason);
        return true;
    }

    public void AddMoney(double Amount, string Reason)
    {
        SetMoney(CompanyMoney + Amount, "+" + Amount + " " + Reason);
    }

    public bool RemoveEnergy(int Amount)
    {
        if (Amount > CompanyEnergy)
        {
            return false;
        }
        SetEnergy(CompanyEnergy - Amount);
        return true;
    }

    public void AddEnergy(int Amount, bool PlaySound)
    {
        SetEnergy(CompanyEnergy + Amount);
        if (PlaySound)
        {
            JaldeRexSingleton<SoundController>.Instance.PlaySound_CasinoCoin_CollectBonus();
        }
    }

    void SetMoney(double NewMoney, string Reason)
    {
        CompanyMoney = NewMoney;
        JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE Companys SET Money=? WHERE CID=?", CompanyMoney, CompanyDatabaseID);
        Debug.Log("Money " + Reason + " = " + CompanyMoney.ToString("N2"));
    }

    void SetEnergy(int NewEnergy)
    {
        CompanyEnergy = NewEnergy;
        JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE Companys SET Energy=? WHERE CID=?", CompanyEnergy, CompanyDatabaseID);
        // Energy changes raise an event, but SetMoney does not.
        On_CompanyEnergyChanged(CompanyEnergy);
    }

    public void On_CompanyEnergyChanged(int NewEnergy)
    {
        OnCompanyEnergyChanged?.Invoke(NewEnergy);
    }

    public void On_VehiclePartRepaired(int VPID)
    {
        OnVehiclePartRepaired?.Invoke(VPID);
    }

    public void On_MiscellaneousItemCountChange(int ItemID, int NewCount)
    {
        OnMiscellaneousItemCountChange?.Invoke(ItemID, NewCount);
    }
}
