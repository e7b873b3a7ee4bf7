/*
 * Covers three parts of the manager program's start. SingleInstanceChannel hands a later launch's
 * command line to the first instance. The default SharedConfigSettings name the base classes that
 * installed extensions are sorted by. AppInstall fails when an install step throws. No fixture is
 * used, and the installer test resets log4net before it ends.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Shell;
using RENVAREX.EvveTix.BridgeManager.Installation;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using Xunit;

namespace RENVAREX.EvveTix.Tests
{
    /// <summary>
    /// The main program's start: a later launch handing its arguments to the running instance,
    /// the shipped settings it starts from, and its installer step.
    /// </summary>
    public class ManagerTests
    {
        [Fact]
        public void LaterLaunchHandsItsArgumentsToTheRunningInstance()
        {
            // A unique channel name per run keeps this test from meeting any other registered
            // instance.
            string name = "evvetix-test-" + Guid.NewGuid().ToString("N");
            // The first instance's callback adds each argument list it receives here, which lets
            // the test wait for delivery with a timeout.
            BlockingCollection<IList<string>> received = new BlockingCollection<IList<string>>();
            string[] laterArgs =
            {
                @"C:\EvveTix\RENVAREX.EvveTix.BridgeManager.exe",
                "/ActionType:Folder",
                "/AppExtension:RENVAREX.Bridge.Extensions.SendtoRevExtension",
                "/Class:RENVAREX.Bridge.Extensions.SendtoRevExtension.SendFolder",
                @"/Folder:C:\Scans\Patient 7"
            };

            using (SingleInstanceChannel first = new SingleInstanceChannel(name))
            {
                // The first registrant gets true and becomes the receiver of later launches.
                Assert.True(first.Register(new[] { "first.exe" }, received.Add));
                using (SingleInstanceChannel later = new SingleInstanceChannel(name))
                {
                    // The later registrant gets false and hands its arguments over, so it needs no
                    // callback.
                    Assert.False(later.Register(laterArgs, null));
                }

                IList<string> handedOver;
                // Delivery is awaited for up to 5 seconds, and the list must arrive whole, exe
                // path included, in the same order.
                Assert.True(received.TryTake(out handedOver, 5000));
                Assert.Equal(laterArgs, handedOver);
            }
        }

        [Fact]
        public void ShippedConfigNamesTheBaseClassesTheInstalledExtensionsAreMatchedAgainst()
        {
            SharedConfigSettings settings = new SharedConfigSettings();

            // The shipped strings must equal the real base class names, because installed
            // extensions are matched against these strings.
            Assert.Equal(typeof(TokenAppExtensionBase).Name, settings.TokenAppExtBase);
            Assert.Equal(typeof(LocalAppExtensionBase).Name, settings.LocalAppExtBase);

            Dictionary<string, AppExtInfoType> installed = new AppExtInfo().GetInstalledExtensionsInfo(settings.AppExtSearchPattern);
            Assert.Equal(settings.TokenAppExtBase, installed["RENVAREX.Bridge.Extensions.OptovueExtension.LaunchRevue"].AppExtBaseClassName);
            // The shipped startup class of Send to Rev is a local extension, while LaunchRevue is
            // a token one.
            Assert.Equal(settings.LocalAppExtBase, installed[settings.SendToRevStartupClass].AppExtBaseClassName);
            // Every extension found by the shipped search pattern derives from one of these two
            // base classes.
            Assert.All(installed.Values, p => Assert.Contains(p.AppExtBaseClassName, new[] { settings.TokenAppExtBase, settings.LocalAppExtBase }));
        }

        [Fact]
        public void AFailingInstallStepFailsTheInstallSoSetupRollsBack()
        {
            // The installer's log goes to %TEMP%, which Mono does not set.
            Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath());
            AppInstall install = new AppInstall();
            // Mono's base install runs no step, and there the permission step fails instead.
            install.BeforeInstall += (sender, e) => { throw new InvalidOperationException("The base install failed."); };

            // Install must let the failure escape, and any exception type is accepted.
            Assert.ThrowsAny<Exception>(() => install.Install(new Hashtable()));
            // log4net's configuration is reset so this test's logging setup does not carry over
            // into later tests.
            log4net.LogManager.ResetConfiguration();
        }
    }
}
