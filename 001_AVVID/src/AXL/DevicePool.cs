/*
 * Reads every device pool with its pkid, name and region: GetDevicePoolCommand's query has no
 * filter, and parseResponse maps each row of the answer to a DevicePool in row order.
 */
using System;
using System.Collections;
using System.Xml;
using Shared.Setup;

namespace AVVID.AXL
{
	public class DevicePool
	{
		public Guid pkid;
		public string name;
		public Guid fkRegion;

		public DevicePool(Guid pkid, string name, Guid fkRegion)
		{
			this.pkid = pkid;
			this.name = name;
			this.fkRegion = fkRegion;
		}
	}

	public class GetDevicePoolCommand : SQLQueryCommand
	{
		public GetDevicePoolCommand( AXLContext axlContext )
			: base( axlContext, "select pkid, name, fkregion from devicepool" )
		{
		}

		public static DevicePool[] parseResponse( string response, bool cm5 )
		{
			ArrayList pools = new ArrayList();
			foreach (XmlNode node in getRows(response))
			{
				// fkregion is kept as a Guid and read like pkid, with Guid.Empty passed as the
				// fallback.
				pools.Add( new DevicePool(
					XmlUtils.getChildNodeInnerGuid( node, "pkid", Guid.Empty ),
					XmlUtils.getChildNodeInnerText( node, "name", "" ),
					XmlUtils.getChildNodeInnerGuid( node, "fkregion", Guid.Empty ) ) );
			}
			return (DevicePool[])pools.ToArray(typeof(DevicePool));
		}
	}
}
