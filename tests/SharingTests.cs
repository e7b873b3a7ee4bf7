/*
 * Checks through IDataErrorInfo that a share's path and name and an account's user name are
 * validated, where an empty string means no error. Also checks that the pipe-joined text sent for
 * a share splits back into the account and UNC path that a mapped drive uses.
 */
namespace RENVAREX.EvveTix.Tests
{
    using System;
    using System.ComponentModel;
    using RENVAREX.EvveTix.BridgeShared.SystemManager;
    using Xunit;

    /// <summary>
    /// The rules that Network Sharing (010) and Drive Mapping (008) rest on: the validation of a
    /// share and of its account, and the broadcast text 010 sends for a share as 008 reads it.
    /// </summary>
    public class SharingTests
    {
        [Theory]
        [InlineData("", false)]
        [InlineData("Images", false)]
        [InlineData(@"C:\Images", true)]
        public void SharedDirectory_FullPath_MustBeARootedLocalPath(string path, bool valid)
        {
            var share = new SharedDirectory { FullPath = path };

            // A path passes only when it is rooted. Both the empty path and the bare folder name
            // are reported.
            Assert.Equal(valid, string.IsNullOrEmpty(((IDataErrorInfo)share)["FullPath"]));
        }

        [Fact]
        public void SharedDirectory_ShareName_IsRequiredShortAndFreeOfForbiddenCharacters()
        {
            var share = new SharedDirectory();
            // An empty name, a name with a pipe and an 81-character name are each reported.
            foreach (string name in new[] { "", "Im|ages", new string('a', 81) })
            {
                share.ShareName = name;
                Assert.False(string.IsNullOrEmpty(((IDataErrorInfo)share)["ShareName"]), name);
            }

            share.ShareName = "Images 2024";
            Assert.Equal(string.Empty, ((IDataErrorInfo)share)["ShareName"]);
        }

        [Fact]
        public void UserAccount_InvalidUsername_IsReportedAndNoAccountIsCreated()
        {
            var account = new UserAccount();
            // A pipe in a user name would split the broadcast text into more than two parts, so it
            // is rejected here.
            foreach (string name in new[] { "", "image|user" })
            {
                account.Username = name;
                Assert.False(string.IsNullOrEmpty(((IDataErrorInfo)account)["Username"]), name);
                // CreateLocalUser throws ArgumentException for each invalid name.
                Assert.Throws<ArgumentException>(() => account.CreateLocalUser());
            }

            account.Username = "imageuser";
            Assert.Equal(string.Empty, ((IDataErrorInfo)account)["Username"]);
        }

        [Fact]
        public void BroadcastText_OfAShare_GivesDriveMappingTheAccountAndPathToMap()
        {
            var share = new SharedDirectory { ShareName = "Images" };
            share.LocalUserAccount.Username = "imageuser";
            // The UNC path takes the form \\machine\share.
            share.UNCPath = string.Format(@"\\{0}\{1}", Environment.MachineName, share.ShareName);
            // As NetworkSharing.StartBroadcast_Executed builds it.
            string message = share.LocalUserAccount.FQUsername + "|" + share.UNCPath;

            // As DriveMapping.UpdateOnUIThread_AfterDataReceived splits it.
            string[] a = message.Split('|');
            var drive = new MappedDrive();
            drive.NetworkUserAccount.Username = a[0];
            drive.Sharename = a[1];

            Assert.Equal(2, a.Length);
            // The account arrives as the machine name, a backslash and the user name.
            Assert.Equal(Environment.MachineName + @"\imageuser", drive.NetworkUserAccount.FQUsername);
            Assert.Equal(share.UNCPath, drive.Sharename);
        }
    }
}
