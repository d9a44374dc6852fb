/*
 * Opens the device mail client with a prefilled support message. The body holds blank lines, then
 * a block with the device model, OS, app version, SWIMManager account id and the Facebook id
 * stored in GameData.
 */
using UnityEngine;
using System.Text;


public class SupportButton : MonoBehaviour
{
	private const string supportEmail = "support@game-support.example";
	
	
	public void SupportButtonClicked()
	{
		string body = getMailBody();
		string subject = getMailSubject();
		
		Application.OpenURL("mailto:" + supportEmail + "?subject=" + subject + "&body=" + body);
	}
	
	
	private string getMailBody()
	{
		StringBuilder mailBody = new StringBuilder();
		
		// The blank lines leave room above the info block for the player's own text.
		mailBody.AppendLine("\n\n\n\n\n");
		mailBody.AppendLine("---------------------------------------");
		mailBody.AppendLine("[Technical support info. Do not remove]");
		
		mailBody.Append("Device model: ");
		mailBody.AppendLine(SystemInfo.deviceModel);
		
		mailBody.Append("OS: ");
		mailBody.AppendLine(SystemInfo.operatingSystem);
		
		mailBody.Append("Version: ");
		mailBody.AppendLine(Application.version);

		mailBody.Append("UserID: ");
		mailBody.AppendLine(SWIMManager.Instance.GetAccountId().ToString());
		
		mailBody.Append("FacebookID: ");
		mailBody.AppendLine(GameData.Instance.GetPlayerFaceBookID());

		// EscapeURL encodes spaces as "+", which a mailto body shows literally, so they are
		// replaced with %20.
		return WWW.EscapeURL(mailBody.ToString()).Replace("+", "%20");
	}
	
	
	private string getMailSubject()
	{
		string subject = WWW.EscapeURL("Space Pioneer Feedback").Replace("+", "%20");
		return subject;
	}
}
