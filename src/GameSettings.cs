using System;
using System.Linq;
using LitJson;
using UnityEngine;

/// <summary>
/// Fixed settings of the game and the formulas built on them.
/// </summary>
public static class GameSettings
{
    public const string ResourcesFolder_VehicleParts = "VehicleParts/";

    /// <summary>The Oasis countdown, in seconds.</summary>
    public const int OasisStartTimer = 3600;

    public const string PlayerPrefs_UserLanguage = "UserLanguage";

    /// <summary>Diamonds one speed-up costs.</summary>
    public const int SpeedUpValue_DiamondCost = 1;

    /// <summary>The fraction of the time left that one speed-up removes.</summary>
    public const float SpeedUpValue_ReducePercent = 0.5f;

    /// <summary>Each block of 6 retail places costs 500 a place: 12 places cost 6,000.</summary>
    public static double GetShowroomUpgradePrice(int RetailSpace)
    {
        return RetailSpace * 500d;
    }

    /// <summary>"m:ss" below an hour, "h:mm:ss" from an hour on; negative time shows as 0:00.</summary>
    public static string getFormattedSeconds(int Seconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(Math.Max(0, Seconds));
        if (time.TotalHours >= 1)
        {
            return (int)time.TotalHours + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
        }
        return time.Minutes + ":" + time.Seconds.ToString("00");
    }

    /// <summary>
    /// The top price of the last vehicle type, the sum of its parts' MaxPrice. Read from the static
    /// data file itself, since windows ask for it in their Awake.
    /// </summary>
    public static double GetLastVehiclePrice()
    {
        StaticData data = JsonMapper.ToObject<StaticData>(Resources.Load<TextAsset>("StaticData").text);
        return data.StaticVehicleList.Last().VehicleParts.Sum(x => x.MaxPrice);
    }
}
