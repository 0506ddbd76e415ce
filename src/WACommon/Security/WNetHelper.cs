/*
 * Maps a remote disk share to a local name with the given credentials through the Windows
 * WNetAddConnection2 call and hands back its error code, zero meaning success; on other platforms
 * it returns zero without doing anything.
 */
using System;
using System.Runtime.InteropServices;

namespace QuasaLias.WACommon.Security
{
    /// <summary>
    /// 连接文件服务器的共享目录
    /// </summary>
    public static class WNetHelper
    {
        private const int RESOURCETYPE_DISK = 1;

        /// <summary>
        /// Sequential layout keeps the fields in the native structure's order, and as a class it is
        /// passed to the native call by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class NetResource
        {
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        [DllImport("mpr.dll")]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string userName, int flags);

        /// <summary>
        /// 用 userName/password 把共享 remoteName 映射为本地 localName，返回错误码（0为成功）
        /// </summary>
        public static int WNetAddConnection(string userName, string password, string remoteName, string localName)
        {
            //不是Windows时没有共享可连，共享就是 remoteName 这个本地目录
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return 0;
            }
            // Scope, display type, usage, comment and provider stay zero or null; only the type
            // and the two names are filled.
            NetResource netResource = new NetResource();
            netResource.dwType = RESOURCETYPE_DISK;
            netResource.lpLocalName = localName;
            netResource.lpRemoteName = remoteName;
            // The native call takes the password before the user name, the reverse of this
            // method's parameters.
            return WNetAddConnection2(netResource, password, userName, 0);
        }
    }
}
