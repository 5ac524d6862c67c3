/*
 * Provides a base user control that shows a Windows service's status and starts, stops or restarts
 * it from links on the page. A host must set serviceName before Load, where a new
 * ServiceControllerEx is made on every request; the click handlers run after Load and use it. Each
 * action first raises its before-event so the host can cancel with a message. It then calls the
 * controller with a two-minute timeout, shows any error, and rereads the status through
 * bindControls so the buttons match the service's state.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Shared.Service;
using System.ServiceProcess;

namespace CallAlert
{
    public abstract class ServiceManager : System.Web.UI.UserControl
    {
        protected System.Web.UI.HtmlControls.HtmlAnchor ctlStartButton;
        protected System.Web.UI.HtmlControls.HtmlAnchor ctlStopButton;
        protected System.Web.UI.HtmlControls.HtmlAnchor ctlRefreshButton;
        protected System.Web.UI.HtmlControls.HtmlAnchor ctlRestartButton;
        protected Label ctlServiceStatus;
        protected Label serviceError;

        /// <summary>
        /// Must be assigned by the hosting page or markup before Load, or Page_Load throws.
        /// </summary>
        public String serviceName;

        protected ServiceControllerEx controller;

        void Page_Load(object sender, EventArgs e)
        {
            if (serviceName == null) throw new Exception("Control is not properly initialized");
            // The controller is not kept between requests, so it is rebuilt here each time.
            controller = new ServiceControllerEx(serviceName);

            serviceError.Text = "";

            if (!IsPostBack)
            {
                bindControls();
            }
        }

        public void bindControls()
        {
            bool startEnabled = false;
            bool stopEnabled = false;

            try
            {
                // Start is enabled only for Stopped and Stop only for Running, so a pending state
                // leaves both disabled; the status is queried once per check.
                if (controller.status() == ServiceControllerStatus.Stopped)
                {
                    startEnabled = true;
                }
                if (controller.status() == ServiceControllerStatus.Running)
                {
                    stopEnabled = true;
                }

                ctlServiceStatus.Text = controller.getServiceStatus();
            }
            catch (Exception ex)
            {
                // A service whose state can't be read (not installed, or no service manager) leaves
                // both buttons disabled and shows why as text, as the button handlers do.
                serviceError.Text = ex.Message;
            }

            // Applied after the try, so a failed status read leaves both disabled; the restart and
            // refresh links are never disabled here.
            ctlStartButton.Disabled = !startEnabled;
            ctlStopButton.Disabled = !stopEnabled;
        }

        /// <summary>
        /// Handlers set cancel to true and fill errorMessage to block the action; with several
        /// subscribers, each sees the values left by the one before.
        /// </summary>
        public delegate void beforeButonClick(ref bool cancel, ref string errorMessage);

        public event beforeButonClick beforeStart;
        protected void ctlStart_Click(object sender, EventArgs args)
        {
            bool cancel = false;
            string errMsg = "";

            // Without subscribers the start always proceeds.
            if (beforeStart != null) beforeStart(ref cancel, ref errMsg);

            if (!cancel)
            {
                try
                {
                    controller.startService(new TimeSpan(0, 2, 0));
                }
                catch (Exception ex)
                {
                    serviceError.Text = ex.Message;
                }

                // Status is reread even after a failed start so the buttons match the service's
                // real state.
                bindControls();
            }
            else
            {
                // A cancelled start shows the handler's message and leaves the buttons unchanged.
                serviceError.Text = errMsg;
            }
        }

        public event beforeButonClick beforeStop;
        protected void ctlStop_Click(object sender, EventArgs args)
        {
            bool cancel = false;
            string errMsg = "";

            if (beforeStop != null) beforeStop(ref cancel, ref errMsg);

            if (!cancel)
            {
                try
                {
                    controller.stopService(new TimeSpan(0, 2, 0));
                }
                catch (Exception ex)
                {
                    serviceError.Text = ex.Message;
                }

                bindControls();
            }
            else
            {
                serviceError.Text = errMsg;
            }
        }

        public event beforeButonClick beforeRestart;
        protected void ctlRestart_Click(object sender, EventArgs args)
        {
            bool cancel = false;
            string errMsg = "";

            if (beforeRestart != null) beforeRestart(ref cancel, ref errMsg);

            if (!cancel)
            {
                try
                {
                    // Restart can be requested in any state since its link is never disabled, and
                    // it follows the same cancel, error and refresh steps as start and stop.
                    controller.restartService(new TimeSpan(0, 2, 0));
                }
                catch (Exception ex)
                {
                    serviceError.Text = ex.Message;
                }

                bindControls();
            }
            else
            {
                serviceError.Text = errMsg;
            }
        }

        protected void ctlRefresh_Click(object sender, EventArgs args)
        {
            bindControls();
        }

        /// <summary>
        /// InitializeComponent is what attaches Page_Load to Load, so it runs here during Init,
        /// before Load is raised.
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
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
