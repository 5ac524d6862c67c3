/*
 * Base for log filters: an entry passes when its severity is at least SeverityThreshold (default
 * Debug) and the subclass's CanPass also accepts it.
 */
namespace Shared.Logging
{
	public abstract class LogEntryFilter
	{
		private LogSeverity _severityThreshold = LogSeverity.Debug;

		public LogSeverity SeverityThreshold
		{
			get
			{
				return _severityThreshold;
			}

			set
			{
				_severityThreshold = value;
			}
		}

		protected internal bool ShouldLog(LogEntry aLogEntry)
		{
			return ((aLogEntry.Severity >= SeverityThreshold) 
					&& CanPass(aLogEntry));
		}
      
		protected abstract bool CanPass(LogEntry aLogEntry);
	}
}
