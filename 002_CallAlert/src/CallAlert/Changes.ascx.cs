using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ComponentArt.Web.UI;


namespace CallAlert
{
	public class ChangesControl : System.Web.UI.UserControl
	{
		protected ComponentArt.Web.UI.Grid Grid1;
		protected ComponentArt.Web.UI.ClientTemplate keyTemplate;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// The grid keeps its data in view state across postbacks, so the file is read and
			// bound only on the first request.
			if (!this.Page.IsPostBack)
			{
				DataSet ds = new DataSet();
				// The path is resolved relative to this control's folder, so moving the control
				// breaks the lookup.
				ds.ReadXml(MapPath("../ribbon/XML/OfficeMenu/Changes.xml"));
				Grid1.DataSource = ds;
				Grid1.DataBind();
			}
		}

		protected override void OnInit(EventArgs e)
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
	}
}
