using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using AVVID.PhoneControl;
using IPPhone;
using Shared.DataStructures;
using Xunit;

namespace Tests.AVVID
{
    public class PhoneControlTests : IDisposable
    {
        private const string Phone = "127.0.0.1:18080";
        private readonly PhoneServer phone_ = new PhoneServer(Phone, "pu", "pp");

        public PhoneControlTests()
        {
            phone_.start();
        }

        public void Dispose()
        {
            phone_.stop();
        }

        [Fact]
        public void PostXmlToAPhoneSynchronouslyAndAsynchronously()
        {
            AsyncResults results = new AsyncResults();
            string page = "http://" + Phone + "/";
            // syncSend has finished when it returns, so the count is checked without a join.
            new PostXMLCommand(Phone, "<CiscoIPPhoneExecute><ExecuteItem URL=\"" + page + "\"/></CiscoIPPhoneExecute>", "pu", "pp", TimeSpan.FromSeconds(1), 1, results).syncSend();
            Assert.Equal(1, results.succeeded);

            new PostXMLCommand(Phone, "<CiscoIPPhoneExecute><ExecuteItem URL=\"" + page + "\"/></CiscoIPPhoneExecute>", "pu", "pp", TimeSpan.FromSeconds(1), 1, results).asyncSend();
            // join counts the earlier synchronous send as well, so 2 here means the asynchronous
            // send is done.
            Assert.True(results.join(2, TimeSpan.FromSeconds(20)));
            Assert.Equal(2, results.succeeded);
            // Both posts reached the server and were recorded.
            Assert.Equal(2, phone_.record.Count);
        }

        [Fact]
        public void APhoneThatRefusesOrCantBeReachedIsCountedAsFailed()
        {
            AsyncResults results = new AsyncResults();
            // The wrong password and the text object below are both refused; the server answers
            // with the error numbers 4 and 1 that the asserts expect.
            new PostXMLCommand(Phone, "<CiscoIPPhoneExecute/>", "pu", "wrong", TimeSpan.FromSeconds(1), 1, results).syncSend();
            new PostXMLCommand(Phone, "<CiscoIPPhoneText><Text>hi</Text></CiscoIPPhoneText>", "pu", "pp", TimeSpan.FromSeconds(1), 1, results).syncSend();
            // Nothing listens on 18081. Two attempts of 100 ms each must fail before this send is
            // counted.
            new PostXMLCommand("127.0.0.1:18081", "<CiscoIPPhoneExecute/>", "pu", "pp", TimeSpan.FromMilliseconds(100), 2, results).asyncSend();

            Assert.True(results.join(3, TimeSpan.FromSeconds(20)));
            Assert.Equal(0, results.succeeded);
            // The two synchronous sends record their errors before the asynchronous one starts, so
            // the order of exceptions is fixed.
            Assert.Contains("IpPhoneError: <CiscoIPPhoneError Number=\"4\"/>", results.exceptions.items[0].ToString());
            Assert.Contains("IpPhoneError: <CiscoIPPhoneError Number=\"1\"/>", results.exceptions.items[1].ToString());
            Assert.Contains("PhoneIpAddress: 127.0.0.1:18081", results.exceptions.items[2].ToString());
            // Refused posts are not recorded.
            Assert.Empty(phone_.record);
        }

        [Fact]
        public void SendUrlMakesThePhoneOpenIt()
        {
            HttpListener site = new HttpListener();
            site.Prefixes.Add("http://127.0.0.1:18082/");
            site.Start();
            // A one-shot page that answers the first request with a text object holding the t
            // query value.
            site.BeginGetContext(ar =>
            {
                HttpListenerContext context = site.EndGetContext(ar);
                byte[] body = Encoding.UTF8.GetBytes("<CiscoIPPhoneText><Text>" + context.Request.QueryString["t"] + "</Text></CiscoIPPhoneText>");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }, null);
            AsyncResults results = new AsyncResults();

            // The phone is told to open the URL. The server records the URL, a space and the page
            // body it fetched, so t=Test comes back inside the recorded text.
            PhoneUtils.sendURL("http://127.0.0.1:18082/PhoneServices/Output.aspx?t=Test&x=1", "pu", "pp", Phone, TimeSpan.FromSeconds(1), 1, results);

            Assert.True(results.join(1, TimeSpan.FromSeconds(20)));
            site.Close();
            Assert.Equal(1, results.succeeded);
            Assert.Equal("http://127.0.0.1:18082/PhoneServices/Output.aspx?t=Test&x=1 <CiscoIPPhoneText><Text>Test</Text></CiscoIPPhoneText>", phone_.record[0]);
            // <, & and the double quote become entities.
            Assert.Equal("a &lt; b &amp; &quot;c&quot;", PhoneUtils.phoneEncodeXML("a < b & \"c\""));
        }

        [Fact]
        public void ARetriedPostSendsTheSameForm()
        {
            HttpListener phone = new HttpListener();
            phone.Prefixes.Add("http://127.0.0.1:18083/");
            phone.Start();
            List<string> bodies = new List<string>();
            // Answers the first request with 500 and the second with 200, keeping each request
            // body.
            Task server = Task.Run(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    HttpListenerContext context = phone.GetContext();
                    bodies.Add(new StreamReader(context.Request.InputStream).ReadToEnd());
                    context.Response.StatusCode = i == 0 ? 500 : 200;
                    context.Response.Close();
                }
            });

            // Two attempts, so the 500 makes the post try once more.
            PhoneExecute.postXML("127.0.0.1:18083", "<a b=\"c\"/>", "pu", "pp", TimeSpan.FromMilliseconds(100), 2);

            Assert.True(server.Wait(TimeSpan.FromSeconds(20)));
            phone.Close();
            // Both tries carry the same form field XML, with the payload URL-encoded in lower-case
            // hex escapes.
            Assert.Equal(new[] { "XML=%3ca+b%3d%22c%22%2f%3e", "XML=%3ca+b%3d%22c%22%2f%3e" }, bodies);
        }
    }
}
