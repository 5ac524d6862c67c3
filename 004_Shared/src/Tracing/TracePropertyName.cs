namespace Shared.Tracing
{
	/// <summary>
	/// Specifies the commonly used property names in the TraceProperty property bag.
	/// </summary>
	public enum TracePropertyName
	{
		/// <summary>
		/// The trace purpose.
		/// </summary>
		TracePurpose, 
		/// <summary>
		/// Represents the Transaction Id
		/// </summary>
		TransactionCorrelationId,
		/// <summary>
		/// Represents priority along with severity level
		/// </summary>
		Priority,
		/// <summary>
		/// Represents the total allocated memory before and after this trace
		/// </summary>
		MemorySize,
		/// <summary>
		/// Represents the time of the event
		/// </summary>
		Time,
		/// <summary>
		/// Represents the number of elements in the system
		/// </summary>
		ElementCount,
	}
}
