/*
 * Builds and runs the purchase window for diagnostic scanner packs. When GameController raises its
 * static OnDiagnosticScannerBuyClicked event with a scanner ID, the handler looks that scanner up
 * in static data, empties both price containers, adds one button per priced pack to the money or
 * diamond container, and opens the window. Clicking a pack reads the selected company's scanner
 * row, charges diamonds or money, writes the raised count back, and refunds the charge if the
 * update reports -1. The subscription made in Awake is removed in OnDestroy, so the static event
 * holds no reference to a destroyed window.
 */
using UnityEngine;
using UnityEngine.UI;

public class WC_BuyDiagnosticScannerWindow : WindowController
{
    public Text txt_WindowTitle;

    public GameObject prefab_DiagnosticScannerPricePack_Money;
    public GameObject prefab_DiagnosticScannerPricePack_Diamond;
    public Transform Container_Money;
    public Transform Container_Diamond;

    public Button btn_WatchMovie;
    public Text txt_WatchMovieText;

    public override void Awake()
    {
        base.Awake();

        // Subscribed once here, so buy requests are handled for as long as this object exists,
        // even while the window is closed.
        GameController.OnDiagnosticScannerBuyClicked += GameController_OnDiagnosticScannerBuyClicked;

        // Clearing first leaves WatchMovieClicked as the only runtime listener on the button.
        btn_WatchMovie.onClick.RemoveAllListeners();
        btn_WatchMovie.onClick.AddListener(JaldeRexSingleton<GameController>.Instance.WatchMovieClicked);
    }

    void GameController_OnDiagnosticScannerBuyClicked(int IntValue)
    {
        // The ID carried by the event chooses the scanner whose name, image and price packs fill
        // the window.
        StaticDiagnosticScanner StaticDiagnosticScannerItem = JaldeRexSingleton<GameController>.Instance.staticData.StaticDiagnosticScannerList.Find(x => x.DiagnosticScannerID == IntValue);

        txt_WindowTitle.text = "Buy " + StaticDiagnosticScannerItem.DiagnosticScannerName;

        // The value returned by checkVideoAdAvailable is shown as the diamond reward in the label.
        txt_WatchMovieText.text = "Watch Rewarded Video" + "\n" + JaldeRexSingleton<AdvertisingController>.Instance.checkVideoAdAvailable() + " Diamonds";

        // Buttons from an earlier opening are removed so the containers show only this scanner's
        // packs. Destroy takes effect at the end of the frame, so the old children still exist
        // while the new ones are added.
        foreach (Transform child in Container_Money)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in Container_Diamond)
        {
            Destroy(child.gameObject);
        }

        foreach (DiagnosticScannerPrice DiagnosticScannerItem in StaticDiagnosticScannerItem.DiagnosticScannerPriceList)
        {
            GameObject DiagnosticScannerPriceItem = null;

            // A pack with a money price goes to the money list. Otherwise a pack with a diamond
            // price goes to the diamond list. A pack with neither gets no button.
            if (DiagnosticScannerItem.PriceMoney > 0)
            {
                DiagnosticScannerPriceItem = Instantiate(prefab_DiagnosticScannerPricePack_Money, Container_Money);
                DiagnosticScannerPriceItem.name = "DiagnosticPricePack_Money_" + StaticDiagnosticScannerItem.DiagnosticScannerID;

                Text Money_txt_Cost = DiagnosticScannerPriceItem.transform.Find("txt_MoneyCost").GetComponent<Text>();
                // The shown cost is the pack total. For example, UseCount 10 at PriceMoney 2.5
                // shows "$ 25.00", with separators following the current culture.
                Money_txt_Cost.text = "$ " + (DiagnosticScannerItem.UseCount * DiagnosticScannerItem.PriceMoney).ToString("N2");
            }
            else if (DiagnosticScannerItem.PriceDiamonds > 0)
            {
                DiagnosticScannerPriceItem = Instantiate(prefab_DiagnosticScannerPricePack_Diamond, Container_Diamond);
                DiagnosticScannerPriceItem.name = "DiagnosticPricePack_Diamond_" + StaticDiagnosticScannerItem.DiagnosticScannerID;

                Text Diamond_txt_Cost = DiagnosticScannerPriceItem.transform.Find("txt_DiamondCost").GetComponent<Text>();
                // N0 shows a whole number with group separators. For example, UseCount 5 at 3
                // diamonds shows "15".
                Diamond_txt_Cost.text = (DiagnosticScannerItem.UseCount * DiagnosticScannerItem.PriceDiamonds).ToString("N0");
            }
            else
            {
                continue;
            }

            Button btn_DiagnosticScannerPrice = DiagnosticScannerPriceItem.GetComponent<Button>();
            // Each foreach iteration has its own DiagnosticScannerItem variable, so every button's
            // lambda buys its own pack.
            btn_DiagnosticScannerPrice.onClick.AddListener(() => BuyDiagnosticScannerPriceClicked(StaticDiagnosticScannerItem, DiagnosticScannerItem));

            Image img_DiagnosticScannerImage = DiagnosticScannerPriceItem.transform.Find("img_DiagnosticScannerImage").GetComponent<Image>();
            img_DiagnosticScannerImage.sprite = StaticDiagnosticScannerItem.DiagnosticScannerImage;

            Text txt_DiagnosticScannerCount = DiagnosticScannerPriceItem.transform.Find("txt_DiagnosticScannerCount").GetComponent<Text>();
            txt_DiagnosticScannerCount.text = DiagnosticScannerItem.UseCount.ToString("N0");
        }

