/*
 * Backs a WPF patient-list control: it logs each call and turns a refresh-button click into the
 * public RefreshRequestedEvent, leaving the reloading to whoever subscribes. When bound data
 * reaches the list view and it holds exactly one item, that item is selected automatically.
 */
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.UserControls
{
    /// <summary>
    /// Interaction logic for ucPatients.xaml
    /// </summary>
    public partial class ucPatients : UserControl
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ucPatients).Name);

        public ucPatients()
        {
            // Class and method names come from reflection at run time, so the log line stays
            // correct if the method is moved or renamed.
            string msgInfo = string.Format("Class {0} Method {1} called.", System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msgInfo);

            InitializeComponent();
        }

        void btnRefreshPatients_Click(object sender, RoutedEventArgs e)
        {
            string msgInfo = string.Format("Class {0} Method {1} called.", System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msgInfo);

            // The click only raises the event, so without subscribers it does nothing beyond
            // logging.
            OnRefreshRequested(new EventArgs());
        }

        #region Events

        public delegate void RefreshRequestedDelegate(UserControl sender, EventArgs e);
        public event RefreshRequestedDelegate RefreshRequestedEvent;

        private void OnRefreshRequested(EventArgs e)
        {
            string msgInfo = string.Format("Class {0} Method {1} called.", System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
            _Logger.Info(msgInfo);

            // Copying the event to a local means a handler removed between the null check and the
            // call cannot make the call hit null.
            RefreshRequestedDelegate handler = this.RefreshRequestedEvent;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void lvPatients_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                ListView list = sender as ListView;
                // Only a single row is auto-selected. Example: a binding that yields 1 patient
                // sets SelectedIndex to 0, while 0 or 3 patients leave the selection unchanged.
                if (list != null && list.Items.Count == 1)
                {
                    list.SelectedIndex = 0;

                }
            }
            catch { }
        }

        #endregion Events
    }
}
