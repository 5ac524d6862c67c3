using Shared.Logging;

namespace Shared
{
	/// <summary>
	/// Sets the configuration accross assemblies (right now it only sets the logging per assembly)
	/// </summary>
	public class SharedConfiguration
	{
		/// <summary>
		/// Logger for the shared assembly
		/// </summary>
		public static Logger logger = LogUtils.logger;
	}
}
