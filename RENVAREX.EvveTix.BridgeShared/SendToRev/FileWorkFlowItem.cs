/*
 * Wraps one file as a work flow item that notifies bound listeners when its properties change.
 * Constructors that take a config profile give the item a fresh id, its file and name, and then
 * call PopulateMetadataList. That method loads a parser type named in the profile and stores what
 * it returns for the file name in MetadataList. Property setters raise PropertyChanged either
 * through SetChange, which skips equal values, or through RaisePropertyChanged, which always
 * fires. OnActionRequested passes requests out to subscribers of ActionRequestedEvent, with the
 * item as sender.
 */
using RENVAREX.EvveTix.BridgeShared.DeviceServiceReference;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using RENVAREX.EvveTix.BridgeShared.SendToRevUploadables;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    public class FileWorkFlowItem : IWorkFlowItem, INotifyPropertyChanged
    {
        /// <summary>
        /// One logger is shared by all instances and named after the class; every constructor logs
        /// an entry, either directly or through FileWorkFlowItemInit.
        /// </summary>
        private static ILog _Logger = LogManager.GetLogger(typeof(FileWorkFlowItem).Name);
        private string _filename = String.Empty;
        private System.Guid _workFlowItemId;
        private System.Guid _parentWorkFlowItemId;

        private FileInfo _fileInfo;

        private long _encounterId;

        private string _note = String.Empty;
        private string _userId = String.Empty;
        private encounterBasic _encounter;

        private ConfigProfileBase _userConfigProfile;

        private bool _isSelected;

        private WorkflowItemStatuses _currentStatus;
        private WorkFlowItemTypes _currentItemType = WorkFlowItemTypes.FILE;

        /// <summary>
        /// Stays null unless PopulateMetadataList finds both a parser and a separator in
        /// UserConfigProfile; the property has no setter, so only that method fills it.
        /// </summary>
        private List<String> _metadataList;

        public event ActionRequestedDelegate ActionRequestedEvent;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Writes the field and raises PropertyChanged only when the value differs under
        /// EqualityComparer&lt;T&gt;.Default. For strings that comparison is ordinal, so setting
        /// Filename to "a.pdf" twice raises one event, while setting "A.pdf" after "a.pdf" raises a
        /// second. CallerMemberName supplies the calling property's name.
        /// </summary>
        private void SetChange<T>(ref T property, T value, [CallerMemberName] string propertyName = null)
        {
            if (!(EqualityComparer<T>.Default.Equals(property, value)))
            {
                property = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public Guid WorkFlowItemId { 
            get
            {
                return _workFlowItemId;
            }
            set
            {
                SetChange<Guid>(ref _workFlowItemId, value);
            } 
        }

        public Guid ParentWorkFlowItemId
        {
            get
            {
                return _parentWorkFlowItemId;
            }
            set
            {
                SetChange<Guid>(ref _parentWorkFlowItemId, value);
            }
        }
        
        public string Filename {
            get => _filename;
            set
            {
                SetChange<string>(ref _filename, value);
            }
        }

        public string Note {
            get => _note;
            set
            {
                // Unlike Filename, Note raises PropertyChanged on every assignment, even when the
                // text is unchanged.
                _note = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Read-only view of FileInfo that gives an empty string, never null, while FileInfo is
        /// null.
        /// </summary>
        public string FullFilename {
            get
            {
                string fName = String.Empty;
                if (FileInfo != null)
                {
                    fName = FileInfo.FullName;
                }
                return fName;
            }
        }
        
        /// <summary>
        /// Kept out of XmlSerializer output. Like FullFilename it is computed from FileInfo: for
        /// report.pdf it is ".pdf", with the dot, and it is empty when FileInfo is null.
        /// </summary>
        [XmlIgnore] // Get Current Item File Extension Property
        public string FilenameExtension { 
            get
            {
                string fileExtension = String.Empty;
                if (FileInfo != null)
                {
                    fileExtension = FileInfo.Extension;
                }
                return fileExtension;
            }
        }

        /// <summary>
        /// Setting this after construction does not rebuild MetadataList or Filename; only the
        /// constructors fill those.
        /// </summary>
        public FileInfo FileInfo {
            get => _fileInfo;
            set
            {
                _fileInfo = value;
                RaisePropertyChanged();
            } 
        }

       

        /// <summary>
        /// The getter derives the id from Encounter when one is set, and otherwise returns the
        /// value assigned through the setter (0 until one is assigned).
        /// </summary>
        public long EncounterId { 
            get
            {
                if (Encounter != null)
                {
                    return Encounter.encounterId;
                }
                return _encounterId;
            } 
            set
            {
                _encounterId = value;
                RaisePropertyChanged();
            } 
        }

        public encounterBasic Encounter {
            get => _encounter;
            set
            {
                _encounter = value;
                RaisePropertyChanged();
            }
        }

        public string UserId { 
            get => _userId; 
            set
            {
                _userId = value;
                RaisePropertyChanged();
            }
        }

        public ConfigProfileBase UserConfigProfile {
            get => _userConfigProfile;
            set
            {
                _userConfigProfile = value;
                RaisePropertyChanged();
            }

        }

        public List<String> MetadataList 
        { 
            get => _metadataList;         
        }

        public bool IsSelected { 
            get => _isSelected; 
            set
            {
                _isSelected = value;
                RaisePropertyChanged();
            }
        }

        public WorkflowItemStatuses CurrentStatus { 
            get => _currentStatus;
            set
            {
                _currentStatus = value;
                RaisePropertyChanged();
            }
        }

        public WorkFlowItemTypes CurrentItemType {
            get => _currentItemType;
            set
            {
                _currentItemType = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Leaves WorkFlowItemId as Guid.Empty and FileInfo, UserConfigProfile and MetadataList
        /// null; the assignments below only restate the field defaults. XmlSerializer, whose
        /// XmlIgnore attribute this type uses, needs a public parameterless constructor.
        /// </summary>
        public FileWorkFlowItem()
        {
            var Message = $"Method { MethodInfo.GetCurrentMethod().ReflectedType.Name }.{ MethodInfo.GetCurrentMethod().Name} called.";
            _Logger.Info(Message);

        
            this.ParentWorkFlowItemId = Guid.Empty;
            this.Note = "";
            this.Filename = "";

        }

        /// <summary>
        /// Gets a new id and the file but no profile, so PopulateMetadataList finds
        /// UserConfigProfile null and leaves MetadataList null; Filename also stays empty on this
        /// path.
        /// </summary>
        public FileWorkFlowItem(FileInfo fileInfo)
        {
            var Message = $"Method { MethodInfo.GetCurrentMethod().ReflectedType.Name }.{ MethodInfo.GetCurrentMethod().Name} called.";
            _Logger.Info(Message);

            this.WorkFlowItemId = Guid.NewGuid();
            this.FileInfo = fileInfo;
            PopulateMetadataList();

        }

        /// <summary>
        /// new FileInfo throws for a null or empty path before anything is logged, but the file
        /// itself need not exist.
        /// </summary>
        public FileWorkFlowItem(string fullFilename, ConfigProfileBase userConfigProfile)
        {
            FileInfo fileInfo = new FileInfo(fullFilename);
            FileWorkFlowItemInit(fileInfo, userConfigProfile);
        }

        public FileWorkFlowItem(FileInfo fileInfo, ConfigProfileBase userSourceProfile)
        {
            FileWorkFlowItemInit(fileInfo, userSourceProfile);
        }

        /// <summary>
        /// The profile is assigned before PopulateMetadataList runs because that method reads both
        /// UserConfigProfile and FullFilename. A null fileInfo throws at fileInfo.Name, after the
        /// id, profile and FileInfo are already set.
        /// </summary>
        private void FileWorkFlowItemInit(FileInfo fileInfo, ConfigProfileBase userSourceProfile)
        {
            var Message = String.Format("Method {0}.{1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(Message);

            this.WorkFlowItemId = Guid.NewGuid();
            this.UserConfigProfile = userSourceProfile;
            this.FileInfo = fileInfo;
            this.Filename = fileInfo.Name;
            PopulateMetadataList();
            
        }

        /// <summary>
        /// MetadataParser holds an assembly name and a type name separated by a comma, for example
        /// "Parsers,Parsers.DashParser". The two parts are used untrimmed and in that order, as
        /// Activator.CreateInstance expects them.
        /// </summary>
        private void PopulateMetadataList()
        {
            var Message = String.Format("Method {0}.{1} called.", MethodInfo.GetCurrentMethod().ReflectedType.Name, MethodInfo.GetCurrentMethod().Name);
            _Logger.Info(Message);
            
            FileInfo mdFile = null;

            //open up source profile and get Meta data parser type and separator strings.
            //use and remove constant separator and rarely changing extension to get the components of a file name.


            if (UserConfigProfile != null && (!String.IsNullOrEmpty(UserConfigProfile.MetadataParser)) && (!String.IsNullOrEmpty(UserConfigProfile.MetadataSeparator)))
            {
                StringSeparatorParser sep = null;
                string[] assemblyAndClass = UserConfigProfile.MetadataParser.Split(",".ToCharArray());
                if (assemblyAndClass != null && assemblyAndClass.Length > 0)
                {
                    // CreateInstance returns an ObjectHandle, and Unwrap yields the instance
                    // itself; an object that is not a StringSeparatorParser makes the cast throw
                    // InvalidCastException.
                    sep = (StringSeparatorParser)Activator.CreateInstance(assemblyAndClass[0], assemblyAndClass[1]).Unwrap();

                    // mdFile is rebuilt from FullFilename, so Name and Extension come from the
                    // same path as FileInfo; the extension is passed with its leading dot.
                    mdFile = new FileInfo(this.FullFilename);
                    _metadataList = sep.RemoveandParse(mdFile.Name, UserConfigProfile.MetadataSeparator, mdFile.Extension);
                }
            }

        }

        void IWorkFlowItem.ProcessByCurrentStatus()
        {
        }


        /// <summary>
        /// Always raises, with no equality check; CallerMemberName turns a call from the UserId
        /// setter into the name "UserId".
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string caller = "")
        {
           
            //Throw event with new value
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
        }
        

        /// <summary>
        /// Raises ActionRequestedEvent with this item as sender; with no subscribers nothing
        /// happens.
        /// </summary>
        public void OnActionRequested(ActionRequestedEventArgs args)
        {
            ActionRequestedEvent?.Invoke(this, args);
        }
    }
}
