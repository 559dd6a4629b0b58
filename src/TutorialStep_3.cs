/*
 * Tutorial step that completes when the player clicks a vehicle on a ramp. The click handler
 * advances progress only while the saved step equals this window's step, and the subscription is
 * removed on completion or skip.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep_3 : TutorialWindowController
{
    public override void Awake()
    {
        base.Awake();
        GameController.OnRampVehicleClicked += GameController_OnRampVehicleClicked;
    }

    private void GameController_OnRampVehicleClicked(int IntValue1, int IntValue2, UI_C_VehicleRampSlot VRS, UI_C_RampDiagnosticController DiagnosticController)
    {
        // Every step window subscribes from Awake, so this check ignores ramp clicks made during
        // other steps.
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
        GameController.OnRampVehicleClicked -= GameController_OnRampVehicleClicked;
        base.TutorialStepCompleted();
    }

    //***
    //Metoda, která skončí Tutoriál jésliže ho uživatl přeskočil
    //***
    public override void TutorialSkipped()
    {
        GameController.OnRampVehicleClicked -= GameController_OnRampVehicleClicked;
        base.TutorialSkipped();
    }
}
