/*
 * Shows a coming-soon panel for a building type, filled with the type's name, description and
 * level-1 image from static data and a progress fraction from Unity Remote Settings. The shown
 * building ID is kept while the panel is open, so a Remote Settings update refills it with fresh
 * progress. Closing sets the ID to 0, which stops those refreshes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class WC_ComingSoon : WindowController
{

    public Text txt_Title;
    public Text txt_Description;
    public Image img_BuildingLevel_1;
    public Slider pb_FeatureProgress;
    public Text txt_Progress;
    public Button btn_Close;

    private int currentBuildingID;

    void Start()
    {        
        btn_Close.onClick.AddListener(CloseWindow);
        RemoteSettings.Updated += RemoteSettingsUpdated;


    }     

    void OnDestroy()
    {
        RemoteSettings.Updated -= RemoteSettingsUpdated;
    }

    void RemoteSettingsUpdated()
    {
        // An ID of 0 means no panel is showing, so there is nothing to refresh.
        if( currentBuildingID > 0){
            OpenComingSoonBuilding( currentBuildingID );
        }
    }

    public void OpenComingSoonBuilding(int BuildingID)
    {
        currentBuildingID = BuildingID;

        StaticBuilding StaticBuildingItem = JaldeRexSingleton<GameController>.Instance.staticData.StaticBuildingList.Where(x => x.BuildingTypeID == BuildingID).FirstOrDefault(); 
        txt_Title.text = StaticBuildingItem.BuildingName;
        txt_Description.text = StaticBuildingItem.BuildingDescription;
        img_BuildingLevel_1.sprite = StaticBuildingItem.BuildingLevel_1;

        // The key joins the prefix and the ID. For example, building 3 reads "CSPBuilding3"; a
        // missing key gives 0.
        float FeatureProgress = RemoteSettings.GetFloat("CSPBuilding" + BuildingID); 
        pb_FeatureProgress.value = FeatureProgress;
        // P0 scales by 100 and rounds. For example, 0.45 shows as "45 %", in the current culture's
        // format.
        txt_Progress.text = FeatureProgress.ToString("P0");

        OpenWindow();
    }

    public override void CloseWindow()
    {
        currentBuildingID = 0;

        base.CloseWindow();
    }
}
