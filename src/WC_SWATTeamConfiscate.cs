/*
 * Fills a confiscation list whenever GameController raises OnSwatTeamCall. The list is built from
 * the selected company's miscellaneous items that have a positive count and whose static data
 * marks them illegal. Each such item gets a bar showing its name, count and icon, and its database
 * row is deleted. The window opens five seconds later.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class WC_SWATTeamConfiscate : WindowController 
{
	public GameObject prefab_ConfiscatedItemBar;

	public RectTransform ConfiscatedItemContainer;

	public override void Awake()
	{
		// The handler is removed in OnDestroy, so a destroyed window no longer receives later
		// calls.
		GameController.OnSwatTeamCall += GameController_OnSwatTeamCall;

		base.Awake();
	}

	private void OnDestroy()
	{
		GameController.OnSwatTeamCall -= GameController_OnSwatTeamCall;
	}

	private void GameController_OnSwatTeamCall()
	{
		// Bars from an earlier call are removed first, so lists never pile up.
		foreach(RectTransform t in ConfiscatedItemContainer)
		{
			Destroy(t.gameObject);
		}

		SimpleSQL.SimpleDataTable ConfiscatedItems = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM MiscellaneousItems WHERE CID=? and ItemCount>0", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID);
		int count = ConfiscatedItems.rows.Count;
		for(int i = 0; i < count; i++)
		{
			int ItemKey = int.Parse(ConfiscatedItems.rows[i]["ID"].ToString());
			int ItemID = int.Parse(ConfiscatedItems.rows[i]["ItemID"].ToString());
			float ItemCount = float.Parse(ConfiscatedItems.rows[i]["ItemCount"].ToString());

			// First throws if no static item has this ItemID.
			StaticMiscellaneousItem staticItem = JaldeRexSingleton<GameController>.Instance.staticData.StaticMiscellaneousItemList.First(x => x.ItemID == ItemID);
			if(staticItem.IllegalItem)
			{
				GameObject ConfiscatedItemObj = Instantiate(prefab_ConfiscatedItemBar, ConfiscatedItemContainer);
				ConfiscatedItemObj.transform.Find("txt_ItemName").GetComponent<Text>().text = staticItem.GetLocalisedItemName();
				ConfiscatedItemObj.transform.Find("txt_ItemCount").GetComponent<Text>().text = ItemCount.ToString("N0");
				ConfiscatedItemObj.transform.Find("img_ItemIcon").GetComponent<Image>().sprite = staticItem.ItemImage;

				// This deletes by the row key, so the whole stack goes whatever its count is;
				// items that are not illegal keep their rows.
				JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("Delete FROM MiscellaneousItems Where ID=?", ItemKey);
			}
		}

		// OpenWindow is called by name after five seconds.
		Invoke("OpenWindow", 5.0f);
	}

}
