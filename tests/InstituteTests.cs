/*
 * Drives the Institute window through clicks and simulated time, then checks the results in the
 * save tables, the UI text and PlayerPrefs. Each test builds its own scene, and disposing that
 * scene at the end of the test is what keeps state from leaking between tests. Learning can be
 * paid with money or diamonds. After that the tests follow the remaining time as it is saved on
 * close and on pause, and as it is reduced by the absence time when the game resumes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameScene;

public class InstituteTests
{
    /// <summary>
    /// Every path below is built from this root. The spelling "Intitute" in the subpaths matches
    /// the scene objects and has to stay as it is.
    /// </summary>
    const string Window = "Canvas/WC_InstituteWindowController/Container/";
    const string Pages = Window + "IntituteSubPages/";
    const string Running = Window + "SkillRunningUpdateContainer/";

    [Fact]
    public void Institute_LearnsASkillLevelForMoneyAndGrantsItWhenTheTimeIsUp()
    {
        using var scene = new GameScene();
        // Learning starts only after the menu has switched to the Engine page, because the skill
        // bar is looked up under Page_Engine.
        scene.Run("click Institute/BuildingButton", "click " + Window + "IntituteSubPageMenu/btn_Engine", "click " + Pages + "Page_Engine/SV_Container_Engine/SkillBar_1_1/btn_StartLearningSkill");

        // With a starting balance of 10000, which the other suites also imply, this leaves a level
        // 2 cost of 500.
        Assert.Equal(9500, Value("SELECT Money as V FROM Companys WHERE CID=1"));
        Assert.Equal(120, Value("SELECT DurationLeft as V FROM CompanySkillUpdate WHERE CID=1 and SkillID=1 and SkillLevel=2"));
        Assert.Equal("Engine Repair Level: 2", Text(Running + "txt_UpdateName"));
        // A running training hides the subpage menu, so the menu object is not found while the
        // training lasts.
        Assert.Null(Find(Window + "IntituteSubPageMenu"));

        // The training lasts 120 seconds, so waiting 121 seconds gives one second of margin for it
        // to finish.
        scene.Run("wait 121");
        Assert.Equal(2, Value("SELECT SkillLevel as V FROM CompanySkill WHERE CID=1 and SkillID=1"));
        Assert.Equal(0, Count("CompanySkillUpdate", "1"));
        scene.Run("click " + Window + "IntituteSubPageMenu/btn_Battery");
        Assert.NotNull(Find(Pages + "Page_Battery"));
        Assert.Null(Find(Pages + "Page_Engine"));
        // After the training ends, the menu is back and Battery is the selected tab, which is
        // highlighted in yellow.
        Assert.Equal(Color.yellow, Find<Text>(Window + "IntituteSubPageMenu/btn_Battery/txt_Name").color);
    }

    [Fact]
    public void Institute_AScannerLearnedWithDiamondsSpeedsUpSavesOnCloseAndPauseAndSubtractsTimeAway()
    {
        using var scene = new GameScene();
        // The player has 4 diamonds, and the scanner skill takes 3 of them (4 − 3 = 1). The
        // speed-up then takes the last one.
        PlayerPrefs.SetInt("Diamonds", 4);
        scene.Run("click Institute/BuildingButton", "click " + Pages + "Page_DiagnosticTools/SV_Container_DiagnosticTools/SkillBar_0_2_0/btn_StartLearningSkill");
        Assert.Equal(1, PlayerPrefs.GetInt("Diamonds"));

        scene.Run("click " + Running + "SkillRunningSpeedUpPanel/btn_ReduceSkillTime");
        Assert.Equal(0, PlayerPrefs.GetInt("Diamonds"));
        // The ranges allow about one second of frame timing either way around the expected value.
        Assert.InRange(Value("SELECT DurationLeft as V FROM CompanySkillUpdate WHERE SkillID=2").Value, 59, 61);

        scene.Run("wait 10", "send Canvas/WC_InstituteWindowController CloseWindow");
        // Ten seconds pass and the window is closed. The remaining time saved on close falls from
        // about 60 to about 50.
        Assert.InRange(Value("SELECT DurationLeft as V FROM CompanySkillUpdate WHERE SkillID=2").Value, 49, 51);

        scene.Run("pause");
        // The absence stamp is set 20 seconds in the past while the game is paused, so resume
        // subtracts it. That leaves about 50 − 20 − 28 = 2 seconds, so the scanner is not granted
        // yet. The next 3-second wait finishes the training.
        PlayerPrefs.SetString("AbsenceTime", (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 20).ToString());
        scene.Run("resume", "wait 28");
        Assert.Equal(0, Count("DiagnosticScanner", "CID=1 and DiagnosticID=2"));
        scene.Run("wait 3");
        Assert.Equal(1, Count("DiagnosticScanner", "CID=1 and DiagnosticID=2"));
        Assert.Equal(0, Count("CompanySkillUpdate", "1"));
    }

    [Fact]
    public void Institute_ATrainingSavedInAnEarlierSessionKeepsCountingAndIsSavedOnPause()
    {
        using var scene = new GameScene();
        // This is a training row as an earlier session would have left it, with 100 of its 120
        // seconds still left.
        Db.Execute("INSERT INTO CompanySkillUpdate (CID, SkillID, SkillLevel, UpdateDuration, DurationLeft, SkillCategoryID) VALUES (1, 1, 2, 120, 100, 1)");
        scene.Run("pause", "resume", "wait 10", "pause");

        // The 10-second wait brings it to about 90 seconds. The saved value is checked after the
        // second pause, and the range allows for frame timing.
        Assert.InRange(Value("SELECT DurationLeft as V FROM CompanySkillUpdate WHERE CID=1 and SkillID=1").Value, 88, 91);
    }

    [Fact]
    public void Institute_ASkillWithTwoLevelsOffersItsSecondLevel_AndUnmetNeedsDisableLearning()
    {
        using var scene = new GameScene();
        // The player already owns level 1 of skill 3, so its bar offers level 2.
        Db.Execute("INSERT INTO CompanySkill (CID, SkillID, SkillLevel) VALUES (1, 3, 1)");
        scene.Run("click Institute/BuildingButton", "click " + Window + "IntituteSubPageMenu/btn_Rims");

        string rims = Pages + "Page_Rims/SV_Container_Rims/SkillBar_3_3/";
        Assert.True(Find<Button>(rims + "btn_StartLearningSkill").interactable);
        Assert.Equal("Learn -> Level: 2", Text(rims + "btn_StartLearningSkill/txt_UpgradeText"));
        Assert.Equal("300.00", Text(rims + "CostBackground/txt_SkillCostValue"));
        scene.Run("click " + Window + "IntituteSubPageMenu/btn_Brakes");
        // This test expects the Brakes bar to refuse learning because its needs are not met.
        Assert.False(Find<Button>(Pages + "Page_Brakes/SV_Container_Brakes/SkillBar_4_4/btn_StartLearningSkill").interactable);
    }
}
