namespace Shared.Logging {
	/// <summary>
	/// What a LogSocketReaderReceiver is handed to read log entries from; nothing in the tree
	/// listens on a socket, so it carries nothing yet.
	/// </summary>
	public class LogSocketReader {
	}
}
