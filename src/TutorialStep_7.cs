/*
 * Tutorial step that completes when the vehicle press is clicked while the saved step is this one.
 * It listens to a static VehiclePressController event, attached after base setup and detached on
 * completion or skip.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep_7 : TutorialWindowController
{
    public override void Awake()
    {
        base.Awake();
        VehiclePressController.OnVehiclePressClicked += VehiclePressController_OnVehiclePressClicked;
    }

    private void VehiclePressController_OnVehiclePressClicked()
    {
        // The handler ignores press clicks while the saved progress is on another step.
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
        VehiclePressController.OnVehiclePressClicked -= VehiclePressController_OnVehiclePressClicked;
        base.TutorialStepCompleted();
    }

    //***
    //Metoda, která skončí Tutoriál jésliže ho uživatl přeskočil
    //***
    public override void TutorialSkipped()
    {
        VehiclePressController.OnVehiclePressClicked -= VehiclePressController_OnVehiclePressClicked;
        base.TutorialSkipped();
    }
}
