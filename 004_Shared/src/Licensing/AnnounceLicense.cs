/*
 * Produces a default evaluation License for the application named by applicationName, with
 * customer, MAC address and call manager left empty and a phone count of 100000.
 */
using System;

namespace Shared.Licensing
{
    public class AnnounceLicense
    {
        public const string applicationName = "SA-Announce";

        public static License license
        {
            get
            {
                // Each read of license builds a new object with a new Guid ID and dates taken from
                // DateTime.Now, so expiration and maintenance end fall 30 days after the read and
                // two reads never share an ID.
                return new License(applicationName, new XMLParameter[]
            {
                new XMLParameter("License ID", "licenseID", Guid.NewGuid().ToString()),
                new XMLParameter("Date", "date", DateTime.Now.ToString()),
                new XMLParameter("Customer name", "customerName", ""),
                new XMLParameter("Type", "Type", "Evaluation"),
                new XMLParameter("Expiration date", "expirationDate", DateTime.Now.AddDays(30).ToShortDateString()),
                new XMLParameter("Phones count", "phoneCount", "100000"),
                new XMLParameter("MAC Address", "macAddress", ""),
                new XMLParameter("Call Manager ID", "callManagerID", ""),
                new XMLParameter("Maintenance contract", "maintenanceContract", ""),
                new XMLParameter("Maintenance start date", "maintenanceStartDate", DateTime.Now.ToShortDateString()),
                new XMLParameter("Maintenance end date", "maintenanceEndDate",DateTime.Now.AddDays(30).ToShortDateString()),
                new XMLParameter("Major Application Version", "majorApplicationVersion", "2") // Announce V2
            }
                );
            }
        }
    }
}
