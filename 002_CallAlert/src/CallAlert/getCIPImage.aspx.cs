using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using AVVID.CiscoXML;

using Shared.Net;

namespace CallAlert
{
	/// <summary>
	/// Summary description for getCIPImage.
	/// </summary>
	public class getCIPImage : System.Web.UI.Page
	{

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Expires = -1 makes the response already expired, so it is fetched anew each time.
			Response.Expires = -1;
			Response.ContentType = "text/xml";

			try{
				// A missing jpgName reaches Regex.IsMatch as null and throws. The catch logs it
				// and the response body stays empty.
				string jpgName = Request["jpgName"];
				// Only a file of the Images folder is fetched: a name, never a path out of it.
				if (!Regex.IsMatch(jpgName, @"^[\w\-]+(\.[\w\-]+)*$"))
					throw new ArgumentException("Invalid image name: " + jpgName);
				string url = string.Format("http://{0}/{1}/Images/{2}", Configuration.localIPAddress,
					Configuration.virtualDirectory, jpgName);
				
				CiscoIPPhoneExecute ciscoIpPhone = new CiscoIPPhoneExecute(url);

				// Fetched with the phone credentials and a 10-second timeout.
				string xmlData = Http.httpGet(url, Configuration.phoneUser,
					Configuration.phonePassword, new TimeSpan(0,0,10), 1);

				Response.Write(xmlData);
				Response.Flush();
			}
			catch(Exception ex){
				Configuration.logger.LogError(ex);
			}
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    

		}
		#endregion
	}
}
