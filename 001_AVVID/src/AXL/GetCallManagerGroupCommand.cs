using System;
using System.Collections;
using System.Xml;
using Shared.Setup;

namespace AVVID.AXL
{
	/// <summary>
	/// The ids (pkid) of the cluster's call managers, which a production license names.
	/// </summary>
	public class GetCallManagerGroupCommand : SQLQueryCommand
	{
		public GetCallManagerGroupCommand( AXLContext axlContext )
			: base( axlContext, "select pkid from callmanager" )
		{
		}

		public static string[] parseResponse( string response )
		{
			ArrayList ids = new ArrayList();
			foreach (XmlNode node in getRows(response))
				ids.Add( XmlUtils.getChildNodeInnerText( node, "pkid", "" ) );
			return (string[])ids.ToArray(typeof(string));
		}
	}
}
