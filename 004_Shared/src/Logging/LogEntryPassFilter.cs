/*
 * Filter whose CanPass accepts everything, leaving only the severity threshold.
 */
namespace Shared.Logging
{
	public class LogEntryPassFilter : LogEntryFilter
	{
		public LogEntryPassFilter () { }

		protected override bool CanPass (LogEntry aLogEntry)
		{
			return true;
		}
	}
}
