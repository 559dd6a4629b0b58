using UnityEngine;
using UnityEngine.UI;

public class TutorialStep_6 : TutorialWindowController
{
    public override void Awake()
    {
        base.Awake();
        GameController.OnVehicleAllPartsCollected += GameController_OnVehicleAllPartsCollected;
        GameController.OnMiscellaneousItemsFoundWarningShow += GameController_OnMiscellaneousItemsFoundWarningShow;
    }

    /// <summary>
    /// Either the miscellaneous items warning or collecting all parts completes this step,
    /// whichever comes first.
    /// </summary>
    private void GameController_OnMiscellaneousItemsFoundWarningShow(int IntValue)
    {
        if (PlayerPrefs.GetInt("TutorialStep", 1) == TutorialStep)
        {
            TutorialStepCompleted();
        }
    }

    private void GameController_OnVehicleAllPartsCollected()
    {
        // The saved step check means only the first of the two events advances the step.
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
        // Detach the handlers before advancing so later collection or warning events cannot reach
        // this window.
        GameController.OnVehicleAllPartsCollected -= GameController_OnVehicleAllPartsCollected;
        GameController.OnMiscellaneousItemsFoundWarningShow -= GameController_OnMiscellaneousItemsFoundWarningShow;
        base.TutorialStepCompleted();
    }

    //***
    //Metoda, která skončí Tutoriál jésliže ho uživatl přeskočil
    //***
    public override void TutorialSkipped()
    {
        // Skipping detaches the parts collected and warning handlers.
        GameController.OnVehicleAllPartsCollected -= GameController_OnVehicleAllPartsCollected;
        GameController.OnMiscellaneousItemsFoundWarningShow -= GameController_OnMiscellaneousItemsFoundWarningShow;
        base.TutorialSkipped();
    }
}
