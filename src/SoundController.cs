/*
 * Holds clips assigned in the Inspector and plays each one through audioSource with PlayOneShot,
 * so a new sound overlaps any clip already playing rather than cutting it off. Other scripts reach
 * it through Instance, as ShowroomController does after a speed-up.
 */
using UnityEngine;

/// <summary>
/// Plays the game's sound effects on its AudioSource.
/// </summary>
public class SoundController : JaldeRexSingleton<SoundController>
{
    public AudioSource audioSource;

    public AudioClip Sound_Wrong;
    public AudioClip Sound_CasinoCoin_CollectBonus;
    public AudioClip Sound_Diagnostic_Start;
    public AudioClip Sound_Diagnostic_Completed;
    public AudioClip Sound_InvitationRewardRecived;

    public void PlaySound_Wrong() { audioSource.PlayOneShot(Sound_Wrong); }

    public void PlaySound_CasinoCoin_CollectBonus() { audioSource.PlayOneShot(Sound_CasinoCoin_CollectBonus); }

    public void PlaySound_Diagnostic_Start() { audioSource.PlayOneShot(Sound_Diagnostic_Start); }

    public void PlaySound_Diagnostic_Completed() { audioSource.PlayOneShot(Sound_Diagnostic_Completed); }

    public void PlaySound_InvitationRewardRecived() { audioSource.PlayOneShot(Sound_InvitationRewardRecived); }
}
