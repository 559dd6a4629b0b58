using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class StaticVehicle
{
    public int VehicleTypeID;
    public string VehicleModelName;
    public int AvailableAfterLevel;
    public int MinSellTime;
    public int MaxSellTime;
    public double MaxSellPriceMultiplicator;
    public List<StaticVehiclePart> VehicleParts = new List<StaticVehiclePart>();

    /// <summary>
    /// The vehicle's pictures are Resources "Vehicles/Vehicle_{type}_{index}"; index 8 shows its
    /// broken glass.
    /// </summary>
    public Sprite getVehicleImage(int Index = 0)
    {
        return Resources.Load<Sprite>("Vehicles/Vehicle_" + VehicleTypeID + "_" + Index);
    }

    /// <summary>
    /// Puts the paint mask of the picture at Index on the image, tinted in the vehicle's colour.
    /// </summary>
    public void updateVehicleMask(Image VehicleMask, int ColorID, int Index)
    {
        Color[] colors = { Color.white, Color.red, Color.green, Color.cyan, Color.yellow };
        VehicleMask.sprite = Resources.Load<Sprite>("Vehicles/Vehicle_" + VehicleTypeID + "_Mask_" + Index);
        VehicleMask.color = colors[ColorID % colors.Length];
    }
}
