namespace Shared.Tracing
{
	/// <summary>
	/// Identifies the consumer of the trace.
	/// </summary>
	public enum TraceConsumer
	{
		/// <summary>
		/// The code is used in Profiler.
		/// </summary>
		Profiler,
		/// <summary>
		/// The code is used in User.
		/// </summary>
		User,
	}
}
