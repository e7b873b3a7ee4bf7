/*
 * Runs the client side of LAN configuration sharing as a fixed four-step sequence and shows its
 * progress. The Start button disables itself and runs PerformWorkflowSequence on a worker task.
 * That sequence asks ReceiverManager to find a broadcasting server, request its config files, back
 * up the local files and replace them. Around each step, OnWorkflowStatusChanged writes a log
 * entry, marshals a style and checkmark change onto the UI thread through the Dispatcher, and
 * raises WorkflowStatusChanged with a WorkFlowEventArgs. WorkflowCompleted fires after the last
 * step. The two label styles are looked up once in the constructor.
 */
using RENVAREX.EvveTix.BridgeShared.LANConfigs;
using log4net;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace RENVAREX.EvveTix.LANConfigs
{
    /// <summary>
    /// Interaction logic for ucReceiver.xaml
    /// </summary>
    public partial class ucReceiver : UserControl
    {
        /// <summary>
        /// Uses the short type name ucReceiver as the logger name.
        /// </summary>
        private static ILog _Logger = LogManager.GetLogger(typeof(ucReceiver).Name);
        /// <summary>
        /// Created in the constructor and reused, so every step of every run acts on the same
        /// instance.
        /// </summary>
        private ReceiverManager _rcvrManager;
        /// <summary>
        /// Applied to a step's label while that step runs.
        /// </summary>
        private Style inProgressStyle;
        /// <summary>
        /// Applied to a step's label once that step completes, together with its checkmark.
        /// </summary>
        private Style completedStyle;
        /// <summary>
        /// Step1 to Step4 match the four ReceiverManager calls; Step5 has a label and a checkmark
        /// in UpdateWorkflowStatus, but PerformWorkflowSequence never raises it.
        /// </summary>
        public enum WorkFlowStep
        {
            Step1 = 0,
            Step2,
            Step3,
            Step4,
            Step5
        }

        /// <summary>
        /// Each step reports InProgress before its manager call and Completed after it.
        /// </summary>
        public enum WorkFlowStepStatus
        {
            InProgress = 0,
            Completed
        }

        /// <summary>
        /// When the sequence is started from the Start button, handlers are called on the worker
        /// thread, not the UI thread.
        /// </summary>
        public delegate void WorkflowStatusChangedHandler(object sender, WorkFlowEventArgs e);
        /// <summary>
        /// Fires when the workflow step has started or completed.
        /// </summary>
        public event WorkflowStatusChangedHandler WorkflowStatusChanged;
        /// <summary>
        /// Raised once, after Step4 completes; a step that throws ends the sequence before this
        /// event.
        /// </summary>
        public event EventHandler WorkflowCompleted;
        public ucReceiver()
        {
            string mName = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(mName);

            InitializeComponent();
            _rcvrManager = new ReceiverManager();

            // FindResource throws when a key cannot be found, so a missing style stops
            // construction; the as cast yields null if the resource is not a Style.
            inProgressStyle = this.FindResource("StepInProgressStyle") as Style;
            completedStyle = this.FindResource("StepCompletedStyle") as Style;
        }

        /// <summary>
        /// This is the main function that performs the required workflow sequence.  
        /// The app should request backup existing config files
        /// </summary>
        public void PerformWorkflowSequence()
        {
            // Runs synchronously on the calling thread; the Start button runs it on a worker
            // thread, so the window repaints between the steps.
            string mName = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(mName);

            mName = "*****Starting the Workflow Sequence******";
            _Logger.Info(mName);

            mName = "Step 1: Looking for a configuration broadcasting server";
            // Every step follows the same pattern: report InProgress, make the blocking manager
            // call, then report Completed only if that call returned normally.
            this.OnWorkflowStatusChanged(WorkFlowStep.Step1, WorkFlowStepStatus.InProgress, mName);
            _rcvrManager.DiscoverBroadcastingConfigServer();
            mName = "Step 1: Broadcasting server located.";
            this.OnWorkflowStatusChanged(WorkFlowStep.Step1, WorkFlowStepStatus.Completed, mName);

            //Get config files from broadcasting server.  
            mName = "Step 2: Request remote config files";
            this.OnWorkflowStatusChanged(WorkFlowStep.Step2, WorkFlowStepStatus.InProgress, mName);
            _rcvrManager.RequestRemoteConfigFiles();
            mName = "Step 2: Remote config files received";
            this.OnWorkflowStatusChanged(WorkFlowStep.Step2, WorkFlowStepStatus.Completed, mName);

            ////Backup existing config files
            mName = "Step 3: Back up existing config files";
            this.OnWorkflowStatusChanged(WorkFlowStep.Step3, WorkFlowStepStatus.InProgress, mName);
            // Runs before ReplaceLocalConfigFiles, so the existing files are backed up before step
            // 4 replaces them.
            _rcvrManager.BackupLocalConfigFiles();
            mName = "Step 3: Files backed up";
            this.OnWorkflowStatusChanged(WorkFlowStep.Step3, WorkFlowStepStatus.Completed, mName);

            ////Replace existing config files
            mName = "Step 4: Replacing existing config files";
            this.OnWorkflowStatusChanged(WorkFlowStep.Step4, WorkFlowStepStatus.InProgress, mName);
            _rcvrManager.ReplaceLocalConfigFiles();
            mName = "Step 4: Existing config files have been replaced";
            this.OnWorkflowStatusChanged(WorkFlowStep.Step4, WorkFlowStepStatus.Completed, mName);

            mName = "*****End of Workflow Sequence******";
            _Logger.Info(mName);
            // Reached only when all four steps have returned; if a step throws, this event is
            // skipped and the later labels keep their earlier style.
            this.OnWorkflowCompleted();
        }

        /// <summary>
        /// Raises the WorkflowStatusChanged event.
        /// </summary>
        /// <param name="currentStep">The current workflow step.</param>
        /// <param name="currentStepStatus">The status of the current step.</param>
        /// <param name="message">The message associated with the event.</param>
        private void OnWorkflowStatusChanged(WorkFlowStep currentStep, WorkFlowStepStatus currentStepStatus, string message)
        {
            // The log line joins the enum names and the message, for example "Step2-Completed-Step
            // 2: Remote config files received".
            _Logger.Info(string.Format("{0}-{1}-{2}", currentStep, currentStepStatus, message));
            // The UI is updated before subscribers are notified; because the update goes through
            // Dispatcher.Invoke, it has already been applied when they run.
            UpdateWorkflowStatus(currentStep, currentStepStatus, message);
            if (WorkflowStatusChanged != null)
            {
                // A new WorkFlowEventArgs is built for each notification, and handlers run
                // synchronously on the calling thread.
                WorkflowStatusChanged(this, new WorkFlowEventArgs(currentStep, currentStepStatus, message));
            }
        }

        private void OnWorkflowCompleted()
        {
            string mName = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(mName);
            if (WorkflowCompleted != null)
            {
                // Runs on the thread that executed PerformWorkflowSequence, which is the worker
                // thread when the run starts from the button.
                WorkflowCompleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Updates the controls that indicate progress through the workflow 
        /// </summary>
        /// <param name="currentStep"></param>
        /// <param name="currentStepStatus"></param>
        /// <param name="message"></param>
        private void UpdateWorkflowStatus(WorkFlowStep currentStep, WorkFlowStepStatus currentStepStatus, string message)
        {
            string mName = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(mName);
            try
            {
                // Invoke blocks the calling thread until the UI thread has applied the change, so
                // the steps cannot run ahead of the display; exceptions thrown inside the delegate
                // come back through Invoke into the catch block below.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // Each step has its own label and checkmark: InProgress applies the
                    // in-progress style, and Completed applies the completed style and shows the
                    // checkmark.
                    switch (currentStep)
                    {
                        case WorkFlowStep.Step1:
                            if (currentStepStatus == WorkFlowStepStatus.InProgress)
                            {
                                lblDiscoverServer.Style = inProgressStyle;
                                
                            }
                            else if (currentStepStatus == WorkFlowStepStatus.Completed)
                            {
                                lblDiscoverServer.Style = completedStyle;
                                CompletedCheckmark1.Visibility = Visibility.Visible;
                            }
                            break;
                        case WorkFlowStep.Step2:
                            if (currentStepStatus == WorkFlowStepStatus.InProgress)
                            {
                                lblRequestRemoteConfigs.Style = inProgressStyle;
                                
                            }
                            else if (currentStepStatus == WorkFlowStepStatus.Completed)
                            {
                                lblRequestRemoteConfigs.Style = completedStyle;
                                CompletedCheckmark2.Visibility = Visibility.Visible;
                            }
                            break;
                        case WorkFlowStep.Step3:
                            if (currentStepStatus == WorkFlowStepStatus.InProgress)
                            {
                                lblBackupExisting.Style = inProgressStyle;
                               
                            }
                            else if (currentStepStatus == WorkFlowStepStatus.Completed)
                            {
                                lblBackupExisting.Style = completedStyle;
                                CompletedCheckmark3.Visibility = Visibility.Visible;
                            }
                            break;
                        case WorkFlowStep.Step4:
                            if (currentStepStatus == WorkFlowStepStatus.InProgress)
                            {
                                lblReplaceExisting.Style = inProgressStyle;
                               
                            }
                            else if (currentStepStatus == WorkFlowStepStatus.Completed)
                            {
                                lblReplaceExisting.Style = completedStyle;
                                CompletedCheckmark4.Visibility = Visibility.Visible;
                            }
                            break;
                        // Step5 reacts only to InProgress, which sets the in-progress style and
                        // shows its checkmark at once; Completed for Step5 leaves the display
                        // unchanged.
                        case WorkFlowStep.Step5:
                            if (currentStepStatus == WorkFlowStepStatus.InProgress)
                            {
                                lblLaunchingApp.Style = inProgressStyle;
                                CompletedCheckmark5.Visibility = Visibility.Visible;
                            }
                            break;
                    }
                }));
            }
            catch (Exception ex)
            {
                // UI update failures are only logged, so the event is still raised and the
                // sequence goes on.
                mName = string.Format("{0}.{1} exception: {2}-{3}", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(mName);
            }
        }

        private void btnReceiverStart_Click(object sender, RoutedEventArgs e)
        {
            string mName = string.Format("Class {0} Method {1} called.", MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name);
            _Logger.Info(mName);
            this.Cursor = Cursors.Wait;
            // Disabled before the task starts, so a second click cannot begin a parallel run; this
            // class never enables it again.
            btnStartReceiver.IsEnabled = false;
            // The cursor is reset on the UI thread when the workflow ends, also when a step throws.
            Task.Run(() => this.PerformWorkflowSequence()).ContinueWith(t => this.Cursor = Cursors.Arrow, TaskScheduler.FromCurrentSynchronizationContext());
        }

    }

    /// <summary>
    /// A class that is used to pass information through the events.
    /// </summary>
    public class WorkFlowEventArgs : EventArgs
    {
        /// <summary>
        /// Set only by the constructor and exposed without setters, so one handler cannot change
        /// what the next handler sees.
        /// </summary>
        private ucReceiver.WorkFlowStep _step;
        private ucReceiver.WorkFlowStepStatus _status;

        /// <summary>
        /// Gets the current step in the workflow.
        /// </summary>
        public ucReceiver.WorkFlowStep CurrentStep
        {
            get { return this._step; }
        }

        /// <summary>
        /// Gets the current status of the given workflow step
        /// </summary>
        public ucReceiver.WorkFlowStepStatus CurrentStatus
        {
            get { return this._status; }
        }
        /// <summary>
        /// Gets the status message.
        /// </summary>
        public string StatusMessage
        {
            get { return this._msg; }
        }

        #region Non Public Data Members
        /// <summary>
        /// The constructor overwrites this default, so StatusMessage is null if null is passed in.
        /// </summary>
        private string _msg = string.Empty;
        #endregion

        /// <summary>
        /// Constructor that takes the workflow step, its status and a status message.
        /// </summary>
        /// <param name="step">The current workflow step.</param>
        /// <param name="status">The status of the step.</param>
        /// <param name="message">The status message.</param>
        public WorkFlowEventArgs(ucReceiver.WorkFlowStep step, ucReceiver.WorkFlowStepStatus status, string message)
        {
            this._step = step;
            this._status = status;
            this._msg = message;
        }
    }
}
