/*
 * Serves a tabbed page that hosts a phone troubleshooting-tests control and a TapiDevices control.
 * Each load passes the troubleshooting control its settings from Configuration: call manager
 * address, admin and phone credentials, CM version, SQL connection string, registry key and
 * device-name suffix length. The first request also forces a login and clears the error label and
 * warning image.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using Melrono.Tapi;

namespace CallAlert
{
    public partial class Tests : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The login check runs only on the initial request; postbacks from the tabs or the
            // update panel skip it.
            if (!IsPostBack) 
            {
                Login.loginIfNotLogged();

                errorMessage.Text = "";
                warningImg.Visible = false;
            }
            // The control keeps these in plain fields, so they are given on every request.
            troubleShootingTests.init("CallAlert", Configuration.callManagerIPAddress1, Configuration.cmAdminNTUser, Configuration.cmAdminNTPassword, Configuration.cmVersion, Configuration.phoneUser, Configuration.phonePassword, Configuration.sqlConnectionString, "CallAlert", @"SOFTWARE\MeldaLor\CallAlert registry key", Configuration.deviceNameSuffixLen);
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {

        }

        /// <summary>
        /// ASP.NET fills these protected fields from the page markup controls whose IDs match the
        /// field names.
        /// </summary>
        protected UpdatePanel UpdatePanel1;
        protected ComponentArt.Web.UI.TabStrip Tabs;
        protected ComponentArt.Web.UI.MultiPage PhoneTestsTabStrip;
        protected ComponentArt.Web.UI.PageView PhoneTestsTab;
        protected TroubleshootingTests troubleShootingTests;
        protected ComponentArt.Web.UI.PageView TapiDevicesTab;
        protected TapiDevices tapiDevices;
        protected System.Web.UI.WebControls.Image warningImg;
        protected System.Web.UI.WebControls.Label errorMessage;
        protected UpdatePanelAnimationExtender upae;
        public Call_Alert Master
        {
            // The cast throws InvalidCastException if the page runs under a master page that is
            // not Call_Alert.
            get { return (Call_Alert)base.Master; }
        }

    }
}
