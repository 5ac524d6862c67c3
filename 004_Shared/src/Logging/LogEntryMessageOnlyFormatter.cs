namespace Shared.Logging
{
	///<summary>
	///     for creating a simple string representation of a LogEntry
	///</summary>
	public class LogEntryMessageOnlyFormatter : LogEntryFormatter
	{

		///<summary>
		///     create a message only string representation from the LogEntry
		///</summary>
		///<returns>the string representation of the LogEntry</returns>
		///<remarks>
		///     uses the message from the LogEntry and ignores all the other
		///     parameters
		///</remarks>
		protected internal override string AsString(LogEntry aLogEntry)
		{
			// Date, severity, application and category are dropped, so a null message yields null
			// text.
			return aLogEntry.Message;
		}
	}
}
