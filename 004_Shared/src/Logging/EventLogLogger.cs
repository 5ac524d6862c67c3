/*
 * Writes log entries to the Windows Application event log under a source named after the
 * application, registering that source on construction if it is missing.
 */
using System;
using System.Diagnostics;

namespace Shared.Logging {

	public class EventLogLogger : Logger {
		public EventLog eventLog;

		protected internal override bool DoLog(LogEntry aLogEntry) {
			// Debug, Info and Status map to Information, Warning to Warning, and Error, Critical
			// and Fatal to Error.
			EventLogEntryType eventEntryType = (aLogEntry.Severity < LogSeverity.Warning) ? EventLogEntryType.Information :	(aLogEntry.Severity == LogSeverity.Warning ? EventLogEntryType.Warning : EventLogEntryType.Error);
			
			try {
				eventLog.WriteEntry(Formatter.AsString(aLogEntry), eventEntryType);
			}
			catch (System.Exception ex) {
				Trace.WriteLine(string.Format("ERROR : Shared.Logging.EventLogLogger.DoLog : {0} Event hive={1} LogEntry={2}", ex.Message, eventLog.Source, aLogEntry.Message));
				// A failed write is traced and reported as false instead of thrown.
				return false;
			}
			return true;
		}

		public EventLogLogger(string applicationName) {
			eventLog = new EventLog();
			if (!EventLog.SourceExists(applicationName))
                EventLog.CreateEventSource(applicationName, "Application");
			eventLog.Source = applicationName;
		}

		protected override LogEntryFormatter GetDefaultFormatter() {
			return new LogEntryMessageOnlyFormatter();
		}
	}
	
}
