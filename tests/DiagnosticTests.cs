/*
 * Checks the game's diagnostic scanner flow, each test on a fresh GameScene: the scanner cards on
 * a ramp, buying scanner uses, and running a diagnostic until its results are written. Tests drive
 * the game through host commands in scene.Run or by calling cards and controllers directly. They
 * then read UI text, PlayerPrefs and the save database through the GameScene helpers. Time passes
 * only through wait commands, and disposing the scene asserts that the engine recorded no errors.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameScene;

public class DiagnosticTests
{
    /// <summary>
    /// Path prefix of the buy window's container. IsOpen looks for the same container.
    /// </summary>
    const string Buy = "Canvas/WC_BuyDiagnosticScannerWindow/Container/";

    /// <summary>
    /// Returns the scanner object held in the static data, not a copy, so the edits made through it
    /// in the both-prices test change that shared data. First throws when no scanner has the ID.
    /// </summary>
    static StaticDiagnosticScanner Scanner(int id) { return Game.staticData.StaticDiagnosticScannerList.First(x => x.DiagnosticScannerID == id); }

    // The ramp's diagnostic panel lists the scanners; that panel lies outside, so the card is made here.
    static UI_C_DiagnosticScannerBox Card(int scannerID, bool learned, int count)
    {
        var panel = Find<UI_C_VehicleOnRampPanel_Diagnostic>("Ramp_1");
        // The stub's Instantiate keeps the prefab's name, so the card is found as
        // DiagnosticScannerBox under the scroll content, as the click path in the first test
        // expects.
        var card = UnityEngine.Object.Instantiate(panel.prefab_DiagnosticScannerBox, panel.DiagnosticScannerSelect_ScrollView_Content).GetComponent<UI_C_DiagnosticScannerBox>();
        card.SkillLearned = learned;
        card.UpdateData(Scanner(scannerID), 1, count);
        return card;
    }

    static void StartDiagnostic(GameScene scene, int vid)
    {
        // The order is: the ramp gets vehicle vid, scanner 1 is selected, then the diagnostic
        // starts.
        scene.Run("send Ramp_1 OnRampDataLoaded " + vid, "send GameController On_DiagnosticScannerSelected 1", "send Ramp_1 StartingDiagnostic");
    }

    [Fact]
    public void ScannerCard_LearnedWithStockSelectsTheRampsScanner()
    {
        using var scene = new GameScene();
        UI_C_DiagnosticScannerBox card = Card(1, true, 2);

        Assert.Equal("Basic Scanner", card.txt_DiagnosticScannerName.text);
        Assert.False(card.btn_BuyDiagnosticScanner.gameObject.activeSelf);
        scene.Run("click Ramp_1/DiagnosticScannerSelect_ScrollView_Content/DiagnosticScannerBox/btn_SelectDiagnosticScanner");
        Assert.Equal(1, Find<UI_C_RampDiagnosticController>("Ramp_1").SelectedDiagnosticScanner.DiagnosticScannerID);
    }

    [Fact]
    public void ScannerCard_OffersBuyWithoutStockLearnWhenLearnableAndHidesWhenNeedsAreUnmet_AndRedrawsOnCountEvents()
    {
        using var scene = new GameScene();

        UI_C_DiagnosticScannerBox empty = Card(1, true, 0);
        Assert.False(empty.btn_SelectDiagnosticScanner.gameObject.activeSelf);
        // The buy button opens the buy window. A purchase event of 3 for scanner 1 then redraws
        // this card with the select button and a count of 3. A count change to 0 brings the buy
        // button back.
        empty.btn_BuyDiagnosticScanner.onClick.Invoke();
        Assert.True(IsOpen("WC_BuyDiagnosticScannerWindow"));
        Game.On_DiagnosticScannerBuyed(1, 3);
        Assert.True(empty.btn_SelectDiagnosticScanner.gameObject.activeSelf);
        Assert.Equal("3", empty.txt_DiagnosticScannerCount.text);
        Game.On_DiagnosticScannerCountChange(1, 0);
        Assert.True(empty.btn_BuyDiagnosticScanner.gameObject.activeSelf);

        // Scanner 2 is unlearned but learnable, so its learn button opens the institute window.
        // Unlearned scanner 3 hides the whole card.
        UI_C_DiagnosticScannerBox learnable = Card(2, false, 0);
        learnable.btn_LearnDiagnosticScanner.onClick.Invoke();
        Assert.True(IsOpen("WC_InstituteWindowController"));

        Assert.False(Card(3, false, 0).gameObject.activeSelf);

        // UpdateData runs a second time on this card and the count stays 2, so a repeat adds no
        // handlers. After Destroy and a short wait, no static event, controller field or company
        // field still targets the card.
        empty.UpdateData(Scanner(1), 1, 0);
        Assert.Equal(2, Handlers(empty));
        UnityEngine.Object.Destroy(empty.gameObject);
        scene.Run("wait 0.1");
        Assert.Equal(0, Handlers(empty));
    }

    [Fact]
    public void BuyScanner_AMoneyPackChargesAndAddsUses()
    {
        using var scene = new GameScene();
        scene.Run("send GameController BuyDiagnosticScannerClicked 1");

        Assert.Equal("Buy Basic Scanner", Text(Buy + "txt_WindowTitle"));
        Assert.Equal("$ 100.00", Text(Buy + "Container_Money/DiagnosticPricePack_Money_1/txt_MoneyCost"));
        Assert.Equal("10", Text(Buy + "Container_Diamond/DiagnosticPricePack_Diamond_1/txt_DiamondCost"));
        Assert.Equal("Watch Rewarded Video\n0 Diamonds", Text(Buy + "txt_WatchMovieText"));

        // Money goes from 10000 to 9900 and stock from 2 to 7, so this pack costs 100 and adds 5
        // uses; the window then closes.
        scene.Run("click " + Buy + "Container_Money/DiagnosticPricePack_Money_1");
        Assert.Equal(9900, Value("SELECT Money as V FROM Companys WHERE CID=1"));
        Assert.Equal(7, Value("SELECT DiagnosticCount as V FROM DiagnosticScanner WHERE CID=1 and DiagnosticID=1"));
        Assert.False(IsOpen("WC_BuyDiagnosticScannerWindow"));
    }

    [Fact]
    public void BuyScanner_APackWithBothPricesIsPaidInMoney_AndOneWithNoPriceIsLeftOut()
    {
        using var scene = new GameScene();
        // Pack 0 also gets a diamond price of 1, and a one-use pack with no price is added. With
        // 10 diamonds held, the money click must still charge money only.
        Scanner(1).DiagnosticScannerPriceList[0].PriceDiamonds = 1;
        Scanner(1).DiagnosticScannerPriceList.Add(new DiagnosticScannerPrice { UseCount = 1 });
        PlayerPrefs.SetInt("Diamonds", 10);
        scene.Run("send GameController BuyDiagnosticScannerClicked 1", "click " + Buy + "Container_Money/DiagnosticPricePack_Money_1");

        Assert.Equal(9900, Value("SELECT Money as V FROM Companys WHERE CID=1"));
        Assert.Equal(10, PlayerPrefs.GetInt("Diamonds"));
        Assert.Equal(7, Value("SELECT DiagnosticCount as V FROM DiagnosticScanner WHERE CID=1 and DiagnosticID=1"));
    }

    [Fact]
    public void BuyScanner_AFailedWriteRefundsThePayment()
    {
        using var scene = new GameScene();
        // Every UPDATE of DiagnosticScanner now aborts, so storing the new stock fails. After both
        // a money click and a diamond click, money, diamonds and stock must end as they began,
        // with the window still open.
        Db.Execute("CREATE TRIGGER NoWrite BEFORE UPDATE ON DiagnosticScanner BEGIN SELECT RAISE(ABORT, 'disk full'); END");
        PlayerPrefs.SetInt("Diamonds", 10);
        scene.Run("send GameController BuyDiagnosticScannerClicked 1", "click " + Buy + "Container_Money/DiagnosticPricePack_Money_1",
            "click " + Buy + "Container_Diamond/DiagnosticPricePack_Diamond_1");

        Assert.Equal(10000, Game.SelectedCompany.CompanyMoney);
        Assert.Equal(10000, Value("SELECT Money as V FROM Companys WHERE CID=1"));
        Assert.Equal(10, PlayerPrefs.GetInt("Diamonds"));
        Assert.Equal(2, Value("SELECT DiagnosticCount as V FROM DiagnosticScanner WHERE CID=1 and DiagnosticID=1"));
        Assert.True(IsOpen("WC_BuyDiagnosticScannerWindow"));
    }

    [Fact]
    public void Diagnostic_TakesEnergyAndAUseThenWritesResultsWhenTheTimeIsUp()
    {
        using var scene = new GameScene();
        StartDiagnostic(scene, 1);

        // Starting takes 10 of the company's 100 energy and one of the 2 uses, and records 60
        // seconds left.
        Assert.Equal(90, Value("SELECT Energy as V FROM Companys WHERE CID=1"));
        Assert.Equal(1, Value("SELECT DiagnosticCount as V FROM DiagnosticScanner WHERE CID=1 and DiagnosticID=1"));
        Assert.Equal(60, Value("SELECT DiagnosticDurationLeft as V FROM DiagnosticRunning WHERE VID=1 and VRSID=1"));

        // 61 seconds is one more than the 60 left. After it, the running row is gone and results
        // exist for 4 distinct parts.
        scene.Run("wait 61");
        Assert.Equal(0, Count("DiagnosticRunning", "VID=1"));
        Assert.Equal(4, Db.QueryGeneric("SELECT DISTINCT VPID FROM DiagnosticResults WHERE VID=1").rows.Count);
    }

    [Fact]
    public void Diagnostic_WithoutScannerStockRefundsTheEnergy()
    {
        using var scene = new GameScene();
        // With no uses, energy returns to 100. The where clause "1" counts every running row.
        Db.Execute("UPDATE DiagnosticScanner SET DiagnosticCount=0");
        StartDiagnostic(scene, 1);

        Assert.Equal(100, Game.SelectedCompany.CompanyEnergy);
        Assert.Equal(0, Count("DiagnosticRunning", "1"));
    }

    [Fact]
    public void Diagnostic_EachDrawOfThePartsConditionTierCounts()
    {
        using var scene = new GameScene();
        Db.Execute("INSERT INTO Vehicles (VID, CID, VehicleTypeID, CreateTime, LastUpdate) VALUES (10, 1, 1, '2026.1.12 - 9:05', '2026.1.12 - 9:05')");
        for (int i = 0; i < 30; i++)
        {
            Db.Execute("INSERT INTO VehicleParts (CID, VID, VehiclePartTypeID, VehiclePartStatus) VALUES (1, 10, 1, 0.97), (1, 10, 1, 0.8)");
        }
        StartDiagnostic(scene, 10);
        scene.Run("wait 61");

        string rowsPerPart = "SELECT count(*) as N FROM DiagnosticResults as DR JOIN VehicleParts as VP ON VP.VPID = DR.VPID WHERE DR.VID=10 and VP.VehiclePartStatus=? GROUP BY DR.VPID";
        // Result rows are counted per part. Each of the 30 parts at 0.97 must have exactly one
        // row. Each at 0.8 must have one or two, and at least one of them two.
        var oneDraw = Db.QueryGeneric(rowsPerPart, 0.97).rows.Select(r => (long)r["N"]).ToList();
        var twoDraws = Db.QueryGeneric(rowsPerPart, 0.8).rows.Select(r => (long)r["N"]).ToList();
        Assert.Equal(Enumerable.Repeat(1L, 30), oneDraw);
        Assert.Equal(30, twoDraws.Count);
        Assert.All(twoDraws, n => Assert.InRange(n, 1, 2));
        Assert.Contains(2L, twoDraws);
    }

    [Fact]
    public void Diagnostic_SpeedUpTakesADiamond_PauseSavesTheTimeLeft_AndTimeAwayIsSubtracted()
    {
        using var scene = new GameScene();
        StartDiagnostic(scene, 1);

        var ramp = Find<UI_C_RampDiagnosticController>("Ramp_1");
        float left = ramp.CurrentRunningDiagnosticDurationLeft;
        scene.Run("send Ramp_1 ReduceTimerClicked");
        // With no diamonds the speed-up leaves the time left unchanged.
        Assert.Equal(left, ramp.CurrentRunningDiagnosticDurationLeft);
        PlayerPrefs.SetInt("Diamonds", 1);
        // The diamond is spent, 10 seconds pass, and the pause saves the time left. From 60, about
        // 20 left means the speed-up took about 30 seconds off.
        scene.Run("send Ramp_1 ReduceTimerClicked", "wait 10", "pause");
        Assert.Equal(0, PlayerPrefs.GetInt("Diamonds"));
        Assert.InRange(Value("SELECT DiagnosticDurationLeft as V FROM DiagnosticRunning WHERE VID=1").Value, 19.5, 20.5);

        // An absence of 12 seconds takes 20 down to 8 on resume. So the run remains after 7 more
        // seconds and is gone after 2 more.
        PlayerPrefs.SetString("AbsenceTime", (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 12).ToString());
        scene.Run("resume", "wait 7");
        Assert.Equal(1, Count("DiagnosticRunning", "VID=1"));
        scene.Run("wait 2");
        Assert.Equal(0, Count("DiagnosticRunning", "VID=1"));
    }
}
