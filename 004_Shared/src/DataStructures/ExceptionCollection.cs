/*
 * Collects exceptions in a list guarded by a lock on the instance; add appends to it and items
 * hands back a copy.
 */
using System;
using System.Collections;

namespace Shared.DataStructures
{
    /// <summary>
    /// This is the exception information first layer for reporting information
    /// </summary>
    public class ExceptionCollection
    {
        public ExceptionCollection()
        {
            items_ = new ArrayList();
        }
        public ArrayList items
        {
            get
            {
                lock (this)
                {
                    // Returns a snapshot, so callers can iterate it while other threads keep
                    // adding.
                    return new ArrayList(items_);
                }
            }
        }
        public void add(Exception ex)
        {
            lock (this)
            {
                items_.Add(ex);
            }
        }
        ArrayList items_;
    }
}
