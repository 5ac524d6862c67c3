/*
 * Defines two exception types whose only member passes its message text to the base Exception
 * constructor.
 */
using System;
using System.Web;

namespace CallAlert
{
    public class ActivationRequiredException : Exception
    {
        public ActivationRequiredException(string text) : base(text)
        {
        }
    }

    public class MaintenanceExpiredException : Exception
    {
        public MaintenanceExpiredException(string text) : base(text)
        {
        }
    }
}
