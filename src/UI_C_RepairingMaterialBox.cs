/*
 * Shows one required repair material from a DiagnosticResults row: its image, how many the company
 * holds against how many are needed, and whether it has been submitted. AddMaterial must run
 * first, as it sets DiagResultDBID and the material data. UpdateMaterialData then re-reads the
 * counts and sets the Repaired and Repairable flags that the repair bar reads to enable its Repair
 * button.
 */
using SimpleSQL;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class UI_C_RepairingMaterialBox : MonoBehaviour
{
    public StaticMiscellaneousItem MaterialData;
    public Image MaterialImage;
    public Image Icon_MaterialSubmited;
    public Text txt_NeededMaterialCount;
    public Button MaterialButton;
    public int NeedCount;
    public int SubmitCount;
    public int NeededEnergyToRepair;
    public int DiagResultDBID;
    public int VPDBID;
    public bool Repaired;
    public bool Repairable;

    public void AddMaterial(int DRDBID)
    {
        DiagResultDBID = DRDBID;
        SimpleDataTable DRTable = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT VPID,MaterialID,NeedCount,SubmitCount,ItemCount FROM DiagnosticResults as DR Left JOIN MiscellaneousItems as MI ON DR.MaterialID = MI.ItemID  WHERE DR.ID=?", DiagResultDBID);
        int ReaderCount = DRTable.rows.Count;
        if (ReaderCount > 0)
        {
            

            int MaterialID = int.Parse((DRTable.rows[0]["MaterialID"]).ToString());
            NeedCount = int.Parse((DRTable.rows[0]["NeedCount"]).ToString());
            SubmitCount = int.Parse((DRTable.rows[0]["SubmitCount"]).ToString());
            VPDBID = int.Parse((DRTable.rows[0]["VPID"]).ToString());

            //Materialı Gamecontrollerdaki static data listesindeki itemsi buluyoruz
            MaterialData = JaldeRexSingleton<GameController>.Instance.staticData.StaticMiscellaneousItemList.First(m => m.ItemID == MaterialID);
            name = "NeededMaterialID_" + MaterialID;

            MaterialImage.sprite = MaterialData.ItemImage;
            MaterialButton.onClick.RemoveAllListeners();
            // Clicking the box opens the recycling factory with this material selected.
            MaterialButton.onClick.AddListener(() =>
            {
                JaldeRexSingleton<RecyclingFactoryController>.Instance.On_RecyclingFactoryClicked();
                JaldeRexSingleton<RecyclingFactoryController>.Instance.SelectMiscellaneousItem(MaterialData);

            });

            Icon_MaterialSubmited.gameObject.SetActive(false);

            // Energy is fixed here from the need, e.g. 3 needed × 10 per item = 30.
            // UpdateMaterialData does not recompute it.
            NeededEnergyToRepair = NeedCount * MaterialData.NeededEnergyToRepair;
            UpdateMaterialData();
        }
    }

    public void UpdateMaterialData()
    {

        SimpleDataTable DRTable = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT NeedCount,SubmitCount,ItemCount FROM DiagnosticResults as DR Left JOIN MiscellaneousItems as MI ON DR.MaterialID = MI.ItemID  WHERE DR.ID=?", DiagResultDBID);
        int ReaderCount = DRTable.rows.Count;

        float ItemCount = 0;
        // If the result row is gone, the previous NeedCount and SubmitCount are reused.
        if (ReaderCount > 0)
        {
            NeedCount = int.Parse((DRTable.rows[0]["NeedCount"]).ToString());
            SubmitCount = int.Parse((DRTable.rows[0]["SubmitCount"]).ToString());

            // The LEFT JOIN gives DBNull when there is no MiscellaneousItems row for the material,
            // and that counts as 0 held.
            if (DRTable.rows[0]["ItemCount"] != System.DBNull.Value && DRTable.rows[0]["ItemCount"] != null)
            {
                ItemCount = float.Parse((DRTable.rows[0]["ItemCount"]).ToString());
             }
        }
        // When enough has been submitted, the need shows in cyan and Repaired is set. Repairable
        // keeps its previous value.
        if (SubmitCount >= NeedCount) 
    {
        txt_NeededMaterialCount.text = NeedCount.ToString("N0");
        txt_NeededMaterialCount.color = Color.cyan;
        Icon_MaterialSubmited.gameObject.SetActive(true);
        Repaired = true;
    }else{
        Icon_MaterialSubmited.gameObject.SetActive(false);
        txt_NeededMaterialCount.text =  ItemCount +" / "+ NeedCount;
        // E.g. 2 held of 3 needed shows "2 / 3" in red and clears Repairable.
        if (NeedCount > ItemCount)
        {
            txt_NeededMaterialCount.color = Color.red;
            Repairable = false;
        }
        else
        {
            txt_NeededMaterialCount.color = Color.green;
            Repairable = true;
        }
          
        Repaired = false;
    }
    }
}
