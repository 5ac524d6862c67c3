using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Shared.Modules
{
	/// <summary>
	/// Will load whatever user control is in the session as "UserControlPath".
	/// Or you can set the UserControlPath property.
	/// </summary>
	public class DynamicControlHost : UserControl
	{
		protected Panel hostPanel;

		protected string userControlPath = "";
		/// <summary>
		/// Used both as the hidden field name and as the MachineKey purpose. A value protected by
		/// one host cannot be unprotected by a host with a different UniqueID.
		/// </summary>
		string UniqueKey { get { return UniqueID + "DynamicControl"; } }

		protected void Page_Init(object sender, EventArgs args) {
			// On postback the control is re-added in Page_Init so it can load its view state and
			// posted data. The path comes from the protected hidden field.
			if (Page.IsPostBack && UserControlPath.Length != 0) { 
				hostPanel.Controls.Add(Page.LoadControl(UserControlPath));
			}
		}

		public string UserControlPath
		{
			get
			{
				// A tampered or undecodable field yields "", so no control is loaded.
				if(userControlPath.Length == 0 && Request.Form[UniqueKey] != null)
				{
					userControlPath = unprotectPath(Request.Form[UniqueKey]);
				}
				
				return userControlPath;
			}
			set 
			{ 
				// The panel holds at most one control, at index 0. It is replaced only when the
				// path changes.
				if (hostPanel.Controls.Count > 0)
				{
					if(UserControlPath != value)
					{
						hostPanel.Controls.Remove(hostPanel.Controls[0]);
						hostPanel.Controls.Add(Page.LoadControl(value));
						userControlPath = value;
					}
				}
				else
				{
					hostPanel.Controls.Add(Page.LoadControl(value));
					userControlPath = value;
				}
			}
		}

		/// <summary>
		/// Throws when no control has been loaded yet.
		/// </summary>
		public System.Web.UI.Control UserControl { get { return hostPanel.Controls[0]; } }

		protected override void Render(HtmlTextWriter writer) {
			base.Render(writer);

			// The path is written after the panel so it survives the round trip to the next
			// postback.
			writer.Write("<input type=\"hidden\" name=\"" + UniqueKey + 
				"\" value=\"" + HttpUtility.HtmlAttributeEncode(protectPath(UserControlPath)) + "\"/>"); 
		}

		private string protectPath(string path)
		{
			byte[] data = MachineKey.Protect(Encoding.UTF8.GetBytes(path), UniqueKey);
			return HttpServerUtility.UrlTokenEncode(data);
		}

		private string unprotectPath(string value)
		{
			try
			{
				byte[] encoded = HttpServerUtility.UrlTokenDecode(value);
				// Empty or undecodable input gives an empty path rather than an exception.
				if (encoded == null || encoded.Length == 0)
					return "";
				byte[] data = MachineKey.Unprotect(encoded, UniqueKey);
				return data == null ? "" : Encoding.UTF8.GetString(data);
			}
			catch (CryptographicException)
			{
				return "";
			}
			catch (FormatException)
			{
				return "";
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
