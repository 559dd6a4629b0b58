/*
 * Covers the showroom sale flow: opening a vehicle's settings by its ID, setting a price, and
 * counting down to the payout. The tests also check the price floor, the list of sell bars, and
 * buying more retail space. The countdown text and the save rows are checked at fixed points in
 * simulated time. A worked trace follows a 600-second sale through a diamond speed-up to the
 * payment.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameScene;

public class ShowroomTests
{
    const string Settings = "Canvas/WC_ShowroomVehicleSettingsWindow/Container/";

    [Fact]
    public void ShowroomSale_StoresPriceTimeAndBonusItems_CountsDown_SpeedsUpWithADiamond_AndPaysWhenSold()
    {
        using var scene = new GameScene();
        // This opens the settings window for vehicle 2, which is already standing in the showroom.
        scene.Run("send GameController On_ShowroomVehicleSettingsClicked 2");
        Assert.Equal("Family Sedan", Text(Settings + "txt_VehicleName"));
        Assert.Equal("$ 400.00", Text(Settings + "txt_VehicleBuyPrice"));

        // The slider is set to 455 before the sale. Clicking sell closes the window and stores the
        // price, a 600-second timer and one bonus item row.
        scene.Run("slide " + Settings + "sld_VehicleSellPriceSlider 455", "click " + Settings + "btn_SellVehicle");
        Assert.False(IsOpen("WC_ShowroomVehicleSettingsWindow"));
        Assert.Equal(455, Value("SELECT SellPrice as V FROM VehicleShowroomSlot WHERE VID=2"));
        Assert.Equal(600, Value("SELECT SecondsToSell as V FROM VehicleShowroomSlot WHERE VID=2"));
        Assert.Equal(1, Count("MiscellaneousItemsVehicleInfo", "VID=2"));

        scene.Run("wait 100", "send GameController On_ShowroomVehicleSettingsClicked 2", "wait 0.1");
        // After the 100-second wait, 500 seconds remain. The 0.1-second wait and whole-second
        // display bring the text down to 8:19, and the sell button is gone because the sale is
        // running.
        Assert.Equal("8:19", Text(Settings + "txt_VehicleSellCountdown"));
        Assert.Null(Find(Settings + "btn_SellVehicle"));
        PlayerPrefs.SetInt("Diamonds", 1);
        scene.Run("click " + Settings + "SpeedUpPanel/btn_ReduceSellTime", "wait 0.1");
        // One diamond halves the 499 seconds left to 249, which is shown as 4:09.
        Assert.Equal("4:09", Text(Settings + "txt_VehicleSellCountdown"));
        Assert.Equal(0, PlayerPrefs.GetInt("Diamonds"));

        // The total stock is recorded so the bonus item added on sale can be measured.
        long stock = (long)Db.QueryGeneric("SELECT sum(ItemCount) as N FROM MiscellaneousItems WHERE CID=1").rows[0]["N"];
        // 251 seconds is more than the 249 left, so the sale completes. It pays 10000 + 455 =
        // 10455, adds one item, deletes the vehicle's rows and closes the window.
        scene.Run("wait 251");
        Assert.Equal(10455, Value("SELECT Money as V FROM Companys WHERE CID=1"));
        Assert.Equal(stock + 1, (long)Db.QueryGeneric("SELECT sum(ItemCount) as N FROM MiscellaneousItems WHERE CID=1").rows[0]["N"]);
        Assert.Equal(0, Count("Vehicles", "VID=2") + Count("VehicleParts", "VID=2") + Count("VehicleShowroomSlot", "VID=2"));
        Assert.False(IsOpen("WC_ShowroomVehicleSettingsWindow"));
    }

    [Fact]
    public void ShowroomPrice_ValuesUsedMaterialsAtTheAverageOfTheirPriceRange()
    {
        using var scene = new GameScene();
        scene.Run("send GameController On_ShowroomVehicleSettingsClicked 2");

        Assert.Equal("$ 35", Text(Settings + "txt_AvarageMaterialPrice"));
        // The expected minimum is half of 400 + 20 + 35, which is 227.5.
        Assert.Equal((400 + 20 + 35) * 0.5f, Find<Slider>(Settings + "sld_VehicleSellPriceSlider").minValue);
    }

    [Fact]
    public void ShowroomList_ShowsOneSellBarPerShowroomVehicle()
    {
        using var scene = new GameScene();
        scene.Run("send Showroom UpdateVehicleList");

        Transform list = Find("Showroom/VehicleList_Container").transform;
        Assert.Equal(1, list.childCount);
        Assert.Equal("Family Sedan", Text("Showroom/VehicleList_Container/VehicleSellBar/txt_VehicleName"));
        scene.Run("click Showroom/VehicleList_Container/VehicleSellBar/btn_VehicleSettings");
        Assert.True(IsOpen("WC_ShowroomVehicleSettingsWindow"));

        // These two extra showroom vehicles should give three sell bars after the list is rebuilt.
        Db.Execute("INSERT INTO Vehicles (VID, CID, VehicleTypeID, VehicleColorID) VALUES (10, 1, 1, 0), (11, 1, 2, 0)");
        Db.Execute("INSERT INTO VehicleShowroomSlot (CID, VSID, VID) VALUES (1, 1, 10), (1, 1, 11)");
        // The wait gives the rebuild a frame before the children are counted.
        scene.Run("send Showroom UpdateVehicleList", "wait 0.1");
        Assert.Equal(3, list.childCount);
    }

    [Fact]
    public void ShowroomSale_UnmovedPriceStoresItsBonusItems_AndAVehicleNotForSaleDropsTheOthersCountdown()
    {
        using var scene = new GameScene();
        Db.Execute("INSERT INTO Vehicles (VID, CID, VehicleTypeID, VehicleColorID) VALUES (12, 1, 2, 0)");
        // Vehicle 12 has a single part priced at 2000, and it is sold without moving the slider.
        Db.Execute("INSERT INTO VehicleParts (VPID, CID, VID, VehiclePartTypeID, VehiclePartPrice, VehiclePartStatus) VALUES (20, 1, 12, 1, 2000, 1)");
        Db.Execute("INSERT INTO VehicleShowroomSlot (CID, VSID, VID) VALUES (1, 1, 12)");
        scene.Run("send GameController On_ShowroomVehicleSettingsClicked 12", "click " + Settings + "btn_SellVehicle");
        Assert.Equal(5, Count("MiscellaneousItemsVehicleInfo", "VID=12"));

        // The window is switched from vehicle 12 to vehicle 2, which is not for sale. When vehicle
        // 12 sells within 201 seconds, the window must stay open because it no longer shows that
        // countdown.
        scene.Run("send GameController On_ShowroomVehicleSettingsClicked 12", "send GameController On_ShowroomVehicleSettingsClicked 2", "wait 201");
        Assert.Equal(0, Count("Vehicles", "VID=12"));
        Assert.True(IsOpen("WC_ShowroomVehicleSettingsWindow"));
    }

    [Fact]
    public void ShowroomRetailSpace_BuysSixMorePlaces()
    {
        using var scene = new GameScene();
        scene.Run("send Showroom UpdateUpgradeBar");
        Assert.Equal("1 / 6", Text("Showroom/txt_SpaceValue"));
        Assert.Equal("$ 6,000.00", Text("Showroom/txt_UpgradePrice"));

        // The upgrade costs 6000 of the 10000 balance and adds 6 places, going from 6 to 12.
        scene.Run("click Showroom/btn_Upgrade");
        Assert.Equal(4000, Value("SELECT Money as V FROM Companys WHERE CID=1"));
        Assert.Equal(12, Value("SELECT RetailSpace as V FROM VehicleShowroom WHERE CID=1"));
        Assert.Equal("1 / 12", Text("Showroom/txt_SpaceValue"));
    }
}
