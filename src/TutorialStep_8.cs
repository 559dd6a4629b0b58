/*
 * Tutorial step completed by clicking the press's add-to-queue control, but only while the saved
 * step matches. The static event handler is detached on completion or skip.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep_8 : TutorialWindowController
{
    public override void Awake()
    {
        base.Awake();
        VehiclePressController.OnAddToQueeClicked += VehiclePressController_OnAddToQueeClicked;
    }

    private void VehiclePressController_OnAddToQueeClicked()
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
        // Detached before the base call, which saves the next step and closes the window.
        VehiclePressController.OnAddToQueeClicked -= VehiclePressController_OnAddToQueeClicked;
        base.TutorialStepCompleted();
    }

    //***
    //Metoda, která skončí Tutoriál jésliže ho uživatl přeskočil
    //***
    public override void TutorialSkipped()
    {
        VehiclePressController.OnAddToQueeClicked -= VehiclePressController_OnAddToQueeClicked;
        base.TutorialSkipped();
    }
}
