namespace Shared.InterProcess 
{
	using System;
	using System.Management;

	/// <summary>
	/// Inter-process signal. This should be used as a monitor where a number of processess are waiting
	/// and a single process can release all the waiting processess.
	/// Works by letting the sending process hold a named Mutex for a specific time.
	/// </summary>
	public class SimpleSignal
	{
	  /// <summary>
	  /// Volatile because stopSending sets it while the send thread polls it.
	  /// </summary>
	  internal volatile bool stopSending_;
    public string signalName;

		public SimpleSignal(string signalName)
		{
			this.signalName = signalName;
		}

    /// <summary>
    /// Returns at once; a new thread holds the named mutex, which other processes read as ON.
    /// </summary>
    public void sendSignal(TimeSpan timeToSend)
    {
      System.Diagnostics.Trace.WriteLine("sendSignal " + this.signalName);

      stopSending_ = false;
      SimpleSignalSendThread sender = new SimpleSignalSendThread(this, timeToSend);
      System.Threading.ThreadStart threadStart = new System.Threading.ThreadStart(sender.sendThreadMethod);
      System.Threading.Thread threadHandle = new System.Threading.Thread(threadStart);
      threadHandle.Start();
    }

    /// <summary>
    /// Send the signal until this method is called
    /// </summary>
    public void stopSending()
    {
      this.stopSending_ = true;
    }

    /// <summary>
    /// Probes for 1 ms: a mutex that can be taken has no holder, so it is released at once and OFF
    /// returned. Any exception counts as ON.
    /// </summary>
    public SignalStatus status
		{
			get
			{
        try
        {
          System.Threading.Mutex mutex = new System.Threading.Mutex(false, this.signalName);
          TimeSpan timeSpan = new TimeSpan(0, 0, 0, 0, 1); // one millisecond
          if (mutex.WaitOne(timeSpan, false))
          {
            mutex.ReleaseMutex();
            mutex.Close();
            return SignalStatus.OFF;
          }
          else
          {
            mutex.Close();
            return SignalStatus.ON;
          }
        }
        catch
        {
          return SignalStatus.ON;
        }
			}
		}

		/// <summary>
		/// It should not be possible to call this method when send() was called
		/// </summary>
		/// <param name="statusToWait">The status to wait for</param>
		/// <param name="timeToWait">The max wait duration</param>
		/// <returns>true if the signal arives</returns>
		public bool waitForStatus(SignalStatus statusToWait, TimeSpan timeToWait)
		{
			// Sleeps before the first check, so even a zero timeToWait checks once; then polls
			// every 5 ms.
			DateTime timeStarted = DateTime.Now;
			do
			{
				System.Threading.Thread.Sleep(5);
				if (status == statusToWait)
				{
					return true;
				}
			} 
			while (DateTime.Now - timeStarted < timeToWait);

			return false;
		}
	}

  class SimpleSignalSendThread
  {
    SimpleSignal simpleSignal;
    TimeSpan timeToSend;

    public SimpleSignalSendThread(SimpleSignal simpleSignal, TimeSpan timeToSend)
    {
      this.simpleSignal = simpleSignal;
      this.timeToSend = timeToSend;
    }

    public void sendThreadMethod()
    {
      try
      {
        System.Diagnostics.Trace.WriteLine("sendThreadMethod " + this.simpleSignal.signalName);

        // The clock starts before the mutex is taken, so waiting counts against timeToSend: with
        // 10 s, acquired after 4 s, the signal stays ON about 6 s.
        DateTime timeStarted = DateTime.Now;
        System.Threading.Mutex mutex = new System.Threading.Mutex(false, this.simpleSignal.signalName);
        if (mutex.WaitOne(this.timeToSend, false)) // Send the signal
        {
          do
          {
            // Wait until timeToSend has been reached (or the signal is stopped)
            System.Threading.Thread.Sleep(1);
          }
          while (!this.simpleSignal.stopSending_ && DateTime.Now - timeStarted < this.timeToSend);

          // Released on the thread that acquired it, as a mutex belongs to its owning thread.
          mutex.ReleaseMutex();
          System.Diagnostics.Trace.WriteLine("The signal " + this.simpleSignal.signalName + " was sent.");
        }
        else
        {
          System.Diagnostics.Trace.WriteLine("The signal " + this.simpleSignal.signalName + " was sent by somebody else all the time.");
          // The mutex could not be acquired within the requested time
        }
        mutex.Close();
      }
      catch (Exception exception)
      {
        System.Diagnostics.Trace.WriteLine("Error sending signal, Exception: " + exception.Message + " Stack: " + exception.StackTrace);
      }
    }
  }
}
