/*
 * Severity levels whose numbers rise with importance, Debug 1 through Fatal 7.
 */
namespace Shared.Logging
{
    public enum LogSeverity {
        Debug = 1,
        Info = 2,
        Status = 3,
        Warning = 4,
        Error = 5,
        Critical = 6,
        Fatal = 7
    }
}
