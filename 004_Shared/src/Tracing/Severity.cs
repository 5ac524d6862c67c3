namespace Shared.Tracing
{
	/// <summary>
	/// Represents importance or severity level in tracing an event
	/// </summary>
	public enum Severity
	{
		/// <summary>
		/// Fatal 
		/// </summary>
		Fatal,
		/// <summary>
		/// Critical
		/// </summary>
		Critical,
		/// <summary>
		/// Error
		/// </summary>
		Error,
		/// <summary>
		/// Warning
		/// </summary>
		Warning,
		/// <summary>
		/// Status
		/// </summary>
		Status,
		/// <summary>
		/// Debug Only - Detailed
		/// </summary>
		Debug,
	}
}
