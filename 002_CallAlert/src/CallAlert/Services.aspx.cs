/*
 * Serves a service maintenance page. Each load clears the status labels and sets the service
 * control's name, and the first load shows any license problem in the warning label. One button
 * handler reloads phone information from CallManager, by one of two paths chosen by a
 * configuration flag. Another deletes all history records. Exceptions thrown inside those two
 * handlers are not caught here.
 */
namespace CallAlert
{
    using System;
    using System.Configuration;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Linq.Expressions;
    using System.Data.SqlClient;
    using System.Security.Cryptography;
    using Shared.DB;
    using Shared;
    using Shared.IO;
    using Shared.Web;
    using System.Drawing;

    public class Services : System.Web.UI.Page
    {
        protected ServiceManager callAlertService;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected ComponentArt.Web.UI.TabStrip Tabs;
        protected ComponentArt.Web.UI.MultiPage ServicesTabStrip;
        protected ComponentArt.Web.UI.PageView ServiceGeneral;
        protected System.Web.UI.HtmlControls.HtmlAnchor refreshPhonesButton;
        protected System.Web.UI.HtmlControls.HtmlImage refreshPhones;
        protected System.Web.UI.WebControls.Label refreshStatus;
        protected ComponentArt.Web.UI.PageView DelHistory;
        protected System.Web.UI.HtmlControls.HtmlAnchor deleteHistoryButton;
        protected System.Web.UI.HtmlControls.HtmlImage deleteHistory;
        protected ComponentArt.Web.UI.PageView ServiceLogLevel;
        protected TracingLevel TagTracingLevel1;
        protected ComponentArt.Web.UI.PageView ServiceLogs;
        protected System.Web.UI.WebControls.Image warningImg;
        protected System.Web.UI.WebControls.Label errorMessage;
        protected AjaxControlToolkit.UpdatePanelAnimationExtender upae;
        protected ComponentArt.Web.UI.Dialog Dialog1;
        protected System.Web.UI.WebControls.Image Image1;
        protected System.Web.UI.HtmlControls.HtmlAnchor deleteConfirmationAnchor;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            Login.loginIfNotLogged();

            // Cleared on every request, postbacks included, so a message from an earlier click
            // does not linger.
            errorMessage.Text = "";
            warningImg.Visible = false;
            refreshStatus.Text = "";
            // Set on every request, before the postback event handlers run.
            callAlertService.serviceName = "CallAlert";

            if (!this.IsPostBack)
            {
                try
                {
                    // The specific license exceptions are caught before the general one, as C#
                    // requires. All three only show the message and the warning icon, so the page
                    // still renders.
                    Utils.checkApplicationLicense(true);
                }
                catch (ActivationRequiredException ex)
                {
                    errorMessage.Text = ex.Message;
                    warningImg.Visible = true;
                }
                catch (MaintenanceExpiredException ex)
                {
                    errorMessage.Text = ex.Message;
                    warningImg.Visible = true;
                }
                catch (Exception ex)
                {
                    errorMessage.Text = ex.Message;
                    warningImg.Visible = true;
                }
            }


        }

        protected void refreshPhonesButtonClick(Object sender, EventArgs args)
        {
            // With the flag set, phones are reloaded from the CallManager database and their IPs
            // refreshed. Otherwise one refreshCMData call is made and the response waits two
            // seconds before reporting.
            if (Configuration.callManagerVer3)
            {
                Utils.reloadPhonesFromCallManagerDB(false);
                Utils.refreshIPs(false);
            }
            else
            {
                Utils.refreshCMData(true, false);
                System.Threading.Thread.Sleep(2000);
            }
            // Reached only when the calls above return without throwing.
            refreshStatus.Text = "Phone info successfully read from CallManager.";        
        }

        protected void deleteHistoryButtonClick(Object sender, EventArgs e)
        {
            HistoryDb.deleteAll();
        }

        protected override void OnInit(EventArgs e)
        {
            // InitializeComponent runs before base.OnInit raises the Init event.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {

        }

        /// <summary>
        /// Throws InvalidCastException if the page's master is not a Call_Alert.
        /// </summary>
        public Call_Alert Master { get { return ((Call_Alert)base.Master); } }
        #region Web Form Designer generated code

        #endregion


    }

}
