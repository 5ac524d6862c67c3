/*
 * Reads device rows from the call manager and compares them field by field. GetDeviceCommand
 * builds one executeSQLQuery for a slice of the device table, and parseResponse turns each row of
 * its answer into a Device. EqualsDevice compares two Device objects field by field, so two
 * readings of the same row can be told apart.
 */
using System;
using System.Collections;
using System.Xml;
using Shared.Setup;

namespace AVVID.AXL
{
	public class Device
	{
		public Guid pkid;
		public Guid fkCallingSearchSpace;
		public Guid fkDevicePool;
		public int tkModel;
		public int tkclass;
		public int ctiID;
		public string name;
		public string description;
		public Guid fkLocation;
		public Guid ikDevice_DefaultProfile;

		public Device(Guid pkid, Guid fkCallingSearchSpace, Guid fkDevicePool, int tkModel, int tkclass, int ctiID, string name, string description, Guid fkLocation, Guid ikDevice_DefaultProfile)
		{
			this.pkid = pkid;
			this.fkCallingSearchSpace = fkCallingSearchSpace;
			this.fkDevicePool = fkDevicePool;
			this.tkModel = tkModel;
			this.tkclass = tkclass;
			this.ctiID = ctiID;
			this.name = name;
			this.description = description;
			this.fkLocation = fkLocation;
			this.ikDevice_DefaultProfile = ikDevice_DefaultProfile;
		}

		/// <summary>
		/// True only when dev is not null and all ten fields are equal; strings compare by value
		/// and case, so two devices that differ only in a description of "Lobby" against "lobby" do
		/// not match.
		/// </summary>
		public bool EqualsDevice(Device dev)
		{
			bool matches = false;
			if(dev != null)
			{
				matches = true;
				matches &= (this.pkid == dev.pkid);
				matches &= (this.fkCallingSearchSpace == dev.fkCallingSearchSpace);
				matches &= (this.fkDevicePool == dev.fkDevicePool);
				matches &= (this.tkModel == dev.tkModel);
				matches &= (this.tkclass == dev.tkclass);
				matches &= (this.ctiID == dev.ctiID);
				matches &= (this.name == dev.name);
				matches &= (this.description == dev.description);
				matches &= (this.fkLocation == dev.fkLocation);
				matches &= (this.ikDevice_DefaultProfile == dev.ikDevice_DefaultProfile);
			}
			return matches;
		}
	}

	/// <summary>
	/// The devices whose name is SEP followed by firstChar (one hex digit), or with "16" the
	/// devices whose name doesn't start with SEP, so 17 commands cover every device.
	/// </summary>
	public class GetDeviceCommand : SQLQueryCommand
	{
		/// <summary>
		/// The name filter is built from firstChar: "3" gives where name like 'SEP3%', while "16"
		/// gives where name not like 'SEP%'.
		/// </summary>
		public GetDeviceCommand( AXLContext axlContext, string firstChar )
			: base( axlContext, "select pkid, fkcallingsearchspace, fkdevicepool, tkmodel, tkclass, ctiid, name, description, fklocation, ikdevice_defaultprofile from device where "
				+ (firstChar == "16" ? "name not like 'SEP%'" : "name like 'SEP" + firstChar + "%'") )
		{
		}

		public static Device[] parseResponse( string response, bool cm5 )
		{
			ArrayList devices = new ArrayList();
			foreach (XmlNode node in getRows(response))
			{
				// Each column is read by its lower-case name, with Guid.Empty, 0 or the empty
				// string passed as its fallback.
				devices.Add( new Device(
					XmlUtils.getChildNodeInnerGuid( node, "pkid", Guid.Empty ),
					XmlUtils.getChildNodeInnerGuid( node, "fkcallingsearchspace", Guid.Empty ),
					XmlUtils.getChildNodeInnerGuid( node, "fkdevicepool", Guid.Empty ),
					XmlUtils.getChildNodeInnerInt( node, "tkmodel", 0 ),
					XmlUtils.getChildNodeInnerInt( node, "tkclass", 0 ),
					XmlUtils.getChildNodeInnerInt( node, "ctiid", 0 ),
					XmlUtils.getChildNodeInnerText( node, "name", "" ),
					XmlUtils.getChildNodeInnerText( node, "description", "" ),
					XmlUtils.getChildNodeInnerGuid( node, "fklocation", Guid.Empty ),
					XmlUtils.getChildNodeInnerGuid( node, "ikdevice_defaultprofile", Guid.Empty ) ) );
			}
			// An answer with no rows gives an empty array.
			return (Device[])devices.ToArray(typeof(Device));
		}
	}
}
