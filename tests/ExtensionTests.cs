/*
 * Drives the Forum, LocalFile, Optos and Optovue extension assemblies from saved settings to their
 * output. SaveSettings stores an assembly's settings the way the configuration window does. Run
 * finds a class among the installed extensions, creates it with AppExtensionFactory, and calls
 * IsConfigured, CanExecute, Initialize, Execute and Cleanup in that order. The test then inspects
 * the file the extension wrote or the arguments its launched program got. Programs come from
 * NewScript and record their arguments in a sibling .args file, which ArgumentsGot waits for.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs;
using RENVAREX.EvveTix.BridgeShared.BridgeServiceReference;
using Xunit;
using ForumSettings = RENVAREX.Bridge.Extensions.ForumExtension.Configs.ConfigSettings;
using HL7Settings = RENVAREX.Bridge.Extensions.LocalFileExtension.Configs.ConfigSettings;
using OptosSettings = RENVAREX.Bridge.Extensions.OptosExtension.Configs.ConfigSettings;
using OptovueSettings = RENVAREX.Bridge.Extensions.OptovueExtension.Configs.ConfigSettings;

namespace RENVAREX.EvveTix.Tests
{
    /// <summary>
    /// The token extensions 001-004 as the manager runs them: found in AppExtensions.json, created by
    /// the factory, configured through their ConfigManager, then IsConfigured, CanExecute, Initialize,
    /// Execute and Cleanup against the EHR service stand-in (patient 42, encounter 7 in its data).
    /// A program an extension starts is a small script that writes the arguments it got, one a line.
    /// </summary>
    [Collection("EhrStub")]
    public class ExtensionTests
    {
        /// <summary>
        /// Assembly names; a class name is the assembly name plus a dot and the class, as in Forum
        /// + ".ExportPatientDemographics".
        /// </summary>
        private const string Forum = "RENVAREX.Bridge.Extensions.ForumExtension";
        private const string LocalFile = "RENVAREX.Bridge.Extensions.LocalFileExtension";
        private const string Optos = "RENVAREX.Bridge.Extensions.OptosExtension";
        private const string Optovue = "RENVAREX.Bridge.Extensions.OptovueExtension";

        /// <summary>
        /// Patient 42 with encounter 7. encounterIdSpecified is set so the generated service type
        /// treats encounterId as present.
        /// </summary>
        private static readonly searchTokenResponse PatientToken =
            new searchTokenResponse { patientId = 42, encounterId = 7, encounterIdSpecified = true };

        /// <summary>
        /// The fixture is taken only to join the EhrStub collection and is not stored, because
        /// these tests reach the service through TestSettings.
        /// </summary>
        public ExtensionTests(EhrStubFixture stub)
        {
        }

        [Fact]
        public void ForumExportWritesTheWorklistEntryOfThePatientAndEncounter()
        {
            string worklist = TestSettings.NewFolder();
            SaveSettings<ForumSettings>(Forum, s => { s.EMRWorklistDirectory = worklist; s.LaunchForumCommand = NewScript(); });

            Run(Forum + ".ExportPatientDemographics", PatientToken);

            // The worklist file is named after the patient id, so patient 42 gives
            // PatientDemographics_42.xml.
            string xml = File.ReadAllText(Path.Combine(worklist, "PatientDemographics_42.xml"));
            Assert.Contains("<emr:family_name>Lee</emr:family_name>", xml);
            Assert.Contains("<emr:given_name>Ann</emr:given_name>", xml);
            // The birth date is written as yyyyMMdd: 19800102 is the same date that the Optovue
            // test receives as 01/02/1980.
            Assert.Contains("<emr:patients_birth_date>19800102</emr:patients_birth_date>", xml);
            Assert.Contains("<emr:patients_sex>F</emr:patients_sex>", xml);
            // The accession number is ACN_ followed by the encounter id, so encounter 7 gives
            // ACN_7.
            Assert.Contains("<emr:accession_number>ACN_7</emr:accession_number>", xml);
        }

        [Fact]
        public void ForumExportWithoutAPatientCannotExecuteAndWritesNothing()
        {
            string worklist = TestSettings.NewFolder();
            SaveSettings<ForumSettings>(Forum, s => { s.EMRWorklistDirectory = worklist; s.LaunchForumCommand = NewScript(); });
            var extension = AppExtensionFactory.CreateTokenAppExtension(Forum, Forum + ".ExportPatientDemographics");

            // An empty token has no patient, so CanExecute refuses it. Execute is still called
            // afterwards to show that it writes nothing in that case.
            Assert.False(extension.CanExecute(TestSettings.Load(), new searchTokenResponse(), new AppExtRuntimeContext()));
            extension.Execute();
            Assert.Empty(Directory.GetFiles(worklist));
        }

        [Fact]
        public void ForumViewerStartsTheLaunchCommandForThePatient()
        {
            string script = NewScript();
            SaveSettings<ForumSettings>(Forum, s =>
            {
                s.EMRWorklistDirectory = TestSettings.NewFolder();
                s.LaunchForumCommand = script;
                s.ForumUsername = "doc";
                s.ForumPassword = "secret";
            });

            Run(Forum + ".LaunchForumViewer", PatientToken);

            // The script records one argument per line, so this array is the exact command line in
            // order: the credentials, the patient id, and the issuer as written.
            Assert.Equal(new[] { "-username", "doc", "-password", "secret", "-patientId", "42", "-issuerOfPatientId", "IxbeRio" }, ArgumentsGot(script));
        }

        [Fact]
        public void ForumViewerCannotExecuteOnceItsLaunchCommandIsGone()
        {
            string script = NewScript();
            // AlternateLaunchForumCommand is emptied so that no second program can keep CanExecute
            // true once the script is deleted.
            SaveSettings<ForumSettings>(Forum, s => { s.EMRWorklistDirectory = TestSettings.NewFolder(); s.LaunchForumCommand = script; s.AlternateLaunchForumCommand = string.Empty; });
            var viewer = AppExtensionFactory.CreateTokenAppExtension(Forum, Forum + ".LaunchForumViewer");

            Assert.True(viewer.CanExecute(TestSettings.Load(), PatientToken, new AppExtRuntimeContext()));
            File.Delete(script);
            // CanExecute looks for the launch file on every call, so deleting the file between the
            // two calls flips the result.
            Assert.False(viewer.CanExecute(TestSettings.Load(), PatientToken, new AppExtRuntimeContext()));
        }

        [Fact]
        public void ForumExportOfAnUnknownEncounterKeepsTheEarlierEntry()
        {
            string worklist = TestSettings.NewFolder();
            SaveSettings<ForumSettings>(Forum, s => { s.EMRWorklistDirectory = worklist; s.LaunchForumCommand = NewScript(); });
            Run(Forum + ".ExportPatientDemographics", PatientToken);
            string file = Path.Combine(worklist, "PatientDemographics_42.xml");
            string exported = File.ReadAllText(file);

            var extension = AppExtensionFactory.CreateTokenAppExtension(Forum, Forum + ".ExportPatientDemographics");
            // CanExecute accepts encounter 99 although the service does not know it. Execute then
            // leaves the file from the first run exactly as it was.
            Assert.True(extension.CanExecute(TestSettings.Load(), new searchTokenResponse { patientId = 42, encounterId = 99, encounterIdSpecified = true }, new AppExtRuntimeContext()));
            extension.Execute();

            Assert.Equal(exported, File.ReadAllText(file));
        }

        [Fact]
        public void HL7ExportWritesTheHeaderAndPatientSegments()
        {
            string exportFolder = TestSettings.NewFolder();
            SaveSettings<HL7Settings>(LocalFile, s => { s.EnableHL7Export = true; s.HL7ExportPath = exportFolder; });

            Run(LocalFile + ".HL7PatientDemographics", PatientToken);

            // The pattern fixes patient id 42 in the file name and leaves the tail open, and
            // Assert.Single requires that exactly one such file exists.
            string file = Assert.Single(Directory.GetFiles(exportFolder, "i-1-42-*.txt"));
            string[] lines = File.ReadAllLines(file);
            // HL7 message header: the field separator and the encoding characters ^~\& come first,
            // then the sending and receiving fields, 42, message type ADT^A01 and 42 again.
            Assert.StartsWith("MSH|^~\\&|20/20 Exam Room|1|20/20 Call Center|20/20 Call Center|42|ADT^A01^ADT_A01|42", lines[0]);
            Assert.Equal("EVN|A04", lines[1]);
            // The PID segment holds the patient id, last^first name and the yyyyMMdd birth date.
            Assert.Equal("PID|42|Lee^Ann|19800102", lines[2]);

            // Patient 45 has no birth date: the PID segment is still written, its date left empty.
            Run(LocalFile + ".HL7PatientDemographics", new searchTokenResponse { patientId = 45 });
            // Each patient gets its own file in the same folder, so the 45 pattern finds the
            // second run's file.
            Assert.Equal("PID|45|Park^Dan|", File.ReadAllLines(Assert.Single(Directory.GetFiles(exportFolder, "i-1-45-*.txt")))[2]);
        }

        [Fact]
        public void OptosExportStartsCaptureWithTheDemographics()
        {
            string script = NewScript();
            SaveSettings<OptosSettings>(Optos, s => { s.ExportPatientDemographics = true; s.ExportFullFilename = script; s.EnableReview = false; });

            Run(Optos + ".ExportPatientDemographics", PatientToken);

            // The demographics go as a single ^-joined argument after -sp: id, last name, first
            // name, M, sex F, the birth date and two more fields as written.
            Assert.Equal(new[] { "-sp", "42^Lee^Ann^M^F^19800102^Practitioner^Medium" }, ArgumentsGot(script));
        }

        [Fact]
        public void OptosReviewStartsReviewForThePatient()
        {
            string script = NewScript();
            SaveSettings<OptosSettings>(Optos, s => { s.ExportPatientDemographics = false; s.EnableAdvance = false; s.EnableReview = true; s.ReviewFullFilename = script; });

            Run(Optos + ".LaunchReview", PatientToken);

            // Review receives only the patient id after -sp.
            Assert.Equal(new[] { "-sp", "42" }, ArgumentsGot(script));
        }

        [Fact]
        public void OptovueRevueGetsThePatientAndTheEncounterDate()
        {
            string script = NewScript();
            SaveSettings<OptovueSettings>(Optovue, s => { s.ExportPatientDemographics = true; s.ExportFullFilename = script; });

            // Encounter 5 of patient 42 started on 2024-03-04, so the scan date comes from the service.
            Run(Optovue + ".LaunchRevue", new searchTokenResponse { patientId = 42, encounterId = 5, encounterIdSpecified = true });

            // Revue gets nine separate arguments. Sex is lower-case f, and the birth date is
            // MM/dd/yyyy. Encounter 5's start date of 2024-03-04 becomes 03/04/2024.
            Assert.Equal(new[] { "42", "Lee", "Ann", "M", "f", "01/02/1980", "Other\\Combined", "03/04/2024", "1" }, ArgumentsGot(script));
        }

        [Fact]
        public void SavedSettingsAreReadBackUnderEitherNameAndCompleteOnlyWhenValid()
        {
            string review = NewScript();
            SaveSettings<OptosSettings>(Optos, s => { s.ExportPatientDemographics = false; s.EnableReview = true; s.ReviewFullFilename = review; });

            // A new ConfigManager reading Prod settings sees what SaveSettings stored under
            // AllUsers, and it finds them through the LaunchReview class of the same assembly.
            var readBack = (OptosSettings)new ConfigManager(ExtensionInfo(Optos + ".LaunchReview")).PrepareForEdit(SettingTypes.Prod);
            Assert.True(readBack.EnableReview);
            Assert.Equal(review, readBack.ReviewFullFilename);
            // The settings are complete while ReviewFullFilename names an existing file.
            Assert.True(readBack.IsConfigComplete);

            SaveSettings<OptosSettings>(Optos, s => s.ReviewFullFilename = review + ".missing");
            // Pointing the review program at a file that does not exist is enough to make the
            // settings incomplete.
            Assert.False(new ConfigManager(ExtensionInfo(Optos + ".LaunchReview")).PrepareForEdit(SettingTypes.Prod).IsConfigComplete);
        }

        [Fact]
        public void SettingsAreNotCompleteOnceTheirOnlyProgramIsTakenAway()
        {
            var optos = new OptosSettings { ExportPatientDemographics = true, ExportFullFilename = "capture.exe" };
            // IsConfigComplete is recomputed when the property changes, not only when settings are
            // loaded.
            optos.ExportFullFilename = string.Empty;
            Assert.False(optos.IsConfigComplete);

            var optovue = new OptovueSettings { ExportPatientDemographics = true, ExportFullFilename = "revue.exe" };
            // With export turned off, Optovue has nothing to run, so it is incomplete even though
            // a filename is set.
            optovue.ExportPatientDemographics = false;
            Assert.False(optovue.IsConfigComplete);

            // Saving and loading check the settings again, as ConfigManager does.
            optos.ExportPatientDemographics = false;
            optovue.ExportFullFilename = string.Empty;
            foreach (ConfigSettingsBase settings in new ConfigSettingsBase[] { optos, optovue })
            {
                // After the last two edits, CheckConfiguration finds each object neither complete
                // nor valid.
                settings.CheckConfiguration();
                Assert.False(settings.IsConfigComplete || settings.IsConfigValid);
            }
        }

        [Fact]
        public void OptovueFindsItsIniFileOnceTheInstallFolderAndNameAreSet()
        {
            string folder = TestSettings.NewFolder();
            File.WriteAllText(Path.Combine(folder, "revue.ini"), string.Empty);

            var settings = new OptovueSettings { PrimaryInstallDirectory = folder, INIFilename = "revue.ini" };

            // INIFullFilename is PrimaryInstallDirectory joined with INIFilename, and revue.ini is
            // created first so the file exists there.
            Assert.Equal(Path.Combine(folder, "revue.ini"), settings.INIFullFilename);
        }

        [Fact]
        public void RuntimeArgumentsSkipTheExePathAndSplitAtTheFirstColon()
        {
            var context = new AppExtRuntimeContext();
            // Element 0, the exe path, is not stored, which is why the count is 2. The surrounding
            // quotes are removed. The colon in C:\Scans survives because only the first colon
            // splits the key from the value.
            context.PopulateRuntimeArguments(new[] { @"C:\EvveTix\RENVAREX.EvveTix.BridgeManager.exe", "/actiontype:send", "\"/Folder:C:\\Scans\\Today\"" });

            Assert.Equal(AppExtRuntimeContext.ActionTypes.Folder, context.CurrentActionType);
            // Keys are stored in lower case, so /Folder is read back under "folder".
            Assert.Equal(@"C:\Scans\Today", context.RunTimeArguments["folder"]);
            Assert.Equal(2, context.RunTimeArguments.Count);
        }

        private static AppExtInfoType ExtensionInfo(string className)
        {
            // Searches every extension assembly matching the pattern. The dictionary indexer
            // throws KeyNotFoundException if the class is not installed.
            return new AppExtInfo().GetInstalledExtensionsInfo("RENVAREX.Bridge.Extensions.*.dll")[className];
        }

        /// <summary>
        /// Edits and saves the extension assembly's settings the way the configuration window does.
        /// </summary>
        private static void SaveSettings<T>(string assemblyName, Action<T> edit) where T : ConfigSettingsBase
        {
            // Only AssemblyName is filled in: settings are kept per assembly, so every class of
            // that assembly reads the same values.
            var configManager = new ConfigManager(new AppExtInfoType { AssemblyName = assemblyName });
            var settings = (T)configManager.PrepareForEdit(SettingTypes.AllUsers);
            // The edits go between BeginEdit and EndEdit, and only then does SaveSettings write
            // them.
            settings.BeginEdit();
            edit(settings);
            settings.EndEdit();
            configManager.SaveSettings();
        }

        /// <summary>
        /// Runs the extension the way the manager runs a token extension; it must report no error.
        /// </summary>
        private static void Run(string className, searchTokenResponse token)
        {
            AppExtInfoType info = ExtensionInfo(className);
            // Only token extensions are run here, so a class of any other base fails this check
            // before it is created.
            Assert.Equal("TokenAppExtensionBase", info.AppExtBaseClassName);
            TokenAppExtensionBase extension = AppExtensionFactory.CreateTokenAppExtension(info.AssemblyName, info.AppExtClassName);
            var statuses = new List<StatusChangedEventArgs>();
            // Failures inside the extension show up as an EXCEPTION status event, which the last
            // assertion rejects.
            extension.ExtensionStatusChanged += (sender, e) => statuses.Add(e);

            Assert.True(extension.IsConfigured());
            // CanExecute gets fresh settings and an empty runtime context, and it must accept the
            // token before the remaining steps run.
            Assert.True(extension.CanExecute(TestSettings.Load(), token, new AppExtRuntimeContext()));
            extension.Initialize();
            extension.Execute();
            extension.Cleanup();

            Assert.DoesNotContain(statuses, s => s.CurrentStatus == StatusChangedEventArgs.eStatus.EXCEPTION);
        }

        private static string NewScript()
        {
            string script = Path.Combine(TestSettings.NewFolder(), "program.sh");
            // The script writes each argument on its own line to its own path plus .args, so the
            // test reads back exactly what it was started with.
            File.WriteAllText(script, "#!/bin/sh\nfor a in \"$@\"; do echo \"$a\"; done > \"$0.args\"\n");
            // The script is marked executable so it can be started directly. The call waits, so
            // the mode is set before any extension starts the script.
            Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            return script;
        }

        private static string[] ArgumentsGot(string script)
        {
            string argsFile = script + ".args";
            // The program may still be starting when the extension returns, so this polls up to
            // 100 times at 100 ms, about ten seconds, for the .args file.
            for (int i = 0; i < 100 && !File.Exists(argsFile); i++)
            {
                Thread.Sleep(100);
            }
            // The shell creates the .args file when it opens the redirect, before the loop writes;
            // the extra 200 ms lets the script finish writing.
            Thread.Sleep(200);
            return File.ReadAllLines(argsFile);
        }
    }
}
