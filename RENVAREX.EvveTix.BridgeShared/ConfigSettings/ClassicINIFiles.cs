/*
 * Reads and writes key values in a Windows INI file through the kernel32 private-profile
 * functions. The constructor requires the file to exist, copies it to a .bak beside it, and only
 * then stores the path. Read and Write each check again that the stored path is set and the file
 * still exists; otherwise Read returns an empty string and Write does nothing. KeyExists is built
 * on Read, so a key whose value is empty counts as absent.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace RENVAREX.EvveTix.BridgeShared.ConfigSettings
{
    public class ClassicINIFiles
    {
        #region fields
        /// <summary>
        /// Writes Value under Key in Section of FilePath, creating the section or key when it is
        /// not there yet.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern uint WritePrivateProfileString(string Section,
                                                             string Key,
                                                             string Value,
                                                             string FilePath);
        /// <summary>
        /// Copies the key's value, or Default when the key is missing, into RetVal, cut to fit Size
        /// characters including the terminator.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string Section,
                                                          string Key,
                                                          string Default,
                                                          StringBuilder RetVal,
                                                          int Size,
                                                          string FilePath);

        private string _fullINIFilename = string.Empty;
        #endregion fields

        #region constructors
        public ClassicINIFiles(string fullINIFilename)
        {
            // The backup is taken before the path is stored, so a copy that throws leaves no
            // instance behind.
            if (File.Exists(fullINIFilename))
            {
                this.BackupFile(fullINIFilename);
                
                _fullINIFilename = fullINIFilename;
            }
            else
            {
                throw new ArgumentException(string.Format("The full INI filename {0} does not exist.", fullINIFilename));
            }
        }
        #endregion constructors

        #region methods
        public void BackupFile(string sFileName)
        {
            if (File.Exists(sFileName))
            {
                // Overwrites any earlier backup, so only the state at the last construction is
                // kept, e.g. settings.ini is copied to settings.ini.bak.
                File.Copy(sFileName, sFileName + ".bak", true);
            }
            else
            {
                throw new ArgumentException(string.Format("The INI file {0} does not exist.", sFileName));
            }
        }

        public string Read(string Key, string Section = null)
        {
            if (!string.IsNullOrEmpty(_fullINIFilename) && File.Exists(_fullINIFilename))
            {
                // A 255-character buffer holds at most 254 characters plus the terminator, so
                // longer values come back shortened.
                var RetVal = new StringBuilder(255);
                // With an empty default, a missing key and a key with an empty value both give an
                // empty string.
                GetPrivateProfileString(Section, Key, "", RetVal, 255, _fullINIFilename);
                return RetVal.ToString();
            }

            return string.Empty;
        }

        public void Write(string Key, string Value, string Section = null)
        {
            if (!string.IsNullOrEmpty(_fullINIFilename) && File.Exists(_fullINIFilename))
            {
                WritePrivateProfileString(Section, Key, Value, _fullINIFilename);
            }
        }

        public bool KeyExists(string Key, string Section = null)
        {
            return Read(Key, Section).Length > 0;
        }
        #endregion methods
    }
}
