/*
 * Tests the periodic update checker by serving update text from a local HTTP listener and watching
 * both its NewUpdate event and the Debug trace lines it writes. Each test instance registers
 * itself as a Debug trace listener in the constructor and removes itself in Dispose, so status
 * lines land in that test's own list. A test sets the static served text, calls Check, Start or
 * RunUpdater, then pumps the Windows Forms message loop with PumpUntil until the expected event,
 * line or file appears or time runs out. Every access to the two lists takes a lock on that list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace EasyUpdater.Tests
{
    /// <summary>
    /// Runs PeriodicUpdateChecker against the update file that the test serves at the link of App.config
    /// </summary>
    public class PeriodicUpdateCheckerTests : TraceListener
    {
        /// <summary>
        /// Text the server answers with; null makes it answer 404. Static, so every test instance
        /// shares it.
        /// </summary>
        private static string served;
        /// <summary>
        /// Static readonly, so the listener starts once, on the prefix the checker is configured to
        /// download from.
        /// </summary>
        private static readonly HttpListener server = Serve("http://127.0.0.1:18080/");
        private readonly List<string> status = new List<string>();
        private readonly List<Dictionary<string, string>> updates = new List<Dictionary<string, string>>();
        private readonly PeriodicUpdateChecker update_check = new PeriodicUpdateChecker();

        public PeriodicUpdateCheckerTests()
        {
            // From here on, every Debug write lands in status through WriteLine.
            Debug.Listeners.Add(this);
            update_check.NewUpdate += (sender, details) => { lock (updates) updates.Add(details); };
        }

        protected override void Dispose(bool disposing)
        {
            Debug.Listeners.Remove(this);
            base.Dispose(disposing);
        }

        [Fact]
        public void NewVersionRaisesNewUpdateWithItsDetails()
        {
            served = "version=2.0.0.0\nrelease=2026-12-01\nfiles=a.exe;b.dll\nFirst change.\nSecond change.\n";
            update_check.Check();

            Assert.True(PumpUntil(() => Count(updates) == 1));
            Assert.Equal("2.0.0.0", updates[0]["version"]);
            Assert.Equal("2026-12-01", updates[0]["release"]);
            Assert.Equal("a.exe;b.dll", updates[0]["files"]);
            // Served lines end in "\n" but the details come back joined with "\r\n".
            Assert.Equal("First change.\r\nSecond change.\r\n", updates[0]["details"]);
        }

        [Fact]
        public void SameVersionReportsNoUpdate()
        {
            served = "version=1.0.0.0\nrelease=2026-12-01\nfiles=a.exe\n";
            update_check.Check();

            Assert.True(PumpUntil(() => Reported("no update")));
            Assert.Empty(updates);
        }

        [Fact]
        public void FailedDownloadReportsTheServersAnswer()
        {
            served = null;
            update_check.Check();

            Assert.True(PumpUntil(() => Reported("Server returned: ")));
            Assert.Contains("404", status.First(line => line.Contains("Server returned: ")));
            Assert.Empty(updates);
        }

        [Fact]
        public void StartChecksAgainUntilStop()
        {
            served = "version=1.0.0.0\n";
            update_check.Interval = 1000;
            update_check.Start();

            Assert.True(PumpUntil(() => Checks() >= 2));
            update_check.Stop();
            int checks = Checks();
            // Pumps for two full 1000 ms intervals after Stop; the check count must not change.
            PumpUntil(() => false, 2000);
            Assert.Equal(checks, Checks());
        }

        [Fact]
        public void RunUpdaterStartsEasyUpdaterFromStartupPath()
        {
            string log = Path.Combine(Application.StartupPath, "EasyUpdater.log");
            File.Delete(log);
            update_check.RunUpdater();

            Assert.True(PumpUntil(() => File.Exists(log)));
        }

        public override void Write(string message)
        {
            // Forwards so that a partial write is also stored as its own status line.
            WriteLine(message);
        }

        public override void WriteLine(string message)
        {
            lock (status) status.Add(message);
        }

        private bool Reported(string text)
        {
            lock (status) return status.Any(line => line.Contains(text));
        }

        private int Checks()
        {
            // Each check is counted by its "downloading configuration" trace line.
            lock (status) return status.Count(line => line.Contains("downloading configuration"));
        }

        private static int Count<T>(List<T> list)
        {
            lock (list) return list.Count;
        }

        private static bool PumpUntil(Func<bool> done, int milliseconds = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // DoEvents lets posted callbacks run on this thread while waiting.
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // Tests done once more after the loop, so a condition met during the last sleep still
            // passes.
            return done();
        }

        private static HttpListener Serve(string prefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    // Blocks until a request arrives; the loop never ends, and the background
                    // thread keeps it from holding the process open.
                    HttpListenerContext context = listener.GetContext();
                    // Reads served once, so the null check and the body use the same value.
                    string text = served;
                    if (text == null)
                    {
                        context.Response.StatusCode = 404;
                    }
                    else
                    {
                        byte[] body = Encoding.ASCII.GetBytes(text);
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }
    }
}
