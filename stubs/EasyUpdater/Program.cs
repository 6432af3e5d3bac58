// Stand-in for EasyUpdater.exe, the separate updater program that PeriodicUpdateChecker.RunUpdater() starts.
// The real one is not to be had here: this one only says that it was started, and does no update work.
using System;
using System.IO;

namespace EasyUpdater
{
    class Program
    {
        static void Main()
        {
            string line = "EasyUpdater.exe stand-in started";
            Console.WriteLine(line);
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EasyUpdater.log"), line + Environment.NewLine);
        }
    }
}
