/*
 * Code-behind for an ASP.NET master page that exposes the markup's controls to code. These include
 * a ComponentArt menu, a quick-access toolbar, a tab strip, and a multipage whose three page views
 * each hold a user control. It also exposes a content placeholder where content pages insert their
 * content.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ComponentArt.Web.UI;

namespace CallAlert
{
    public class Call_Alert : System.Web.UI.MasterPage
    {
        /// <summary>
        /// ASP.NET assigns these protected fields to the markup controls whose IDs match their
        /// names, so renaming one breaks that link.
        /// </summary>
        protected HtmlHead head1;
        protected HtmlForm form1;
        protected ScriptManager ScriptManager1;
        protected ComponentArt.Web.UI.Menu OfficeMenu;
        protected NavigationCustomTemplate MenuGroupTemplate;
        protected ToolBar QuickAccessToolBar;
        protected TabStrip MasterTabs;
        /// <summary>
        /// This field is a MultiPage despite its name; the toolbar-typed control is
        /// QuickAccessToolBar.
        /// </summary>
        protected MultiPage ToolBar;
        protected PageView ToolBarAlerts;
        protected UserControl Alerts;
        protected PageView ToolBarServices;
        protected UserControl Services;
        protected PageView ToolBarHelp;
        protected UserControl Help;
        protected UserControl ImagePreloader1;
        protected ContentPlaceHolder ContentPlaceHolder2;

        /// <summary>
        /// Session key for the current user.
        /// </summary>
        public static string CURRENT_USER_KEY = "CURRENT_USER_KEY";

        /// <summary>
        /// Runs on each request for a page using this master; it is empty, so the controls take
        /// their setup entirely from markup.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
      }
    }
}