        OpenWindow();
    }

    private void OnDestroy()
    {
        GameController.OnDiagnosticScannerBuyClicked -= GameController_OnDiagnosticScannerBuyClicked;
    }

    /// <summary>
    /// Buys one pack for the selected company, but only if that company already has a row for this
    /// scanner; with no row, nothing is charged or written. The charge comes first. If
    /// ReduceDiamond or RemoveMoney returns false, nothing else happens. If the charge succeeds,
    /// the new count is written. If that write reports -1, the same amount is added back and the
    /// error sound plays. If the write succeeds, the window closes and GameController gets the new
    /// absolute count.
    /// </summary>
    void BuyDiagnosticScannerPriceClicked(StaticDiagnosticScanner SDS, DiagnosticScannerPrice DSP)
    {
        SimpleSQL.SimpleDataTable dt = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM DiagnosticScanner where CID=? and DiagnosticID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SDS.DiagnosticScannerID);

        int RecordCount = dt.rows.Count;

        if (RecordCount > 0)
        {
            // As in the list, the money price goes first: a pack with both prices is paid in money.
            if (DSP.PriceMoney <= 0 && DSP.PriceDiamonds > 0)
            {
                // The (int) cast drops any fractional part. For example, UseCount 5 at
                // PriceDiamonds 3 charges 15.
                int DiamondCount = (int)(DSP.UseCount * DSP.PriceDiamonds);

                bool ReduceStatus = JaldeRexSingleton<GameController>.Instance.ReduceDiamond(DiamondCount, "Buy " + DSP.UseCount + " " + SDS.DiagnosticScannerName);
                if (ReduceStatus)
                {
                    // The count comes from the row read before the charge. For example, a stored 4
                    // plus UseCount 10 writes 14.
                    int OldDiagnosticCount = int.Parse(dt.rows[0]["DiagnosticCount"].ToString());
                    int NewDiagnosticCount = OldDiagnosticCount + DSP.UseCount;

                    int dbStatus = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute(
                        "UPDATE DiagnosticScanner SET DiagnosticCount=? WHERE CID=? and DiagnosticID=?",
                        NewDiagnosticCount, JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SDS.DiagnosticScannerID
                        );

                    // Only -1 is treated as a failed write, and it triggers the refund below.
                    if (dbStatus != -1)
                    {
                        CloseWindow();

                        JaldeRexSingleton<SoundController>.Instance.PlaySound_CasinoCoin_CollectBonus();
                        // Passes the total count rather than the amount bought, so listeners can
                        // show the stored value directly.
                        JaldeRexSingleton<GameController>.Instance.On_DiagnosticScannerBuyed(SDS.DiagnosticScannerID, NewDiagnosticCount);
                    }
                    else
                    {
                        // Refunds exactly the amount taken above, so a failed write leaves the
                        // diamond balance where it started.
                        JaldeRexSingleton<GameController>.Instance.AddDiamond(DiamondCount, "Refund!  " + DSP.UseCount + " " + SDS.DiagnosticScannerName);
                        JaldeRexSingleton<SoundController>.Instance.PlaySound_Wrong();
                    }
                }
            }
            else if (DSP.PriceMoney > 0)
            {
                // Kept as a double. For example, 10 × 2.5 charges 25.0.
                double MoneyCount = DSP.UseCount * DSP.PriceMoney;

                bool ReduceStatus = JaldeRexSingleton<GameController>.Instance.SelectedCompany.RemoveMoney(MoneyCount, "Buy " + DSP.UseCount + " " + SDS.DiagnosticScannerName);
                if (ReduceStatus)
                {
                    int OldDiagnosticCount = int.Parse(dt.rows[0]["DiagnosticCount"].ToString());
                    int NewDiagnosticCount = OldDiagnosticCount + DSP.UseCount;

                    int dbStatus = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute(
                        "UPDATE DiagnosticScanner SET DiagnosticCount=? WHERE CID=? and DiagnosticID=?",
                        NewDiagnosticCount, JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SDS.DiagnosticScannerID
                        );

                    if (dbStatus != -1)
                    {
                        CloseWindow();

                        JaldeRexSingleton<SoundController>.Instance.PlaySound_CasinoCoin_CollectBonus();
                        JaldeRexSingleton<GameController>.Instance.On_DiagnosticScannerBuyed(SDS.DiagnosticScannerID, NewDiagnosticCount);
                    }
                    else
                    {
                        // Gives back the same MoneyCount that RemoveMoney took.
                        JaldeRexSingleton<GameController>.Instance.SelectedCompany.AddMoney(MoneyCount, "Refund!  " + DSP.UseCount + " " + SDS.DiagnosticScannerName);
                        JaldeRexSingleton<SoundController>.Instance.PlaySound_Wrong();
                    }
                }
            }
        }
    }
}
