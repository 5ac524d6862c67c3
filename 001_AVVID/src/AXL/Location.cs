/*
 * Models a call manager location as pkid and name, and fetches all of them with an executeSQLQuery
 * request. GetLocationCommand.ToString writes the request XML from its stored AXLContext, and
 * parseResponse reads every returned row back into Location objects.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using Shared.Setup;

namespace AVVID.AXL
{
	public class Location
	{
		public Guid pkid = Guid.Empty;
		public string name = "";

		public Location()
		{
		}

		public Location( Guid id, string n)
		{
			this.pkid = id;
			this.name = n;
		}

	}



	public class GetLocationCommand : AXLCommand
	{
		private string name_ = null;

		public GetLocationCommand( AXLContext axlContext ) 
		{
			this.axlContext_ = axlContext;
		}
	
		public override string ToString()
		{
			System.IO.StringWriter s = new System.IO.StringWriter();

			System.Xml.XmlTextWriter x = new System.Xml.XmlTextWriter(s);
			
			x.Formatting = Formatting.Indented;
			// Attribute values are written inside single quotes instead of double quotes.
			x.QuoteChar = '\'';

            // The context flag picks the request element. For version 10 or later the element
            // takes the ns: prefix and no namespace attributes here. Otherwise it takes axl: and
            // declares the AXL namespace, schema location and type inline.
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
			// WriteRaw puts the SQL into the element unescaped.
			x.WriteRaw("select pkid, name from Location");
			x.WriteEndElement();
			// Closes sql and then the request element. No XML declaration is written, so the
			// result is a bare fragment.
			x.WriteEndElement();
			return s.ToString();
		}
	
		public static Location[] parseResponse( string response, bool cm5 )
		{
			ArrayList locs = new ArrayList() ;

			XmlDocument doc = new XmlDocument() ;
			// With no resolver, Load does not fetch any external DTD or entity that the response
			// refers to.
			doc.XmlResolver = null ;
			doc.Load( new StringReader(response) ) ;

			// Matches row elements under a return element at any depth. A response with no rows
			// gives an empty array.
			XmlNodeList nodelist = doc.SelectNodes("//return/row") ;
			foreach (XmlNode node in nodelist)
			{
				Location l = new Location();
				if(cm5)
				{
					l.pkid  =  XmlUtils.getChildNodeInnerGuid( node, "pkid", Guid.Empty) ;
					l.name  = XmlUtils.getChildNodeInnerText( node, "name", "") ;
				}
				else
				{
					l.pkid  =  XmlUtils.getChildNodeInnerGuid( node, "pkid", Guid.Empty) ;
					l.name  = XmlUtils.getChildNodeInnerText( node, "name", "") ;
				}
				locs.Add( l ) ;
			}
            return (Location[])locs.ToArray(typeof(Location));
		}
	}
}
