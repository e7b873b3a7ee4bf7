using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using Xunit;

// The programs keep their user settings in one machine-wide folder, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RENVAREX.EvveTix.Tests
{
    /// <summary>
    /// Starts the EHR service stand-in (stubs/EhrServiceStub) once, on the port the shipped endpoint
    /// settings name, with its sample data and a fresh upload folder.
    /// </summary>
    public class EhrStubFixture
    {
        public const int Port = 18731;

        public string UploadFolder { get; } = Path.Combine(Path.GetTempPath(), "ehr-uploads-" + Guid.NewGuid().ToString("N"));

        public EhrStubFixture()
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data.json");
            // Fails here when another program holds the port, rather than talking to it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, Port);
            probe.Start();
            probe.Stop();
            Exception failure = null;
            new Thread(() =>
            {
                try
                {
                    EhrServiceStub.Program.Main(new[] { Port.ToString(), data, UploadFolder });
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            }) { IsBackground = true }.Start();
            for (int i = 0; i < 100 && failure == null; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("The EHR service stand-in did not start.", failure);
        }
    }

    [CollectionDefinition("EhrStub")]
    public class EhrStubCollection : ICollectionFixture<EhrStubFixture>
    {
    }

    public static class TestSettings
    {
        /// <summary>
        /// The shipped settings, with the selected bridge and device logins of the stand-in's user.
        /// </summary>
        public static SharedConfigSettings Load()
        {
            SharedConfigSettings settings = new SharedConfigSettings();
            foreach (UserServiceSetting setting in settings.UserServiceSettingsManager.SelectedSettings)
            {
                setting.Username = "tech";
                setting.Password = "tech123";
                setting.LocationId = "1";
            }
            return settings;
        }

        public static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "evvetix-" + Guid.NewGuid().ToString("N"))).FullName;
        }
    }
}
