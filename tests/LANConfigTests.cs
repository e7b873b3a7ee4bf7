/*
 * xUnit tests for the LAN config feature, run over loopback. The broadcast, start/stop and
 * settings tests run in the test domain. The file-transfer and path tests run inside a second
 * AppDomain through the LANConfigJobs proxy, because the service and receiver look up their
 * settings file through ConfigurationManager.AppSettings, and that domain's App.config is
 * LANConfigs.Tests.config. The proxy is made once and shared by every test in the class.
 */
using System;
using System.Configuration;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.LANConfigs;
using RENVAREX.EvveTix.LANConfigs;
using Xunit;

namespace RENVAREX.EvveTix.Tests
{
    /// <summary>
    /// The LAN configs jobs on loopback: LANConfigs.Tests.config hosts, advertises and broadcasts
    /// on 127.0.0.1.
    /// </summary>
    public class LANConfigTests
    {
        // The service and the receiver read the LAN settings file's name from the running
        // program's App.config, as in 009; here that is LANConfigs.Tests.config, which names itself.
        private static readonly LANConfigJobs Jobs = CreateJobs();

        /// <summary>
        /// Same base directory but a different configuration file, so ConfigurationManager inside
        /// the new domain reads LANConfigs.Tests.config. CreateInstanceAndUnwrap returns a proxy,
        /// so arguments and results crossing it must be serializable, which is why the jobs take
        /// and return only strings and arrays.
        /// </summary>
        private static LANConfigJobs CreateJobs()
        {
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            setup.ConfigurationFile = Path.Combine(setup.ApplicationBase, "LANConfigs.Tests.config");
            AppDomain domain = AppDomain.CreateDomain("LANConfigs", null, setup);
            return (LANConfigJobs)domain.CreateInstanceAndUnwrap(typeof(LANConfigJobs).Assembly.FullName, typeof(LANConfigJobs).FullName);
        }

        [Fact]
        public void BroadcastServerIsHeardByBroadcastReceiverWithItsData()
        {
            // The broadcast address is loopback, so the datagram never leaves this machine.
            BroadcastSettings settings = new BroadcastSettings(12941, 1) { BroadcastAddress = "127.0.0.1" };
            BroadcastReceiver receiver = new BroadcastReceiver(settings);
            ManualResetEventSlim heard = new ManualResetEventSlim();
            receiver.ReceivedDataEvent += (sender, e) => heard.Set();
            receiver.BeginListen();
            BroadcastServer server = new BroadcastServer(settings, @"PC\shareuser|\\PC\share1");
            server.Broadcast();
            try
            {
                // The wait is bounded at 10 seconds; if nothing is heard, Wait returns false and
                // the test fails instead of hanging.
                Assert.True(heard.Wait(10000));
                Assert.Equal(@"PC\shareuser|\\PC\share1", receiver.DataReceived);
            }
            finally
            {
                // This sits in finally so the server stops even when an assertion throws.
                server.CancelBroadcast();
                // After one message the receiver closes its socket itself.
                if (!heard.IsSet)
                    receiver.CancelListen();
            }
        }

        [Fact]
        public void AServerStartsAgainAfterItStopped()
        {
            // Unlike the jobs, this opens the settings file directly in the test domain.
            LANConfigManager server = new LANConfigManager(LANConfigManager.AppModes.Server, OpenSettings("LANConfigs.Tests.config"));

            server.StartServer();
            server.StopServer();
            // The test passes only if the second start throws nothing after a stop, and IsStarted
            // is false at the end.
            server.StartServer();
            server.StopServer();

            Assert.False(server.IsStarted);
        }

        [Fact]
        public void SettingsAreSavedToTheFileTheyWereReadFrom()
        {
            // Working on a copy in a fresh folder keeps the shared test config unchanged for the
            // other tests.
            string file = Path.Combine(TestSettings.NewFolder(), "LANConfigs.config");
            File.Copy("LANConfigs.Tests.config", file);

            LANConfigSettings settings = OpenSettings(file);
            settings.LANConfigBroadcastInterval = 5;
            settings.SaveSettings();

            // A new Configuration object is opened, so the value must come from the file on disk
            // rather than from the saved instance.
            Assert.Equal(5, OpenSettings(file).LANConfigBroadcastInterval);
        }

        private static LANConfigSettings OpenSettings(string file)
        {
            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
            // A full path is used so the mapped file doesn't depend on how the configuration
            // system resolves relative names.
            fileMap.ExeConfigFilename = Path.GetFullPath(file);
            return new LANConfigSettings(ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None));
        }

