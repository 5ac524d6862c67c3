using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Tests.AVVID;
using Xunit;

namespace Tests.CallAlert
{
    /// <summary>
    /// The site started as a user starts it (Host/start.sh, with its stand-ins and settings), over
    /// a fresh state folder.
    /// </summary>
    public class CallAlertHost : IDisposable
    {
        public const string Site = "http://127.0.0.1/CallAlert/";
        public readonly string state = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public CallAlertHost()
        {
            Environment.SetEnvironmentVariable("NTLM_USER_FILE", Path.Combine(CallManagerHost.root(), "stubs/SqlServer/ntlm_user_file"));
            run("");
        }

        private void run(string argument)
        {
            ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(CallManagerHost.root(), "002_CallAlert/Host/start.sh") + " " + argument) { UseShellExecute = false };
            start.EnvironmentVariables["CALLALERT_STATE"] = state;
            Process host = Process.Start(start);
            host.WaitForExit();
            Assert.Equal(0, host.ExitCode);
        }

        public void Dispose()
        {
            run("stop");
        }
    }

    [CollectionDefinition("CallAlert")]
    public class CallAlertCollection : ICollectionFixture<CallAlertHost>
    {
    }

    /// <summary>
    /// A browser's part: keeps the cookies, and posts a page's own form back with the fields
    /// changed and the control that posts it back.
    /// </summary>
    public class Browser
    {
        private readonly CookieContainer cookies_ = new CookieContainer();
        public string url;
        public string page;

        public string get(string path)
        {
            return send(new Uri(new Uri(CallAlertHost.Site), path).ToString(), null);
        }

        private string send(string address, string form)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(address);
            request.CookieContainer = cookies_;
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] body = Encoding.UTF8.GetBytes(form);
                request.GetRequestStream().Write(body, 0, body.Length);
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                url = response.ResponseUri.ToString();
                return page = reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The form's fields as the browser would send them: inputs, the selected options and
        /// text areas; changes applies the user's edits. target names the control that posts back
        /// (a button's name, or __EVENTTARGET for a link or an auto-postback list).
        /// </summary>
        public string post(string target, params string[] changes)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(page, @"<input\b[^>]*>", RegexOptions.IgnoreCase))
            {
                string type = attribute(input.Value, "type") ?? "text", name = attribute(input.Value, "name");
                if (name == null || type == "submit" || type == "image" || (type == "checkbox" || type == "radio") && !input.Value.Contains("checked"))
                    continue;
                fields[name] = HttpUtility.HtmlDecode(attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : ""));
            }
            foreach (Match select in Regex.Matches(page, @"<select\b[^>]*name=""(?<n>[^""]+)""[^>]*>(?<o>.*?)</select>", RegexOptions.Singleline))
            {
                Match selected = Regex.Match(select.Groups["o"].Value, @"<option[^>]*selected[^>]*value=""(?<v>[^""]*)""|<option[^>]*value=""(?<v>[^""]*)""[^>]*selected");
                Match first = Regex.Match(select.Groups["o"].Value, @"<option[^>]*value=""(?<v>[^""]*)""");
                if (selected.Success || first.Success && !select.Value.Contains("multiple"))
                    fields[HttpUtility.HtmlDecode(select.Groups["n"].Value)] = HttpUtility.HtmlDecode((selected.Success ? selected : first).Groups["v"].Value);
            }
            foreach (Match area in Regex.Matches(page, @"<textarea\b[^>]*name=""(?<n>[^""]+)""[^>]*>(?<t>.*?)</textarea>", RegexOptions.Singleline))
                fields[area.Groups["n"].Value] = HttpUtility.HtmlDecode(area.Groups["t"].Value);
            for (int i = 0; i + 1 < changes.Length; i += 2)
                fields[field(changes[i])] = changes[i + 1];
            if (target.StartsWith("__EVENTTARGET="))
                fields["__EVENTTARGET"] = field(target.Substring(14));
            else
                fields[field(target)] = "x";

            StringBuilder form = new StringBuilder();
            foreach (KeyValuePair<string, string> f in fields)
                form.Append(HttpUtility.UrlEncode(f.Key)).Append('=').Append(HttpUtility.UrlEncode(f.Value)).Append('&');
            string action = HttpUtility.HtmlDecode(Regex.Match(page, @"<form[^>]*action=""(?<a>[^""]*)""").Groups["a"].Value);
            return send(new Uri(new Uri(url), action).ToString(), form.ToString());
        }

        /// <summary>
        /// The full name of the page's field, or of the link that posts back, whose name ends with
        /// $id (ASP.NET prefixes the naming containers).
        /// </summary>
        public string field(string id)
        {
            Match m = Regex.Match(page, @"(name=""|__doPostBack\((&#39;|')|__doPostBack\(&quot;)(?<n>([^""'&]*\$)?" + Regex.Escape(id) + @")[""'&]");
            return m.Success ? HttpUtility.HtmlDecode(m.Groups["n"].Value) : id;
        }

        private static string attribute(string tag, string name)
        {
            Match m = Regex.Match(tag, @"\b" + name + @"=""(?<v>[^""]*)""", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups["v"].Value : null;
        }

        /// <summary>
        /// Logs in as the configured administrator.
        /// </summary>
        public Browser logIn()
        {
            get("Login.aspx");
            post("loginHidden", "userName", "admin", "password", "adminpass");
            return this;
        }
    }
}
