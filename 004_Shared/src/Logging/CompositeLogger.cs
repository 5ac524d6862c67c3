using System.Collections;

namespace Shared.Logging {
	/// <summary>
	/// Hands each entry to every logger added, in the order added; each applies its own threshold.
	/// Its own threshold stays at Debug, the lowest, unless set.
	/// </summary>
	public class CompositeLogger : Logger {
		private Hashtable _loggers = new Hashtable();
		private ArrayList _keys = new ArrayList();

		public void AddLogger(string aKey, Logger aLogger) {
			if (!_loggers.ContainsKey(aKey))
				_keys.Add(aKey);
			_loggers[aKey] = aLogger;
		}

		/// <summary>
		/// True only when every logger that took the entry wrote it.
		/// </summary>
		protected internal override bool DoLog(LogEntry aLogEntry) {
			bool result = true;
			foreach (string key in _keys) {
				Logger logger = (Logger) _loggers[key];
				if (aLogEntry.Severity >= logger.SeverityThreshold)
					result &= logger.DoLog(aLogEntry);
			}
			return result;
		}
	}
}
