using System;
using UnityEngine;

/// <summary>
/// Tells how long the player was away: the seconds since the game last quit or paused, once the
/// company has loaded and again on each return.
/// </summary>
public class AbsenceTimer : MonoBehaviour
{
    public delegate void AbsenceTimerAction(int Seconds);

    public static event AbsenceTimerAction OnAbsenceTimerCalculated;

    void Awake()
    {
        Company.OnCompanyDataLoaded += Company_OnCompanyDataLoaded;
        GameController.OnPreparingExitGame += SaveLeaveTime;
    }

    // Told on the next frame, once every part of the game has taken in the loaded company.
    void Company_OnCompanyDataLoaded(int CID)
    {
        Invoke("CalculateAbsence", 0f);
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SaveLeaveTime();
        }
        else
        {
            CalculateAbsence();
        }
    }

    void SaveLeaveTime()
    {
        PlayerPrefs.SetString("AbsenceTime", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
        PlayerPrefs.Save();
    }

    // A game never left before counts 0 seconds away.
    void CalculateAbsence()
    {
        long leftAt = long.Parse(PlayerPrefs.GetString("AbsenceTime", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString()));
        OnAbsenceTimerCalculated?.Invoke((int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - leftAt));
    }
}
