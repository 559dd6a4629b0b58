/*
 * Checks the first start and the tutorial's step machine. The tutorial's progress lives in the
 * PlayerPrefs keys TutorialStep and TutorialSkip. A step can be opened from the saved value,
 * advanced only by its own action, and ended for good by skipping. The step-by-step test walks
 * through all 13 steps and checks, for each one, that it opens, advances the saved step and
 * closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using static GameScene;

public class StartAndTutorialTests
{
    /// <summary>
    /// Builds a click command for a button in the window of the given step.
    /// </summary>
    static string Button(int step, string name) { return "click Canvas/Tutorial_Step_" + step + "/Container/Window/Background_Inner/" + name; }

    [Fact]
    public void Start_OpensANewDatabaseLoadsCompanyOneAndOpensTheSavedStep()
    {
        // The setup callback saves step 4 before the scene starts, so loading opens that step.
        using var scene = new GameScene(s => PlayerPrefs.SetInt("TutorialStep", 4));

        Assert.True(File.Exists(Path.Combine(scene.SaveFolder, "Database.db")));
        Assert.Equal(1, JaldeRexSingleton<DatabaseController>.Instance.DatabaseVersion);
        Assert.Equal("Main Street Garage", Game.SelectedCompany.CompanyName);
        Assert.Equal(100, Game.SelectedCompany.CompanyEnergy);
        Assert.True(IsOpen("Tutorial_Step_4"));
        Assert.False(IsOpen("Tutorial_Step_1"));
    }

    [Fact]
    public void Tutorial_EachStepAdvancesOnItsOwnActionAndOpensTheNext()
    {
        using var scene = new GameScene();
        var actions = new Dictionary<int, Action>
        {
            [1] = () => scene.Run(Button(1, "btn_OK")),
            [2] = () => scene.Run(Button(2, "btn_OK")),
            [3] = () => Game.On_RampVehicleClicked(1, 1, null, null),
            [4] = () => scene.Run("send GameController On_VehicleDetachingStarted 5"),
            [5] = () => scene.Run(Button(5, "btn_OK")),
            [6] = () => scene.Run("send GameController On_MiscellaneousItemsFoundWarningShow 1"),
            [7] = () => scene.Run("send GameController On_VehiclePressClicked"),
            [8] = () => scene.Run("send GameController On_AddToQueeClicked"),
            [9] = () => scene.Run("send GameController On_VehiclePartAddedToQuee 1"),
            [10] = () => scene.Run("send GameController On_StockroomClicked"),
            [11] = () => scene.Run("send GameController On_VehiclePartSellClicked 3"),
            [12] = () => scene.Run("send GameController On_AllVehiclePartSell 5"),
            [13] = () => scene.Run(Button(13, "btn_OK")),
        };
        for (int step = 1; step <= 13; step++)
        {
            Assert.True(IsOpen("Tutorial_Step_" + step), "step " + step + " open");
            actions[step]();
            // Each action has to move the saved step to exactly one past the current step.
            Assert.Equal(step + 1, PlayerPrefs.GetInt("TutorialStep"));
            Assert.False(IsOpen("Tutorial_Step_" + step), "step " + step + " closed");
        }
    }

    [Fact]
    public void Tutorial_ALaterStepsEventChangesNothingAndSkipEndsTheTutorial()
    {
        using var scene = new GameScene();

        // These events belong to steps 12 and 10. At step 1 they must not move the tutorial
        // forward.
        scene.Run("send GameController On_AllVehiclePartSell 5", "send GameController On_StockroomClicked");
        // The default of 1 also passes when the key was never written.
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialStep", 1));
        Assert.True(IsOpen("Tutorial_Step_1"));

        scene.Run(Button(1, "btn_SkipTutorial"));
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialSkip"));
        Assert.False(IsOpen("Tutorial_Step_1"));
        PlayerPrefs.SetInt("TutorialStep", 2);
        // Even with step 2 forced and its completion reported, no step window opens once the
        // tutorial has been skipped.
        JaldeRexSingleton<TutorialController>.Instance.On_TutorialStepCompleted(2);
        Assert.False(IsOpen("Tutorial_Step_2"));
    }
}
