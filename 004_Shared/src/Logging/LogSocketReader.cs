namespace Shared.Logging {
	/// <summary>
	/// What a LogSocketReaderReceiver is handed to read log entries from; nothing listens on a
	/// socket, so it carries nothing.
	/// </summary>
	public class LogSocketReader {
	}
}
