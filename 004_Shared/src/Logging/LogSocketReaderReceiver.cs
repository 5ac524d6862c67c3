using System.Net.Sockets;

namespace Shared.Logging {
	/// <summary>
	/// LogSocketReceiver must be implemented by the classes
	/// that want to receive log events using a LogListener.
	/// </summary>
	public interface LogSocketReaderReceiver {
		/// <summary>
		/// Invoked when the Receiver is ready to read
		/// data from the given LogListener.
		/// </summary>
		/// <returns>
		/// true - the LogListener should read more data
		/// false - the LogListener should stop reading
		/// </returns>
		bool ReaderReady(LogSocketReader aLogSocketReader);
		
		/// <summary>
		/// Invoked when the LogListener exits due to unrecoverable
		/// errors.
		/// </summary>
		void ListenerClosed();
	}
}
