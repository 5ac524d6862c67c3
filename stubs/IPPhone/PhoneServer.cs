// Stand-in for an IP phone (not to be had here): a web server on one address that takes
// POST /CGI/Execute with the form field XML and Basic authentication, as a phone does. It answers
// a CiscoIPPhoneResponse, or a CiscoIPPhoneError when the credentials are wrong (4) or the XML is
// not a CiscoIPPhoneExecute it can read (1). It fetches each ExecuteItem URL, as a phone opens it,
// and records what came back: GET / shows the record.
//   mono IPPhone.exe <address:port> <user> <password>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;

namespace IPPhone
{
    public class PhoneServer
    {
        private readonly HttpListener listener_ = new HttpListener();
        private readonly string credentials_;
        public readonly List<string> record = new List<string>();

        public PhoneServer(string address, string user, string password)
        {
            listener_.Prefixes.Add("http://" + address + "/");
            credentials_ = Convert.ToBase64String(Encoding.ASCII.GetBytes(user + ":" + password));
        }

        public static void Main(string[] args)
        {
            new PhoneServer(args[0], args[1], args[2]).start();
            Console.WriteLine("IP phone at http://" + args[0] + "/");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public void start()
        {
            listener_.Start();
            listener_.BeginGetContext(onRequest, null);
        }

        public void stop()
        {
            listener_.Close();
        }

        private void onRequest(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = listener_.EndGetContext(ar);
                listener_.BeginGetContext(onRequest, null);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            string reply;
            if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/")
            {
                lock (record)
                    reply = string.Join("\n", record);
            }
            else if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/CGI/Execute")
            {
                reply = execute(context.Request);
            }
            else
            {
                context.Response.StatusCode = 404;
                reply = "";
            }
            byte[] body = Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = "text/xml";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private string execute(HttpListenerRequest request)
        {
            // A real phone checks the credentials through its call manager's authentication URL;
            // here the header must equal the one user and password given on the command line,
            // character for character.
            if (request.Headers["Authorization"] != "Basic " + credentials_)
                return "<CiscoIPPhoneError Number=\"4\"/>";

            string form = new StreamReader(request.InputStream).ReadToEnd();
            XmlDocument document = new XmlDocument();
            try
            {
                document.LoadXml(HttpUtility.ParseQueryString(form)["XML"]);
            }
            catch (Exception)
            {
                return "<CiscoIPPhoneError Number=\"1\"/>";
            }
            XmlNodeList items = document.SelectNodes("/CiscoIPPhoneExecute/ExecuteItem[@URL]");
            if (items.Count == 0)
                return "<CiscoIPPhoneError Number=\"1\"/>";

            StringBuilder response = new StringBuilder("<CiscoIPPhoneResponse>");
            foreach (XmlElement item in items)
            {
                string url = item.GetAttribute("URL");
                string status = "0", data = "Success";
                try
                {
                    // A phone also acts on internal URIs such as Key: or Play: in an ExecuteItem,
                    // but WebClient here only downloads. Such a URL fails and is answered with
                    // Status 1 and the exception's message.
                    string page = new WebClient().DownloadString(url);
                    lock (record)
                        record.Add(url + " " + page);
                }
                catch (Exception ex)
                {
                    status = "1";
                    data = ex.Message;
                    lock (record)
                        record.Add(url + " failed: " + ex.Message);
                }
                response.AppendFormat("<ResponseItem Status=\"{0}\" Data=\"{1}\" URL=\"{2}\"/>", status, System.Security.SecurityElement.Escape(data), System.Security.SecurityElement.Escape(url));
            }
            return response.Append("</CiscoIPPhoneResponse>").ToString();
        }
    }
}
