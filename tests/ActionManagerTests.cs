/*
 * Drives the token and folder action managers end to end. DropToken configures the installed Forum
 * export, starts a token manager on fresh folders, and drops a token file into the watched folder.
 * It then returns the statuses the manager raised, and the token tests assert on the exported file
 * and those statuses. The folder test runs a recording extension through the folder decorator and
 * compares the calls it logged. The other two tests check that bad folder paths surface as InError
 * or as an exception that the watcher recovers from. Being in the EhrStub collection keeps these
 * tests from running in parallel with the others in it.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using RENVAREX.Bridge.Extensions.ForumExtension.Configs;
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.ActionManager;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using Xunit;
using Status = RENVAREX.EvveTix.BridgeShared.ActionManager.ActionManagerStatusEventArgs.Status;

namespace RENVAREX.EvveTix.Tests
{
    /// <summary>
    /// 007's action managers: the token workflow through the installed Forum extensions against the
    /// EHR service stand-in, and the folder action.
    /// </summary>
    [Collection("EhrStub")]
    public class ActionManagerTests
    {
        /// <summary>
        /// This is the key into the installed-extensions dictionary whose system settings DropToken
        /// edits and saves.
        /// </summary>
        private const string ForumExport = "RENVAREX.Bridge.Extensions.ForumExtension.ExportPatientDemographics";

        [Fact]
        public void AKnownTokenFileIsExportedToTheWorklistAndArchived()
        {
            string worklist;
            // The assertions below rely on the service answering this token with patient 42,
            // family name Lee and an accession containing ACN_7.
            List<Status> statuses = DropToken("ABC123", out worklist);

            // The extension names its file worklist + "\" + name.
            string exported = File.ReadAllText(worklist + "\\PatientDemographics_42.xml");
            Assert.Contains("<emr:family_name>Lee</emr:family_name>", exported);
            Assert.Contains("ACN_7", exported);
            Assert.Contains(Status.Complete, statuses);
            Assert.DoesNotContain(Status.InError, statuses);
        }

        [Fact]
        public void AnUnknownTokenIsInErrorAndExportsNothing()
        {
            string worklist;
            List<Status> statuses = DropToken("NOSUCH", out worklist);

            Assert.Contains(Status.InError, statuses);
            Assert.DoesNotContain(Status.Complete, statuses);
            // NewFolder makes the worklist's parent, so a file anywhere under it fails this check,
            // not only a file in the worklist itself.
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(worklist), "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void TheFolderDecoratorRunsTheExtensionNamedByTheRuntimeContext()
        {
            SharedConfigSettings settings = TestSettings.Load();
            string folder = TestSettings.NewFolder();
            AppExtRuntimeContext context = new AppExtRuntimeContext();
            // These arguments use the /Name:value form. CanExecute's record proves that the Folder
            // value reaches the extension's RunTimeArguments.
            context.PopulateRuntimeArguments(new[] { "/ActionType:Folder", "/AppExtension:RENVAREX.EvveTix.Tests",
                "/Class:RENVAREX.EvveTix.Tests.RecordingFolderExtension", "/Folder:" + folder });
            ActionManagerBase manager = new FolderActionManagerDecorator(new LocalActionManager(settings, context), settings, context);
            List<Status> statuses = new List<Status>();
            manager.StatusChangedEvent += (sender, e) => statuses.Add(e.CurrentStatus);
            // Calls is static and shared, so it is cleared here; records left from an earlier run
            // would break the exact sequence check.
            RecordingFolderExtension.Calls.Clear();

            manager.Execute();

            // The order is checked exactly. Configure must never be called, and the folder check
            // comes before Initialize.
            Assert.Equal(new[] { "CanExecute " + folder, "Initialize", "Execute", "Cleanup" }, RecordingFolderExtension.Calls);
            Assert.Equal(new List<Status> { Status.Begin, Status.Complete }, statuses);
        }

        [Fact]
        public void ATokenFolderThatCannotBeMadeIsInErrorNotReady()
        {
            SharedConfigSettings settings = TestSettings.Load();
            // A plain file sits where a folder is needed, so the watched token directory beneath
            // it can never be created.
            string file = Path.Combine(TestSettings.NewFolder(), "file");
            File.WriteAllText(file, "");
            settings.WatchedTokenDirectory = Path.Combine(file, "tokens");
            TokenActionManager manager = new TokenActionManager(settings, new AppExtRuntimeContext());
            List<Status> statuses = new List<Status>();
            manager.StatusChangedEvent += (sender, e) => statuses.Add(e.CurrentStatus);

            manager.Initialize();

            // Exactly one status is expected, so any Ready or Begin raised before the failure
            // would fail the test.
            Assert.Equal(new List<Status> { Status.InError }, statuses);
        }

        [Fact]
        public void TheTokenFolderWatcherWatchesAgainAfterAFailedChange()
        {
            string root = TestSettings.NewFolder();
            File.WriteAllText(Path.Combine(root, "file"), "");
            var watcher = new DirectoryWatcher(Path.Combine(root, "a"), Path.Combine(root, "archive"), null);
            // ThrowsAny also accepts subclasses of IOException, since the new path runs through a
            // file.
            Assert.ThrowsAny<IOException>(() => watcher.ConfigSettingsChanged(Path.Combine(root, "file", "b"), Path.Combine(root, "archive"), null));

            // This valid change must still work after the failed one, so the watcher has to
            // recover and watch again.
            watcher.ConfigSettingsChanged(Path.Combine(root, "c"), Path.Combine(root, "archive"), null);
            var created = new BlockingCollection<string>();
            watcher.DirectoryWatcherChanged += (o, e) => created.Add(e.Message);
            File.WriteAllText(Path.Combine(root, "c", "token.txt"), "ABC123");

            string message;
            // The event may arrive on another thread, so the test waits on a BlockingCollection
            // for up to 10 seconds.
            Assert.True(created.TryTake(out message, 10000));
            Assert.Contains("token.txt", message);
            watcher.Stop();
        }

        /// <summary>
        /// Configures the Forum export into a new worklist folder, leaves the other token extensions
        /// never saved, drops the token into the watched folder and waits for the token manager to
        /// archive it.
        /// </summary>
        private static List<Status> DropToken(string token, out string worklist)
        {
            SharedConfigSettings settings = TestSettings.Load();
            string root = TestSettings.NewFolder();
            settings.WatchedTokenDirectory = Path.Combine(root, "tokens");
            settings.ArchiveTokenDirectory = Path.Combine(root, "archive");
            // The worklist lives under its own fresh folder, apart from root, so the unknown-token
            // test sees only export output there.
            worklist = Directory.CreateDirectory(Path.Combine(TestSettings.NewFolder(), "worklist")).FullName;

            ConfigManager configManager = new ConfigManager(new AppExtInfo().GetInstalledExtensionsInfo(settings.AppExtSearchPattern)[ForumExport]);
            ConfigSettings forumSettings = (ConfigSettings)configManager.PrepareForEdit(SettingTypes.System);
            forumSettings.EMRWorklistDirectory = worklist;
            // The Forum viewer extension shares these settings and starts this command.
            forumSettings.LaunchForumCommand = "/bin/true";
            configManager.SaveSettings();
            foreach (string unsaved in new[] { "LocalFileExtension", "OptosExtension", "OptovueExtension" })
            {
                File.Delete(Path.Combine(ConfigHelper.GetConfigPathByType(SettingTypes.System), "RENVAREX.Bridge.Extensions." + unsaved + ".json"));
            }

            List<Status> statuses = new List<Status>();
            TokenActionManager manager = new TokenActionManager(settings, new AppExtRuntimeContext());
            // Status events can come from the watcher's thread, so every access to the list is
            // locked.
            manager.StatusChangedEvent += (sender, e) => { lock (statuses) { statuses.Add(e.CurrentStatus); } };
            manager.Initialize();
            manager.Execute();

            File.WriteAllText(Path.Combine(root, "token.tmp"), token);
            // The file is written outside the watched folder and then moved in, so the watcher
            // never sees a half-written token.
            File.Move(Path.Combine(root, "token.tmp"), Path.Combine(settings.WatchedTokenDirectory, "token.txt"));
            // This polls for the archived token for up to 15 seconds: 150 checks, 100 ms apart.
            for (int i = 0; i < 150 && !File.Exists(Path.Combine(settings.ArchiveTokenDirectory, "token.txt")); i++)
            {
                Thread.Sleep(100);
            }
            // The extra wait lets statuses raised after the archive move arrive before the
            // snapshot is taken.
            Thread.Sleep(200);
            List<Status> raised;
            lock (statuses)
            {
                raised = statuses.ToList();
            }
            manager.Cleanup();

            // Both known and unknown tokens must end up archived.
            Assert.True(File.Exists(Path.Combine(settings.ArchiveTokenDirectory, "token.txt")));
            return raised;
        }
    }

    /// <summary>
    /// A local extension that records the calls the host makes.
    /// </summary>
    public class RecordingFolderExtension : LocalAppExtensionBase
    {
        /// <summary>
        /// The manager builds this extension itself from the /Class argument, so the test never
        /// holds the instance and the record has to be static.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();

        public RecordingFolderExtension(SharedConfigSettings sharedConfigSettings, AppExtRuntimeContext context)
            : base(sharedConfigSettings, context)
        {
        }

        public override bool IsConfigured() { return true; }
        public override void Configure() { Calls.Add("Configure"); }
        public override bool CanExecute() { Calls.Add("CanExecute " + ExtensionRuntimeContext.RunTimeArguments["Folder"]); return true; }
        public override void Initialize() { Calls.Add("Initialize"); }
        public override void Execute() { Calls.Add("Execute"); }
        public override void Cleanup() { Calls.Add("Cleanup"); }
    }
}
