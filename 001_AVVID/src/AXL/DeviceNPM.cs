/*
 * Holds one row of the device-to-number-plan mapping and builds and parses the SQL query that
 * fetches such rows. GetDeviceNPMCommand sends a select over devicenumplanmap through its
 * SQLQueryCommand base, and parseResponse turns each row returned by getRows into a DeviceNPM.
 * EqualsDeviceNPM lets callers compare a fetched mapping with one they hold.
 */
using System;
using Shared.Logging;

namespace AVVID.AXL
{
	public class DeviceNPM
	{
		public Guid fkNumPlan = Guid.Empty;
		public Guid fkDevice = Guid.Empty;
		public int numPlanIndex = 0;
		public int ctiID = 0;
		public int ringSetting = 0;
		public string display = "";
		public string label = "";
		public Guid pkid = Guid.Empty;

		public DeviceNPM()
		{
		}

		public DeviceNPM(Guid id, Guid np, Guid d, int npi, int cti, int r, string disp, string l)
		{
			pkid = id;
			fkNumPlan = np;
			fkDevice = d;
			numPlanIndex = npi;
			ctiID = cti;
			ringSetting = r;
			display = disp;
			label = l;

		}
		/// <summary>
		/// Compares all eight fields, strings by value through ==. A null argument gives false
		/// rather than throwing.
		/// </summary>
		public bool EqualsDeviceNPM(DeviceNPM dev)
		{
			bool matches = false;
			if(dev != null)
			{
				matches = true;
				matches &= (this.pkid == dev.pkid);
				matches &= (this.fkNumPlan == dev.fkNumPlan);
				matches &= (this.fkDevice == dev.fkDevice);
				matches &= (this.numPlanIndex == dev.numPlanIndex);
				matches &= (this.ctiID == dev.ctiID);
				matches &= (this.ringSetting == dev.ringSetting);
				matches &= (this.display == dev.display);
				matches &= (this.label == dev.label);
							
			}
			return matches;
		}

	}
}

namespace AVVID.AXL
{
	/// <summary>
	/// The line appearances whose pkid starts with hexDigit, of one device unless fkDevice is
	/// empty. Version 4 keeps its GUIDs in upper case.
	/// </summary>
	public class GetDeviceNPMCommand : SQLQueryCommand
	{
		/// <summary>
		/// hexDigit becomes a LIKE prefix on pkid. With cm5 false, "a" is upper-cased and the
		/// filter reads like 'A%'. A non-empty fkDevice adds an exact device match in the Guid's
		/// default hyphenated form.
		/// </summary>
		public GetDeviceNPMCommand( AXLContext axlContext, string hexDigit, bool cm5, Guid fkDevice )
			: base( axlContext, "select pkid, fknumplan, fkdevice, numplanindex, ctiid, ringsetting, display, label from devicenumplanmap where pkid like '"
				+ (cm5 ? hexDigit : hexDigit.ToUpper()) + "%'" + (fkDevice == Guid.Empty ? "" : " and fkdevice = '" + fkDevice + "'") )
		{
		}

		/// <summary>
		/// Builds one DeviceNPM per row, in response order. A missing child element falls back to
		/// Guid.Empty, 0 or "" instead of failing.
		/// </summary>
		public static DeviceNPM[] parseResponse( string response, bool cm5 )
		{
			System.Collections.ArrayList maps = new System.Collections.ArrayList();
			foreach (System.Xml.XmlNode node in getRows(response))
			{
				maps.Add( new DeviceNPM(
					Shared.Setup.XmlUtils.getChildNodeInnerGuid( node, "pkid", Guid.Empty ),
					Shared.Setup.XmlUtils.getChildNodeInnerGuid( node, "fknumplan", Guid.Empty ),
					Shared.Setup.XmlUtils.getChildNodeInnerGuid( node, "fkdevice", Guid.Empty ),
					Shared.Setup.XmlUtils.getChildNodeInnerInt( node, "numplanindex", 0 ),
					Shared.Setup.XmlUtils.getChildNodeInnerInt( node, "ctiid", 0 ),
					Shared.Setup.XmlUtils.getChildNodeInnerInt( node, "ringsetting", 0 ),
					Shared.Setup.XmlUtils.getChildNodeInnerText( node, "display", "" ),
					Shared.Setup.XmlUtils.getChildNodeInnerText( node, "label", "" ) ) );
			}
			// The typed ToArray yields DeviceNPM[], which is empty when the response has no rows.
			return (DeviceNPM[])maps.ToArray(typeof(DeviceNPM));
		}
	}
}
