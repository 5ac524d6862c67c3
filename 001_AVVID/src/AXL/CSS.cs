/*
 * Reads the cluster's calling search spaces: GetCSSCommand sends one executeSQLQuery over every
 * row of callingsearchspace, and parseResponse turns each returned row into a CSS holding its
 * pkid, name and description.
 */
using System;
using System.Collections;
using System.Xml;
using Shared.Setup;

namespace AVVID.AXL
{
	/// <summary>
	/// A calling search space.
	/// </summary>
	public class CSS
	{
		public Guid pkid;
		public string name;
		public string description;

		public CSS(Guid pkid, string name, string description)
		{
			this.pkid = pkid;
			this.name = name;
			this.description = description;
		}
	}

	public class GetCSSCommand : SQLQueryCommand
	{
		public GetCSSCommand( AXLContext axlContext )
			: base( axlContext, "select pkid, name, description from callingsearchspace" )
		{
		}

		public static CSS[] parseResponse( string response )
		{
			ArrayList csss = new ArrayList();
			foreach (XmlNode node in getRows(response))
			{
				csss.Add( new CSS(
					XmlUtils.getChildNodeInnerGuid( node, "pkid", Guid.Empty ),
					XmlUtils.getChildNodeInnerText( node, "name", "" ),
					XmlUtils.getChildNodeInnerText( node, "description", "" ) ) );
			}
			// ToArray with the element type gives a typed CSS array, empty when the answer has no
			// rows.
			return (CSS[])csss.ToArray(typeof(CSS));
		}
	}
}
