/*
 * Builds the default evaluation licence for "SA-Phone Inventory". It has a 30-day term and a phone
 * count of 100000, and it has no MAC address or Call Manager ID entries.
 */
using System;

namespace Shared.Licensing
{
	public class PhoneInventoryLicense
	{
		public const string applicationName = "SA-Phone Inventory";
		
		public static License license
		{
			get
			{
				// Every read creates a new License with a new GUID and with dates from the current
				// clock, so two reads differ at least in their licence ID.
				return new License(applicationName,
					new XMLParameter("License ID", "licenseID", System.Guid.NewGuid().ToString()),
					new XMLParameter("Date", "date", System.DateTime.Now.ToString()),
					new XMLParameter("Customer name", "customerName", ""),
					new XMLParameter("Type", "Type", "Evaluation"),
					new XMLParameter("Expiration date", "expirationDate", System.DateTime.Now.AddDays(30).ToShortDateString()),
					new XMLParameter("Phones count", "phoneCount", "100000"),
					new XMLParameter("Maintenance contract", "maintenanceContract", ""),
					new XMLParameter("Maintenance start date", "maintenanceStartDate", System.DateTime.Now.ToShortDateString()),
					new XMLParameter("Maintenance end date", "maintenanceEndDate", System.DateTime.Now.AddDays(30).ToShortDateString()),
					new XMLParameter("Major Application Version", "majorApplicationVersion", "1"));
			}
		}
	}
}
