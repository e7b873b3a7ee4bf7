namespace RENVAREX.EvveTix.BridgeShared.DorriTor
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;

    /// <summary>
    /// Defines the <see cref="ConfigProfileBase" />
    /// </summary>
    public class ConfigProfileBase : BindableBase, ICloneable
    {
        /// <summary>
        /// Defines the _profileType
        /// </summary>
        private ProfileType _profileType = ProfileType.SYSTEM;

        /// <summary>
        /// Defines the _contentsourceType
        /// </summary>
        private ContentSourceType _contentsourceType = ContentSourceType.GENERAL;

        /// <summary>
        /// Defines the _name
        /// </summary>
        private string _name = string.Empty;

        /// <summary>
        /// Defines the _notes
        /// </summary>
        private string _notes = string.Empty;

        /// <summary>
        /// Defines the _metadataParser
        /// </summary>
        private string _metadataParser = string.Empty;

        /// <summary>
        /// Defines the _metadataSeparator
        /// </summary>
        private string _metadataSeparator = string.Empty;

        /// <summary>
        /// Defines the _metadataRegex
        /// </summary>
        private string _metadataRegex = string.Empty;

        /// <summary>
        /// Defines the _isEnabled
        /// </summary>
        private bool _isEnabled;

        /// <summary>
        /// Defines the _deleteAfterUploading
        /// </summary>
        private bool _deleteAfterUploading;

        /// <summary>
        /// Defines the _isValid
        /// </summary>
        private bool _isValid;

        /// <summary>
        /// Defines the _validationErr
        /// </summary>
        private string _validationErr = string.Empty;

        /// <summary>
        /// Defines the _filterRules
        /// </summary>
        private ObservableCollection<FilterRuleBase> _filterRules = new ObservableCollection<FilterRuleBase>();

        /// <summary>
        /// Gets or sets the ProfileType
        /// </summary>
        public ProfileType ProfileType
        {
            // Base profiles default to SYSTEM type with GENERAL content; DeviceConfigProfile
            // overrides both.
            get { return _profileType; }
            set
            {
                _profileType = value;
                RaisePropertyChanged("ProfileType");
            }
        } // END public ProfileType ProfileType

        /// <summary>
        /// Gets or sets the ContentSourceType
        /// </summary>
        public ContentSourceType ContentSourceType
        {
            get { return _contentsourceType; }
            set
            {
                _contentsourceType = value;
                RaisePropertyChanged("ContentSourceType");
            }
        } // END public ContentSourceType ContentSourceType

        /// <summary>
        /// Gets or sets the Name
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // ValidateProperty runs before the field is assigned, so whatever it does with an
                // invalid name happens before the old value is replaced.
                ValidateProperty("Name", value);
                _name = value;
                RaisePropertyChanged("Name");
            }
        } // END public string Name

        /// <summary>
        /// Gets or sets the Notes
        /// </summary>
        public string Notes
        {
            get { return _notes; }
            set
            {
                _notes = value;
                RaisePropertyChanged("Notes");
            }
        } // END public string Notes

        /// <summary>
        /// Gets or sets the MetadataParser
        /// </summary>
        public string MetadataParser
        {
            get { return _metadataParser; }
            set
            {
                _metadataParser = value;
                RaisePropertyChanged("MetadataParser");
            }
        } // END public string MetadataParser

        /// <summary>
        /// Gets or sets the MetadataSeparator
        /// </summary>
        public string MetadataSeparator
        {
            get { return _metadataSeparator; }
            set
            {
                _metadataSeparator = value;
                RaisePropertyChanged("MetadataSeparator");
            }
        } // END public string MetadataSeparator

        /// <summary>
        /// Gets or sets the MetadataRegex
        /// </summary>
        public string MetadataRegex
        {
            get { return _metadataRegex; }
            set
            {
                _metadataRegex = value;
                RaisePropertyChanged("MetadataRegex");
            }
        } // END public string MetadataRegex

        /// <summary>
        /// Gets or sets a value indicating whether IsEnabled
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        } // END public bool IsEnabled

        /// <summary>
        /// Gets or sets a value indicating whether DeleteAfterUploading
        /// </summary>
        public bool DeleteAfterUploading
        {
            get { return _deleteAfterUploading; }
            set
            {
                _deleteAfterUploading = value;
                RaisePropertyChanged("DeleteAfterUploading");
            }
        } // END public bool DeleteAfterUploading

        /// <summary>
        /// Gets or sets a value indicating whether IsValid
        /// </summary>
        public bool IsValid
        {
            get
            {
                // IsValid is recomputed from ValidationError on every read, so an empty or null
                // error means valid and a value given to the setter is overwritten on the next
                // get.
                if (String.IsNullOrEmpty(ValidationError))
                {
                    _isValid = true;
                }
                else
                {
                    _isValid = false;
                }
                return _isValid;
            }
            set
            {
                // Setting IsValid only raises a notice; ValidationError still decides what the
                // getter returns.
                _isValid = value;
                RaisePropertyChanged("IsValid");
            }
        } // END public bool IsValid

        /// <summary>
        /// Checks the profile against the DataAnnotations of its properties (a device profile needs
        /// its folder path and workflow test), keeps their messages in ValidationError and returns
        /// IsValid.
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        public bool Validate()
        {
            List<ValidationResult> results = new List<ValidationResult>();
            Validator.TryValidateObject(this, new ValidationContext(this, null, null), results, true);
            ValidationError = string.Join(" ", results.Select(r => r.ErrorMessage));
            return IsValid;
        } // END public bool Validate()

        /// <summary>
        /// Gets or sets the ValidationError
        /// </summary>
        public string ValidationError
        {
            get { return _validationErr; }
            set
            {
                _validationErr = value;
                RaisePropertyChanged("ValidationError");
            }
        } // END public string ValidationError

        /// <summary>
        /// Gets or sets the FilterRules
        /// </summary>
        public ObservableCollection<FilterRuleBase> FilterRules
        {
            get
            {
                return _filterRules;
            }
            set
            {
                // The null check looks at the old field, and the new value is assigned right
                // after, so assigning null still leaves FilterRules null.
                if (_filterRules == null)
                {
                    _filterRules = new ObservableCollection<FilterRuleBase>();
                }
                _filterRules = value;
                RaisePropertyChanged("FilterRules");
            }
        } // END public ObservableCollection<FilterRuleBase> FilterRules

        /// <summary>
        /// The ShallowCopy
        /// </summary>
        /// <returns>The <see cref="ConfigProfileBase"/></returns>
        public ConfigProfileBase ShallowCopy()
        {
            // MemberwiseClone copies references, so the copy shares the same FilterRules
            // collection and the rule objects in it; adding a rule to either profile changes both.
            return (ConfigProfileBase)this.MemberwiseClone();
        } // END public ConfigProfileBase ShallowCopy()

        /// <summary>
        /// The Clone
        /// </summary>
        /// <returns>The <see cref="object"/></returns>
        public object Clone()
        {
            // Clone is the same shallow copy as ShallowCopy, returned as object to satisfy
            // ICloneable.
            return MemberwiseClone();
        } // END public object Clone()
    } // END public class ConfigProfileBase : BindableBase
} // END namespace HIT.EvveTix.BridgeShared.DorriTor
