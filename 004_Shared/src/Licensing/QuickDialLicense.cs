/*
 * Builds a new evaluation License for applicationName, filling each XMLParameter from a fresh GUID
 * and the current local time.
 */
using System;

namespace Shared.Licensing
{
    public class QuickDialLicense
    {
        public const string applicationName = "QuickDial";

        /// <summary>
        /// Every read builds a new object, so the license ID and the dates differ between reads.
        /// Expiration and maintenance end fall 30 days after today.
        /// </summary>
        public static License license
        {
            get
            {
                return new License(applicationName,
                new XMLParameter("License ID", "licenseID", Guid.NewGuid().ToString()),
                new XMLParameter("Date", "date", DateTime.Now.ToString()),
                new XMLParameter("Customer name", "customerName", ""),
                new XMLParameter("Type", "Type", "Evaluation"),
                new XMLParameter("Expiration date", "expirationDate", DateTime.Now.AddDays(30).ToShortDateString()),
                new XMLParameter("Maintenance contract", "maintenanceContract", ""),
                new XMLParameter("Maintenance start date", "maintenanceStartDate", DateTime.Now.ToShortDateString()),
                new XMLParameter("Maintenance end date", "maintenanceEndDate", DateTime.Now.AddDays(30).ToShortDateString()),
                new XMLParameter("Major Application Version", "majorApplicationVersion", "1")
                );
            }
        }    
        
    }
}
