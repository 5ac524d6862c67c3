using System.Diagnostics;
using System.Net.Mail;

namespace Shared.Logging {
	/// <summary>
	/// Mails each entry through the SMTP server, with the entry's severity and application as the
	/// subject. A failure to send is traced and returns false.
	/// </summary>
	public class EmailLogger : Logger {
		private string _smtpServer;
		private string _from;
		private string _to;

		public EmailLogger(string smtpServer, string from, string to) {
			_smtpServer = smtpServer;
			_from = from;
			_to = to;
		}

		protected internal override bool DoLog(LogEntry aLogEntry) {
			try {
				new SmtpClient(_smtpServer).Send(_from, _to, aLogEntry.SeverityString + " : " + aLogEntry.Application, Formatter.AsString(aLogEntry));
			}
			catch (System.Exception ex) {
				Trace.WriteLine(string.Format("ERROR : Shared.Logging.EmailLogger.DoLog : {0} smtpServer=[{1}] logEntry=[{2}]", ex.Message, _smtpServer, aLogEntry.Message));
				return false;
			}
			return true;
		}
	}
}
