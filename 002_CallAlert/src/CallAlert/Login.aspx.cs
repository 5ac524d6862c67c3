/*
 * Signs in one configured administrator account and provides static helpers that other pages call
 * to send unsigned visitors to this page. login_OnClick checks the typed credentials against
 * Configuration values, stores the name in session under CURRENT_USER_KEY and issues a forms
 * authentication ticket. loginIfNotLogged treats a request as signed in only when that session
 * entry is set; otherwise redirectToLogin sends the browser to Login.aspx under the base URL.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using AjaxControlToolkit;

namespace CallAlert
{
    public class Login : System.Web.UI.Page
    {
        protected UpdatePanel UpdatePanel1;
        protected TextBox userName;
        protected TextBox password;
        protected Label errorMessage;
        protected Button loginHidden;
        protected HtmlAnchor loginButton;
        protected HtmlImage login;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected ValidatorCalloutExtender ValidatorCalloutExtender1;
        protected ValidatorCalloutExtender ValidatorCalloutExtender2;

        /// <summary>
        /// Casts the base master page to Call_Alert, so it throws if the page runs under a master
        /// of another type.
        /// </summary>
        public new Call_Alert Master { get { return (Call_Alert)base.Master; } }

        public static string CURRENT_USER_KEY = "CURRENT_USER_KEY";
        public static int ADMINISTRATOR_ID = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                errorMessage.Text = "";
                userName.Focus();
            }
        }

        public void login_OnClick(object sender, EventArgs args)
        {
            // The user name matches regardless of case, while the password below must match
            // exactly.
            if (userName.Text.ToLower() == Configuration.cmAdminNTUser.ToLower())
            {
                if (password.Text == Configuration.cmAdminNTPassword)
                {
                    // The session keeps the name as typed, but the ticket carries the configured
                    // spelling and is not persistent, so it lasts only for the browser session.
                    HttpContext.Current.Session[CURRENT_USER_KEY] = userName.Text;
                    FormsAuthentication.RedirectFromLoginPage(Configuration.cmAdminNTUser, false);
                }
                else
                {
                    errorMessage.Text = "Wrong password";
                }
            }
            else
            {
                errorMessage.Text = "Wrong User Name";
            }
        }

        public static void loginIfNotLogged()
        {
            // Only the session entry is checked here, not the forms authentication ticket.
            if (HttpContext.Current.Session[CURRENT_USER_KEY] == null)
            {
                redirectToLogin();
            }
        }

        public static void redirectToLogin()
        {
            string loginPage = Shared.Web.Configuration.getBaseUrl() + "Login.aspx";
            Uri url = new Uri(HttpContext.Current.Request.Url.ToString());
            if (url.Host == new Uri(Shared.Web.Configuration.getBaseUrl()).Host)//this is better than checking if it contains the domain name, this checks the IPaddress also
            {
                //only attempt to redirect back to were we are leaving the querystring if this is the same server, otherwise we get endless errors!
                loginPage = loginPage + "?ReturnUrl=" + HttpUtility.UrlEncode(HttpContext.Current.Request.Url.ToString());
            }
            // Response.Redirect ends the current response, so code after a call to this method
            // does not run.
            HttpContext.Current.Response.Redirect(loginPage);
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }
        #endregion
    }
}
