/*
 * Wraps one SQL statement as an AXL executeSQLQuery body and reads the rows of its answer.
 * ToString writes the body that goes inside the SOAP envelope, and subclasses call getRows from
 * their parseResponse.
 */
using System;
using System.IO;
using System.Xml;

namespace AVVID.AXL
{
	/// <summary>
	/// An AXL executeSQLQuery, written as GetLocationCommand writes it; the answer's rows are
	/// read from //return/row, one child element a column.
	/// </summary>
	public class SQLQueryCommand : AXLCommand
	{
		private string sql_;

		public SQLQueryCommand( AXLContext axlContext, string sql )
		{
			this.axlContext_ = axlContext;
			sql_ = sql;
		}

		public override string ToString()
		{
			StringWriter s = new StringWriter();
			XmlTextWriter x = new XmlTextWriter(s);
			x.Formatting = Formatting.Indented;
			x.QuoteChar = '\'';

			// From CUCM 10 the element takes the ns prefix that SOAPMessage declares; before that
			// it declares the axl namespace itself.
			if(this.axlContext_.cucm10OrGreater_)
			{
				x.WriteStartElement("ns:executeSQLQuery");
			}
			else
			{
				x.WriteStartElement("axl:executeSQLQuery");
				x.WriteAttributeString("xmlns:axl", "http://www.cisco.com/AXL/1.0");
				x.WriteAttributeString("xsi:schemaLocation", "http://www.cisco.com/AXL/1.0 http://gkar.cisco.com/schema/axlsoap.xsd");
				x.WriteAttributeString("xsi:type", "XRequest");
			}
			x.WriteAttributeString( "sequence", "1234" ) ;
			x.WriteStartElement( "sql" ) ;
			// The SQL goes in raw, without XML escaping.
			x.WriteRaw( sql_ );
			x.WriteEndElement();
			x.WriteEndElement();
			return s.ToString();
		}

		protected static XmlNodeList getRows( string response )
		{
			XmlDocument doc = new XmlDocument() ;
			doc.XmlResolver = null ;
			doc.Load( new StringReader(response) ) ;
			return doc.SelectNodes("//return/row") ;
		}
	}
}
