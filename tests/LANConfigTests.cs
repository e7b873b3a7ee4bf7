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
    /// The LAN configs jobs on loopback: LANConfigs.Tests.config (named by the test App.config)
    /// hosts, advertises and broadcasts on 127.0.0.1.
    /// </summary>
    public class LANConfigTests
    {
        private const string ServedFilename = "LANConfigTest-extension.json";

        private static LANConfigSettings ReadTestSettings()
        {
            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
            fileMap.ExeConfigFilename = Path.Combine(ConfigSettingsHelper.GetInstalledAppPath(), ConfigurationManager.AppSettings["LANConfigsFilename"]);
            return new LANConfigSettings(ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None));
        }

        [Fact]
        public void BroadcastServerIsHeardByBroadcastReceiverWithItsData()
        {
            BroadcastSettings settings = new BroadcastSettings(12941, 1) { BroadcastAddress = "127.0.0.1" };
            BroadcastReceiver receiver = new BroadcastReceiver(settings);
            ManualResetEventSlim heard = new ManualResetEventSlim();
            receiver.ReceivedDataEvent += (sender, e) => heard.Set();
            receiver.BeginListen();
            BroadcastServer server = new BroadcastServer(settings, @"PC\shareuser|\\PC\share1");
            server.Broadcast();
            try
            {
                Assert.True(heard.Wait(10000));
                Assert.Equal(@"PC\shareuser|\\PC\share1", receiver.DataReceived);
            }
            finally
            {
                server.CancelBroadcast();
                // After one message the receiver closes its socket itself.
                if (!heard.IsSet)
                    receiver.CancelListen();
            }
        }

        [Fact]
        public void ReceiverGetsTheServedFilesAndWritesThemIntoItsConfigFolderAfterABackup()
        {
            string configFolder = ConfigHelper.GetConfigPathByType(SettingTypes.AllUsers);
            string servedFile = Path.Combine(configFolder, ServedFilename);
            File.WriteAllText(servedFile, "old");
            LANConfigManager server = new LANConfigManager(LANConfigManager.AppModes.Server, ReadTestSettings());
            server.StartServer();
            try
            {
                ReceiverManager receiver = new ReceiverManager();
                Assert.True(Task.Run(() => receiver.DiscoverBroadcastingConfigServer()).Wait(15000));
                receiver.RequestRemoteConfigFiles();
                receiver.BackupLocalConfigFiles();
                // Both ends share one folder here, so the served copy changes after the list was
                // taken, as a remote copy that differs from the local one would.
                File.WriteAllText(servedFile, "newer content");
                receiver.ReplaceLocalConfigFiles();

                Assert.Equal("old", File.ReadAllText(servedFile + ".bak"));
                Assert.Equal("newer content", File.ReadAllText(servedFile));
            }
            finally
            {
                server.StopServer();
                File.Delete(servedFile);
                File.Delete(servedFile + ".bak");
            }
        }

        [Fact]
        public void AFileNameClimbingOutOfTheServedFolderGetsNoBytes()
        {
            string configFolder = ConfigHelper.GetConfigPathByType(SettingTypes.AllUsers);
            string outsideFile = Path.Combine(Directory.GetParent(configFolder).FullName, ServedFilename);
            File.WriteAllText(outsideFile, "outside");
            try
            {
                Assert.Null(new LANConfigServiceV1().GetConfigFileBytes(".." + Path.DirectorySeparatorChar + ServedFilename));
            }
            finally
            {
                File.Delete(outsideFile);
            }
        }
    }
}
