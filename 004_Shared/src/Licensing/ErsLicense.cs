/*
 * Produces a default 30-day evaluation License for the application named by applicationName, with
 * an empty customer name and a phone count of 100000; each read of license yields a new Guid ID
 * and fresh dates.
 */
using System;

namespace Shared.Licensing
{
    public class ErsLicense
    {
        public const string applicationName = "SA-ERS";

        public static License license
        {
            get
            {
                return new License(applicationName, new XMLParameter[]
            {
                new XMLParameter("License ID", "licenseID", Guid.NewGuid().ToString()),
                new XMLParameter("Date", "date", DateTime.Now.ToString()),
                new XMLParameter("Customer name", "customerName", ""),
                new XMLParameter("Type", "Type", "Evaluation"),
                new XMLParameter("Expiration date", "expirationDate", DateTime.Now.AddDays(30).ToShortDateString()),
                new XMLParameter("Phones count", "phoneCount", "100000")
            }
                );
            }
        }
    }
}
