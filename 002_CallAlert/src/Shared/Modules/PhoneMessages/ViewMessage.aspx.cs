using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using CallAlert;
using CallAlert.DataModel;
using AVVID.PhoneControl;

namespace Shared.Modules.PhoneMessages
{
	/// <summary>
	/// Summary description for ViewMessage.
	/// </summary>
	public class ViewMessage : System.Web.UI.Page
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
			string message;
			
			// "url" reads the text from "m"; "db" loads it by message_id. Any other or missing
			// source throws.
			if(Request["source"] == "url")
			{
				message = Request["m"].ToString();
			}
			else if(Request["source"] == "db")
			{
				// A missing or non-numeric message_id makes int.Parse throw.
				int popupMessage_ID = int.Parse(Request["message_id"]);
				message = PhoneMessagesDb.pullMessage( Configuration.sqlConnectionString , popupMessage_ID);
			}
			else
			{
				throw new Exception("Unknown source = " + Request["source"]);
			}

			string output = "<CiscoIPPhoneText>";
				// The message is encoded so its characters cannot break the phone XML.
				output += "<Text>" + PhoneUtils.phoneEncodeXML(message)+ "</Text>";
			output += "</CiscoIPPhoneText>";
			// An expiry of -1 keeps the phone from showing a cached message.
			Response.Expires = -1;
			Response.Write(output);
			// Ends the response so no page markup follows the XML.
			Response.End();
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		}
		#endregion
	}
}
