/*
 * Checks a repair bar against a fixed vehicle part and its save rows: what it shows, what a repair
 * consumes, and how it behaves when filled twice or destroyed. It also checks the Institute
 * shortcut when the skill is too low, loading a Vehicle record, and cloning part settings. The
 * repair bars are made by the Bar helper, and those tests count the bar's subscriptions with
 * Handlers before and after it is destroyed.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameScene;

public class RepairTests
{
    // The ramp's repair panel lists the part bars; that panel lies outside, so the bar is made here.
    static UI_C_RepairBar_VehiclePart_Controller Bar(GameScene scene, int vpid)
    {
        var panel = Find<UI_C_VehicleOnRampPanel_Repair>("Ramp_1");
        var bar = UnityEngine.Object.Instantiate(panel.prefab_RepairBar_VehiclePart, panel.Repair_ScrollView_Content).GetComponent<UI_C_RepairBar_VehiclePart_Controller>();
        bar.AddRepairBarData(vpid);
        // This wait gives the bar time to finish its delayed setup before the tests read its
        // fields.
        scene.Run("wait 0.3");
        return bar;
    }

    [Fact]
    public void Repair_ShowsThePartAndItsMaterials_AndRepairTakesMaterialsAndEnergy()
    {
        using var scene = new GameScene();
        var bar = Bar(scene, 7);

        Assert.Equal("Engine", bar.txt_VehiclePartName.text);
        Assert.Equal("50 %", bar.txt_VehiclePartStatusValue.text);
        // Each box shows stock over need. The part needs 3 of item 1 (10 in stock) and 2 of item 2
        // (5 in stock).
        Assert.Equal(new[] { "10 / 3", "5 / 2" }, bar.MaterialBoxes.Select(b => b.txt_NeededMaterialCount.text));
        Assert.Equal("12", bar.txt_VehiclePartRepairButtonEnergyCount.text);

        scene.Run("click Ramp_1/Repair_ScrollView_Content/RepairBar_VehiclePart_7/btn_VehiclePartRepair", "wait 0.2");
        // The stock drops to 10 − 3 = 7 and 5 − 2 = 3. Energy goes from 100 to 100 − 12 = 88, and
        // the status goes from 0.5 to 1.
        Assert.Equal(7, Value("SELECT ItemCount as V FROM MiscellaneousItems WHERE CID=1 and ItemID=1"));
        Assert.Equal(3, Value("SELECT ItemCount as V FROM MiscellaneousItems WHERE CID=1 and ItemID=2"));
        Assert.Equal(88, Value("SELECT Energy as V FROM Companys WHERE CID=1"));
        Assert.Equal(1, Value("SELECT VehiclePartStatus as V FROM VehicleParts WHERE VPID=7"));
        Assert.True(bar.btn_VehiclePartRepaired.gameObject.activeSelf);
        Assert.False(bar.btn_VehiclePartRepair.gameObject.activeSelf);
        Assert.Equal("100 %", bar.txt_VehiclePartStatusValue.text);
    }

    [Fact]
    public void Repair_ABarFilledAgainKeepsOneSetOfBoxesRepairsOnceAndLetsGoOfTheCompanyWhenDestroyed()
    {
        using var scene = new GameScene();
        var bar = Bar(scene, 7);
        // The same part is filled in again on the same bar. This must not add a second set of
        // material boxes or more subscriptions.
        bar.AddRepairBarData(7);
        scene.Run("wait 0.3");

        Assert.Equal(2, bar.MaterialBoxes.Count);
        Assert.Equal("12", bar.txt_VehiclePartRepairButtonEnergyCount.text);
        Assert.Equal(3, Handlers(bar));
        scene.Run("click Ramp_1/Repair_ScrollView_Content/RepairBar_VehiclePart_7/btn_VehiclePartRepair", "wait 0.2");
        // Energy is still 88, which shows that one click charged for one repair only.
        Assert.Equal(88, Value("SELECT Energy as V FROM Companys WHERE CID=1"));

        UnityEngine.Object.Destroy(bar.gameObject);
        // Unity destroys the object at the end of the frame, so this wait lets the bar's teardown
        // run before its subscriptions are counted.
        scene.Run("wait 0.1");
        Assert.Equal(0, Handlers(bar));
    }

    [Fact]
    public void Repair_IsNotClickableWhileAMaterialIsShortInStock()
    {
        using var scene = new GameScene();
        // With 1 of item 2 in stock and 2 needed, that material is short.
        Db.Execute("UPDATE MiscellaneousItems SET ItemCount=1 WHERE CID=1 and ItemID=2");
        var bar = Bar(scene, 7);

        Assert.Equal(Color.red, bar.MaterialBoxes[1].txt_NeededMaterialCount.color);
        Assert.False(bar.btn_VehiclePartRepair.interactable);
    }

    [Fact]
    public void Repair_WithTooLowASkillOffersTheInstitutesPage()
    {
        using var scene = new GameScene();
        // Part 8 needs skill level 2, which is more than the company has.
        var bar = Bar(scene, 8);

        Assert.True(bar.btn_LearnSkill.gameObject.activeSelf);
        Assert.Equal("Level:2", bar.txt_NeededSkillLevel.text);
        bar.btn_LearnSkill.onClick.Invoke();
        Assert.True(IsOpen("WC_InstituteWindowController"));
        // The button opens the Institute on the Body page rather than on the default Engine page.
        Assert.NotNull(Find("Canvas/WC_InstituteWindowController/Container/IntituteSubPages/Page_Body"));
        Assert.Null(Find("Canvas/WC_InstituteWindowController/Container/IntituteSubPages/Page_Engine"));
    }

    [Fact]
    public void VehicleRecord_LoadsTheRowItsPartsAndTheBuyPrice()
    {
        using var scene = new GameScene();
        var vehicle = new Vehicle(1);

        Assert.Equal(4, vehicle.VehicleParts.Count);
        Assert.Equal(630, vehicle.VehicleBuyPrice);
        Assert.Equal("Family Sedan", vehicle.StaticVehicleData.VehicleModelName);
        Assert.Equal(new DateTime(2026, 12, 1, 9, 5, 0), vehicle.CreateTime);
    }

    [Fact]
    public void PartSettings_CloneReplacesTheTargetsFieldsAndMaterials_AndTheImageComesFromResources()
    {
        using var scene = new GameScene();
        StaticVehiclePart engine = Game.getStaticVehicleData(1).VehicleParts[0];
        var target = new StaticVehiclePart { VehiclePartName = "Old", RepairMaterials = { new StaticRepairMaterial() } };

        // Clone writes into the object it is given and returns that same object. It replaces both
        // the name and the material list that were already there.
        Assert.Same(target, engine.Clone(target));
        Assert.Equal("Engine", target.VehiclePartName);
        Assert.Equal(600, target.MaxPrice);
        Assert.Equal(engine.RepairMaterials, target.RepairMaterials);
        Assert.Equal("VehiclePart_1", engine.getVehiclePartImage().name);
        // The image is loaded by part type, so a type with no resource gives null.
        Assert.Null(new StaticVehiclePart { VehiclePartTypeID = 99 }.getVehiclePartImage());
    }
}
