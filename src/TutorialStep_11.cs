/*
 * Advances the tutorial when a vehicle part's sell button is clicked, using the same
 * subscribe-in-Awake, unsubscribe-on-complete-or-skip pattern on a static stockroom event.
 */
using Recycling_Cents;
using UnityEngine;

public class TutorialStep_11 : TutorialWindowController
{
    public override void Awake()
    {
        base.Awake();

        StockroomController.OnVehiclePartSellClicked += StockroomController_OnVehiclePartSellClicked;
    }

    /// <summary>
    /// The int argument is ignored; any sell click counts while saved progress, defaulting to 1,
    /// matches this step.
    /// </summary>
    private void StockroomController_OnVehiclePartSellClicked(int IntValue)
    {
        if (PlayerPrefs.GetInt("TutorialStep", 1) == this.TutorialStep)
        {
            this.TutorialStepCompleted();
        }
    }

    public override void TutorialStepCompleted()
    {
        StockroomController.OnVehiclePartSellClicked -= StockroomController_OnVehiclePartSellClicked;

        base.TutorialStepCompleted();
    }

    public override void TutorialSkipped()
    {
        StockroomController.OnVehiclePartSellClicked -= StockroomController_OnVehiclePartSellClicked;

        base.TutorialSkipped();
    }
}
