/*
 * Binds the grid to the full table from HistoryDb.getAll on each page load.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using ComponentArt.Web.UI;

namespace CallAlert {
	public partial class History : UserControl {

        /// <summary>
        /// Has no IsPostBack check, so postbacks also reload and rebind the data.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {
            loadHistory();
        }


        private void loadHistory() {

            // load grid
            DataTable dt = CallAlert.HistoryDb.getAll();

            Grid1.DataSource = dt;
            Grid1.DataBind();
        }
    }
}
