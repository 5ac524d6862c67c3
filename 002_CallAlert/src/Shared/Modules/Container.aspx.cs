using System;

using System.Web;

using System.Web.UI;

using System.Web.UI.WebControls;

using System.Web.UI.HtmlControls;



namespace Shared.Modules
{
    public class Container : Page
    {
        protected HtmlForm containerForm;

        // The modules the site's pages link to; a request names one of them, never another control.
        private static readonly string[] modules = { "~/History.ascx", "~/ribbon/Changes.ascx", "~/DisplayRegistryKey.ascx", "~/TroubleshootingReport.ascx" };

        protected void Page_Load(object sender, System.EventArgs e)
        {
            string page = Request.Params["page"];
            // Exact, case-sensitive match against the list. Any other value, including a missing
            // one, gets 404 and no control is loaded.
            if (Array.IndexOf(modules, page) < 0)
            {
                Response.StatusCode = 404;
                return;
            }
            Control control = LoadControl(page);
            // Added inside the server form so the module's controls can post back.
            this.FindControl("containerForm").Controls.Add(control);
            
        }
        #region Web Form Designer generated code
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
        #endregion
    }
}
