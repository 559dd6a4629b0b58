/*
 * Describes one building type from the static data's StaticBuildingList.
 */
using System;
using UnityEngine;

[Serializable]
public class StaticBuilding
{
    public int BuildingTypeID;
    public string BuildingName;
    public string BuildingDescription;
    public Sprite BuildingLevel_1;
}
