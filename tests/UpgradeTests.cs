/*
 * Checks that ramp and park slot upgrades are paid for, and that payments fail without side
 * effects when money, diamonds or energy are short. Each test starts from the same company and
 * reads the slot types, the balances and the Diamonds PlayerPrefs key back after the clicks. Each
 * upgrade window enables only the next level's button and marks the finished ones as completed.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameScene;

public class UpgradeTests
{
    const string Ramp = "Canvas/WC_UpgradeRampSlotWindow/Container/";

    [Fact]
    public void RampSlot_UpgradesForMoneyThenDiamondsAndClosesAtTheTop()
    {
        using var scene = new GameScene();
        PlayerPrefs.SetInt("Diamonds", 6);
        // Level 1 costs money, 10000 − 1000 = 9000, and raises slot type 1 to 2.
        scene.Run("send GameController On_RampSlotUpgradeClicked 1", "click " + Ramp + "btn_Upgrade_1");

        Assert.Equal(9000, Value("SELECT Money as V FROM Companys WHERE CID=1"));
        Assert.Equal(2, Value("SELECT VehicleRampSlotTypeID as V FROM VehicleRampSlots WHERE VRSID=1"));
        Assert.NotNull(Find(Ramp + "Upgrade_1_Completed"));
        Assert.Null(Find(Ramp + "btn_Upgrade_1"));
        Assert.True(Find<Button>(Ramp + "btn_Upgrade_2").interactable);
        // Only the next level can be clicked. Level 3 stays locked until level 2 is bought.
        Assert.False(Find<Button>(Ramp + "btn_Upgrade_3").interactable);

        scene.Run("click " + Ramp + "btn_Upgrade_2", "click " + Ramp + "btn_Upgrade_3");
        // Levels 2 and 3 together use up all 6 diamonds and bring the slot to type 4. The window
        // closes once there is nothing left to buy.
        Assert.Equal(0, PlayerPrefs.GetInt("Diamonds"));
        Assert.Equal(4, Value("SELECT VehicleRampSlotTypeID as V FROM VehicleRampSlots WHERE VRSID=1"));
        Assert.False(IsOpen("WC_UpgradeRampSlotWindow"));
    }

    [Fact]
    public void ParkSlot_UpgradesForMoney()
    {
        using var scene = new GameScene();
        scene.Run("send GameController On_ParkSlotUpgradeClicked 1", "click Canvas/WC_UpgradeParkSlotWindow/Container/btn_Upgrade_1");

        Assert.Equal(9000, Value("SELECT Money as V FROM Companys WHERE CID=1"));
        Assert.Equal(2, Value("SELECT VehicleParkSlotTypeID as V FROM VehicleParkSlots WHERE VPSID=1"));
        Assert.True(Find<Button>("Canvas/WC_UpgradeParkSlotWindow/Container/btn_Upgrade_2").interactable);
    }

    [Fact]
    public void PaymentRefused_TooLittleMoneyDiamondsOrEnergyChangesNothing()
    {
        using var scene = new GameScene();
        // These removals leave 500 money and 5 energy. The refused actions below are checked
        // against those figures.
        Game.SelectedCompany.RemoveMoney(9500, "test");
        Game.SelectedCompany.RemoveEnergy(95);

        scene.Run("send GameController On_RampSlotUpgradeClicked 1", "click " + Ramp + "btn_Upgrade_1");
        Assert.Equal(1, Value("SELECT VehicleRampSlotTypeID as V FROM VehicleRampSlots WHERE VRSID=1"));

        // No diamonds are held, so buying a diamond pack leaves the scanner count at 2.
        scene.Run("send GameController BuyDiagnosticScannerClicked 1", "click Canvas/WC_BuyDiagnosticScannerWindow/Container/Container_Diamond/DiagnosticPricePack_Diamond_1");
        Assert.Equal(2, Value("SELECT DiagnosticCount as V FROM DiagnosticScanner WHERE CID=1 and DiagnosticID=1"));

        scene.Run("send Ramp_1 OnRampDataLoaded 1", "send GameController On_DiagnosticScannerSelected 1", "send Ramp_1 StartingDiagnostic");
        // The scanner is selected on the ramp, but no diagnostic row is started.
        Assert.Equal(0, Count("DiagnosticRunning", "1"));

        // The repair of part 7 needs 12 energy, and only 5 is held. It plays the wrong sound,
        // leaves the status at 0.5 and leaves the 10 items of item 1 untouched.
        string printed = Console(() => Game.RepairVehiclePart(7));
        Assert.Contains("[sound] Sound_Wrong", printed);
        Assert.Equal(0.5, Value("SELECT VehiclePartStatus as V FROM VehicleParts WHERE VPID=7"));
        Assert.Equal(10, Value("SELECT ItemCount as V FROM MiscellaneousItems WHERE CID=1 and ItemID=1"));

        // Money, energy and diamonds are exactly what they were after the removals, so no refused
        // action charged anything.
        Assert.Equal(500, Value("SELECT Money as V FROM Companys WHERE CID=1"));
        Assert.Equal(5, Value("SELECT Energy as V FROM Companys WHERE CID=1"));
        Assert.Equal(0, PlayerPrefs.GetInt("Diamonds"));
    }
}
