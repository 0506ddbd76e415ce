/*
 * Appends each exception's text, prefixed with a local timestamp, to error.log in the application
 * base directory; a static lock keeps concurrent calls within this process from interleaving their
 * writes.
 */
using System;
using System.IO;

namespace QuasaLia.WACommon.Log
{
    /// <summary>
    /// 日志
    /// </summary>
    public static class Logger
    {
        private static readonly object locker = new object();

        /// <summary>
        /// 把异常追加到站点目录下的错误日志 error.log
        /// </summary>
        public static void WriteErrorLog(Exception ex)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "error.log");
            lock (locker)
            {
                File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + ex + Environment.NewLine);
            }
        }
    }
}
