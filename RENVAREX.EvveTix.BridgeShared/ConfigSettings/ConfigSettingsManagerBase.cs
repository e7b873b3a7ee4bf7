/*
 * Defines the shared shape of a settings manager: derived classes load, save, validate and reset
 * one settings file, and the base holds the file names, an unsaved-changes flag and two events. A
 * derived class is built with a partial filename and turns it into FullFilename itself. It calls
 * OnSettingsChanged after a successful load and OnSettingsValidated after validation, so listeners
 * learn of both.
 */
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using System;

namespace RENVAREX.EvveTix.BridgeShared.ConfigSettings
{
    public abstract class ConfigSettingsManagerBase : BindableBase
    {
        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(ConfigSettingsManagerBase).Name);
        public abstract bool AllSettingsAreValid { get; }

        #region Data Members
        private string _partialFilename = string.Empty;
        private string _fullFilename = string.Empty;
        private bool _hasUnsavedChanges;

        #endregion

        #region Public Properties

        /// <summary>
        /// These three properties only store values and raise no property-change notification;
        /// HasUnsavedChanges is set and cleared by derived classes, never by the base.
        /// </summary>
        public string PartialFilename
        {
            get { return _partialFilename; }
            set { _partialFilename = value; }
        }

        public string FullFilename
        {
            get { return _fullFilename; }
            set { _fullFilename = value; }

        }

        public bool HasUnsavedChanges
        {
            get { return _hasUnsavedChanges; }
            set { _hasUnsavedChanges = value; }
        }
        #endregion

        #region Events
        public event EventHandler SettingsChanged;
        public event SettingsValidatedHandler SettingsValidated;

        public abstract void RetrieveAllSettings();

        public abstract void SaveAllSettings();

        public abstract void ValidateAllSettings();

        public abstract void ResetAllSettings();

        #endregion

        #region Constructors
        /// <summary>
        /// Leaves PartialFilename empty; the derived managers shown throw from SetFullFilename when
        /// it is empty, so they use the other constructor.
        /// </summary>
        public ConfigSettingsManagerBase()
        {
            // ReflectedType here is the base class, so the log names ConfigSettingsManagerBase
            // even while a derived class is being built.
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
        }

        public ConfigSettingsManagerBase(string partialFilename)
        {
            string message = "Class " +
                             System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + " Method " +
                             System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(message);
            if (String.IsNullOrEmpty(partialFilename))
            {
                throw new ArgumentException("partialFilename");
            }
            PartialFilename = partialFilename;
        }
        #endregion

        #region Event Handlers
        protected virtual void OnSettingsChanged()
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call can't leave a null delegate to invoke.
            EventHandler thisEvent = SettingsChanged;
            if (thisEvent != null) thisEvent(this, EventArgs.Empty);
        }
        protected virtual void OnSettingsValidated(ValidationEventArgs e)
        {
            SettingsValidatedHandler thisEvent = SettingsValidated;
            if (thisEvent != null) thisEvent(this, e);
        }
        #endregion
    }
}
