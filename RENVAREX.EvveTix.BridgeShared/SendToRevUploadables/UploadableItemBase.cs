namespace RENVAREX.EvveTix.BridgeShared.SendToRevUploadables
{
    using log4net;
    using log4net.Config;
    using System;
    using System.Reflection;
    using RENVAREX.EvveTix.BridgeShared.DorriTor;
    using RENVAREX.EvveTix.BridgeShared.SendToRevUploadables;


    /// <summary>
    /// Defines the <see cref="UploadableItemBase" />
    /// </summary>
    public class UploadableItemBase : BindableBase
    {
        /// <summary>
        /// Defines the _itemId
        /// </summary>
        private Guid _itemId = Guid.NewGuid();

        /// <summary>
        /// Defines the _userId
        /// </summary>
        private string _userId = string.Empty;

        /// <summary>
        /// Defines the _userConfigProfile
        /// </summary>
        private ConfigProfileBase _userConfigProfile;

        /// <summary>
        /// Defines the _isSelected
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// Defines the _validationErr
        /// </summary>
        private string _validationErr = string.Empty;

        /// <summary>
        /// Defines the _currentStatus
        /// </summary>
        private UploadableStatuses _currentStatus;

        /// <summary>
        /// Defines the _itemType
        /// </summary>
        private UploadableItemTypes _itemType;

        /// <summary>
        /// Defines the _Logger
        /// </summary>
        static ILog _Logger = LogManager.GetLogger(typeof(UploadableItemBase).Name);

        /// <summary>
        /// Event raised when an action is requested on an item(s).
        /// </summary>
        public event UploadableActionRequested ActionRequestedEvent;

        /// <summary>
        /// Gets or sets the ItemId Guid
        /// </summary>
        public Guid ItemId
        {
            // ItemId starts as a fresh Guid per instance, so two items never share an id unless
            // one is assigned here; the setter accepts any value, including Guid.Empty.
            get { return _itemId; }
            set
            {
                _itemId = value;
                RaisePropertyChanged("ItemId");
            }
        } // END public Guid ItemId

        /// <summary>
        /// Gets or sets the UserId
        /// </summary>
        public string UserId
        {
            get { return _userId; }
            set
            {
                _userId = value;
                RaisePropertyChanged("UserId");
            }
        } // END public string UserId

        /// <summary>
        /// Gets or sets the IsSelected
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        } // END public bool IsSelected

        /// <summary>
        /// Gets the IsSelectEnabled
        /// </summary>
        public bool IsSelectEnabled
        {
            get
            {
                // Selection is allowed only in the editing, metadata-needed, metadata-complete and
                // error states; every other status, including whatever value the enum defaults to,
                // leaves the item unselectable.
                return (this.CurrentStatus == UploadableStatuses.EDITING ||
                        this.CurrentStatus == UploadableStatuses.METADATANEEDED ||
                        this.CurrentStatus == UploadableStatuses.METADATACOMPLETE ||
                        this.CurrentStatus == UploadableStatuses.ERROR);
            }
        } // END public bool IsSelectEnabled

        /// <summary>
        /// Gets or sets the CurrentStatus
        /// </summary>
        public UploadableStatuses CurrentStatus
        {
            get { return _currentStatus; }
            set
            {
                _currentStatus = value;
                // IsSelectEnabled has no setter and is derived from CurrentStatus, so its change
                // notice must be raised here or bound controls keep the old enabled state.
                RaisePropertyChanged("IsSelectEnabled");
                RaisePropertyChanged("CurrentStatus");
            }
        } // END public UploadableStatuses CurrentStatus

        /// <summary>
        /// Gets or sets the ItemType
        /// </summary>
        public UploadableItemTypes ItemType
        {
            get { return _itemType; }
            set
            {
                _itemType = value;
                RaisePropertyChanged("ItemType");
            }
        } // END public UploadableItemTypes ItemType

        /// <summary>
        /// Gets or sets the UserConfigProfile
        /// </summary>
        public ConfigProfileBase UserConfigProfile
        {
            get { return _userConfigProfile; }
            set
            {
                _userConfigProfile = value;
                RaisePropertyChanged("UserConfigProfile");
            }
        } // END public ConfigProfileBase UserConfigProfile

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
        /// Initializes a new instance of the <see cref="UploadableItemBase"/> class.
        /// </summary>
        /// <param name="configProfile">The configProfile<see cref="ConfigProfileBase"/></param>
        public UploadableItemBase(ConfigProfileBase configProfile)
        {
            // Each entry point logs its own class and method name at Info level, resolved through
            // reflection on every call.
            string szMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name
                + "." + MethodBase.GetCurrentMethod().Name +
                " called.";
            _Logger.Info(szMessage);

            // The profile is stored directly and not copied, so later edits to that profile object
            // show through this item; a null profile is accepted as is.
            _userConfigProfile = configProfile;
        } // END public UploadableItemBase(ConfigProfileBase configProfile)

        /// <summary>
        /// Initializes a new instance of the <see cref="UploadableItemBase"/> class.
        /// </summary>
        /// <param name="userId">The userId<see cref="string"/></param>
        /// <param name="isSelected">The isSelected<see cref="bool"/></param>
        public UploadableItemBase(string userId, bool isSelected)
        {
            string szMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name
                + "." + MethodBase.GetCurrentMethod().Name +
                " called.";
            _Logger.Info(szMessage);

            // Going through the setters raises PropertyChanged during construction; this
            // constructor leaves UserConfigProfile null.
            UserId = userId;
            IsSelected = isSelected;
        } // END public UploadableItemBase(string userId, bool isSelected)

        /// <summary>
        /// The Create
        /// </summary>
        public virtual void Create()
        {
            string szMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name
                + "." + MethodBase.GetCurrentMethod().Name +
                " called.";
            _Logger.Info(szMessage);

            // Create, DisplayDetails, ReadyForUpload, CancelUpload and Finished change no state
            // here; each only raises ActionRequestedEvent and leaves the work to the handler.
            this.OnActionRequested(new ActionRequestedEventArgs(ActionRequestedEventArgs.eAction.CREATE, this));
        } // END public virtual void Create()

        /// <summary>
        /// The DisplayDetails
        /// </summary>
        public virtual void DisplayDetails()
        {
            string szMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name
                + "." + MethodBase.GetCurrentMethod().Name +
                " called.";
            _Logger.Info(szMessage);

            this.OnActionRequested(new ActionRequestedEventArgs(ActionRequestedEventArgs.eAction.DISPLAYDETAILS, this));
        } // END public virtual void DisplayDetails()

        /// <summary>
        /// The ReadyForUpload
        /// </summary>
        public virtual void ReadyForUpload()
        {
            string szMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name
                + "." + MethodBase.GetCurrentMethod().Name +
                " called.";
            _Logger.Info(szMessage);

            this.OnActionRequested(new ActionRequestedEventArgs(ActionRequestedEventArgs.eAction.UPLOAD, this));
        } // END public virtual void ReadyForUpload()

        /// <summary>
        /// The CancelUpload
        /// </summary>
        public virtual void CancelUpload()
        {
            string szMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name
                + "." + MethodBase.GetCurrentMethod().Name +
                " called.";
            _Logger.Info(szMessage);

            this.OnActionRequested(new ActionRequestedEventArgs(ActionRequestedEventArgs.eAction.CANCELUPLOAD, this));
        } // END public virtual void CancelUpload()

        /// <summary>
        /// The CloseDetailsDelete
        /// </summary>
        /// <param name="forceDeletion">The forceDeletion<see cref="bool?"/></param>
        public virtual void CloseDetailsDelete(bool? forceDeletion = false)
        {
            string szMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name
                + "." + MethodBase.GetCurrentMethod().Name +
                " called.";
            _Logger.Info(szMessage);

            // A null forceDeletion becomes false through Convert.ToBoolean, so only an explicit
            // true sets ForceAction.
            this.OnActionRequested(new ActionRequestedEventArgs(ActionRequestedEventArgs.eAction.CLOSEDETAILSDELETE, this, Convert.ToBoolean(forceDeletion)));
        } // END public virtual void CloseDetailsDelete(bool? forceDeletion = false)

        /// <summary>
        /// The Finished
        /// </summary>
        public virtual void Finished()
        {
            string szMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name
                + "." + MethodBase.GetCurrentMethod().Name +
                " called.";
            _Logger.Info(szMessage);

            this.OnActionRequested(new ActionRequestedEventArgs(ActionRequestedEventArgs.eAction.FINISHED, this));
        } // END public virtual void Finished()

        /// <summary>
        /// The OnActionRequested
        /// </summary>
        /// <param name="args">The args<see cref="ActionRequestedEventArgs"/></param>
        protected void OnActionRequested(ActionRequestedEventArgs args)
        {
            string szMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name
                + "." + MethodBase.GetCurrentMethod().Name +
                " called.";
            _Logger.Info(szMessage);

            // With no subscriber the request is dropped silently; a handler that throws propagates
            // out of the action method that raised it.
            if (this.ActionRequestedEvent != null)
            {
                // The event is read twice, so a handler removed by another thread between check
                // and call could yield a null invocation; handlers run synchronously on the
                // caller's thread.
                this.ActionRequestedEvent(this, args);
            } // END if (this.ActionRequestedEvent != null)
        } // END protected void OnActionRequested(ActionRequestedEventArgs args)
    } // END public class UploadableItemBase : BindableBase

    /// <summary>
    /// Defines the <see cref="ActionRequestedEventArgs" />
    /// </summary>
    public class ActionRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Defines the _action
        /// </summary>
        private eAction _action;

        /// <summary>
        /// Defines the _uploadableItem
        /// </summary>
        private UploadableItemBase _uploadableItem;

        /// <summary>
        /// Defines the _forceAction
        /// </summary>
        private bool _forceAction;

        /// <summary>
        /// Gets the Action
        /// </summary>
        public eAction Action
        {
            get { return _action; }
        } // END public eAction Action

        /// <summary>
        /// Gets the UploadableItem
        /// </summary>
        public UploadableItemBase UploadableItem
        {
            get { return _uploadableItem; }
        } // END public UploadableItemBase UploadableItem

        /// <summary>
        /// Gets the ForceAction
        /// </summary>
        public bool ForceAction
        {
            get { return _forceAction; }
        } // END public bool ForceAction

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionRequestedEventArgs"/> class.
        /// </summary>
        /// <param name="action">The action<see cref="eAction"/></param>
        /// <param name="uploadableItem">The uploadableItem<see cref="UploadableItemBase"/></param>
        /// <param name="forceAction">The forceAction<see cref="bool?"/></param>
        public ActionRequestedEventArgs(eAction action, UploadableItemBase uploadableItem, bool? forceAction = false)
        {
            _action = action;
            _uploadableItem = uploadableItem;
            // ForceAction is false for both the default and a null argument, so handlers never see
            // a three-valued flag.
            _forceAction = Convert.ToBoolean(forceAction);
        } // END public ActionRequestedEventArgs(eAction action, UploadableItemBase uploadableItem, bool? forceAction = false)

        /// <summary>
        /// Defines the eAction
        /// </summary>
        public enum eAction
        {
            /// <summary>
            /// NO_ACTION is first, giving it value zero and making it the default; no method shown
            /// raises it or CLOSEDETAILS.
            /// </summary>
            NO_ACTION,
            CREATE,
            DISPLAYDETAILS,
            UPLOAD,
            CANCELUPLOAD,
            CLOSEDETAILS,
            CLOSEDETAILSDELETE,
            FINISHED
        } // END public enum eAction
    } // END public class ActionRequestedEventArgs : EventArgs
} // END namespace HIT.EvveTix.BridgeShared.SendToRevUploadables
