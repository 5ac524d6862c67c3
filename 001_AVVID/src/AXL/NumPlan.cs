/*
 * Reads directory numbers and route patterns from numplan, one leading character at a time, and
 * compares two readings of a row. GetNumPlanCommand builds the filtered query, and parseResponse
 * maps each returned row to a NumPlan.
 */
using System;
using System.Collections;
using System.Xml;
using Shared.Setup;

namespace AVVID.AXL
{
	public class NumPlan
	{
		public Guid pkid;
		public Guid fkRoutePartition;
		public string dNOrPattern;
		public string description;

		public NumPlan(Guid pkid, Guid fkRoutePartition, string dNOrPattern, string description)
		{
			this.pkid = pkid;
			this.fkRoutePartition = fkRoutePartition;
			this.dNOrPattern = dNOrPattern;
			this.description = description;
		}

		/// <summary>
		/// True only when np is not null and pkid, partition, pattern and description are all
		/// equal; the strings compare by value.
		/// </summary>
		public bool EqualsNumPlan(NumPlan np)
		{
			bool matches = false;
			if(np != null)
			{
				matches = true;
				matches &= (this.pkid == np.pkid);
				matches &= (this.fkRoutePartition == np.fkRoutePartition);
				matches &= (this.dNOrPattern == np.dNOrPattern);
				matches &= (this.description == np.description);
			}
			return matches;
		}
	}

	/// <summary>
	/// The numbers and patterns that start with firstChar (a digit, * or #).
	/// </summary>
	public class GetNumPlanCommand : SQLQueryCommand
	{
		/// <summary>
		/// firstChar "*" gives where dnorpattern like '*%'; the character is placed inside the
		/// quoted pattern exactly as given.
		/// </summary>
		public GetNumPlanCommand( AXLContext axlContext, string firstChar )
			: base( axlContext, "select pkid, fkroutepartition, dnorpattern, description from numplan where dnorpattern like '" + firstChar + "%'" )
		{
		}

		public static NumPlan[] parseResponse( string response, bool cm5 )
		{
			ArrayList numPlans = new ArrayList();
			foreach (XmlNode node in getRows(response))
			{
				numPlans.Add( new NumPlan(
					XmlUtils.getChildNodeInnerGuid( node, "pkid", Guid.Empty ),
					XmlUtils.getChildNodeInnerGuid( node, "fkroutepartition", Guid.Empty ),
					XmlUtils.getChildNodeInnerText( node, "dnorpattern", "" ),
					XmlUtils.getChildNodeInnerText( node, "description", "" ) ) );
			}
			return (NumPlan[])numPlans.ToArray(typeof(NumPlan));
		}
	}
}
