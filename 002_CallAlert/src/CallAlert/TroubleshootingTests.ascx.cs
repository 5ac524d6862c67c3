/*
 * Runs diagnostic checks for the application from a user control: whether the SQL connection
 * string can open a connection, and whether a test page URL can be pushed to a chosen phone. It
 * also fills a drop-down with XML-enabled phones read from the database, one entry per device,
 * showing its line numbers and holding its IP address as the value. Page_Load on the first request
 * and applyFilterClick both turn the filter text box into a LIKE prefix and hand it to
 * fillPhoneList, which queries through getPhoneLineList. The settings these methods read are
 * stored by init, so they stay null until init has run.
 */
using System;
using System.Web.UI;
using System.Security;
using System.Data;
using System.Data.SqlClient;
using AVVID.PhoneControl;
using Shared;
using Shared.Net;
using Shared.DB;
using System.ServiceProcess;
using Shared.DataStructures;

namespace CallAlert
{
    public abstract class TroubleshootingTests : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.Button btnRunTest;

        protected System.Web.UI.WebControls.Label lblIPs;
        protected System.Web.UI.WebControls.Label lblTryDBConnect;
        protected System.Web.UI.WebControls.Label lblRestartService;
        protected System.Web.UI.WebControls.Label phoneListFeedback;

        protected Shared.Service.ServiceControllerEx controller;

        protected System.Web.UI.WebControls.TextBox extensionFilter;
        protected System.Web.UI.WebControls.Button applyFilter;
        protected System.Web.UI.WebControls.DropDownList phoneList;
        protected System.Web.UI.WebControls.Label lblTestSendMessage;

        /// <summary>
        /// Settings copied in by init with no checks or defaults; the handlers below read them as
        /// they are.
        /// </summary>
        private string applicationName_;
        private string cmAddress_;
        private string cmAdminUser_;
        private string cmAdminPassword_;
        private string cmVersion_;
        private string phoneUserName_;
        private string phonePassword_;
        private string sqlConnectionString_;
        private string serviceName_;
        private string configurationMedia_;
        protected System.Web.UI.WebControls.CheckBox testIPS;
        protected System.Web.UI.WebControls.CheckBox testDB;
        protected System.Web.UI.WebControls.CheckBox testService;
        protected System.Web.UI.WebControls.CheckBox testSendMessage;
        private int deviceNameSuffixLen_;
        
        private void Page_Load(object sender, System.EventArgs e)
        {
            // Only the first request fills the list, so a postback from the run button reads
            // SelectedItem from the list as it was before the click.
            if(!IsPostBack)
            {
                //Get phone list, filter empty inital filter.
          
              fillPhoneList(extensionFilter.Text + "%");
            }
        }
        public void init(string applicationName,
            string cmAddress ,
            string cmAdminUser ,
            string cmAdminPassword ,
            string cmVersion ,
            string phoneUserName ,
            string phonePassword ,
            string sqlConnectionString ,
            string serviceName ,
            string configurationMedia, int deviceNameSuffixLen)                
        {
            applicationName_ = applicationName;
            cmAddress_ = cmAddress;
            cmAdminUser_ = cmAdminUser;
            cmAdminPassword_ = cmAdminPassword;
            cmVersion_ = cmVersion;
            phoneUserName_ = phoneUserName;
            phonePassword_ = phonePassword;
            sqlConnectionString_ = sqlConnectionString;
            serviceName_ = serviceName;
            configurationMedia_ = configurationMedia;
            deviceNameSuffixLen_ = deviceNameSuffixLen;
        }
        protected void runAllTestsButtonClick(object sender, System.EventArgs e)
        {
            //Check database connection
            try
            {
                // The connection is opened and closed only to prove that the string and server
                // work; any exception, from a malformed string or an unreachable server, goes to
                // the red message below.
                SqlConnection con = new SqlConnection(sqlConnectionString_); con.Open(); con.Close();
                lblTryDBConnect.Text = "Database Connection successful.";
                lblTryDBConnect.Style["Color"] = "Black";            
            }
            catch
            {            
                lblTryDBConnect.Text = "Error conecting to " + applicationName_ + " database. Verify that the sql server is started. Check database settings in " + configurationMedia_;
                lblTryDBConnect.Style["Color"] = "Red";
            }
            
            //Test Send messageto phone
            try
            {
                // SelectedIndex is -1 when the filter left the drop-down empty, so there is no
                // phone IP to send to.
                if (phoneList.SelectedIndex == -1)
                {
                    lblTestSendMessage.Text = "Could not test message sending: No phone selected.";
                    lblTestSendMessage.Style["Color"] = "Red";
                }
                else
                {
                    // The phone fetches the test page from this host by its configured address.
                    string url = "http://" + Configuration.localIPAddress;
                    url = url + "/" + applicationName_ + "/PhoneServices/Output.aspx?t=Test";
                    AsyncResults results = new AsyncResults();
                    // The selected item's value is the phone's IP address, as fillPhoneList stores
                    // it; the outcome is collected in results rather than returned.
                    PhoneUtils.sendURL(url, phoneUserName_, phonePassword_,
                        phoneList.SelectedItem.Value, new TimeSpan(0, 0, 30), 2, results);

                    // join is given 31 seconds, one more than the 30-second timeout handed to
                    // sendURL.
                    results.join(1, new TimeSpan(0, 0, 31));
                    // A success count below one counts as failure: the first recorded exception is
                    // rethrown, or a generic one if none was recorded, and either way the catch
                    // below shows its own fixed message.
                    if (results.succeeded < 1)
                    {
                        if (results.exceptions.items.Count > 0)
                        {
                            throw new Exception(results.exceptions.items[0].ToString());
                        }
                        else
                        {
                            //false neg, timed out or something
                            throw new Exception("Error sending message to phone");
                        }
                    }
                    lblTestSendMessage.Text = "You should see the word \"Test\" displayed on " + phoneList.SelectedItem.Text + ". If you see the text then the authorize procees works and the application can send xml to phones.";
                    lblTestSendMessage.Style["Color"] = "Black";
                }
            }
            catch 
            {            
                lblTestSendMessage.Text = "Error sending message to the selected phone (" + phoneList.SelectedItem.Text + "). Verify that the Call Manager authenticate process works and check the exception log.";
                lblTestSendMessage.Style["Color"] = "Red";
            }
        }

