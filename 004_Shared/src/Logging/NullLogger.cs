/*
 * A Logger subclass adding nothing, so all behavior comes from Logger.
 */
namespace Shared.Logging {
	public class NullLogger : Logger {
	}
}
