using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CallAlert;
using CallAlert.DataModel;

namespace Shared.Modules.Phones
{
	/// <summary>
	/// Summary description for RefreshPhonesSettings.
	/// </summary>
	public class RefreshPhonesSettings : System.Web.UI.Page
	{

		/// <summary>
		/// Order of precedence: dynamic=true, then phoneName, then callManagerVer3, otherwise
		/// refreshCMData. Only the first two run in the background.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			try
			{
				string phoneName = string.Empty;
				bool dynamic = false;

				if(Request["dynamic"]!=null)
				{
					// bool.Parse accepts only "true" or "false" in any case; other values throw
					// and are written out by the catch.
					dynamic = bool.Parse(Request["dynamic"]);
				}
				if(Request["phoneName"]!=null)
				{
					phoneName = Request["phoneName"];
				}
				if(dynamic)
				{
					Utils.refreshDynamicCMDataThreaded();
					Response.Write("RefreshDynamicCMData Started async, see base log.txt for details...");

				}
				else if(phoneName!=string.Empty)
				{
					Utils.refreshDynamicCMDataThreaded(phoneName);
					Response.Write("RefreshDynamicCMData Started async, see base log.txt for details...");

				}
				else if(Configuration.callManagerVer3)
				{
					// Runs inside the request, so the response waits until the reload and IP
					// refresh finish.
					Utils.reloadPhonesFromCallManagerDB(false);
					Utils.refreshIPs(false);
				}
				else
				{
					Utils.refreshCMData(false , false);
				}

				
			}
			catch(Exception ex)
			{
				// Errors are written to the response with their stack trace, not logged.
				Response.Write(ex.Message + "\nStack: " + ex.StackTrace);
			}
			
			// Outside the try so it also runs after an error. The ThreadAbortException that
			// Response.End raises is therefore not caught above.
			Response.Expires = -1;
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
