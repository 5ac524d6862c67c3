/*
 * Acts only as an entry redirect. Requests that arrive on a host other than the configured base
 * URL's host are moved to that host, and all others go straight to Actions.aspx.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace CallAlert
{
    public class _Default : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.Url.Host != new Uri(Shared.Web.Configuration.getBaseUrl()).Host)
            {
                // Passing true ends the response here, so the Actions.aspx redirect below is not
                // reached for a wrong host.
                Response.Redirect("http://" + new Uri(Shared.Web.Configuration.getBaseUrl()).Host + Request.Url.PathAndQuery, true);
            }
            Response.Redirect("Actions.aspx");
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);


        }

        private void InitializeComponent()
        {

        }

    }

}