        [Fact]
        public void ReceiverGetsTheServedFilesAndWritesThemIntoItsConfigFolderAfterABackup()
        {
            // Larger than the 16 KB that WCF lets an array have by default.
            string served = new string('x', 20000);

            string[] backupFileAndRewritten = Jobs.ReceiveServedFile("old", served);

            // Expected: the backup holds the old text, the file holds the served text, and its
            // write time moved past 2000.
            Assert.Equal(new[] { "old", served, "True" }, backupFileAndRewritten);
        }

        [Fact]
        public void ReceiverStepFailsWhenTheServerListsNoFiles()
        {
            Assert.Equal("failed", Jobs.RequestFromAServerWithNoFiles());
        }

        [Fact]
        public void AFileNameClimbingOutOfTheServedFolderGetsNoBytes()
        {
            Assert.Null(Jobs.GetBytesOfAFileBesideTheServedFolder());
        }
    }

    /// <summary>
    /// Runs in the domain whose App.config is LANConfigs.Tests.config.
    /// </summary>
    public class LANConfigJobs : MarshalByRefObject
    {
        private const string ServedFilename = "LANConfigTest-extension.json";

        /// <summary>
        /// Returning null gives the remote object an unlimited lease, so the static proxy stays
        /// usable for the whole test run.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Starts a server on the LAN settings file that this domain's App.config names.
        /// </summary>
        private static LANConfigManager StartServer()
        {
            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
            // The settings file is the one named by this domain's App.config, found in the
            // installed-app path.
            fileMap.ExeConfigFilename = Path.Combine(ConfigSettingsHelper.GetInstalledAppPath(), ConfigurationManager.AppSettings["LANConfigsFilename"]);
            LANConfigManager server = new LANConfigManager(LANConfigManager.AppModes.Server, new LANConfigSettings(ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None)));
            server.StartServer();
            return server;
        }

        /// <summary>
        /// Serves a file, runs the receiver's steps and returns the receiver's backup, its file and
        /// whether it wrote that file.
        /// </summary>
        public string[] ReceiveServedFile(string before, string after)
        {
            string servedFile = Path.Combine(ConfigHelper.GetConfigPathByType(SettingTypes.AllUsers), ServedFilename);
            File.WriteAllText(servedFile, before);
            LANConfigManager server = StartServer();
            try
            {
                ReceiverManager receiver = new ReceiverManager();
                // Discovery runs on a pool thread with a 15 second limit. A null result makes the
                // array comparison fail.
                if (!Task.Run(() => receiver.DiscoverBroadcastingConfigServer()).Wait(15000))
                    return null;
                receiver.RequestRemoteConfigFiles();
                receiver.BackupLocalConfigFiles();
                // Both ends share one folder here, so the served copy changes after the list was
                // taken, as a remote copy that differs from the local one would.
                File.WriteAllText(servedFile, after);
                // The write time is backdated to 2000, so a later year after
                // ReplaceLocalConfigFiles shows the receiver rewrote the file.
                File.SetLastWriteTimeUtc(servedFile, new DateTime(2000, 1, 1));
                receiver.ReplaceLocalConfigFiles();

                return new[] { File.ReadAllText(servedFile + ".bak"), File.ReadAllText(servedFile), (File.GetLastWriteTimeUtc(servedFile).Year > 2000).ToString() };
            }
            finally
            {
                // Cleanup runs even on failure, so leftover files can't affect later runs.
                server.StopServer();
                File.Delete(servedFile);
                File.Delete(servedFile + ".bak");
            }
        }

        /// <summary>
        /// Runs the receiver's request against a server whose folder holds no file it serves.
        /// </summary>
        public string RequestFromAServerWithNoFiles()
        {
            LANConfigManager server = StartServer();
            try
            {
                ReceiverManager receiver = new ReceiverManager();
                // "not found" is kept apart from "failed" and "passed", so a failed assertion
                // shows which step went wrong.
                if (!Task.Run(() => receiver.DiscoverBroadcastingConfigServer()).Wait(15000))
                    return "not found";
                try
                {
                    receiver.RequestRemoteConfigFiles();
                    return "passed";
                }
                catch (Exception)
                {
                    // Any exception counts as failure; the test expects one because the server's
                    // folder holds no served file.
                    return "failed";
                }
            }
            finally
            {
                server.StopServer();
            }
        }

        public byte[] GetBytesOfAFileBesideTheServedFolder()
        {
            string configFolder = ConfigHelper.GetConfigPathByType(SettingTypes.AllUsers);
            // A file with the served name is placed one level above the config folder.
            string outsideFile = Path.Combine(Directory.GetParent(configFolder).FullName, ServedFilename);
            File.WriteAllText(outsideFile, "outside");
            try
            {
                // The name climbs one folder up with "..". The test expects null, not the bytes
                // written above.
                return new LANConfigServiceV1().GetConfigFileBytes(".." + Path.DirectorySeparatorChar + ServedFilename);
            }
            finally
            {
                File.Delete(outsideFile);
            }
        }
    }
}
