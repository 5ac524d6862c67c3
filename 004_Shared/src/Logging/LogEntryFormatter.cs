namespace Shared.Logging
{
	/// <summary>
	///     for when creating a string representation from a LogEntry
	/// </summary>
	public abstract class LogEntryFormatter
	{
		///<summary>
		///     create a standard string representation from a LogEntry
		///</summary>
		///<returns>a string representation of a LogEntry</returns>
		protected internal abstract string AsString(LogEntry aLogEntry);

		/// <summary>
		/// Protected so only subclasses are created, and each must supply AsString.
		/// </summary>
		protected LogEntryFormatter()
		{
		}

		/// <summary>
		/// Empty by default, which DateTime.ToString treats as the general "G" pattern of the
		/// current culture.
		/// </summary>
		private string _formatString="";
		public string FormatString
		{
			get
			{
				return _formatString;
			}
			set
			{
				_formatString=value;
			}
		}

		///<summary>
		///     to create a date string for the specific LogEntry
		///</summary>
		///<returns>the date string of the LogEntry</returns>
		protected string DateString(LogEntry aLogEntry)
		{
			return aLogEntry.Date.ToString(FormatString);
		}
	}
}
