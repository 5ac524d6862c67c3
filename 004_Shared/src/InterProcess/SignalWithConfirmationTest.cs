/*
 * Checks a SignalWithConfirmation named "testSignal": right after sendSignal with a 1000 ms span
 * its status must be ON, and after a 1000 ms sleep it must be OFF.
 */
using System;

namespace Shared.InterProcess
{
    public class SignalWithConfirmationTest
    {


        public static Boolean simpleTest()
        {
            SignalWithConfirmation signal = new SignalWithConfirmation("testSignal");
            signal.sendSignal(new TimeSpan(0, 0, 0, 0, 1000), false);

            if ( signal.status != SignalStatus.ON)
              return false;
            
            System.Threading.Thread.Sleep(1000);

            if (signal.status != SignalStatus.OFF)
                return false;

            return true;

        }

    }
}
