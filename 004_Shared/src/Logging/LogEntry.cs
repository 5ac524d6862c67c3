using System;

namespace Shared.Logging
{
	///<summary>
	///     An entry type which is logged by the Logger
	///</summary>
	///<remarks>
	///     this object is serializable so that it can be passed across a network.
	///</remarks>
	[Serializable]
	public class LogEntry
	{
		/// <summary>
		/// Every field must be serializable for the entry to cross a network; the category is any
		/// object, so a non-serializable category makes serialization fail.
		/// </summary>
		private String _message;
		private DateTime _date;
		private String _application;
		private LogSeverity _severity;
		private object _category; //could be anything


		protected internal LogEntry()
		{
		}

		/// <summary>
		/// Stamps local time when the entry is created, not when it is written out.
		/// </summary>
		protected internal LogEntry(LogSeverity aSeverity, String anApplication, object aCategory, String aMessage)
			: this(aSeverity, anApplication, aCategory, aMessage, DateTime.Now)
		{
		}

		protected internal LogEntry(LogSeverity aSeverity, String anApplication, object aCategory, String aMessage, DateTime aDate)
			: this()
		{
			Severity = aSeverity;
			Application = anApplication;
			Category = aCategory;
			Message = aMessage;
			Date = aDate;
		}

		///<summary>
		///     The application which logged the entry
		///</summary>
		public String Application
		{
			get
			{
				return _application;
			}
			set
			{
				_application = value;
			}
		}

		public object Category
		{
			get
			{
				return _category;
			}
			set
			{
				_category = value;
			}
		}
		///<summary>
		///     When the entry was logged
		///</summary>
		public DateTime Date
		{
			get
			{
				return _date;
			}
			set
			{
				_date = value;
			}
		}
		///<summary>
		///     An in depth desription of the error
		///</summary>
		public String Message
		{
			get
			{
				return _message;
			}
			set
			{
				_message = value;
			}
		}

		///<summary>
		///     The severity of the message which is compared to the minimum severity for the logger to log
		///</summary>
		public LogSeverity Severity
		{
			get
			{
				return _severity;
			}
			set
			{
				_severity = value;
			}
		}

		public string SeverityString
		{
			get
			{
				// "G" gives the enum member name, or the number for an undefined value.
				return Severity.ToString("G");
			}
		}

		public override string ToString()
		{
			// Null parts print as empty, so a missing category gives two dashes in a row, as in
			// App--Error-; the date uses the current culture.
			return Application
				+ "-"
				+ Category
				+ "-"
				+ SeverityString
				+ "-"
				+ Date
				+ "-"
				+ Message;
		}
	}
}
