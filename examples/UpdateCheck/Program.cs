using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace UpdateCheck
{
    /// <summary>
    /// Example of EasyUpdater: checks update_config_link (App.config) at once, then every Interval
    /// (the optional argument, in seconds), and asks whether to run the updater when there's a new version
    /// </summary>
    class Program
    {
        private static EasyUpdater.PeriodicUpdateChecker update_check;

        [STAThread]
        static void Main(string[] args)
        {
            //the update events come on this thread, as they come on a window's
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            update_check = new EasyUpdater.PeriodicUpdateChecker();
            if (args.Length > 0)
            {
                update_check.Interval = Convert.ToInt32(TimeSpan.FromSeconds(Convert.ToDouble(args[0])).TotalMilliseconds);
            }
            update_check.NewUpdate += new EasyUpdater.NewUpdateHandler(update_check_NewUpdate);
            update_check.Check();
            update_check.Start();
            Application.Run();
        }

        private static void update_check_NewUpdate(object sender, Dictionary<string, string> details)
        {
            Console.WriteLine("version: " + details["version"]);
            Console.WriteLine("release: " + details["release"]);
            Console.WriteLine("files: " + details["files"]);
            Console.WriteLine("details:\r\n" + details["details"]);
            Console.Write("Update now? (y/n) ");
            if (Console.ReadLine() == "y")
            {
                update_check.RunUpdater();
            }
        }
    }
}
