// Stand-in for the AutoUpdater.NET package (AutoUpdaterDotNET.AutoUpdater), which is not served here.
// Start reads the update feed (an XML item with <version>, <url> and optionally <changelog>) on a
// background thread, compares its version with the program's, and offers the download when it is
// newer. A feed that can't be reached or read is logged, and nothing else happens.
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using log4net;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AutoUpdater).Name);

        /// <summary>
        /// myAssembly is the program whose version is compared; null means the entry assembly.
        /// </summary>
        public static void Start(string appCast, Assembly myAssembly = null)
        {
            Version installedVersion = (myAssembly ?? Assembly.GetEntryAssembly()).GetName().Version;
            Thread thread = new Thread(() => CheckForUpdate(appCast, installedVersion)) { IsBackground = true, Name = "AutoUpdater" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        private static void CheckForUpdate(string appCast, Version installedVersion)
        {
            try
            {
                string feed;
                using (WebClient client = new WebClient())
                {
                    feed = client.DownloadString(appCast);
                }

                XElement item = XDocument.Parse(feed).Root;
                Version currentVersion = new Version((string)item.Element("version"));
                string downloadUrl = (string)item.Element("url");
                _Logger.Info(string.Format("Update feed {0} names version {1}; installed version is {2}.", appCast, currentVersion, installedVersion));

                if (currentVersion > installedVersion)
                {
                    string message = string.Format("Version {0} is available; you are using version {1}.{2}{3}{2}Download it now?",
                        currentVersion, installedVersion, Environment.NewLine, (string)item.Element("changelog"));
                    if (MessageBox.Show(message, "Update Available", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    {
                        Process.Start(new ProcessStartInfo(downloadUrl) { UseShellExecute = true });
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(string.Format("The update feed {0} could not be read: {1}", appCast, ex.Message));
            }
        }
    }
}
