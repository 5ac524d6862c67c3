/*
 * Builds a troubleshooting package when the user clicks the prepare-report button and delivers it
 * to support. A timestamped work folder is created under a Report folder beside the application. A
 * database backup, matching log and license files, and a description built from the form fields
 * are each written there, added to one zip package, and then deleted. The zip is uploaded over FTP
 * and, if an SMTP server is configured, the description is also emailed. Backup and log-collection
 * failures are logged and skipped; any other failure leaves the zip in place and tells the user
 * where to find it.
 */
using System;

using System.Data;

using System.Web.UI.WebControls;

using System.Configuration;

using System.IO;

using System.IO.Packaging;

using System.Net;

using System.Web.UI;

using System.Web.UI.HtmlControls;

using System.Data.SqlClient;


using System.Runtime.Serialization.Formatters.Binary;



using Shared;

using Shared.IO;


using Shared.DB;

using Shared.Net;



namespace CallAlert
{
/// <summary>

///		Summary description for TroubleshootingReport.

/// </summary>

public class TroubleshootingReport : System.Web.UI.UserControl

{
    #region Page Load

    /// <summary>
    /// These fields are read from Configuration once, when the control is constructed, so later
    /// configuration changes apply only to new control instances.
    /// </summary>
    private string supportEmail_ = Configuration.reportEmail;
    private string applicationName_ = "CallAlert";
    private string applicationPath_ = Path.Combine(Shared.Reflection.getCurrentAssemblyPath(),@"..\");
    private string sqlServerName_ = Configuration.sqlFullServerName;
    private string sqlDatabaseName_ = Configuration.sqlDatabaseName;

    private string ftpServerIP = Configuration.ftpServerIP;
    private string ftpUserID = Configuration.ftpUserID;
    private string ftpPassword = Configuration.ftpPassword;
    /// <summary>
    /// Upper bound for the CopyStream buffer; smaller files get a buffer exactly their own size.
    /// </summary>
    const long BUFFER_SIZE = 4096;

    protected HtmlAnchor prepareReportButton;
    protected TextBox report;
    protected TextBox email;
    protected TextBox phoneNumber;
    protected Label prepareReportError;
    protected Label Label1;

    private string sqlUserName_;

    private string sqlUserPassword_;





    

    /// <summary>
    /// Fails the request before data binding if a configured value needed by the report is missing.
    /// </summary>
    private void Page_Load(object sender, EventArgs e)

    {

        if(applicationName_ == null || applicationPath_ == null || sqlServerName_ == null || sqlDatabaseName_ == null)

        {

            throw new Exception("Control is not properly initialized");

        }



        DataBind();
    }

    #endregion




    

    /// <summary>
    /// Runs the whole report pipeline. Each file is zipped and deleted straight away, so the work
    /// folder holds at most one loose file at a time.
    /// </summary>
    protected void prepareReportClick(object sender, System.EventArgs e)

    {
        string reportDir = Path.Combine(applicationPath_, @"Report");
        String customerName = Utils.getCustomerName();
        string reportFile = "CallAlert " + DateTime.Now.ToString("yyyy-MM-dd-HH-mm") + " " + customerName + ".zip";
        string reportPath = Path.Combine(reportDir,reportFile);
        // The work folder is named by the minute, yyyy-MM-dd-HH-mm, which is the same stamp used
        // in the zip name.
        reportDir = Path.Combine(reportDir, DateTime.Now.ToString("yyyy-MM-dd-HH-mm"));
        try
        {
            if(!Directory.Exists(reportDir))
            {
                Directory.CreateDirectory(reportDir);
            }

            // backup the database
            String dbbakfile = reportDir + @"\" + applicationName_.Replace(" ","") + ".bak";
            // The read-only attribute is cleared first so that File.Delete does not fail on a
            // read-only leftover backup.
            if(File.Exists(dbbakfile))
            {
                File.SetAttributes(dbbakfile, FileAttributes.Normal);
                File.Delete(dbbakfile);
            }
            // This inner try lets the report go on without a database backup if the backup or
            // zipping fails.
            try
            {
                // The path is passed wrapped in square brackets.
                DBTools.backupDatabaseWithSSPI(sqlServerName_,sqlDatabaseName_, "[" + dbbakfile + "]");
                AddFileToZip(reportPath, dbbakfile);
                File.Delete(dbbakfile);

            }
            catch(Exception exDB)
            {
                Configuration.logger.LogError(exDB);
                Configuration.logger.LogError("Error creating Database Backup.");
            }

            // collect and save the log files
            String[] findfiles;

            try
            {
                // Semicolon-separated patterns select every .txt file plus the license file
                // anywhere under the application folder.
                findfiles = FileUtils.recursiveFind(applicationPath_, @"*.txt;MeldaLor.license");
                foreach(String filename in findfiles)
                {
                    // Skips anything under Report, including earlier reports and this run's work
                    // folder, and version-control metadata.
                    if(File.Exists(filename) && filename.IndexOf(@"\Report\") == -1 && filename.IndexOf(@"\.svn\") == -1)
                    {
                        // Strips the application prefix so the copy keeps its relative subfolder
                        // layout inside the work folder.
                        string destfile = filename.Replace(applicationPath_, "");
                        destfile = reportDir + @"\" + destfile;
                        FileInfo savefile = new FileInfo(destfile);
                        if(!savefile.Directory.Exists)
                            Directory.CreateDirectory(savefile.Directory.ToString());

                        if(File.Exists(destfile))
                        {
                            File.SetAttributes(destfile, FileAttributes.Normal);
                            File.Delete(destfile);
                        }

                        // The source file is copied rather than zipped in place; only the copy is
                        // deleted afterwards.
                        File.Copy(filename, destfile, true);

                        AddFileToZip(reportPath, destfile);
                        File.Delete(destfile);
                    }

                }
            }
            catch(Exception exLog)
            {
                Configuration.logger.LogError(exLog);
                Configuration.logger.LogError("Error building log file list.");
            }

            // capture and save the comments from the report form to the report file
            String reportInformation = "<b>Problem Description:</b> <br><br>" + report.Text;
            // HTML with <br> tags; the same string is saved as the text description and sent as
            // the email body.
            reportInformation += "<br><br>"
                + "Customer Name: " + customerName + "<br>"
                + "Maintenance End Date: " + Utils.getMaintEndDate() + "<br>"
                + "CallAlert Version: " + Configuration.setupVersion + "<br>"
                + "EMAIL: " + email.Text + "<br>"
                + "PHONE: " + phoneNumber.Text + "<br>"
                + "Upload File: " + reportFile;

            string reportDesc = reportDir + "\\reportDescription.txt";
            FileUtils.writeFile(reportDesc, reportInformation);
            AddFileToZip(reportPath, reportDesc);
            File.Delete(reportDesc);

            // Upload throws on FTP failure. The outer catch then skips the cleanup below, so the
            // zip remains for manual sending.
            Upload(reportPath);

            if(Configuration.smptServer != "")
            {
                // send an email to MeldaLor
                String subject = applicationName_ + " Trouble Report";
                // The sender is the address the user typed into the form.
                Mailer.sendMessage(Configuration.smptServer, email.Text, Configuration.reportEmail, "", "", subject, reportInformation, null, false);
                prepareReportError.Text = string.Format("The report has been sent to MeldaLor Support.<br>");
            }
            else
            {
                prepareReportError.Text = string.Format("Warning: No SMTP Server configured. The report was FTP'd to MeldaLor, but an email must be sent to notify MeldaLor support." +
                    "<br>Please send an email to {0}.", supportEmail_);
            }


            // Cleanup runs only after a successful upload.
            File.Delete(reportPath);
            Directory.Delete(reportDir, true);



        }

        catch(Exception ex)

        {

            Configuration.logger.LogError(ex);

            // Points the user to the Report folder, where the zip was left.
            prepareReportError.Text = string.Format("Upload Error: Are you connected to the internet? The report was created at {0}.<br>Please send the zip file to {1}.", Path.Combine(applicationPath_, @"Report"), supportEmail_);

        }
    }

    /// <summary>
    /// Queries the ComponentVersion table and writes it as fixed-width columns of 60, 20 and 60
    /// characters to ComponentVersion.txt in the given folder.
    /// </summary>
    private static void saveComponentVersion(String sqlConnectionString, String reportPath)
    {
        DataTable componentversion = DBTools.getDataTable(sqlConnectionString, "select softwareComponent, version, " +
            "installationComponent from ComponentVersion");
        String[] hdr = { "softwareComponent", "version", "installationComponent" };
        int[] colsize = { 60, 20, 60 };
        FileUtils.writeFile(reportPath + "\\ComponentVersion.txt", DBTools.serializeTable(componentversion, hdr, colsize));
    }

    /// <summary>
    /// Joins Defaults to TypeModel to pair each model name with its load information, and writes
    /// them in two 60-character columns to DefaultLoads.txt.
    /// </summary>
    private static void saveDefaultLoad(String sqlConnectionString, String reportPath)
    {
        DataTable defaultloads = DBTools.getDataTable(sqlConnectionString, " select loadInformation" +
            ", TypeModel.[name] as modelName " +
            " from Defaults " +
            " inner join TypeModel on Defaults.tkModel = TypeModel.enum ");
        String[] hdr = { "modelName", "loadInformation" };
        int[] colsize = { 60, 60 };
        FileUtils.writeFile(reportPath + "\\DefaultLoads.txt", DBTools.serializeTable(defaultloads, hdr, colsize));
    }

    /// <summary>
    /// Opens the package on every call with OpenOrCreate, so the first call creates the zip and
    /// later calls add to it. Disposing the package flushes it to disk.
    /// </summary>
    private static void AddFileToZip(string zipFilename, string fileToAdd)
    {
        using(Package zip = System.IO.Packaging.Package.Open(zipFilename, FileMode.OpenOrCreate))
        {
            // Removes the Report-folder prefix so part names are relative to Report; for example,
            // a file under Report\<stamp>\logs becomes .\<stamp>\logs\....
            string destFilename = ".\\" + fileToAdd.Replace(Path.Combine(Shared.Reflection.getCurrentAssemblyPath(), @"..\Report\"), "");
            Uri uri = PackUriHelper.CreatePartUri(new Uri(destFilename, UriKind.Relative));
            // Re-adding a file with the same name replaces its earlier part instead of failing.
            if(zip.PartExists(uri))
            {
                zip.DeletePart(uri);
            }
            System.IO.Packaging.PackagePart part = zip.CreatePart(uri, "", System.IO.Packaging.CompressionOption.Normal);
            using(FileStream fileStream = new FileStream(fileToAdd, FileMode.Open, System.IO.FileAccess.Read))
            {
                using(Stream dest = part.GetStream())
                {
                    CopyStream(fileStream, dest);
                }
            }
        }
    }

    /// <summary>
    /// Copies in chunks until Read returns 0. For example, a 1000-byte file gets a 1000-byte buffer
    /// and is written in one pass, while an empty file gets a zero-length buffer and nothing is
    /// written.
    /// </summary>
    private static void CopyStream(FileStream inputStream, Stream outputStream)
    {
        long bufferSize = inputStream.Length < BUFFER_SIZE ? inputStream.Length : BUFFER_SIZE;
        byte[] buffer = new byte[bufferSize];
        int bytesRead = 0;
        long bytesWritten = 0;
        while((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) != 0)
        {
            outputStream.Write(buffer, 0, bytesRead);
            bytesWritten += bufferSize;
        }
    }

    /// <summary>
    /// Sends the file to the configured FTP server under its own file name, using the configured
    /// credentials and binary mode.
    /// </summary>
    private void Upload(string filename)
    {
        FileInfo fileInf = new FileInfo(filename);
        FtpWebRequest reqFTP;

        // Create FtpWebRequest object 
        reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri("ftp://" + ftpServerIP + "/" + fileInf.Name));

        // Provide the WebPermission Credintials
        reqFTP.Credentials = new NetworkCredential(ftpUserID, ftpPassword);

        // By default KeepAlive is true, where the control connection is not closed
        // after a command is executed.
        reqFTP.KeepAlive = false;

        // Specify the command to be executed.
        reqFTP.Method = WebRequestMethods.Ftp.UploadFile;

        // Specify the data transfer type.
        reqFTP.UseBinary = true;

        // Notify the server about the size of the uploaded file
        reqFTP.ContentLength = fileInf.Length;

        // The buffer size is set to 2kb
        int buffLength = 2048;
        // Shared scratch buffer; only the first contentLen bytes of each read are written.
        byte[] buff = new byte[buffLength];
        int contentLen;

        // Opens a file stream (System.IO.FileStream) to read the file to be uploaded
        using (FileStream fs = fileInf.OpenRead())

        // Stream to which the file to be upload is written
        using (Stream strm = reqFTP.GetRequestStream())
        {
            // Read from the file stream 2kb at a time
            contentLen = fs.Read(buff, 0, buffLength);

            // Till Stream content ends
            while(contentLen != 0)
            {
                // Write Content from the file stream to the FTP Upload Stream
                strm.Write(buff, 0, contentLen);
                // Reads the next chunk; a return of 0 means end of file and ends the loop.
                contentLen = fs.Read(buff, 0, buffLength);
            }

            // Close the file stream and the Request Stream
            strm.Close();
            // Explicit Close is redundant with the using blocks but harmless.
            fs.Close();
        }
    }


    #region Web Form Designer generated code

    /// <summary>

    ///		This call is required by the ASP.NET Web Form Designer.

    /// </summary>

    override protected void OnInit(EventArgs e)

    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // Wires Page_Load through InitializeComponent before base.OnInit so the handler is
        // attached before Load fires.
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





    #endregion
}
}
