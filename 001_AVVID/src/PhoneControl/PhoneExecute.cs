using System;

namespace AVVID.PhoneControl
{
	/// <summary>
	/// Posts XML to a phone's /CGI/Execute as the form field XML, with Basic authentication.
	/// </summary>
	public class PhoneExecute
	{
		/// <summary>
		/// Returns the phone's reply (a CiscoIPPhoneResponse or CiscoIPPhoneError); a phone that
		/// can't be reached throws after the retries.
		/// </summary>
		public static string postXML( string phoneIpAddress, string xml, string userName, string password, TimeSpan waitTime, int retryNumber )
		{
			return Shared.Net.Http.httpPostCME( "http://" + phoneIpAddress + "/CGI/Execute", xml, null, userName, password, waitTime, retryNumber );
		}
	}
}
