/*
 * Sends HTTP requests with HttpWebRequest and returns the response body, either as a UTF-8 string
 * or, for images, as the open response stream. Each public httpXxx wrapper forwards to a
 * dotNetHttpXxx worker. The workers differ only in headers, content type and body handling, and
 * all of them share one retry loop. Every worker first installs TrustAllCertificatePolicy on the
 * process-wide ServicePointManager, then builds a fresh request for each attempt, writes an
 * optional UTF-8 body and reads the reply. A failed attempt sleeps for waitTime and retries until
 * retryNumber attempts are used up. The last exception is then rethrown, except that two known
 * connection messages are replaced by longer ones.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Security.Authentication;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;
using System.Web;

namespace Shared.Net
{
    public class Http
    {
        private const string USER_AGENT = "MeldaLor.Shared";

        /// <summary>
        /// Sends a GET with no body, although the Content-Type header is still set to
        /// form-urlencoded.
        /// </summary>
        public static string httpGet(String url, String userName, String password,TimeSpan waitTime,int retryNumber)
        {
            return dotNetHttp("GET", url, null, "application/x-www-form-urlencoded", userName, password, waitTime,retryNumber);
        }
        /// <summary>
        /// Returns the response stream without reading it. The caller owns the stream and must
        /// close it, which also releases the response.
        /// </summary>
        public static System.IO.Stream httpGetImageJpg(String url, String userName, String password, TimeSpan waitTime, int retryNumber)
        {
            return dotNetHttpImage("GET", url, null, "image/jpeg", userName, password, waitTime, retryNumber);
        }
        /// <summary>
        /// The content is sent as given, encoded as UTF-8. A null contentType falls back to
        /// form-urlencoded inside dotNetHttp.
        /// </summary>
        public static string httpPost(String url, String content, String contentType, String userName, String password, TimeSpan waitTime, int retryNumber)
        {
            return dotNetHttp("POST", url, content, contentType, userName, password, waitTime, retryNumber);
        }
        /// <summary>
        /// Returns the whole response body as one string. retryNumber is the total number of
        /// attempts: with 3, attempts 1 and 2 each fail into a sleep of waitTime and attempt 3
        /// rethrows. With 0 or 1, the first failure is rethrown at once.
        /// </summary>
        public static string dotNetHttp(string method, string url, string urlEncodedContent, string contentType,
            string userName, string password, TimeSpan waitTime,int retryNumber)
        {


            // ServicePointManager.CertificatePolicy is static, so this assignment applies to every
            // later request in the process, not only to this one.
            ServicePointManager.CertificatePolicy = new TrustAllCertificatePolicy();

            // Declared outside the loop so that the finally block can reach the response of the
            // current attempt.
            HttpWebResponse webResponse = null;
            HttpWebRequest webRequest = null;
            int tryNumber = 0;


            // The loop is left only by returning the body or by throwing once the attempts are
            // used up.
            while (true)
            {
                try 
	            {

                    tryNumber++;

                    // A new request object is built on every attempt because an HttpWebRequest can
                    // be sent only once.
                    webRequest = (HttpWebRequest)WebRequest.Create(url);
                    webRequest.Method = method;
                    // Credentials only answer an authentication challenge. The manual header below
                    // sends Basic credentials already on the first request.
                    webRequest.Credentials = new NetworkCredential(userName, password);

                    // The default is written back into the parameter, so later attempts reuse the
                    // same value.
                    if (contentType == null)
                        contentType = "application/x-www-form-urlencoded";
                    webRequest.ContentType = contentType;

                    // Each request uses its own connection, which is closed after the response.
                    webRequest.KeepAlive = false;
                    // The body goes out together with the headers instead of waiting for a 100
                    // Continue reply.
                    webRequest.ServicePoint.Expect100Continue = false;
                    // For user "a" and password "b", the string "a:b" is ASCII-encoded and then
                    // base64-encoded to "YTpi". Non-ASCII characters in either value become '?'
                    // under ASCII encoding.
                    webRequest.Headers.Add("Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(userName + ":" + password)));
                                      
                    // A null body means no request stream is opened and no Content-Length is set,
                    // as for GET.
                    if (urlEncodedContent != null)
                    {
                        byte[] requestBodyBytes = UTF8Encoding.UTF8.GetBytes(urlEncodedContent);
                        // The length is the UTF-8 byte count, not the character count: "é" is 1
                        // character but 2 bytes. It must be set before the request stream is
                        // obtained.
                        webRequest.ContentLength = requestBodyBytes.Length;
                        
                        Stream streamRequest = webRequest.GetRequestStream();
                        streamRequest.Write(requestBodyBytes, 0, requestBodyBytes.Length);
                        streamRequest.Close();
                    
                    }

                    // Throws WebException both for transport failures and for non-success status
                    // codes, and both then enter the retry logic below.
                    webResponse = (HttpWebResponse)webRequest.GetResponse();

                    Stream s = webResponse.GetResponseStream();
                    // The body is always decoded as UTF-8, whatever charset the response declares.
                    Encoding enc = System.Text.Encoding.GetEncoding("utf-8");

                    StreamReader sr = new StreamReader(s, enc);

                    char[] buffRead = new char[256];
                    int bytesRead;

                    // Read returns the number of characters placed in buffRead, from 1 up to 256,
                    // and returns 0 at end of stream, which ends the loop.
                    bytesRead = sr.Read(buffRead, 0, 256);

                    StringBuilder sb = new StringBuilder();

                    while (bytesRead > 0)
                    {
                        // Only the first bytesRead characters are valid; the rest of the buffer
                        // still holds leftovers from the previous read.
                        string strRead = new String(buffRead, 0, bytesRead);
                        sb.Append(strRead);
                        bytesRead = sr.Read(buffRead, 0, 256);

                    }

                    // Closing the reader also closes the underlying response stream.
                    sr.Close();


                    // The finally block still runs after this return and closes the response.
                    return sb.ToString();
	            }
	            catch (Exception ex)
	            {

                    // tryNumber was incremented before anything could throw, so it already counts
                    // this failed attempt.
                    if (tryNumber < retryNumber)
                    {
                        // An error status's response is released before the next try.
                        if (ex is WebException && ((WebException)ex).Response != null)
                            ((WebException)ex).Response.Close();
                        // Blocks the calling thread for the full waitTime before the next attempt.
                        System.Threading.Thread.Sleep(waitTime);
                    }
                    else
                    {
                        // The message is matched by its exact text. The replacement is a plain
                        // Exception that carries only the longer message and has no inner
                        // exception.
                        if (ex.Message == "The underlying connection was closed: An unexpected error occurred on a receive.")
                            throw new Exception("The underlying connection was closed: An unexpected error occurred on a receive. If ip phone Call Manager could be down.");
                        if (ex.Message == "The underlying connection was closed: Unable to connect to the remote server.")
                            throw new Exception("The underlying connection was closed: Unable to connect to the remote server. The web server cannot be accessed, could be down.");
                        
                        // Any other exception is rethrown unchanged, keeping its original stack
                        // trace.
                        throw;
                    }
	            }
                finally
                {
                    // Runs on success and after every failed attempt, so a response opened before
                    // a read error is closed before the next attempt starts.
                    if (webResponse != null)
                        webResponse.Close();
                }

            }


        }


        /// <summary>
        /// Uses the same request and retry logic as dotNetHttp but returns the open response
        /// stream. There is no finally block, because closing the response here would also close
        /// the returned stream.
        /// </summary>
        public static Stream dotNetHttpImage(string method, string url, string urlEncodedContent, string contentType,
            string userName, string password, TimeSpan waitTime, int retryNumber)
        {


            // Replaces the process-wide certificate policy, exactly as in dotNetHttp.
            ServicePointManager.CertificatePolicy = new TrustAllCertificatePolicy();

            HttpWebResponse webResponse = null;
            HttpWebRequest webRequest = null;
            int tryNumber = 0;


            while (true)
            {
                try
                {

                    tryNumber++;

                    webRequest = (HttpWebRequest)WebRequest.Create(url);
                    webRequest.Method = method;
                    webRequest.Credentials = new NetworkCredential(userName, password);

                    if (contentType == null)
                        contentType = "application/x-www-form-urlencoded";
                    webRequest.ContentType = contentType;

                    webRequest.KeepAlive = false;
                    webRequest.ServicePoint.Expect100Continue = false;
                    webRequest.Headers.Add("Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(userName + ":" + password)));

                    if (urlEncodedContent != null)
                    {
                        byte[] requestBodyBytes = UTF8Encoding.UTF8.GetBytes(urlEncodedContent);
                        webRequest.ContentLength = requestBodyBytes.Length;

                        Stream streamRequest = webRequest.GetRequestStream();
                        streamRequest.Write(requestBodyBytes, 0, requestBodyBytes.Length);
                        streamRequest.Close();

                    }

                    webResponse = (HttpWebResponse)webRequest.GetResponse();

                    // The response stays open; the returned stream is its only handle, so the
                    // response is released only when the caller closes the stream.
                    return webResponse.GetResponseStream();



                }
                catch (Exception ex)
                {

                    // Attempts are counted as in dotNetHttp, so retryNumber 3 gives at most three
                    // requests and two sleeps.
                    if (tryNumber < retryNumber)
                    {
                        // An error status's response is released before the next try.
                        if (ex is WebException && ((WebException)ex).Response != null)
                            ((WebException)ex).Response.Close();
                        System.Threading.Thread.Sleep(waitTime);
                    }
                    else
                    {
                        if (ex.Message == "The underlying connection was closed: An unexpected error occurred on a receive.")
                            throw new Exception("The underlying connection was closed: An unexpected error occurred on a receive. If ip phone Call Manager could be down.");
                        if (ex.Message == "The underlying connection was closed: Unable to connect to the remote server.")
                            throw new Exception("The underlying connection was closed: Unable to connect to the remote server. The web server cannot be accessed, could be down.");

                        // After the last attempt, any exception whose message does not match is
                        // rethrown unchanged.
                        throw;
                    }
                }

            }


        }

        /// <summary>
        /// Certificate policy whose check returns true whatever the certificate or the problem
        /// code, so every server certificate is accepted.
        /// </summary>
        public class TrustAllCertificatePolicy : System.Net.ICertificatePolicy
        {
            public TrustAllCertificatePolicy()
            { }

            /// <summary>
            /// The problem code reports why validation failed, and it is ignored here.
            /// </summary>
            public bool CheckValidationResult(ServicePoint sp,
                X509Certificate cert, WebRequest req, int problem)
            {
                return true;
            }
        }

        /// <summary>
        /// Posts content to url through dotNetHttpSoap, which adds a fixed SOAPAction header.
        /// </summary>
        public static string httpPostSoap(String url, String content, String contentType, String userName, String password, TimeSpan waitTime, int retryNumber)
        {
            return dotNetHttpSoap("POST", url, content, contentType, userName, password, waitTime, retryNumber);
        }
        /// <summary>
        /// Matches dotNetHttp except for the extra SOAPAction header. contentType still defaults to
        /// form-urlencoded when null, not to an XML type.
        /// </summary>
        public static string dotNetHttpSoap(string method, string url, string urlEncodedContent, string contentType,
            string userName, string password, TimeSpan waitTime, int retryNumber)
        {


            ServicePointManager.CertificatePolicy = new TrustAllCertificatePolicy();

            HttpWebResponse webResponse = null;
            HttpWebRequest webRequest = null;
            int tryNumber = 0;


            while (true)
            {
                try
                {

                    tryNumber++;

                    // A fresh request is built for each attempt, as in dotNetHttp.
                    webRequest = (HttpWebRequest)WebRequest.Create(url);
                    webRequest.Method = method;
                    webRequest.Credentials = new NetworkCredential(userName, password);

                    if (contentType == null)
                        contentType = "application/x-www-form-urlencoded";
                    webRequest.ContentType = contentType;

                    webRequest.KeepAlive = false;
                    webRequest.ServicePoint.Expect100Continue = false;
                    webRequest.Headers.Add("Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(userName + ":" + password)));
                    // The action is fixed and independent of the content, so only requests for
                    // that one operation fit this method. dotNetHttpSoapSAAapi takes the action as
                    // a parameter instead.
                    webRequest.Headers.Add("SOAPAction: \"http://schemas.cisco.com/ast/soap/action/#RisPort#SelectCmDevice\"");

                    if (urlEncodedContent != null)
                    {
                        byte[] requestBodyBytes = UTF8Encoding.UTF8.GetBytes(urlEncodedContent);
                        webRequest.ContentLength = requestBodyBytes.Length;

                        Stream streamRequest = webRequest.GetRequestStream();
                        streamRequest.Write(requestBodyBytes, 0, requestBodyBytes.Length);
                        streamRequest.Close();

                    }

                    webResponse = (HttpWebResponse)webRequest.GetResponse();

                    Stream s = webResponse.GetResponseStream();
                    Encoding enc = System.Text.Encoding.GetEncoding("utf-8");

                    StreamReader sr = new StreamReader(s, enc);

                    char[] buffRead = new char[256];
                    int bytesRead;

                    bytesRead = sr.Read(buffRead, 0, 256);

                    StringBuilder sb = new StringBuilder();

                    while (bytesRead > 0)
                    {
                        string strRead = new String(buffRead, 0, bytesRead);
                        sb.Append(strRead);
                        bytesRead = sr.Read(buffRead, 0, 256);

                    }

                    sr.Close();

                    // The response is closed by the finally block after the string has been built.
                    return sb.ToString();
                }
                catch (Exception ex)
                {

                    if (tryNumber < retryNumber)
                    {
                        // An error status's response is released before the next try.
                        if (ex is WebException && ((WebException)ex).Response != null)
                            ((WebException)ex).Response.Close();
                        System.Threading.Thread.Sleep(waitTime);
                    }
                    else
                    {
                        if (ex.Message == "The underlying connection was closed: An unexpected error occurred on a receive.")
                            throw new Exception("The underlying connection was closed: An unexpected error occurred on a receive. If ip phone Call Manager could be down.");
                        if (ex.Message == "The underlying connection was closed: Unable to connect to the remote server.")
                            throw new Exception("The underlying connection was closed: Unable to connect to the remote server. The web server cannot be accessed, could be down.");

                        throw;
                    }
                }
                finally
                {
                    if (webResponse != null)
                        webResponse.Close();
                }

            }


        }


        /// <summary>
        /// contentType is passed on, but dotNetHttpCME ignores it.
        /// </summary>
        public static string httpPostCME(String url, String content, String contentType, String userName, String password, TimeSpan waitTime, int retryNumber)
        {
            return dotNetHttpCME("POST", url, content, contentType, userName, password, waitTime, retryNumber);
        }
        /// <summary>
        /// Wraps the content as a single form field named XML and posts it with a fixed
        /// form-urlencoded content type.
        /// </summary>
        public static string dotNetHttpCME(string method, string url, string urlEncodedContent, string contentType,
            string userName, string password, TimeSpan waitTime, int retryNumber)
        {


            ServicePointManager.CertificatePolicy = new TrustAllCertificatePolicy();

            HttpWebResponse webResponse = null;
            HttpWebRequest webRequest = null;
            int tryNumber = 0;
            // Encoded once, before the loop, so every retry sends the same body. For example, "<a
            // b>" becomes "XML=%3ca+b%3e". A null input gives "XML=", so a body is always written.
            urlEncodedContent = "XML=" + HttpUtility.UrlEncode(urlEncodedContent);


            while (true)
            {
                try
                {

                    tryNumber++;

                    webRequest = (HttpWebRequest)WebRequest.Create(url);
                    webRequest.Method = method;
                    webRequest.Credentials = new NetworkCredential(userName, password);

                    // Set unconditionally; the contentType argument has no effect here.
                    webRequest.ContentType = "application/x-www-form-urlencoded";

                    // Unlike the other workers, the connection may stay open and be reused by
                    // later requests to the same server.
                    webRequest.KeepAlive = true;
                    webRequest.ServicePoint.Expect100Continue = false;
                    webRequest.Headers.Add("Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(userName + ":" + password)));






                    if (urlEncodedContent != null)
                    {
                        byte[] requestBodyBytes = UTF8Encoding.UTF8.GetBytes(urlEncodedContent);
                        webRequest.ContentLength = requestBodyBytes.Length;

                        Stream streamRequest = webRequest.GetRequestStream();
                        streamRequest.Write(requestBodyBytes, 0, requestBodyBytes.Length);
                        streamRequest.Close();

                    }

                    // As in the other workers, a non-success status throws here and enters the
                    // retry path.
                    webResponse = (HttpWebResponse)webRequest.GetResponse();

                    Stream s = webResponse.GetResponseStream();
                    Encoding enc = System.Text.Encoding.GetEncoding("utf-8");

                    StreamReader sr = new StreamReader(s, enc);

                    char[] buffRead = new char[256];
                    int bytesRead;

                    bytesRead = sr.Read(buffRead, 0, 256);

                    StringBuilder sb = new StringBuilder();

                    while (bytesRead > 0)
                    {
                        string strRead = new String(buffRead, 0, bytesRead);
                        sb.Append(strRead);
                        bytesRead = sr.Read(buffRead, 0, 256);

                    }
                    // Closing the reader releases the stream before the finally block closes the
                    // response.
                    sr.Close();

                    return sb.ToString();
                }
                catch (Exception ex)
                {

                    if (tryNumber < retryNumber)
                    {
                        // An error status's response is released before the next try.
                        if (ex is WebException && ((WebException)ex).Response != null)
                            ((WebException)ex).Response.Close();
                        System.Threading.Thread.Sleep(waitTime);
                    }
                    else
                    {
                        if (ex.Message == "The underlying connection was closed: An unexpected error occurred on a receive.")
                            throw new Exception("The underlying connection was closed: An unexpected error occurred on a receive. If ip phone Call Manager could be down.");
                        if (ex.Message == "The underlying connection was closed: Unable to connect to the remote server.")
                            throw new Exception("The underlying connection was closed: Unable to connect to the remote server. The web server cannot be accessed, could be down.");

                        throw;
                    }
                }
                finally
                {
                    if (webResponse != null)
                        webResponse.Close();
                }

            }


        }



        /// <summary>
        /// Posts a SOAP envelope with the given soapAction. A null contentType becomes text/xml
        /// with a UTF-8 charset.
        /// </summary>
        public static string httpPostSoapSAAapi(String url, String content, String soapAction, String contentType, String userName, String password, TimeSpan waitTime, int retryNumber)
        {
            return dotNetHttpSoapSAAapi("POST", url, content, soapAction, contentType, userName, password, waitTime, retryNumber);
        }

        /// <summary>
        /// Unlike the other workers, this one sends no manual Authorization header and leaves
        /// KeepAlive and Expect100Continue at their defaults. Credentials therefore go out only
        /// after the server challenges.
        /// </summary>
        public static string dotNetHttpSoapSAAapi(string method, string url, string urlEncodedContent, string soapAction, string contentType,
            string userName, string password, TimeSpan waitTime, int retryNumber)
        {


            ServicePointManager.CertificatePolicy = new TrustAllCertificatePolicy();

            HttpWebResponse webResponse = null;
            HttpWebRequest webRequest = null;
            int tryNumber = 0;


            while (true)
            {
                try
                {

                    tryNumber++;

                    webRequest = (HttpWebRequest)WebRequest.Create(url);
                    webRequest.Method = method;
                    webRequest.Credentials = new NetworkCredential(userName, password);

                    // The default is written back into the parameter and is reused by later
                    // attempts.
                    if (contentType == null)
                        contentType = "text/xml; charset=utf-8";
                    webRequest.ContentType = contentType;

					// The action is wrapped in double quotes, so a null soapAction yields an empty
					// quoted value.
					webRequest.Headers.Add("SOAPAction: \"" + soapAction + "\"");


                    if (urlEncodedContent != null)
                    {
                        byte[] requestBodyBytes = UTF8Encoding.UTF8.GetBytes(urlEncodedContent);
                        webRequest.ContentLength = requestBodyBytes.Length;

                        Stream streamRequest = webRequest.GetRequestStream();
                        streamRequest.Write(requestBodyBytes, 0, requestBodyBytes.Length);
                        streamRequest.Close();

                    }

                    // A non-success status throws WebException here, so SOAP fault replies take
                    // the retry path instead of being returned.
                    webResponse = (HttpWebResponse)webRequest.GetResponse();

                    Stream s = webResponse.GetResponseStream();
                    Encoding enc = System.Text.Encoding.GetEncoding("utf-8");

                    StreamReader sr = new StreamReader(s, enc);

                    char[] buffRead = new char[256];
                    int bytesRead;

                    bytesRead = sr.Read(buffRead, 0, 256);

                    StringBuilder sb = new StringBuilder();

                    while (bytesRead > 0)
                    {
                        string strRead = new String(buffRead, 0, bytesRead);
                        sb.Append(strRead);
                        bytesRead = sr.Read(buffRead, 0, 256);
                    }
                    sr.Close();

                    return sb.ToString();
                }
                catch (Exception ex)
                {
                    // Attempts are counted as in dotNetHttp.
                    if (tryNumber < retryNumber)
                    {
                        // An error status's response is released before the next try.
                        if (ex is WebException && ((WebException)ex).Response != null)
                            ((WebException)ex).Response.Close();
                        System.Threading.Thread.Sleep(waitTime);
                    }
                    else
                    {
                        // Only the connect-failure message is rewritten here. Every other
                        // exception, including a receive failure, is rethrown as it is.
                        if (ex.Message == "The underlying connection was closed: Unable to connect to the remote server.")
                            throw new Exception("The underlying connection was closed: Unable to connect to the remote server. The web server cannot be accessed, could be down.");

                        throw;
                    }
                }
                finally
                {
                    // Closes the response after a successful read and after every failed attempt.
                    if (webResponse != null)
                        webResponse.Close();
                }
            }
        }
    }
}
