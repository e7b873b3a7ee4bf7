/*
 * Shows the uploadable files held by a DeviceProfileUploader and handles the view, delete and
 * upload commands, for all selected items or for the single row whose button was pressed.
 * Selection state lives on each item's IsSelected flag, which the list's checkboxes, the keyboard
 * handler and the "all files" checkbox all change and the commands then read. Before details are
 * shown or files are queued for upload, each EncounterFileItem gets the host window's current
 * patient encounter, or null when there is none. DeviceProfileUploader must be set, and Initialize
 * called, before the list binds to anything, because Initialize makes the uploader the
 * DataContext.
 */
using RENVAREX.EvveTix.BridgeShared;
using RENVAREX.EvveTix.BridgeShared.AppExtension;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.DeviceServiceReference;
using RENVAREX.EvveTix.BridgeShared.SendToRevUploadables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls
{
    /// <summary>
    /// Interaction logic for ucFilesList.xaml
    /// </summary>
    public partial class ucFilesList : UserControl
    {
        /// <summary>
        /// One logger named after the class; most handlers log an entry line through it before
        /// doing their work.
        /// </summary>
        private static log4net.ILog
               _Logger = log4net.LogManager.GetLogger(typeof(ucFilesList).Name);

        #region Bridge Dependancy Objects

        /// <summary>
        /// The metadata sets Inherits, so a value set on an ancestor element reaches this control
        /// through the property value inheritance of the element tree unless a local value
        /// overrides it.
        /// </summary>
        public static readonly DependencyProperty
                              SharedConfigSettingsProperty =
                              DependencyProperty.Register
                              (
                                   "FilesSharedConfigSettings"
                                  ,typeof(SharedConfigSettings)
                                  ,typeof(ucAllProfilesList)
                                  ,new FrameworkPropertyMetadata(default, FrameworkPropertyMetadataOptions.Inherits)
                              );

        /// <summary>
        /// Reads and writes go through the dependency property, so this is null until a value is
        /// set locally or inherited.
        /// </summary>
        public SharedConfigSettings
               SharedConfigSettings
        {
            get => (SharedConfigSettings)GetValue(SharedConfigSettingsProperty);
            set => SetValue(SharedConfigSettingsProperty, value);
        }

        /// <summary>
        /// Inheritable in the same way as the shared settings property, under its own registered
        /// name.
        /// </summary>
        public static readonly DependencyProperty
                              ExtensionConfigSettingsProperty =
                              DependencyProperty.Register
                              (
                                   "FilesExtensionConfigSettings"
                                  ,typeof(ConfigSettings)
                                  ,typeof(ucAllProfilesList)
                                  ,new FrameworkPropertyMetadata(default, FrameworkPropertyMetadataOptions.Inherits)
                              );

        public ConfigSettings
               ExtensionConfigSettings
        {
            get => (ConfigSettings)GetValue(ExtensionConfigSettingsProperty);
            set => SetValue(ExtensionConfigSettingsProperty, value);
        }

        /// <summary>
        /// Inheritable runtime context for the extension, registered the same way as the two
        /// settings properties.
        /// </summary>
        public static readonly DependencyProperty
                              AppExtRuntimeContextProperty =
                              DependencyProperty.Register
                              (
                                   "FilesAppExtRuntimeContext"
                                  , typeof(AppExtRuntimeContext)
                                  , typeof(ucAllProfilesList)
                                  , new FrameworkPropertyMetadata(default, FrameworkPropertyMetadataOptions.Inherits)
                              );

        public AppExtRuntimeContext
               AppExtRuntimeContext
        {
            get => (AppExtRuntimeContext)GetValue(AppExtRuntimeContextProperty);
            set => SetValue(AppExtRuntimeContextProperty, value);
        }
        /// <summary>
        /// Inheritable uploader whose UploadableItems collection is the list's data and the source
        /// of every selection check.
        /// </summary>
        public static readonly DependencyProperty
                              DeviceProfileUploaderProperty =
                              DependencyProperty.Register
                              (
                                   "FilesDeviceProfileUploader"
                                  , typeof(DeviceProfileUploader)
                                  , typeof(ucAllProfilesList)
                                  , new FrameworkPropertyMetadata(default, FrameworkPropertyMetadataOptions.Inherits)
                              );

        /// <summary>
        /// The Executed handlers and AllFiles_Click use this without a null check; only
        /// HasSelectedItems and Initialize test it for null.
        /// </summary>
        public DeviceProfileUploader
               DeviceProfileUploader
        {
            get => (DeviceProfileUploader)GetValue(DeviceProfileUploaderProperty);
            set => SetValue(DeviceProfileUploaderProperty, value);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Only loads the XAML; the DataContext stays unset until Initialize runs.
        /// </summary>
        public ucFilesList()
        {
            string methodHeader = string.Concat("Class ", MethodBase.GetCurrentMethod().ReflectedType.Name, " Method ", MethodBase.GetCurrentMethod().Name, " called.");
            _Logger.Info(methodHeader);

            // This call is needed for compiling pages.
            this.InitializeComponent();
        }

        #endregion

        #region View Details Button Events

        /// <summary>
        /// Enables the multi-item Details command when at least one item is selected; WPF
        /// re-queries this as the UI changes.
        /// </summary>
        private void
            FileDetails_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.HasSelectedItems())
            {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        private void
            FileDetails_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string methodHeader = string.Concat("Method ", MethodBase.GetCurrentMethod().ReflectedType.Name, ".", MethodBase.GetCurrentMethod().Name, " called.");
            _Logger.Info(methodHeader);

            // ToList takes a snapshot of the selected items, so the loop works on the set as it
            // was when the command ran.
            List<UploadableItemBase> selectedItems = this.DeviceProfileUploader.UploadableItems.Where(p => p.IsSelected == true).ToList();
            if((selectedItems != null) && (selectedItems.Count > 0))
            {
                foreach (UploadableItemBase fileItem in selectedItems)
                {
                    // Each time, the encounter is attached if the host window has one and cleared
                    // to null otherwise, so an item never keeps an encounter from an earlier call.
                    if ((fileItem is EncounterFileItem) && (this.HasPatientEncounter() == true))
                    {
                        ((EncounterFileItem)fileItem).Encounter = this.GetPatientEncounter();
                    }
                    else if (fileItem is EncounterFileItem)
                    {
                        ((EncounterFileItem)fileItem).Encounter = null;
                    }
                    // Runs once per selected item, so three selected files open details three
                    // times, in list order.
                    fileItem.DisplayDetails();
                }
            }
        }

        /// <summary>
        /// Per-row command: the button's DataContext is the row's item, so the check applies to
        /// that one file.
        /// </summary>
        private void
            FileDetail_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            EncounterFileItem currentFileItem = (EncounterFileItem)((Button)e.OriginalSource).DataContext;
            // Details are offered for five statuses. Unlike Delete, this includes FINISHED.
            e.CanExecute =
                (
                    (currentFileItem.CurrentStatus == UploadableStatuses.ERROR) ||
                    (currentFileItem.CurrentStatus == UploadableStatuses.METADATACOMPLETE) ||
                    (currentFileItem.CurrentStatus == UploadableStatuses.UPLOADCOMPLETE) ||
                    (currentFileItem.CurrentStatus == UploadableStatuses.UPLOADING) ||
                    (currentFileItem.CurrentStatus == UploadableStatuses.FINISHED)
                );
        }

        private void
            FileDetail_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string methodHeader = string.Concat("Method ", MethodBase.GetCurrentMethod().ReflectedType.Name, ".", MethodBase.GetCurrentMethod().Name, " called.");
            _Logger.Info(methodHeader);
            // User activity is reported to the display manager before the command acts.
            this.DeviceProfileUploader.DisplayManager.SessionActivity();

            // The button that raised the command carries its row's item as DataContext.
            EncounterFileItem selectedItem = (EncounterFileItem)((Button)e.OriginalSource).DataContext;
            // For a FINISHED item, the Details button closes its details and deletes it
            // instead of showing them.
            if (selectedItem.CurrentStatus == UploadableStatuses.FINISHED)
            {
                selectedItem.CloseDetailsDelete(true);
            }
            else
            {
                // Same rule as the multi-item handler: attach the host's encounter when there is
                // one, otherwise clear it.
                if ((selectedItem != null) && (this.HasPatientEncounter() == true))
                {
                    selectedItem.Encounter = this.GetPatientEncounter();
                }
                else
                {
                    selectedItem.Encounter = null;
                }
                selectedItem.DisplayDetails();
            }
            // Marks the command handled so it does not route on to other command bindings.
            e.Handled = true;
        }

        #endregion

        #region Delete Files Button Events

        /// <summary>
        /// Bulk Delete uses the same rule as bulk Details: enabled as soon as one item is selected.
        /// </summary>
        private void
            DeleteFiles_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.HasSelectedItems())
            {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        private void
            DeleteFiles_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string methodHeader = string.Concat("Method ", MethodBase.GetCurrentMethod().ReflectedType.Name, ".", MethodBase.GetCurrentMethod().Name, " called.");
            _Logger.Info(methodHeader);
            this.DeviceProfileUploader.DisplayManager.SessionActivity();

            // Snapshot of selected items; deleting files inside the loop does not change which
            // items it visits.
            List<UploadableItemBase> selectedItems = this.DeviceProfileUploader.UploadableItems.Where(p => p.IsSelected == true).ToList();
            if ((selectedItems != null) && (selectedItems.Count > 0))
            {
                methodHeader = string.Format("{0} items selected for Delete.", selectedItems.Count);
                _Logger.Debug(methodHeader);
                // The foreach casts each selected item to EncounterFileItem, and every file gets
                // its own confirmation, so answering No skips only that file.
                foreach (EncounterFileItem fileItem in selectedItems)
                {
                    // The default button is No, so pressing Enter without choosing keeps the file.
                    MessageBoxResult msgResult =
                        MessageBox.Show
                        (
                            "Are you sure you want to delete the file named: " + fileItem.Filename + "?"
                            , "Confirm Permanent Deletion"
                            , MessageBoxButton.YesNo
                            , MessageBoxImage.Question
                            , MessageBoxResult.No
                        );
                    if (msgResult == MessageBoxResult.Yes)
                    {
                        methodHeader = string.Format("Permanent Deletion Confirmed: Deleting file named {0}.", fileItem.Filename);
                        _Logger.Info(methodHeader);
                        // Passing true to CloseDetailsDelete is the same call the FINISHED Details
                        // path and the single-row delete use.
                        fileItem.CloseDetailsDelete(true);
                    }
                }
            }
        }

        private void
            DeleteFile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            EncounterFileItem currentFileItem = (EncounterFileItem)((Button)e.OriginalSource).DataContext;
            // Delete is offered for four statuses. FINISHED is left out because its Details
            // button already deletes.
            e.CanExecute =
                (
                    (currentFileItem.CurrentStatus == UploadableStatuses.ERROR) ||
                    (currentFileItem.CurrentStatus == UploadableStatuses.METADATACOMPLETE) ||
                    (currentFileItem.CurrentStatus == UploadableStatuses.UPLOADCOMPLETE) ||
                    (currentFileItem.CurrentStatus == UploadableStatuses.UPLOADING)
                );
        }

        private void
            DeleteFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string methodHeader = string.Concat("Method ", MethodBase.GetCurrentMethod().ReflectedType.Name, ".", MethodBase.GetCurrentMethod().Name, " called.");
            _Logger.Info(methodHeader);
            this.DeviceProfileUploader.DisplayManager.SessionActivity();

            // Takes the one file from the pressed button's row rather than from the selection.
            EncounterFileItem selectedItem = (EncounterFileItem)((Button)e.OriginalSource).DataContext;
            methodHeader = string.Format("{0} items selected for Delete.", selectedItem.Filename);
            _Logger.Debug(methodHeader);
            // Same confirmation as the bulk delete, with No as the default answer.
            MessageBoxResult msgResult =
                MessageBox.Show
                (
                    "Are you sure you want to delete the file named: " + selectedItem.Filename + "?"
                    , "Confirm Permanent Deletion"
                    , MessageBoxButton.YesNo
                    , MessageBoxImage.Question
                    , MessageBoxResult.No
                );
            if (msgResult == MessageBoxResult.Yes)
            {
                methodHeader = string.Format("Permanent Deletion Confirmed: Deleting file named {0}.", selectedItem.Filename);
                _Logger.Info(methodHeader);
                // Nothing changes when the user answers No; the row stays as it was.
                selectedItem.CloseDetailsDelete(true);
            }
        }

        #endregion

        #region Upload Files Button Events

        /// <summary>
        /// Upload needs both a selection and a patient encounter in the host window; with no
        /// encounter the command stays disabled even with files selected.
        /// </summary>
        private void
            UploadFile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.HasSelectedItems() && this.HasPatientEncounter())
            {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        private void
            UploadFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string methodHeader = string.Concat("Method ", MethodBase.GetCurrentMethod().ReflectedType.Name, ".", MethodBase.GetCurrentMethod().Name, " called.");
            _Logger.Info(methodHeader);
            // Activity is reported before anything is queued.
            this.DeviceProfileUploader.DisplayManager.SessionActivity();

            // reset the check box for all files to unchecked.
            this.chkAllFiles.IsChecked = false;

            // Setting IsChecked in code does not raise the checkbox's Click event, so the line
            // above clears only the checkbox and the items keep their IsSelected values for this
            // snapshot.
            List<UploadableItemBase> selectedItems = this.DeviceProfileUploader.UploadableItems.Where(p => p.IsSelected == true).ToList();
            if ((selectedItems != null) && (selectedItems.Count > 0))
            {
                foreach (UploadableItemBase item in selectedItems)
                {
                    // Only EncounterFileItem carries an encounter; other item types are queued
                    // without one.
                    if (item is EncounterFileItem)
                    {
                        ((EncounterFileItem)item).Encounter = this.GetPatientEncounter();
                    }
                    // Called for every selected item, whatever its type, after any encounter is
                    // attached.
                    item.ReadyForUpload();
                }
            }
        }

        #endregion

        #region Generic Methods

        /// <summary>
        /// Returns false when the uploader or its item list is null or empty, and true when at
        /// least one item has IsSelected set; for example three items with none selected gives
        /// false.
        /// </summary>
        private Boolean
                HasSelectedItems()
        {
            Boolean returnVal = false;
            if ((this.DeviceProfileUploader != null) && (this.DeviceProfileUploader.UploadableItems != null) && (this.DeviceProfileUploader.UploadableItems.Count > 0))
            {
                List<UploadableItemBase> selectedItems = this.DeviceProfileUploader.UploadableItems.Where(p => p.IsSelected == true).ToList();
                if ((selectedItems != null) && (selectedItems.Count > 0))
                {
                    returnVal = true;
                }
            }
            return returnVal;
        }

        private Boolean
                HasPatientEncounter()
        {
            Boolean returnVal = false;

            // Window.GetWindow returns null while the control is not inside a window, which makes
            // the result false; otherwise the host is treated as a PrepareFilesForUpload and its
            // PatientEncounter decides.
            PrepareFilesForUpload hostWindow = (PrepareFilesForUpload)Window.GetWindow(this);
            if (hostWindow != null)
            {
                if (hostWindow.PatientEncounter != null)
                {
                    returnVal = true;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Same host window lookup as HasPatientEncounter, returning the encounter itself, or null
        /// when there is no window or no encounter.
        /// </summary>
        private encounterBasic
                GetPatientEncounter()
        {
            string methodHeader = string.Concat("Method ", MethodBase.GetCurrentMethod().ReflectedType.Name, ".", MethodBase.GetCurrentMethod().Name, " called.");
            _Logger.Info(methodHeader);

            PrepareFilesForUpload hostWindow = (PrepareFilesForUpload)Window.GetWindow(this);
            if (hostWindow != null)
            {
                if (hostWindow.PatientEncounter != null)
                {
                    return hostWindow.PatientEncounter;
                }
            }
            return null;
        }

        /// <summary>
        /// Must run after DeviceProfileUploader is set; if it is still null the DataContext is left
        /// as it was and the list has no uploader to bind to.
        /// </summary>
        public void
               Initialize()
        {
            string methodHeader = string.Concat("Class ", MethodBase.GetCurrentMethod().ReflectedType.Name, " Method ", MethodBase.GetCurrentMethod().Name, " called.");
            _Logger.Info(methodHeader);

            if (this.DeviceProfileUploader != null)
            {
                this.DataContext = this.DeviceProfileUploader;
            }
        }

        #endregion

        /// <summary>
        /// Copies the "all files" checkbox state onto every item that allows selection; items with
        /// IsSelectEnabled false keep their current value.
        /// </summary>
        private void AllFiles_Click(object sender, RoutedEventArgs e)
        {
            // Check all the items that have IsSelectEnabled property set to true.
            foreach (UploadableItemBase item in DeviceProfileUploader.UploadableItems)
            {
                if (item.IsSelectEnabled)
                {
                    // Convert.ToBoolean turns a null (indeterminate) checkbox state into false, so
                    // an indeterminate box clears the selection rather than setting it.
                    item.IsSelected = Convert.ToBoolean(chkAllFiles.IsChecked);
                }
            }
        }

        /// <summary>
        /// Keyboard selection for a row: keys on rows that do not allow selection pass through
        /// unhandled.
        /// </summary>
        private void lstvwFiles_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            EncounterFileItem selectedFile = (EncounterFileItem)((ListViewItem)sender).DataContext;
            if (selectedFile.IsSelectEnabled)
            {
                UIElement elementInFocus = e.OriginalSource as UIElement;

                // Enter toggles the row's selection and moves focus down one element, so repeated
                // Enter presses walk through the list; marking it handled keeps the ListView from
                // acting on the key.
                if (e.Key == Key.Return && elementInFocus != null)
                {
                    e.Handled = true;
                    elementInFocus.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    selectedFile.IsSelected = !selectedFile.IsSelected;
                }
                else if (e.Key == Key.Space && elementInFocus != null)
                {
                    // Space toggles selection without moving focus.
                    e.Handled = true;
                    selectedFile.IsSelected = !selectedFile.IsSelected;
                }
            }
        }

        /// <summary>
        /// Attached to the row's image: a mouse press opens that file's details directly, and
        /// marking it handled stops the press from reaching the list.
        /// </summary>
        private void lstvwFiles_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            EncounterFileItem selectedFile = (EncounterFileItem)((Image)sender).DataContext;
            e.Handled = true;
            selectedFile.DisplayDetails();
        }
    }
}
