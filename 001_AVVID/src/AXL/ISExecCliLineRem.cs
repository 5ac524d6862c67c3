/*
 * AXL command that asks the server to run one CLI line removing the ephone-dn for extId; ToString
 * builds the request body and the inherited send posts it.
 */
using System.Xml;
using System.IO;


namespace AVVID.AXL
{
	public class ISExecCliLineRem : AXLCommand
	{
		private int extId_;
		public ISExecCliLineRem(AXLContext axlContext, int extId)
		{
			axlContext_ = axlContext;
			extId_ = extId;
		}
		//Overrides
		public override string ToString()
		{
			StringWriter s = new StringWriter();
			XmlTextWriter axl = new XmlTextWriter(s);
			axl.Formatting = Formatting.None;
			axl.WriteStartElement("axl");
			axl.WriteAttributeString("xsi:type","request");
			axl.WriteAttributeString("xmlns","http://www.cisco.com/AXL/1.0");
			axl.WriteAttributeString("xsi:schemaLocation", "http://www.cisco.com/AXL/1.0 http://gkar.cisco.com/schema/axlsoap.xsd");
			axl.WriteStartElement("request");
			axl.WriteAttributeString("xsi:type","ISexecCLI");
	
			axl.WriteStartElement("ISexecCLI");
			axl.WriteStartElement("CLI");
			// Written raw, so the text goes in without escaping; extId 1234 yields the line no
			// ephone-dn 1234.
			axl.WriteRaw("no ephone-dn " + extId_ );
			axl.WriteEndElement();
			axl.WriteEndElement();
			axl.WriteEndElement();
			axl.WriteEndElement();

			
			return s.ToString();
		}
		public override string send()
		{
			return base.send();
		}
	}
}
