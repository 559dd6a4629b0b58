/*
 * Plain property holders with no logic, one for imported vehicle records and one pairing a
 * manufacturer name with a fake name.
 */
using UnityEngine;

public class ImportVehicleData
{
    public int ID
    {
        get;
        set;
    }
    public bool hasMask
    {
        get;
        set;
    }
    public int vehicleSize
    {
        get;
        set;
    }
    public int vehicleType
    {
        get;
        set;
    }
    public string FolderName
    {
        get;
        set;
    }
}


public class ImportManufacturerFakeNameChange
{
    public string ManufacturerName
    {
        get;
        set;
    }

    public string FakeName
    {
        get;
        set;
    }
}
