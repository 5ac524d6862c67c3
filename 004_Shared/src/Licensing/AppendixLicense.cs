/*
 * Builds a thirty-day evaluation license for the application name, with a fresh license ID,
 * today's dates, empty customer and machine fields and major version 1.
 */
namespace Shared.Licensing
{
    using System;

		public class AppendixLicense
		{
      public const string applicationName = "App-Pendix";

      /// <summary>
      /// Each read builds new values, so two reads give different license IDs and may give
      /// different dates.
      /// </summary>
      public static License license
      {
        get
        {
          string applicationName = AppendixLicense.applicationName;
          // The dates are formatted with the current culture, so the strings depend on the
          // machine's settings.
          XMLParameter[] otherLicenseParameters = new XMLParameter[] 
          {
            new XMLParameter("License ID", "licenseID", Guid.NewGuid().ToString()),
            new XMLParameter("Date", "date", DateTime.Now.ToString()),
            new XMLParameter("Customer name", "customerName", ""),
            new XMLParameter("Type", "Type", "Evaluation"),
            new XMLParameter("Expiration date", "expirationDate", DateTime.Now.AddDays(30).ToShortDateString()),

            new XMLParameter("MAC Address", "macAddress", ""),
            new XMLParameter("Call Manager ID", "callManagerID", ""),

            new XMLParameter("Maintenance contract", "maintenanceContract", ""),
            new XMLParameter("Maintenance start date", "maintenanceStartDate", DateTime.Now.ToShortDateString()),
            new XMLParameter("Maintenance end date", "maintenanceEndDate", DateTime.Now.AddDays(30).ToShortDateString()),

            new XMLParameter("Major Application Version", "majorApplicationVersion", "1") };
          return new License(applicationName, otherLicenseParameters);
        }
      }
		}
}
