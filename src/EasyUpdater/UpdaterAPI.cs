using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Collections.Specialized;

namespace EasyUpdater
{
    /// <summary>
    /// EasyUpdater Automatic (Periodic) Update Checker, use Easy Updater with this to automatically
    /// updat your apps
    /// </summary>
    public class PeriodicUpdateChecker
    {
        /// <summary>
        /// The event handler for the new update event
        /// </summary>
        public event NewUpdateHandler NewUpdate;

        private int _Interval = Convert.ToInt32(TimeSpan.FromMinutes(30).TotalMilliseconds);
        /// <summary>
        /// How frequently (in milliseconds) the updates are checked
        /// </summary>
        public int Interval
        {
            get { return _Interval; }
            set 
            { 
                _Interval = value;
                if (tmr != null)
                {
                    tmr.Interval = value;
                }
            }
        }

        private string _update_config_link = string.Empty;

        Timer tmr;
        WebClient web;

        /// <summary>
        /// Creates a new instance of EasyUpdater Updater
        /// </summary>
        public PeriodicUpdateChecker()
        {
            tmr = new Timer();
            tmr.Interval = _Interval;
            tmr.Enabled = false;
            tmr.Tick += new EventHandler(tmr_Tick);

            web = new WebClient();
            web.DownloadProgressChanged += new DownloadProgressChangedEventHandler(web_DownloadProgressChanged);
            web.DownloadFileCompleted += new AsyncCompletedEventHandler(web_DownloadFileCompleted);
            
            NameValueCollection appSettings = ConfigurationManager.AppSettings;
            if (appSettings["update_config_link"] != string.Empty && appSettings["update_config_link"] != null)
            {
                _update_config_link = appSettings["update_config_link"];
            }
            else
            {
                _update_config_link = string.Empty;
            }
        }

        void web_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                Status("Download complete. Checking if there's a new update");
                //reterive the configuration file
                string file_name = Path.Combine(Application.StartupPath, Path.GetFileName(_update_config_link));
                if (File.Exists(file_name))
                {
                    string ver = string.Empty;
                    string rel = string.Empty;
                    string files = string.Empty;
                    string details = string.Empty;
                    using (StreamReader sr = new StreamReader(file_name))
                    {
                        while (!sr.EndOfStream)
                        {
                            string line = sr.ReadLine();
                            bool add_to_details = true;

                            if (line.ToLower().IndexOf("version") == 0)
                            {
                                ver = line.Split('=')[1];
                                add_to_details = false;
                            }
                            if (line.ToLower().IndexOf("release") == 0)
                            {
                                rel = line.Split('=')[1];
                                add_to_details = false;
                            }

                            if (line.ToLower().IndexOf("files") == 0)
                            {
                                files = line.Split('=')[1];
                                add_to_details = false;
                            }

                            if (add_to_details)
                            {
                                details = details + line + "\r\n";
                            }
                        }
                    }

                    if (ver != Application.ProductVersion)
                    {
                        //NEW UPDATE
                        if (NewUpdate != null)
                        {
                            Dictionary<string, string> update_details = new Dictionary<string, string>()
                            {
                                {"version", ver},
                                {"release", rel},
                                {"files", files},
                                {"details", details}
                            };
                            NewUpdate(new object(), update_details);
                        }
                    }
                    else
                    {
                        Status("no update");
                    }
                }
            }
            else
            {
                Status("Unable to download the configuration file needed to check the latest versoin.\r\nServer returned: " + e.Error.Message);
                Status("Make sure you set the correct link in 'update_config_link'.");
            }
        }

        void web_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
        }

        void tmr_Tick(object sender, EventArgs e)
        {
            Status("downloading configuration: " + _update_config_link);
            web.DownloadFileAsync(new Uri(_update_config_link), Path.Combine(Application.StartupPath, Path.GetFileName(_update_config_link)));
        }
        public void Check()
        {
            tmr_Tick(null, EventArgs.Empty);
        }
        public void Start()
        {
            tmr.Enabled = true;
            Status("periodic update started");
        }
        public void Stop()
        {
            tmr.Enabled = false;
            tmr.Dispose();
            web.Dispose();
        }
        void Status(string text)
        {
            Debug.WriteLine("EasyUpdater> " + text);
        }

        /// <summary>
        /// Runs the updater (you need to do this after you show the prompt, if you want) - this closes the app!
        /// </summary>
        public void RunUpdater()
        {
            Process p = new Process();
            ProcessStartInfo pi = new ProcessStartInfo();
            pi.FileName = System.IO.Path.Combine(Application.StartupPath, @"EasyUpdater.exe");
            pi.UseShellExecute = true;
            p.StartInfo = pi;
            p.Start();

            Application.Exit();
        }
    }

    public delegate void NewUpdateHandler(object sender, Dictionary<string, string> details);
}
