/*
 * Wraps a FileInfo as an uploadable item with a display filename and a note. One constructor takes
 * a file and a config profile and names the item after the file. The other takes a user id, a
 * selection flag and all values explicitly. The Filename, Note and FileInfo setters raise property
 * change notifications, while FullFilename and Extension read straight through the current
 * FileInfo.
 */
using log4net;
using System.Reflection;
using System.IO;
using RENVAREX.EvveTix.BridgeShared.DorriTor;

namespace RENVAREX.EvveTix.BridgeShared.SendToRevUploadables
{
    public class FileItem : UploadableItemBase
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(FileItem).Name);

        public string FullFilename {
            get {
                // The ?? covers only a null property value. FileInfo itself must be set, because
                // reading a member of a null FileInfo throws here and in Extension.
                return FileInfo.FullName ?? string.Empty;
            }
        }

        public string Extension {
            get {
                return FileInfo.Extension ?? string.Empty;
            }
        }

        private string _filename = string.Empty;

        private string _note = string.Empty;

        FileInfo _fileInfo;

        #region Consructors
        
        public FileItem(FileInfo fileInfo, ConfigProfileBase configProfile) 
            : base(configProfile)
        {
            var msg = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);

            // The field is assigned directly, so no FileInfo notification is raised, while
            // Filename goes through its setter and does raise one. The fileInfo argument must not
            // be null because its Name is read.
            _fileInfo = fileInfo;
            Filename = fileInfo.Name;
        }

       
        public FileItem(string userId, bool isSelected, string filename, string note, FileInfo fileInfo) 
            : base(userId, isSelected)
        {
            var msg = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(msg);

            Filename = filename;
            Note = note;
            // Uses the setter, so a FileInfo notification is raised. A null fileInfo is accepted
            // here, but FullFilename and Extension then throw.
            FileInfo = fileInfo;
        }	

        #endregion

        #region Public Properties

        public string Filename
        {
            get
            {
                return _filename;
            }

            set
            {
                _filename = value;
                RaisePropertyChanged("Filename");
            }
        }   
        
        public string Note
        {
            get
            {
                return _note;
            }

            set
            {
                _note = value;
                RaisePropertyChanged("Note");
            }
        }

        public FileInfo FileInfo
        {
            get
            {
                return _fileInfo;
            }

            // There is no equality check, so every assignment raises a notification, even when the
            // value is unchanged.
            set
            {
                _fileInfo = value;
                RaisePropertyChanged("FileInfo");
            }
        }
        #endregion
 
    }
}
