using System;

namespace Shared.Logging {
	/// <summary>
	/// Marks a method whose calls are traced; the first IgnoreFirstNParams parameters are left
	/// out of the trace.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class TracingAttribute : Attribute {
		private int _ignoreFirstNParams;

		public int IgnoreFirstNParams {
			get {return _ignoreFirstNParams;}
			set {_ignoreFirstNParams = value;}
		}
	}
}
