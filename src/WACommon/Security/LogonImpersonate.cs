/*
 * Logs on a local account through LogonUser and impersonates it on the current thread until
 * LogoutImpersonate undoes the impersonation and closes the token, so every instance should be
 * paired with that call. On platforms other than Windows the constructor does nothing and
 * LogoutImpersonate finds nothing to release.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace QuasaLias.WACommon.Security
{
    /// <summary>
    /// 以本机用户的身份运行，直到 LogoutImpersonate
    /// </summary>
    public class LogonImpersonate
    {
        private const int LOGON32_LOGON_INTERACTIVE = 2;
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr handle);

        private IntPtr token = IntPtr.Zero;
        private WindowsImpersonationContext context;

        public LogonImpersonate(string userName, string password)
        {
            //不是Windows时没有可登录的本机用户，以站点自己的身份运行
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }
            // The domain "." selects the local account database, so only accounts on this machine
            // can log on.
            if (!LogonUser(userName, ".", password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, out token))
            {
                // GetLastWin32Error is meaningful here because the import sets SetLastError;
                // nothing is impersonated when this throws.
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            context = WindowsIdentity.Impersonate(token);
        }

        public void LogoutImpersonate()
        {
            if (context != null)
            {
                // The identity is restored before the token handle is closed.
                context.Undo();
                context = null;
            }
            if (token != IntPtr.Zero)
            {
                CloseHandle(token);
                // Resetting both fields lets LogoutImpersonate be called again without effect.
                token = IntPtr.Zero;
            }
        }
    }
}
