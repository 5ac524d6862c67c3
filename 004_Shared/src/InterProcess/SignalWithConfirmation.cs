using System;

namespace Shared.InterProcess
{
    /// <summary>
    /// A SimpleSignal whose send can wait until the signal is up before it returns, so the status
    /// reads ON as soon as sendSignal is done.
    /// </summary>
    public class SignalWithConfirmation : SimpleSignal
    {
        public SignalWithConfirmation(string signalName)
            : base(signalName)
        {
        }

        /// <summary>
        /// Sends the signal for timeToSend; unless returnAtOnce, waits (up to timeToSend) until the
        /// signal reads ON.
        /// </summary>
        public void sendSignal(TimeSpan timeToSend, bool returnAtOnce)
        {
            sendSignal(timeToSend);
            if (!returnAtOnce)
                waitForStatus(SignalStatus.ON, timeToSend);
        }
    }
}
