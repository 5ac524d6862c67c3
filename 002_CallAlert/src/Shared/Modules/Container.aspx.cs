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

        protected void Page_Load(object sender, System.EventArgs e)
        {
            string page = Request.Params["page"];
            Control control = LoadControl(page);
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
