/*
 * Checks the named signals and the external-process helper, each with a time limit, so a hang
 * fails the test instead of blocking it.
 */
using System;
using Shared.InterProcess;
using Xunit;

namespace Tests.Shared
{
    public class InterProcessTests
    {
        [Fact]
        public void ASignalWithConfirmationIsOnWhileSentThenOff()
        {
            SignalWithConfirmation signal = new SignalWithConfirmation("confirmedSignal");
            // The signal reads ON right after sending and must turn OFF within ten seconds.
            signal.sendSignal(TimeSpan.FromSeconds(2), false);
            Assert.Equal(SignalStatus.ON, signal.status);
            Assert.True(signal.waitForStatus(SignalStatus.OFF, TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void ASimpleSignalStopsWhenAsked()
        {
            SimpleSignal signal = new SimpleSignal("stopSignal");
            // Sent for 30 seconds, the signal must turn ON within 5 seconds and turn OFF within 5
            // seconds after stopSending, well before the 30 run out.
            signal.sendSignal(TimeSpan.FromSeconds(30));
            Assert.True(signal.waitForStatus(SignalStatus.ON, TimeSpan.FromSeconds(5)));
            signal.stopSending();
            Assert.True(signal.waitForStatus(SignalStatus.OFF, TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public void RunApplicationReturnsOutputAndThrowsWithItOnFailure()
        {
            // Uses the echo, sh and sleep commands. Output comes back with its newline, a non-zero
            // exit throws with the output in the message, and running past the 200 ms limit
            // throws.
            Assert.Equal("hello\n", Tools.runApplication("echo", "hello", TimeSpan.FromSeconds(10)));
            Assert.Contains("error 85", Assert.Throws<Exception>(() => Tools.runApplication("sh", "-c \"echo error 85; exit 2\"", TimeSpan.FromSeconds(10))).Message);
            Assert.Throws<Exception>(() => Tools.runApplication("sleep", "10", TimeSpan.FromMilliseconds(200)));
        }
    }
}
