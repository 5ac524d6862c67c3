/*
 * Builds the default evaluation licence for "SA-Inform", with a 30-day term. It has no phone count
 * entry, and its MAC address and Call Manager ID are blank.
 */
using System;

namespace Shared.Licensing
{
	public class SAInformLicense
	{
		public const string applicationName = "SA-Inform";
		
		public static License license
		{
			get
			{
				// Each read gives a fresh License with a new random licence ID and dates from the
				// current clock. For a read on day N, expiration and maintenance end both fall on
				// day N+30.
				return new License(applicationName,
					new XMLParameter("License ID", "licenseID", System.Guid.NewGuid().ToString()),
					new XMLParameter("Date", "date", System.DateTime.Now.ToString()),
					new XMLParameter("Customer name", "customerName", ""),
					new XMLParameter("Type", "Type", "Evaluation"),
					new XMLParameter("Expiration date", "expirationDate", System.DateTime.Now.AddDays(30).ToShortDateString()),
					new XMLParameter("MAC Address", "macAddress", ""),
					new XMLParameter("Call Manager ID", "callManagerID", ""),
					new XMLParameter("Maintenance contract", "maintenanceContract", ""),
					new XMLParameter("Maintenance start date", "maintenanceStartDate", System.DateTime.Now.ToShortDateString()),
					new XMLParameter("Maintenance end date", "maintenanceEndDate", System.DateTime.Now.AddDays(30).ToShortDateString()),
					new XMLParameter("Major Application Version", "majorApplicationVersion", "1"));
			}
		}
	}
}
