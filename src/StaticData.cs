/*
 * Holds every fixed list the game reads. GameSettings.GetLastVehiclePrice maps the JSON onto it
 * with LitJson.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The game's fixed data, read from Resources "StaticData" (JSON).
/// </summary>
[Serializable]
public class StaticData
{
    public List<StaticBuilding> StaticBuildingList = new List<StaticBuilding>();
    public List<StaticMiscellaneousItem> StaticMiscellaneousItemList = new List<StaticMiscellaneousItem>();
    public List<StaticDiagnosticScanner> StaticDiagnosticScannerList = new List<StaticDiagnosticScanner>();
    public List<StaticSkill> StaticSkillList = new List<StaticSkill>();
    /// <summary>
    /// Order matters here. The last entry is the vehicle whose parts GetLastVehiclePrice sums, and
    /// an empty list makes Last throw.
    /// </summary>
    public List<StaticVehicle> StaticVehicleList = new List<StaticVehicle>();
}
