/*
 * Covers the town-level features: the oasis timer, the translation mail link, the Coming Soon
 * window, the SWAT confiscation, deleting a company, releasing window events and laying the main
 * road. Each test drives the scene with commands or save files and then checks PlayerPrefs, the
 * text printed to the console, UI text or table counts. Some inputs, such as the remote settings
 * file and the saved timer, are set up in the scene callback before the game starts.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameScene;

public class TownTests
{
    const string Delete = "Canvas/WC_DeleteCompanyWindow/Container/";
    const string ComingSoon = "Canvas/WC_ComingSoon/Container/";

    [Fact]
    public void Oasis_CountsDownAMinuteAtATimeAndSavesAtQuit()
    {
        using var scene = new GameScene();
        scene.Run("wait 150", "quit");
        // The timer counts down in whole minutes, so 150 seconds take off two minutes (120) and
        // the third minute is not reached before quitting.
        Assert.Equal(GameSettings.OasisStartTimer - 120, PlayerPrefs.GetInt("OasisTimer"));
    }

    [Fact]
    public void Oasis_RestartsAndSavesWhenTheCountdownReachesZero()
    {
        using var scene = new GameScene(s => PlayerPrefs.SetInt("OasisTimer", 60));
        // Starting at 60, one minute brings the timer to zero. It then restarts at the full start
        // value and saves, without waiting for a quit.
        scene.Run("wait 90");
        Assert.Equal(GameSettings.OasisStartTimer, PlayerPrefs.GetInt("OasisTimer"));
    }

    [Fact]
    public void TranslationMail_OpensAMailtoLinkWithLanguageVersionAndEscapedBody()
    {
        using var scene = new GameScene();
        string printed = Console(() => scene.Run("send Canvas/WC_TranslationTeamWindow SendEmailToTranslation"));
        // The subject carries the language, the version and a tag, with brackets and spaces
        // percent-escaped. The body starts with CRLF and LF line breaks before the divider.
        Assert.Contains("OpenURL: mailto:translation@game-support.example?subject=%5BEnglish%5D%20%5BV1%5D%20%5BJYTTranslation%5D&body=%0D%0A%0A---", printed);
        Assert.Contains("Write%20your%20message%20above%20this%20Line.%0A", printed);
    }

    [Fact]
    public void ComingSoon_ShowsTheBuildingAndItsRemoteProgress_AndARemoteUpdateReopensOnlyAnOpenWindow()
    {
        // The remote file is written before the start, so the first read gives 0.35, shown as "35
        // %".
        using var scene = new GameScene(s => File.WriteAllText(Path.Combine(s.SaveFolder, "RemoteSettings.txt"), "CSPBuilding8=0.35\n"));
        string remote = Path.Combine(scene.SaveFolder, "RemoteSettings.txt");

        scene.Run("send Canvas/WC_ComingSoon OpenComingSoonBuilding 8");
        Assert.Equal("Casino", Text(ComingSoon + "txt_Title"));
        Assert.Equal("35 %", Text(ComingSoon + "txt_Progress"));

        File.WriteAllText(remote, "CSPBuilding8=0.6\n");
        // Resuming reloads the remote file, so the open window updates to 60 %.
        scene.Run("pause", "resume");
        Assert.Equal("60 %", Text(ComingSoon + "txt_Progress"));

        scene.Run("click " + ComingSoon + "btn_Close");
        // Once the window is closed, a later reload must not open it again.
        scene.Run("pause", "resume");
        Assert.False(IsOpen("WC_ComingSoon"));
    }

    [Fact]
    public void SwatTeam_TakesIllegalStockKeepsLegalAndOpensFiveSecondsLater()
    {
        using var scene = new GameScene();
        scene.Run("send GameController On_SwatTeamCall");

        Assert.Equal(0, Count("MiscellaneousItems", "CID=1 and ItemID in (4, 5)"));
        // The SWAT call removes items 4 and 5 and keeps items 1 and 2.
        Assert.Equal(2, Count("MiscellaneousItems", "CID=1 and ItemID in (1, 2)"));
        Assert.False(IsOpen("WC_SWATTeamConfiscate"));
        // The window opens 5 seconds after the call, and the extra 0.2 seconds is margin.
        scene.Run("wait 5.2");
        Transform list = Find("Canvas/WC_SWATTeamConfiscate/Container/ConfiscatedItemContainer").transform;
        Assert.Equal(new[] { "Stolen Radio", "Counterfeit Parts" }, list.Cast<Transform>().Select(t => t.Find("txt_ItemName").GetComponent<UnityEngine.UI.Text>().text));
    }

    [Fact]
    public void DeleteCompany_AWrongNumberReshufflesAndTheRightOneDeletesEveryRowOfTheCompany()
    {
        using var scene = new GameScene();
        scene.Run("send GameController On_CompanyDeleteConfirmClicked 2");
        Assert.Equal("Old Town Motors", Text(Delete + "txt_CompanyName"));

        // Finds which of the three choices shows the target number. The digits are shuffled after
        // each wrong pick, so the answer is looked up again before each click.
        int Right() { return Enumerable.Range(1, 3).First(i => Text(Delete + "txt_RandomNumberSelect_" + i) == Text(Delete + "txt_RandomNumber")); }
        // Adding 1 to the answer modulo 3 always picks another button. For example, 3 gives 1, 1
        // gives 2 and 2 gives 3.
        scene.Run("click " + Delete + "btn_RandomNumberSelect_" + (Right() % 3 + 1));
        Assert.True(IsOpen("WC_DeleteCompanyWindow"));
        Assert.Equal(1, Count("Companys", "CID=2"));

        scene.Run("click " + Delete + "btn_RandomNumberSelect_" + Right());
        Assert.False(IsOpen("WC_DeleteCompanyWindow"));
        // Each of these tables has to lose every row of company 2, while company 1 stays.
        foreach (string table in new[] { "Companys", "Buildings", "MiscellaneousItems", "Vehicles", "VehicleParts", "VehicleShowroom", "VehicleRampSlots", "VehicleParkSlots" })
        {
            Assert.Equal(0, Count(table, "CID=2"));
        }
        Assert.Equal(1, Count("Companys", "CID=1"));
    }

    [Fact]
    public void Windows_LetGoOfTheGamesEventsWhenDestroyed()
    {
        using var scene = new GameScene();
        var windows = Find("Canvas").transform.Cast<Transform>().Select(t => t.GetComponent<WindowController>()).Where(w => w.name.StartsWith("WC_")).ToList();
        // Eight of the windows under the canvas hold at least one subscription to the game's
        // events.
        Assert.Equal(8, windows.Count(w => Handlers(w) > 0));

        windows.ForEach(w => UnityEngine.Object.Destroy(w.gameObject));
        // Unity destroys objects at the end of the frame, so the wait lets each window's teardown
        // run before its subscriptions are counted again.
        scene.Run("wait 0.1");
        Assert.All(windows, w => Assert.Equal(0, Handlers(w)));
    }

    [Fact]
    public void Roads_LayFiftyTilesOnceAndRemoveThem()
    {
        using var scene = new GameScene();
        Transform road = Find("MainRoad").transform;

        // The second call must not add tiles, so there are still exactly 50, named RoadPart_0 to
        // RoadPart_49.
        scene.Run("send MainRoad CreateMainRoad", "send MainRoad CreateMainRoad");
        Assert.Equal(50, road.childCount);
        Assert.Equal("RoadPart_49", road.GetChild(49).name);
        Vector2 second = ((RectTransform)road.GetChild(2)).anchoredPosition;
        Assert.Equal((-396f, 227f), (second.x, second.y));

        scene.Run("send MainRoad RemoveChilds");
        Assert.Equal(0, road.childCount);
    }
}
