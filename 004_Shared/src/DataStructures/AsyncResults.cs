using System;
using System.Threading;

namespace Shared.DataStructures
{
    /// <summary>
    /// Counts the commands sent on other threads that succeeded and failed, and keeps the failures'
    /// exceptions, so the sender can join them.
    /// </summary>
    public class AsyncResults
    {
        public ExceptionCollection exceptions = new ExceptionCollection();
        private int succeeded_;
        private int failed_;

        public int succeeded
        {
            get { return succeeded_; }
        }

        public void IncrementSucceeded()
        {
            lock (this)
            {
                succeeded_++;
                Monitor.PulseAll(this);
            }
        }

        public void IncrementFailed()
        {
            lock (this)
            {
                failed_++;
                Monitor.PulseAll(this);
            }
        }

        public void handleResultSuccess(string message, AsyncResults results)
        {
            results.IncrementSucceeded();
        }

        public void handleResultFailed(string message, AsyncResults results)
        {
            results.exceptions.add(new Exception(message));
            results.IncrementFailed();
        }

        /// <summary>
        /// Waits until expectedCount commands have ended, or the timeout passes; true when they
        /// all ended.
        /// </summary>
        public bool join(int expectedCount, TimeSpan timeout)
        {
            DateTime end = DateTime.Now + timeout;
            lock (this)
            {
                while (succeeded_ + failed_ < expectedCount)
                {
                    TimeSpan left = end - DateTime.Now;
                    if (left <= TimeSpan.Zero)
                        return false;
                    Monitor.Wait(this, left);
                }
                return true;
            }
        }
    }
}
