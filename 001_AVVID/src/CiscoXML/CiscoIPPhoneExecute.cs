using System;

namespace AVVID.CiscoXML
{
	/// <summary>
	/// Tells a phone to open the url, as if its user had chosen it.
	/// </summary>
	public class CiscoIPPhoneExecute : CiscoIPUIXml
	{
		public string url ;

		public CiscoIPPhoneExecute( string url )
		{
			this.url = url ;
		}

		public override string ToString()
		{
			return String.Format( "<CiscoIPPhoneExecute><ExecuteItem URL=\"{0}\"/></CiscoIPPhoneExecute>", url ) ;
		}
	}
}
