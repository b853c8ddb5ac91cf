/*
 * Opens the URL stored under an appSettings key with the shell, logging any failure instead of
 * throwing it to the caller.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;

namespace Torvavan.Common
{
    /// <summary>
    /// 配置项
    /// </summary>
    public static class ConfigHelper
    {
        /// <summary>
        /// 在浏览器中打开 appSetting 中 key 对应的链接
        /// </summary>
        public static void GetURL(string key)
        {
            try
            {
                // UseShellExecute hands the string to the shell so a URL opens in its default
                // handler rather than being run as a program.
                Process.Start(new ProcessStartInfo(ConfigurationManager.AppSettings[key]) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
            }
        }
    }
}
