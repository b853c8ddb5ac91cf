/*
 * Sets up global exception logging at startup, then swaps in a freshly downloaded copy of an
 * updater executable and launches it. Exceptions raised on the UI thread are logged and marked
 * handled, so the application keeps running. Exceptions from other threads are only logged. The
 * launch helper asks for elevation through the shell when the current user is not an
 * administrator, and it swallows any failure.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Torvavan.Common;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Security.Principal;

namespace ObtaRio
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
        }

        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Error(MethodInfo.GetCurrentMethod().Name, e.Exception);
            // Setting Handled stops WPF from shutting the application down after an exception on
            // the UI thread.
            e.Handled = true;
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is not always an Exception; when it isn't, the as cast passes null
            // to the logger.
            Logger.Error(MethodInfo.GetCurrentMethod().Name, e.ExceptionObject as Exception);
        }


        private void Application_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
        }


        private void Application_Startup(object sender, StartupEventArgs e)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;

            // The pool task only queues the work back to the dispatcher, so the file swap and
            // launch run on the UI thread after Startup has returned.
            Task.Factory.StartNew(() =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        var name = "Torvavan.Update.exe";
                        var newfile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "download", name);
                        var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
                        // The copy in the download folder replaces the base-directory copy only
                        // when both are present; the launch below uses the base-directory path in
                        // every case.
                        if (File.Exists(newfile) && File.Exists(filePath))
                        {
                            File.Delete(filePath);
                            File.Move(newfile, filePath);
                        }
                        StarupProcess(filePath);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(MethodInfo.GetCurrentMethod().Name, ex);
                    }
                }));
            });
        }

        public static void StarupProcess(string name, string args = null)
        {
            try
            {
                var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = name;
                startInfo.Arguments = args;

                // Non-administrators start the program through the shell with the runas verb,
                // which brings up the Windows elevation prompt; administrators start it directly.
                if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    startInfo.UseShellExecute = true;
                    startInfo.WorkingDirectory = Environment.CurrentDirectory;
                    startInfo.Verb = "runas";
                }

                // Any failure, including a declined elevation prompt, ends in the empty catch
                // below without a log entry.
                Process.Start(startInfo);
            }
            catch (Exception)
            { }
        }
    }
}
