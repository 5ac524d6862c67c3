/*
 * Returns the current thread's Windows account name, after setting the app domain policy so
 * threads carry Windows principals.
 */
using System;
using System.Security.Principal;
using System.Security;
using System.Threading;

namespace Shared
{
    public class Security
    {
        public static string getCurrentNTUser()
        {
            AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
            WindowsPrincipal principal = (WindowsPrincipal)Thread.CurrentPrincipal;
            return principal.Identity.Name;
        }
    }
}
