/*
 * Builds the default evaluation licence for CallAlert. It has a 30-day term, a phone count of
 * 30000, and blank customer, MAC address, Call Manager ID and maintenance contract values.
 */
using System;

namespace Shared.Licensing
{
	public class CallAlertLicense
	{
		public const string applicationName = "CallAlert";
		
		public static License license
		{
			get
			{
				// Each read builds a new License, so the licence ID is a fresh random GUID. The
				// dates come from the clock at that moment, in the current culture's format, and
				// expiration and maintenance end are today plus 30 days.
				return new License(applicationName,
					new XMLParameter("License ID", "licenseID", System.Guid.NewGuid().ToString()),
					new XMLParameter("Date", "date", System.DateTime.Now.ToString()),
					new XMLParameter("Customer name", "customerName", ""),
					new XMLParameter("Type", "Type", "Evaluation"),
					new XMLParameter("Expiration date", "expirationDate", System.DateTime.Now.AddDays(30).ToShortDateString()),
					new XMLParameter("Phones count", "phoneCount", "30000"),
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
