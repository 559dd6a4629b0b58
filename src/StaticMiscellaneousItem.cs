using System;
using I2.Loc;
using UnityEngine;

/// <summary>
/// A material or other item a company can hold; illegal ones are taken by the SWAT team.
/// </summary>
[Serializable]
public class StaticMiscellaneousItem
{
    public int ItemID;
    public string ItemName;
    public bool IllegalItem;
    public Sprite ItemImage;
    public int NeededEnergyToRepair;
    public double SellPrice_Min;
    public double SellPrice_Max;

    public string GetLocalisedItemName()
    {
        return LocalizationManager.GetTranslation(ItemName);
    }
}
