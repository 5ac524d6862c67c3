/*
 * Builds the AXL doDeviceReset request body for one device as indented XML text, picking the
 * element form from the context's CUCM version flag when ToString is called.
 */
using System;

namespace AVVID.AXL
{
	public class DoDeviceResetCommand : AXLCommand
	{
		private string deviceName_;
		private bool isHardReset_;

		/// <summary>
		/// Only stores the arguments, so the context's version flag is read when ToString runs.
		/// </summary>
		public DoDeviceResetCommand( AXLContext axlContext, string deviceName, bool isHardReset )
		{
			axlContext_  = axlContext;

			deviceName_ = deviceName;
			isHardReset_ = isHardReset;
		}
		
		override public string ToString()
		{
			System.IO.StringWriter sw = new System.IO.StringWriter();
			System.Xml.XmlTextWriter textSerializer = new System.Xml.XmlTextWriter(sw);
			textSerializer.Formatting = System.Xml.Formatting.Indented;
			textSerializer.QuoteChar = '\'';
			
			// Version 10 or later gets a bare ns-prefixed element; older servers get the axl
			// prefix with its namespace, schema location and XRequest type attributes.
			if( axlContext_.cucm10OrGreater_ )
			{
				textSerializer.WriteStartElement( "ns:doDeviceReset" );
			}
			else
			{
				textSerializer.WriteStartElement( "axl:doDeviceReset" );
				textSerializer.WriteAttributeString( "xmlns:axl", "http://www.cisco.com/AXL/1.0" );
				textSerializer.WriteAttributeString( "xsi:schemaLocation", "http://www.cisco.com/AXL/1.0 http://gkar.cisco.com/schema/axlsoap.xsd" );
				textSerializer.WriteAttributeString( "xsi:type", "XRequest" );					
			}
			textSerializer.WriteAttributeString( "sequence", "1234" );

			textSerializer.WriteStartElement( "deviceName" ); textSerializer.WriteName( deviceName_ ); textSerializer.WriteEndElement();
			// bool.ToString gives True or False, which is lowered to true or false for the XML
			// text.
			textSerializer.WriteStartElement( "isHardReset" ); textSerializer.WriteName( isHardReset_.ToString().ToLower() ); textSerializer.WriteEndElement();

			textSerializer.WriteEndElement();

			return sw.ToString();
		}	
	}
}
