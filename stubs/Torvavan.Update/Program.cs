// Stand-in for the updater program that App.Application_Startup swaps in from download\ and
// starts at every start of ObtaRio: the real one fetches updates; this one only writes a line
// to Torvavan.Update.log beside it and exits.
using System;
using System.IO;

namespace Torvavan.Update
{
    internal static class Program
    {
        private static void Main()
        {
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Torvavan.Update.log"),
                string.Format("{0:yyyy-MM-dd HH:mm:ss} 更新程序已运行，没有可用的更新{1}", DateTime.Now, Environment.NewLine));
        }
    }
}
