/*
 * Fills one repair-bar row for a vehicle part. It adds a material box for each DiagnosticResults
 * row of the part, then sets the part's image, name and status bar. It then shows either a Learn
 * Skill button or a Repair button, depending on the company's skill level. The boxes in
 * MaterialBoxes are the shared state: the energy total and the Repair button's state are
 * recomputed from them whenever energy, a material count or the part's repair state changes.
 * AddRepairBarData must run first, since it sets the part ID and subscribes to the company events
 * that drive these updates; OnDestroy removes those subscriptions.
 */
using System.Linq;
using SimpleSQL;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_C_RepairBar_VehiclePart_Controller : MonoBehaviour
{
    public GameObject prefab_NeededMaterialBox;
    public Transform NeededMaterial_Container;

    public Image img_VehiclePartImage;
    public Text txt_VehiclePartName;
    public Slider pb_VehiclePartStatus;
    public Text txt_VehiclePartStatusValue;
    public Button btn_VehiclePartRepaired;
    public Button btn_VehiclePartRepair;
    public Button btn_LearnSkill;
    public Text txt_VehiclePartRepairButtonEnergyCount;
    public Text txt_NeededSkillLevel;

    StaticVehicle SV;
    StaticVehiclePart SVP;

    /// <summary>
    /// Compared with the ID passed by the part-repaired event.
    /// </summary>
    int CurrentVehiclePartID;
    int NeededEnergyCountToRepair;

    //needed materiallerı listede saklıyoruz
    public List<UI_C_RepairingMaterialBox> MaterialBoxes = new List<UI_C_RepairingMaterialBox>();

    /// <summary>
    /// Switches the row to its finished state: only the Repaired button shows, the bar is full and
    /// the text reads 100 percent. The bar turns green half a second later.
    /// </summary>
    public void CompletRepaired()
    {
        btn_VehiclePartRepaired.gameObject.SetActive(true);
        btn_VehiclePartRepair.gameObject.SetActive(false);
        btn_LearnSkill.gameObject.SetActive(false);
        pb_VehiclePartStatus.value = 1;
        // Invoke finds the method by its string name, so renaming changeVehiclePartStatusColor
        // silently stops the colour change.
        Invoke("changeVehiclePartStatusColor", 0.5f);
        txt_VehiclePartStatusValue.text = 1.ToString("P0");
    }

    private void changeVehiclePartStatusColor()
    {
        pb_VehiclePartStatus.fillRect.GetComponent<Image>().color = Color.green;
    }

    /// <summary>
    /// Rebuilds the row for part VPID. Calling it again on the same bar clears the old boxes first.
    /// </summary>
    public void AddRepairBarData(int VPID)
    {
        CurrentVehiclePartID = VPID;
        name = "RepairBar_VehiclePart_" + VPID;
        //needed materiallerı temizleyip tekrar ekliyoruz UI/daki
        ClearNeededMaterials();

        //herhangibir aracın databasedeki datasını DiagnosticResults databasedeki verilerden alıyoruz databasede VPIDye göre DiagnosticResults sortlayıp
        SimpleDataTable DRTablosu = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM DiagnosticResults WHERE VPID=?", VPID);
        int ReaderCount = DRTablosu.rows.Count; //ölçtük

        if (ReaderCount > 0)
        {
            for (int i = 0; i < ReaderCount; i++)
            {
                int diagnosticResultDBID = int.Parse((DRTablosu.rows[i]["ID"]).ToString()); //tablodan veri cektik
                AddNeededMaterial(diagnosticResultDBID);
            }
        }

        //veri cekme işlemleri
        SimpleDataTable AracTablosu = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT V.VehicleTypeID as VTypeID,VP.VehiclePartTypeID as VPTypeID,VP.VehiclePartStatus as VPStatus FROM Vehicles as V  LEFT JOIN VehicleParts as VP ON VP.VID=V.VID WHERE VP.VPID=?", VPID);
        // If the part has no row, the image, name, status and buttons keep what they showed
        // before. The event subscriptions below are still made.
        if (AracTablosu.rows.Count > 0)
        {
            int VehicleTypeID = int.Parse(( AracTablosu.rows[0]["VTypeID"]).ToString()); 
            int VehiclePartTypeID = int.Parse((AracTablosu.rows[0]["VPTypeID"]).ToString());
            float VehiclePartStatus = float.Parse((AracTablosu.rows[0]["VPStatus"]).ToString());

            SV = JaldeRexSingleton<GameController>.Instance.getStaticVehicleData(VehicleTypeID);  //tipini ogrendik
            SVP = SV.VehicleParts.FirstOrDefault(X => X.VehiclePartTypeID == VehiclePartTypeID); //aracın parcası

            //parca 7nin kati ise kırık cam resmini gosterir
            if (SVP.VehiclePartTypeID % 7 == 0)
            {
                img_VehiclePartImage.sprite = SV.getVehicleImage(8);
            }
            else
            {
                img_VehiclePartImage.sprite = SVP.getVehiclePartImage();
            }


                    txt_VehiclePartName.text = SVP.VehiclePartName;
                    pb_VehiclePartStatus.value = VehiclePartStatus;
                    txt_VehiclePartStatusValue.text = VehiclePartStatus.ToString("P0");

                    // A part at 99 % or more shows green and the Repaired button. When the skill
                    // is enough, the branch below hides Repaired again and leaves
                    // UpdateNeededEnergyData to decide.
                    if (VehiclePartStatus >= 0.99f)
                    {
                        pb_VehiclePartStatus.fillRect.GetComponent<Image>().color = Color.green;
                        btn_VehiclePartRepaired.gameObject.SetActive(true);
                    }

                    //tamirci seviyesi yeterli degilse aktif hale geleciktir - 
                    SimpleDataTable CompanySkillTablosu = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT SkillLevel FROM CompanySkill WHERE CID=? and SkillID=?", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID, SVP.NeededSkillToRepair);
                    int ReaderCount2 = CompanySkillTablosu.rows.Count;
                    // A missing CompanySkill row counts as level 0.
                    int SkillLevel = 0;
                    if (ReaderCount2 > 0)
                    {
                        SkillLevel = int.Parse((CompanySkillTablosu.rows[0]["SkillLevel"]).ToString());
                    }

                    // E.g. level 2 against a required 3 shows Learn Skill with "Level:3", while
                    // level 3 or more shows Repair.
                    if (SkillLevel < SVP.NeededSkillLevelToRepair)
                    {
                        btn_LearnSkill.gameObject.SetActive(true);
                        txt_NeededSkillLevel.text = "Level:" + SVP.NeededSkillLevelToRepair;
                        //tiklanma halinde
                        btn_LearnSkill.onClick.RemoveAllListeners();
                        // Listeners are cleared first, so a refilled bar runs one handler per
                        // click.
                        btn_LearnSkill.onClick.AddListener(()=> {
                            JaldeRexSingleton<InstituteController>.Instance.On_OpenSkillLearnTabClicked(SVP.VehiclePartTypeID);
                        });
                    }
                    else
                    {
                        btn_LearnSkill.gameObject.SetActive(false);
                        btn_VehiclePartRepaired.gameObject.SetActive(false);
                        btn_VehiclePartRepair.gameObject.SetActive(true);

                        // Invoke works by string name, and the 0.25 s delay runs the energy total
                        // after this call returns.
                        Invoke("UpdateNeededEnergyData", 0.25f);

                        //tiklayinca calısacak olan
                        btn_VehiclePartRepair.onClick.RemoveAllListeners();
                        btn_VehiclePartRepair.onClick.AddListener(() => {
                            // The lambda captures this call's VPID.
                            JaldeRexSingleton<GameController>.Instance.RepairVehiclePart(VPID);
                        });
                    }
                }

        // Removed first so a bar filled again holds one subscription of each, which OnDestroy removes.
        JaldeRexSingleton<GameController>.Instance.SelectedCompany.OnCompanyEnergyChanged -= GameController_Instance_SelectedCompany_OnCompanyEnergyChanged;
        JaldeRexSingleton<GameController>.Instance.SelectedCompany.OnVehiclePartRepaired -= GameController_Instance_SelectedCompany_OnVehiclePartRepaired;
        JaldeRexSingleton<GameController>.Instance.SelectedCompany.OnMiscellaneousItemCountChange -= GameController_Instance_SelectedCompany_OnMiscellaneousItemCountChange;
        JaldeRexSingleton<GameController>.Instance.SelectedCompany.OnCompanyEnergyChanged += GameController_Instance_SelectedCompany_OnCompanyEnergyChanged;
        JaldeRexSingleton<GameController>.Instance.SelectedCompany.OnVehiclePartRepaired += GameController_Instance_SelectedCompany_OnVehiclePartRepaired;
        JaldeRexSingleton<GameController>.Instance.SelectedCompany.OnMiscellaneousItemCountChange += GameController_Instance_SelectedCompany_OnMiscellaneousItemCountChange;
    }

    /// <summary>
    /// Any energy change checks again whether the total still fits.
    /// </summary>
    private void GameController_Instance_SelectedCompany_OnCompanyEnergyChanged(int IntValue)
    {
        UpdateNeededEnergyData();
    }

    private void GameController_Instance_SelectedCompany_OnMiscellaneousItemCountChange(int MiscellaneousItemID, int NewValue)
    {
        // Only the box for the changed material is refreshed. Changes to materials this part does
        // not need are ignored.
        UI_C_RepairingMaterialBox MaterialBox = MaterialBoxes.FirstOrDefault(x => x.MaterialData.ItemID == MiscellaneousItemID);
        if (MaterialBox != null)
        {
            MaterialBox.UpdateMaterialData();
            Invoke("UpdateNeededEnergyData", 0.25f);
        }
    }

    private void GameController_Instance_SelectedCompany_OnVehiclePartRepaired(int VPDBID)
    {
        // The event fires for every part, so only a matching ID refreshes the boxes and marks the
        // row complete after 0.1 s.
        if (CurrentVehiclePartID == VPDBID)
        {
            foreach (var box in MaterialBoxes)
            {
                box.UpdateMaterialData();
            }
            Invoke("CompletRepaired", 0.1f);
        }
    }

    /// <summary>
    /// Adds up the energy of all boxes. The part counts as repaired only when every box is
    /// submitted; otherwise Repair is enabled only when every box is repairable and the energy
    /// suffices.
    /// </summary>
    private void UpdateNeededEnergyData()
    {
        // With no boxes, the total is 0 and both flags stay true, so the Repaired button shows.
        int EnergyTotal = 0;
        bool TumMateryaller_Repaired = true;
        bool TumMateryaller_Repairable = true;
        foreach (var box in MaterialBoxes)
        {
            EnergyTotal += box.NeededEnergyToRepair;
            if (!box.Repaired)
            {
                TumMateryaller_Repaired = false;
            }
            if (!box.Repairable)
            {
                TumMateryaller_Repairable = false;
            }
        }
        txt_VehiclePartRepairButtonEnergyCount.text = EnergyTotal.ToString("N0");

        if (TumMateryaller_Repaired)
        {
            btn_VehiclePartRepaired.gameObject.SetActive(true);
            btn_VehiclePartRepair.gameObject.SetActive(false);
        }
        else
        {
            //toplam enerji component yapıyor enerjinin yetip yetmediğine bakıyor
            if (EnergyTotal > JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyEnergy) 
            {
                // E.g. boxes needing 30 and 20 energy with 40 available give 50 > 40, which
                // disables Repair even when every material is on hand.
                TumMateryaller_Repairable = false;
            }

            if (TumMateryaller_Repairable)
            {
                btn_VehiclePartRepair.interactable = true;
            }
            else
            {
                btn_VehiclePartRepair.interactable = false;
            }
        }
    }
    /// <summary>
    /// Instantiates a box under the container and has it load its own data from one
    /// DiagnosticResults row.
    /// </summary>
    public void AddNeededMaterial(int DiagResultDBID)
    {
        GameObject NeededMaterialObject = Instantiate(prefab_NeededMaterialBox, NeededMaterial_Container);
        UI_C_RepairingMaterialBox NeededMaterialBox = NeededMaterialObject.GetComponent<UI_C_RepairingMaterialBox>();

        NeededMaterialBox.AddMaterial(DiagResultDBID);

        if (!MaterialBoxes.Contains(NeededMaterialBox))
        {
            MaterialBoxes.Add(NeededMaterialBox);
        }
    }

    public void ClearNeededMaterials()
    {
        foreach (Transform child in NeededMaterial_Container)
        {
            // Destroy takes effect at the end of the frame, so clearing MaterialBoxes at once
            // keeps the old boxes out of later energy totals.
            Destroy(child.gameObject);
        }
        MaterialBoxes.Clear();
    }

    
    private void OnDestroy()
    {
        // Unsubscribing is skipped when the GameController or its selected company is null.
        if (JaldeRexSingleton<GameController>.Instance != null)
        {
            if (JaldeRexSingleton<GameController>.Instance.SelectedCompany != null)
            {
                JaldeRexSingleton<GameController>.Instance.SelectedCompany.OnCompanyEnergyChanged -= GameController_Instance_SelectedCompany_OnCompanyEnergyChanged;
                JaldeRexSingleton<GameController>.Instance.SelectedCompany.OnVehiclePartRepaired -= GameController_Instance_SelectedCompany_OnVehiclePartRepaired;
                JaldeRexSingleton<GameController>.Instance.SelectedCompany.OnMiscellaneousItemCountChange -= GameController_Instance_SelectedCompany_OnMiscellaneousItemCountChange;
            }
        }
    }

}
