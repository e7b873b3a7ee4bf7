/*
 * Defines the handler signature and the argument type that pass a picked WorkflowTest to
 * subscribers. The constructor sets the test, and the property stays settable.
 */
using System;
using RENVAREX.EvveTix.BridgeShared.Encounters;

namespace RENVAREX.Bridge.Extensions.ExtensionControlLibrary
{
    public delegate void WorkFlowTestSelectedDelegate(object sender, WorkFlowTestEventArgs e);

    /// <summary>
    /// Carries the workflow test the user picked.
    /// </summary>
    public class WorkFlowTestEventArgs : EventArgs
    {
        public WorkflowTest CurrentWorkFlowTest { get; set; }

        public WorkFlowTestEventArgs(WorkflowTest currentWorkFlowTest)
        {
            CurrentWorkFlowTest = currentWorkFlowTest;
        }
    }
}
