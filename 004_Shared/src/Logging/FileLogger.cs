/*
 * Appends each log line to the file at FileName, opening and closing the file on every write while
 * holding a lock on the logger.
 */
using System.IO;
using System.Diagnostics;

namespace Shared.Logging {
	public class FileLogger : Logger {
		private string _fileName;

		public string FileName {
			get {return _fileName;}
			set {_fileName = value;}
		}

		protected FileLogger() {}

		public FileLogger(string aFileName) : this() {
			FileName = aFileName;
		}

		private FileStream CreateFileStream() {
			return new FileStream(FileName, FileMode.Append);
		}

		private FileStream GetFileStream() {
			try {
				return CreateFileStream();
			}
			catch (DirectoryNotFoundException) {
				// A missing directory is created and the open retried once; any other failure
				// reaches the catch in WriteToLog.
				Directory.CreateDirectory(new FileInfo(FileName).DirectoryName);
				return CreateFileStream();
			}
		}

		private StreamWriter GetStreamWriter() {
			return new StreamWriter(GetFileStream());
		}

		protected override bool WriteToLog(string s) {
			lock (this) {
				StreamWriter w = null;
				try {
					w = GetStreamWriter();
					w.WriteLine(s);
				}
				catch (System.Exception ex) {
					Trace.WriteLine(string.Format("ERROR : Shared.Logging.FileLogger.WriteToLog : {0} fileName=[{1}] logEntry=[{2}] Stack=[{3}]", ex.Message, FileName, s, ex.StackTrace));
					return false;
				}
				finally {
					try {
						// w is still null if opening failed; the empty catch absorbs the exception
						// from Close in that case.
						w.Close();
					} catch {}
				}
				return true;
			}
		}
	}
}
