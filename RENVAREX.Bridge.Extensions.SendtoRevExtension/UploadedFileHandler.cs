using System;
using System.IO;
using System.Reflection;
using log4net;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using RENVAREX.EvveTix.BridgeShared.SendToRevUploadables;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    /// <summary>
    /// What happens to a file once it is uploaded, or when the user deletes it: its profile
    /// deletes it or moves it to the archive folder. It touches no window, so the display manager
    /// runs it on the UI thread for the listed files and the folder watchers' post-processing
    /// queue runs it for the watched ones.
    /// </summary>
    public static class UploadedFileHandler
    {
        private static ILog _Logger = LogManager.GetLogger(typeof(UploadedFileHandler).Name);

        /// <summary>
        /// Delete the file from the File system, or move it to the archive folder.
        /// </summary>
        /// <param name="encounterFileItem"></param>
        /// <param name="forceDeletion"></param>
        public static void DeleteOrArchive(EncounterFileItem encounterFileItem, bool forceDeletion)
        {
            _Logger.Info(string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name));
            string strDisplayError;
            var deviceProfile = encounterFileItem.UserConfigProfile as DeviceConfigProfile;
            if (null != deviceProfile)
            {
                // forceDeletion deletes the file even when the profile is set to archive.
                if (deviceProfile.DeleteAfterUploading || forceDeletion)
                {
                    try
                    {
                        encounterFileItem.FileInfo.Delete();
                        encounterFileItem.CurrentStatus = UploadableStatuses.DELETED;
                        strDisplayError = "DELETED: File named " + encounterFileItem.FileInfo.FullName + " was permanently deleted.";
                        // A failure leaves the status at DELETEFAILED and the message in
                        // ValidationError, and the item listed.
                        encounterFileItem.Finished();
                    }
                    catch (Exception ex)
                    {
                        encounterFileItem.CurrentStatus = UploadableStatuses.DELETEFAILED;
                        strDisplayError = "DELETE FAILED: File named " + encounterFileItem.FileInfo.FullName + " failed to be deleted. " + ex.Message;
                    }
                }
                else
                {
                    // If not deleted, and the file is actually on the device still, move it to archive folder
                    if (!deviceProfile.DeleteAfterUploading && System.IO.File.Exists(encounterFileItem.FileInfo.FullName))
                    {
                        // The settings are read fresh here, not taken from the caller. An
                        // empty or whitespace setting falls back to an Archive folder beside the
                        // file, so C:\Scans\a.pdf goes to C:\Scans\Archive\a.pdf.
                        var archiveDir = new SharedConfigSettings().ArchiveTokenDirectory;
                        archiveDir = string.IsNullOrEmpty(archiveDir.Trim()) ? Path.Combine(encounterFileItem.FileInfo.DirectoryName, "Archive") : archiveDir;
                        Directory.CreateDirectory(archiveDir);

                        FileInfo fileInfo = encounterFileItem.FileInfo;
                        // Delete item with the same name if exists
                        string targetFilePath = Path.Combine(archiveDir, fileInfo.Name);
                        // An archived file with the same name is removed first, because File.Move
                        // throws when the target exists.
                        if (File.Exists(targetFilePath))
                        {
                            System.IO.File.Delete(targetFilePath);
                        }
                        // move the file to target place
                        System.IO.File.Move(encounterFileItem.FileInfo.FullName, Path.Combine(archiveDir, fileInfo.Name));
                        // File.Move does not update encounterFileItem.FileInfo, so its
                        // DirectoryName still gives the source folder for this message.
                        strDisplayError = "ARCHIVED: File named '" + encounterFileItem.FileInfo.Name + "' moved from '" + encounterFileItem.FileInfo.DirectoryName + "' to '" + archiveDir + "'.";
                    }
                    else
                    {
                        // This branch is reached when the file is already gone from disk.
                        strDisplayError = "DISPLAYUPDATE: File was deleted, removing " + encounterFileItem.FileInfo.Name + " from file list.";
                    }
                    encounterFileItem.Finished();
                }

                encounterFileItem.ValidationError = strDisplayError;
                _Logger.Info(strDisplayError);
            }
            else
            {
                strDisplayError = "The User's Device Config Profile object is null.";
                _Logger.Error(strDisplayError);
            }
        }
    }
}
