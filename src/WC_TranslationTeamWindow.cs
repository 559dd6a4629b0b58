/*
 * Opens a mailto link through the platform's mail handler, with a subject built from the stored
 * user language (English by default) and the database version, and a fixed prompt as the body.
 */
using UnityEngine;
using UnityEngine.UI;

public class WC_TranslationTeamWindow : WindowController
{
	public void SendEmailToTranslation()
	{
		string mailAddress = "translation@game-support.example";
		// EscapeURL turns spaces into '+', so these are changed to %20 to keep them as spaces.
		string subject = WWW.EscapeURL("[" + PlayerPrefs.GetString(GameSettings.PlayerPrefs_UserLanguage, "English") + "] [V" + JaldeRexSingleton<DatabaseController>.Instance.DatabaseVersion + "] [JYTTranslation]").Replace("+","%20");
		
		//Content
		string Content = "\n\n-------------------------------------------------\nWrite your message above this Line.\nPlease write us to which languages you can translate the game\n\n";
		string body = WWW.EscapeURL(Content).Replace("+","%20").Replace( "\n", "%0A");
		body = "%0D" + body; 
		
		Application.OpenURL ("mailto:" + mailAddress + "?subject="+subject+"&body=" + body);

	}
	
}
