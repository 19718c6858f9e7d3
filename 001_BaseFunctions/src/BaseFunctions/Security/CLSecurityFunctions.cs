/*
 * Reports whether the current thread's Windows user is in the built-in Administrators role, and
 * returns false if any step throws.
 */
using System;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Management; // === für WMI auf lokalem System === //

namespace BaseFunctions.Security
{    
    public class CLSecurityFunctions
    {
        
        public static bool hasUserAdminPrivileges()
        {
            try
            {
                // The cast on the next line depends on this policy; if the cast throws, the catch
                // returns false.
                AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
                WindowsPrincipal principal = (WindowsPrincipal)System.Threading.Thread.CurrentPrincipal;

                WindowsIdentity currentWindowsIdentity = (WindowsIdentity)principal.Identity;

                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }

            catch
            {
                return false;
            }
        }

    }
}
