/*
 * Tutorial step that completes once vehicle detaching starts, provided the saved step is this
 * window's step. The static event handler is removed on completion or skip.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep_4 : TutorialWindowController
{
    public override void Awake()
    {
        base.Awake();
        GameController.OnVehicleDetachingStarted += GameController_OnVehicleDetachingStarted;
    }

    private void GameController_OnVehicleDetachingStarted(int IntValue)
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
        // Unsubscribing from the static event stops it holding a reference to this window after
        // the step is done.
        GameController.OnVehicleDetachingStarted -= GameController_OnVehicleDetachingStarted;
        base.TutorialStepCompleted();
    }

    //***
    //Metoda, která skončí Tutoriál jésliže ho uživatl přeskočil
    //***
    public override void TutorialSkipped()
    {
        GameController.OnVehicleDetachingStarted -= GameController_OnVehicleDetachingStarted;
        base.TutorialSkipped();
    }
}
