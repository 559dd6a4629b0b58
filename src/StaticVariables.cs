/*
 * Serializable data records that hold the fixed definitions for diagnostic scanners, skills,
 * vehicle parts, repair materials and scanner price entries, with defaults set by field
 * initializers. Only StaticVehiclePart has behaviour: Clone copies its values into an instance the
 * caller supplies, and getVehiclePartImage loads the part's sprite from a Resources path built
 * from its type ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StaticDiagnosticScanner
{
    public string DiagnosticScannerName;

    public int DiagnosticScannerID;

    public Sprite DiagnosticScannerImage;

    public int Learn_Cost_Diamond;

    public double Learn_Cost_Money;

    public int Learn_Duration = 60;

    public int Diagnostic_Duration = 60;

    public int Diagnostic_Cost_Energy = 30;

    public List<DiagnosticScannerPrice> DiagnosticScannerPriceList = new List<DiagnosticScannerPrice>();

    public List<NeededSkill> NeededSkillList = new List<NeededSkill>();
}



[Serializable]
public class StaticRepairMaterial
{
    public int NeededMiscellaneousItemID;
    public int NeedCount_Min;
    public int NeedCount_Max;
}

[Serializable]
public class StaticSkill
{
    public string SkillName;

    public int SkillID;

    public int SkillCategoryID;

    public Sprite SkillImage;

    public List<SkillLevelData> skillLevelDataList = new List<SkillLevelData>();

    public List<DiagnosticScannerPrice> diagnosticScannerPriceList = new List<DiagnosticScannerPrice>();

    public List<NeededSkill> NeededSkillList = new List<NeededSkill>();
}


[Serializable]
public class StaticVehiclePart
{
    public string VehiclePartName;

    public int VehiclePartTypeID;

    public int ScrapMetalOutput = 0;

    public bool Repairable = true;

    public int NeededSkillToRepair = 1;

    public int NeededSkillLevelToRepair = 1;

    public double MinPrice = 10;

    public double MaxPrice = 10000000;

    public int DetachSeconds = 5;

    public int NeededEnergyToDetachPart = 3;

    public int NeededEnergyToCollectPart = 1;

    public int PointsForDetach = 1;

    public int PointsForSell = 1;

    public float SecondsToPress = 60f;

    public bool canSellOnStockroom = true;

    public List<StaticRepairMaterial> RepairMaterials = new List<StaticRepairMaterial>();
    /// <summary>
    /// Writes every field of this part into SVP and returns that same object, so the caller must
    /// pass a non-null instance. RepairMaterials is emptied first so that reusing a target does not
    /// pile up entries from earlier copies. The material entries are added by reference, not
    /// duplicated, so editing one afterwards changes both parts.
    /// </summary>
    public StaticVehiclePart Clone(StaticVehiclePart SVP)
    {
        SVP.VehiclePartName = VehiclePartName;
        SVP.VehiclePartTypeID = VehiclePartTypeID;
        SVP.Repairable = Repairable;
        SVP.NeededSkillToRepair = NeededSkillToRepair;
        SVP.NeededSkillLevelToRepair = NeededSkillLevelToRepair;
        SVP.MinPrice = MinPrice;
        SVP.MaxPrice = MaxPrice;
        SVP.DetachSeconds = DetachSeconds;
        SVP.NeededEnergyToDetachPart = NeededEnergyToDetachPart;
        SVP.NeededEnergyToCollectPart = NeededEnergyToCollectPart;
        SVP.PointsForDetach = this.PointsForDetach;
        SVP.PointsForSell = this.PointsForSell;
        SVP.SecondsToPress = this.SecondsToPress;
        SVP.ScrapMetalOutput = ScrapMetalOutput;
        SVP.canSellOnStockroom = this.canSellOnStockroom;
        SVP.RepairMaterials.Clear();
        foreach (StaticRepairMaterial SRM in RepairMaterials)
        {
            SVP.RepairMaterials.Add(SRM);
        }
        return SVP;
    }

    /// <summary>
    /// Builds the Resources path from the configured folder prefix, "VehiclePart_" and the type ID;
    /// for example, ID 7 gives the prefix followed by "VehiclePart_7". Unity's Resources.Load
    /// returns null when no sprite exists at that path.
    /// </summary>
    public Sprite getVehiclePartImage()
    {
        string folder = GameSettings.ResourcesFolder_VehicleParts + "VehiclePart_" + VehiclePartTypeID;
        return Resources.Load<Sprite>(folder);
    }
}

[Serializable]
public class DiagnosticScannerPrice
{
    public int UseCount;
    public double PriceMoney;
    public double PriceDiamonds;
}
