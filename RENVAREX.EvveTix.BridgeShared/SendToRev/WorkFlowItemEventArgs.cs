/*
 * Carries the workflow item that SendToRevQueue passes to ItemStatusChangedEvent subscribers. It
 * is set by the constructor and stays settable afterwards.
 */
using System;
using log4net;

namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    public class WorkFlowItemEventArgs : EventArgs
    {
        public IWorkFlowItem WorkFlowItem { get; set; }


        public WorkFlowItemEventArgs(IWorkFlowItem workFlowItem)
        {
            WorkFlowItem = workFlowItem;
        }
    }
}
