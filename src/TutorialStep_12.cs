/*
 * Tutorial step window driven by part sales. Selling one vehicle part only closes the window.
 * Selling all parts completes the step. Each handler acts only while the saved step equals this
 * window's step, and both are detached on completion or skip.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep_12 : TutorialWindowController
{
    public override void Awake()
    {
        base.Awake();
        GameController.OnVehiclePartSell += GameController_OnVehiclePartSell;
        GameController.OnAllVehiclePartSell += GameController_OnAllVehiclePartSell;
    }

    private void GameController_OnAllVehiclePartSell(int IntValue)
    {
        if (PlayerPrefs.GetInt("TutorialStep", 1) == TutorialStep)
        {
            TutorialStepCompleted();
        }
    }

    private void GameController_OnVehiclePartSell(int IntValue1, int IntValue2)
    {
        if (PlayerPrefs.GetInt("TutorialStep", 1) == TutorialStep)
        {
            // Only closes the window. The step number stays and both handlers stay attached, so a
            // later sell-all can still complete the step.
            CloseWindow();
        }
    }

    //***
    //Metoda, která skončí hraní tutoriálu
    //***
    public override void TutorialStepCompleted()
    {
        GameController.OnVehiclePartSell -= GameController_OnVehiclePartSell;
        GameController.OnAllVehiclePartSell -= GameController_OnAllVehiclePartSell;
        base.TutorialStepCompleted();
    }

    //***
    //Metoda, která skončí Tutoriál jésliže ho uživatl přeskočil
    //***
    public override void TutorialSkipped()
    {
        GameController.OnVehiclePartSell -= GameController_OnVehiclePartSell;
        GameController.OnAllVehiclePartSell -= GameController_OnAllVehiclePartSell;
        base.TutorialSkipped();
    }
}
