/*
 * Appends timestamped error lines to Torvavan.log in the application's base directory, and
 * swallows any failure to write so that logging never throws into callers.
 */
using System;
using System.IO;

namespace Torvavan.Common
{
    /// <summary>
    /// 日志：追加写入程序目录下的 Torvavan.log
    /// </summary>
    public static class Logger
    {
        private static readonly object locker = new object();

        /// <summary>
        /// 记录错误
        /// </summary>
        public static void Error(string method, Exception ex)
        {
            try
            {
                // The lock keeps appends from timer threads and the UI thread from interleaving.
                lock (locker)
                {
                    File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Torvavan.log"),
                        string.Format("{0:yyyy-MM-dd HH:mm:ss} [ERROR] {1}: {2}{3}", DateTime.Now, method, ex, Environment.NewLine));
                }
            }
            catch (Exception)
            { }
        }
    }
}
