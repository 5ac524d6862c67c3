using System.Diagnostics;

namespace Shared.Logging
{
	/// <summary>
	///     this is a logger which sends its messages to the standard trace
	///     it will also cause the messages to show up in the console that is
	///     running if there is one
	/// </summary>
	public class TraceLogger : Logger
	{
		/// <summary>
		/// Any exception from the trace listeners is swallowed and reported as false; a null
		/// category is passed as no category.
		/// </summary>
		protected internal override bool DoLog(LogEntry aLogEntry) 
		{
			try
			{
				Trace.WriteLine(Formatter.AsString(aLogEntry), aLogEntry.Category != null ? aLogEntry.Category.ToString() : null);
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
