/*
 * Checks the bridge and device service helpers and SessionManager against the service that
 * EhrStubFixture provides to the "EhrStub" collection, and xUnit runs the tests of one collection
 * one after another. Each test loads fresh settings through TestSettings.Load. Each then asserts
 * on values held in the fixture's data: patient 42, encounters 7 and 8, template category Retina
 * and the user tech.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Claims;
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.Security;
using Xunit;

namespace RENVAREX.EvveTix.Tests
{
    /// <summary>
    /// The 007 service helpers and the session manager, through the shipped endpoints, against the
    /// EHR service stand-in.
    /// </summary>
    [Collection("EhrStub")]
    public class EhrServiceTests
    {
        /// <summary>
        /// Kept so a test can read the fixture's UploadFolder, where saved encounter files land.
        /// </summary>
        private readonly EhrStubFixture _stub;

        public EhrServiceTests(EhrStubFixture stub)
        {
            _stub = stub;
        }

        [Fact]
        public void BridgeHelperFindsServerTimePatientAndEncounter()
        {
            var settings = TestSettings.Load();

            Assert.False(string.IsNullOrEmpty(BridgeServiceHelper.GetServerTime(settings)));
            // The result exposes the service's own field names, so gender is asserted as the raw
            // string "female".
            var patient = BridgeServiceHelper.SearchPatientbyPatiendId(settings, 42);
            Assert.Equal("Lee", patient.lastName);
            Assert.Equal("female", patient.gender);
            // Encounter 7 must come back carrying the id it was looked up by.
            Assert.Equal(7, BridgeServiceHelper.SearchEncounterbyId(settings, 7).encounterId);
        }

        [Fact]
        public void DeviceHelperListsEncountersSavesFilesAndListsTemplates()
        {
            var settings = TestSettings.Load();
            string file = Path.Combine(TestSettings.NewFolder(), "scan.jpg");
            // These three bytes are compared later with the copy in UploadFolder, which shows the
            // content arrived unchanged.
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });

            var encounters = DeviceServiceHelper.ListTodaysInProgressEncounters(settings, true);
            // Sorting makes the check independent of the order the service lists the encounters
            // in.
            Assert.Equal(new long[] { 7, 8 }, encounters.Select(e => e.encounterId).OrderBy(id => id));
            // The arguments are device id, encounter id, file, template id 5 and user name, and
            // the outcome comes back as the string SUCCESS or ERROR.
            Assert.Equal("SUCCESS", DeviceServiceHelper.SaveEncounterFile(settings, "dev1", 7, new FileInfo(file), 5, "tech"));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(_stub.UploadFolder, "scan.jpg")));
            // Encounter 999 is not in the fixture's data, so the same upload yields ERROR instead
            // of an exception.
            Assert.Equal("ERROR", DeviceServiceHelper.SaveEncounterFile(settings, "dev1", 999, new FileInfo(file), 5, "tech"));
            Assert.Contains(DeviceServiceHelper.ListWorkFlowTestTemplates(settings, true), c => c.categoryName == "Retina");
        }

        [Fact]
        public void SessionManagerAuthenticatesOnlyTheRightPassword()
        {
            var settings = TestSettings.Load();
            var principal = new ClaimsPrincipal(new UserGenericIdentity("tech", 1, 15));

            var good = new SessionManager(settings);
            // tech123 is the password the fixture accepts for tech.
            good.Authenticate(ResourceTypes.Secured, principal, "tech123");
            Assert.Equal(AuthenticationStatuses.Authenticated, good.CurrentAuthenticationStatus);
            Assert.True(good.SessionIsValid());

            // A separate manager, so the failed attempt does not start from the earlier success.
            var wrong = new SessionManager(settings);
            var told = new List<SessionManagerEventArgs.SessionStatus>();
            wrong.StatusChanged += (sender, e) => told.Add(e.CurrentStatus);
            wrong.Authenticate(ResourceTypes.Secured, principal, "wrong");
            Assert.NotEqual(AuthenticationStatuses.Authenticated, wrong.CurrentAuthenticationStatus);
            Assert.False(wrong.SessionIsValid());
            // A rejected password raises no StatusChanged event at all.
            Assert.Empty(told);
        }
    }
}
