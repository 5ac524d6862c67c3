using System;

namespace Shared.Logging {
	/// <summary>
	/// Base of the loggers. An entry below SeverityThreshold is dropped; the rest are formatted and
	/// written by WriteToLog, which does nothing here, so the base logger discards what it is given.
	/// </summary>
	public class Logger {
		private string _application;
		private LogSeverity _severityThreshold = LogSeverity.Debug;
		private LogEntryFormatter _formatter;

		public string Application {
			get {return _application;}
			set {_application = value;}
		}

		public LogSeverity SeverityThreshold {
			get {return _severityThreshold;}
			set {_severityThreshold = value;}
		}

		protected LogEntryFormatter Formatter {
			get {
				if (_formatter == null)
					_formatter = GetDefaultFormatter();
				return _formatter;
			}
		}

		/// <summary>
		/// Application, category, severity, date and message, as LogEntry.ToString gives them.
		/// </summary>
		protected virtual LogEntryFormatter GetDefaultFormatter() {
			return new LogEntryToStringFormatter();
		}

		protected internal virtual bool DoLog(LogEntry aLogEntry) {
			return WriteToLog(Formatter.AsString(aLogEntry));
		}

		protected virtual bool WriteToLog(string s) {
			return true;
		}

		public bool Log(LogSeverity aSeverity, string aMessage) {
			if (aSeverity < SeverityThreshold)
				return true;
			return DoLog(new LogEntry(aSeverity, Application, null, aMessage));
		}

		public bool LogDebug(string aMessage) {
			return Log(LogSeverity.Debug, aMessage);
		}

		public bool LogInfo(string aMessage) {
			return Log(LogSeverity.Info, aMessage);
		}

		public bool LogStatus(string aMessage) {
			return Log(LogSeverity.Status, aMessage);
		}

		public bool LogError(string aMessage) {
			return Log(LogSeverity.Error, aMessage);
		}

		public bool LogError(Exception anException) {
			return Log(LogSeverity.Error, anException.ToString());
		}

		private class LogEntryToStringFormatter : LogEntryFormatter {
			protected internal override string AsString(LogEntry aLogEntry) {
				return aLogEntry.ToString();
			}
		}
	}
}
