/*
 * Shows and edits the sale of one showroom vehicle after ShowroomController reports a settings
 * click. The handler loads the vehicle's slot, part prices and grouped diagnostic results, and
 * from them derives a price range. It then sets up the slider, the material boxes and the bonus
 * item markers, and opens the window. If the slot already has a sell time, the sale is treated as
 * running: the stored price is shown, and the matching ShowroomSellWorker is kept in SW, which
 * Update polls each frame. Otherwise the slider drives VehicleSellPriceChanged and the button
 * drives SaveVehicleSellData. These share the price, time and item-count fields.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class WC_ShowroomVehicleSettingsWindow : WindowController
{
	public GameObject prefab_UsedMaterialBox;

	public Text txt_VehicleName;
	public Image img_VehicleImage;
    public Image img_VehicleMask;

	public Text txt_VehicleBuyPrice;
	public Text txt_DiagnosticScanner;

	public Transform UsedMaterialsToRepair_Container;
	public Text txt_AvarageMaterialPrice;

	public Text txt_VehicleSellCountdown;
    public Text TimeToSellVehicleInfo;
	public Text txt_VehicleSellPrice;

    public Slider sld_VehicleSellPriceSlider;
	public Button btn_SellVehicle;
	
	public Button btn_AddEmployee;
	public Text AddEmployeeInfo;

	/// <summary>
	/// Both bounds are rebuilt on every settings click, and the slider range and the price-to-time
	/// mapping depend on them.
	/// </summary>
	public double MinSellPrice = 0;
	public double MaxSellPrice = 0;

	public int SecondsToSell = 0;
	public int CurrentSellPrice = 0;
	public int CurrentVehicleID = 0;

    public GameObject SpeedUpPanel;
    public Text txt_ReduceValue;
    public Text txt_SpeedUpTimer;
    public Text txt_SpeedUpValue;

    public Button btn_ReduceSellTime;

    public GameObject SellItemBonusPanel;                   //Description for how many items get sold
    public GameObject Item_1;
    public GameObject Item_2;
    public GameObject Item_3;
    public GameObject Item_4;
    public GameObject Item_5;

    /// <summary>
    /// Read once in Awake. A sixth of it is the price step for each extra bonus item.
    /// </summary>
    private double LastVehiclePrice;

    /// <summary>
    /// Set by VehicleSellPriceChanged, overridden by the stored row count on a click, and used as
    /// the number of item rows inserted on save.
    /// </summary>
    public int CurrentRandomItemCount = 1;
    /// <summary>
    /// Static data of the vehicle shown, which supplies the sell time bounds and the max price
    /// multiplier.
    /// </summary>
    private StaticVehicle SV;
    /// <summary>
    /// Worker of a running sale, or null when none is being watched.
    /// </summary>
    private ShowroomSellWorker SW;

    public override void Awake()
	{
        base.Awake();
		ShowroomController.OnShowroomVehicleSettingsClicked += ShowroomController_OnShowroomVehicleSettingsClicked;
        LastVehiclePrice = GameSettings.GetLastVehiclePrice();
	}

    private void OnDestroy()
    {
        ShowroomController.OnShowroomVehicleSettingsClicked -= ShowroomController_OnShowroomVehicleSettingsClicked;
    }

	private void ShowroomController_OnShowroomVehicleSettingsClicked(int VehicleID)
	{
        // Hidden up front, and shown again below only for a running sale with at least 60 seconds
        // left.
        SpeedUpPanel.SetActive(false);

        // VehiclePrice is the sum of part prices across all joined VehicleParts rows.
        SimpleSQL.SimpleDataTable VehicleObj = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT V.VID,VehicleTypeID,VehicleColorID,VSSID,SellPrice,SecondsToSell,SecondsToSellLeft,SUM(VehiclePartPrice) as VehiclePrice FROM VehicleShowroomSlot as VSS Left Join Vehicles as V ON V.VID = VSS.VID Left Join VehicleParts as VP ON V.VID =VP.VID WHERE V.VID =?", VehicleID);
		// Boxes are cleared before the row check, so a missing vehicle still leaves an empty list.
		foreach(Transform t in UsedMaterialsToRepair_Container)
		{
			Destroy(t.gameObject);
		}

		// With no row, nothing else changes and the window stays closed.
		if(VehicleObj.rows.Count > 0)
		{
			CurrentVehicleID = VehicleID;
			int VehicleTypeID = int.Parse(VehicleObj.rows[0]["VehicleTypeID"].ToString());
			int VehicleColorID = int.Parse(VehicleObj.rows[0]["VehicleColorID"].ToString());
			float VehiclePrice = float.Parse(VehicleObj.rows[0]["VehiclePrice"].ToString());
			MinSellPrice = 0;
			MinSellPrice += VehiclePrice;

			SV = JaldeRexSingleton<GameController>.Instance.getStaticVehicleData(VehicleTypeID);

			img_VehicleImage.sprite = SV.getVehicleImage();
			SV.updateVehicleMask(img_VehicleMask, VehicleColorID, 0);

			txt_VehicleName.text = SV.VehicleModelName;
			txt_VehicleBuyPrice.text = "$ " + VehiclePrice.ToString ("N2");

			// Grouped by material, this gives one row per material with its summed submit count.
			// The scanner ID is taken from the first row only.
			SimpleSQL.SimpleDataTable DiagnosticObj = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT VP.VPID,MaterialID,SUM(SubmitCount) as TotalSubmitCount,DiagnosticScannerID FROM DiagnosticResults as DR Left Join VehicleParts as VP ON VP.VPID = DR.VPID WHERE DR.VID =? GROUP by MaterialID", VehicleID);
			int DiagnosticResultsCount = DiagnosticObj.rows.Count;
			if(DiagnosticResultsCount > 0)
			{
				int DiagnosticScannerID = int.Parse(DiagnosticObj.rows[0]["DiagnosticScannerID"].ToString());

				StaticDiagnosticScanner Scanner = JaldeRexSingleton<GameController>.Instance.staticData.StaticDiagnosticScannerList.FirstOrDefault(x => x.DiagnosticScannerID == DiagnosticScannerID);
				txt_DiagnosticScanner.text = Scanner.DiagnosticScannerName;
                // Only the first entry of the scanner's price list is added.
                MinSellPrice += Scanner.DiagnosticScannerPriceList[0].PriceMoney;
                double TotalUsedMaterialPrice = 0;
				for(int y = 0; y < DiagnosticResultsCount; y++)
				{
					int MaterialID = int.Parse(DiagnosticObj.rows[y]["MaterialID"].ToString());
					int TotalSubmitCount = int.Parse(DiagnosticObj.rows[y]["TotalSubmitCount"].ToString());
					StaticMiscellaneousItem item = JaldeRexSingleton<GameController>.Instance.staticData.StaticMiscellaneousItemList.FirstOrDefault(x => x.ItemID == MaterialID);

					GameObject NewMaterialBox = Instantiate(prefab_UsedMaterialBox, UsedMaterialsToRepair_Container);
					NewMaterialBox.GetComponent<Image>().sprite = item.ItemImage;
					NewMaterialBox.transform.Find("txt_UsedMaterialCount").GetComponent<Text>().text = TotalSubmitCount.ToString("N0");
					// Each material is valued at the average of its max and min sell price, times
					// the amount used. For example, max 10 and min 4 with 5 units gives 7 * 5 = 35.
					TotalUsedMaterialPrice += ((item.SellPrice_Max + item.SellPrice_Min) / 2) * TotalSubmitCount;
				}
                MinSellPrice += TotalUsedMaterialPrice;
				txt_AvarageMaterialPrice.text = "$ " + TotalUsedMaterialPrice.ToString ("N0");
			}
            
            // Example: parts 1000, scanner 200 and materials 300 give 1500, halved to 750. A
            // multiplier of 2 then gives a max of 1500.
            MinSellPrice = MinSellPrice * 0.5f;
            MaxSellPrice = MinSellPrice * SV.MaxSellPriceMultiplicator;
			sld_VehicleSellPriceSlider.minValue = (float)MinSellPrice;
			sld_VehicleSellPriceSlider.maxValue = (float)MaxSellPrice;

            // The default price is 25% above the minimum, 937 in that example.
            // VehicleSellPriceChanged applies it only if it lies within the range.
            CurrentSellPrice = (int)(MinSellPrice * 1.25f);
			txt_VehicleSellPrice.text = "$ " + CurrentSellPrice.ToString ("N0");
			sld_VehicleSellPriceSlider.value = CurrentSellPrice;
			VehicleSellPriceChanged( CurrentSellPrice );

            // Only Item_1 is left as it was. Items 2 to 5 are reset and then turned on again to
            // match the rows already stored for this vehicle, or, with none stored, the count for
            // the default price.
            SellItemBonusPanel.SetActive(true);
            Item_2.SetActive(false);
            Item_3.SetActive(false);
            Item_4.SetActive(false);
            Item_5.SetActive(false);

            SimpleSQL.SimpleDataTable CheckMiscItems = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM MiscellaneousItemsVehicleInfo WHERE VID =?",VehicleID);
            // Rows stored for this vehicle decide the count. With none, the value just computed
            // from the default price stays.
            if (CheckMiscItems.rows.Count > 0)
                CurrentRandomItemCount = CheckMiscItems.rows.Count;
            if(CurrentRandomItemCount > 0)
            {
                // Item_1 is only ever switched on, never off, and counts above five switch on
                // nothing more.
                for(int j = 1; j <= CurrentRandomItemCount; j++)
                {
                    if(j == 1)
                    {
                        Item_1.SetActive(true);
                    }
                    else if(j == 2)
                    {
                        Item_2.SetActive(true);
                    }
                    else if(j == 3)
                    {
                        Item_3.SetActive(true);
                    }
                    else if(j == 4)
                    {
                        Item_4.SetActive(true);
                    }
                    else if(j == 5)
                    {
                        Item_5.SetActive(true);
                    }
                }
            }
            

			// A positive stored sell time means a sale is already running, so the price controls
			// are hidden.
			float Seconds = float.Parse(VehicleObj.rows[0]["SecondsToSell"].ToString());
			if(Seconds > 0)
			{
				sld_VehicleSellPriceSlider.gameObject.SetActive(false);
				btn_SellVehicle.gameObject.SetActive(false);
                TimeToSellVehicleInfo.gameObject.SetActive(false);

                // Without a matching worker, neither the speed-up panel nor the live countdown
                // appears.
                SW = JaldeRexSingleton<ShowroomController>.Instance.SellWorkers.FirstOrDefault(x => x.VehicleID == CurrentVehicleID);

                if (SW != null)
                {
                    if (SW.SecondsToSellLeft >= 60)
                    {
                        SpeedUpPanel.SetActive(true);
                        txt_SpeedUpValue.text = GameSettings.SpeedUpValue_DiamondCost.ToString("N0");
                        txt_ReduceValue.text = LocalizationManager.GetTranslation("ReducePercent") + " " + GameSettings.SpeedUpValue_ReducePercent.ToString("P0");
                        // The shown time is the time left times the reduce percent; for example,
                        // 600 seconds at 0.25 shows 150 seconds.
                        txt_SpeedUpTimer.text = LocalizationManager.GetTranslation("ReduceTime") + " " + GameSettings.getFormattedSeconds((int)(SW.SecondsToSellLeft * GameSettings.SpeedUpValue_ReducePercent));
                        // Listeners are cleared so they don't stack across opens. The lambda reads
                        // the SW field at click time.
                        btn_ReduceSellTime.onClick.RemoveAllListeners();
                        btn_ReduceSellTime.onClick.AddListener(() =>
                        {
                            JaldeRexSingleton<ShowroomController>.Instance.ReduceTimerClicked(SW);
                        });
                    }
                    else
                    {
                        SpeedUpPanel.SetActive(false);
                    }
                }

				// The stored price replaces the default computed above.
				CurrentSellPrice = int.Parse(VehicleObj.rows[0]["SellPrice"].ToString());
				txt_VehicleSellPrice.text = "$ " + CurrentSellPrice.ToString ("N0");
			}
			else
			{
				// Clearing SW stops Update from ticking a previously shown vehicle's worker.
				SW = null;
				sld_VehicleSellPriceSlider.gameObject.SetActive(true);
				// Clearing listeners first keeps repeated opens from adding duplicate handlers.
				sld_VehicleSellPriceSlider.onValueChanged.RemoveAllListeners();
				sld_VehicleSellPriceSlider.onValueChanged.AddListener(VehicleSellPriceChanged);
				btn_SellVehicle.gameObject.SetActive(true);
				btn_SellVehicle.onClick.RemoveAllListeners();

                btn_SellVehicle.onClick.AddListener(SaveVehicleSellData);

                TimeToSellVehicleInfo.gameObject.SetActive(true);

			}
			OpenWindow ();	
		}
	}

	private void SaveVehicleSellData()
	{

        // v is where the price sits in the range: 937 in 750..1500 gives about 0.249. With a
        // MaxSellTime of 3600 that is about 897 seconds, clamped into the min/max sell time, so
        // higher prices sell more slowly.
        double v = (CurrentSellPrice - MinSellPrice) / (MaxSellPrice - MinSellPrice);
        SecondsToSell = (int)Mathf.Clamp(SV.MaxSellTime * (float)v, SV.MinSellTime, SV.MaxSellTime);

        // The same time is written as both total and remaining. A result of -1 is treated as
        // failure.
        int VehicleInserted = JaldeRexSingleton<DatabaseController>.Instance.dbManager.Execute("UPDATE VehicleShowroomSlot SET SellPrice=?, SecondsToSell=?, SecondsToSellLeft=? WHERE VID=?", CurrentSellPrice, SecondsToSell,SecondsToSell, CurrentVehicleID);
        if (VehicleInserted != -1)
        {
            var Worker = JaldeRexSingleton<ShowroomController>.Instance.SellWorkers.FirstOrDefault(x => x.VehicleID == CurrentVehicleID);
            // Only when this vehicle has no worker yet is one added, are item rows inserted and
            // does the window close.
            if (Worker == null)
            {
                Worker = new ShowroomSellWorker()
                {
                    VehicleID = CurrentVehicleID,
                    SecondsToSell = SecondsToSell,
                    SecondsToSellLeft = SecondsToSell,
                };
                JaldeRexSingleton<ShowroomController>.Instance.SellWorkers.Add(Worker);
                JaldeRexSingleton<ShowroomController>.Instance.On_ShowroomVehicleSettingsUpdated(CurrentVehicleID);

                // At least one item row is always inserted.
                if (CurrentRandomItemCount <= 0)
                {
                    CurrentRandomItemCount = 1;
                }

                for (int b = 0; b < CurrentRandomItemCount; b++)
                {
                    JaldeRexSingleton<GameController>.Instance.InsertMiscellaneousItem(CurrentVehicleID, false, 0);
                }


                CloseWindow();
            }
        }
    }

	private void OpenEmployeeSelectWindow()
	{

	}

	private void VehicleSellPriceChanged(float NewValue)		//Selling Price changed
	{
		if(NewValue >= MinSellPrice && NewValue <= MaxSellPrice)	//Check if still in range
		{
			// Out-of-range values change nothing, so the previous price, time and markers stay.
			CurrentSellPrice = (int)NewValue;
			txt_VehicleSellPrice.text = "$ " + NewValue.ToString ("N0");

            //Calculate the SellSzeconds

            double v = (CurrentSellPrice - MinSellPrice) / (MaxSellPrice - MinSellPrice);
            SecondsToSell = (int)Mathf.Clamp(SV.MaxSellTime * (float)v, SV.MinSellTime, SV.MaxSellTime);

            txt_VehicleSellCountdown.text = GameSettings.getFormattedSeconds(SecondsToSell);

			//Update Misc Items
			Item_2.SetActive(false);
			Item_3.SetActive(false);
			Item_4.SetActive(false);
			Item_5.SetActive(false);

            // Example: a last price of 6000 gives a step of 1000, so a price of 2500 gives 2
            // items. Results of 0 and 1 both show one marker.
            CurrentRandomItemCount = Mathf.Clamp((int)(NewValue / (LastVehiclePrice / 6)), 0, 5);
            if (CurrentRandomItemCount <= 1)
            {
                Item_1.SetActive(true);
            }
            else if(CurrentRandomItemCount == 2)
            {
                Item_1.SetActive(true);
                Item_2.SetActive(true);
            }
            else if(CurrentRandomItemCount == 3)
            {
                Item_1.SetActive(true);
                Item_2.SetActive(true);
                Item_3.SetActive(true);
            }
            else if (CurrentRandomItemCount == 4)
            {
                Item_1.SetActive(true);
                Item_2.SetActive(true);
                Item_3.SetActive(true);
                Item_4.SetActive(true);
            }
            else if(CurrentRandomItemCount == 5)
            {
                Item_1.SetActive(true);
                Item_2.SetActive(true);
                Item_3.SetActive(true);
                Item_4.SetActive(true);
                Item_5.SetActive(true);
            }

		}

	}

    /// <summary>
    /// Each frame while a sale is watched, both timer texts are refreshed from the worker. The
    /// speed-up panel is hidden under 60 seconds, and at zero SW is cleared and the window closes.
    /// </summary>
    private void Update()
    {
        if (SW != null)
        {
            txt_VehicleSellCountdown.text = GameSettings.getFormattedSeconds((int)SW.SecondsToSellLeft);
            txt_SpeedUpTimer.text = LocalizationManager.GetTranslation("ReduceTime") + " " + GameSettings.getFormattedSeconds((int)(SW.SecondsToSellLeft * GameSettings.SpeedUpValue_ReducePercent));
            if(SW.SecondsToSellLeft < 60 && SpeedUpPanel.activeInHierarchy)
            {
                SpeedUpPanel.SetActive(false);
            }

            if(SW.SecondsToSellLeft <= 0)
            {
                SW = null;
                CloseWindow();
            }
        }
    }

}
