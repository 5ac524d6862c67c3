/*
 * Reads extension mobility log-in rows and compares them. GetEMDCommand selects the rows whose
 * pkid begins with one given hex digit, optionally narrowed to a single device; parseResponse maps
 * each returned row to an EMD, and EqualsEMD compares two readings field by field.
 */
using System;
using System.Collections;
using System.Xml;
using Shared.Setup;

namespace AVVID.AXL
{
	/// <summary>
	/// An extension mobility log-in: the profile logged in on a device, and since when.
	/// </summary>
	public class EMD
	{
		public Guid pkid;
		public Guid fkDevice;
		public Guid fkDevice_CurrentLoginProfile;
		public int loginTime;

		public EMD(Guid pkid, Guid fkDevice, Guid fkDevice_CurrentLoginProfile, int loginTime)
		{
			this.pkid = pkid;
			this.fkDevice = fkDevice;
			this.fkDevice_CurrentLoginProfile = fkDevice_CurrentLoginProfile;
			this.loginTime = loginTime;
		}

		/// <summary>
		/// True only when emd is not null and pkid, device, profile and loginTime all match, so a
		/// later log-in of the same profile on the same device no longer matches.
		/// </summary>
		public bool EqualsEMD(EMD emd)
		{
			bool matches = false;
			if(emd != null)
			{
				matches = true;
				matches &= (this.pkid == emd.pkid);
				matches &= (this.fkDevice == emd.fkDevice);
				matches &= (this.fkDevice_CurrentLoginProfile == emd.fkDevice_CurrentLoginProfile);
				matches &= (this.loginTime == emd.loginTime);
			}
			return matches;
		}
	}

	/// <summary>
	/// The log-ins whose pkid starts with hexDigit, of one device unless fkDevice is empty.
	/// </summary>
	public class GetEMDCommand : SQLQueryCommand
	{
		/// <summary>
		/// hexDigit "a" with a device gives where pkid like 'a%' and fkdevice = '&lt;device
		/// guid&gt;', the Guid written in its default hyphenated form.
		/// </summary>
		public GetEMDCommand( AXLContext axlContext, string hexDigit, Guid fkDevice )
			: base( axlContext, "select pkid, fkdevice, fkdevice_currentloginprofile, logintime from extensionmobilitydynamic where pkid like '" + hexDigit + "%'"
				+ (fkDevice == Guid.Empty ? "" : " and fkdevice = '" + fkDevice + "'") )
		{
		}

		public static EMD[] parseResponse( string response )
		{
			ArrayList emds = new ArrayList();
			foreach (XmlNode node in getRows(response))
			{
				emds.Add( new EMD(
					XmlUtils.getChildNodeInnerGuid( node, "pkid", Guid.Empty ),
					XmlUtils.getChildNodeInnerGuid( node, "fkdevice", Guid.Empty ),
					XmlUtils.getChildNodeInnerGuid( node, "fkdevice_currentloginprofile", Guid.Empty ),
					XmlUtils.getChildNodeInnerInt( node, "logintime", 0 ) ) );
			}
			return (EMD[])emds.ToArray(typeof(EMD));
		}
	}
}
