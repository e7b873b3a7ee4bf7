/*
 * Checks the shared settings classes against real files: a config read from and saved to a path
 * other than the running program's, JSON settings files that fail to parse, the rule of one
 * selected login per service type, login validation and password encryption, and filter rules with
 * profile lookup by folder. Fresh temp folders come from TestSettings.NewFolder. One test also
 * writes into the machine-wide install and common data folders.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using RENVAREX.EvveTix.BridgeShared.CommonFileTypes;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using Xunit;

namespace RENVAREX.EvveTix.Tests
{
    /// <summary>
    /// 007's settings: the program's config file, the user's service logins, and the filter rules
    /// that choose a device profile's files.
    /// </summary>
    public class SharedSettingsTests
    {
        [Fact]
        public void SettingsAreReadFromTheGivenConfigFile()
        {
            // The shipped config is copied under another name, so a match proves the constructor
            // reads the path it is given.
            string config = Path.Combine(TestSettings.NewFolder(), "Other.exe.config");
            // Each Replace must match the shipped text exactly, or it changes nothing and the
            // asserts below fail.
            File.WriteAllText(config, File.ReadAllText("RENVAREX.EvveTix.BridgeManager.exe.config")
                .Replace("C:\\EvveTix\\Tokens\"", "D:\\Watched\"")
                .Replace("key=\"CacheExpirationMinutes\" value=\"5\"", "key=\"CacheExpirationMinutes\" value=\"42\"")
                .Replace("key=\"DisplayInfoMessages\" value=\"false\"", "key=\"DisplayInfoMessages\" value=\"true\""));

            var settings = new SharedConfigSettings(config);

            Assert.Equal("D:\\Watched", settings.WatchedTokenDirectory);
            Assert.Equal(42, settings.CacheExpirationMinutes);
            Assert.True(settings.DisplayInfoMessages);
            // The endpoint name comes from an untouched part of the file, so the rest of the
            // settings still load beside the edited values.
            Assert.Equal("DevicePort_PROD", settings.UserServiceSettingsManager.SelectedDeviceServiceSetting.ServiceEnvironmentMapping.EndPointName);
        }

        [Fact]
        public void SettingsAreSavedToTheGivenConfigFileAndAMissingFileGivesNoSettings()
        {
            string config = Path.Combine(TestSettings.NewFolder(), "Other.exe.config");
            File.Copy("RENVAREX.EvveTix.BridgeManager.exe.config", config);
            var settings = new SharedConfigSettings(config);

            settings.CacheExpirationMinutes = 42;
            settings.SaveSettings();

            // A second instance reads the file again, so 42 must have come from disk and not from
            // the object in memory.
            Assert.Equal(42, new SharedConfigSettings(config).CacheExpirationMinutes);
            // ThrowsAny accepts any exception type, so the test does not depend on which one a
            // missing file raises.
            Assert.ThrowsAny<System.Exception>(() => new SharedConfigSettings(Path.Combine(TestSettings.NewFolder(), "Missing.exe.config")));
        }

        [Fact]
        public void SettingsFilesThatAreNotJsonAreBackedUpAndStartedAfresh()
        {
            // A GUID in the name keeps the file apart from real settings files in the shared
            // folders.
            string name = "NotJson-" + System.Guid.NewGuid().ToString("N") + ".json";
            string installed = Path.Combine(ConfigSettingsHelper.GetInstalledAppPath(), name);
            string common = Path.Combine(ConfigSettingsHelper.GetCommonAppDataPath(), name);
            try
            {
                // The file is written again before each manager, so every manager meets unparsable
                // content whatever the previous one left.
                File.WriteAllText(installed, "not json");
                Assert.Empty(new SystemServiceSettingsManager(name).Settings);
                File.WriteAllText(installed, "not json");
                Assert.Empty(new ConfigProfileManager(ProfileType.SYSTEM, name).ConfigProfiles);
                File.WriteAllText(common, "not json");
                // Unlike the two system lists, which come back empty, the user list is not empty
                // afterwards but holds two logins.
                Assert.Equal(2, new UserServiceSettingsManager("ServiceEnvironmentSettings.json", name).UserSettings.Count);

                Assert.Equal("not json", File.ReadAllText(installed + ".bak"));
                Assert.Equal("not json", File.ReadAllText(common + ".bak"));
            }
            finally
            {
                // File.Delete does not throw for a file that does not exist, so cleanup still runs
                // when an assert failed before a file was made.
                foreach (string file in new[] { installed, installed + ".bak", common, common + ".bak" })
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void SelectingALoginDeselectsTheOtherOfItsServiceAndValidationFollowsTheFix()
        {
            var manager = new SharedConfigSettings().UserServiceSettingsManager;
            var first = manager.SelectedBridgeServiceSetting;
            var second = new UserServiceSetting { Name = "Second bridge", ServiceType = ServiceTypes.BRIDGE, IsSelected = true };

            // Adding a selected login clears IsSelected on the earlier selected login of the same
            // service type.
            manager.AddUserServiceSetting(second);

            Assert.False(first.IsSelected);
            Assert.Same(second, manager.SelectedBridgeServiceSetting);
            var third = new UserServiceSetting { Name = "Third bridge", ServiceType = ServiceTypes.BRIDGE };
            // Adding and removing an unselected login leaves the selection as it was.
            manager.AddUserServiceSetting(third);
            manager.RemoveUserServiceSetting(third);
            Assert.Same(second, manager.SelectedBridgeServiceSetting);

            // The second login has only a name and a type, so it validates as INVALID and the
            // manager is not valid.
            second.ValidateSetting();
            Assert.Equal(ValidationStatusTypes.INVALID, second.ValidationStatusType);
            Assert.False(manager.IsValid());
            // The manager turns valid only after every login has credentials, is marked tested and
            // is validated again.
            foreach (var setting in manager.UserSettings)
            {
                setting.Username = "tech";
                setting.Password = "tech123";
                setting.LocationId = "1";
                setting.TestingStatusType = TestingStatusTypes.TESTED;
                setting.ValidateSetting();
            }
            Assert.True(manager.IsValid());
        }

        [Fact]
        public void AFieldCheckLeavesTheLoginsOwnValidation()
        {
            var setting = new UserServiceSetting { Username = "tech", Password = "tech123", LocationId = "1" };

            // The indexer reports the field as fine but keeps the login's own INVALID status and
            // message, which is why TESTED is needed above.
            Assert.Equal(string.Empty, ((System.ComponentModel.IDataErrorInfo)setting)["Username"]);
            Assert.Equal(ValidationStatusTypes.INVALID, setting.ValidationStatusType);
            Assert.Equal("This setting should be tested. ", setting.ValidationMessage);
        }

        [Fact]
        public void LoginsAreStoredEncryptedAndReadBack()
        {
            var setting = new UserServiceSetting { Username = "tech", Password = "tech123", LocationId = "1" };

            // The encrypted form differs from the plain text, yet the Json.NET round trip gives
            // the password back.
            Assert.NotEqual("tech123", setting.SecurePassword);
            var read = JsonConvert.DeserializeObject<UserServiceSetting>(JsonConvert.SerializeObject(setting));
            Assert.Equal("tech123", read.Password);
            Assert.Equal("1", read.LocationId);
        }

        [Fact]
        public void FilterRulesMatchFileTypesAndProfilesMatchTheirFolder()
        {
            // Single throws unless exactly one type is named JPEG.
            var jpeg = new CommonFileTypes().FileTypes.Single(t => t.Name == "JPEG");
            var rule = new FilterRuleBase { FilterType = FilterActionType.UPLOAD, MatchType = MatchType.FILETYPE, FilterMatch = new FileTypeFilterMatch(jpeg) };

            // An upper-case .JPG extension still matches the JPEG type.
            Assert.True(rule.FilterMatch.IsMatch(new FileInfo("scan.JPG")));
            Assert.False(rule.FilterMatch.IsMatch(new FileInfo("report.pdf")));

            var manager = new ConfigProfileManager(ProfileType.USER, "FilterRulesTest.json");
            // Assert.Throws needs exactly System.Exception. With no profiles at all, lookup
            // throws, whereas below a miss in a list with profiles returns null.
            Assert.Throws<System.Exception>(() => manager.FindFirstMatchingProfile(ContentSourceType.DEVICE, ProfileType.USER, "C:\\Images"));
            var profile = new DeviceConfigProfile { Name = "Camera", ProfileType = ProfileType.USER, ContentSourceType = ContentSourceType.DEVICE, FolderPath = "C:\\Images", IsEnabled = true };
            profile.FilterRules.Add(rule);
            manager.ConfigProfiles.Add(profile);

            // The folder path matches regardless of case.
            Assert.Same(profile, manager.FindFirstMatchingProfile(ContentSourceType.DEVICE, ProfileType.USER, "c:\\images"));
            Assert.Null(manager.FindFirstMatchingProfile(ContentSourceType.DEVICE, ProfileType.USER, "C:\\Other"));
        }
    }
}