        protected void applyFilterClick(object sender, System.EventArgs e)
        {
            // Appending % makes the text a prefix: "12" becomes "12%", matching 120 and 1234, and
            // an empty box becomes "%", matching every line.
            fillPhoneList(extensionFilter.Text + "%");
        }
        /// <summary>
        /// Rows arrive one per device line, and a device's lines are merged only when its rows are
        /// adjacent. For rows (A, pk1, 100), (A, pk1, 101), (B, pk2, 200) the items become "A (
        /// 100, 101 )" and "B ( 200 )", each valued by its device's IP.
        /// </summary>
        private void fillPhoneList(string filter)
        {
            // If the query throws, Clear has not yet run, so the previous items stay; any failure
            // is swallowed without a message.
            try
            {
                DataTable dataTable = getPhoneLineList(filter);
                phoneList.Items.Clear();
                // The first row is compared against "-1", and the i != 0 check keeps that first
                // switch from adding an empty group.
                string pkid = "-1";
                string lines = "";
                string ip = "";

                int itemCount = 0;
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    string name = dataTable.Rows[i]["name"].ToString();
                    string line = dataTable.Rows[i]["lineNumber"].ToString();
                    string curpkid = dataTable.Rows[i]["pkid"].ToString();
                    string curip = dataTable.Rows[i]["ipAddress_"].ToString();
                    // Same device as the previous row: only the line number is appended to the
                    // pending text.
                    if (pkid == curpkid)
                    {
                        lines = lines + ", " + line;
                    }
                    else
                    {
                        // A new device flushes the pending group with its closing parenthesis and
                        // the IP of the device it belongs to.
                        if (i != 0)
                        {
                            lines += " )";
                            phoneList.Items.Add(new System.Web.UI.WebControls.ListItem(lines, ip));
                            itemCount++;
                        }
                        lines = name + " ( " + line;
                        pkid = curpkid;
                        ip = curip;
                    }
                    // itemCount counts only entries already flushed, so the pending group becomes
                    // the last entry once it holds all its device's lines. With maxListItems 50,
                    // it is added after 49 flushed entries, giving 50 in all.
                    if (itemCount >= Configuration.maxListItems - 1 && (i == dataTable.Rows.Count - 1 || dataTable.Rows[i + 1]["pkid"].ToString() != pkid))
                    {
                        phoneList.Items.Add(new System.Web.UI.WebControls.ListItem(lines + " )", ip));
                        phoneListFeedback.Text = String.Format("List is limited to {0} entries, filter to expose unlisted numbers.", Configuration.maxListItems);
                        break;
                    }
                    else if (i == dataTable.Rows.Count - 1)
                    {
                        phoneList.Items.Add(new System.Web.UI.WebControls.ListItem(lines + " )", ip));
                        phoneListFeedback.Text = "";
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        private DataTable getPhoneLineList(string filter)
        {

            string sql = " select Device.pkid, ";
                  sql+= " Device.name, ";
                  sql+= " LineV.lineNumber, ";

                  sql += " Device.ipAddress_ ";

                   sql += " from Device ";
                   sql += " inner join LineV on Device.pkid = LineV.pkid ";
                   sql += " where xmlEnabled=1 and Device.ipAddress_ != 'UNKNOWN' ";
                   sql += " and lineNumber like @filter ";
                   sql += " order by name ";

                   SqlParameter param = new SqlParameter("@filter", filter);

                  return DBTools.getDataTable(sqlConnectionString_, sql, new SqlParameter[] { param });
        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent runs before base.OnInit, so anything it wires up is in place before
        /// the base class raises Init.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
          
        }
        #endregion
    }
}
