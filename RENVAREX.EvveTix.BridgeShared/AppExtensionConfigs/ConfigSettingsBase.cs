using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Newtonsoft.Json;

namespace RENVAREX.EvveTix.BridgeShared.AppExtensionConfigs
{
    /// <summary>
    /// Base of an extension's settings. The subclass validates its properties through
    /// IDataErrorInfo; CheckConfiguration asks it about every property to work out IsConfigValid
    /// and IsConfigComplete.
    /// </summary>
    public abstract class ConfigSettingsBase : BindableBase, IEditableObject
    {
        #region fields
        private SettingTypes _settingType = SettingTypes.AllUsers;
        private bool _isConfigComplete;
        private bool _isConfigValid;
        private string _validationMessage = string.Empty;

        /// <summary>
        /// Snapshot taken by BeginEdit and restored by CancelEdit.
        /// </summary>
        private ConfigSettingsBase _editSnapshot;
        #endregion

        #region properties
        public SettingTypes SettingType
        {
            get { return _settingType; }
            set
            {
                _settingType = value;
                RaisePropertyChanged("SettingType");
            }
        }

        public bool IsConfigComplete
        {
            get { return _isConfigComplete; }
            set
            {
                _isConfigComplete = value;
                RaisePropertyChanged("IsConfigComplete");
            }
        }

        public bool IsConfigValid
        {
            get { return _isConfigValid; }
            set
            {
                _isConfigValid = value;
                RaisePropertyChanged("IsConfigValid");
            }
        }

        [JsonIgnore]
        public string ValidationMessage
        {
            get { return _validationMessage; }
            set
            {
                _validationMessage = value;
                RaisePropertyChanged("ValidationMessage");
            }
        }

        /// <summary>
        /// IDataErrorInfo.Error: the messages gathered by the last validation.
        /// </summary>
        [JsonIgnore]
        public string Error
        {
            get { return _validationMessage ?? string.Empty; }
        }
        #endregion

        #region methods
        /// <summary>
        /// Checks the value against the property's validation attributes and adds any failure to
        /// ValidationMessage. It never throws, so settings with missing values still load.
        /// </summary>
        protected new void ValidateProperty(string propertyName, object value)
        {
            List<ValidationResult> results = new List<ValidationResult>();
            ValidationContext context = new ValidationContext(this) { MemberName = propertyName };
            if (!Validator.TryValidateProperty(value, context, results))
            {
                foreach (ValidationResult result in results)
                {
                    ValidationMessage += result.ErrorMessage + " ";
                }
            }
        }

        /// <summary>
        /// Adds a field's error to ValidationMessage unless it is there already, since WPF asks for
        /// a field's error again on each change.
        /// </summary>
        protected void AddValidationMessage(string message)
        {
            if (!ValidationMessage.Contains(message))
            {
                ValidationMessage += message;
            }
        }

        /// <summary>
        /// Asks the subclass's IDataErrorInfo about every public property. The settings are valid
        /// and complete when none of them reports an error and the subclass's own
        /// CheckIsConfigComplete, where it has one, finds them so.
        /// </summary>
        public void CheckConfiguration()
        {
            ValidationMessage = string.Empty;
            bool isValid = true;

            IDataErrorInfo dataErrorInfo = this as IDataErrorInfo;
            if (dataErrorInfo != null)
            {
                foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.GetIndexParameters().Length == 0 && !string.IsNullOrEmpty(dataErrorInfo[property.Name]))
                    {
                        isValid = false;
                    }
                }
            }

            IsConfigValid = isValid;
            IsConfigComplete = isValid;
            if (isValid)
            {
                CheckIsConfigComplete();
            }
        }

        /// <summary>
        /// An extension whose settings are complete only with some feature configured sets both
        /// flags here.
        /// </summary>
        protected virtual void CheckIsConfigComplete()
        {
        }

        public ConfigSettingsBase ShallowCopy()
        {
            return (ConfigSettingsBase)this.MemberwiseClone();
        }
        #endregion

        #region IEditableObject
        public virtual void BeginEdit()
        {
            _editSnapshot = ShallowCopy();
        }

        public virtual void EndEdit()
        {
            _editSnapshot = null;
        }

        /// <summary>
        /// Puts back every settable property from the snapshot taken by BeginEdit.
        /// </summary>
        public virtual void CancelEdit()
        {
            if (_editSnapshot != null)
            {
                foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                    {
                        property.SetValue(this, property.GetValue(_editSnapshot));
                    }
                }
            }
        }
        #endregion
    }
}
