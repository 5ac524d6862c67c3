/*
 * Writes error text to the Windows event log under the application's product name, then to the
 * console. The overload that takes an exception first appends its source, message and stack trace.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;


namespace Shared.ErrorHandling
{
	[Obsolete]
	public class CLog
	{
		public static void write(String logText)
		{
			// Any exception is swallowed; a failure in the event log steps also skips the console
			// write.
			try
			{
				String sSource = Application.ProductName;

				if (!EventLog.SourceExists(sSource))
				{
					EventLog.CreateEventSource(sSource, "Application");
				}

				using (EventLog log = new EventLog())
				{
					log.Source = sSource;
					log.WriteEntry(logText, EventLogEntryType.Error);
				}
				Console.WriteLine(logText);
			}
			catch (Exception)
			{
			}
		}

      public static void write(String logText, Exception ex)
      {
         logText += "\n";

         logText = logText + "Source: " + ex.Source + "\n";
         logText = logText + "Message: " + ex.Message + "\n";
         logText = logText + "Stack: " + ex.StackTrace;

         write(logText);
      }
	}
}
