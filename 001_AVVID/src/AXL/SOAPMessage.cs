using System;

namespace AVVID.AXL
{
	/// <summary>
	/// The SOAP envelope an AXL request body is sent in. It declares the xsi and xsd prefixes the
	/// bodies use, and from CUCM 10 on the ns prefix of the AXL schema of axlVersion.
	/// </summary>
	public class SOAPMessage
	{
		public const string ENVELOPE_START = "<?xml version=\"1.0\" encoding=\"utf-8\"?><SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" " +
			"xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"";
		public const string ENVELOPE_END = "</SOAP-ENV:Body></SOAP-ENV:Envelope>";

		private string body_;
		private bool cucm10OrGreater_;
		private string axlVersion_;

		public SOAPMessage(string body, bool cucm10OrGreater, string axlVersion)
		{
			body_ = body;
			cucm10OrGreater_ = cucm10OrGreater;
			axlVersion_ = axlVersion;
		}

		public override string ToString()
		{
			string ns = cucm10OrGreater_ ? " xmlns:ns=\"http://www.cisco.com/AXL/API/" + axlVersion_ + "\"" : "";
			return ENVELOPE_START + ns + "><SOAP-ENV:Body>" + body_ + ENVELOPE_END;
		}
	}

	/// <summary>
	/// The SOAP envelope of a RIS request: it also declares the RIS (tns) and SOAP encoding
	/// (soapenc) prefixes.
	/// </summary>
	public class SOAPMessageRIS
	{
		private string body_;

		public SOAPMessageRIS(string body)
		{
			body_ = body;
		}

		public override string ToString()
		{
			return SOAPMessage.ENVELOPE_START + " xmlns:tns=\"http://schemas.cisco.com/ast/soap/\" xmlns:soapenc=\"http://schemas.xmlsoap.org/soap/encoding/\"><SOAP-ENV:Body>" + body_ + SOAPMessage.ENVELOPE_END;
		}
	}
}
