namespace RENVAREX.EvveTix.BridgeShared.DorriTor
{
    using System.ComponentModel.DataAnnotations;
    using RENVAREX.EvveTix.BridgeShared.Encounters;

    /// <summary>
    /// Defines the <see cref="DeviceConfigProfile" />
    /// </summary>
    public class DeviceConfigProfile : ConfigProfileBase
    {
        /// <summary>
        /// Defines the _manufacturer
        /// </summary>
        private string _manufacturer = string.Empty;

        /// <summary>
        /// Defines the _deviceId
        /// </summary>
        private string _deviceId = string.Empty;

        /// <summary>
        /// Defines the _folderPath
        /// </summary>
        private string _folderPath = string.Empty;

        /// <summary>
        /// Defines the _workFlowTest
        /// </summary>
        private WorkflowTest _workFlowTest;

        /// <summary>
        /// Gets or sets the Manufacturer
        /// </summary>
        public string Manufacturer
        {
            get { return _manufacturer; }
            set
            {
                _manufacturer = value;
                RaisePropertyChanged("Manufacturer");
            }
        } // END public string Manufacturer

        /// <summary>
        /// Gets or sets the DeviceId
        /// </summary>
        public string DeviceId
        {
            get { return _deviceId; }
            set
            {
                _deviceId = value;
                RaisePropertyChanged("DeviceId");
            }
        } // END public string DeviceId

        /// <summary>
        /// Gets or sets the FolderPath
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "Folder Path is required.")]
        public string FolderPath
        {
            // The Required attribute rejects null and empty paths only when validation that reads
            // annotations is run; the setter itself takes any value.
            get { return _folderPath; }
            set
            {
                _folderPath = value;
                RaisePropertyChanged("FolderPath");
            }
        } // END public string FolderPath

        /// <summary>
        /// Whether FolderPath is an existing folder whose full path is the given one, without a
        /// trailing separator and ignoring case, so "C:\In", "C:\in\" and a relative form of it
        /// match "C:\In".
        /// </summary>
        public bool IsWatchedFolder(string fullFolderPath)
        {
            return System.IO.Directory.Exists(FolderPath)
                && string.Equals(System.IO.Path.GetFullPath(FolderPath).TrimEnd(System.IO.Path.DirectorySeparatorChar), fullFolderPath.TrimEnd(System.IO.Path.DirectorySeparatorChar), System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets or sets the WorkflowTest
        /// </summary>
        [Required]
        public WorkflowTest WorkflowTest
        {
            // WorkflowTest starts null, so a new profile fails its Required check until one is
            // assigned.
            get { return _workFlowTest; }
            set
            {
                _workFlowTest = value;
                RaisePropertyChanged("WorkflowTest");
            }
        } // END public WorkflowTest WorkflowTest

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConfigProfile"/> class.
        /// </summary>
        public DeviceConfigProfile()
        {
            // Both constructors set the profile to USER type with DEVICE content, overriding the
            // SYSTEM and GENERAL defaults in the base; a new constructor should do the same.
            base.ContentSourceType = ContentSourceType.DEVICE;
            base.ProfileType = ProfileType.USER;
        } // END public DeviceConfigProfile()

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConfigProfile"/> class.
        /// </summary>
        /// <param name="manufacturer">The manufacturer<see cref="string"/></param>
        public DeviceConfigProfile(string manufacturer)
        {
            base.ContentSourceType = ContentSourceType.DEVICE;
            base.ProfileType = ProfileType.USER;
            // Manufacturer goes through its setter, so a change notice is raised during
            // construction.
            this.Manufacturer = manufacturer;
        } // END public DeviceConfigProfile(string manufacturer)
    } // END public class DeviceConfigProfile : ConfigProfileBase
} // END namespace HIT.EvveTix.BridgeShared.DorriTor
