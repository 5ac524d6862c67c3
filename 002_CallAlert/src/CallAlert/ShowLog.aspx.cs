/*
 * Serves one of three text logs as HTML, chosen by the logType request value, with all paths
 * relative to Configuration.path. For "service", it first copies the newest trace file in the
 * Service folder over TraceLog.txt and shows that copy. "site" and "configuration" show fixed
 * files. The file text is HTML-encoded, its line breaks become <br> tags, and the result is
 * written straight to the response, which Response.End then closes. Any other error is logged, and
 * its message is written in place of the log.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.IO;
using System.Web.UI;
using Shared;
using Shared.IO;

namespace CallAlert
{
    public partial class ShowLog : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Matching ignores case through ToLower. A request without logType throws here,
                // and the general catch below handles it.
                string logType = Request["logType"].ToString();
                string logPath = "";
                switch (logType.ToLower())
                {
                    case "service":
                        logPath = "Service";
                        string traceLogDir = Path.Combine(Configuration.path, logPath);
                        string[] traceLogs = Directory.GetFiles(traceLogDir, "Trace2*");

                        // find the most recently created file from the list
                        DateTime recentTime = new DateTime(1000, 1, 1);
                        // Any real creation time is later than the year-1000 seed, so the first
                        // file sets the mark. Each later file replaces it only when strictly
                        // newer, so on a tie the earlier entry in the array is kept.
                        for (int i = 0; i < traceLogs.Length; i++)
                        {
                            DateTime currFileTime = File.GetCreationTime(traceLogs[i]);
                            if (currFileTime > recentTime)
                            {
                                logPath = traceLogs[i];
                                recentTime = currFileTime;
                            }
                        }

                        // replace TraceLog.txt with a copy of the most recent file
                        if (File.Exists(Path.Combine(traceLogDir, "TraceLog.txt")))
                        {
                            File.Delete(Path.Combine(traceLogDir, "TraceLog.txt"));
                        }
                        File.Copy(logPath, Path.Combine(traceLogDir, "TraceLog.txt"), true);
                        // From here logPath is relative again, like the other cases, and is joined
                        // to Configuration.path below.
                        logPath = "Service\\TraceLog.txt";
                        break;
                    case "site":
                        logPath = @"Log.txt";
                        break;
                    case "configuration":
                        logPath = @"Configuration\Log.txt";
                        break;
                    default:
                        // Response.End throws ThreadAbortException, so an unknown type skips the
                        // rest and writes nothing.
                        Response.End();
                        break;
                }

                string fullPath = Path.Combine(Configuration.path, logPath);
                if (File.Exists(fullPath))
                {
                    // Encoding comes before the replace so the inserted <br> tags stay markup,
                    // while any markup inside the log shows as plain text.
                    string log = HttpUtility.HtmlEncode(FileUtils.readFile(fullPath));
                    log = log.Replace("\r\n", "<br>");
                    Response.Write(log);
                }
                else
                {
                    Response.Write("Could not find " + fullPath);
                }
                Response.End();
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Response.End() ends the page by aborting its thread: nothing to log or show.
            }
            catch (Exception err)
            {
                Configuration.logger.LogError(err);
                Response.Write(err.Message);
            }
        }

        #region Web Form Designer generated code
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

        }
        #endregion
    }
}
