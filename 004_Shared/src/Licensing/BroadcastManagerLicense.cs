/*
 * Produces a default evaluation License for the application named by applicationName, allowing one
 * port on IP Telephony devices.
 */
using System;

namespace Shared.Licensing
{
    public class BroadcastManagerLicense
    {
        public const string applicationName = "Broadcast Manager";

        /// <summary>
        /// Public key names and device-type values, so other code can read these parameters back
        /// using the same strings.
        /// </summary>
        public const string PARAMETER_NAME_PORTS_COUNT = "portsCount";
        public const string PARAMETER_NAME_DEVICES_TYPE = "devicesType";

        public const string PARAMETER_VALUE_DEVICES_TYPE_IP_TELEPHONY = "IP Telephony";
        public const string PARAMETER_VALUE_DEVICES_TYPE_MODEMS = "Modems";

        public static License license
        {
            get
            {
                // Every read builds a fresh license with a new Guid ID; expiration and maximum
                // release date both fall 30 days after DateTime.Now, written as short dates in the
                // current culture.
                return new License(applicationName, new XMLParameter[]
            {
                new XMLParameter("License ID", "licenseID", Guid.NewGuid().ToString()),
                new XMLParameter("Date", "date", DateTime.Now.ToString()),
                new XMLParameter("Customer name", "customerName", ""),
                new XMLParameter("Type", "Type", "Evaluation"),
                new XMLParameter("Expiration date", "expirationDate", DateTime.Now.AddDays(30).ToShortDateString()),
                new XMLParameter("Ports count", PARAMETER_NAME_PORTS_COUNT, "1"),                
	            new XMLParameter("Devices Type", PARAMETER_NAME_DEVICES_TYPE, PARAMETER_VALUE_DEVICES_TYPE_IP_TELEPHONY),
                new XMLParameter("Major Application Version", "majorApplicationVersion", "1"),
                new XMLParameter("Max Application Release Date", "maxApplicationReleaseDate", DateTime.Now.AddDays(30).ToShortDateString())
            }
                );
            }
        }

    }
}
