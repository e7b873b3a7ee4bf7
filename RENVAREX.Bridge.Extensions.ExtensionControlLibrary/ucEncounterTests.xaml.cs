/*
 * Shows test categories as a tree. Initialize runs TestManager.LoadDataEx on a pool thread, then
 * sorts and binds the result on the caller's thread. Choosing a tree node raises
 * WorkFlowTestSelectedEvent only when the node is a WorkflowTest, not a category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using log4net;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.Encounters;

namespace RENVAREX.Bridge.Extensions.ExtensionControlLibrary
{
    /// <summary>
    /// Lists the practice's workflow tests by category, both in display order, as TestManager
    /// loads them from the device service. Picking a test raises WorkFlowTestSelectedEvent.
    /// </summary>
    public partial class ucEncounterTests : UserControl
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ucEncounterTests).Name);

        public event WorkFlowTestSelectedDelegate WorkFlowTestSelectedEvent;

        /// <summary>
        /// This must be set before Initialize, which passes it to the new TestManager.
        /// </summary>
        public SharedConfigSettings SharedConfigSettings { get; set; }

        public ucEncounterTests()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the tests off the UI thread; the list is filled when they arrive.
        /// </summary>
        public void Initialize()
        {
            string methodInfo = string.Format("Method {0}.{1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(methodInfo);

            this.tbStatus.Text = "Loading the workflow tests...";
            TestManager testManager = new TestManager(this.SharedConfigSettings);

            // FromCurrentSynchronizationContext captures the caller's context, so Initialize must
            // be called on the UI thread. That lets the continuation update tbStatus and the tree;
            // where no synchronization context exists, this call throws.
            Task.Run(() => testManager.LoadDataEx()).ContinueWith(antecedent =>
            {
                if (antecedent.IsFaulted)
                {
                    // GetBaseException unwraps the AggregateException to the innermost error, so
                    // the status shows the real cause.
                    string message = antecedent.Exception.GetBaseException().Message;
                    _Logger.Error(message);
                    this.tbStatus.Text = "Unable to load the workflow tests: " + message;
                    return;
                }

                // OrderBy is stable, so categories with the same DisplayOrder keep their loaded
                // order. For example, orders 3, 1, 2 bind as 1, 2, 3.
                List<TestCategory> categories = testManager.TestCategories.OrderBy(c => c.DisplayOrder).ToList();
                foreach (TestCategory category in categories)
                {
                    // Each category's test list is replaced by a sorted copy before binding, so
                    // child nodes appear in DisplayOrder too.
                    category.WorkflowTestList = category.WorkflowTestList.OrderBy(t => t.DisplayOrder).ToList();
                }
                this.tvWorkflowTests.ItemsSource = categories;
                this.tbStatus.Text = categories.Count > 0 ? "Select the workflow test." : "No workflow tests were found.";
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void tvWorkflowTests_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A category node gives null here and is ignored.
            WorkflowTest workflowTest = e.NewValue as WorkflowTest;
            if (workflowTest != null)
            {
                WorkFlowTestSelectedEvent?.Invoke(this, new WorkFlowTestEventArgs(workflowTest));
            }
        }
    }
}
