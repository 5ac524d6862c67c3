using System;
using AVVID.CiscoXML;

namespace AVVID.PhoneControl
{
	public class PhoneUtils
	{
		/// <summary>
		/// Tells the phone to open url, on another thread; the outcome is counted in asyncResults.
		/// </summary>
		public static void sendURL( string url, string userName, string password, string phoneIpAddress, TimeSpan waitTime, int retryNumber, Shared.DataStructures.AsyncResults asyncResults )
		{
			new PostXMLCommand( phoneIpAddress, new CiscoIPPhoneExecute( phoneEncodeXML( url ) ).ToString(), userName, password, waitTime, retryNumber, asyncResults ).asyncSend();
		}

		/// <summary>
		/// Escapes the text for an element or attribute of the phone's XML.
		/// </summary>
		public static string phoneEncodeXML( string text )
		{
			return System.Security.SecurityElement.Escape( text );
		}
	}
}
