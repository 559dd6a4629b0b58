/*
 * Tutorial step that completes when a vehicle part is added to the press queue during this step.
 * The vehicle ID passed with the event is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep_9 : TutorialWindowController
{
    public override void Awake()
    {
        base.Awake();
        VehiclePressController.OnVehiclePartAddedToQuee += VehiclePressController_OnVehiclePartAddedToQuee;
    }

    private void VehiclePressController_OnVehiclePartAddedToQuee(int VehicleID)
    {
        if (PlayerPrefs.GetInt("TutorialStep", 1) == TutorialStep)
        {
            TutorialStepCompleted();
        }
    }

    //***
    //Metoda, která skončí hraní tutoriálu
    //***
    public override void TutorialStepCompleted()
    {
        VehiclePressController.OnVehiclePartAddedToQuee -= VehiclePressController_OnVehiclePartAddedToQuee;
        base.TutorialStepCompleted();
    }

    //***
    //Metoda, která skončí Tutoriál jésliže ho uživatl přeskočil
    //***
    public override void TutorialSkipped()
    {
        // Skipping also detaches the handler, because the base skip only sets the skip flag and
        // closes the window.
        VehiclePressController.OnVehiclePartAddedToQuee -= VehiclePressController_OnVehiclePartAddedToQuee;
        base.TutorialSkipped();
    }
}
