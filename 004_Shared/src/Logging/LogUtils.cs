using System.IO;
using System.Web;
using System.Reflection;
using System.Net;

namespace Shared.Logging
{
	public class LogUtils
	{
		private static Logger logger_=null;

		/// <summary>
		///     a logger can be attached to this property then all the LogUtils
		///     methods will write to that logger.
		/// </summary>
		public static Logger logger
		{
			get
			{
				// The default logger is made on first read, at Error severity with no email, under
				// the class lock so only one is created.
				lock (typeof(LogUtils))
				{
					if (logger_ == null)
					{
						logger_ = createLogger("LogUtils", null, null, LogSeverity.Error);
					}

					return logger_;
				}
			}
			set
			{
				logger_ = value;
			}
		}

		/// <summary>
		///     create a standard created logger to a file called log.txt in the same
		///     directory as this assembly lives then hook up the event log, if you
		///     specify an email address then emails will be sent to that address
		/// </summary>
		public static Logger createLogger(string applicationName, string smtpServer, string administratorEmail, LogSeverity logSeverity)
		{
			lock (typeof(LogUtils))
			{
				CompositeLogger logger = new CompositeLogger();
				logger.Application = applicationName;

				TraceLogger trace_logger = new TraceLogger();
				trace_logger.Application = applicationName;
				trace_logger.SeverityThreshold = logSeverity;
				logger.AddLogger("Trace", trace_logger);

				EventLogLogger event_log = new EventLogLogger(applicationName);
				event_log.Application = applicationName;
				// Event log and email always take only Error entries; trace and file follow
				// logSeverity.
				event_log.SeverityThreshold = LogSeverity.Error;
				logger.AddLogger("EventLog", event_log);

				string filename = Shared.Reflection.getCurrentAssemblyPath();
				// During a web request the file goes one directory above the assembly's folder.
				if (HttpContext.Current != null)
				{
					filename += @"\..\Log.txt";
				}
				else
				{
					filename += @"\Log.txt";
				}
				FileLogger file = new FileLogger(filename);
				file.Application = applicationName;
				file.SeverityThreshold = logSeverity;
				logger.AddLogger("File", file);

				// Email is added only when both server and address are non-empty; the sender is
				// robot@ plus this host's name.
				if (smtpServer!=null && smtpServer !="" && administratorEmail!=null && administratorEmail!="")
				{
					EmailLogger email = new EmailLogger(smtpServer, "robot@"+Dns.GetHostName(), administratorEmail);
					email.Application = applicationName;
					email.SeverityThreshold = LogSeverity.Error;
					logger.AddLogger("Email", email);
				}

				return logger;
			}
		}
	}
}
