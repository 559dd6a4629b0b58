using UnityEngine;

/// <summary>
/// Keeps one countdown for the Oasis building. The remaining time is counted in seconds and is
/// stored under the "OasisTimer" preference key.
/// </summary>
public class Controller_Oasis : JaldeRexSingleton<Controller_Oasis> {

	int BuildingLevel;

	int OasisTimer;


	public override void Awake () {

		base.Awake ();

		//Subscribe to events
		Company.OnCompanyDataLoaded += Company_OnCompanyDataLoaded;

		GameController.OnPreparingExitGame += GameController_OnPreparingExitGame;

	}


	//Handles when the company is loaded
	void Company_OnCompanyDataLoaded (int IntValue){

		//See if this city has an Oasis and load save timer
		SimpleSQL.SimpleDataTable dt = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric ("SELECT * FROM Buildings WHERE CID=? and BID=7", JaldeRexSingleton<GameController>.Instance.SelectedCompany.CompanyDatabaseID);

		if (dt.rows.Count > 0) {

			// BuildingLevel is only set when a row exists, so with no Oasis row it keeps its
			// previous value.
			BuildingLevel = int.Parse (dt.rows [0] ["Level"].ToString ());

		}

		if (BuildingLevel > 0) {

			// A saved value wins over the start value, so a countdown continues across sessions.
			OasisTimer = PlayerPrefs.GetInt ("OasisTimer", GameSettings.OasisStartTimer);

			//Start the Invoke Repeating for 1 Min loop
			InvokeRepeating ("UpdateOasisTimer", 60.0f, 60.0f);

		}

	}


	//Counts down the time on the Oasis and resets when it hits 0
	private void UpdateOasisTimer(){

		//Remove 1 min
		OasisTimer = OasisTimer - 60;

		// Reaching zero or below restarts the countdown. The restart value is saved at once.
		if (OasisTimer <= 0) {

			PlayerPrefs.SetInt ("OasisTimer", GameSettings.OasisStartTimer);

			OasisTimer = GameSettings.OasisStartTimer;

		}

	}


	//Handles when game scene is unloading and is about to go back to Main Menu
	void GameController_OnPreparingExitGame (){

		//Save Timer
		PlayerPrefs.SetInt ("OasisTimer", OasisTimer);

		//Cancel All InvokeRepeatings
		CancelInvoke("UpdateOasisTimer");

	}

}
