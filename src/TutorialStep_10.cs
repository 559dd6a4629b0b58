/*
 * Advances the tutorial when the stockroom is clicked; Awake subscribes to a static stockroom
 * event, and completing or skipping the step unsubscribes.
 */
using Recycling_Cents;
using UnityEngine;

public class TutorialStep_10 : TutorialWindowController
{
    public override void Awake()
    {
        base.Awake();

        StockroomController.OnStockroomClicked += StockroomController_OnStockroomClicked;
    }

    private void StockroomController_OnStockroomClicked()
    {
        // Saved progress defaults to 1 when unset, so clicks before or after this step are
        // ignored.
        if (PlayerPrefs.GetInt("TutorialStep", 1) == this.TutorialStep)
        {
            this.TutorialStepCompleted();
        }
    }

    public override void TutorialStepCompleted()
    {
        StockroomController.OnStockroomClicked -= StockroomController_OnStockroomClicked;

        base.TutorialStepCompleted();
    }

    public override void TutorialSkipped()
    {
        StockroomController.OnStockroomClicked -= StockroomController_OnStockroomClicked;

        base.TutorialSkipped();
    }
}
