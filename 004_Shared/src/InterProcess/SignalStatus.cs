/*
 * Two-state signal value, with OFF as 0 and ON as 1.
 */
namespace Shared.InterProcess
{
    public enum SignalStatus
    {
        OFF = 0, ON = 1
    }
}
