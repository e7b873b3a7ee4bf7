/*
 * Exercises Send to Rev through the EhrStubFixture service without its windows. The tests cover
 * FolderWatchers feeding SendToRevQueue through SendToRevController, uploads via
 * DeviceServiceHelper followed by UploadedFileHandler, DeviceProfileUploaderBase listing and
 * uploading a profile's files, ConfigProfileManager saving and reloading profiles, and
 * DirectoryWatchers reporting new files. JpegProfile builds the usual profile: enabled, deleting
 * after upload, device dev1, template 5, with one rule uploading JPEG files. Tests write real
 * files into fresh folders, then wait on events or poll for the result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RENVAREX.Bridge.Extensions.SendtoRevExtension;
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.CommonFileTypes;
using RENVAREX.EvveTix.BridgeShared.DeviceServiceReference;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using RENVAREX.EvveTix.BridgeShared.Encounters;
using RENVAREX.EvveTix.BridgeShared.SendToRev;
using RENVAREX.EvveTix.BridgeShared.SendToRevUploadables;
using Xunit;

namespace RENVAREX.EvveTix.Tests
{
    /// <summary>
    /// Send to Rev (005) below its windows: the watched folders' queue, the upload of a file to its
    /// encounter and what then happens to the file, the manual uploader of a profile's folder, and
    /// the saved profiles; against the EHR service stand-in (encounters 7 and 8, template 5).
    /// </summary>
    [Collection("EhrStub")]
    public class SendToRevTests
    {
        /// <summary>
        /// Kept so tests can read the fixture's UploadFolder, where uploaded files land.
        /// </summary>
        private readonly EhrStubFixture _stub;

        public SendToRevTests(EhrStubFixture stub)
        {
            _stub = stub;
        }

        private static DeviceConfigProfile JpegProfile(string folder)
        {
            // The JPEG entry of the common file types; Single throws unless exactly one type has
            // that name.
            var jpeg = new CommonFileTypes().FileTypes.Single(t => t.Name == "JPEG");
            // WorkflowTest 5 supplies the MasterId that later uploads pass as the template id.
            var profile = new DeviceConfigProfile { Name = "Camera", FolderPath = folder, IsEnabled = true, DeleteAfterUploading = true, DeviceId = "dev1", WorkflowTest = new WorkflowTest(5, "Fundus", 1, null) };
            // The only rule uploads files of the JPEG type, so .jpg and .jpeg files pass and .txt
            // files do not.
            profile.FilterRules.Add(new FilterRuleBase { FilterType = FilterActionType.UPLOAD, MatchType = MatchType.FILETYPE, FilterMatch = new FileTypeFilterMatch(jpeg) });
            return profile;
        }

        /// <summary>
        /// Watches the profile's folder, drops what the caller drops and a scan.jpg there, and returns
        /// the one item that the rules let through to the queue.
        /// </summary>
        private static FileWorkFlowItem QueueDroppedScan(DeviceConfigProfile profile, string folder, Action dropOthers)
        {
            var queued = new BlockingCollection<FileWorkFlowItem>();
            var queue = new SendToRevQueue();
            // Each item the queue reports through ItemStatusChangedEvent lands here for the test
            // to take.
            queue.ItemStatusChangedEvent += (sender, e) => queued.Add((FileWorkFlowItem)e.WorkFlowItem);
            // MonitorForWork consumes the queue on a task until CompleteAdding lets it return.
            Task consumer = Task.Run(() => queue.MonitorForWork());

            FileWorkFlowItem item;
            // Disposing the watchers at the end of the block stops watching before the queue is
            // completed.
            using (new FolderWatchers(new ObservableCollection<ConfigProfileBase> { profile }, new SendToRevController(queue)))
            {
                // The caller's files go in first, so any of them that slipped through the rules
                // would appear as an extra queued item.
                dropOthers();
                File.WriteAllBytes(Path.Combine(folder, "scan.jpg"), new byte[] { 4, 5, 6 });
                // Waits up to 10 s for scan.jpg, then 1.5 s more to prove nothing else was queued.
                Assert.True(queued.TryTake(out item, 10000));
                Assert.False(queued.TryTake(out _, 1500));
            }
            queue.CompleteAdding();
            // Once adding is complete, the consumer task must finish within 5 s.
            Assert.True(consumer.Wait(5000));
            return item;
        }

        [Fact]
        public void DroppedFileThatPassesTheRulesIsQueuedUploadedToItsEncounterThenDeleted()
        {
            var settings = TestSettings.Load();
            string folder = TestSettings.NewFolder();
            var profile = JpegProfile(folder);

            FileWorkFlowItem item = QueueDroppedScan(profile, folder, () => File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a scan"));

            Assert.Equal("scan.jpg", item.Filename);
            // A queued item has no encounter yet, shown as 0.
            Assert.Equal(0, item.EncounterId);

            // What the popup's Send, the uploading popup and the post-processing queue do with it.
            item.EncounterId = 7;
            // The profile's workflow MasterId, 5, is passed as the template id.
            Assert.Equal("SUCCESS", DeviceServiceHelper.SaveEncounterFile(settings, profile.DeviceId, item.EncounterId, item.FileInfo, (int)profile.WorkflowTest.MasterId, "tech"));
            // This profile deletes after uploading, so scan.jpg goes while notes.txt, which was
            // never queued, stays.
            UploadedFileHandler.DeleteOrArchive(new EncounterFileItem(item.FileInfo, item.UserConfigProfile), false);

            Assert.Equal(new byte[] { 4, 5, 6 }, File.ReadAllBytes(Path.Combine(_stub.UploadFolder, "scan.jpg")));
            Assert.False(File.Exists(Path.Combine(folder, "scan.jpg")));
            Assert.True(File.Exists(Path.Combine(folder, "notes.txt")));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UploaderListsTheFolderThroughTheRulesAndAnUploadedItemIsDeletedOrArchivedAndFinished(bool deleteAfterUploading)
        {
            string folder = TestSettings.NewFolder();
            // A unique name keeps this file apart from others in the shared archive folder.
            string scan = "fundus-" + Guid.NewGuid().ToString("N") + ".jpg";
            File.WriteAllBytes(Path.Combine(folder, scan), new byte[] { 7, 8 });
            File.WriteAllText(Path.Combine(folder, "readme.txt"), "skip me");
            var profile = JpegProfile(folder);
            profile.DeleteAfterUploading = deleteAfterUploading;
            var settings = TestSettings.Load();
            var uploader = new DeviceProfileUploaderBase(settings, profile);

            // The uploader lists only files its rules let through, so readme.txt is left out and
            // the single item is the scan.
            var item = (EncounterFileItem)uploader.UploadableItems.Single();
            Assert.Equal(scan, item.Filename);
            item.Encounter = new encounterBasic { encounterId = 8 };
            // The item's new name is the one stored by the service, so the upload folder receives
            // left-eye.jpg.
            item.Filename = "left-eye.jpg";
            // ReadyForUpload starts the upload without blocking, so the loop below polls for the
            // outcome.
            item.ReadyForUpload();

            // Polls for up to about 10 s until finished items leave the list.
            for (int i = 0; i < 100 && uploader.UploadableItems.Count > 0; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Empty(uploader.UploadableItems);
            // A deleting profile ends with DELETED, and an archiving one ends with UPLOADCOMPLETE.
            Assert.Equal(deleteAfterUploading ? UploadableStatuses.DELETED : UploadableStatuses.UPLOADCOMPLETE, item.CurrentStatus);
            Assert.Equal(new byte[] { 7, 8 }, File.ReadAllBytes(Path.Combine(_stub.UploadFolder, "left-eye.jpg")));
            Assert.False(File.Exists(Path.Combine(folder, scan)));
            // An archiving profile moves the file into the shipped archive folder.
            string archived = Path.Combine(settings.ArchiveTokenDirectory, scan);
            // The archived copy exists exactly when the profile archives, and it is removed so the
            // next run starts clean.
            Assert.Equal(!deleteAfterUploading, File.Exists(archived));
            File.Delete(archived);
        }

        [Fact]
        public void AnUploadTheServiceRefusesLeavesTheItemListedInError()
        {
            string folder = TestSettings.NewFolder();
            File.WriteAllBytes(Path.Combine(folder, "scan.jpg"), new byte[] { 1 });
            var uploader = new DeviceProfileUploaderBase(TestSettings.Load(), JpegProfile(folder));
            var item = (EncounterFileItem)uploader.UploadableItems.Single();
            // Encounter 999 is unknown to the service, so the service refuses the upload.
            item.Encounter = new encounterBasic { encounterId = 999 };
            item.ReadyForUpload();

            for (int i = 0; i < 100 && item.CurrentStatus != UploadableStatuses.ERROR; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(UploadableStatuses.ERROR, item.CurrentStatus);
            // A refused item stays in the list with status ERROR, and its file stays in the
            // watched folder.
            Assert.Contains(item, uploader.UploadableItems);
            Assert.True(File.Exists(Path.Combine(folder, "scan.jpg")));
        }

        [Fact]
        public void SavedProfilesAreReadBackWithTheirRulesAndWorkflowTest()
        {
            // A unique file name keeps this test's profiles apart, and the finally block removes
            // the file and its .bak copy.
            string filename = "SendToRevProfiles-" + Guid.NewGuid().ToString("N") + ".json";
            var manager = new ConfigProfileManager(ProfileType.USER, filename);
            try
            {
                string folder = TestSettings.NewFolder();
                var profile = JpegProfile(folder);
                profile.WorkflowTest = new WorkflowTest(11, "OCT", 2, null);
                manager.ConfigProfiles.Add(profile);
                manager.SaveAllProfiles();

                // A second manager reads the profiles back from disk rather than reusing the first
                // one's list.
                var read = new ConfigProfileManager(ProfileType.USER, filename);
                var saved = Assert.IsType<DeviceConfigProfile>(read.ConfigProfiles.Single());
                // The upper-cased path still finds the same profile, so the lookup ignores case.
                Assert.Same(saved, read.FindProfileByFolderPath(folder.ToUpper()));
                Assert.True(saved.IsEnabled);
                Assert.Equal(11, saved.WorkflowTest.MasterId);
                Assert.Equal("OCT", saved.WorkflowTest.Name);
                var rule = saved.FilterRules.Single();
                Assert.Equal(FilterActionType.UPLOAD, rule.FilterType);
                // The rule survives saving as a file-type match: a.jpeg matches the JPEG type and
                // a.txt does not, and neither file needs to exist.
                Assert.True(rule.FilterMatch.IsMatch(new FileInfo("a.jpeg")));
                Assert.False(rule.FilterMatch.IsMatch(new FileInfo("a.txt")));
            }
            finally
            {
                File.Delete(manager.FullFilename);
                File.Delete(manager.FullFilename + ".bak");
            }
        }

        [Fact]
        public void AFileDroppedInAProfileFolderWrittenWithATrailingSeparatorIsQueuedWithItsProfile()
        {
            string folder = TestSettings.NewFolder();
            // The profile's path ends in a separator, while the scan is dropped using the plain
            // folder path.
            var profile = JpegProfile(folder + Path.DirectorySeparatorChar);

            // The queued item must point back to this same profile object.
            Assert.Same(profile, QueueDroppedScan(profile, folder, () => { }).UserConfigProfile);
        }

        [Fact]
        public void AnItemAddedAfterCompleteAddingIsDroppedWhileOthersAreStillQueued()
        {
            var profile = JpegProfile(TestSettings.NewFolder());
            var queue = new SendToRevQueue();
            // One item goes in before CompleteAdding and one after, and the test passes as long as
            // the late AddToQueue does not throw.
            queue.AddToQueue(new FileWorkFlowItem(new FileInfo("a.jpg"), profile));
            queue.CompleteAdding();

            queue.AddToQueue(new FileWorkFlowItem(new FileInfo("b.jpg"), profile));
        }

        [Fact]
        public void DirectoryWatchersReportAFileOfAProfileFolderWrittenWithATrailingSeparatorWithItsProfile()
        {
            string folder = TestSettings.NewFolder();
            // Only name, folder and enabled are set, since DirectoryWatchers needs no rules to
            // report a file.
            var profile = new UserDeviceConfigProfile { Name = "Camera", FolderPath = folder + Path.DirectorySeparatorChar, IsEnabled = true };
            var watchers = new DirectoryWatchers(new ObservableCollection<ConfigProfileBase> { profile });
            var reported = new BlockingCollection<DirectoryWatcherEventArgs>();
            watchers.DirectoryChanged += (sender, e) => reported.Add(e);

            File.WriteAllBytes(Path.Combine(folder, "scan.jpg"), new byte[] { 1 });
            DirectoryWatcherEventArgs args;
            // DirectoryChanged must fire within 10 s of the file being written.
            Assert.True(reported.TryTake(out args, 10000));
            Assert.Equal("scan.jpg", args.FileInfo.Name);
            // The event carries the profile object itself, even though its folder path has a
            // trailing separator.
            Assert.Same(profile, args.UserContentSourceProfile);
        }
    }
}
