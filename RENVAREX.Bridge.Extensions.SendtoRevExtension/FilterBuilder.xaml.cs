using RENVAREX.EvveTix.BridgeShared.CommonFileTypes;
using RENVAREX.EvveTix.BridgeShared.DorriTor;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension
{
    /// <summary>
    /// Interaction logic for FilterBuilder.xaml
    /// </summary>
    public partial class FilterBuilder : Window
    {
        /// <summary>
        /// The profile whose filter rules are edited
        /// </summary>
        private ConfigProfileBase _profile;
        /// <summary>
        /// Get/Set the profile whose filter rules are edited
        /// </summary>
        public ConfigProfileBase CurrentProfile
        {
            get
            {
                return _profile;
            }
            set
            {
                _profile = value;
            }
        }

        /// <summary>
        /// This is the logger
        /// </summary>
        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(FilterBuilder).Name);

        /// <summary>
        /// Common file types that can be added to Filter Rules
        /// </summary>
        private CommonFileTypes _cft = new CommonFileTypes();

        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="profile">The current profile with filter rules</param>
        public FilterBuilder(ConfigProfileBase profile)
        {
            String logMsg = "Method " + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMsg);

            _profile = profile;
            InitializeComponent();
            this.DataContext = _profile;
            // Queued rather than called directly, so the lists are filled and the opening message
            // is shown only after the constructor returns and the window's message loop runs.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action<string>(this.UpdateScreenOnUIThread), "Use the Filter Builder to modify the filter rules.\n");
        }
        /// <summary>
        /// Update window on the UI thread
        /// </summary>
        /// <param name="data">The status message</param>
        private void UpdateScreenOnUIThread(string data)
        {
            String logMsg = "Method " + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMsg);

            // Each populate call queues its own work at Normal priority, so its status line is
            // appended after this one. The order in tbStatusText is this message, then "Common
            // file types refreshed.", then "Filter Rules populated.".
            PopulateCommonFileTypes();
            PopulateFilterRules();
            tbStatusText.Text += data;
        }
        /// <summary>
        /// Populates the list of common file types
        /// </summary>
        private void PopulateCommonFileTypes()
        {
            String logMsg = "Method " + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMsg);

            // When there are no file types, nothing is queued, so the combo box stays empty and no
            // refresh message is added.
            if (_cft != null)
            {
                if (_cft.FileTypes != null)
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action<string>(this.PopulateCommonFileTypesOnUIThread), "Common file types refreshed.\n");
                }
            }
        }
        /// <summary>
        /// Refreshes the common file types control
        /// </summary>
        /// <param name="message">The message</param>
        private void PopulateCommonFileTypesOnUIThread(string message)
        {
            String logMsg = "Method " + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMsg);

            cmbFileTypes.ItemsSource = _cft.FileTypes;
            tbStatusText.Text += message;
        }
        /// <summary>
        /// Fills the list of Filter Rules used be this profile
        /// </summary>
        private void PopulateFilterRules()
        {
            String logMsg = "Method " + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMsg);

            // When the profile or its rule list is null, nothing is queued. The ListView then has
            // no source, and the status line gets no "populated" message.
            if (_profile != null)
            {
                if (_profile.FilterRules != null)
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action<string>(this.PopulateFilterRulesonUIThread), "Filter Rules populated.\n");
                }
            }
        }
        /// <summary>
        /// Refreshes the list of Filter Rules for this profile
        /// </summary>
        /// <param name="message">The message</param>
        private void PopulateFilterRulesonUIThread(string message)
        {
            // The ListView is bound to the profile's own collection, not a copy. Adds and removes
            // below act on the profile directly and show in the list only if that collection
            // raises change notifications.
            lstvwFilterRules.ItemsSource = _profile.FilterRules;
            tbStatusText.Text += message;
        }
        /// <summary>
        /// Adds a filter rule to the profile
        /// </summary>
        /// <param name="sender">Called by</param>
        /// <param name="e">The event fired</param>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Every rule added here uploads on a file type match. The action and match-on radio
            // buttons are not read.
            FilterRuleBase fr = new FilterRuleBase();
            fr.FilterType = FilterActionType.UPLOAD;
            fr.MatchType = MatchType.FILETYPE;
            // SelectedItem is null when no file type is chosen, so a rule is still built from a
            // null CommonFileType.
            fr.FilterMatch = new FileTypeFilterMatch((CommonFileType)cmbFileTypes.SelectedItem);

            _profile.FilterRules.Add(fr);
            // Assignment replaces the accumulated status history instead of appending to it,
            // unlike the refresh messages.
            tbStatusText.Text = "New rule added.";
        }
        /// <summary>
        /// Deletes a filter rule from the current profile
        /// </summary>
        /// <param name="sender">Called by</param>
        /// <param name="e">The event fired</param>
        private void RuleDelete_Click(object sender, RoutedEventArgs e)
        {
            // Inside the cell template, each Delete button inherits its row's rule as DataContext.
            // That is how the button knows which rule to remove.
            FilterRuleBase fr = (FilterRuleBase)((Button)sender).DataContext;
            _profile.FilterRules.Remove(fr);
            tbStatusText.Text = "Filter Rule deleted.";
        }
        /// <summary>
        /// Close button
        /// </summary>
        /// <param name="sender">called by</param>
        /// <param name="e">The event fired</param>
        private void Close_CanExecute(object sender,
                                      CanExecuteRoutedEventArgs e)
        {
            // Close is always available, so the Close button is never disabled.
            e.CanExecute = true;
            // Marking the event handled stops the CanExecute query from routing further up the
            // tree.
            e.Handled = true;
        }
        private void Close_Executed(object sender,
                                    ExecutedRoutedEventArgs e)
        {
            Close();
        }
    }
}
